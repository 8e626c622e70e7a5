/*
 * Asks for the arrived-at-shop date and time with a date picker and a time picker bound to the
 * view model's DateLocal and TimeLocal, followed by back and next buttons, where next raises
 * NextClicked.
 */
using System;
using System.Threading.Tasks;
using SelveVia.Forms.Views;
using SelveVia.ViewModels;
using Xamarin.Forms;

namespace SelveVia.Pages
{
	public class ArrivedAtShopTimeEntryPage : FlowPageBase
	{
		public event Func<Task> NextClicked;

		public ArrivedAtShopTimeEntryViewModel ViewModel { get { return BindingContext as ArrivedAtShopTimeEntryViewModel; } }

		public ArrivedAtShopTimeEntryPage() :base(true, false, true)
		{
			CreateLayout();
		}

		private void CreateLayout()
		{
			var arrivedAtShopLabel = new StyledLabel();
			arrivedAtShopLabel.Text = "Enter Arrived At Shop Time";
			arrivedAtShopLabel.FontSize = SelveVia.Forms.Styling.LargeFontSize;
			MainStackLayout.Children.Add(arrivedAtShopLabel);

			AddGap(20);

			// Both pickers' value properties bind two-way by default in Xamarin.Forms, so each
			// pick is written straight back to DateLocal or TimeLocal, and each picker updates
			// only its own property.
			var loadOrTouchDatePicker = new ExtendedDatePicker();
			loadOrTouchDatePicker.SetBinding(DatePicker.DateProperty, nameof(ArrivedAtShopTimeEntryViewModel.DateLocal));
			loadOrTouchDatePicker.FontSize = SelveVia.Forms.Styling.LargeFontSize;
			MainStackLayout.Children.Add(loadOrTouchDatePicker);
			AddGap(10);

			var loadOrTouchTimePicker = new ExtendedTimePicker();
			loadOrTouchTimePicker.SetBinding(TimePicker.TimeProperty, nameof(ArrivedAtShopTimeEntryViewModel.TimeLocal));
			loadOrTouchTimePicker.FontSize = SelveVia.Forms.Styling.LargeFontSize;
			MainStackLayout.Children.Add(loadOrTouchTimePicker);
			AddGap(10);

			AddBackNextButtons(() => NextClicked());
		}
	}
}
