/*
 * Shows a LoadRequestDetailsView between two 10-unit gaps, followed by back and next buttons. The
 * next button carries the agree/disagree text and raises NextClicked. The layout is built only
 * when the binding context changes to a LoadRequestDetailViewModel, not in the constructor.
 */
using System;
using System.Threading.Tasks;
using SelveVia.Forms;
using SelveVia.Forms.Views;
using SelveVia.Managers;
using SelveVia.ViewModels;
using SelveVia.Views;
using Xamarin.Forms;

namespace SelveVia.Pages
{
	public class LoadRequestDetailsPage : FlowPageBase
	{
		protected LoadRequestDetailsView view;

		public LoadRequestDetailViewModel ViewModel { get { return BindingContext as LoadRequestDetailViewModel; } }

		public LoadRequestDetailsPage() : base(true, true, true)
		{
			BindingContextChanged += HandleBindingContextChangedInternal;
		}

		private void HandleBindingContextChangedInternal (object sender, EventArgs e)
		{
			if (ViewModel != null)
			{
				CreateLayout();
			}
		}

		private void CreateLayout()
		{
			AddGap(10);

			view = new LoadRequestDetailsView();
			MainStackLayout.Children.Add(view);

			AddGap(10);
			
			AddBackNextButtons(HandleNextClicked, null, Strings.Get("T_CreateTicket_AgreeDisagree"));
		}

		public event Func<Task> NextClicked;

		/// <summary>
		/// Awaits the subscriber, so the button's handler finishes only when that task does; with
		/// no subscriber, pressing the button does nothing.
		/// </summary>
		private async Task HandleNextClicked()
		{
			if (NextClicked != null)
			{
				await NextClicked();
			}
		}
	}
}
