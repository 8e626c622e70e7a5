/*
 * Shows a depth as a feet picker, an inches picker and, at quarter-or-eighth-inch resolution, a
 * fraction picker, with an N/A toggle and a minimum-depth message below them. The pickers'
 * selected indexes and enabled state are bound to the view model by property name. When the
 * binding context becomes an IDepthViewModel, the view sets RefreshAvailableDepthPickerValues as
 * that model's AnyDepthIndexChanged callback. After that, each index change rebuilds the picker
 * item lists from the maximums the model reports. The message label binds to the view itself, not
 * to the view model.
 */
using System;
using Xamarin.Forms;
using SelveVia.ViewModels;
using SelveVia.Forms;
using SelveVia;
using SelveVia.Forms.Views;

namespace SelveVia.Views
{
    public class DepthPickerView : Grid
    {
        /// <summary>
        /// Fixed in the constructor: it picks two or three columns and decides whether the fraction
        /// picker exists at all.
        /// </summary>
        private MeasurementResolution measurementResolution;
        private ExtendedPicker feetPicker, inchesPicker, fractionInchesPicker;

        public DepthPickerView(MeasurementResolution measurementResolution = MeasurementResolution.QuarterOrEighthInch)
        {
            // Composite format whose {0} receives a fraction such as "1/4", filled in by
            // MinDepthMessage.
            minDepthMessageFormat = SelveVia.Managers.Strings.Get("T_MinBswRequiredValue_HeightDepthUi");
            this.measurementResolution = measurementResolution;
            BindingContextChanged += HandleBindingContextChanged;

            Padding = new Thickness(0, 5, 0, 3);
            RowSpacing = 1;
            ColumnDefinitions = new ColumnDefinitionCollection()
            {
                new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) },
                new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) }
            };
            // Half-inch resolution puts the halves inside the inches picker, so only
            // quarter-or-eighth mode needs a third column.
            if (measurementResolution == MeasurementResolution.QuarterOrEighthInch)
            {
                ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            }
            this.RowDefinitions = new RowDefinitionCollection()
            {
                new RowDefinition() { Height = GridLength.Auto },
                new RowDefinition() { Height = GridLength.Auto },
                new RowDefinition() { Height = GridLength.Auto },
                new RowDefinition() { Height = GridLength.Auto }
            };

            var labelFt = new StyledLabel() { Text = SelveVia.Managers.Strings.Get("T_FeetLabel_HeightDepthUi"), HorizontalOptions = LayoutOptions.Center };
            Children.Add(labelFt, 0, 0);

            var labelIn = new StyledLabel() { Text = SelveVia.Managers.Strings.Get("T_InchesLabel_HeightDepthUi"), HorizontalOptions = LayoutOptions.Center };
            Children.Add(labelIn, 1, 0);

            if (measurementResolution == MeasurementResolution.QuarterOrEighthInch)
            {
                var labelQuarterIn = new StyledLabel() { HorizontalOptions = LayoutOptions.Center };
                // The fraction column's heading text comes from the view model's FractionalType
                // rather than a fixed string.
                labelQuarterIn.SetBinding(Label.TextProperty, nameof(ViewModel.FractionalType));
                Children.Add(labelQuarterIn, 2, 0);
            }

            feetPicker = new ExtendedPicker();
            feetPicker.AutomationId = Ids.FeetPicker;
            // Picker.SelectedIndexProperty binds two-way by default, so choosing an item writes
            // the index back to the view model.
            feetPicker.SetBinding(Picker.SelectedIndexProperty, nameof(ViewModel.SelectedFeetIndex));
            feetPicker.SetBinding(IsEnabledProperty, nameof(ViewModel.IsEnabled));
            Children.Add(feetPicker, 0, 1);

            inchesPicker = new ExtendedPicker();
            inchesPicker.AutomationId = Ids.InchesPicker;
            inchesPicker.SetBinding(Picker.SelectedIndexProperty, nameof(ViewModel.SelectedInchesIndex));
            inchesPicker.SetBinding(IsEnabledProperty, nameof(ViewModel.IsEnabled));
            Children.Add(inchesPicker, 1, 1);

            if (measurementResolution == MeasurementResolution.QuarterOrEighthInch)
            {
                fractionInchesPicker = new ExtendedPicker();
                fractionInchesPicker.AutomationId = Ids.FractionInchesPicker;
                fractionInchesPicker.SetBinding(Picker.SelectedIndexProperty, nameof(ViewModel.SelectedFractionInchesIndex));
                fractionInchesPicker.SetBinding(IsEnabledProperty, nameof(ViewModel.IsEnabled));
                Children.Add(fractionInchesPicker, 2, 1);
            }

            var naSwitch = new ExtendedLabeledToggleSwitch();
            naSwitch.SetBinding(ExtendedLabeledToggleSwitch.LabelTextProperty, nameof(ViewModel.NaLabelText));
            naSwitch.SetBinding(IsVisibleProperty, nameof(ViewModel.ShowNaToggle));
            naSwitch.SetBinding(ExtendedToggleSwitch.IsToggledProperty, nameof(ViewModel.DepthIsNa));
            // Spans columns 0 to 2 (right edge exclusive) in row 2.
            Children.Add(naSwitch, 0, 2, 2, 3);

            // Does nothing while BindingContext is not an IDepthViewModel, which is normal during
            // construction; the lists are then filled on the first context change.
            RefreshAvailableDepthPickerValues();

            var minDepthMessageLabel = new StyledLabel()
            {
                HorizontalOptions = LayoutOptions.Center,
                FontSize = 10
            };
            // Bound to this view so ShowMinDepthMessage and MinDepthMessage resolve on
            // DepthPickerView itself.
            minDepthMessageLabel.BindingContext = this;
            minDepthMessageLabel.SetBinding(IsVisibleProperty, ShowMinDepthMessageProperty.PropertyName);
            minDepthMessageLabel.SetBinding(Label.TextProperty, nameof(MinDepthMessage));

            // The right edge is exclusive, so 3 spans all three columns and 2 spans the two
            // half-inch columns.
            var minDepthMessageStartColumn = 3;
            if (measurementResolution == MeasurementResolution.HalfInch)
            {
                minDepthMessageStartColumn = 2;
            }
            Children.Add(minDepthMessageLabel, 0, minDepthMessageStartColumn, 3, 4);
        }

        /// <summary>
        /// AutomationId values given to the pickers so UI automation can find them.
        /// </summary>
        public class Ids
        {
            public const string FeetPicker = "FeetEntry";
            public const string InchesPicker = "InchesEntry";
            public const string FractionInchesPicker = "QuarterInchesEntry";
        }

        /// <summary>
        /// Guards against re-entry: setting SelectedIndex below pushes through the binding to the
        /// view model, which can call AnyDepthIndexChanged and so this method again.
        /// </summary>
        private bool isInRefresh;

        private void RefreshAvailableDepthPickerValues()
        {
            IDepthViewModel viewModel = BindingContext as IDepthViewModel;
            if (viewModel != null && !isInRefresh)
            {
                isInRefresh = true;

                // For half-inch resolution, inchesInc will be e.g. 2.5 rather than 2 and 1/2
                int feetInc, fractionInchesInc = 0;
                decimal inchesInc;
                if (measurementResolution == MeasurementResolution.QuarterOrEighthInch)
                {
                    int inchesIncInt;
                    // Each out value is the highest selectable value, so a list holds that value
                    // plus one items counting from 0; for example, feetInc 3 gives
                    // "0","1","2","3".
                    viewModel.GetAvailableValues(out feetInc, out inchesIncInt, out fractionInchesInc);
                    inchesInc = inchesIncInt;
                } else
                {
                    viewModel.GetAvailableValuesHalfInchResolution(out feetInc, out inchesInc);
                }

                // A list is rebuilt only when its size is wrong. Trimming stops at one item and
                // keeps "0", so index 0 stays valid throughout.
                if (feetInc + 1 != feetPicker.Items.Count)
                {
                    while (feetPicker.Items.Count > 1)
                    {
                        feetPicker.Items.RemoveAt(feetPicker.Items.Count - 1);
                    }
                    if (feetPicker.Items.Count == 0)
                    {
                        feetPicker.Items.Add("0");
                    }
                    for (int i = 1; i < feetInc + 1; i++)
                    {
                        feetPicker.Items.Add(i.ToString());
                    }
                    if (feetPicker.SelectedIndex == -1 && feetPicker.Items.Count > 0)
                    {
                        feetPicker.SelectedIndex = 0;
                    }
                }

                int inchesPickerTotal = 0;
                // Inches
                if (measurementResolution == MeasurementResolution.QuarterOrEighthInch)
                {
                    inchesPickerTotal = (int) inchesInc + 1;
                } else
                {
                    // Each half inch is one item; for example, inchesInc 11.5 gives (int)23 + 1 =
                    // 24 items from 0 to 11.5.
                    inchesPickerTotal = ((int) (inchesInc * 2)) + 1;
                }
                if (inchesPickerTotal != inchesPicker.Items.Count)
                {
                    int oldInches = inchesPicker.SelectedIndex;

                    // Moved to 0 before trimming so the selection never points at an item about to
                    // be removed.
                    inchesPicker.SelectedIndex = 0;
                    while (inchesPicker.Items.Count > 1)
                    {
                        inchesPicker.Items.RemoveAt(inchesPicker.Items.Count - 1);
                    }
                    if (inchesPicker.Items.Count == 0)
                    {
                        inchesPicker.Items.Add("0");
                    }
                    // Inches items
                    if (measurementResolution == MeasurementResolution.QuarterOrEighthInch)
                    {
                        for (int i = 1; i < inchesInc + 1; i++)
                        {
                            inchesPicker.Items.Add(i.ToString());
                        }
                    } else
                    {
                        // Decimal stepping keeps 0.5 increments exact. Sums keep one decimal
                        // place, so labels read "0.5", "1.0", "1.5" in the current culture's
                        // format.
                        for (decimal i = 0.5m; i <= inchesInc; i += 0.5m)
                        {
                            inchesPicker.Items.Add(i.ToString());
                        }
                    }

                    inchesPicker.SelectedIndex = System.Math.Min(inchesPicker.Items.Count, oldInches);
                    // A previous index of -1, meaning nothing was selected, ends here as the first
                    // item.
                    if (inchesPicker.SelectedIndex == -1 && inchesPicker.Items.Count > 0)
                    {
                        inchesPicker.SelectedIndex = 0;
                    }
                }

                // The resolution test comes first and && short-circuits, so the fraction picker,
                // which is null at half-inch resolution, is never touched there.
                if (measurementResolution == MeasurementResolution.QuarterOrEighthInch && fractionInchesInc + 1 != fractionInchesPicker.Items.Count)
                {
                    int oldQuarter = fractionInchesPicker.SelectedIndex;

                    fractionInchesPicker.SelectedIndex = 0;
                    while (fractionInchesPicker.Items.Count > 1)
                    {
                        fractionInchesPicker.Items.RemoveAt(fractionInchesPicker.Items.Count - 1);
                    }
                    if (fractionInchesPicker.Items.Count == 0)
                    {
                        fractionInchesPicker.Items.Add("0/" + viewModel.IncrementDenominator);
                    }
                    // Quarter items
                    for (int i = 1; i < fractionInchesInc + 1; i++)
                    {
                        // With IncrementDenominator 8 and fractionInchesInc 7, the items are "0/8"
                        // through "7/8".
                        fractionInchesPicker.Items.Add(i + "/" + viewModel.IncrementDenominator);
                    }

                    fractionInchesPicker.SelectedIndex = System.Math.Min((int)inchesInc, oldQuarter);
                    if (fractionInchesPicker.SelectedIndex == -1 && fractionInchesPicker.Items.Count > 0)
                    {
                        fractionInchesPicker.SelectedIndex = 0;
                    }
                }

                isInRefresh = false;
            }
        }

        /// <summary>
        /// Setting the format raises a change for MinDepthMessage, since that text is built from
        /// it.
        /// </summary>
        public string MinDepthMessageFormat
        {
            get
            {
                return minDepthMessageFormat;
            }
            set
            {
                minDepthMessageFormat = value;
                OnPropertyChanged(nameof(MinDepthMessage));
            }
        }

        public string MinDepthMessage
        {
            get
            {
                // Falls back to "1/4" when no IDepthViewModel is bound; a denominator of 8 gives
                // "1/8" as the {0} argument.
                var fractionDisplay = "1/4";
                if (BindingContext is IDepthViewModel viewModel)
                {
                    fractionDisplay = "1/" + viewModel.IncrementDenominator;
                }
                return string.Format(minDepthMessageFormat, fractionDisplay);
            }
        }

        private string minDepthMessageFormat;

        public bool ShowMinDepthMessage
        {
            get { return (bool)GetValue(ShowMinDepthMessageProperty); }
            set { SetValue(ShowMinDepthMessageProperty, value); }
        }

        /// <summary>
        /// Defaults to true, so the message shows until a caller sets it false.
        /// </summary>
        public static BindableProperty ShowMinDepthMessageProperty =
            BindableProperty.Create(
                nameof(ShowMinDepthMessage),
                typeof(bool),
                typeof(DepthPickerView),
                true,
                BindingMode.OneWay,
                null,
                OnShowMinDepthChanged);

        private static void OnShowMinDepthChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var depthView = bindable as DepthPickerView;
            // Raises PropertyChanged under the CLR property name for listeners of this view.
            depthView.OnPropertyChanged(nameof(depthView.ShowMinDepthMessage));
        }

        private void HandleBindingContextChanged(object sender, System.EventArgs args)
        {
            IDepthViewModel viewModel = BindingContext as IDepthViewModel;
            if (viewModel != null)
            {
                // Plain assignment, so the model has one callback, and it replaces any earlier
                // one.
                viewModel.AnyDepthIndexChanged = RefreshAvailableDepthPickerValues;

                OnPropertyChanged(nameof(MinDepthMessage));

                // Indexes are read before the refresh because the rebuild resets the pickers to 0,
                // and the two-way bindings would push that back into the model. The saved values
                // are then applied again; -1 means no selection and leaves the picker as it is.
                int feetIndex = viewModel.SelectedFeetIndex;
                int inchesIndex = viewModel.SelectedInchesIndex;
                int quarterIndex = viewModel.SelectedFractionInchesIndex;

                RefreshAvailableDepthPickerValues();

                if (feetIndex != -1)
                {
                    feetPicker.SelectedIndex = feetIndex;
                }
                if (inchesIndex != -1)
                {
                    inchesPicker.SelectedIndex = inchesIndex;
                }
                if (measurementResolution == MeasurementResolution.QuarterOrEighthInch && quarterIndex != -1)
                {
                    fractionInchesPicker.SelectedIndex = quarterIndex;
                }
            }
        }

        /// <summary>
        /// Used only inside nameof to produce binding paths, so the cast's result never matters at
        /// run time.
        /// </summary>
        private TankHeightViewModel ViewModel { get { return BindingContext as TankHeightViewModel; } }
    }
}
