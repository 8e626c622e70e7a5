/*
 * Opens the all-tests page as a modal page.
 */
using SelveVia.Pages;
using System.Threading.Tasks;

namespace SelveVia.Flows
{
	public class AutomatedTestFlow : FlowBase
	{
		public AutomatedTestFlow() : base(trackFlow: true)
		{
		}

		public async Task Start()
		{
			await GoToAllTestsPage();
		}

		private async Task GoToAllTestsPage()
		{
			AllTestsPage page = new AllTestsPage();

			// The page is pushed modally, not onto the normal flow navigation stack.
			await PushPageModalAsync(page, true);
		}
	}
}
