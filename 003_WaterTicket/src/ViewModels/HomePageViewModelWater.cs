/*
 * Supplies the home page texts, images and visibility for the water ticket app, reading them from
 * container services each time a property is read. The water ticket button shows how many
 * dispatched loads are waiting for the current user and adds an icon when there are any. The
 * arrived-at-shop button depends on the latest saved ticket. RefreshValues raises change
 * notifications so bindings read fresh values.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using SelveVia;
using SelveVia.Content;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Remote;
using SelveVia.ViewModels;
using WaterTicket.DataAccess;
using WaterTicket.Extensions;
using WaterTicket.Managers;
using WaterTicket.Models;
using WaterTicket.Remote;

namespace WaterTicket.ViewModels
{
	public class HomePageViewModelWater : HomePageViewModelBase
	{
	    public override int UnsentTicketCount =>
	        Container.Get<TicketSenderWater>().GetUnsentTicketCountForCurrentUser();

	    /// <summary>
	    /// Counts the incomplete, unmetered load requests assigned to the logged-in user, querying
	    /// again on each get. It is 0 while the user still needs loading, since there is no user id
	    /// to match.
	    /// </summary>
	    private int NumberOfLoadRequests
	    {
            get
            {
                int count = 0;

                if (!Container.Get<IPinLoginManager>().NeedsToLoadUser)
                {
                    var user =
                        Container.Get<IPinLoginManager>().User;
                    var userId = user.UserServerId;
                    var requests =
                        Container.Get<WaterTicketUserCreatedDataFinder>()
                            .GetCurrentUserIncompleteLoadRequests().Where(item => item.AssignedDriverUserId == userId && !item.IsMetered);
                    count = requests?.Count() ?? 0;
                }
                return count;

            }
	    }

	    public override string HomePageTitleText
	    {
	        get { return Strings.Get("T_WaterTicketMobile_Common"); }
	    }

		public string WaterTicketButtonText
		{
			get { return GetTicketButtonText(Strings.Get ("T_WaterTicket_HomePageWater"), NumberOfLoadRequests); }
		}

		public ImageSource WaterTicketButtonImage
        {
			// The icon appears only when at least one such request exists.
			get { return NumberOfLoadRequests <= 0 ? null : Container.Get<ContentManager>().LoadGlobal("icon_unsent.png"); }
		}

		[DependsOn ("ShouldShowCreateDataButtons")]
		public bool ShouldShowArrivedAtShopButton
		{
			get
			{
				if (!ShouldShowCreateDataButtons)
				{
					return false;
				}
				// Uses the most recently saved water ticket that is not void; when there is none,
				// the button stays hidden.
				var waterTicket = (Container.Get<IFinder>() as FinderWater).GetAllWaterTickets().Where(tkt => !tkt.IsVoid).OrderByDescending(tkt => tkt.TicketSaveTimeUtcTicks).FirstOrDefault();
				return waterTicket?.IsEligibleForArrivedAtShopEvent() == true;
			}
		}

		public string ArrivedAtShopButtonText
		{
			get { return Strings.Get("T_ArrivedAtShop_HomePageWater"); }
		}

		public ImageSource ArrivedAtShopButtonImage
		{
			get { return null; }
		}

		/// <summary>
		/// Example: a count of 1 adds the single-load line under the ticket type, 3 adds the
		/// many-loads line formatted with 3, and 0 or less returns the ticket type alone.
		/// </summary>
		string GetTicketButtonText(string ticketType, int count)
		{
			if (count > 0)
			{
				if (count == 1)
				{
					return string.Format("{0}\n{1}", ticketType, Strings.Get("T_OneDispatchedLoad_HomePage"));
				}
				else
				{
					return string.Format("{0}\n{1}", ticketType, Strings.Format ("T_ManyDispatchedLoads_HomePage", count));
				}
			}
			return ticketType;
		}

		public override void RefreshValues ()
		{
			// These properties are computed on each get, so raising their names makes bindings
			// read them again.
			base.RefreshValues ();
			
			NotifyPropertyChanged ("WaterTicketButtonText");
			NotifyPropertyChanged ("WaterTicketButtonImage");

			NotifyPropertyChanged ("ViewTicketsText");
			NotifyPropertyChanged ("ViewTicketsImage");
			NotifyPropertyChanged ("ShouldShowArrivedAtShopButton");
			NotifyPropertyChanged ("LogoutText");
			NotifyPropertyChanged ("SyncButtonText");
            NotifyPropertyChanged("HomePageTitleText");
		}
	}
}
