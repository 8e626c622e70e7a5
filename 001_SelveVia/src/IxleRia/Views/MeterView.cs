/*
 * Builds a vertical form for a meter reading from whatever MeterViewModel is the binding context,
 * and rebuilds all of its children each time that context changes. A field section appears only
 * when its Has flag is true at build time, and is usually a title label, a numeric entry and a
 * 20-unit transparent gap. Fields are bound by property name: the title to the name plus "Title",
 * the entry's text two-way, and its enabled state to the name plus "Enabled", so each field's
 * view-model property needs those two companions.
 */
using System;
using SelveVia;
using SelveVia.Forms;
using SelveVia.Forms.ValueConverters;
using SelveVia.Forms.Views;
using SelveVia.ValueConverters;
using SelveVia.Views;
using IxleRia.ViewModels;
using Xamarin.Forms;

namespace IxleRia.Views
{
    public class MeterView : StackLayout
    {
        /// <summary>
        /// Null when the binding context is not a MeterViewModel, in which case the handler builds
        /// nothing.
        /// </summary>
        MeterViewModel ViewModel => BindingContext as MeterViewModel;

        public MeterView()
        {
            // All content is created in the handler, so a view with no binding context stays
            // empty.
            this.BindingContextChanged += HandleBindingContextChanged;
        }

