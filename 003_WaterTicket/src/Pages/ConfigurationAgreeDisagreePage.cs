/*
 * Shows a confirmation screen that asks the user to agree with a configuration: a centred prompt,
 * a large label bound to the view model's ConfigurationDisplay, and agree and disagree buttons.
 * The page takes no action of its own; each button press is forwarded to the AgreeClicked or
 * DisagreeClicked event, so a subscriber decides what agreeing or disagreeing means.
 */
using SelveVia.Forms.Views;
using SelveVia.Managers;
using SelveVia.Pages;
using Xamarin.Forms;
using System;
using System.Threading.Tasks;
using WaterTicket.ViewModels;

namespace WaterTicket.Pages
{
	public class ConfigurationAgreeDisagreePage : FlowGridPageBase
    {
        public event Func<Task> AgreeClicked;
        public event Func<Task> DisagreeClicked;

        /// <summary>
        /// Null when BindingContext is some other type; it is used here only inside nameof, so the
        /// binding path stays "ConfigurationDisplay" either way.
        /// </summary>
        ConfigurationAgreeDisagreeViewModel ViewModel => BindingContext as ConfigurationAgreeDisagreeViewModel;

        public ConfigurationAgreeDisagreePage() : base(true, true)
        { }

        protected override void CreateLayout(bool shouldScroll)
        {
            base.CreateLayout(shouldScroll);

            var topLabel = CreateTopLabel();
            MainStackLayout.Children.Add(topLabel);

            AddGap(15);

            var statusDisplay = CreateConfigurationDisplay();
            MainStackLayout.Children.Add(statusDisplay);

            AddAcceptRejectCancelButtons(
                HandleAgreeClicked,
                HandleDisagreeClicked,
                null,
                acceptText: Strings.Get("T_Agree_AgreeDisagree"),
                rejectText: Strings.Get("T_Disagree_AgreeDisagree"));

        }

        View CreateTopLabel()
        {
            return new StyledLabel
            {
                Text = Strings.Get("T_DoYouAgreeWithWaterTicketConfig_AgreeDisagree"),
                HorizontalOptions = LayoutOptions.Center
            };
        }

        View CreateConfigurationDisplay()
        {
            var displayLabel = new StyledLabel();
            // The binding resolves against the page's BindingContext at runtime, and nameof only
            // supplies the property name.
            displayLabel.SetBinding(Label.TextProperty, nameof(ViewModel.ConfigurationDisplay));
            displayLabel.FontSize = SelveVia.Forms.Styling.LargeFontSize;
            return displayLabel;
        }

        async Task HandleAgreeClicked()
        {
            // With no subscriber, pressing the button does nothing. With several subscribers, all
            // of them run, but only the task returned by the last one is awaited.
            if (AgreeClicked != null)
            {
                await AgreeClicked();
            }
        }

        async Task HandleDisagreeClicked()
        {
            if (DisagreeClicked != null)
            {
                await DisagreeClicked();
            }
        }

    }
}
