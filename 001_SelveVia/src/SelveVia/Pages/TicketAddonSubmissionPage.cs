/*
 * Shows the outcome of a ticket addon submission: a message, an image status row with an icon and
 * text, a button to resend unsent images, and an async next button, all bound to
 * TicketAddonSubmissionViewModel. The owner assigns the public NextClicked and
 * ResubmitUnsentImagesClicked delegates. The navigation bar's back button is hidden and the
 * hardware back button is routed to NextClicked, so leaving takes the same path as Next.
 */
using System;
using System.Threading.Tasks;
using SelveVia.Forms;
using SelveVia.Forms.Views;
using SelveVia.Managers;
using SelveVia.ViewModels;
using Xamarin.Forms;

namespace SelveVia.Pages
{
    public class TicketAddonSubmissionPage : FlowPageBase
    {
        public Func<Task> NextClicked;
        public Func<Task> ResubmitUnsentImagesClicked;

        public TicketAddonSubmissionPage() : base(true, false, true)
        {
            NavigationPage.SetHasBackButton(this, false);
            CreateLayout();
        }

        protected override bool OnBackButtonPressed()
        {
            // The returned task is not awaited; returning true suppresses the default back
            // navigation.
            NextClicked();

            return true;
        }

        private void CreateLayout()
        {
            var label = new StyledLabel();
            label.SetBinding(StyledLabel.TextProperty, nameof(TicketAddonSubmissionViewModel.Message));
            MainStackLayout.Children.Add(label);

            AddGap(5);

            var imageStatusLayout = new StackLayout
            {
                BackgroundColor = Styling.CollapsibleColor,
                Orientation = StackOrientation.Horizontal
            };
            // The whole status row hides together when ShowImageStatus is false.
            imageStatusLayout.SetBinding(StackLayout.IsVisibleProperty, nameof(TicketAddonSubmissionViewModel.ShowImageStatus));
            MainStackLayout.Children.Add(imageStatusLayout);

            var imageIcon = new Image();
            imageIcon.SetBinding(Image.SourceProperty, nameof(TicketAddonSubmissionViewModel.ImageIconFile));
            imageStatusLayout.Children.Add(imageIcon);

            var imageMessage = new StyledLabel();
            imageMessage.SetBinding(StyledLabel.TextProperty, nameof(TicketAddonSubmissionViewModel.ImageMessage));
            imageMessage.HorizontalOptions = LayoutOptions.Fill;
            imageStatusLayout.Children.Add(imageMessage);

            AddGap(10);

            var resubmitPhotosButton = new StyledButton { Text = Strings.Get("T_ResubmitUnsentTicketImages_AfterTicketCreationPage") };

            resubmitPhotosButton.Clicked += (not, used) =>
            {
                // The delegate is read at click time and its task is discarded.
                ResubmitUnsentImagesClicked();
            };

            resubmitPhotosButton.HeightRequest = 50;

            resubmitPhotosButton.SetBinding(StyledButton.IsVisibleProperty, nameof(TicketAddonSubmissionViewModel.ShowImageResubmitButton));

            MainStackLayout.Children.Add(resubmitPhotosButton);

            AddGap(10);

            // The lambda reads NextClicked when clicked, so the field may be assigned after
            // construction.
            AddAsyncNextButton(() => NextClicked());
        }
    }
}
