/*
 * Hosts a BSW percentage view with OK and Cancel buttons; OK raises NextClicked with this page as
 * sender and null event args.
 */
using SelveVia.Forms.Views;
using SelveVia.ViewModels;
using SelveVia.Views;
using System;
using Xamarin.Forms;
using Strings = SelveVia.Managers.Strings;


namespace SelveVia.Pages
{
	public class BswPercentagePage : FlowScrollingPageBase
	{
		public BswPercentageViewModel ViewModel { get { return BindingContext as BswPercentageViewModel; } }

		public class Ids : FlowPageBase.Ids
		{
			public const string ManualBswTextBox = "ManualBSW_Entry"; 
			public const string BswPicker = "Bsw_Picker";
		}

		BswPercentageView percentageView;
		public event EventHandler NextClicked;
		public BswPercentagePage() : base(true)
		{
			CreateLayout();
		}

		protected void CreateLayout()
		{
			percentageView = new BswPercentageView();
			MainStackLayout.Children.Add(percentageView);
						

			AddGap(10);
			AddBackNextButtons(() => NextClicked?.Invoke(this, null), null, Strings.Get("T_OK"), Strings.Get("T_Cancel"));
		}

		/// <summary>
		/// Runs on every appearance, so returning to the page interpolates the view's fill height
		/// to its current value again.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();

			percentageView.InterpolateFillHeightToCurrent();
		}
	}
}
