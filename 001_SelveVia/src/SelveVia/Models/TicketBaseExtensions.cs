/*
 * Builds a localized status label by checking the flags in a fixed priority: void, then rejected
 * (IsValid exactly false; null does not count), corrected, paper, and otherwise bought.
 */
using SelveVia.Managers;
using SelveVia.Models.Enums;

namespace SelveVia.Models
{
	public static class TicketBaseExtensions
	{
		public static string GetStatusString(this TicketBase ticket)
		{
            return ticket.IsVoid
                ? Strings.Get("T_Voided_Common")
                : ticket.IsValid == false
                    ? Strings.Get("T_Rejected_Common")
                    : ticket.IsCorrection
                        ? Strings.Get("T_Corrected_Common")
                        : ticket.IsPaper
                            ? Strings.Get("T_Paper_Common")
                            : Strings.Get("T_Bought_Common");
		}
	}
}
