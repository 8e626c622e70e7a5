/*
 * Carries one seal reading, storing seal and valve types as integer ids, with enum-typed
 * properties that read and write those same ids.
 */
namespace SelveVia.Dto {
    public class SealDTO {
        public string SealValue { get; set; } = "";

        public bool IsHandWritten { get; set; }

        public int ValveTypeId { get; set; }
        public int SealTypeId { get; set; }

        public string RecordedDateTimeUtc { get; set; }

        public int? ConnectedTankId { get; set; }
        public string Comments { get; set; }
        public int? SealActionReasonId { get; set; }

        /// <summary>
        /// A plain cast both ways, so an id with no matching enum member still round-trips and
        /// prints as its number in ToString.
        /// </summary>
        public SealTypes SealType {
            get { return (SealTypes) SealTypeId; }
            set { SealTypeId = (int) value; }
        }

        public ValveTypes ValveType {
            get { return (ValveTypes) ValveTypeId; }
            set { ValveTypeId = (int) value; }
        }

        public override string ToString() {
            return "SealType: " + SealType + "  ValveType: " + ValveType + "  SealValue: " + SealValue;
        }
    }


}
