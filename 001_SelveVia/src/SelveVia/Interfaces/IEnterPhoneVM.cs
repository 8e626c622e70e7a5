namespace SelveVia.Interfaces
{
    public interface IEnterPhoneVM
    {
        /// <summary>
        /// Submit and cancel actions of the phone number entry screen.
        /// </summary>
        void HandleSubmit();
        void HandleCancel();
    }
}
