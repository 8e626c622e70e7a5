/*
 * Takes the device's current local-minus-UTC offset in ticks (negative west of UTC) and the
 * geographic name from the time zone info, and clears the description.
 */
using System;
using SelveVia.Interfaces;

namespace SelveVia.Models
{
	public class TimeZoneModel
	{
		public long Offset { get; set; }

		public string Abbreviation { get; set; }

		public string Description { get; set; }

		public void SetFrom(ITimeZoneInfo timeZoneInfo)
		{
			DateTime utc = DateTime.UtcNow;
			Offset = utc.ToLocalTime().Ticks - utc.Ticks;

			Abbreviation = timeZoneInfo.GeographicName;
			Description = "";
		}
	}
}
