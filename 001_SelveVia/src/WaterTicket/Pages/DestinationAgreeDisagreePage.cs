/*
 * Shows a centred question, the destination summary bound from the view model, and agree and
 * disagree buttons whose handlers forward to the matching event. The cancel handler and cancel
 * text are passed as null, so only the two choices are offered. Subscribers to AgreeClicked or
 * DisagreeClicked decide what happens next.
 */
using System;
using System.Threading.Tasks;
using SelveVia.Managers;
using SelveVia.Pages;
using SelveVia.Models;
using SelveVia.Forms.Views;
using Xamarin.Forms;
using SelveVia.Forms;

namespace WaterTicket.Pages
{
    public class DestinationAgreeDisagreePage : FlowGridPageBase
    {
        /// <summary>
        /// Because of the as-cast, this is null whenever the BindingContext is not a
        /// DestinationAgreeDisagreeViewModel.
        /// </summary>
        private ViewModels.DestinationAgreeDisagreeViewModel ViewModel => BindingContext as ViewModels.DestinationAgreeDisagreeViewModel;

        public event Func<Task> AgreeClicked;
        public event Func<Task> DisagreeClicked;

        public DestinationAgreeDisagreePage() : base(true, true)
        {
        }

        protected override void CreateLayout(bool shouldScroll)
        {
            // The base layout runs first, so the children added below come after whatever the base
            // puts in MainStackLayout.
            base.CreateLayout(shouldScroll);

            // Create the top label's text
            var topLabel = CreateTopLabel();
            MainStackLayout.Children.Add(topLabel);
            // A gap of 15 separates the question from the destination text.
            AddGap(15);

            // Create the destination display
            var destinationDisplay = CreateDestinationDisplay();
            MainStackLayout.Children.Add(destinationDisplay);

            // Accept/Reject Buttons:
            AddAcceptRejectCancelButtons(
                HandleAgreeClicked,
                HandleDisagreeClicked,
                null,
                Strings.Get("T_Agree_AgreeDisagree"),
                Strings.Get("T_Disagree_AgreeDisagree"),
                null);
        }

        private View CreateTopLabel()
        {
            var topLabel = new StyledLabel
            {
                Text = Strings.Get("T_DoYouAgreeWithDestination_AgreeDisagree"),
                HorizontalOptions = LayoutOptions.Center
            };
            return topLabel;
        }

        private View CreateDestinationDisplay()
        {
            // Create the view
            var destinationLabel = new StyledLabel();
            // The binding path comes from nameof, so renaming the view model property keeps this
            // binding in step; the text updates whenever DestinationDisplay is set.
            destinationLabel.SetBinding(Label.TextProperty, nameof(ViewModels.DestinationAgreeDisagreeViewModel.DestinationDisplay));
            destinationLabel.AutomationId = Ids.DestinationDescriptionLabel;
            destinationLabel.FontSize = Styling.LargeFontSize;
            return destinationLabel;
        }

        private async Task HandleAgreeClicked()
        {
            // With no subscriber, the click does nothing rather than throwing.
            if (AgreeClicked != null)
                await AgreeClicked();
        }

        private async Task HandleDisagreeClicked()
        {
            if (DisagreeClicked != null)
                await DisagreeClicked();
        }

        public class Ids
        {
            /// <summary>
            /// The id string equals the constant's name, for UI tests that look up the label.
            /// </summary>
            public const string DestinationDescriptionLabel = nameof(DestinationDescriptionLabel);
        }
    }
}
