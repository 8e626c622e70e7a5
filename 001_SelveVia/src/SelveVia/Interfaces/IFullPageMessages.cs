/*
 * Shows a full-page message, or shows the EULA or the About page on its own.
 */
namespace SelveVia.Interfaces
{
	public interface IFullPageMessages
	{
		void ShowFullpage(string message);
		void ShowStandaloneEula();
		void ShowStandaloneAbout();
	}
}
