/*
 * Two ticket creation modes; TicketLayout is zero and the default.
 */
namespace SelveVia.Enums
{
	public enum TicketCreationMode
	{
		TicketLayout = 0,
		ScreenByScreen = 1
	}
}
