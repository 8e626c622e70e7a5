/*
 * Specialises PIN user registration for the water app. It passes the common app title string to
 * the base flow and supplies, through the base flow's factory overrides, an individual
 * registration view model, the water login flow and the water debug page.
 */
using SelveVia;
using SelveVia.Flows;
using SelveVia.Models;
using SelveVia.Pages;
using SelveVia.Managers;
using System.Threading.Tasks;
using WaterTicket.Pages;
using SelveVia.ViewModels;
using WaterTicket.ViewModels;
using Xamarin.Forms;
using System;

namespace WaterTicket.Flows
{
	public class RegisterNewPinUserFlowWater : RegisterNewPinUserFlow
	{
		public RegisterNewPinUserFlowWater(Func<Task> overrideBackButtonClicked) : base(overrideBackButtonClicked, Strings.Get("T_WaterTicketMobile_Common"))
        {
            
        }

        protected override RegisterPinUserViewModelBase CreateRegisterPinUserViewModel()
        {
			return new RegisterIndividualViewModel();
        }

        protected override PinLoginFlowBase CreateLoginFlow()
        {
			return new LoginFlowWater();
        }

        /// <summary>
        /// Pops the top modal page before pushing the debug page modally, so the debug page takes
        /// its place instead of stacking above it. The debug page's binding context comes from the
        /// container.
        /// </summary>
        protected override async Task GoToDebugPage(Page passwordPage)
        {
            var debugPage = new DebugPageWater();
            debugPage.BindingContext = Container.Get<DebugViewModelWater>();
            debugPage.Title = Strings.Get("T_DebugTitle_DebugPage");

            await Container.Get<INavigation>().PopModalAsync();
			await PushPageModalAsync(debugPage, true);
		}
	}
}
