/*
 * Builds a popup for choosing a truck: a picker of available trucks with a clear button, a manual
 * number entry, and two labels. Each control is shown or hidden by view-model flags bound by
 * property name. The bindings resolve against the popup's BindingContext, which ViewModel reads as
 * a TruckSelectionViewModel. Pressing OK validates the view model first. Only on success does the
 * popup remove itself and then raise OkClicked, so subscribers run after it has closed.
 */
namespace SelveVia.Pages {
	using System;
	using System.Threading.Tasks;

	using Forms.Views;

	using Interfaces;
	using Managers;
	using ViewModels;
	using Views;

	using Xamarin.Forms;

	using ErrorHandling;

	using SelveVia.Popups;

	// ReSharper disable once MemberCanBeMadeStatic.Global
	public class TruckSelectionPopup : ContentAndButtonPopupBase {
		/// <summary>
		/// Null when the BindingContext is not a TruckSelectionViewModel; the handlers below
		/// dereference it, so the context has to be set before any button is pressed.
		/// </summary>
		public TruckSelectionViewModel ViewModel => BindingContext as TruckSelectionViewModel;

		public class Ids {
			/// <summary>
			/// Each constant's value equals its own name through nameof, and is assigned as an
			/// AutomationId so UI automation can find the control.
			/// </summary>
			public const string
				ManualTruckNumberEntry = nameof( ManualTruckNumberEntry ),
				TruckNumberPicker      = nameof( TruckNumberPicker ),
				ResetTruckNumberButton = nameof( ResetTruckNumberButton );
		}

		public event Func<Task> OkClicked;

		protected override View CreateContentRow() {
			var mainStackLayout = new StackLayout();

			var noTrucksLabel = new StyledLabel { Text = Strings.Get( "T_TruckNumberLabel_TruckAndTrailerNumber" ), HorizontalOptions = LayoutOptions.Center };
			noTrucksLabel.SetBinding( IsVisibleProperty, nameof( ViewModel.ShowTruckUi ) );

			mainStackLayout.Children.Add( noTrucksLabel );

			// Two columns weighted 1 and 0.2 split the width 5:1, so on a 300-unit row the picker
			// gets 250 and the clear button 50.
			var grid = new Grid { RowDefinitions = { new RowDefinition { Height = new GridLength( 1, GridUnitType.Star ) } }, ColumnDefinitions = { new ColumnDefinition { Width = new GridLength( 1, GridUnitType.Star ) }, new ColumnDefinition { Width = new GridLength( 0.2, GridUnitType.Star ) } } };

			var truckPicker = new FullPagePickerStandard() { FullPageOrPopup = FullPageOrPopup.Popup, HorizontalOptions = LayoutOptions.Fill };
			truckPicker.SetBinding( FullPagePickerStandard.ItemsSourceProperty, nameof( ViewModel.AvailableOptions ) );
			truckPicker.SetBinding( FullPagePickerStandard.SelectedItemProperty, nameof( ViewModel.SelectedItem ) );
			truckPicker.SetBinding( IsVisibleProperty, nameof( ViewModel.ShowTruckPickerUi ) );
			truckPicker.SetBinding( IsEnabledProperty, nameof( ViewModel.IsTruckSelectorEnabled ) );
			truckPicker.AutomationId = Ids.TruckNumberPicker;
			grid.Children.Add( truckPicker, 0, 0 );

			var resetTruckNumber = new StyledButton { HorizontalOptions = LayoutOptions.Fill, Text = "X" };
			resetTruckNumber.Clicked += HandleResetTruckNumberClick;
			resetTruckNumber.SetBinding( IsEnabledProperty, nameof( ViewModel.IsSelectedTruckClearButtonEnabled ) );
			resetTruckNumber.SetBinding( IsVisibleProperty, nameof( ViewModel.ShowTruckPickerUi ) );
			resetTruckNumber.AutomationId = Ids.ResetTruckNumberButton;
			grid.Children.Add( resetTruckNumber, 1, 0 );

			mainStackLayout.Children.Add( grid );

			var truckNumberEntry = new ExtendedEntry { Placeholder = Strings.Get( "T_TapToEnterTruckNumber_TruckAndTrailerNumber" ), DefaultShowNumberKeyboardMode = true };
			truckNumberEntry.SetTextAndErrorBinding( nameof( ViewModel.TruckNumber ) );
			truckNumberEntry.SetBinding( IsVisibleProperty, nameof( ViewModel.ShowTruckEntryUi ) );
			truckNumberEntry.AutomationId = Ids.ManualTruckNumberEntry;

			mainStackLayout.Children.Add( truckNumberEntry );

			var noTrucksAvailableLabel = new StyledLabel { Text = Strings.Get( "T_NoTrucksAvailable_TruckAndTrailerNumber" ) };
			noTrucksAvailableLabel.SetBinding( IsVisibleProperty, nameof( ViewModel.ShowNoTrucksLabel ) );

			mainStackLayout.Children.Add( noTrucksAvailableLabel );

			return mainStackLayout;
		}

		protected override View CreateButtonRow() => AddOkCancelButtons( HandleOkClicked );

		private async Task HandleOkClicked() {
			var validate = ViewModel.Validate();
			// A failed validation shows its message and returns, leaving the popup open so the
			// input can be corrected.
			if( !validate.Succeeded ) {
				await Container.Get<IPopup>().ShowMessage( validate.Message );
				return;
			}

			// Removal comes before OkClicked so the handler's awaited work runs with the popup
			// already gone.
			await RemoveSelf();

			await OkClicked.Invoke();
		}

		/// <summary>
		/// Nulls both SelectedItem and TruckNumber, so after a reset neither the picker nor the
		/// manual entry keeps a value.
		/// </summary>
		private void HandleResetTruckNumberClick( Object sender, EventArgs e ) {
			ViewModel.SelectedItem = null;
			ViewModel.TruckNumber = null;
		}
	}
}
