using System;

namespace SelveVia.Models
{
	/// <summary>
	/// Contains minimal information about a photo that is taken for a Ticket.
	/// Sent to SB server as part of Ticket, then we tag and download it during sync.
	/// Image bytes are sent separately, we don't want it stored on the phone in DB
	/// or included in the ticket on REST transfer.
	/// </summary>
	public class TicketImageModel
	{
		/// <summary>
		/// Holds the bytes only in memory; per the summary they go out separately, not with the
		/// ticket.
		/// </summary>
		public byte[] ImageAsByteArray { get; set; }
		public DateTime TimeTakenUtc { get; set; }
		public int TicketImageNumber { get; set; }
		public TicketTypes AssociatedTicketType { get; set; }

		/// <summary>
		/// If is sent has happened we need to determine whether this was from an O&G sent
		/// TicketImageModels there is a seperate retry sent behavior than if
		/// a ticket is sent through the regular send method on an O&G sync service
		/// </summary>
		public bool IsSent { get; set; }

		public string CreatorApiKey { get; set; }

		/// <summary>
		/// This must be kept in sync with the UploadTicketType enum
		/// (make sure to update any transform code when updating this enum as well)
		/// </summary>
		public enum TicketTypes
		{
			Ticket,
			DeliveryTicket,
			LoadOrder,
			ExpenseTicket,
			ExpenseDeliveryTicket,
			TicketReview,
			Water,
		}
	}
}
