/*
 * Water-specific version of the PinLoginFlowTrucker login flow. Its overrides supply further
 * LoginFlowWater instances, a water registration flow that is handed PopAsync, and a water login
 * view model. Page creation is left to the base class.
 */
using System.Threading.Tasks;
using SelveVia.Enums;
using SelveVia.Flows;
using SelveVia.Models;
using SelveVia.Pages;
using SelveVia.ViewModels;
using WaterTicket.Flows;
using WaterTicket.ViewModels;
using SelveVia;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Views;

namespace WaterTicket.Flows
{
    public class LoginFlowWater : PinLoginFlowTrucker
    {
        protected override MultiPinUserLoginPageBase CreateMultiUserPinLoginPage()
        {
            return base.CreateMultiUserPinLoginPage();
        }
        
        protected override PinLoginFlowBase CreatePinLoginFlow()
        {
            return new LoginFlowWater();
        }

        protected override RegisterNewPinUserFlow CreateRegisterNewPinUserFlow()
        {
            return new RegisterNewPinUserFlowWater(PopAsync);
        }

        protected override async Task<MultiUserPinLoginViewModelBase> CreateMultiUserPinLoginViewModel()
        {
            var viewModel = new MultiUserPinLoginViewModelWater();
            // The view model is also kept in _loginPageViewModel before it is returned.
            _loginPageViewModel = viewModel;
            return viewModel;
        }
    }
}
