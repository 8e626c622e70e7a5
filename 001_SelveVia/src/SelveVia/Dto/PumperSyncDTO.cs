/*
 * Extends the document sync with reference data such as crude types, materials, wells, meters,
 * tanks, fields, states and counties, plus the last sync request. Only some lists start empty;
 * CrudeTypes, Materials, ProductTypes, WellAccessData, both well lists, Meters, TankTypes, Fields,
 * States, Counties and PredefinedFacilities default to null, so callers must check them.
 */
using SelveVia.DTOs;
using System.Collections.Generic;

namespace SelveVia.Dto
{
    public class PumperSyncDTO : PumperDocumentSyncDto
    {
        public List<CrudeTypeDTO> CrudeTypes { get; set; }
        public List<MaterialDTO> Materials { get; set; }
        public List<ProductTypeDTO> ProductTypes { get; set; }
        public List<WellAccessDto> WellAccessData { get; set; }
        public List<CompanyDTO> Companies { get; set; } = new List<CompanyDTO>();
        public List<RouteDTO> Routes { get; set; } = new List<RouteDTO>();
        public List<WellDTO> SubscribedWells { get; set; }
        public List<WellDTO> UnsubscribedWells { get; set; }
        public List<MeterDTO> Meters { get; set; }
        public List<TankTypeDTO> TankTypes { get; set; }
        public List<SealActionReasonDTO> SealActionReasons { get; set; } = new List<SealActionReasonDTO>();
        public List<TankDTO> Tanks { get; set; } = new List<TankDTO>();
        public List<FieldDTO> Fields { get; set; }
        public List<StateDTO> States { get; set; }
        public List<CountyDTO> Counties { get; set; }
        public SyncRequestDto LastSync { get; set; }
        /// <summary>
        /// A public field rather than a property, initialized empty.
        /// </summary>
        public List<ExpenseTicketConfigurationDto> ExpenseTicketConfigurations = new List<ExpenseTicketConfigurationDto>();
        public List<WaterTicketDeliveryLocationDto> PredefinedFacilities { get; set; }

        public bool SupportsExpenseTicketActivities { get; set; }
    }
}
