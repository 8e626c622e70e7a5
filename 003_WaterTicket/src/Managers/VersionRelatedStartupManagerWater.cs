/*
 * Routes the base startup manager's version calls to WebServicesWater. The startup action is
 * fetched synchronously, while the update status is posted inside Task.Run so callers can await it
 * off the calling thread.
 */
using System.Threading.Tasks;

using SelveVia;
using SelveVia.Dto;
using SelveVia.Managers;
using WaterTicket.Shared;

namespace WaterTicket.Managers
{
	public class VersionRelatedStartupManagerWater : VersionRelatedStartupManagerBase
	{
		protected override ServerRequestedStartupAction CallGetStartupAction (AppUpdateStatus appUpdateStatus)
		{
			return Container.Get<WebServicesWater> ().GetServerRequestedStartupAction (appUpdateStatus);
		}

		protected override async Task SendAppUpdateStatus (AppUpdateStatus appUpdateStatus)
		{
			var webServices = Container.Get<WebServicesWater> ();

			await Task.Run (() =>
			{
				webServices.PostVersion (appUpdateStatus);
			});
		}
	}
}
