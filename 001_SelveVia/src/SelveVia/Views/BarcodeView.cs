/*
 * Builds a barcode entry block as a vertical stack: a prompt label, a grid with a numeric text
 * entry and a Scan button, and a labeled N/A toggle switch. Each control is bound by property name
 * to the BarcodeViewModel in the BindingContext, so texts, visibility and enabled state come from
 * the view model. Typing marks the entry as manual, and the Scan button passes control to the view
 * model.
 */
using SelveVia.Forms;
using SelveVia.Forms.Views;
using SelveVia.Managers;
using SelveVia.ViewModels;
using Xamarin.Forms;

namespace SelveVia.Views
{
    public class BarcodeView : StackLayout
    {
        /// <summary>
        /// Kept as a field so HideKeyboard can check that the entry has been built.
        /// </summary>
        ExtendedEntry entry;
        public BarcodeViewModel ViewModel
        {
            get
            {
                // Null when there is no binding context or it is not a BarcodeViewModel, and the
                // handlers below check for this.
                return BindingContext as BarcodeViewModel;
            }
        }

        public string GaugerCommentLabel
        {
            get
            {
                return Strings.Get("T_EnterDisagreementComment_Common");
            }
        }

        public BarcodeView() : base()
        {
            // The order of these calls sets the stacking order: the prompt and entry row come
            // first, then the switch.
            AddEntryUi();

            AddSwitch();
        }

        void AddSwitch()
        {
            var switchLabel = new ExtendedLabeledToggleSwitch();
            switchLabel.SetBinding(IsVisibleProperty, nameof(BarcodeViewModel.IsNAToggleVisible));
            switchLabel.SetBinding(ExtendedLabeledToggleSwitch.LabelTextProperty, nameof(BarcodeViewModel.BarcodeIsNAText));
            // Enabled and toggled state are bound on the inner switch, while visibility and label
            // text are bound on the wrapper.
            switchLabel.Switch.SetBinding(ExtendedToggleSwitch.IsEnabledProperty, nameof(BarcodeViewModel.IsSwitchEnabled));
            switchLabel.Switch.SetBinding(ExtendedToggleSwitch.IsToggledProperty, nameof(BarcodeViewModel.IsNa));
            Children.Add(switchLabel);
        }

        void AddEntryUi()
        {
            // Set up a label that holds the prompt text.
            var prompt = new StyledLabel();
            prompt.SetBinding(Label.TextProperty, nameof(BarcodeViewModel.Message));
            Children.Add(prompt);

            // A grid holds the entry and the button next to it.
            var entryGrid = new Grid();
            entryGrid.ColumnDefinitions = new ColumnDefinitionCollection()
            {
                // The entry takes up all the extra space
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                // The button is the specific width
                new ColumnDefinition { Width = new GridLength(70, GridUnitType.Absolute) }
            };

            entry = new ExtendedEntry();
            entry.VerticalOptions = LayoutOptions.Center;
            entry.DefaultShowNumberKeyboardMode = true;
            entry.AutomationId = Ids.Entry;
            entry.SetTextAndErrorBinding(nameof(BarcodeViewModel.EnteredText), BindingMode.TwoWay);
            entry.SetBinding(IsEnabledProperty, nameof(BarcodeViewModel.IsEntryEnabled));
            entry.SetBinding(Entry.PlaceholderProperty, nameof(BarcodeViewModel.PlaceholderText));

            // Every text change sets IsEntryManual on the bound view model. With no view model
            // bound, nothing happens.
            entry.TextChanged += (s, e) =>
            {
                if (ViewModel != null)
                {
                    ViewModel.IsEntryManual = true;
                }
            };
            entryGrid.Children.Add(entry, 0, 0);

            Command scanCommand = new Command(() =>
            {
                ViewModel?.HandleScanButtonClicked();
            });

            var scanButton = new StyledButton
            {
                Text = Strings.Get("T_ScanButton_BarcodeUi"),
                Command = scanCommand,
                AutomationId = "Scan_Button",
            };

            scanButton.SetBinding(IsVisibleProperty, nameof(BarcodeViewModel.IsScanButtonVisible));

            entryGrid.Children.Add(scanButton, 1, 0);
            Children.Add(entryGrid);
        }

        public void HideKeyboard()
        {
            if (entry != null)
            {
                // Hides the keyboard through the registered keyboard service rather than by
                // unfocusing this entry.
                Container.Get<IKeyboard>().HideKeyboard();
            }
        }

        /// <summary>
        /// Holds the entry's automation id so other code can refer to it by the same constant.
        /// </summary>
        public class Ids
        {
            public const string Entry = "Barcode_Entry";
        }
    }
}
