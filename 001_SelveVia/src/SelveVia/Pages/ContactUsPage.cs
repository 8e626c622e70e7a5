/*
 * Builds a static contact page by stacking a localized heading and a fixed phone number label in
 * the main layout, then a back button. The inherited subtitle bar is hidden once the layout is
 * built.
 */
using SelveVia.Forms.Cells;
using SelveVia.Forms.ValueConverters;
using SelveVia.Forms.Views;
using SelveVia.Managers;
using Xamarin.Forms;

namespace SelveVia.Pages
{
    public class ContactUsPage : FlowPageBase
    {
        private bool ShowSubtitleBar { get; set; }

        public ContactUsPage() : base(true, false, true)
        {            
            // The page is its own binding context, so any binding on its child views resolves
            // against this page's properties.
            this.BindingContext = this;

            CreateLayout();

            // Runs after CreateLayout, so the subtitle bar is hidden once all the content has been
            // added.
            subtitleBar.IsVisible = false;
        }

        private void CreateLayout()
        {
            ShowSubtitleBar = false;
            StyledLabel titleLabel = new StyledLabel();
            titleLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            titleLabel.Text = Strings.Get("T_SelveViaCustomerService_ContactUs");
            MainStackLayout.Children.Add(titleLabel);

            StyledLabel phoneNumberLabel = new StyledLabel();
            phoneNumberLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            phoneNumberLabel.Text = "(555) 010-0100";
            // Reuses the general text page's message id with a "_0" suffix, so UI automation that
            // looks up that id finds the phone number on this page.
            phoneNumberLabel.AutomationId = GeneralTextPage.Ids.GeneralTextPageMessage + "_0";
            MainStackLayout.Children.Add(phoneNumberLabel);                       

            AddBackButton();
        }
    }
}
