using SelveVia.Forms.Views;
using SelveVia.ViewModels;
using Xamarin.Forms;
using Strings = SelveVia.Managers.Strings;

namespace SelveVia.Pages
{
	/// <summary>
	/// Barcode page that adds a note shown only when the view model's ShouldShowMessageAboutParent
	/// is true.
	/// </summary>
	public class BillOfLadingNumberPage : BarcodePage
	{
		public new class Ids : BarcodePage.Ids
		{
		}

		public new BillOfLadingNumberViewModel ViewModel
		{
			get => BindingContext as BillOfLadingNumberViewModel;
		}

		protected override void CreateView()
		{
			base.CreateView();

			var msgAboutParent = new StyledLabel();
			msgAboutParent.Text = Strings.Get("T_BillOfLadingDetailedInfo_BillOfLading");
			msgAboutParent.FontSize = 10;
			// The label's binding context follows the page's context, so a later change to the page's context
			// reaches this label.
			msgAboutParent.SetBinding(BindingContextProperty, new Binding(nameof(BindingContext), source: this));
			msgAboutParent.SetBinding(IsVisibleProperty, new Binding(nameof(BillOfLadingNumberViewModel.ShouldShowMessageAboutParent)));
			MainStackLayout.Children.Add(msgAboutParent);
		}
	}
}
