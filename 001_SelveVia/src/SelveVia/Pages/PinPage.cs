/*
 * Builds a PIN entry page in CreateLayout instead of the constructor, so the layout can depend on
 * whether a number pad is wanted. Accepting, by the button or by completing the entry, goes
 * through PerformValidationAndFunc before SuccessfulPinEntered is awaited. The number pad edits
 * the view model's EnteredPin directly, appending one digit per press, and its clear key sets it
 * to null. The forgot-PIN button hands off to the view model's ForgotPinClicked callback.
 */
using System;
using System.Threading.Tasks;
using SelveVia.Forms.Views;
using SelveVia.Managers;
using SelveVia.ViewModels;
using SelveVia.Views;
using Xamarin.Forms;

namespace SelveVia.Pages
{
    /// <summary>
    /// Asks for the PIN of the user named in the view model, to log in or to sign a submission.
    /// Accept checks the PIN through the view model and raises SuccessfulPinEntered. Call
    /// CreateLayout once the view model is set.
    /// </summary>
    public class PinPage : FlowPageBase, IPinPage
    {
        public new class Ids : FlowPageBase.Ids
        {
            public const string AcceptButton = "Accept_Button";
            public const string ForgotPinButton = "ForgotPIN_Button";
            /// <summary>
            /// Each digit button's AutomationId is this prefix plus its digit, e.g. NumberPad_7;
            /// the clear key's id also starts with it.
            /// </summary>
            public const string NumberPadButtonPrefix = "NumberPad_";
            public const string NumberPadClearButton = "NumberPad_Clear";
        }

        /// <summary>
        /// Awaited in HandlePinAccepted without a null check, so a handler must be attached before
        /// the page can accept.
        /// </summary>
        public event Func<Task> SuccessfulPinEntered;

        public PinLoginViewModel ViewModel
        {
            get => BindingContext as PinLoginViewModel;
            set => BindingContext = value;
        }

        public PinPage() : base(true, true)
        {
            Title = Strings.Get("T_EnterPin_PinPage");
        }

        /// <summary>
        /// The number pad lets the PIN be typed without the phone's keyboard.
        /// </summary>
        public void CreateLayout(bool isNumberPadVisible)
        {
            // Each call adds a further set of controls to MainStackLayout, so it is meant to run
            // once per page.
            var pinView = new PinView();
            // Pressing return in the entry counts as Accept.
            pinView.Completed += async () => await this.PerformValidationAndFunc(HandlePinAccepted);
            MainStackLayout.Children.Add(pinView);

            AddGap(10);

            if (isNumberPadVisible)
            {
                MainStackLayout.Children.Add(CreateNumberPad());
                AddGap(10);
            }

            var acceptButton = new StyledButton
            {
                Text = Strings.Get("T_Accept"),
                AutomationId = Ids.AcceptButton,
            };
            acceptButton.ClickedAsync += () => this.PerformValidationAndFunc(HandlePinAccepted);
            MainStackLayout.Children.Add(acceptButton);

            var forgotPinButton = new StyledButton
            {
                Text = Strings.Get("T_ForgotPin_PinLogin"),
                AutomationId = Ids.ForgotPinButton,
            };
            // Shown or hidden by the view model's IsForgotPinButtonVisible.
            forgotPinButton.SetBinding(IsVisibleProperty, nameof(PinLoginViewModel.IsForgotPinButtonVisible));
            // Does nothing when the view model or its callback is null.
            forgotPinButton.Clicked += (not, used) => ViewModel?.ForgotPinClicked?.Invoke();
            MainStackLayout.Children.Add(forgotPinButton);

            var versionLabel = new StyledLabel { FontSize = 12, HorizontalOptions = LayoutOptions.Center };
            versionLabel.SetBinding(Label.TextProperty, nameof(PinLoginViewModel.VersionNumberText));
            MainStackLayout.Children.Add(versionLabel);
        }

        private Task HandlePinAccepted()
        {
            return SuccessfulPinEntered();
        }

        /// <summary>
        /// Digits 1 to 9 in three rows, then clear and 0.
        /// </summary>
        private View CreateNumberPad()
        {
            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                },
            };

            for (int digit = 1; digit <= 9; digit++)
            {
                // Digit d goes to column (d-1)%3 and row (d-1)/3: 1 lands at (0,0), 5 at (1,1), 9
                // at (2,2).
                grid.Children.Add(CreateDigitButton(digit.ToString()), (digit - 1) % 3, (digit - 1) / 3);
            }

            var clearButton = new StyledButton { Text = "C", AutomationId = Ids.NumberPadClearButton };
            clearButton.Clicked += (not, used) =>
            {
                if (ViewModel != null)
                {
                    // Null rather than empty; appending to null later yields just the new digit,
                    // since string concatenation treats null as empty.
                    ViewModel.EnteredPin = null;
                }
            };
            // Row 3 holds clear in column 0 and zero in column 1, leaving column 2 empty.
            grid.Children.Add(clearButton, 0, 3);
            grid.Children.Add(CreateDigitButton("0"), 1, 3);

            return grid;
        }

        private StyledButton CreateDigitButton(string digit)
        {
            var button = new StyledButton { Text = digit, AutomationId = Ids.NumberPadButtonPrefix + digit };
            button.Clicked += (not, used) =>
            {
                if (ViewModel != null)
                {
                    // Appends text, so pressing 1 then 2 gives "12"; no length limit is applied
                    // here.
                    ViewModel.EnteredPin += digit;
                }
            };
            return button;
        }
    }
}
