/*
 * Returns the distinct well ids available to the company of the user held by the container's
 * IPinLoginManager, matching that company against IFinder's well access records. Records are then
 * narrowed by first purchasing marketer; the method throws if no login manager is registered or
 * its user is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelveVia.Interfaces;

namespace IxleRia.DataAccess
{
    public class WellSharingLogic
    {
        public static IReadOnlyCollection<int> GetWellIdsForIxleRias(int? forcedMarketer)
        {
            int targetTruckingCompany = 0;
            // The company id comes only from the login manager's user; there is no fallback value,
            // so both missing cases throw.
            if (SelveVia.Container.Has<IPinLoginManager>())
            {
                var user = SelveVia.Container.Get<IPinLoginManager>().User;
                if (user == null)
                {
                    throw new InvalidOperationException("user is null, so cannot get Wellids for ixleria");
                }

                targetTruckingCompany = user.CompanyId;
            }
            else
            {
                throw new NotImplementedException("Pumpers don't work for trucking companies, so the trucking company must be explicitly set before calling this.");
            }

            // A record matches if the company is its primary trucking company or its hauling
            // company.
            var wellAccess = SelveVia.Container.Get<IFinder>().GetAllWellAccess()
                .Where(item => item.PrimaryTruckingCompanyId == targetTruckingCompany || item.HaulingCompanyId == targetTruckingCompany);

            //trucking companies are restricted to not use wells with customer overrides
            if (forcedMarketer == null)
                wellAccess = wellAccess.Where(item => item.FirstPurchasingMarketerCompanyId != null); //do not include wells that the admin hasn't set up well overrides for the marketer, otherwise dropdowns will get confusing
            else
                wellAccess = wellAccess.Where(item => item.FirstPurchasingMarketerCompanyId == forcedMarketer);

            // Ids from all matching records are flattened and deduplicated, e.g. WellIds {1,2} and
            // {2,3} give [1,2,3].
            return wellAccess.SelectMany(item => item.WellIds).Distinct().ToArray();
        }
    }
}
