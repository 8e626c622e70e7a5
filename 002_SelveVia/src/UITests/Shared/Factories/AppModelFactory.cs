using SelveVia.Models;

namespace SelveVia.UITests.Shared.Factories
{
    /// <summary>
    /// Builds a valid ixleria whose open gauge is above its close gauge, as a pickup from the
    /// tank should be.
    /// </summary>
    public class AppModelFactory
    {
        public IxleRiaModel CreateIxleRiaModel()
        {
            // Totals in inches: 192 open minus 168 close gives a 24 inch draw, with both readings
            // at the same temperature.
            int open = 192;
            int temperature = 55;
            int close = 168;

            IxleRiaModel model = new IxleRiaModel
            {
                MarketingCompanyId = Ids.MobileServiceIntegrationMarketer1,
                TankId = Ids.TankForIxleRias.TankId,
                IsValid = true,
                OpenTankMeasure = new TankMeasure() { TotalInches = open, Temperature = temperature },
                CloseTankMeasure = new TankMeasure() { TotalInches = close, Temperature = temperature },
            };
            return model;
        }
    }
}
