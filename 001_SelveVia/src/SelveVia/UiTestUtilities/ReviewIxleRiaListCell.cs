/*
 * Fields of one review list cell for UI tests: the ticket number, automation id, display texts and
 * two status image names.
 */
namespace SelveVia.UiTestUtilities
{
    public class ReviewIxleRiaListCell
    {
        public string SelveViaTicketNumber;
        public string AutomationId;
        public string VolumeText;
        public string AssetAndVolumeText;
        public string TicketTypeAndNumberText;
        public string DateAndTimeDisplay;
        public string TicketStatusImageName;
        public string PumperStatusImageName;
    }
}
