/*
 * Identifies a ticket by type, creator, start ticks, creator company and, optionally, its ticket
 * number, so that a stored reference can later be matched against a ticket object. The SetFrom
 * overloads copy these fields from a ticket, and the matching Matches overload compares them back.
 * The two sides use different fields per ticket type, so a reference should be tested with the
 * Matches overload for the type it was filled from.
 */
using System;
using System.Diagnostics;
using SelveVia.Models.Enums;
using SelveVia.Shared;

namespace SelveVia.Models
{
	/// <summary>
	/// Provides serializable view of TicketKey to avoid an unexpected DirectTicketReference object. 
	/// </summary>
	[DebuggerDisplay("{TicketType} {SelveViaTicketNumber}")]
	public class TicketReference
	{
		/// <summary>
		/// Set only by SetFromDirect and never compared by any Matches overload.
		/// </summary>
		public object DirectTicketReference { get; private set; }

		public string SelveViaTicketNumber { get; set; }

		public TicketType TicketType { get; set; }
		public string CreatorUserApiKeyOrId { get; set; }
		public long TicketStartTimeUtcTicks { get; set; }

		/// <summary>
		/// Used to distinguish between tickets from different companies (Primary Trucking Company, Marketing Company)
		/// Without this information, a ticket made by a gauger from Primary company will match a ticket created by
		/// a driver from Marketing company. When SetFrom was setting the 'CreatorUserApiKeyOrId', it was 'null/null',
		/// so it was matching the tickets from the different companies.
		/// </summary>
		public int CreatorCompanyId { get; set; }

		#region "Support Methods"

		/// <summary>
		/// Overloads are chosen at compile time, so a TicketBase-typed argument lands here and is
		/// routed by runtime type. Only IxleRiaModel and MeteredTicket are handled; any other
		/// TicketBase leaves the reference unchanged without error.
		/// </summary>
		public void SetFrom(TicketBase ticketBase)
		{
			if (ticketBase == null)
			{
				throw new ArgumentNullException(nameof(ticketBase));
			}

			if (ticketBase is IxleRiaModel)
			{
				SetFrom(ticketBase as IxleRiaModel);
			}
			else if (ticketBase is MeteredTicket)
			{
				SetFrom(ticketBase as MeteredTicket);
			}
		}

		/// <summary>
		/// Stores only the object itself; the type, creator, time, number and company fields are
		/// left as they were.
		/// </summary>
		public void SetFromDirect(TicketBase ticket)
		{
			DirectTicketReference = ticket;
		}

		public void SetFrom(IxleRiaModel ixleRiaShared)
		{
			TicketType = TicketType.IxleRia;
			CreatorUserApiKeyOrId = ixleRiaShared.UserApiKey;
			TicketStartTimeUtcTicks = ixleRiaShared.LookUpDateTime;
			SelveViaTicketNumber = ixleRiaShared.SelveViaTicketNumber;
			CreatorCompanyId = ixleRiaShared.MarketingCompanyId;
		}

		public void SetFrom(MeteredTicket meteredTicketShared)
		{
			TicketType = TicketType.MeteredTicket;
			CreatorUserApiKeyOrId = meteredTicketShared.UserApiKey;
			TicketStartTimeUtcTicks = meteredTicketShared.LookUpDateTime;
			SelveViaTicketNumber = meteredTicketShared.SelveViaTicketNumber;
			CreatorCompanyId = meteredTicketShared.MarketingCompanyId;
		}

		public void SetFrom(WaterTicketModel waterTicket)
		{
			TicketType = TicketType.WaterTicket;
			CreatorUserApiKeyOrId = waterTicket.CreatorUserId;
			TicketStartTimeUtcTicks = waterTicket.TicketLookupTimeUtcTicks;
			CreatorCompanyId = waterTicket.CreatorCompanyId;
			SelveViaTicketNumber = waterTicket.SelveViaTicketNumber;
		}

		/// <summary>
		/// Leaves CreatorUserApiKeyOrId and SelveViaTicketNumber untouched, matching Matches for
		/// gauger tickets, which ignores both.
		/// </summary>
		public void SetFrom(GaugerTicketModelBase gaugerTicket)
		{
			TicketType = TicketType.GaugerTicket;
			TicketStartTimeUtcTicks = gaugerTicket.TicketStartTimeUtcTicks;
			CreatorCompanyId = gaugerTicket.CreatedByCompanyId;
		}

		/// <summary>
		/// An empty stored number acts as a wildcard. A reference with no number matches a ticket
		/// numbered "1234", whereas one holding "1234" matches only "1234". The check looks only at
		/// this reference's number, not the other ticket's.
		/// </summary>
		private bool MatchesSelveViaNumberIfNotNull(string otherSelveViaTicketNumber)
		{
			if (SelveViaTicketNumber.IsNullOrEmpty())
			{
				return true;
			}

			return SelveViaTicketNumber == otherSelveViaTicketNumber;
		}

		public bool Matches(IxleRiaModel ixleRia)
		{
			return TicketType == TicketType.IxleRia &&
			       CreatorUserApiKeyOrId == ixleRia.UserApiKey &&
			       TicketStartTimeUtcTicks == ixleRia.LookUpDateTime &&
                   MatchesSelveViaNumberIfNotNull(ixleRia.SelveViaTicketNumber)
			       && CreatorCompanyId == ixleRia.MarketingCompanyId;
		}

		public bool Matches(MeteredTicket meteredTicket)
		{
			return TicketType == TicketType.MeteredTicket &&
				CreatorUserApiKeyOrId == meteredTicket.UserApiKey &&
				TicketStartTimeUtcTicks == meteredTicket.LookUpDateTime &&
				MatchesSelveViaNumberIfNotNull(meteredTicket.SelveViaTicketNumber)
				&& CreatorCompanyId == meteredTicket.MarketingCompanyId;
		}

		/// <summary>
		/// The stored creator is compared with the water ticket's numeric creator id converted to
		/// text.
		/// </summary>
		public bool Matches(WaterTicketModel waterTicket)
		{
			return TicketType == TicketType.WaterTicket &&
				CreatorUserApiKeyOrId == waterTicket.CreatorUserIdNumeric.ToString() &&
				TicketStartTimeUtcTicks == waterTicket.TicketLookupTimeUtcTicks &&
				MatchesSelveViaNumberIfNotNull(waterTicket.SelveViaTicketNumber)
				&& (CreatorCompanyId == waterTicket.CreatorCompanyId);
		}

		public bool Matches(GaugerTicketModelBase gaugerTicket)
		{
			return TicketType == TicketType.GaugerTicket &&
				   TicketStartTimeUtcTicks == gaugerTicket.TicketStartTimeUtcTicks &&
				   CreatorCompanyId == gaugerTicket.CreatedByCompanyId;
		}

		public override string ToString()
		{
			return $"{TicketType} by {CreatorUserApiKeyOrId} started {TicketStartTimeUtcTicks} companyId {CreatorCompanyId}";
		}

		#endregion
	}
}