        private void HandleBindingContextChanged(object sender, EventArgs args)
        {
            // Clearing first makes a new binding context replace the previous fields instead of
            // adding to them.
            Children.Clear();

            // With no stack spacing, only the 20-unit BoxView gaps separate the sections.
            Spacing = 0;

            var viewModel = ViewModel;

            if (viewModel == null)
            {
                return;
            }

            // The Has flags are read once here and not bound, so changing one later has no effect
            // until the binding context changes again.
            if (viewModel.HasGrossVolume)
            {
                AddTitleLabel(this, nameof(viewModel.GrossVolume));

                // The entry shows only while GrossVolumeEnabled is true; the calculated display
                // label below binds its visibility to the same flag through InverterConverter.
                AddEntry(this, nameof(viewModel.GrossVolume), allowDecimal: true, allowNegative: false, isNumeric: true, isNullable: true)
                    .SetBinding(IsVisibleProperty, nameof(viewModel.GrossVolumeEnabled));

                var warningMaxGrossVolume = new StyledWarning();
                warningMaxGrossVolume
                    .SetBinding(StyledWarning.TextProperty, nameof(viewModel.MaxGrossVolumeMessage));
                warningMaxGrossVolume.SetBinding(IsVisibleProperty, nameof(viewModel.MaxGrossVolumeMessage), converter: new StringToVisibleNullConverter());
                this.Children.Add(warningMaxGrossVolume);

                AddValueLabel(this, nameof(viewModel.CalculatedGrossVolumeDisplay))
                    .SetBinding(IsVisibleProperty, nameof(viewModel.GrossVolumeEnabled), converter: new InverterConverter());

                AddGap(20);
            }

            if (viewModel.HasNetVolume)
            {
                AddTitleLabel(this, nameof(viewModel.NetVolume));

                // Same pattern as gross volume: an entry tied to NetVolumeEnabled, a warning for
                // MaxNetVolumeMessage and a calculated label bound to the inverted flag.
                AddEntry(this, nameof(viewModel.NetVolume), allowDecimal: true, allowNegative: false, isNumeric: true, isNullable: true)
                    .SetBinding(IsVisibleProperty, nameof(viewModel.NetVolumeEnabled));

                var warningMaxNetVolume = new StyledWarning();
                warningMaxNetVolume.SetBinding(StyledWarning.TextProperty, nameof(viewModel.MaxNetVolumeMessage));
                warningMaxNetVolume.SetBinding(IsVisibleProperty, nameof(viewModel.MaxNetVolumeMessage), converter: new StringToVisibleNullConverter());
                 this.Children.Add(warningMaxNetVolume);

                AddValueLabel(this, nameof(viewModel.CalculatedNetVolumeDisplay))
                    .SetBinding(IsVisibleProperty, nameof(viewModel.NetVolumeEnabled), converter: new InverterConverter());

                AddGap(20);
            }

            if (viewModel.HasOpenMeter)
            {
                // Readings, gravities, weights and the other plain fields use the title-plus-entry
                // helper with decimals allowed; only the two temperature fields allow negative
                // values.
                AddNullableNumericLabelAndEntry(this, nameof(viewModel.OpeningMeterReading), allowDecimal: true, allowNegative: false);
                AddGap(20);
            }

            if (viewModel.HasCloseMeter)
            {
                AddNullableNumericLabelAndEntry(this, nameof(viewModel.ClosingMeterReading), allowDecimal: true, allowNegative: false);
                // HasCloseMeter is already true inside this block, so the difference banner
                // depends only on HasOpenMeter.
                if (viewModel.HasOpenMeter && viewModel.HasCloseMeter)
                {
                    var warningCloseMinusOpen = new StyledWarning() { HorizontalOptions = LayoutOptions.Center };
                    // Uses the inverted page background with the normal page background as text
                    // colour, unlike the other warnings.
                    warningCloseMinusOpen.BackgroundColor = Styling.PageBackgroundColorInverted;
                    warningCloseMinusOpen.TextColor = Styling.PageBackgroundColor;
                    warningCloseMinusOpen.FontSize = 15;
                    warningCloseMinusOpen.SetBinding(StyledWarning.TextProperty, nameof(viewModel.CloseMinusOpenDisplay));
                    // Visibility comes from CloseMinusOpenDisplayVisible rather than from the
                    // text.
                    warningCloseMinusOpen.SetBinding(StyledWarning.IsVisibleProperty, nameof(viewModel.CloseMinusOpenDisplayVisible));
                    this.Children.Add(warningCloseMinusOpen);
                }
                AddGap(20);
            }

            if (viewModel.HasObsGravity)
            {
                AddNullableNumericLabelAndEntry(this, nameof(viewModel.ObsGravity), allowDecimal: true, allowNegative: false);
                AddGap(20);
            }

            if (viewModel.HasActualGravity)
            {
                AddNullableNumericLabelAndEntry(this, nameof(viewModel.CorrectedGravity), allowDecimal: true, allowNegative: false);
                AddGap(20);
            }

            if (viewModel.HasSpecificGravity)
            {
                AddNullableNumericLabelAndEntry(this, nameof(viewModel.SpecificGravity), allowDecimal: true, allowNegative: false);
                AddGap(20);
            }

            if (viewModel.HasObsTemp)
            {
                AddNullableNumericLabelAndEntry(this, nameof(viewModel.ObsTemperature), allowDecimal: true, allowNegative: true);
                AddGap(20);
            }

            if (viewModel.HasAverageTemp)
            {
                AddNullableNumericLabelAndEntry(this, nameof(viewModel.AverageTemperature), allowDecimal: true, allowNegative: true);
                AddGap(20);
            }

            if (viewModel.HasBSWPercent)
            {
                AddNullableNumericLabelAndEntry(this, nameof(viewModel.BSW), allowDecimal: true, allowNegative: false);
                AddGap(20);
            }

            if (viewModel.EffectivelyHasMeterFactor)
            {
                AddNullableNumericLabelAndEntry(this, nameof(viewModel.MeterFactor), allowDecimal: true, allowNegative: false);
                AddGap(20);
            }

            if (viewModel.HasMiles)
            {
                AddNullableNumericLabelAndEntry(this, nameof(viewModel.Miles), allowDecimal: true, allowNegative: false);
                AddGap(20);
            }

            if (viewModel.HasGrossWeight)
            {
                AddNullableNumericLabelAndEntry(this, nameof(viewModel.GrossWeight), allowDecimal: true, allowNegative: false);
                AddGap(20);
            }

            if (viewModel.HasUnloadedWeight)
            {
                AddNullableNumericLabelAndEntry(this, nameof(viewModel.UnloadedWeight), allowDecimal: true, allowNegative: false);
                AddGap(20);
            }

            if (viewModel.HasTareWeight)
            {
                AddNullableNumericLabelAndEntry(this, nameof(viewModel.TareWeight), allowDecimal: true, allowNegative: false);
                AddGap(20);
            }

            if (viewModel.HasNetWeight)
            {
                AddNullableNumericLabelAndEntry(this, nameof(viewModel.NetWeight), allowDecimal: true, allowNegative: false);
                AddGap(20);
            }

            if (viewModel.HasBillableBarrels)
            {
                AddNullableNumericLabelAndEntry(this, nameof(viewModel.BillableBarrels), allowDecimal: true, allowNegative: false);
                AddGap(20);
            }
        }

