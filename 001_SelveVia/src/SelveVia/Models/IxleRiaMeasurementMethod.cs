namespace SelveVia.Models
{
    /// <summary>
    /// Numbering starts at 1, so default(IxleRiaMeasurementMethod) is 0 and matches no named
    /// method.
    /// </summary>
    public enum IxleRiaMeasurementMethod
    {
        ManualGauging = 1,
        ElectronicGauging = 2,
        LeaseMeter = 3,
        TruckMeter = 4,
        WeightsAndGravity = 5,
        UllageFlowMeter = 6,
    }
}
