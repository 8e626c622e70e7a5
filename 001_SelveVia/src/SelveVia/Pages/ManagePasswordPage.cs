/*
 * Builds a password change form with fields for email, current password, new password and the
 * repeated new password. Each field is bound two-way by name to a ManagePasswordViewModel
 * property, and the form ends with a Submit button and a note about forgotten passwords. Only the
 * email label's visibility follows ShowEmailEntry. Submit raises NextClicked with the page as
 * sender and null arguments, leaving subscribers to read and check the values from the view model.
 * The whole layout is built in the constructor, so the bindings take effect once BindingContext is
 * set.
 */
using System;
using SelveVia.Forms;
using SelveVia.Forms.Views;
using SelveVia.ViewModels;
using SelveVia.Views;
using Xamarin.Forms;

namespace SelveVia.Pages
{
	public class ManagePasswordPage : FlowPageBase
	{
		public event EventHandler NextClicked;

		public ManagePasswordPage () : base(true, false, true)
		{
			CreateLayout ();
		}

		void CreateLayout ()
		{
			Title = "Manage Password";

			CreateEmailUi ();
			AddGap (5);

			CreateCurrentPasswordUi ();
			AddGap (5);

			CreateNewPasswordUi ();
			AddGap (5);
			// The lambda adapts the parameterless callback to the EventHandler signature, passing
			// this page as the sender.
			AddBackNextButtons(() => NextClicked(this,null), null, "Submit");
			AddGap (5);
			AddForgotPasswordMessage ();
		}

		private void AddForgotPasswordMessage ()
		{
			var forgotMessageText = new StyledLabel () 
			{
				Text = "If you have forgotten your current password, contact your supervisor for assistance." 
			};
			MainStackLayout.Children.Add (forgotMessageText);
		}

		private void CreateEmailUi ()
		{
			var emailLabel = new StyledLabel () { Text = "Email" };
			emailLabel.SetBinding (IsVisibleProperty, nameof (ManagePasswordViewModel.ShowEmailEntry));
			MainStackLayout.Children.Add (emailLabel);
			var emailExtendedEntry = new ExtendedEntry ();
			emailExtendedEntry.AutomationId = "Email_Entry";
			// The email keyboard applies only to this entry; the password entries below hide their
			// input with IsPassword instead.
			emailExtendedEntry.Keyboard = Keyboard.Email;
			emailExtendedEntry.Placeholder = "Enter Email Address";
			// TwoWay writes each text change back to UserEmail, so NextClicked subscribers can
			// read the entered address from the view model.
			emailExtendedEntry.SetBinding (Entry.TextProperty, nameof(ManagePasswordViewModel.UserEmail), BindingMode.TwoWay);
			MainStackLayout.Children.Add (emailExtendedEntry);
		}

		private void CreateCurrentPasswordUi ()
		{
			var currentPasswordLabel = new StyledLabel () { Text = "Current Password" };
			MainStackLayout.Children.Add (currentPasswordLabel);
			var currentPasswordEntry = new ExtendedEntry ();
			currentPasswordEntry.AutomationId = "Password_Entry";
			currentPasswordEntry.Placeholder = "Enter Current Password";
			currentPasswordEntry.IsPassword = true;
			currentPasswordEntry.SetBinding (Entry.TextProperty, nameof(ManagePasswordViewModel.CurrentPassword), BindingMode.TwoWay);
			MainStackLayout.Children.Add (currentPasswordEntry);
		}

		private void CreateNewPasswordUi ()
		{
			var newPasswordLabel = new StyledLabel () { Text = "New Password" };
			MainStackLayout.Children.Add (newPasswordLabel);
			var newPasswordEntry = new ExtendedEntry ();
			newPasswordEntry.AutomationId = "New_Password_Entry";
			newPasswordEntry.Placeholder = "Enter New Password";
			newPasswordEntry.IsPassword = true;
			newPasswordEntry.SetBinding (Entry.TextProperty, nameof(ManagePasswordViewModel.NewPassword), BindingMode.TwoWay);
			MainStackLayout.Children.Add (newPasswordEntry);
			// Separates the new password from its repeat field; the gap after the repeat field
			// comes from CreateLayout.
			AddGap (5);

			var repeatNewPasswordLabel = new StyledLabel () { Text = "Repeat New Password" };
			MainStackLayout.Children.Add (repeatNewPasswordLabel);
			var repeatNewPasswordEntry = new ExtendedEntry ();
			repeatNewPasswordEntry.AutomationId = "Repeat_New_Password_Entry";
			repeatNewPasswordEntry.Placeholder = "Repeat New Password";
			repeatNewPasswordEntry.IsPassword = true;
			repeatNewPasswordEntry.SetBinding (Entry.TextProperty, nameof(ManagePasswordViewModel.RepeatNewPassword), BindingMode.TwoWay);
			MainStackLayout.Children.Add (repeatNewPasswordEntry);
		}
	}
}
