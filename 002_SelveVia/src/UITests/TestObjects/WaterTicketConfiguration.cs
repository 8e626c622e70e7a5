/*
 * Holds water ticket configuration names as string constants grouped by theme. Being const, the
 * values are copied into calling assemblies at compile time, so changing one requires rebuilding
 * those callers.
 */
namespace SelveVia.UITests.TestObjects
{
	public class WaterTicketConfiguration
	{

		public const string SelveViaDefault = "SelveVia Default Water Ticket Configuration";

		public const string AllMandatory = "All Mandatory";
		public const string NoneAvailable = "None Available";
		public const string AllAvailable = "All Available (no mandatory, choice)";

		public const string NoSeals = "No Seals";

		public const string NoVolume = "No Volume";
		public const string VolumeAndStartEnd = "Volume and Start/End";

		public const string HeightAndHoursMins = "Height and Hours/Mins";

		public const string Producer1 = "Producer #1";
		public const string Producer2 = "Producer #2";
		public const string Producer3 = "Producer #3";
	}
}
