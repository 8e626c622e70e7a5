namespace SelveVia.Models
{
    /// <summary>
    /// The kinds of meter measure as stored in MeterMeasure.MeterMeasureTypeId: a solid body
    /// meter measures in gallons, a barrels strap in barrels.
    /// </summary>
    public static class MeterMeasureTypeEnum
    {
        public const int BarrelsStrap = MeterMeasureType.BARRELS;

        public const int SolidBodyMeasure = MeterMeasureType.GALLONS;
    }
}
