/*
 * Bundles everything the server returns in a full sync: reference data such as companies, wells,
 * tanks, meters, states and materials, plus tickets, load requests, trucks and reserved ticket
 * numbers. The lists stay null unless the payload fills them. ResourcesToRemove,
 * DeliveryLocationSync and LastSync hold single objects rather than lists.
 */
using SelveVia.DTOs;
using System;
using System.Collections.Generic;

namespace SelveVia.Dto
{
    public class SyncAllDto
    {
        public List<CompanyDTO> Companies { get; set; }
        public List<CountyDTO> Counties { get; set; }
        public List<FieldDTO> Fields{ get; set; }
        public List<TankDTO> Tanks{ get; set; }
        public List<MeterDTO> Meters{ get; set; }
        public List<WellDTO> Wells{ get; set; }
        public List<CompanyWellDataDto> CompanyWellData { get; set; }
        public List<CompanyTankDataDto> CompanyTankData { get; set; }
        public List<TankTypeDTO> TankTypes{ get; set; }
        public List<StateDTO> States{ get; set; }

        public List<WellAccessDto> WellAccessData { get; set; }

        public List<MaterialDTO> Materials { get; set; }

        public List<CrudeTypeDTO> CrudeTypes { get; set; }
        public List<ProductTypeDTO> ProductTypes { get; set; }

        public List<TruckDto> Trucks { get; set; }

        /// <summary>
        /// Old name kept as an alias; it reads and writes the GaugerTickets list itself, so setting
        /// either name replaces the value seen through both.
        /// </summary>
        [Obsolete("Use GaugerTickets")]
        public List<GaugerTicketDTO> GaugedDataComplex
        {
            get { return GaugerTickets; }
            set { GaugerTickets = value; }
        }
        /// <summary>
        /// The storage behind both this name and GaugedDataComplex.
        /// </summary>
        public List<GaugerTicketDTO> GaugerTickets { get; set; }
        
        public List<LoadRequestDto> LoadRequests { get; set; }

        public List<GaugerUserSyncDto> SharedGaugerUsers { get; set; }

        public List<ExpenseTicketConfigurationDto> ExpenseTicketConfigurations { get; set; }
        public AssetsToRemoveDto ResourcesToRemove { get; set; }
        public DeliveryLocationSyncDTO DeliveryLocationSync { get; set; }
        public List<WaterTicketDeliveryLocationDto> PredefinedFacilities { get; set; }
        public List<string> ReservedTicketNumbers { get; set; }
        public List<IxleRiaDownloadDTO> IxleRias { get; set; }
        public List<MeteredTicketDownloadDTO> MeteredTickets { get; set; }
        public SyncRequestDto LastSync { get; set; }
    }
}
