/*
 * Backs the page shown after a water ticket is created. It holds a bound message plus the texts
 * for the add delivery ticket and add delivery comment buttons, and each text switches to the
 * add-another wording once a delivery ticket or comment exists.
 */
using System.Linq;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.ViewModels;
using Xamarin.Forms;

namespace SelveVia.ViewModels
{
	public class WaterTicketSubmissionViewModelOld : ViewModel
	{
		public string Message
		{
			get
			{
				return Get<string> ();
			}
			set
			{
				Set (value);
			}
		}

		/// <summary>
		/// A plain field, so assigning it notifies nothing; call BroadcastAllPropertiesChanged
		/// afterwards to refresh the delivery ticket button text.
		/// </summary>
		public WaterTicketModel Ticket;

        public bool AlreadyHasDeliveryComments
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public string AddDeliveryTicketButtonText
        {
            get
            {
                var ticket = Ticket;
                // A null ticket, or null or empty DeliveryTickets, gives the first-ticket wording.
                if (ticket?.DeliveryTickets != null && ticket.DeliveryTickets.Any())
                    return Strings.Get("T_AddAnotherDeliveryTicket_AfterTicketCreationPage");

                return Strings.Get("T_AddDeliveryTicket_AfterTicketCreationPage");
            }
        }

        [DependsOn("AlreadyHasDeliveryComments")]
        public string AddDeliveryCommentButtonText
        {
            get
            {
                if (AlreadyHasDeliveryComments)
                    return Strings.Get("T_AddAnotherDeliveryComment_AfterTicketCreationPage");

                return Strings.Get("T_AddDeliveryComment_AfterTicketCreationPage");
            }
        }

		protected override void AddValidationRules ()
		{
			
		}

        public void BroadcastAllPropertiesChanged()
        {
            NotifyPropertyChanged("AddDeliveryTicketButtonText");
        }
    }
}
