/*
 * Builds a short destination label for a load request. It switches on DestinationLocationType and
 * looks up facilities or tanks through the IFinder taken from Container.
 */
using SelveVia.Enums;
using SelveVia.Interfaces;

namespace SelveVia.Models
{
    public static class LoadRequestModelExtensionMethods
    {
        /// <summary>
        /// Returns null for any location type not named in a case. Example for a manually entered
        /// facility: description "North Yard" and operator "Op" give "North Yard (Op)". A null
        /// operator gives "North Yard ()".
        /// </summary>
        public static string GetDestinationSummaryText(this LoadRequestModel loadRequest)
        {
            string lDestinationSummary = null;

            // The finder is fetched before the switch, even for cases that never use it.
            var lFinder = Container.Get<IFinder>();
            switch(loadRequest.DestinationLocationType)
            {
                case ExpenseTicketLocationType.ManuallyEnteredFacility:
                    lDestinationSummary = loadRequest.DestinationDescription + " (" + loadRequest.FacilityOperator + ")";
                    break;
                case ExpenseTicketLocationType.PredefinedFacility:
                    var lFacility = lFinder.GetWaterTicketDeliveryLocationBy(loadRequest.DestinationPredefinedFacilityNumber);
                    // A facility number that finds nothing, or a facility with a null name, gives
                    // "Unknown Facility".
                    lDestinationSummary = (lFacility?.FacilityName) ?? "Unknown Facility";
                    break;
                case ExpenseTicketLocationType.Tank:
                    var lTank = lFinder.GetTankByKey(loadRequest.DestinationTankId);
                    if(lTank == null)
                    {
                        lDestinationSummary = "Unknown Tank";
                    }
                    else
                    {
                        // Labels the tank by its ProducerId, not by the key used to find it.
                        lDestinationSummary = "Tank " + lTank.ProducerId;
                    }
                    break;
                case ExpenseTicketLocationType.NoDestination:
                    lDestinationSummary = "No Destination";
                    break;
                case ExpenseTicketLocationType.Unspecified:
                    lDestinationSummary = "Unspecified Destination";
                    break;
            }
            return lDestinationSummary;
        }
    }
}
