using System;
using System.Threading.Tasks;
using SelveVia.Forms.Views;
using SelveVia.Managers;
using SelveVia.ViewModels;
using SelveVia.Views;

namespace SelveVia.Pages
{
    /// <summary>
    /// Lets the user create a PIN by typing it twice; Submit checks the two entries through the
    /// view model and raises NextClicked.
    /// </summary>
    public class PinCreationPage : FlowPageBase
    {
        public event Func<Task> NextClicked;

        public PinCreationPage(PinCreationViewModel viewModel) : base(true, true)
        {
            Title = Strings.Get("T_Pin_RegistrationFlow");
            BindingContext = viewModel;

            MainStackLayout.Children.Add(new PinCreationView());
            AddGap(10);

            var submitButton = new StyledButton
            {
                Text = Strings.Get("T_Submit"),
                AutomationId = PinCreationView.Ids.SubmitButton,
            };
            submitButton.ClickedAsync += () => this.PerformValidationAndFunc(() => NextClicked());
            MainStackLayout.Children.Add(submitButton);
        }
    }
}
