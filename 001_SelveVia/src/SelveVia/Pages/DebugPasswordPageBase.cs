/*
 * Guards a debug area with a password that changes daily. The entered text is compared with a
 * value derived from the current UTC date: a match raises CorrectPasswordEntered, and a mismatch
 * shows a popup message. The layout is a bound instruction label, a password entry, submit and
 * back buttons, and a small caution label.
 */
using System;
using Xamarin.Forms;
using SelveVia.Forms.Views;
using SelveVia.Forms;
using SelveVia.Managers;
using SelveVia.ViewModels;
using SelveVia.Interfaces;

namespace SelveVia.Pages
{
    public class DebugPasswordPageBase : FlowScrollingPageBase
    {
        public class Ids : FlowPageBase.Ids
        {
            // controls on layout
            public const string DebugPasswordLabel = "DebugPasswordText";
            public const string DebugPasswordEntry = "DebugPasswordEntry";
            public const string SubmitButton = "SubmitButton";
        }

        /// <summary>
        /// Raised only when the password matches; nothing happens if no subscriber is attached.
        /// </summary>
        public System.Action CorrectPasswordEntered;

        protected string DebugPassword
        {
            get
            {
                // Joins the UTC year, month and day without zero padding, hashes that string
                // through the registered IEncrypter and keeps the first six characters. The
                // password is recomputed on every read, so it changes at UTC midnight, not local
                // midnight.
                DateTime currentTime = DateTime.UtcNow;
                string dateToEncrypt = currentTime.Year.ToString() + currentTime.Month.ToString() + currentTime.Day.ToString();
                var encrypter = Container.Get<IEncrypter>();
                string encryptedString = encrypter.EncryptStringToSha1(dateToEncrypt);
                return encryptedString.Substring(0, 6);
            }
        }

        public string PageInstructionText
        {
            get
            {
                return Strings.Get("T_EnterDebugPassword");
            }
        }


        private ExtendedEntry passwordEntry; 

        public DebugPasswordPageBase() : base(false)
        {
            CreateLayout();

            // Set after CreateLayout; the title label sets its own binding context, so this
            // placeholder view model does not affect the label's text.
            this.BindingContext = new TempViewModel();
        }

        protected void CreateLayout()
        {
            MainStackLayout.Spacing = 10;
            StyledLabel titleLabel = CreateTitleLabel();
            MainStackLayout.Children.Add(titleLabel);

            passwordEntry = new ExtendedEntry();
            passwordEntry.AutomationId = Ids.DebugPasswordEntry;
            MainStackLayout.Children.Add(passwordEntry);
            
            var submitButton = new StyledButton
            {
                Text = Strings.Get("T_Submit"),
                Command = new Command(this.ProceedClicked),
                AutomationId = Ids.SubmitButton
            };
            MainStackLayout.Children.Add(submitButton);
            
            var backButton = CreateBackButton();
            MainStackLayout.Children.Add(backButton);

            StyledLabel cautionLabel = new StyledLabel
            {
                Text = Strings.Get("T_ProceedOnlyIfDirected_DebugPage"),
                FontSize = 10
            };
            MainStackLayout.Children.Add(cautionLabel);
        }

        private StyledLabel CreateTitleLabel()
        {
            StyledLabel titleLabel = new StyledLabel();
            titleLabel.SetBinding(Label.TextProperty, "PageInstructionText");
            titleLabel.AutomationId = Ids.DebugPasswordLabel;
            // The label binds to the page itself, so PageInstructionText resolves here even though
            // the page's BindingContext is a different object.
            titleLabel.BindingContext = this;
            return titleLabel;
        }

        public void ProceedClicked()
        {
            string passwordText = passwordEntry.Text;
            // A null entry (nothing typed yet) counts as wrong, and the comparison lowercases both
            // sides, so case is ignored.
            if (passwordText != null && (passwordText.ToLowerInvariant() == DebugPassword.ToLowerInvariant()))
            {
                CorrectPasswordEntered?.Invoke();
            }
            else
            {
                var popupManager = Container.Get<IPopup>();
                popupManager.ShowMessage(Strings.Get("T_IncorrectPassword_DebugPage"));
            }            
        }

        /// <summary>
        /// View model with no validation rules, used only as the page's binding context.
        /// </summary>
        class TempViewModel : ViewModel
        {
            protected override void AddValidationRules()
            { }
        }
    }
}
