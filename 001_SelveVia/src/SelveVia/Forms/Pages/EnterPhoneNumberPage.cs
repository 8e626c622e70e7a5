/*
 * Builds a vertical page that asks for a phone number. It shows a title, a telephone-keyboard
 * entry bound to PhoneNumber, a submit button, a "No Thanks" back button and a detail text, all
 * taken from the IEnterPhoneVM given as binding context.
 */
using System.Windows.Input;
using SelveVia.Forms.Views;
using SelveVia.Interfaces;
using Xamarin.Forms;

namespace SelveVia.Forms.Pages
{
    public class EnterPhoneNumberPage: SelveVia.Pages.FlowScrollingPageBase
    {
        /// <summary>
        /// This returns null whenever the binding context is missing or is not an IEnterPhoneVM.
        /// </summary>
        private IEnterPhoneVM EnterPhoneVM { get => BindingContext as IEnterPhoneVM; }

        public EnterPhoneNumberPage(IEnterPhoneVM enterPhoneVM) : base(true)
        {
            // With a null view model, no binding context is set and no layout is built, so the
            // page stays empty.
            if (enterPhoneVM != null)
            {
                BindingContext = enterPhoneVM;
                CreateLayout();
            }
        }

        void CreateLayout()
        {
            MainStackLayout.Spacing = 5;

            var boxView = new BoxView
            {
                Color = Color.Transparent,
                HeightRequest = 20,
            };
            MainStackLayout.Children.Add(boxView);

            var titleLabel = new StyledLabel();
            titleLabel.SetBinding(Label.TextProperty, nameof(EnterPhoneVM.TitleText));
            MainStackLayout.Children.Add(titleLabel);

            var phoneEntry = new ExtendedEntry
            {
                Keyboard = Keyboard.Telephone,
                AutomationId = "PhoneNumber_Entry",
            };
            phoneEntry.SetBinding(Entry.TextProperty, nameof(EnterPhoneVM.PhoneNumber));
            MainStackLayout.Children.Add(phoneEntry);

            // The command captures HandleSubmit on the view model present at build time. Replacing
            // the binding context later does not retarget this button or the back button.
            var submitPhoneButton = new StyledButton
            {
                Text = "Submit Phone Number",
                Command = new Command(EnterPhoneVM.HandleSubmit),
                AutomationId = "SubmitPhoneNumber_Button",
            };
            MainStackLayout.Children.Add(submitPhoneButton);

            AddBackButton(EnterPhoneVM.HandleCancel, "No Thanks");

            var detailLabel = new StyledLabel();
            detailLabel.SetBinding(Label.TextProperty, nameof(EnterPhoneVM.DetailText));
            MainStackLayout.Children.Add(detailLabel);
        }
    }
}