        /// <summary>
        /// Adds a centred label whose text is bound to the named view-model property, appending it
        /// to this view's children.
        /// </summary>
        private StyledLabel AddValueLabel(MeterView meterView, string valueBinding)
        {
            var label = new StyledLabel();
            label.SetBinding(Label.TextProperty, valueBinding);
            label.HorizontalOptions = LayoutOptions.CenterAndExpand;
            Children.Add(label);
            return label;
        }

        /// <summary>
        /// Used for the plain numeric fields: a title label, then an entry that is always numeric
        /// and nullable, both added to the given layout.
        /// </summary>
        private void AddNullableNumericLabelAndEntry(StackLayout stackLayout, string property, bool allowDecimal = false, bool allowNegative = false)
        {
            AddTitleLabel(stackLayout, property);
            AddEntry(stackLayout, property, allowDecimal: allowDecimal, allowNegative: allowNegative, isNumeric: true, isNullable: true);
        }

        private static void AddTitleLabel(StackLayout stackLayout, string property)
        {
            var titleLabel = new StyledLabel() { HorizontalOptions = LayoutOptions.Center };
            // The caption comes from a companion property named with a "Title" suffix, for example
            // NetVolumeTitle for NetVolume.
            titleLabel.SetBinding(Label.TextProperty, property + "Title");
            stackLayout.Children.Add(titleLabel);
        }

        private ExtendedEntry AddEntry(StackLayout stackLayout, string property, bool allowDecimal, bool allowNegative, bool isNumeric, bool isNullable)
        {
            // AllowDecimal and AllowNegative stay off for non-numeric entries, and AutomationId
            // becomes "ID_" plus the property name, such as ID_Miles.
            var entry = new ExtendedEntry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Keyboard = isNumeric ? Keyboard.Numeric : Keyboard.Default,
                AllowDecimal = isNumeric && allowDecimal,
                AllowNegative = isNumeric && allowNegative,
                AutomationId = "ID_" + property
            };
            // Without isNullable the converter stays null and the text binds without conversion.
            IValueConverter converter = null;
            if (isNullable)
            {
                converter = new NullableDecimalToStringConverter();
            }

            // Two-way, so typed text flows back to the view-model property as well as showing its
            // value.
            entry.SetTextAndErrorBinding(property, BindingMode.TwoWay, converter);

            // Enabled state binds to a companion named with an "Enabled" suffix, such as
            // MilesEnabled; gross and net volume entries also bind visibility to that same
            // property.
            entry.SetBinding(IsEnabledProperty, property + "Enabled");

            stackLayout.Children.Add(entry);

            return entry;
        }

        private BoxView AddGap(double size)
        {
            // A transparent box of fixed height serves as vertical space, since the layout itself
            // has zero spacing.
            var boxView = new BoxView { HeightRequest = size, Color = Color.Transparent };
            Children.Add(boxView);
            return boxView;
        }
    }
}
