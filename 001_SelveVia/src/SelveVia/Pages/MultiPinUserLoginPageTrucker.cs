/*
 * Extends the PIN login page with a send-all-unsent button, appended below the base layout by the
 * constructor. The button's text and enabled state bind to the view model, and clicks are
 * forwarded to the HandleSentUnsentClicked event for a subscriber to handle.
 */
namespace SelveVia.Pages
{
    using System;
    using System.Threading.Tasks;
    using Managers;
    using ViewModels;
    using Xamarin.Forms;
    using Forms.Views;

    public class MultiPinUserLoginPageTrucker : MultiPinUserLoginPageBase
    {
        public event Func<Task> HandleSentUnsentClicked;

        public MultiPinUserLoginPageTrucker()
        {
            // Runs after the base constructor, so the gap and button land below the last bill of
            // lading button.
            AddGap(10, MainStackLayout);

            View sendUnsentView = CreateSendUnsentView();
            MainStackLayout.Children.Add(sendUnsentView);
        }

        protected View CreateSendUnsentView()
        {
            StyledButton sendUnsentButton = new StyledButton
            {
                Text = String.Format(Strings.Get("T_SendAllUnsent_PinPage"), "..."),
            };
            sendUnsentButton.AutomationId = Ids.SendAllUnsentButton;

            sendUnsentButton.ClickedAsync += () => HandleSentUnsentClicked.Invoke();
            sendUnsentButton.SetBinding(Button.TextProperty, nameof(MultiUserPinLoginViewModelBase.SendUnsentConditionalButtonText));
            sendUnsentButton.SetBinding(IsEnabledProperty, nameof(MultiUserPinLoginViewModelBase.SendUnsentButtonIsEnabled));
            return sendUnsentButton;
        }

        /// <summary>
        /// Derives from the base Ids so every base constant stays reachable through this Ids
        /// alongside the new one; nameof yields "SendAllUnsentButton".
        /// </summary>
        public new class Ids : MultiPinUserLoginPageBase.Ids
        {
            public const string SendAllUnsentButton = nameof(SendAllUnsentButton);
        }
    }
}
