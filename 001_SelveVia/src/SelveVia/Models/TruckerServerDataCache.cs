/*
 * Holds the trucker's server data in one object and converts it to and from two containers. The
 * asset cache carries the reference lists (companies, wells, tanks, trucks and similar), the truck
 * info and a version number. The document cache carries gauger tickets, load requests and the last
 * sync record. SetFrom merges the two containers into this object, and ToAssetDocumentCache splits
 * it back out. Both directions assign list references and copy no items, so after either call the
 * combined cache and the split caches share the same List instances, and a change made through one
 * is seen through the other.
 */
using System;
using System.Collections.Generic;

using SelveVia.Dto;
using SelveVia.Models.Enums;
using SelveVia.Models.Interfaces;
using SelveVia.Remote;

namespace SelveVia.Models {
    /// <summary>
    /// Every list starts empty, so a fresh instance can be enumerated without null checks. SetFrom
    /// can replace a list with whatever the source held, including null.
    /// </summary>
    public class TruckerServerDataCache {
        /// <summary>
        /// Taken from the asset cache in SetFrom and written back to it in ToAssetDocumentCache;
        /// the document cache has no version of its own.
        /// </summary>
        public int Version { get; set; }

        public TruckInfoModel TruckInfo { get; set; }
        /// <summary>
        /// Maps to the document cache in both conversion methods, unlike the other single values
        /// above and below it.
        /// </summary>
        public SyncRecord LastSyncRecord { get; set; }

        public bool SupportsExpenseTicketActivities { get; set; }

        public List<Company> Companies { get; set; } = new List<Company>();
        public List<County> Counties { get; set; } = new List<County>();
        public List<Field> Fields { get; set; } = new List<Field>();
        public List<Tank> Tanks { get; set; } = new List<Tank>();
        public List<Meter> Meters { get; set; } = new List<Meter>();
        public List<Well> Wells { get; set; } = new List<Well>();
        public List<TankType> TankTypes { get; set; } = new List<TankType>();
        public List<State> States { get; set; } = new List<State>();
        public List<WellAccess> WellAccessList { get; set; } = new List<WellAccess>();
        public List<Material> Materials { get; set; } = new List<Material>();
        public List<CrudeTypeModel> CrudeTypes { get; set; } = new List<CrudeTypeModel>();
        public List<ProductType> ProductTypes { get; set; } = new List<ProductType>();
        public List<UserDownload> GaugerUserSyncs { get; set; } = new List<UserDownload>();
        public List<DeliveryConfigurationModel> DeliveryLocations { get; set; } = new List<DeliveryConfigurationModel>();
        public List<ExpenseTicketConfiguration> ExpenseTicketConfigurations { get; set; } = new List<ExpenseTicketConfiguration>();
        public List<WaterTicketDeliveryLocation> WaterTicketDeliveryLocations { get; set; } = new List<WaterTicketDeliveryLocation>();
        public List<TruckModel> Trucks { get; set; } = new List<TruckModel>();

        /// <summary>
        /// These two lists and LastSyncRecord are the only members that map to the document cache;
        /// every other member maps to the asset cache.
        /// </summary>
        public List<GaugerTicketModelBase> GaugerTickets { get; set; } = new List<GaugerTicketModelBase>();
        public List<LoadRequestModel> LoadRequests { get; set; } = new List<LoadRequestModel>();

        /// <summary>
        /// Overwrites every member from the two sources, so none of this object's previous state
        /// survives. A null assetCache throws NullReferenceException before anything is assigned.
        /// Because assetCache is read first, a null documentCache throws only after all the asset
        /// members have already been replaced, leaving the object half updated.
        /// </summary>
        public void SetFrom( TruckerServerAssetCache assetCache, TruckerServerDocumentCache documentCache ) {
            this.Version = assetCache.Version;

            this.CrudeTypes = assetCache.CrudeTypes;
            this.Materials = assetCache.Materials;
            this.ProductTypes = assetCache.ProductTypes;
            this.Companies = assetCache.Companies;
            this.Counties = assetCache.Counties;
            this.Fields = assetCache.Fields;
            this.Tanks = assetCache.Tanks;
            this.Meters = assetCache.Meters;
            this.Wells = assetCache.Wells;
            this.TankTypes = assetCache.TankTypes;
            this.States = assetCache.States;
            this.WellAccessList = assetCache.WellAccessList;
            this.GaugerUserSyncs = assetCache.GaugerUserSyncs;
            this.DeliveryLocations = assetCache.DeliveryLocations;
            this.ExpenseTicketConfigurations = assetCache.ExpenseTicketConfigurations;
            this.Trucks = assetCache.Trucks;
            this.TruckInfo = assetCache.TruckInfo;
            // The two classes name this list differently: the asset cache calls it
            // WaterTicketDestinations.
            this.WaterTicketDeliveryLocations = assetCache.WaterTicketDestinations;
            this.SupportsExpenseTicketActivities = assetCache.SupportsExpenseTicketActivities;

            this.GaugerTickets = documentCache.GaugerTickets;
            this.LoadRequests = documentCache.LoadRequests;

            this.LastSyncRecord = documentCache.LastSyncRecord;
        }

