/*
 * Where a well, tank or meter selection starts; Beginning is 0 and the default.
 */
namespace WaterTicket.Flows
{
    public enum WellTankMeterSelectionStartLocation
    {
        Beginning = 0,
        LeaseInfoPage = 1,
        BeginByWellTank = 2
    }
}
