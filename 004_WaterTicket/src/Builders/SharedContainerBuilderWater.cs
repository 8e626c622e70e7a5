/*
 * Registers the water-ticket implementations of the shared services in the static Container, so
 * other code can fetch them by interface or base type. Most objects are built once and registered
 * under several keys: their own type, a shared base class and one or more interfaces. Each such
 * lookup then gets the same instance, and state held by that object is shared by all its users.
 * The method only builds and registers; it reads nothing back from the Container.
 */
using SelveVia;
using SelveVia.DataAccess;
using SelveVia.Flows;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Remote;
using WaterTicket.Converters;
using WaterTicket.DataAccess;
using WaterTicket.Interfaces;
using WaterTicket.Managers;
using WaterTicket.Models;
using WaterTicket.Remote;
using WaterTicket.Shared;
using WaterTicket.Shared.Managers;
using WaterTicket.ViewModels;
using Xamarin.Forms;

namespace WaterTicket.Builders
{
    public static class SharedContainerBuilderWater
    {
        public static void SetSharedApplicationSpecificContainers()
        {
            // One LocalDataWater serves as local storage at every level of its hierarchy and as
            // the web request logger. Logged requests and stored data therefore live in the same
            // object.
            var localData = new LocalDataWater();
            Container.Set(localData);
            Container.Set<LocalDataTrucker>(localData);
            Container.Set<ILocalDataBase>(localData);
            Container.Set<IWebRequestLogger>(localData);

            // The finder for user-created data is registered by interface and by its own type, so
            // both lookups give one instance.
            var waterTicketUserCreatedDataFinder = new WaterTicketUserCreatedDataFinder();
            Container.Set<IUserCreatedDataFinder>(waterTicketUserCreatedDataFinder);
            Container.Set(waterTicketUserCreatedDataFinder);

            var fullPageMessageManager = new FullPageMessageManagerWater();
            Container.Set<IFullPageMessages>(fullPageMessageManager);

            Container.Set<IConnectionTesting>(new ConnectionTesting());
            // The startup manager is stored under its base class and its own type, so callers on
            // either key share it.
            var versionRelatedStartupManager = new VersionRelatedStartupManagerWater();
            Container.Set<VersionRelatedStartupManagerBase>(versionRelatedStartupManager);
            Container.Set(versionRelatedStartupManager);
            Container.Set<INavigation>(new ThreadCheckingNavigation());

            var waterTicketFinder = new FinderWater();
            Container.Set<IFinder>(waterTicketFinder);
            Container.Set(waterTicketFinder);

            Container.Set(new SyncerWater());
            Container.Set<IWebServiceHeaders>(new WebServiceHeadersWater());
            Container.Set<IWebServiceLocations>(new WebServiceLocationsWater());

            // Create a common object that implements all interfaces exposed for web services
            var sharedWebServices = new WebServicesWater();
            Container.Set<ITruckerWebServices>(sharedWebServices);
            Container.Set<IWaterTicketWebServices>(sharedWebServices);
            Container.Set(sharedWebServices);

            // A single login manager answers for ordinary login, PIN login and the PIN login base
            // class, so a login made through one key is seen through the others.
            var waterTicketLoginManager = new WaterTicketLoginManager();
            Container.Set<ILoginManager>(waterTicketLoginManager);
            Container.Set<IPinLoginManager>(waterTicketLoginManager);
            Container.Set<PinLoginManagerBase>(waterTicketLoginManager);

            // The ticket sender is registered at three levels of its hierarchy: the generic base,
            // the trucker base and its own type.
            var ticketSender = new TicketSenderWater();
            Container.Set<TicketSenderBase>(ticketSender);
            Container.Set<TicketSenderTrucker>(ticketSender);
            Container.Set(ticketSender);

            Container.Set<IPageFactory>(new PageFactory());

            // The converters and the debug view model are registered only by their own types, so
            // they can be fetched only by those types.
            Container.Set(new WaterTicketModelToViewModelConverter());
            Container.Set(new WaterTicketModelToDtoConverter());

            Container.Set(new CompanyDeviceEncrypter());
            Container.Set(new DebugViewModelWater());
        }
    }
}
