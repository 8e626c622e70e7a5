/*
 * Chooses the trucking companies offered for oil and water tickets. A parent ticket's primary
 * trucking company takes precedence, and a load request's company is the fallback. Company lists
 * are filtered by well access through the IFinder from Container. For water tickets with no parent
 * company, the IPinLoginManager service must be registered, or an exception is thrown.
 */
using System.Collections.Generic;
using System.Linq;
using SelveVia;
using SelveVia.Interfaces;
using SelveVia.Models;

namespace IxleRia.Logic
{
    public static class PrimaryTruckingCompanyLogic
    {
        /// <summary>
        /// Uses the parent's company id when it is set and otherwise the load request's. If both
        /// are null, null is passed to GetCompanyByKey.
        /// </summary>
        public static Company GetPreselectedTruckingCompany(TicketBase parentTicket, LoadRequestModel loadRequest)
        {
            var truckingCompanyId = parentTicket?.PrimaryTruckingCompanyId;
            if (truckingCompanyId == null)
            {
                truckingCompanyId = loadRequest?.TruckingCompanyId;
            }
                
            return Container.Get<IFinder>().GetCompanyByKey(truckingCompanyId);
        }
        
        /// <summary>
        /// Follows the same precedence as the TicketBase overload, but for a water ticket parent.
        /// </summary>
        public static Company GetPreselectedTruckingCompany(WaterTicketModel parentTicket, LoadRequestModel loadRequest)
        {
            var truckingCompanyId = parentTicket?.PrimaryTruckingCompanyId;
            if (truckingCompanyId == null)
            {
                truckingCompanyId = loadRequest?.TruckingCompanyId;
            }
            
            return Container.Get<IFinder>().GetCompanyByKey(truckingCompanyId);
        }
        
        public static IReadOnlyCollection<Company> GetEligibleOilTicketPrimaryTruckingCompanies(int? selectedWellId,
                                                                                                int selectedMarketingCompany,
                                                                                                TicketBase parentTicket)
        {
            // A null well id is sent as 0.
            var trucking = Container.Get<IFinder>().GetPrimaryTruckingCompaniesSharingWellIdToUserCompany(selectedWellId ?? default(int), selectedMarketingCompany);
            if (parentTicket?.PrimaryTruckingCompanyId != null) 
            {
                // A parent with a company narrows the list to that company. The list can become
                // empty if that company does not share the well.
                trucking = trucking.Where(c => c.CompanyId == parentTicket.PrimaryTruckingCompanyId).ToList();
            }
            return trucking;
        }
        
        public static IReadOnlyCollection<Company> GetEligibleWaterTicketPrimaryTruckingCompanies(int selectedWellId,
                                                                                                  WaterTicketModel parentTicket)
        {
            IReadOnlyCollection<Company> fieldServiceCompany = null;

            // This branch returns a list with the parent's company, or an empty list if the key is
            // not found, never null.
            if (parentTicket?.PrimaryTruckingCompanyId != null)
            {
                var list = new List<Company>();
                var company = Container.Get<IFinder>().GetCompanyByKey(parentTicket.PrimaryTruckingCompanyId);
                if (company != null)
                {
                    list.Add(company);
                }
                fieldServiceCompany = list;
            }
            else
            {
                // Without a registered login manager, no user is available, so this path throws
                // instead of returning a list.
                if (!Container.Has<IPinLoginManager>())
                {
                    throw new System.Exception("Cannot automatically obtain the trucking company from the user because there is no user");
                }
                else
                {
                    var userCompanyId = Container.Get<IPinLoginManager>().User.CompanyId;

                    var wellAccessList = Container.Get<IFinder>().GetAllWellAccess().Where(item => item.ContainsWell(selectedWellId));
                    // Collects the primary trucking ids from every well access entry that covers
                    // the well; duplicate ids do no harm because they are only used in a Contains
                    // check.
                    var truckingCompanyIds =
                        wellAccessList.Where(item => item.PrimaryTruckingCompanyId != null)
                                      .Select(item => item.PrimaryTruckingCompanyId.Value).ToList();

                    if (truckingCompanyIds.Count > 0)
                    {
                        fieldServiceCompany =
                            Container.Get<IFinder>().GetAllCompanies().Where(c => truckingCompanyIds.Contains(c.CompanyId)).ToArray();
                    }
                    else
                    {
                        // An empty array is returned rather than null when no access entry names a
                        // trucking company.
                        fieldServiceCompany = new Company[] { };
                    }
                }
            }

            return fieldServiceCompany;
        }
    }
}
