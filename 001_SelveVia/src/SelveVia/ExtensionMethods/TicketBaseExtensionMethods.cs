/*
 * Decides whether a ticket has the assets its measurement method requires. It returns false for a
 * null ticket or for any measurement method not handled in the switch.
 */
using System.Collections.Generic;

using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.Models.ExtensionMethods;

using Strings = SelveVia.Managers.Strings;

namespace SelveVia.ExtensionMethods
{
    public static class TicketBaseExtensionMethods
    {
        public static bool HasNecessaryAssetsSelected(this TicketBase ticket, bool isProducer)
        {
            bool hasNecessaryAssets = false;

            if (ticket != null)
            {
                switch (ticket.IxleRiaMeasurementMethod)
                {
                    case IxleRiaMeasurementMethod.ManualGauging:
                        hasNecessaryAssets = ticket.TankId > 0;
                        break;
                    case IxleRiaMeasurementMethod.LeaseMeter:
                        hasNecessaryAssets = ticket.MeterId > 0;
                        break;
                    // For truck meters a producer needs only a tank, while anyone else also needs
                    // a truck, and a null TruckId counts as 0. Example: TankId 5, TruckId null and
                    // isProducer false give false.
                    case IxleRiaMeasurementMethod.TruckMeter:
                        if (isProducer)
                        {
                            hasNecessaryAssets = ticket.TankId > 0;
                        }
                        else
                        {
                            hasNecessaryAssets = ticket.TankId > 0 && ticket.TruckId.GetValueOrDefault() > 0;
                        }
                        break;
                }
            }

            return hasNecessaryAssets;
        }
    }
}
