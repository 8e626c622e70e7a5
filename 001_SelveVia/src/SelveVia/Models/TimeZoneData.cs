namespace SelveVia.Models
{
	public class TimeZoneData
	{
		public int TimeZoneId { get; private set; }
		public string Abbreviation { get; private set; }
		public string Name { get; private set; }
		public string ShortName { get; private set; }
		public string VerboseName { get; private set; }
		public int StandardOffsetInHours { get; private set; }

		public bool UsesDaylightSavings { get; private set; }

		/// <summary>
		/// Used by TicketBase.TimeZoneId when a ticket's well gives no zone.
		/// </summary>
		public static int DefaultTimeZoneId => Mountain.TimeZoneId;

		public static readonly TimeZoneData Eastern = new TimeZoneData
		{
			TimeZoneId = 1,
			Abbreviation = "ET",
			Name = "Eastern Time",
			ShortName = "Eastern",
			VerboseName = "Eastern Time (ET)",
			StandardOffsetInHours = -5,
			UsesDaylightSavings = true
		};

		public static readonly TimeZoneData Central = new TimeZoneData
		{
			TimeZoneId = 2,
			Abbreviation = "CT",
			Name = "Central Time",
			ShortName = "Central",
			VerboseName = "Central Time (CT)",
			StandardOffsetInHours = -6,
			UsesDaylightSavings = true
		};

		public static readonly TimeZoneData Mountain = new TimeZoneData
		{
			TimeZoneId = 3,
			Abbreviation = "MT",
			Name = "Mountain Time",
			ShortName = "Mountain",
			VerboseName = "Mountain Time (MT)",
			StandardOffsetInHours = -7,
			UsesDaylightSavings = true
		};

		/// <summary>
		/// Id 5 sits out of list order. Arizona has the same offset as Mountain but no daylight
		/// saving.
		/// </summary>
		public static readonly TimeZoneData Arizona = new TimeZoneData
		{
			TimeZoneId = 5,
			Abbreviation = "AZ",
			Name = "Mountain Time (AZ)",
			ShortName = "Arizona",
			VerboseName = "Mountain Standard Time (Arizona)",
			StandardOffsetInHours = -7,
			UsesDaylightSavings = false
		};

		public static readonly TimeZoneData Pacific = new TimeZoneData
		{
			TimeZoneId = 4,
			Abbreviation = "PT",
			Name = "Pacific Time",
			ShortName = "Pacific",
			VerboseName = "Pacific Time (PT)",
			StandardOffsetInHours = -8,
			UsesDaylightSavings = true
		};

		/// <summary>
		/// A mutable static field, unlike the readonly zones; a change here affects every later
		/// reader.
		/// </summary>
		public static TimeZoneData DefaultTimeZoneData = Mountain;

		public static TimeZoneData[] AllButArizona => new[] { Eastern, Central, Mountain, Pacific };

		/// <summary>
		/// Legacy data offered only the four daylight-saving zones, so Arizona is left out.
		/// </summary>
		public static TimeZoneData[] LegacyList => AllButArizona;

		public static TimeZoneData[] AllTimeZones => new[] { Eastern, Central, Mountain, Arizona, Pacific };

		// This converts from the old versions of "Mountain Standard Time" that
		// were being saved accidentally for 4 years. If we have data that contains
		// that value we can convert it to one of the standard time zones here.
		// If the input is simply "MT", "ET", "CT", "PT" or some other new value,
		// then leave it alone.
		// We should be using DST values pretty much everywhere now.
		public static string ConvertAbbreviationFromLegacy(string timeZoneAbbreviation)
		{
			// Quotes are removed and the text upper-cased before matching, e.g. "\"mst\"" gives
			// "MT". A null input is not handled here.
			timeZoneAbbreviation = timeZoneAbbreviation.Replace("\"", "")
				.ToUpper();

			switch (timeZoneAbbreviation)
			{
				case "MST":
					timeZoneAbbreviation = "MT";
					break;
				case "EST":
					timeZoneAbbreviation = "ET";
					break;
				case "PST":
					timeZoneAbbreviation = "PT";
					break;
				case "CST":
					timeZoneAbbreviation = "CT";
					break;
			}

			return timeZoneAbbreviation;
		}
	}
}
