/*
 * Lets a single user enter a PIN and accept it, or start a forgot-PIN action on the bound
 * PinPageViewModel. Accept validates through the view model. On success it raises AcceptClicked
 * and then runs AfterSuccessfulValidation; on failure it shows the message in a popup. The
 * forgot-PIN command is rebuilt on each binding-context change, so it targets the current view
 * model.
 */
using System;
using SelveVia.ErrorHandling;
using SelveVia.Forms.Views;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Views;
using Xamarin.Forms;
using SelveVia.Pages;
using SelveVia.ViewModels;

namespace SelveVia.Pages
{
	public class SingleUserPinLoginPage : FlowPageBase
	{
		public new class Ids : FlowPageBase.Ids
		{
			// Buttons
			public const string AcceptButton = "Accept_Button";
		}

		// View Models
		public PinPageViewModel ViewModel
		{
			get { return BindingContext as PinPageViewModel; }
			set { BindingContext = value; }
		}

		/// <summary>
		/// acceptButton is created in the constructor, so this setter works before a view model is
		/// bound.
		/// </summary>
		public bool DisableLoginButtonAfterClick { set { acceptButton.DisableAfterOneClick = value; } }

		// Views
		PinView pinView;
		StyledButton forgotPinButton;
		StyledButton acceptButton;

		// Events
		public event EventHandler AcceptClicked;

		public SingleUserPinLoginPage() : base(true, false, true)
		{
			CreateLayout();
			BindingContextChanged += HandleBindingContextChanged;
		}

		void HandleBindingContextChanged(object sender, EventArgs e)
		{
			SetForgotPinButtonCommand();
		}

		protected void CreateLayout()
		{
			Title = Strings.Get("T_EnterPin_PinPage");
			pinView = new PinView();
			MainStackLayout.Children.Add(pinView);

			var gap = new BoxView { HeightRequest = 10, BackgroundColor = Color.Transparent };
			MainStackLayout.Children.Add(gap);

			CreateButtons();
		}

		void CreateButtons()
		{
			var grid = new Grid
			{
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto }
				},
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
					new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
				}
			};
			var backButton = CreateBackButton();
			grid.Children.Add(backButton, 0, 0);

			// Accept
			acceptButton = new StyledButton{ Text = Strings.Get("T_Accept") };
			acceptButton.AutomationId = Ids.AcceptButton;
			acceptButton.Clicked += (not, used) =>
			{
				GeneralResponse val = ViewModel.Validate();
				if (val.Succeeded)
				{
					AcceptClicked?.Invoke(this, null);
					ViewModel.AfterSuccessfulValidation?.Invoke();
				}
				else
				{
					// This re-enables the button after a failed validation, for the case where
					// DisableLoginButtonAfterClick has it disable after one click.
					acceptButton.IsEnabled = true; // unclick automatically
					Container.Get<IPopup>().ShowMessage(val.Message);
				}
			};
			grid.Children.Add(acceptButton, 1, 0);

			// Forgot PIN
			forgotPinButton = new StyledButton();
			forgotPinButton.AutomationId = "ForgotPIN_Button";
			forgotPinButton.Text = Strings.Get("T_ForgotPin_PinLogin");
			// At construction there is normally no view model yet, so the command starts as null
			// until the context changes.
			SetForgotPinButtonCommand();
			// Spans both columns of the second row.
			grid.Children.Add(forgotPinButton, 0, 2, 1, 2);

			MainStackLayout.Children.Add(grid);
		}

		void SetForgotPinButtonCommand()
		{
			if (ViewModel != null)
			{
				forgotPinButton.Command = new Command(ViewModel.HandleForgotPinClicked);
			}
			else
			{
				forgotPinButton.Command = null;
			}
		}
	}
}
