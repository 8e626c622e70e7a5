/*
 * Builds a login form stacked top to bottom: a version button, a bound message line, email and
 * password entries bound two-way to LoginViewModel, and a remember-me switch, separated by small
 * transparent gaps. The view sets no binding context itself, and ViewModel is used only to supply
 * nameof binding paths. Each tap on the version button is counted, and from the tenth tap on a
 * confirmation popup appears before VersionLabelClicked10Times is raised.
 */
using System;
using SelveVia.Forms.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using SelveVia.Interfaces;
using SelveVia.ViewModels;

namespace SelveVia.Views
{
    public class PasswordLoginView : StackLayout
    {
        public class Ids
        {
            public const string EmailEntry = "Email_Entry";
            public const string PasswordEntry = "Password_Entry";
            public const string RememberMeSwitchWithLabel = "RememberMe_Switch";
            public const string RememberMeSwitch = "RememberMe_SwitchPart";
            public const string VersionLabelButton = "VersionLabelButton";
        }
        
        /// <summary>
        /// Raised only after at least ten version clicks and a yes answer in the confirmation
        /// popup.
        /// </summary>
        public event EventHandler VersionLabelClicked10Times;

        /// <summary>
        /// Counts version clicks since the last popup answer; a yes or a no answer resets it to 0.
        /// </summary>
        private int numberOfTimesVersionPressed = 0;

        private LoginViewModel ViewModel => BindingContext as LoginViewModel;
        
        public PasswordLoginView()
        {
            CreateView();
        }

        private void CreateView()
        {
            AddVersionText();

            AddGap(5);

            AddMessageText();
            
            AddEmailEntryUi();

            AddGap(4);

            AddPasswordUi();
            
            AddRememberMeSwitch();
            
            AddGap(4);
        }

        private void AddVersionText()
        {
            // The transparent background and small text make the button look like plain text while
            // it still raises Clicked.
            var versionLabel = new StyledButton();
            versionLabel.FontSize = 12;
            versionLabel.BackgroundColor = Color.Transparent;
            
            versionLabel.SetBinding(Button.TextProperty, nameof(ViewModel.VersionNumberText));
            versionLabel.AutomationId = Ids.VersionLabelButton;
            
            Children.Add(versionLabel);
            
            versionLabel.Clicked += HandleVersionButtonClick;
        }

        private void HandleVersionButtonClick(object sender, EventArgs e)
        {
            numberOfTimesVersionPressed++;
            
            // The prompt appears only once the count reaches 10 and the event has a subscriber;
            // with no subscriber the count keeps rising and no prompt shows. From the tenth click
            // onward, each click calls the popup again until an answer resets the count.
            if (numberOfTimesVersionPressed >= 10 && VersionLabelClicked10Times != null)
            {
                Container.Get<IPopup>().ShowYesNoMessage(
                    "Are you sure you'd like to move to the debug screen?  Do not continue unless directed to do so by customer service.",
                    () =>
                    {
                        // Passes on the sender and args of the click, then restarts the count so
                        // another ten clicks are needed.
                        VersionLabelClicked10Times(sender, e);
                        numberOfTimesVersionPressed = 0;
                    }, () =>
                    {
                        numberOfTimesVersionPressed = 0;
                    });
            }
        }

        private void AddMessageText()
        {
            var messageLabel = new StyledLabel();
            messageLabel.SetBinding(Label.TextProperty, nameof(ViewModel.MessageText));
            Children.Add(messageLabel);
        }

        protected void AddGap(float size)
        {
            var gap = new BoxView() { HeightRequest = size, Color = Color.Transparent };
            Children.Add(gap);
        }

        private void AddEmailEntryUi()
        {
            Children.Add(new StyledLabel() { Text = "Email" });
            
            var emailEntry = new ExtendedEntry()
            {
                AutomationId = Ids.EmailEntry,
                Keyboard = Keyboard.Email
            };
            // Two-way, so typed text reaches UsernameEntryText and values set by the view model
            // appear in the entry.
            emailEntry.SetBinding(Entry.TextProperty, nameof(ViewModel.UsernameEntryText), BindingMode.TwoWay);
            Children.Add(emailEntry);
        }
        
        private void AddPasswordUi()
        {
            Children.Add(new StyledLabel() { Text = "Password" });
            
            var passwordEntry = new ExtendedEntry() 
            {
                AutomationId = Ids.PasswordEntry, 
                IsPassword = true
            };
            passwordEntry.SetBinding(Entry.TextProperty, nameof(ViewModel.PasswordEntryText), BindingMode.TwoWay);
            Children.Add(passwordEntry);
        }

        private void AddRememberMeSwitch()
        {
            var rememberSwitch = new ExtendedLabeledToggleSwitch() { AutomationId = Ids.RememberMeSwitchWithLabel, SwitchAutomationId = Ids.RememberMeSwitch };
            // Visibility, label text and toggled state all come from the view model; the inner
            // switch carries its own automation id.
            rememberSwitch.SetBinding(IsVisibleProperty, nameof(ViewModel.ShouldShowRememberMeUi));
            rememberSwitch.SetBinding(ExtendedLabeledToggleSwitch.LabelTextProperty, nameof(ViewModel.RememberMeText));
            rememberSwitch.SetBinding(ExtendedToggleSwitch.IsToggledProperty, nameof(ViewModel.IsRememberMeOn));
            Children.Add(rememberSwitch);
        }
    }
}
