/*
 * Bundles five models (four delivery-location models and a Company) into one object, so a test can
 * pass them around together.
 */
using SelveVia.UITests.Models;

namespace SelveVia.UITests.CombinedModels
{
    public class DeliveryInformation
    {
        public DeliveryLocationAccountOfSharing DeliveryLocationAccountOfSharing { get; set; }
        public DeliveryLocationAccountOf DeliveryLocationAccountOf { get; set; }
        public DeliveryLocation DeliveryLocation { get; set; }
        public DeliveryLocationDestination DeliveryLocationDestination { get; set; }
        public Company Company { get; set; }

        /// <summary>
        /// Assigns each argument to the property of the same name without any checks, so a null
        /// argument leaves that property null. Note that Company comes last here and second to last
        /// is the destination.
        /// </summary>
        public static DeliveryInformation Build(DeliveryLocationAccountOfSharing deliveryLocationAccountOfSharing
                                                , DeliveryLocationAccountOf deliveryLocationAccountOf
                                                , DeliveryLocation deliveryLocation
                                                , DeliveryLocationDestination deliveryLocationDestination
                                                , Company company)
        {
            return new DeliveryInformation
            {
                DeliveryLocationAccountOfSharing = deliveryLocationAccountOfSharing,
                DeliveryLocationAccountOf = deliveryLocationAccountOf,
                DeliveryLocation = deliveryLocation,
                DeliveryLocationDestination = deliveryLocationDestination,
                Company = company
            };
        }
    }
}
