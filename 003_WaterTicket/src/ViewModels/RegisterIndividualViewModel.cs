/*
 * Supplies the water app's UserInfo as the new PIN user that the shared registration flow fills
 * in.
 */
using SelveVia.Models;
using SelveVia.ViewModels;
using WaterTicket.Models;

namespace WaterTicket.ViewModels
{
	public class RegisterIndividualViewModel : RegisterPinUserViewModelBase
	{
		protected override PinLoginUserBase CreateNewPinUserInstance()
		{
			return new UserInfo();
		}
	}
}
