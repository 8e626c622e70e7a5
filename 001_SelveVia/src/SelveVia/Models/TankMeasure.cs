/*
 * Holds one tank measurement. The constants 1 and 2 are the open and close type ids that
 * TankMeasureTypeId can be compared with, and nothing here enforces them.
 */
namespace SelveVia.Models
{
    public class TankMeasure
    {
        public const int OpenTankMeasureType = 1;
        public const int CloseTankMeasureType = 2;

        public int? TankMeasureTypeId { get; set; }

        public decimal? TotalInches
        {
            get;
            set;
        }

        public decimal? Temperature
        {
            get;
            set;
        }

        public override string ToString() => string.Format($"[TankMeasureTypeId={TankMeasureTypeId}, Inches={TotalInches}, Temperature={Temperature}]");
    }
}
