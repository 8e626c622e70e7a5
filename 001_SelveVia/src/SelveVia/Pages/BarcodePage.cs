using SelveVia.Forms.Views;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.ViewModels;
using SelveVia.Views;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelveVia.Pages
{
	/// <summary>
	/// Page hosting a BarcodeView; subclasses extend it through CreateView.
	/// </summary>
	public class BarcodePage : FlowPageBase, IBarcodePage
	{
		public class Ids : FlowPageBase.Ids
		{
			public const string Entry = "Barcode_Entry";
		}

		public new BarcodeViewModel ViewModel
		{
			get => BindingContext as BarcodeViewModel;
			set => BindingContext = value;
		}

		protected Grid nextBackButtonGrid;
		BarcodeView barcodeView;

		public event Func<Task> NextClicked;

		public BarcodePage()
			: base(shouldScroll: false)
		{
			CreateLayout();
		}

		protected void CreateLayout()
		{
			CreateView();

			AddGap(5);

			// The returned grid is kept so its visibility can follow the view model below.
			nextBackButtonGrid = AddBackNextButtons(HandleNextClicked, HandleBackClicked);

			//Not using backNextButtonStack here because when the gauger reviews the ticket we need to hide the whole grid
			//and the backNextButtonStack is inside that grid
			//The buttons are hidden while a gauger is reviewing the ticket
			nextBackButtonGrid.SetBinding(
				IsVisibleProperty,
				nameof(BarcodeViewModel.IsReviewingGauger),
				converter: new SelveVia.Forms.ValueConverters.InverterConverter());
		}

		/// <summary>
		/// The view model's AfterSuccessfulValidation runs only after the NextClicked handlers have
		/// finished.
		/// </summary>
		protected async Task HandleNextClicked()
		{
			if (NextClicked != null)
			{
				await NextClicked.Invoke();
			}
			ViewModel?.AfterSuccessfulValidation?.Invoke();
		}

		protected virtual void CreateView()
		{
			barcodeView = new BarcodeView();
			MainStackLayout.Children.Add(barcodeView);
		}

		/// <summary>
		/// Valid only after CreateView has run, since barcodeView is set there.
		/// </summary>
		public void HideKeyboard()
		{
			barcodeView.HideKeyboard();
		}

		protected virtual async Task HandleBackClicked()
		{
			await Container.Get<INavigation>().PopAsync();
		}


	}
}
