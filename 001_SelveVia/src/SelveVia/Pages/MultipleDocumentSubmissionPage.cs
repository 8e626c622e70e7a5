/*
 * Shows the send status of several documents: an icon key in the top area explaining the status
 * icons, a CollectionView of DocumentSubmissionCell rows bound to the view model's Documents, and
 * an OK button in the bottom area. TopStackLayout, MainStackLayout and BottomStackLayout come from
 * FlowGridPageBase. Leaving the page goes through the NextClicked delegate, called by the OK
 * button and by the hardware back button when OK is visible; the navigation bar back button is
 * hidden and back presses are always consumed.
 */
namespace SelveVia.Pages
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Cells;
    using Interfaces;
    using Managers;
    using Content;
    using Models;
    using ViewModels;
    using Views;
    using Xamarin.Forms;
    using Forms.Views;

    public class MultipleDocumentSubmissionPage : FlowGridPageBase
    {
        /// <summary>
        /// A plain delegate field rather than an event, assigned by the caller and invoked by both
        /// the OK button and the back handler.
        /// </summary>
        public Func<Task> NextClicked;

        MultipleDocumentSubmissionViewModel ViewModel => BindingContext as MultipleDocumentSubmissionViewModel;

        public MultipleDocumentSubmissionPage() : base(false, true)
        {
            NavigationPage.SetHasBackButton(this, false);
            CreateLayout();
        }

        private void CreateLayout()
        {
            var iconKey = CreateKey();
            TopStackLayout.Children.Add(iconKey);

            var imagesCollectionView = CreateCollectionView();
            // Start keeps the list at the top instead of stretching to fill the main area.
            imagesCollectionView.VerticalOptions = LayoutOptions.Start;
            MainStackLayout.Children.Add(imagesCollectionView);
            
            var okButton = CreateOkButton();
            BottomStackLayout.Children.Add(okButton);
        }

        private View CreateKey()
        {
            // Each entry pairs a status icon with its localized label, shown in this order.
            return new IconKeyView(
                new List<IconKeyView.IconInfo>()
                {
                    new IconKeyView.IconInfo("icon_sent.png", Strings.Get("T_Sent_Common")),
                    new IconKeyView.IconInfo("icon_failure.png", Strings.Get("T_Unsent_Common")),
                    new IconKeyView.IconInfo("Refresh.png", Strings.Get("T_Sending_Common")),
                    new IconKeyView.IconInfo(DocumentSubmissionViewModel.HourglassImageName, Strings.Get("T_WaitingToSend_Common")),
                }
            );
        }

        private View CreateOkButton()
        {
            var button = CreateNextButton(() => { this.NextClicked(); }, "OK");
            // The OK button is shown only while the view model's IsOkButtonVisible is true.
            button.SetBinding(IsVisibleProperty, nameof(MultipleDocumentSubmissionViewModel.IsOkButtonVisible));
            return button;
        }

        private CollectionView CreateCollectionView()
        {
            CollectionView imagesCollectionView = new CollectionView();
            imagesCollectionView.SetBinding(ItemsView.ItemsSourceProperty, nameof(MultipleDocumentSubmissionViewModel.Documents));
            // The template creates a new DocumentSubmissionCell for each document item.
            imagesCollectionView.ItemTemplate = new DataTemplate(() => new DocumentSubmissionCell());

            return imagesCollectionView;
        }

        protected override bool OnBackButtonPressed()
        {
            // When OK is hidden, back presses are ignored; when visible, back acts like OK.
            if (this.ViewModel?.IsOkButtonVisible == true)
            {
                this.NextClicked(); //Force the user to use the OK button to reset this page
            }

            return true;
        }
    }
}
