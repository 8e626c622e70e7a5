/*
 * Builds the water ticket destination step as one radio group whose selected value is two-way
 * bound to the view model's SelectedOption. Options are added in a fixed order: no destination,
 * predefined facility, manually entered facility and transfer to tank. Each option is keyed by an
 * ExpenseTicketLocationType value. The predefined picker and the manual destination view are added
 * to the group right after their radio buttons, and view-model flags, not the group itself, decide
 * when they show. Next raises NextClicked for the owner.
 */
namespace SelveVia.Pages {
	using System;

	using Enums;

	using Forms.Cells;
	using Forms.ValueConverters;
	using Forms.Views;

	using Managers;

	using Microsoft.AppCenter.Analytics;

	using ViewModels;

	using WaterTicket.ViewModels;

	using Views;

	using Xamarin.Forms;

	// ReSharper disable once ClassNeverInstantiated.Global
	public class WaterTicketDestinationPage : FlowScrollingPageBase{
		private WaterTicketDestinationPageViewModel ViewModel => BindingContext as WaterTicketDestinationPageViewModel;

		public class Ids : FlowPageBase.Ids{
			public const string NoDestinationRadio = nameof(NoDestinationRadio);
			public const string PreDefinedDestinationRadio = nameof(PreDefinedDestinationRadio);
			public const string PreDefinedDestinationPicker = nameof(PreDefinedDestinationPicker);
			public const string ManualDestinationRadio = nameof(ManualDestinationRadio);
			public const string TransferToTank = nameof(TransferToTank);
		}

		public event EventHandler NextClicked;

		public WaterTicketDestinationPage() : base(true ) {
			Title = Strings.Get("T_WaterTicket_Common");

			CreateLayout();
		}

		private void CreateLayout() {
			var radioButtonGroup = new RadioButtonGroupExtended();
			// TwoWay lets a tap update SelectedOption and lets a view-model change move the
			// selection.
			radioButtonGroup.SetBinding(Plugin.InputKit.Shared.Controls.RadioButtonGroupView.SelectedItemProperty, nameof(ViewModel.SelectedOption), BindingMode.TwoWay);
			MainStackLayout.Children.Add( radioButtonGroup );

			CreateNoDeliveryLocationUi( radioButtonGroup );
			CreatePredefinedDestinationUi( radioButtonGroup );
			CreateManualDeliveryLocationUi( radioButtonGroup );
			CreateTransferToTankUi( radioButtonGroup );

			AddBackNextButtons(() => NextClicked?.Invoke( this, null ) );
		}

		private void CreateNoDeliveryLocationUi( RadioButtonGroupExtended radioButtonGroup ) {
			var noDestinationRadioButton = radioButtonGroup.AddOption( ExpenseTicketLocationType.NoDestination );
			noDestinationRadioButton.AutomationId = Ids.NoDestinationRadio;
			noDestinationRadioButton.Text = Strings.Get( "T_NoDestination_DestinationUi" );
			// Unlike the other options, this radio button's own visibility is bound, so the view
			// model can hide the no-destination choice entirely.
			noDestinationRadioButton.SetBinding(IsVisibleProperty, nameof(ViewModel.ShowNoDestinationOption) );
		}

		private void CreatePredefinedDestinationUi( RadioButtonGroupExtended radioButtonGroup ) {
			var predefinedDestinationRadioButton = radioButtonGroup.AddOption( ExpenseTicketLocationType.PredefinedFacility );
			predefinedDestinationRadioButton.AutomationId = Ids.PreDefinedDestinationRadio;
			predefinedDestinationRadioButton.Text = Strings.Get( "T_PreDefinedDeliveryLocation_DestinationUi" );

			var destinationPicker =
				new FullPagePicker<BasicTextCell, WaterTicketDeliveryLocationListViewModel>{
					NoItemSelectedText = Strings.Get( "T_TapToSelectDestination_DestinationUi" ),
					AutomationId = Ids.PreDefinedDestinationPicker
				};

			destinationPicker.SetBinding( IsVisibleProperty, nameof( ViewModel.ShowPredefinedPicker ) );
			destinationPicker.SetBinding( FullPagePicker<BasicTextCell, WaterTicketDeliveryLocationListViewModel>.ItemsSourceProperty, nameof( ViewModel.PredefinedDeliveryLocationOptions ) );
			destinationPicker.SetBinding( FullPagePicker<BasicTextCell, WaterTicketDeliveryLocationListViewModel>.SelectedItemProperty, nameof( ViewModel.SelectedPredefinedDeliveryLocation ) );

			// Matching is a case-insensitive substring test on Description: the filter "yard"
			// keeps "North Yard 2", and a null or empty filter keeps every item.
			destinationPicker.FilterPredicate = vm => {
				// The filter text is read inside the predicate on each call, so it uses the
				// picker's current text rather than a captured copy.
				var filterText = destinationPicker.FilterText?.ToLowerInvariant();
				if( String.IsNullOrEmpty( filterText ) ) {
					return true;
				}

				return vm.Description.ToLowerInvariant().Contains( filterText );
			};

			// Added to the group's children after its radio option, so it appears beneath the
			// predefined choice.
			radioButtonGroup.Children.Add( destinationPicker );
		}

		private void CreateManualDeliveryLocationUi( RadioButtonGroupExtended radioButtonGroup ) {
			var manualDestinationRadioButton = radioButtonGroup.AddOption( ExpenseTicketLocationType.ManuallyEnteredFacility );
			manualDestinationRadioButton.AutomationId = Ids.ManualDestinationRadio;
			manualDestinationRadioButton.Text = Strings.Get( "T_ManualDeliveryLocation_DestinationUi" );

			var manualDestinationMainStackLayout = new DestinationView {};
			// Shown only while ShowManualDestinationUi is true; its contents come from
			// DestinationView.
			manualDestinationMainStackLayout.SetBinding( IsVisibleProperty, nameof( ViewModel.ShowManualDestinationUi ) );

			radioButtonGroup.Children.Add( manualDestinationMainStackLayout );
		}

		/// <summary>
		/// Static because it binds nothing; the tank option has no extra controls beneath it.
		/// </summary>
		private static void CreateTransferToTankUi( RadioButtonGroupExtended radioButtonGroup ) {
			var tankRadioButton = radioButtonGroup.AddOption( ExpenseTicketLocationType.Tank );
			tankRadioButton.AutomationId = Ids.TransferToTank;
			tankRadioButton.Text = Strings.Get( "T_TransferToTank_DestinationUi" );
		}
	}
}
