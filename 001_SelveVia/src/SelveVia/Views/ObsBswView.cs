/*
 * Builds a form for observed gravity, temperature and BSW percentage, followed by a BSW depth
 * section, all bound by property name to an ObsBswViewModel that the owner supplies as binding
 * context. Each value has an editable control and a read-only label in one shared grid cell. One
 * is bound to IsEnabled directly and the other through InverterConverter, so they swap as editing
 * is switched on or off. The BSW button does no work itself; its click is forwarded through the
 * BswButtonClicked event. The constants in Ids serve as automation ids on the input controls.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SelveVia.Forms.ValueConverters;
using SelveVia.Forms.Views;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.ValueConverters;
using SelveVia.ViewModels;
using Xamarin.Forms;

namespace SelveVia.Views
{
    public class ObsBswView : StackLayout
    {
        /// <summary>
        /// Invoked from the BSW button's async click handler, which returns the task this event
        /// produces.
        /// </summary>
        public event Func<Task> BswButtonClicked;
        
        private ObsBswViewModel ViewModel => BindingContext as ObsBswViewModel;
        
        /// <summary>
        /// No binding context is set here; every binding below stays unresolved until the owner
        /// assigns one.
        /// </summary>
        public ObsBswView()
        {
            CreateLayout();
        }
        
        public class Ids
        {
            public const string ObsGravityEntry = "OBSGravity_Entry";
            public const string ObsTempEntry = "ObsTemp_Entry";
            public const string BswPercentButton = "BSW_Button";
            public const string BswPercentEntry = "BSW_Entry";
            public const string HeightSelector = "HeightSelector";
        }
        
        private void CreateLayout()
        {
            var entryGrid = CreateEntryGrid();
            Children.Add(entryGrid);

            // Separates the entry grid from the depth section, which has its own visibility
            // binding.
            AddGap(20);

            var bswDepthUi = AddDepthUi();
            Children.Add(bswDepthUi);
        }

        private View CreateEntryGrid()
        {
            // Column 0 holds right-aligned captions sized to their text, and column 1 takes the
            // remaining width; there is one auto-height row each for gravity, temperature and BSW.
            var grid = new Grid()
            {
                ColumnDefinitions = new ColumnDefinitionCollection()
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                },
                RowDefinitions = new RowDefinitionCollection()
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition() { Height = GridLength.Auto },
                }
            };
            
            CreateGravityUi(out var gravityLabel, out var gravityEntry);
            grid.Children.Add(gravityLabel, 0, 0);
            grid.Children.Add(gravityEntry, 1, 0);
            
            var readonlyGravity = CreateReadonlyGravityUi();
            // Shares cell (1,0) with the gravity entry; the two are bound to IsEnabled with
            // opposite sense, so the entry shows while editing is enabled and this label shows
            // otherwise.
            grid.Children.Add(readonlyGravity, 1, 0);

            CreateTemperatureUi(out var tempLabel, out var tempEntry);
            grid.Children.Add(tempLabel, 0, 1);
            grid.Children.Add(tempEntry, 1, 1);

            var readonlyTemperature = CreateReadonlyTemperatureUi();
            grid.Children.Add(readonlyTemperature, 1, 1);

            var bswLabel = CreateBswLabel();
            grid.Children.Add(bswLabel, 0, 2);

            // Enumerating the iterator creates both the button and its read-only label, and both
            // land in cell (1,2) so they swap on IsEnabled like the rows above.
            foreach (var percentageView in CreateBswPercentageViews())
                grid.Children.Add(percentageView, 1, 2);

            return grid;
        }

        private View CreateBswLabel()
        {
            return new StyledLabel() 
            { 
                Text = Strings.Get("T_BswPercentLabel_ObsBswView"), 
                HorizontalOptions = LayoutOptions.End, 
                VerticalOptions = LayoutOptions.Center
            };
        }

        private void CreateGravityUi(out StyledLabel obsGravityLabel, out ExtendedEntry obsGravityEntry)
        {
            var nullableConverter = new NullableDecimalToStringConverter();
            
            obsGravityLabel = new StyledLabel() 
            { 
                Text = Strings.Get("T_ObsGravityLabel_ObsBswView"), 
                HorizontalOptions = LayoutOptions.End, 
                VerticalOptions = LayoutOptions.Center
            };
            
            obsGravityEntry = new ExtendedEntry() { Keyboard = Keyboard.Numeric, AutomationId = Ids.ObsGravityEntry };
            // Binds by the property name Gravity, two-way, through the nullable decimal converter,
            // so typed text updates the view model and its value fills the entry.
            obsGravityEntry.SetTextAndErrorBinding(nameof(ObsBswViewModel.Gravity), BindingMode.TwoWay, nullableConverter);
            obsGravityEntry.SetBinding(IsVisibleProperty, nameof(ObsBswViewModel.IsEnabled));
            obsGravityEntry.AllowDecimal = true;
        }
        
        private View CreateReadonlyGravityUi()
        {
            var nullableConverter = new NullableDecimalToStringConverter();
            
            var gravity = new StyledLabel();
            gravity.SetBinding(Label.TextProperty, nameof(ObsBswViewModel.Gravity), BindingMode.OneWay, nullableConverter);
            // Inverted visibility: shown only while IsEnabled is false, which is when the gravity
            // entry is hidden.
            gravity.SetBinding(IsVisibleProperty, nameof(ViewModel.IsEnabled), BindingMode.OneWay, new InverterConverter());
            gravity.FontSize = 22;
            
            return gravity;
        }

        private void CreateTemperatureUi(out StyledLabel obsTempLabel, out ExtendedEntry obsTempEntry)
        {
            obsTempLabel = new StyledLabel() 
            { 
                Text = Strings.Get("T_ObsTempLabel_ObsBswView"), 
                HorizontalOptions = LayoutOptions.End, 
                VerticalOptions = LayoutOptions.Center
            };
            
            obsTempEntry = new ExtendedEntry() { AutomationId = Ids.ObsTempEntry };
            
            // On iOS the entry relies on DefaultShowNumberKeyboardMode; elsewhere it gets the
            // numeric keyboard with negative and decimal input allowed.
            if (Container.Get<IDevice>().OperatingSystem == Device.iOS)
            {
                obsTempEntry.DefaultShowNumberKeyboardMode = true;
            }
            else
            {
                obsTempEntry.Keyboard = Keyboard.Numeric;
                obsTempEntry.AllowNegative = true;
                obsTempEntry.AllowDecimal = true;
            }
            
            var nullableConverter = new NullableDecimalToStringConverter();
            // The entry and the read-only temperature label both use FixedDecimals = 1, so the two
            // render Temperature the same way.
            nullableConverter.FixedDecimals = 1;
            obsTempEntry.SetTextAndErrorBinding(nameof(ObsBswViewModel.Temperature), BindingMode.TwoWay, nullableConverter);
            obsTempEntry.SetBinding(IsVisibleProperty, nameof(ObsBswViewModel.IsEnabled));
        }

        private View CreateReadonlyTemperatureUi()
        {
            var nullableConverter = new NullableDecimalToStringConverter();
            nullableConverter.FixedDecimals = 1;
            
            var temp = new StyledLabel();
            temp.SetBinding(Label.TextProperty, nameof(ObsBswViewModel.Temperature), BindingMode.OneWay, nullableConverter);
            temp.SetBinding(IsVisibleProperty, nameof(ViewModel.IsEnabled), BindingMode.OneWay, new InverterConverter());
            temp.FontSize = 22;
            
            return temp;
        }
        
        private IEnumerable<View> CreateBswPercentageViews()
        {
            var bswButton = new StyledButton { AutomationId = Ids.BswPercentButton };
            bswButton.SetBinding(Button.TextProperty, nameof(ViewModel.BswButtonText), BindingMode.OneWay);
            bswButton.SetBinding(IsVisibleProperty, nameof(ViewModel.IsEnabled), BindingMode.OneWay);
            // The event is looked up at click time, so handlers attached after the layout is built
            // are still reached.
            bswButton.ClickedAsync += () => BswButtonClicked();
            
            // Yielding makes this an iterator: nothing is created until CreateEntryGrid enumerates
            // it, and each new enumeration would build new controls.
            yield return bswButton;

            // Shows the same BswButtonText as the button, as static text while IsEnabled is false.
            var bswLabel = new StyledLabel() { AutomationId = Ids.BswPercentEntry };
            bswLabel.SetBinding(Label.TextProperty, nameof(ViewModel.BswButtonText), BindingMode.OneWay);
            bswLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(ViewModel.IsEnabled), BindingMode.OneWay, new InverterConverter());
            bswLabel.FontSize = 22;
            yield return bswLabel;
        }

        private View AddDepthUi()
        {
            var depthUi = new StackLayout();
            // The whole depth section, heading included, hides whenever IsDepthUiVisible is false.
            depthUi.SetBinding(VisualElement.IsVisibleProperty, nameof(ViewModel.IsDepthUiVisible));
            
            depthUi.Children.Add(new StyledLabel() 
            { 
                Text = Strings.Get("T_BswDepthExtendedLabel_ObsBswView"), 
                HorizontalOptions = LayoutOptions.Center, 
                FontSize = SelveVia.Forms.Styling.LargeFontSize,
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold
            });
            
            var aboveSalesLeft = new StyledWarning();
            aboveSalesLeft.Text = Strings.Get("T_BswDepthAboveSales_ObsBswView");
            // The sales-line warning appears only while IsAboveSalesLine is true.
            aboveSalesLeft.SetBinding(IsVisibleProperty, nameof(ObsBswViewModel.IsAboveSalesLine));
            depthUi.Children.Add(aboveSalesLeft);

            var depth = new HeightSelector() { AutomationId = Ids.HeightSelector };
            // Hidden while IsReviewingGauger is true, and disabled rather than hidden when
            // IsEnabled is false. Its height, tank increment, maximum height and X-button
            // visibility all come from the view model.
            depth.SetBinding(IsVisibleProperty, nameof(ObsBswViewModel.IsReviewingGauger), mode: BindingMode.OneWay, new InverterConverter());
            depth.SetBinding(HeightSelector.HeightInInchesProperty, nameof(ObsBswViewModel.TotalSelectedInches));
            depth.SetBinding(HeightSelector.TankIncrementDenominatorProperty, nameof(ObsBswViewModel.IncrementDenominator));
            depth.SetBinding(HeightSelector.MaxHeightInInchesProperty, nameof(ObsBswViewModel.MaxHeightInInches));
            depth.SetBinding(HeightSelector.IsXButtonVisibleProperty, nameof(ObsBswViewModel.ShowNaToggle));
            depth.SetBinding(IsEnabledProperty, nameof(ObsBswViewModel.IsEnabled), mode: BindingMode.OneWay);
            depthUi.Children.Add(depth);

            // Its visibility depends on IsEnabled alone, independent of the IsReviewingGauger flag
            // that hides the selector above.
            var readonlyDepth = CreateReadonlyDepthDisplay();
            depthUi.Children.Add(readonlyDepth);

            return depthUi;
        }

        private View CreateReadonlyDepthDisplay()
        {
            var depth = new StyledLabel();
            depth.SetBinding(Label.TextProperty, nameof(ViewModel.BswDepthDisplay));
            depth.SetBinding(IsVisibleProperty, nameof(ViewModel.IsEnabled), BindingMode.OneWay, new InverterConverter());
            depth.HorizontalOptions = LayoutOptions.Center;
            depth.FontSize = 22;
            return depth;
        }

        /// <summary>
        /// Adds the gap directly to this layout's children and returns it so callers can adjust it
        /// further.
        /// </summary>
        protected BoxView AddGap(float size)
        {
            var gap = new BoxView() { HeightRequest = size, Color = Color.Transparent };
            
            Children.Add(gap);
            
            return gap;
        }
    }
}
