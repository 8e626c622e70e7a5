/*
 * Builds the form page for registering a multi-user device. Two labeled entries are bound to the
 * view model's DeviceName and CompanyCode, followed by Submit and Cancel buttons, a flexible
 * spacer and a small connection-test icon. Submit only raises NextClicked, so the page's owner
 * reads the bound values and acts on them. The test icon shows a spinner, runs the connection test
 * and shows its result text, or sends any exception to metric reporting.
 */
using System;
using SelveVia.Content;
using SelveVia.Forms.Views;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.ViewModels;
using SelveVia.Views;
using Xamarin.Forms;

namespace SelveVia.Pages
{
    public class RegisterCompanyPage : FlowScrollingPageBase
    {
        public class Ids : FlowPageBase.Ids
        {
            public const string DeviceNameEntry = "DeviceName_Entry";
            public const string CompanyAuthCodeEntry = "CompanyAuthCode_Entry";
        }

        public RegisterCompanyViewModel ViewModel { get => BindingContext as RegisterCompanyViewModel; }

        public RegisterCompanyPage() : base(true)
        {
            CreateLayout();
        }

        protected void CreateLayout()
        {
            AddGap(10);

            // AddLabeledEntry appends to MainStackLayout in call order, so the device name pair
            // appears above the auth code pair.
            var (deviceNameLabel, deviceNameEntry) = Layouts.AddLabeledEntry(MainStackLayout);

            AddGap(10);

            var (authCodeLabel, authCodeEntry) = Layouts.AddLabeledEntry(MainStackLayout);

            deviceNameLabel.Text = Strings.Get("T_DeviceName_RegistrationFlow");
            deviceNameEntry.Keyboard = Keyboard.Text;
            deviceNameEntry.AutomationId = Ids.DeviceNameEntry;
            // Binding paths come from nameof, so renaming the view model properties keeps this
            // binding in step at compile time.
            deviceNameEntry.SetBinding(Entry.TextProperty, nameof(ViewModel.DeviceName));

            authCodeLabel.Text = Strings.Get("T_CompanyAuthCode_RegistrationFlow");
            authCodeEntry.Keyboard = Keyboard.Numeric;
            authCodeEntry.AutomationId = Ids.CompanyAuthCodeEntry;
            authCodeEntry.SetBinding(Entry.TextProperty, nameof(ViewModel.CompanyCode));

            AddGap(10);

            // Submit raises NextClicked with this page as sender and null args, and null is passed
            // as the cancel action.
            AddBackNextButtons(() =>
            {
                NextClicked.Invoke(this, null);
            }, null, Strings.Get("T_Submit"), Strings.Get("T_Cancel"));

            AddSpacingBox();

            AddConnectionTestButton();
        }

        void AddSpacingBox()
        {
            var spacingBox = new BoxView();
            // FillAndExpand lets the spacer absorb the leftover height, pushing the test icon
            // toward the bottom when the form is shorter than the screen.
            spacingBox.VerticalOptions = LayoutOptions.FillAndExpand;
            MainStackLayout.Children.Add(spacingBox);
        }

        private void AddConnectionTestButton()
        {
            var button = new SelveVia.Forms.Views.ImageButton();
            button.HorizontalOptions = LayoutOptions.Start;
            button.Clicked += HandleConnectionTestButton;
            button.ImageSource = Container.Get<ContentManager>().LoadGlobal("icon_connectiontest.png");
            button.WidthRequest = 48;
            button.HeightRequest = 48;

            MainStackLayout.Children.Add(button);
        }

        async void HandleConnectionTestButton(object sender, EventArgs args)
        {
            var popup = Container.Get<IPopup>();
            // The spinner is shown before the try block, so a failure in ShowSpinner itself is not
            // caught by the handler below.
            await popup.ShowSpinner(Strings.Get("T_TestingConnection_Popup"));

            try
            {
                var results = await Container.Get<IConnectionTesting>().TestConnection();
                // On success the spinner is hidden before the results text is shown, so the
                // message does not appear behind it.
                await popup.HideSpinnersAndToast();
                await popup.ShowMessage(results);
            }
            catch (Exception ex)
            {
                // The exception is reported with the handler name, its type and its message. The
                // spinner is then hidden on this path as well.
                Container.Get<IMetricReporting>().Track(nameof(HandleConnectionTestButton), ex.GetType().ToString(), ex.Message);
                await popup.HideSpinnersAndToast();
            }
        }

        public event EventHandler NextClicked;
    }
}
