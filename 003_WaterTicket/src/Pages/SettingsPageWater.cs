/*
 * Builds a scrolling settings page: a language selector, a privacy policy row, contact us, EULA
 * and test connection buttons, then a back button, separated by gaps. Every button text and the
 * selected language are bound by SettingsPageViewModelWater property names, so whatever binding
 * context the page gets must expose those properties. Contact, EULA and connection taps are raised
 * as events for whatever owns the page. The privacy button is handled here, through a popup that
 * runs before the link opens.
 */
using System;
using System.Threading.Tasks;
using SelveVia.Forms.Views;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Pages;
using SelveVia.Views;
using WaterTicket.ViewModels;
using Xamarin.Forms;

namespace WaterTicket.Pages
{
    public class SettingsPageWater : FlowScrollingPageBase
    {
        /// <summary>
        /// Holds the selector built in AddLanguagePicker; the chosen language reaches the view
        /// model through the SelectedLanguage binding.
        /// </summary>
        LanguageSelector languageSelector;

        /// <summary>
        /// All three events are raised with the page as sender and null args; with no handler
        /// attached, a tap does nothing.
        /// </summary>
        public event EventHandler ContactUsClicked;
        public event EventHandler TestConnectionClicked;
        public event EventHandler EulaClicked;

        public SettingsPageWater() : base(true)
        {
            CreateLayout();
        }

        /// <summary>
        /// Call order is the top-to-bottom order in MainStackLayout, with a gap after each section.
        /// </summary>
        void CreateLayout()
        {
            AddLanguagePicker();
            AddGap();
            AddPrivacyPolicyView();
            AddGap();
            AddContactUsButton();
            AddGap();
            AddEulaButton();
            AddGap();
            AddTestConnectionButton();
            AddGap();
            var buttonBack = AddBackButton();
            buttonBack.SetBinding(Button.TextProperty, nameof(SettingsPageViewModelWater.BackButtonText));
        }

        void AddLanguagePicker()
        {
            languageSelector = new LanguageSelector();
            languageSelector.SetBinding(SelveVia.Views.LanguageSelector.SelectedLanguageProperty, nameof(SettingsPageViewModelWater.SelectedLanguage));
            MainStackLayout.Children.Add(languageSelector);
        }

        void AddEulaButton()
        {
            var eulaButton = new StyledButton();
            eulaButton.SetBinding(Button.TextProperty, nameof(SettingsPageViewModelWater.EulaButtonText));
            eulaButton.Clicked += (not, used) => { EulaClicked?.Invoke(this, null); };
            MainStackLayout.Children.Add(eulaButton);
        }

        void AddTestConnectionButton()
        {
            var testConnection = new StyledButton();
            testConnection.SetBinding(Button.TextProperty, nameof(SettingsPageViewModelWater.TextConnectionButtonText));
            testConnection.Clicked += (not, used) => { TestConnectionClicked?.Invoke(this, null); };
            MainStackLayout.Children.Add(testConnection);
        }

        void AddContactUsButton()
        {
            var contactUsButton = new StyledButton();
            contactUsButton.SetBinding(Button.TextProperty, nameof(SettingsPageViewModelWater.ContactUsButtonText));
            contactUsButton.Clicked += (not, used) => { ContactUsClicked?.Invoke(this, null); };
            MainStackLayout.Children.Add(contactUsButton);
        }

        void AddPrivacyPolicyView()
        {
            // The star column gives the label the remaining width; the 60-wide column matches the
            // button's WidthRequest of 60.
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 60 },
                },
            };

            var label = new StyledLabel();
            label.SetBinding(Label.TextProperty, nameof(SettingsPageViewModelWater.PrivacyPolicyLabelText));
            label.VerticalTextAlignment = TextAlignment.Center;
            grid.Children.Add(label, 0, 0);

            var button = new StyledButton();
            button.SetBinding(Button.TextProperty, nameof(SettingsPageViewModelWater.ViewPrivacyPolicyButtonText));
            button.HorizontalOptions = LayoutOptions.End;
            button.WidthRequest = 60;
            button.Clicked += async (not, used) =>
            {
                await PrivacyLinkTapped();
            };

            grid.Children.Add(button, 1, 0);

            MainStackLayout.Children.Add(grid);
        }

        async Task PrivacyLinkTapped()
        {
            // The URI is opened only inside the callback passed to the popup, so the app is left
            // only if that callback runs.
            await SelveVia.Container.Get<IPopup>().ShowContinueBackMessage(Strings.Get("T_LeaveAppPrivacy_SettingsPage"),
                () =>
                {
                    Device.OpenUri(new Uri("https://www.ticketvendor.example/privacy"));
                });
        }

        new public class Ids
        {
            public const string DebugPageButton = nameof(DebugPageButton);
        }
    }
}