        /// <summary>
        /// Creates two new containers on each call but fills them with this object's own list
        /// references, so adding an item to assetCache.Wells afterwards also adds it to this.Wells.
        /// Passing the two outputs back to SetFrom restores the same references this object started
        /// with.
        /// </summary>
        public void ToAssetDocumentCache( out TruckerServerAssetCache assetCache, out TruckerServerDocumentCache documentCache ) {
            assetCache = new TruckerServerAssetCache();
            documentCache = new TruckerServerDocumentCache();

            assetCache.CrudeTypes = this.CrudeTypes;
            assetCache.Materials = this.Materials;
            assetCache.ProductTypes = this.ProductTypes;
            assetCache.Version = this.Version;
            assetCache.Companies = this.Companies;
            assetCache.Counties = this.Counties;
            assetCache.Fields = this.Fields;
            assetCache.Tanks = this.Tanks;
            assetCache.Meters = this.Meters;
            assetCache.Wells = this.Wells;
            assetCache.TankTypes = this.TankTypes;
            assetCache.States = this.States;
            assetCache.WellAccessList = this.WellAccessList;
            assetCache.GaugerUserSyncs = this.GaugerUserSyncs;
            assetCache.DeliveryLocations = this.DeliveryLocations;
            assetCache.ExpenseTicketConfigurations = ExpenseTicketConfigurations;
            assetCache.Trucks = this.Trucks;
            assetCache.TruckInfo = this.TruckInfo;
            assetCache.WaterTicketDestinations = this.WaterTicketDeliveryLocations;
            assetCache.SupportsExpenseTicketActivities = this.SupportsExpenseTicketActivities;

            documentCache.GaugerTickets = this.GaugerTickets;
            documentCache.LoadRequests = this.LoadRequests;

            documentCache.LastSyncRecord = this.LastSyncRecord;
        }
    }

    /// <summary>
    /// WellAccessList is declared as a public field, not a property, so code that enumerates only
    /// properties, such as Type.GetProperties, does not see it.
    /// </summary>
    public class TruckerServerAssetCache {
        public int Version { get; set; }

        public TruckInfoModel TruckInfo { get; set; }
        public bool SupportsExpenseTicketActivities { get; set; }

        public List<CrudeTypeModel> CrudeTypes { get; set; } = new List<CrudeTypeModel>();
        public List<Material> Materials { get; set; } = new List<Material>();
        public List<ProductType> ProductTypes { get; set; } = new List<ProductType>();
        public List<Company> Companies { get; set; } = new List<Company>();
        public List<County> Counties { get; set; } = new List<County>();
        public List<Field> Fields { get; set; } = new List<Field>();
        public List<Tank> Tanks { get; set; } = new List<Tank>();
        public List<Meter> Meters { get; set; } = new List<Meter>();
        public List<Well> Wells { get; set; } = new List<Well>();
        public List<TankType> TankTypes { get; set; } = new List<TankType>();
        public List<State> States { get; set; } = new List<State>();
        public List<WellAccess> WellAccessList = new List<WellAccess>();
        public List<UserDownload> GaugerUserSyncs { get; set; } = new List<UserDownload>();
        public List<DeliveryConfigurationModel> DeliveryLocations { get; set; } = new List<DeliveryConfigurationModel>();
        public List<ExpenseTicketConfiguration> ExpenseTicketConfigurations { get; set; } = new List<ExpenseTicketConfiguration>();
        public List<TruckModel> Trucks { get; set; } = new List<TruckModel>();
        public List<WaterTicketDeliveryLocation> WaterTicketDestinations { get; set; } = new List<WaterTicketDeliveryLocation>();
    }

    /// <summary>
    /// The document half of the split, holding the sync record, the gauger tickets and the load
    /// requests.
    /// </summary>
    public class TruckerServerDocumentCache {
        public SyncRecord LastSyncRecord { get; set; }
        public List<GaugerTicketModelBase> GaugerTickets { get; set; } = new List<GaugerTicketModelBase>();
        public List<LoadRequestModel> LoadRequests { get; set; } = new List<LoadRequestModel>();
    }
}
