/*
 * Which navigation buttons to add; None is zero and the default.
 */
namespace SelveVia.Enums
{
	public enum NavigationButtonsToAdd
	{
		None = 0,
		Next = 1,
		BackAndNext = 2
	}
}
