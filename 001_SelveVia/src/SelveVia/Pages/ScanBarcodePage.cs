/*
 * Builds a page where the user types a barcode number or starts a device scanner, then moves on
 * with a Next button. The layout is built only when the binding context is an
 * IScanBarcodeViewModel, because every label, button text and binding is read from that view
 * model. Next tells the view model first and then raises NextClicked for the surrounding flow. A
 * failed scan shows its message in a popup, while a cancelled scan stays silent.
 */
using System;
using SelveVia.ErrorHandling;
using SelveVia.Forms.Views;
using SelveVia.Interfaces;
using SelveVia.MetricReporting;
using SelveVia.Popups;
using Xamarin.Forms;

namespace SelveVia.Pages
{
	public class ScanBarcodePage : FlowPageBase
	{
		public new class Ids : FlowPopupPageBase.Ids
		{
			// Entries
			public const string BarcodeEntry = "Barcode_Entry";
		}

		/// <summary>
		/// nextButton is only assigned in CreateLayout, so this setter needs a bound view model
		/// first.
		/// </summary>
		public bool DisableNextButtonAfterClick { set { nextButton.DisableAfterOneClick = value; } }
		public IScanBarcodeViewModel ViewModel { get { return BindingContext as IScanBarcodeViewModel; } }

		StyledButton nextButton;
		StyledLabel barcodeLabel;
		ExtendedEntry barcodeEntry;
		StyledButton scanButton;

		public event EventHandler NextClicked;

		public ScanBarcodePage() : base(true, false, true)
		{
			Title = "Add Barcode";

			BindingContextChanged += (c, d) =>
			{
				if (ViewModel != null)
				{
					CreateLayout();
				}
			};
		}

		protected override void OnAppearing()
		{
			// OnAppearing can run before a view model is bound, when nextButton is still null.
			// Otherwise it re-enables Next each time the page shows again.
			if (nextButton != null)
			{
				nextButton.IsEnabled = true;
			}

			base.OnAppearing();
		}

		protected void CreateLayout()
		{
			CreateView();
			AddGap(10);

			// No back handler is passed here, but the back button's text still comes from the view
			// model.
			AddBackNextButtons(HandleNextClicked, null, out var backButton, out nextButton);
			nextButton.Text = ViewModel.NextButtonText;
			backButton.Text = ViewModel.BackButtonText;
		}

		protected virtual void CreateView()
		{
			barcodeLabel = new StyledLabel { Text = ViewModel.BarcodeLabelText };
			MainStackLayout.Children.Add(barcodeLabel);

			var barcodeGrid = new Grid
			{ 
				ColumnDefinitions = new ColumnDefinitionCollection
				{
					new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
					new ColumnDefinition { Width = new GridLength(70) }
				}
			};
			MainStackLayout.Children.Add(barcodeGrid);

			barcodeEntry = new ExtendedEntry
			{
				VerticalOptions = LayoutOptions.Center,
				DefaultShowNumberKeyboardMode = true,
				AutomationId = Ids.BarcodeEntry,
			};
			// Text and validation error are bound to BarcodeEntryText on the view model, so the
			// typed barcode is held there, not on the page.
			barcodeEntry.SetTextAndErrorBinding(nameof(ViewModel.BarcodeEntryText));
			barcodeGrid.Children.Add(barcodeEntry, 0, 0);

			scanButton = new StyledButton
			{
				Text = ViewModel.ScanButtonText,
				AutomationId = "Scan_Button"
			};
			// The scan button sits in the fixed 70-unit second column, and its visibility follows
			// IsScanButtonVisible.
			scanButton.SetBinding(IsVisibleProperty, nameof(ViewModel.IsScanButtonVisible));
			scanButton.Clicked += HandleScanButtonClicked;
			barcodeGrid.Children.Add(scanButton, 1, 0);
		}
		
		void HandleNextClicked()
		{
			// The view model is updated before NextClicked subscribers run, so its state is
			// current when the flow moves on.
			ViewModel?.NextButtonClicked();
			NextClicked?.Invoke(this, EventArgs.Empty);
		}

		async void HandleScanButtonClicked(object sender, EventArgs args)
		{
			// The response starts as succeeded, so any path that leaves it unchanged shows no
			// popup.
			var response = new GeneralResponse {Succeeded = true};
			if (ViewModel != null)
			{
				try
				{
					response = await ViewModel.StartBarcodeScannerAsync();
				}
				catch (OperationCanceledException)
				{
					// A cancelled scan returns before the popup check, so the user sees no
					// message.
					response.Succeeded = false;
					return;
				}
				catch (Exception e)
				{
					// Any other exception gets a user-facing retry message and is reported as a
					// warning, then falls through to the popup.
					response.Succeeded = false;
					response.Message = "Scan failed. Please try scanning the barcode again.\n If you continue to receive this message please contact support at (555) 555-0100 or support@vendor.example.";
					Container.Get<IMetricReporting>().Report(e, "ScanBarcodeViewModel", nameof(HandleScanButtonClicked), SelveViaSeverity.Warning);
				}
			}
			else
			{
				// With no view model, this message is what the popup shows.
				response = new GeneralResponse {Succeeded = false, Message = "ViewModel for ScanBarcodePage is null"};
			}

			if (!response.Succeeded)
			{
				Container.Get<IPopup>().ShowMessage(response.Message);
			}
		}
	}
}
