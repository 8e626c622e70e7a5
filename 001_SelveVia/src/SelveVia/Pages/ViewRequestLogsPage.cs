/*
 * Shows an otherwise empty flow page with only a back button, which the constructor adds after the
 * base setup.
 */
using Newtonsoft.Json;
using SelveVia.Managers;
using Xamarin.Forms;

namespace SelveVia.Pages {
	using Forms.Views;

	using Newtonsoft.Json.Linq;

	using ViewModels;

	using Views;

	// ReSharper disable once ClassNeverInstantiated.Global
	public class ViewRequestLogsPage : FlowPageBase {
		public ViewRequestLogsPage() : base( true, false, true ) => CreateLayout();

		private void CreateLayout() {
			AddBackButton();
		}
	}
}
