// ReSharper disable CheckNamespace
namespace SelveVia.Interfaces
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using SelveVia.Models;
    using SelveVia.Shared;

    /// <summary>
    /// Convenience extension methods to more easily search for related model data
    /// </summary>
    public static class FinderExtensionMethods
    {
        private static List<ProductType> productTypes;

        public static IReadOnlyCollection<CargoTankModel> GetAllCargoTanks(this IFinder finder)
        {
            return CargoTankModel.GetStandardCargoTanks();
        }

        /// <summary>
        /// A null key returns null without reading any tank data. Otherwise it scans GetAllTanks in
        /// order and returns the first tank whose TankId equals the key, or null when none does.
        /// Most of the key lookups below follow this same pattern, each on its own collection and
        /// id field.
        /// </summary>
        public static Tank GetTankByKey(this IFinder finder, int? primaryKey)
        {
            if (primaryKey == null)
            {
                return null;
            }

            return finder.GetAllTanks().FirstOrDefault(item => item.TankId == primaryKey);
        }

        /// <summary>
        /// Get Tank by the barcode on it. Numeric barcodes are compared by their numeric value.
        /// </summary>
        /// <param name="finder">Finder for database</param>
        /// <param name="barcode">Barcode to find.</param>
        /// <returns></returns>
        public static Tank GetTankByBarcode(this IFinder finder, string barcode)
        {
            // Both strings are compared as integers when both parse, so "0042" matches a tank
            // barcode of "42". int.TryParse also accepts surrounding spaces and a sign, so " 42"
            // matches as well. If either side is not an integer, such as "A42", the exact string
            // equality is used instead, and "A42" does not match "a42".
            Func<Tank, bool> predicate = item =>
                {
                    int barcodeAsInt;
                    int itemBarcodeAsInt;
                    return (int.TryParse(barcode, out barcodeAsInt) && int.TryParse(item.Barcode, out itemBarcodeAsInt))
                               ? barcodeAsInt == itemBarcodeAsInt
                               : item.Barcode == barcode;
                };
            // When several tanks compare equal, for example "042" and "42" both matching "42", the
            // first one in GetAllTanks order wins.
            return finder.GetAllTanks().FirstOrDefault(predicate);
        }

        public static Field GetFieldByKey(this IFinder finder, int? primaryKey)
        {
            if (primaryKey == null)
            {
                return null;
            }

            return finder.GetAllFields().FirstOrDefault(item => item.FieldId == primaryKey);
        }

        /// <summary>
        /// Crude types are matched on ServerKey, not on a local id field, so the key passed in must
        /// be the server-side key.
        /// </summary>
        public static CrudeTypeModel GetCrudeTypeByKey(this IFinder finder, int? primaryKey)
        {
            if (primaryKey == null)
            {
                return null;
            }

            return finder.GetAllCrudeTypes().FirstOrDefault(item => item.ServerKey == primaryKey);
        }

        public static Company GetCompanyByKey(this IFinder finder, int? primaryKey)
        {
            if (primaryKey == null)
            {
                return null;
            }

            return finder.GetAllCompanies().FirstOrDefault(company => company.CompanyId == primaryKey);
        }

        public static County GetCountyByKey(this IFinder finder, int? primaryKey)
        {
            if (primaryKey == null)
            {
                return null;
            }

            return finder.GetAllCounties().FirstOrDefault(item => item.CountyId == primaryKey);
        }

        public static State GetStateByKey(this IFinder finder, int? primaryKey)
        {
            if (primaryKey == null)
            {
                return null;
            }

            return finder.GetAllStates().FirstOrDefault(item => item.StateId == primaryKey);
        }

        /// <summary>
        /// Rejects null, empty and whitespace-only numbers before searching. The match on
        /// ResourceNumber is an exact, case-sensitive string comparison, and the first location
        /// found is returned.
        /// </summary>
        public static WaterTicketDeliveryLocation GetWaterTicketDeliveryLocationBy(this IFinder finder, string facilityNumber)
        {
            if (facilityNumber.IsNullOrWhiteSpace())
            {
                return null;
            }

            return
                finder.GetAllWaterTicketDeliveryLocations().FirstOrDefault(item => item.ResourceNumber == facilityNumber);
        }

        public static Well GetWellByKey(this IFinder finder, int? primaryKey)
        {
            if (primaryKey == null)
            {
                return null;
            }

            return finder.GetAllWells().FirstOrDefault(item => item.WellId == primaryKey);
        }

        /// <summary>
        /// The key is a non-nullable int, so there is no null guard here. A key with no matching
        /// truck type still yields null from FirstOrDefault.
        /// </summary>
        public static TruckType GetTruckTypeByKey(this IFinder finder, int primaryKey)
        {
            return finder.GetAllTruckTypes().FirstOrDefault(item => item.TruckTypeId == primaryKey);
        }

        public static TankType GetTankTypeByKey(this IFinder finder, int? primaryKey)
        {
            if (primaryKey == null)
            {
                return null;
            }

            return finder.GetAllTankTypes().FirstOrDefault(item => item.TankTypeId == primaryKey);
        }

        /// <summary>
        /// Load requests are matched on their ServerKey. A null id returns null before any load
        /// requests are read.
        /// </summary>
        public static LoadRequestModel GetLoadRequestByServerKey(this IFinder finder, int? loadRequestServerId)
        {
            if (loadRequestServerId == null)
            {
                return null;
            }

            return finder.GetAllLoadRequests().FirstOrDefault(item => item.ServerKey == loadRequestServerId);
        }

        /// <summary>
        /// Null, empty or whitespace-only numbers return null. Otherwise the number must equal
        /// SelveViaLoadRequestNumber exactly.
        /// </summary>
        public static LoadRequestModel GetLoadRequestByNumber(this IFinder finder, string selveViaLoadRequestNumber)
        {
            if (selveViaLoadRequestNumber.IsNullOrWhiteSpace())
            {
                return null;
            }

            return
                finder.GetAllLoadRequests().FirstOrDefault(item => item.SelveViaLoadRequestNumber == selveViaLoadRequestNumber);
        }

        public static Route GetRouteByKey(this IFinder finder, int? primaryKey)
        {
            if (primaryKey == null)
            {
                return null;
            }

            return finder.GetAllRoutes().FirstOrDefault(item => item.RouteId == primaryKey);
        }

        public static TruckModel GetTruckByKey(this IFinder finder, int? primaryKey)
        {
            if (primaryKey == null)
            {
                return null;
            }

            return finder.GetAllTrucks().FirstOrDefault(item => item.TruckId == primaryKey);
        }

        /// <summary>
        /// Returns the downloaded user record whose UserId matches. A null id returns null without
        /// a search.
        /// </summary>
        public static UserDownload GetUserByKey(this IFinder finder, int? userId)
        {
            if (userId == null)
            {
                return null;
            }
            return finder.GetAllUsers().FirstOrDefault(item => item.UserId == userId);
        }

        /// <summary>
        /// Follows the chain from tank to well to company. A null tank, a tank whose well is not
        /// found, or a well whose company is not found each give null, because GetAssociatedWell
        /// and GetCompanyByKey both return null for null input.
        /// </summary>
        public static Company GetAssociatedCompany(this IFinder finder, Tank model)
        {
            var well = finder.GetAssociatedWell(model);
            if (well != null)
            {
                return finder.GetCompanyByKey(well.CompanyId);
            }

            return null;
        }

        public static Meter GetMeterByKey(this IFinder finder, int? primaryKey)
        {
            if (primaryKey == null)
            {
                return null;
            }

            return finder.GetAllMeters().FirstOrDefault(item => item.MeterId == primaryKey);
        }

        public static Material GetMaterialByKey(this IFinder finder, int? primaryKey)
        {
            if (primaryKey == null)
            {
                return null;
            }

            return finder.GetAllMaterials().FirstOrDefault(item => item.MaterialId == primaryKey);
        }

        /// <summary>
        /// Searches the fixed list from GetAllCargoTanks by Id, so only standard cargo tanks can be
        /// found here.
        /// </summary>
        public static CargoTankModel GetCargoTankByKey(this IFinder finder, int? primaryKey)
        {
            if (primaryKey == null)
            {
                return null;
            }

            return finder.GetAllCargoTanks().FirstOrDefault(item => item.Id == primaryKey);
        }

        /// <summary>
        /// A null id returns null. Otherwise the first product type with an equal ProductTypeId is
        /// returned.
        /// </summary>
        public static ProductType GetProductTypeById(this IFinder finder, int? primaryKey)
        {
            if (primaryKey == null)
            {
                return null;
            }

            return finder.GetAllProductTypes().FirstOrDefault(item => item.ProductTypeId == primaryKey);
        }

        /// <summary>
        /// Assuming that there is only one well per tank model, But assuming it in such a way that if the Id is somehow bad,
        /// it will return null
        /// </summary>
        /// <param name="finder"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        public static Well GetAssociatedWell(this IFinder finder, Tank model)
        {
            // Checking for null here lets callers such as GetAssociatedCompany pass an unresolved
            // tank straight through.
            if (model == null)
            {
                return null;
            }

            // A null WellId, or one with no matching well, also yields null through GetWellByKey.
            return finder.GetWellByKey(model.WellId);
        }

        public static IReadOnlyCollection<Well> GetSharedWellFromAnyCompanyToTrucking(this IFinder finder, int toTruckingCompanyId)
        {

            // Collects the ids of wells from every access row where the company is either the
            // primary trucker or the hauler, whatever the marketer. For example, rows listing
            // wells {1,2} and {2,3} for company 5 give the set {1,2,3}. Holding the ids in a hash
            // set keeps the per-well test in the next step to a set lookup.
            var wellAccessItems = finder.GetAllWellAccess().Where(item => item.PrimaryTruckingCompanyId == toTruckingCompanyId || item.HaulingCompanyId == toTruckingCompanyId).SelectMany(item => item.WellIds).Distinct().ToHashSet();
            // Ids in the access rows that have no matching well in GetAllWells are dropped here
            // without error.
            var wellItemsIntheAllWells = finder.GetAllWells().Where(item => wellAccessItems.Contains(item.WellId));
            return wellItemsIntheAllWells.ToArray();
        }

        /// <summary>
        /// Get the gauger ticket. Assumes that there is only one per load request, though, not sure how well that actually plays out
        /// </summary>
        /// <param name="model">Load request to lookup</param>
        /// <returns>matching gauger ticket, or null if none found</returns>
        public static GaugerTicketModelBase GetAssociatedGaugerTicket(this IFinder finder, LoadRequestModel model)
        {
            // A null load request returns null before any gauger tickets are read.
            if (model == null)
            {
                return null;
            }

            // Links by comparing each ticket's ParentLoadRequest with the load request's
            // ServerKey. If several tickets share that parent, the first one found is returned.
            return finder.GetAllGaugerTickets().FirstOrDefault(item => item.ParentLoadRequest == model.ServerKey);
        }

        /// <summary>
        /// The company owning the load request's well: the well of its tank, else of its meter, else
        /// the well it names itself; null when none resolves.
        /// </summary>
        public static Company GetProducerForLoadRequest(this IFinder finder, LoadRequestModel model)
        {
            if (model == null)
            {
                return null;
            }

            // The well id comes from the first source that yields one. For example, if the tank
            // resolves with WellId 12, the result is 12. If no tank is found but meter 7 has
            // WellId 30, the result is 30. If neither resolves, the load request's own WellId is
            // used.
            var wellId = finder.GetTankByKey(model.TankId)?.WellId ?? finder.GetMeterByKey(model.MeterId)?.WellId ?? model.WellId;
            // A null well id, a missing well, or a well without a company all end in null, because
            // GetWellByKey and GetCompanyByKey return null for null keys.
            return finder.GetCompanyByKey(finder.GetWellByKey(wellId)?.CompanyId);
        }

        public static Company GetMarketerForLoadRequest(this IFinder finder, LoadRequestModel model)
        {
            // A null load request turns into a null company id through ?., which GetCompanyByKey
            // answers with null.
            return finder.GetCompanyByKey(model?.MarketingCompanyId);
        }

        /// <summary>
        /// Get the TankType associated with Tank Id by the model_id
        /// </summary>
        /// <param name="finder">Finder to UI database</param>
        /// <param name="model">Tank in question</param>
        /// <returns>TankType, or null if tank model is null or if no match was found</returns>
        public static TankType GetAssociatedTankType(this IFinder finder, Tank model)
        {
            if (model == null)
            {
                return null;
            }

            // Matches the tank's TankTypeId against each tank type and returns the first match, or
            // null when there is none.
            return finder.GetAllTankTypes().FirstOrDefault(tankType => tankType.TankTypeId == model.TankTypeId);
        }

        public static IReadOnlyCollection<Well> GetSharedWellsFromMarketerToTrucking(
            this IFinder finder,
            int fromMarketer,
            int toTrucking)
        {
            // The id list can hold duplicates and is searched linearly for each well. Duplicates
            // do not change the result, because each well in GetAllWells is tested only once.
            var sharedWellIds = GetSharedWellIdsFromMarketerToTrucking(finder, fromMarketer, toTrucking);
            return finder.GetAllWells().Where(item => sharedWellIds.Contains(item.WellId)).ToArray();
        }

        public static IReadOnlyCollection<Tank> GetSharedWellTanksFromMarketerToTrucking(
            this IFinder finder,
            int fromMarketer,
            int toTrucking)
        {
            var wellIds = GetSharedWellIdsFromMarketerToTrucking(finder, fromMarketer, toTrucking);
            var tanks = finder.GetAllTanks().Where(item => wellIds.Contains(item.WellId));
            // Tanks are sorted by ProducerId ascending. OrderBy is stable, so tanks with the same
            // producer keep their GetAllTanks order.
            return tanks.OrderBy(item => item.ProducerId).ToArray();
        }

        private static IReadOnlyCollection<int> GetSharedWellIdsFromMarketerToTrucking(
            IFinder finder,
            int fromCompany,
            int toCompany)
        {
            // An access row counts only if the marketer is its first purchaser AND the trucking
            // company is its primary trucker or its hauler. The well ids of all such rows are
            // flattened without removing duplicates.
            var wellAccessItems =
                finder.GetAllWellAccess()
                    .Where(
                        item =>
                        item.FirstPurchasingMarketerCompanyId == fromCompany
                        && (item.PrimaryTruckingCompanyId == toCompany || item.HaulingCompanyId == toCompany))
                    .SelectMany(item => item.WellIds)
                    .ToList();
            return wellAccessItems;
        }

        public static IReadOnlyCollection<Company> GetPrimaryTruckingCompaniesSharingWellIdToUserCompany(
            this IFinder finder,
            int wellId,
            int marketerId)
        {
            // This method reads the logged-in company from ILoginManager. If no login manager is
            // registered, it throws instead of returning an empty result.
            if (!Container.Has<ILoginManager>())
            {
                throw new Exception(
                    "This depends on a pin login user. Need to figure out the trucking company explicitly for pumper");
            }

            // A missing user or a CompanyId of zero or less also throws, so callers must ensure a
            // logged-in user with a company first.
            if (Container.Get<ILoginManager>().User == null || Container.Get<ILoginManager>().User.CompanyId <= 0)
            {
                throw new Exception("User is null or does not have a company ID associated with it");
            }

            var toTruckingCompany = Container.Get<ILoginManager>().User.CompanyId;
            var wellAccess = finder.GetAllWellAccess();
            // Selects rows where the user's company is the hauler, some primary trucker is set,
            // the marketer is the first purchaser, and the well is included. The primary truckers
            // of these rows are the companies that share the well with the user.
            var companyWellAccess =
                wellAccess.Where(item => item.HaulingCompanyId == toTruckingCompany)
                    .Where(item => item.PrimaryTruckingCompanyId != null)
                    .Where(item => item.FirstPurchasingMarketerCompanyId == marketerId)
                    .Where(item => item.ContainsWell(wellId)).ToArray();
            var primaryTruckingCompanies =
                companyWellAccess.Select(item => item.PrimaryTruckingCompanyId).Distinct().ToHashSet();
            // Separately checks whether any row for this well and marketer names the user's own
            // company as the primary trucker.
            var containsPermissionForMeAsPrimary =
                wellAccess.Any(
                    item =>
                    item.ContainsWell(wellId) && item.PrimaryTruckingCompanyId == toTruckingCompany
                    && item.FirstPurchasingMarketerCompanyId == marketerId);

            // Adds the user's company in that case. For example, with user company 9, a row
            // {hauler 9, primary 4, marketer 2, well 15} and a row {primary 9, marketer 2, well
            // 15}, the set for well 15 and marketer 2 becomes {4, 9}.
            if (!primaryTruckingCompanies.Contains(toTruckingCompany) && containsPermissionForMeAsPrimary)
            {
                primaryTruckingCompanies.Add(toTruckingCompany);
            }

            if (primaryTruckingCompanies.Count > 0)
            {
                var companies = finder.GetAllCompanies();
                // Only ids that resolve to a company in GetAllCompanies are returned. Ids without
                // a matching company drop out.
                return companies.Where(c => primaryTruckingCompanies.Contains(c.CompanyId)).ToArray();
            }

            return new Company[0];
        }

        /// <summary>
        /// Unlike GetWaterTicketDeliveryLocationBy, only null or empty numbers are rejected here. A
        /// whitespace-only number is still searched for, and it matches only a location whose
        /// ResourceNumber is exactly that string.
        /// </summary>
        public static WaterTicketDeliveryLocation GetWaterTicketDeliveryLocation(this IFinder finder, string deliveryLocationNumber)
        {
            if (deliveryLocationNumber.IsNullOrEmpty())
            {
                return null;
            }

            return
                finder.GetAllWaterTicketDeliveryLocations()
                    .FirstOrDefault(item => item.ResourceNumber == deliveryLocationNumber);
        }

        /// <summary>
        /// There is no guard on the id. An unknown id returns null.
        /// </summary>
        public static ExpenseTicketConfiguration GetExpenseTicketConfigurationByid(this IFinder finder, int expenseTicketConfigurationId)
        {
            return finder.GetAllExpenseTicketConfigurations().FirstOrDefault(item => item.ExpenseTicketConfigurationId == expenseTicketConfigurationId);
        }

        /// <summary>
        /// Returns the first water ticket whose SelveViaTicketNumber equals the given number
        /// exactly.
        /// </summary>
        public static WaterTicketModel GetWaterTicket(this IFinder finder, string selveViaTicketNumber)
        {
            return finder.GetAllWaterTickets().FirstOrDefault(item => item.SelveViaTicketNumber == selveViaTicketNumber);
        }

        public static IReadOnlyCollection<Company> GetMarketingCompaniesSharingTankToUserCompany(this IFinder finder, Tank t)
        {
            // The user check comes before the tank check, so a missing user or a company id of
            // zero or less throws even when the tank is null.
            if (Container.Get<ILoginManager>().User == null || Container.Get<ILoginManager>().User.CompanyId <= 0)
            {
                throw new Exception("User is null or does not have a company ID associated with it");
            }

            if (t == null)
            {
                // With no tank to narrow the search, every company whose type is Marketer is
                // offered.
                return finder.GetAllCompanies().Where(item => item.CompanyTypeAsEnum == CompanyType.Marketer).ToArray();
            }

            var wid = t.WellId;
            var toTruckingCompany = Container.Get<ILoginManager>().User.CompanyId;
            // Keeps access rows where the user's company is the primary trucker or the hauler and
            // the tank's well is included.
            var wellAccess =
                finder.GetAllWellAccess()
                    .Where(
                        item =>
                        item.PrimaryTruckingCompanyId == toTruckingCompany || item.HaulingCompanyId == toTruckingCompany)
                    .Where(item => item.ContainsWell(wid));
            // Rows without a first purchasing marketer are skipped. The hash set removes marketers
            // that appear on several rows.
            var companies = wellAccess.Where(item => item.FirstPurchasingMarketerCompanyId.HasValue)
                .Select(c => c.FirstPurchasingMarketerCompanyId.Value)
                .ToHashSet();

            if (companies.Count > 0)
            {
                return finder.GetAllCompanies().Where(c => companies.Contains(c.CompanyId)).ToArray();
            }

            return new Company[0];
        }

        public static IReadOnlyCollection<DeliveryDestinationModel> GetDestinationsBy(this IFinder finder, int marketerId)
        {
            var list = new List<DeliveryDestinationModel>();
            // Configurations are filtered to the marketer, then reduced to the first configuration
            // for each DeliveryLocationId. That first configuration supplies the destination name.
            var configurations = finder.GetAllDestinationConfigurations()?.Where(x => x.MarketerCompanyId == marketerId)?.DistinctBy(x => x.DeliveryLocationId);
            foreach (var deliveryConfigurationModel in configurations)
            {
                list.Add(new DeliveryDestinationModel() { DeliveryLocationId = deliveryConfigurationModel.DeliveryLocationId, Name = deliveryConfigurationModel.DestinationName });
            }

            return list;
        }

        public static IReadOnlyCollection<DeliveryDestinationModel> GetDestinations(this IFinder finder)
        {
            var list = new List<DeliveryDestinationModel>();
            // Same as GetDestinationsBy, but without the marketer filter. The result has one entry
            // per delivery location, named from the first configuration seen for it.
            var configurations = finder.GetAllDestinationConfigurations()?.DistinctBy(x => x.DeliveryLocationId);
            foreach (var deliveryConfigurationModel in configurations)
            {
                list.Add(new DeliveryDestinationModel() { DeliveryLocationId = deliveryConfigurationModel.DeliveryLocationId, Name = deliveryConfigurationModel.DestinationName });
            }

            return list;
        }

        /// <summary>
        /// Meters with no delivery location are excluded first, so they never count as metering a
        /// location. The result is true when at least one remaining meter has the configuration's
        /// DeliveryLocationId.
        /// </summary>
        private static bool HasMeters(IFinder finder, DeliveryConfigurationModel deliveryConfigurationModel)
        {
            return finder.GetAllMeters().Where(x => x.DeliveryLocationId != null).Any(x => x.DeliveryLocationId == deliveryConfigurationModel.DeliveryLocationId);
        }

        public static IReadOnlyCollection<DeliveryFacilityModel> GetAssociatedFacilityOperators(this IFinder finder, DeliveryDestinationModel destination)
        {
            var associatedOperators = new List<DeliveryFacilityModel>();
            // Takes the configurations at the destination's location and keeps the first one for
            // each FacilityOperator. Two configurations with the same operator therefore produce
            // one entry, whose coordinates, time zone and county come from the first.
            var configurations =
                finder.GetAllDestinationConfigurations()?.Where(x => x.DeliveryLocationId == destination.DeliveryLocationId)
                    ?.DistinctBy(item => item.FacilityOperator);
            foreach (var deliveryConfigurationModel in configurations)
            {
                // IsMetered scans all meters for each entry. Since every entry here shares the
                // destination's DeliveryLocationId, the flag comes out the same for all of them.
                var deliveryFacilityModel = new DeliveryFacilityModel()
                {
                    DeliveryLocationId = deliveryConfigurationModel.DeliveryLocationId,
                    TimeZoneId = deliveryConfigurationModel.TimeZoneId,
                    DestinationName = deliveryConfigurationModel.DestinationName,
                    FacilityOperator = deliveryConfigurationModel.FacilityOperator,
                    Latitude = deliveryConfigurationModel.Latitude,
                    Longitude = deliveryConfigurationModel.Longitude,
                    CountyName = deliveryConfigurationModel.CountyName,
                    IsMetered = HasMeters(finder, deliveryConfigurationModel)
                };
                associatedOperators.Add(deliveryFacilityModel);
            }

            return associatedOperators;
        }

        /// <summary>
        /// In the case of wanting to find every single ixleria that's ever been created -- which could make this query
        /// terribly slow, get all of them recursively
        /// </summary>
        /// <param name="finder"></param>
        /// <returns></returns>
        public static IReadOnlyCollection<IxleRiaModel> GetAllIxleRiasRecursively(this IFinder finder)
        {
            // Flattens one level only: the top-level ixlerias followed by their direct children.
            // Children of children are not included. A ticket that the finder lists at top level
            // and that is also someone's child appears twice.
            var ixleRias = finder.GetAllIxleRias().ToList();
            var children = ixleRias.SelectMany(ticket => ticket.ChildIxleRias).ToArray();
            return ixleRias.Concat(children).ToArray();
        }

        /// <summary>
        /// In the case of wanting to find every single metered ticket that's ever been created -- which could make this query
        /// terribly slow, get all of them recursively
        /// </summary>
        /// <param name="finder"></param>
        /// <returns></returns>
        public static IReadOnlyCollection<MeteredTicket> GetAllMeteredTicketsRecursively(this IFinder finder)
        {
            // Same single-level flattening for metered tickets: top-level tickets first, then
            // their direct children.
            var mTickets = finder.GetAllMeteredTickets().ToList();
            var mChildren = mTickets.SelectMany(ticket => ticket.ChildMeteredTickets).ToArray();
            return mTickets.Concat(mChildren).ToArray();
        }

        /// <summary>
        /// A direct reference that is a TicketBase is returned as it is, without any search. Only
        /// when there is none does the reference's TicketType choose which flattened list to search
        /// with ticketReference.Matches.
        /// </summary>
        public static TicketBase GetTicketFromReference(this IFinder finder, TicketReference ticketReference)
        {
            TicketBase targetedTicket = null;
            var directTicket = ticketReference.DirectTicketReference as TicketBase;

            if (directTicket != null)
            {
                targetedTicket = directTicket;
            }
            else if (ticketReference.TicketType == Models.Enums.TicketType.IxleRia)
            {
                var ixleRias = finder.GetAllIxleRiasRecursively().ToList();
                // Null entries are skipped before matching. The first ticket that the reference
                // matches is used.
                var ixleRia =
                    ixleRias.FirstOrDefault(item => item != null && ticketReference.Matches(item));

                if (ixleRia == null)
                {
                    // The message lists every searched ticket with its sent flag, number, masked
                    // API key, look-up time and company. Its length therefore grows with the
                    // number of tickets.
                    var errorMsg = string.Format(
                        "Could not find matching parent for ticket {0}. Searched through {1} tickets",
                        ticketReference,
                        ixleRias.Count);
                    foreach (var ticket in ixleRias)
                    {
                        errorMsg += string.Format(
                            "\nSent:{0}, SelveViaTicket#:{1}, By:{2}, Start Time:{3}, Company:{4}",
                            ticket.IsSent,
                            ticket.SelveViaTicketNumber,
                            MaskApiKey(ticket.UserApiKey),
                            ticket.LookUpDateTime,
                            ticket.CompanyId);
                    }

                    // A null login manager from TryGet, or a manager with no user, is reported as
                    // "User is null".
                    var user = Container.TryGet<IPinLoginManager>()?.User;
                    if (user == null)
                    {
                        errorMsg += "\nUser is null";
                    }
                    else
                    {
                        errorMsg += "\nUser is " + user.DriverFirstName + " " + user.DriverLastName + " with key "
                                    + MaskApiKey(user.ApiKey);
                    }

                    // For ixlerias, the detailed text is the inner exception under a generic outer
                    // message. The metered path below throws the detailed text directly.
                    var exception = new Exception(errorMsg);
                    throw new Exception("Failed to find Ticket by Reference", exception);
                }

                targetedTicket = ixleRia;
            }
            else if (ticketReference.TicketType == Models.Enums.TicketType.MeteredTicket)
            {
                var errorMsg = string.Empty;
                // Searches top-level metered tickets and their direct children, using the same
                // matching rule as the ixleria path.
                var meteredTickets = finder.GetAllMeteredTicketsRecursively().ToList();

                var meterTicketMatchingRef =
                    meteredTickets.FirstOrDefault(item => item != null && ticketReference.Matches(item));

                if (meterTicketMatchingRef == null)
                {
                    errorMsg = string.Format(
                        "Could not find matching parent for ticket {0}. Looked through {1} metered tickets.",
                        ticketReference,
                        meteredTickets.Count);
                    foreach (var ticket in meteredTickets)
                    {
                        errorMsg += string.Format(
                            "\nSent:{0}, SelveViaTicket#:{1}, By:{2}, Start Time:{3}, Company:{4}",
                            ticket.IsSent,
                            ticket.SelveViaTicketNumber,
                            MaskApiKey(ticket.UserApiKey),
                            ticket.LookUpDateTime,
                            ticket.CompanyId);
                    }

                    var user = Container.TryGet<IPinLoginManager>()?.User;
                    if (user == null)
                    {
                        errorMsg += "\nUser is null";
                    }
                    else
                    {
                        errorMsg += "\nUser is " + user.DriverFirstName + " " + user.DriverLastName + " with key "
                                    + MaskApiKey(user.ApiKey);
                    }

                    throw new Exception(errorMsg);
                }

                targetedTicket = meterTicketMatchingRef;
            }
            else
            {
                // Reached only when there is no direct reference and the type is neither IxleRia
                // nor MeteredTicket.
                throw new NotSupportedException("Unsupported ticket type " + ticketReference.TicketType);
            }

            return targetedTicket;
        }

        /// <summary>
        /// Keeps only the last four characters behind a fixed mask. For example, a ten-character
        /// key ending in "wxyz" becomes "****wxyz". Keys of four characters or fewer, and null or
        /// empty keys, become "****" with nothing revealed.
        /// </summary>
        private static string MaskApiKey(string apiKey)
        {
            if (string.IsNullOrEmpty(apiKey) || apiKey.Length <= 4)
            {
                return "****";
            }

            return "****" + apiKey.Substring(apiKey.Length - 4);
        }

        /// <summary>
        /// Looks for a top-level ticket of the same type whose child collection contains this
        /// ticket. Top-level tickets, and ticket types other than IxleRia and MeteredTicket, give
        /// null.
        /// </summary>
        public static TicketBase GetParentTicketFor(this IFinder finder, TicketBase ticket)
        {
            TicketBase parentTicket = null;
            switch (ticket.TicketType)
            {
                case Models.Enums.TicketType.IxleRia:
                    parentTicket = finder.GetAllIxleRias().FirstOrDefault(
                        candidate =>
                        candidate.ChildIxleRias.Contains(ticket));
                    break;
                case Models.Enums.TicketType.MeteredTicket:
                    parentTicket = finder.GetAllMeteredTickets().FirstOrDefault(
                        candidate =>
                        candidate.ChildMeteredTickets.Contains(ticket));
                    break;
            }

            return parentTicket;
        }

        public static TicketBase GetNewestSplitParentEligibleTicket(
            this IFinder finder,
            IxleRiaMeasurementMethod measurementMethod)
        {
            // Lease-meter measurement uses metered tickets as split parents. Every other
            // measurement method uses ixlerias.
            if (measurementMethod == IxleRiaMeasurementMethod.LeaseMeter)
            {
                return finder.GetSplitParentEligibleMeteredTicket();
            }

            return finder.GetNewestSplitParentEligibleIxleRia();
        }

        public static IxleRiaModel GetNewestSplitParentEligibleIxleRia(this IFinder finder)
        {
            // Throws when a pin login manager is registered but no pin user is logged in.
            var userApiKey = GetUserApiKey();

            // Newest valid, non-void ticket of this user without a parent, saved within the last day, with fewer than 4 children
            var last =
                finder.GetAllIxleRias()
                    .Where(rt => rt.UserApiKey == userApiKey && rt.IsValid == true && rt.IsVoid == false && rt.ParentId <= 0)
                    .ToList();
            // SaveTime is read as ticks. A DateTime built from ticks has an unspecified kind,
            // which ToLocalTime converts as if it were UTC. Tickets whose local save time is more
            // than 24 hours before now are removed. For example, at 10:00 a ticket saved at 09:59
            // the previous day is dropped, and one saved at 10:01 is kept.
            last?.RemoveAll(rt => new DateTime(rt.SaveTime).ToLocalTime() < DateTime.Now.AddDays(-1));
            // Picks the most recently saved remaining ticket.
            var first = last?.OrderByDescending(rt => rt.SaveTime).FirstOrDefault();
            IxleRiaModel l = null;
            // Only that newest ticket is considered. If it already has 4 children, the result is
            // null even when an older ticket in the window has fewer.
            if (first != null && first.ChildIxleRias.Count() < 4)
            {
                l = first;
            }

            return l;
        }

        /// <summary>
        /// Uses the pin user's API key when a pin login manager is registered. Otherwise it uses
        /// the password login manager's key.
        /// </summary>
        private static string GetUserApiKey()
        {
            string userApiKey;
            if (Container.Has<IPinLoginManager>())
            {
                var pinUser = Container.Get<IPinLoginManager>().User;
                if (pinUser == null)
                {
                    throw new InvalidOperationException("The pin user must be logged in to get a split ticket");
                }

                userApiKey = pinUser?.ApiKey;
            }
            else
            {
                userApiKey = Container.Get<IPasswordLoginManager>().ApiKey;
            }

            return userApiKey;
        }

        public static MeteredTicket GetSplitParentEligibleMeteredTicket(this IFinder finder)
        {
            // Requires a pin login; unlike the ixleria path, it does not fall back to a
            // password login.
            var user = Container.Get<IPinLoginManager>().User;

            // Newest valid, non-void ticket of this user without a parent, saved within the last day, with fewer than 4 children
            var last =
                finder.GetAllMeteredTickets()
                    .Where(mt => mt.UserApiKey == user.ApiKey && mt.IsValid == true && mt.IsVoid == false && mt.ParentId <= 0)
                    .ToList();
            // Applies the same 24-hour window as the ixleria path, reading SaveTime as ticks
            // converted to local time.
            last?.RemoveAll(rt => new DateTime(rt.SaveTime).ToLocalTime() < DateTime.Now.AddDays(-1));
            // Picks the newest remaining metered ticket by SaveTime.
            var first = last?.OrderByDescending(rt => rt.SaveTime).FirstOrDefault();
            MeteredTicket l = null;
            // Uses the same cap of fewer than 4 children, with no fallback to an older ticket when
            // the newest one is full.
            if (first != null && first.ChildMeteredTickets.Count() < 4)
            {
                l = first;
            }

            return l;
        }
    }
}
