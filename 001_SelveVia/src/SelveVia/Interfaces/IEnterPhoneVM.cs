/*
 * Backs a phone entry screen with title and detail text, an editable number, and submit and cancel
 * actions.
 */
namespace SelveVia.Interfaces
{
    public interface IEnterPhoneVM
    {
        string TitleText { get; }
        string PhoneNumber { get; set; }
        string DetailText { get; }

        void HandleSubmit();
        void HandleCancel();
    }
}
