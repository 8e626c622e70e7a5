/*
 * Carries meter readings and ticket details as plain properties. Every numeric value is nullable,
 * so an absent reading stays null instead of becoming zero.
 */
using System;
using System.Xml.Serialization;

namespace SelveVia.Models.External
{
	public class TruckMeterBarcodeData
	{
		public String Ticket_number { get; set; }
		public String TruckCompany{ get; set; }
		public String UnitNumber{ get; set; }
		public String MeterStartTime{ get; set; }
		public String MeterStopTime{ get; set; }
		public String MeterSerialNo{ get; set; }
		public decimal? MeterFactor{ get; set; }
		public decimal? TotalizerStart{ get; set; }
		public decimal? TotalizerStop{ get; set; }
		public decimal? GOV{ get; set; }
		public decimal? GOV_gallons{ get; set; }
		public decimal? BSW{ get; set; }
		public decimal? AvgTemperature{ get; set; }
		public decimal? AvgAPI{ get; set; }
		public decimal? Obs_temperature{ get; set; }
		public decimal? Obs_API{ get; set; }
	}
}
