/*
 * Mirrors a Seal for test comparison. FillInFromDataModel copies the fields and also derives text
 * for the seal type and the action reason. Seal type text depends on both the valve type and the
 * seal type, so ValveTypeId must be set first. The valve labels here differ from the int extension
 * of the same name.
 */
using System;
using SelveVia.UITests.Models;
using SelveVia;

namespace SelveVia.UITests.TestObjects
{
	public class VirtualManualSeal
	{

		public int SealId { get; set; }
		public string SealValue { get; set; }
		public int SealTypeId { get; set; }
		public string SealTypeDesc { get; set; }
		public int ValveTypeId { get; set; }
		public bool IsHandWritten { get; set; }
		public int TankId { get; set; }
		public int? ConnectedTankId { get; set; }
		public string ConnectedTankName { get; set; }
		public int? RecordedByUserId { get; set; }
		public string Comments { get; set; }
		public DateTime? RecordedDateTimeUtc { get; set; }
		public DateTime? RecordedDateTimeLocalToWell { get; set; }
		public int? SealActionReasonId { get; set; }
		public string SealActionReasonDiscription { get; set; }
		public int? ManualSealEventId { get; set; }

		public VirtualManualSeal()
		{
		}
		public void FillInFromDataModel(Seal seal)
		{
			SealId = seal.SealId;
			SealValue = seal.SealValue;
			SealTypeId = seal.SealTypeId;
			ValveTypeId = seal.ValveTypeId;
			// Runs after SealTypeId and ValveTypeId are copied, because the text depends on both.
			SealTypeDesc = GetSealTypeDesc();
			IsHandWritten = seal.IsHandWritten;
			TankId = seal.TankId;
			ConnectedTankId = seal.ConnectedTankId;
			RecordedByUserId = seal.RecordedByUserId;
			Comments = seal.Comments;
			RecordedDateTimeUtc = seal.RecordedDateTimeUtc;
			RecordedDateTimeLocalToWell = seal.RecordedDateTimeLocalToWell;
			SealActionReasonId = seal.SealActionReasonId;
			// Uses the int? extension, so a null reason gives an empty string.
			SealActionReasonDiscription = seal.SealActionReasonId.GetSealActionReasonDesc();

			ManualSealEventId = seal.ManualSealEventId;
		}

		public string GetSealTypeDesc()
		{
			// Valve types 1 and 4 use one label set and all others use a second. For seal type 2,
			// valve 4 gives "New" and valve 2 gives "Closed".
			if(ValveTypeId == 1 || ValveTypeId == 4)
			{
				switch (SealTypeId)
				{
					case 1:
						return "Existing";

					case 2:
						return "New";

					case 3:
						return "Observed";

					default:
						return "";
				}
			}
			switch (SealTypeId)
				{
					case 1:
						return "Re-opened";

					case 2:
						return "Closed";

					case 3:
						return "Open";
				default:
						return "";
				}

		}

		/// <summary>
		/// For codes 1, 2 and 7 these labels differ from the int extension's. Codes 5, 8 and 9 give
		/// an empty string here.
		/// </summary>
		public string GetValveTypeDesc()
		{
			switch (ValveTypeId)
			{
				case 1:
					return "Sales / Load Valve";

				case 2:
					return "Production Line";

				case 3:
					return "Equalizing Left";

				case 4:
					return "Drain Valve";

				case 6:
					return "Equalizing Right";

				case 7:
					return "Recycling";

				default:
					return "";
			}
		}
		public override string ToString()
		{
			return $"{SealValue} - SealTypeId: {SealTypeId}  ValveTypeId {ValveTypeId}";
		}
	}
}
