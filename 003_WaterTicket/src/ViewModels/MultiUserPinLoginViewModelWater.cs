/*
 * Water app's multi-user PIN login view model. It adds no validation rules and supplies a UserInfo
 * as the app-specific user object.
 */
using SelveVia.Dto;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.ViewModels;
using WaterTicket.Models;
using Xamarin.Forms;

namespace WaterTicket.ViewModels
{
	public class MultiUserPinLoginViewModelWater : MultiUserPinLoginViewModelBase
	{
		protected override void AddValidationRules ()
		{
		}

        protected override PinLoginUserBase CreateAppSpecificUserInfo()
        {
            return new UserInfo();
        }
    }
}
