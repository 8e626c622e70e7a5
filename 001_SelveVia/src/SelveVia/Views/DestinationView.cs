/*
 * Builds a vertical form of three labelled fields for destination, facility operator and
 * for-the-account-of text, bound by name to DestinationViewModel properties. Each field is a Grid
 * that stacks an editable entry and a read-only label in the same cell, both bound to the same
 * text property. The entry's visibility follows AreTextBoxesEnabled, and the label's follows the
 * same flag through InverterConverter. The third label and field also follow
 * IsForTheAccountOfVisible.
 */
using Xamarin.Forms;
using SelveVia.ViewModels;
using System.Collections.Generic;
using System;
using SelveVia.Forms;
using SelveVia.Forms.ValueConverters;

namespace SelveVia.Views
{
    public class DestinationView : StackLayout
    {
        public DestinationView()
        {
            // Bindings are only set up here; they resolve once a BindingContext arrives.
            CreateLayout();
            BindingContextChanged += HandleBindingContextChanged;
        }

        public class Ids
        {
            public const string DestinationEntry = "DestinationTextEntry";
            public const string FacilityOperatorEntry = "FacilityOperatorTextEntry";
            public const string ForTheAccountOfEntry = "ForTheAccountOfTextEntry";
        }

        private void CreateLayout()
        {
            Spacing = 0;

            CreateOptionallyEnabledTextBoxUi(this);
        }

        private SelveVia.Forms.Views.StyledLabel AddLabelTo(StackLayout stackLayout, string labelText)
        {
            var label = new SelveVia.Forms.Views.StyledLabel()
            {
                Text = labelText,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = Styling.LargeFontSize
            };

            stackLayout.Children.Add(label);

            return label;
        }
        private void CreateOptionallyEnabledTextBoxUi(StackLayout stackLayout)
        {
            // This first gap sits in the outer stack above the inner one; later gaps sit inside
            // the inner stack.
            AddGap(12, stackLayout);

            var insideStackLayout = new StackLayout();
            stackLayout.Children.Add(insideStackLayout);
            insideStackLayout.Spacing = 0;

            AddLabelTo(insideStackLayout, SelveVia.Managers.Strings.Get("T_DestinationDescriptionLabel_DestinationUi"));
            AddTextBoxTo(insideStackLayout, nameof(ViewModel.DestinationText), Ids.DestinationEntry);

            AddGap(12, insideStackLayout);

            AddLabelTo(insideStackLayout, SelveVia.Managers.Strings.Get("T_DestinationFacilityOperatorLabel_DestinationUi"));
            AddTextBoxTo(insideStackLayout, nameof(ViewModel.FacilityOperatorText), Ids.FacilityOperatorEntry);

            AddGap(12, insideStackLayout);

            // SetBinding is applied to the returned heading label and the returned Grid, so
            // heading and field hide together.
            AddLabelTo(insideStackLayout, SelveVia.Managers.Strings.Get("T_FtacoLabel_DestinationUi")).SetBinding(IsVisibleProperty, nameof(ViewModel.IsForTheAccountOfVisible));
            AddTextBoxTo(insideStackLayout, nameof(ViewModel.ForTheAccountOfText), Ids.ForTheAccountOfEntry).SetBinding(IsVisibleProperty, nameof(ViewModel.IsForTheAccountOfVisible));
        }

        /// <summary>
        /// Entry and label share one grid cell and the same AutomationId.
        /// </summary>
        private Grid AddTextBoxTo(StackLayout stackLayout, string binding, string automationId, string alternateVisibilityBinding = null)
        {
            Grid entryAndLabel = new Grid();

            var entry = new SelveVia.Forms.Views.ExtendedEntry()
            {
                AutomationId = automationId,
            };
            entry.SetTextAndErrorBinding(binding);
            entry.SetBinding(IsVisibleProperty, nameof(ViewModel.AreTextBoxesEnabled));
            entry.CapitalizeWords = true;

            entryAndLabel.Children.Add(entry);

            var label = new SelveVia.Forms.Views.StyledLabel()
            {
                AutomationId = automationId,
                BackgroundColor = Styling.FieldTextBackgroundColor,
                TextColor = Styling.FieldTextColor,
                FontSize = Styling.LargeFontSize,
                HorizontalTextAlignment = TextAlignment.Center,
            };
            label.SetBinding(Label.TextProperty, binding);
            var inverter = new InverterConverter();
            // Bound to the same flag as the entry, passed through InverterConverter.
            label.SetBinding(IsVisibleProperty, nameof(ViewModel.AreTextBoxesEnabled), converter: inverter);

            entryAndLabel.Children.Add(label);

            stackLayout.Children.Add(entryAndLabel);

            return entryAndLabel;
        }

        /// <summary>
        /// Spacing is 0 on these stacks, so a transparent BoxView of gapSize height provides the
        /// vertical space.
        /// </summary>
        private void AddGap(int gapSize, StackLayout stackLayout)
        {
            IList<View> children = stackLayout.Children;
            var gap = new BoxView() { Color = Color.Transparent };
            gap.HeightRequest = gapSize;
            children.Add(gap);
        }

        private void HandleBindingContextChanged(object sender, System.EventArgs args)
        {
        }

        /// <summary>
        /// Only read inside nameof to produce binding paths.
        /// </summary>
        private DestinationViewModel ViewModel { get { return BindingContext as DestinationViewModel; } }
    }
}
