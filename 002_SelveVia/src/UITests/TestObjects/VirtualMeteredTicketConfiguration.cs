/*
 * Holds option flags for building a metered ticket in tests. IsValid and HasActiveConnection start
 * true and the others start false.
 */
namespace SelveVia.UITests.TestObjects
{
	public class VirtualMeteredTicketConfiguration
	{


		public bool AreMultipleMetersNeeded { get; set; }
		public bool ManualDestination { get; set; }
		public bool NeedGallonMeter { get; set; }
		public bool WitnessCommentNeeded { get; set; }
		public bool IsValid { get; set; } = true;
		public bool HasActiveConnection { get; set; } = true;
	}
}
