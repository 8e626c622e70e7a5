/*
 * Serves read-only lookups of reference data from one static server-data cache that LocalDataWater
 * installs through SetServerData. The cache is shared by every instance, so it must be set before
 * the cache-backed getters run, or they throw NullReferenceException. Crude types and materials
 * come from built-in standard lists unless the cache's Version equals 5, and truck types always
 * come from the standard list. Some collections return new empty arrays and some throw
 * NotSupportedException. Water tickets are read from the user-created data of the LocalDataWater
 * held in the Container, not from the cache.
 */
using SelveVia;
using SelveVia.Interfaces;
using SelveVia.Models;
using SelveVia.Models.CalculationPlans;
using System.Collections.Generic;

namespace WaterTicket.DataAccess
{
    public class FinderWater : IFinder
    {
        /// <summary>
        /// Static, so every instance reads the same cache. It stays null until SetServerData is
        /// first called, and each call replaces it whole rather than merging.
        /// </summary>
        static Models.WaterTicketServerDataCache serverData;

        /// <summary>
        /// LocalDataWater passes the result of an `as` cast, so a server cache of any other type
        /// arrives here as null.
        /// </summary>
        public static void SetServerData(Models.WaterTicketServerDataCache serverDataCache)
        {
            serverData = serverDataCache;
        }

        /// <summary>
        /// Gates the two collections that have standard fallbacks: with Version 4, for example,
        /// GetAllCrudeTypes ignores the cache and returns the standard crude types.
        /// </summary>
        private bool IsVersionCurrent => serverData.Version == 5;

        public IReadOnlyCollection<CrudeTypeModel> GetAllCrudeTypes()
        {
            if (!IsVersionCurrent)
            {
                // The fallback list is built in code, so it does not reflect anything downloaded
                // into the cache.
                return CrudeTypeModel.GetStandardCrudeTypes();
            }

            return serverData.CrudeTypes;
        }

        public IReadOnlyCollection<Material> GetAllMaterials()
        {
            if (!IsVersionCurrent)
            {
                return Material.GetStandardMaterials();
            }

            return serverData.Materials;
        }

        public IReadOnlyCollection<ProductType> GetAllProductTypes()
        {
            return serverData.ProductTypes;
        }

        public IReadOnlyCollection<Well> GetAllWells()
        {
            return serverData.Wells;
        }

        public IReadOnlyCollection<LoadRequestModel> GetAllLoadRequests()
        {
            return serverData.LoadRequests;
        }

        public IReadOnlyCollection<GaugerTicketModelBase> GetAllGaugerTickets()
        {
            return serverData.GaugerTickets;
        }

        public IReadOnlyCollection<Meter> GetAllMeters()
        {
            return serverData.Meters;
        }

        public IReadOnlyCollection<Tank> GetAllTanks()
        {
            return serverData.Tanks;
        }

        public IReadOnlyCollection<County> GetAllCounties()
        {
            return serverData.Counties;
        }

        public IReadOnlyCollection<State> GetAllStates()
        {
            return serverData.States;
        }

        public IReadOnlyCollection<Company> GetAllCompanies()
        {
            return serverData.Companies;
        }

        public IReadOnlyCollection<WellAccess> GetAllWellAccess()
        {
            return serverData.WellAccessList;
        }

        public IReadOnlyCollection<TankType> GetAllTankTypes()
        {
            return serverData.TankTypes;
        }

        public IReadOnlyCollection<TruckType> GetAllTruckTypes()
        {
            // The cache is never consulted for truck types.
            return TruckType.GetStandardTruckTypes();
        }

        public IReadOnlyCollection<ExpenseTicketConfiguration> GetAllExpenseTicketConfigurations()
        {
            return serverData.ExpenseTicketConfigurations;
        }

        public IReadOnlyCollection<Field> GetAllFields()
        {
            return serverData.Fields;
        }
        public IReadOnlyCollection<TruckModel> GetAllTrucks()
        {
            return serverData.Trucks;
        }

        public IReadOnlyCollection<Route> GetAllRoutes()
        {
            // Callers must not request routes from this finder, because the call always throws.
            throw new System.NotSupportedException();
        }

        public IReadOnlyCollection<UserDownload> GetAllGaugerUsers()
        {
            // An empty array rather than null lets callers enumerate the result without a null
            // check.
            return new UserDownload[] { };
        }

        public IReadOnlyCollection<DeliveryConfigurationModel> GetAllDestinationConfigurations()
        {
            return new DeliveryConfigurationModel[] { };
        }

        public IReadOnlyCollection<CalculationPlan> GetAllCalculationPlans()
        {
            throw new System.NotSupportedException();
        }

        public IReadOnlyCollection<UserDownload> GetAllUsers()
        {
            throw new System.NotSupportedException();
        }

        public IReadOnlyCollection<WaterTicketModel> GetAllWaterTickets()
        {
            // These are tickets the user has created on the device. Ones added through
            // LocalDataWater.AddWaterTicket appear here at once, without any sync.
            return Container.Get<DataAccess.LocalDataWater>().UserCreatedData.WaterTickets;
        }

        public IReadOnlyCollection<IxleRiaModel> GetAllIxleRias()
        {
            return new IxleRiaModel[] { };
        }

        public IReadOnlyCollection<MeteredTicket> GetAllMeteredTickets()
        {
            return new MeteredTicket[] { };
        }

        public IReadOnlyCollection<WaterTicketDeliveryLocation> GetAllWaterTicketDeliveryLocations()
        {
            return serverData.WaterTicketDeliveryLocations;
        }

        public IReadOnlyCollection<SealEventSealModel> GetAllSealEvents()
        {
            return new SelveVia.Models.SealEventSealModel[] { };
        }

        public TruckInfoModel GetTruckInfo()
        {
            // Returns a single object from the cache rather than a collection.
            return serverData.TruckInfo;
        }
    }
}
