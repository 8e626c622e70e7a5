/*
 * Network response that also carries a new PIN for the user.
 */
namespace SelveVia.ErrorHandling
{
    public class PinResponse : GeneralNetworkResponse
    {

        public string NewPinForUser { get; set; }

    }

}
