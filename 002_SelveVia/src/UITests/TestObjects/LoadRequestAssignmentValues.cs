/*
 * Holds four integer ids, with the subcontracted trucking company id optional.
 */
namespace SelveVia.UITests.TestObjects
{
	public class LoadRequestAssignmentValues
	{
		public int MarketingCompanyId { get; set; }

		public int TruckingCompanyId { get; set; }
		public int? SubContractedTruckingCompanyId { get; set; }

		public int DriverId { get; set; }
	}
}
