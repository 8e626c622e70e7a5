/*
 * Holds the per-delivery measurements and identifiers of a ticket as nullable numbers and strings,
 * with no logic beyond the obsolete Comment bridge.
 */
namespace SelveVia.Models
{
	public class TicketDeliveryDataModel
	{
		public int ObjectId { get; set; }
		public string DeliveryTicketNumber { get; set; }

		public string DeliveryMeterNumber { get; set; }

		public decimal? NetBarrels { get; set; }

		public decimal? GrossBarrels { get; set; }

		public int? MeterMeasureTypeId { get; set; }

		public decimal? ObsTemperature { get; set; }

		public decimal? ObsGravity { get; set; }

		public decimal? NetVolume { get; set; }

		public decimal? GrossVolume { get; set; }

		public decimal? ActualGravity { get; set; }

		public decimal? SpecificGravity { get; set; }

		public decimal? AverageTemp { get; set; }

		public decimal? MeterFactor { get; set; }

		public decimal? CompressionFactor { get; set; }

		public decimal? CorrectionFactor { get; set; }

		public decimal? OpenMeter { get; set; }

		public decimal? CloseMeter { get; set; }

		public decimal? Bsw { get; set; }

		public string RailCarNumber { get; set; }

		/// <summary>
		/// Bridges the old string form to Comments. A null value clears Comments. Any other value,
		/// including an empty string, replaces the whole CommentModel with a new one that holds
		/// only that text.
		/// </summary>
		[System.Obsolete("Use Comments")]
		public string Comment
		{
			get => Comments?.Comments;
			set
			{
				if (value == null)
				{
					Comments = null;
				}
				else
				{
					Comments = new CommentModel { Comments = value };
				}
			}
		}

		public CommentModel Comments { get; set; }

		public decimal? Miles { get; set; }

		public decimal? TareWeight { get; set; }

		public decimal? GrossWeight { get; set; }

		public decimal? UnloadedWeight { get; set; }

		public decimal? NetWeight { get; set; }

		public decimal? BillableBarrels { get; set; }
	}
}
