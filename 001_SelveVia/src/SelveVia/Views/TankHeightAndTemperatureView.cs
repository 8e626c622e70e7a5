/*
 * Builds a vertical form for entering a tank's height and temperature, bound by property name to a
 * TankHeightViewModel in the BindingContext. The constructor stacks a height selector, a
 * two-column temperature row, a warning and an estimated-barrels label, in that order. In the
 * temperature row, an editable entry and a read-only label share the same cell. The entry is bound
 * to an IsEnabled path on the binding context and the label to its inverse, so only one of them
 * shows at a time.
 */
using SelveVia.Forms;
using SelveVia.Forms.ValueConverters;
using SelveVia.Forms.Views;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.ValueConverters;
using SelveVia.ViewModels;
using Xamarin.Forms;

namespace SelveVia.Views
{
    public class TankHeightAndTemperatureView : StackLayout
    {
        TankHeightViewModel ViewModel => BindingContext as TankHeightViewModel;

        public TankHeightAndTemperatureView()
        {
            AddDepthPickerView();
            var tankEntryUi = AddTankTemperatureUi();
            Children.Add(tankEntryUi);
            var warning = new StyledWarning();
            // Both the visibility and the text come from the view model, so the warning appears
            // only when the model flags a temperature problem.
            warning.SetBinding(IsVisibleProperty, nameof(TankHeightViewModel.IsTemperatureWarningMessageShown));
            warning.SetBinding(StyledWarning.TextProperty, nameof(TankHeightViewModel.TemperatureWarning));
            Children.Add(warning);
            AddEstimatedBarrelsUi();
        }

        void AddDepthPickerView()
        {
            // The selector's height, step denominator, maximum and toggle states all come from the
            // view model. Its enabled state follows an IsEnabled path on the same binding context,
            // not this view's own IsEnabled.
            var heightSelector = new HeightSelector { AutomationId = Ids.HeightSelector };
            heightSelector.SetBinding(HeightSelector.HeightInInchesProperty, nameof(TankHeightViewModel.TotalSelectedInches));
            heightSelector.SetBinding(HeightSelector.TankIncrementDenominatorProperty, nameof(TankHeightViewModel.IncrementDenominator));
            heightSelector.SetBinding(HeightSelector.MaxHeightInInchesProperty, nameof(TankHeightViewModel.MaxHeightInInches));
            heightSelector.SetBinding(HeightSelector.IsXButtonVisibleProperty, nameof(TankHeightViewModel.ShowNaToggle));
            heightSelector.SetBinding(HeightSelector.IsMinDepthMessageVisibleProperty, nameof(TankHeightViewModel.ShowMinDepth));
            heightSelector.SetBinding(IsEnabledProperty, nameof(IsEnabled));
            // Format string for the message shown while IsMinDepthMessageVisible is on.
            heightSelector.MinDepthMessageFormat = Strings.Get(nameof(Strings.T_DepthMustBeGreaterThan0_HeightDepthUi));
            Children.Add(heightSelector);
        }

        View AddTankTemperatureUi()
        {
            var tankEntryUi = CreateTankTemperatureGrid();
            var temperatureAskLabel = CreateTankQuestionLabel();
            // The question label sits in column 0, sized to its content. The entry and the
            // computed label both go in column 1, which takes the remaining width.
            tankEntryUi.Children.Add(temperatureAskLabel, 0, 0);
            var tankTempEntry = CreateTankTemperatureEntry();
            tankEntryUi.Children.Add(tankTempEntry, 1, 0);

            // Shows the view model's temperature read-only, in the place of the entry when the
            // entry is hidden.
            var calculatedTankTemp = new StyledLabel { FontSize = 22 };
            calculatedTankTemp.SetBinding(Label.TextProperty, nameof(TankHeightViewModel.Temperature), converter: new NullableDecimalToStringConverter());
            calculatedTankTemp.SetBinding(IsVisibleProperty, nameof(IsEnabled), converter: new InverterConverter());
            tankEntryUi.Children.Add(calculatedTankTemp, 1, 0);
            return tankEntryUi;
        }

        static Grid CreateTankTemperatureGrid()
        {
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition {Width = GridLength.Auto},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)}
                },

            };
            // The whole temperature row, label included, is hidden when ShowTemperature is false.
            grid.SetBinding(IsVisibleProperty, nameof(TankHeightViewModel.ShowTemperature));
            return grid;
        }

        static StyledLabel CreateTankQuestionLabel() => new StyledLabel
        {
            Text = Strings.Get(nameof(Strings.T_TankTemperature_HeightSealsFlow)),
            VerticalOptions = LayoutOptions.Center,
        };

        static ExtendedEntry CreateTankTemperatureEntry()
        {
            var tankTemperatureEntry = new ExtendedEntry { AutomationId = Ids.TankTemperatureEntry };
            // iOS uses the entry's own number keyboard mode. Other platforms get the numeric
            // keyboard with negative and decimal input explicitly allowed. A null device service
            // counts as non-iOS.
            if (Container.Get<IDevice>()?.OperatingSystem == "iOS")
            {
                tankTemperatureEntry.DefaultShowNumberKeyboardMode = true;
            }
            else
            {
                tankTemperatureEntry.Keyboard = Keyboard.Numeric;
                tankTemperatureEntry.AllowNegative = true;
                tankTemperatureEntry.AllowDecimal = true;
            }
            // Two-way, so typed text flows back through the converter into the nullable decimal
            // Temperature.
            tankTemperatureEntry.SetBinding(Entry.TextProperty, nameof(TankHeightViewModel.Temperature), BindingMode.TwoWay, new NullableDecimalToStringConverter());
            tankTemperatureEntry.SetBinding(IsVisibleProperty, nameof(IsEnabled));
            // Ties the entry's focus state to IsTemperatureEntryFocused on the view model.
            tankTemperatureEntry.SetBinding(IsFocusedProperty, nameof(TankHeightViewModel.IsTemperatureEntryFocused));

            return tankTemperatureEntry;
        }

        void AddEstimatedBarrelsUi()
        {
            var estimatedBarrelsLabel = new StyledLabel();
            estimatedBarrelsLabel.SetBinding(Label.TextProperty, nameof(TankHeightViewModel.EstimatedOpenOrCloseBarrelsString));
            estimatedBarrelsLabel.AutomationId = Ids.EstimatedBarrelsLabel;
            Children.Add(estimatedBarrelsLabel);
        }


        /// <summary>
        /// Constant AutomationIds given to the controls so they can be located by id.
        /// </summary>
        public class Ids
        {
            public const string TankTemperatureEntry = "TankTemperature_Entry";
            public const string HeightSelector = "HeightSelector";
            public const string EstimatedBarrelsLabel = "EstimatedBarrelsLabel";
        }
    }
}
