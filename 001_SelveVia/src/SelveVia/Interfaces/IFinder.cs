/*
 * Serves read-only collections for each kind of stored entity, from crude types and materials to
 * wells, tanks, tickets, seal events and configurations, plus a single truck info object. Each
 * collection comes back as an IReadOnlyCollection, so callers can enumerate the data but cannot
 * add or remove items through this interface.
 */
using SelveVia.Dto;
using SelveVia.ErrorHandling;
using SelveVia.Models;
using SelveVia.Models.CalculationPlans;
using System.Collections.Generic;

namespace SelveVia.Interfaces
{
    /// <summary>
    /// Standardizes the syncing interaction with the cloud as well as providing static data to the UI
    /// </summary>
    public interface IFinder
    {
        IReadOnlyCollection<CrudeTypeModel> GetAllCrudeTypes();
        IReadOnlyCollection<Material> GetAllMaterials();
        IReadOnlyCollection<ProductType> GetAllProductTypes();
        IReadOnlyCollection<Company> GetAllCompanies();
        IReadOnlyCollection<UserDownload> GetAllUsers();
        IReadOnlyCollection<Well> GetAllWells();
        IReadOnlyCollection<WellAccess> GetAllWellAccess();
        /// <summary>
        /// The method name says destination, but the elements are DeliveryConfigurationModel items.
        /// </summary>
        IReadOnlyCollection<DeliveryConfigurationModel> GetAllDestinationConfigurations();
        IReadOnlyCollection<Meter> GetAllMeters();
        IReadOnlyCollection<Tank> GetAllTanks();
        IReadOnlyCollection<TankType> GetAllTankTypes();
        IReadOnlyCollection<County> GetAllCounties();
        IReadOnlyCollection<State> GetAllStates();
        IReadOnlyCollection<Field> GetAllFields();
        IReadOnlyCollection<Route> GetAllRoutes();
        IReadOnlyCollection<CalculationPlan> GetAllCalculationPlans();
        IReadOnlyCollection<TruckType> GetAllTruckTypes();
        IReadOnlyCollection<ExpenseTicketConfiguration> GetAllExpenseTicketConfigurations();
        IReadOnlyCollection<TruckModel> GetAllTrucks();
        IReadOnlyCollection<IxleRiaModel> GetAllIxleRias();
        IReadOnlyCollection<MeteredTicket> GetAllMeteredTickets();
        IReadOnlyCollection<WaterTicketModel> GetAllWaterTickets();
        IReadOnlyCollection<LoadRequestModel> GetAllLoadRequests();
        /// <summary>
        /// Gauger tickets are typed as GaugerTicketModelBase, so callers see only the base model's
        /// members unless they cast.
        /// </summary>
        IReadOnlyCollection<GaugerTicketModelBase> GetAllGaugerTickets();
        IReadOnlyCollection<WaterTicketDeliveryLocation> GetAllWaterTicketDeliveryLocations();
        IReadOnlyCollection<SealEventSealModel> GetAllSealEvents();
        /// <summary>
        /// Unlike the other members, returns one TruckInfoModel instead of a collection.
        /// </summary>
        TruckInfoModel GetTruckInfo();
    }
}
