/*
 * Lets one object carry a whole sync: being a SyncAllDto, it holds the sync lists itself, adds
 * TruckInfo beside them, and AssignValuesFrom fills the sync part from another SyncAllDto.
 */
namespace SelveVia.Dto
{
    /// <summary>
    /// Everything one sync brings together: the sync reply and the company contact details.
    /// </summary>
    public class AllDataDTO : SyncAllDto
    {
        public TruckInfoDTO TruckInfo { get; set; }

        /// <summary>
        /// Takes over every list and value of a sync reply; TruckInfo is kept.
        /// </summary>
        public void AssignValuesFrom(SyncAllDto other)
        {
            // A null other throws at this first read, before anything is assigned, so the object
            // is left as it was.
            Companies = other.Companies;
            Counties = other.Counties;
            Fields = other.Fields;
            Tanks = other.Tanks;
            Meters = other.Meters;
            Wells = other.Wells;
            CompanyWellData = other.CompanyWellData;
            CompanyTankData = other.CompanyTankData;
            TankTypes = other.TankTypes;
            States = other.States;
            WellAccessData = other.WellAccessData;
            Materials = other.Materials;
            CrudeTypes = other.CrudeTypes;
            ProductTypes = other.ProductTypes;
            Trucks = other.Trucks;
            GaugerTickets = other.GaugerTickets;
            LoadRequests = other.LoadRequests;
            SharedGaugerUsers = other.SharedGaugerUsers;
            ExpenseTicketConfigurations = other.ExpenseTicketConfigurations;
            ResourcesToRemove = other.ResourcesToRemove;
            DeliveryLocationSync = other.DeliveryLocationSync;
            PredefinedFacilities = other.PredefinedFacilities;
            ReservedTicketNumbers = other.ReservedTicketNumbers;
            IxleRias = other.IxleRias;
            MeteredTickets = other.MeteredTickets;
            // Only the members named in these lines are taken over; a member added to SyncAllDto
            // without a line here keeps this object's earlier value.
            LastSync = other.LastSync;
        }
    }
}
