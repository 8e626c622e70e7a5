/*
 * Holds four string identifiers for a ticket search; none has a default, so any left unset stays
 * null.
 */
namespace SelveVia.Dto
{
    public class IxleRiaSearchRequestDto
    {
        #region Properties

        public string SelveViaBillOfLadingNumber { get; set; }

        public string SelveViaTicketNumber { get; set; }

        public string TruckingCompanyBillOfLadingNumber { get; set; }

        public string OrderNumber { get; set; }

        #endregion Properties
    }
}
