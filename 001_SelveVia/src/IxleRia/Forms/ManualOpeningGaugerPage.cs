/*
 * Shows one entry where the user types the opening gauger's name, bound to ManualOpeningGaugerName
 * on the view model, with Back and Next buttons below it. Next hands control to the view model's
 * AfterManualOpeningGaugerValidation callback.
 */
using System;
using SelveVia.Forms.Views;
using SelveVia.Managers;
using SelveVia.Pages;
using IxleRia.ViewModels;
using Xamarin.Forms;

namespace IxleRia.Forms
{
	public class ManualOpeningGaugerPage : FlowPageBase
	{
		/// <summary>
		/// Hides the base ViewModel and yields null when the binding context is not an
		/// OpeningGaugerFlowViewModel.
		/// </summary>
		public new OpeningGaugerFlowViewModel ViewModel => BindingContext as OpeningGaugerFlowViewModel;

		public class Ids
		{
			public const string ManualGaugerEntry = "ManualGaugerEntry";
		}

		public ManualOpeningGaugerPage() : base(true, false, true)
		{
			// The layout is built in the constructor, before any view model exists, and the name
			// binding resolves once one is assigned.
			CreateLayout();
		}

		protected void CreateLayout()
		{
			CreateViewAndBindings();
			AddGap(20);
			AddBackNextButtons(()=>HandleNextClicked(this, EventArgs.Empty));
		}

		protected void CreateViewAndBindings()
		{
			var gaugerNameLabel = new StyledLabel
			{
				Text = Strings.Get(ResourceKeys.T_OpeningGaugerName_TankPage),
			};
			MainStackLayout.Children.Add(gaugerNameLabel);
			AddGap(5);

			var gaugerNameEntry = new ExtendedEntry
			{
				CapitalizeWords = true
			};
			gaugerNameEntry.SetBinding(Entry.TextProperty, nameof(OpeningGaugerFlowViewModel.ManualOpeningGaugerName));
			gaugerNameEntry.AutomationId = Ids.ManualGaugerEntry;
			MainStackLayout.Children.Add(gaugerNameEntry);

		}

		private void HandleNextClicked(object sender, EventArgs args)
		{
			if (ViewModel != null)
			{
				ViewModel.AfterManualOpeningGaugerValidation.Invoke();
			}
			else
			{
				// Without a matching view model there is no callback to run, so Next throws
				// instead of doing nothing.
				throw new NullReferenceException(nameof(ViewModel));
			}
		}
	}
}
