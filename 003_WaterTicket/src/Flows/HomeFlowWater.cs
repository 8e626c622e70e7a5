/*
 * Builds the water app's home page and connects each of its buttons to the flow or page that
 * follows. StartFlow first loads app options. If that load fails, it shows the failure message in
 * a popup and still returns the page. The create-ticket button tries three paths in order: a
 * recent ticket that still lacks delivery info leads to a delivery-or-split popup; otherwise a
 * ticket saved in the last day offers a split flow; otherwise a plain new-ticket flow starts. Most
 * handlers act only when the PIN login manager holds a user, and every service is taken from
 * Container.
 */
using System;

using System.Threading.Tasks;
using System.Linq;
using Xamarin.Forms;
using SelveVia;
using SelveVia.Pages;
using SelveVia.ViewModels;
using SelveVia.Managers;
using SelveVia.Enums;
using SelveVia.Models;
using SelveVia.Interfaces;
using SelveVia.ErrorHandling;
using SelveVia.Views;
using WaterTicket.Pages;
using WaterTicket.ViewModels;
using SelveVia.Flows;
using WaterTicket.DataAccess;

namespace WaterTicket.Flows
{
    public class HomeFlowWater: FlowBase
    {
        public HomeFlowWater() : base(false) { }

        public Page StartFlow()
        {
            TrackMethod(nameof(StartFlow));

            // A failed load is not fatal: the message is shown and the home page is still built
            // below.
            GeneralResponse response = Container.Get<IAppOptionsManager>().LoadAppOptionsData();
            if (!response.Succeeded)
            {
                Container.Get<IPopup>().ShowMessage(response.Message);
            }

            return CreatHomePage();
        }

        private Page CreatHomePage()
        {
            HomePageWater homePage = new HomePageWater();

            // Logout runs only when no PIN login flow is already active and a user is signed in.
            // The user is logged out before the login flow starts.
            homePage.LogOutClicked += async () =>
            {
                if (!PinLoginFlowBase.IsActive)
                {
                    if (Container.Get<IPinLoginManager>()?.User != null)
                    {
                        Container.Get<IPinLoginManager>().Logout();
                        await GoToLoginFlow();
                    }
                }
            };
            homePage.SettingsClicked += GoToSettingsPage;
            homePage.CreateTicketClicked += HandleCreateTicketClicked;
            homePage.ViewTicketsClicked += GoToViewTicketFlow;
            homePage.ArrivedAtShopClicked += GoToArrivedAtShopFlow;
            // Hidden entry to the debug tools, raised by the page's VersionLabelClicked10Times
            // event.
            homePage.VersionLabelClicked10Times += HandleVersionLabelClicked;

            return homePage;
        }

        private async void HandleVersionLabelClicked(object sender, EventArgs e)
        {
            // Only a signed-in user gets the password prompt; otherwise the clicks do nothing.
            if (Container.Get<IPinLoginManager>()?.User != null)
            {
                DebugPasswordPageBase debugPasswordPage = new DebugPasswordPageBase();
                debugPasswordPage.Title = Strings.Get("T_EnterDebugPassword_HomePage");
                debugPasswordPage.CorrectPasswordEntered = () =>
                {
                    DebugPageWater debugPage = new DebugPageWater();
                    debugPage.BindingContext = Container.Get<DebugViewModelWater>();
                    debugPage.Title = Strings.Get("T_DebugTitle_DebugPage");

                    // The debug page is inserted beneath the password page and the password page
                    // is then popped. Back navigation from the debug page therefore skips the
                    // password page.
                    Container.Get<INavigation>().InsertPageBefore(debugPage, debugPasswordPage);
                    Container.Get<INavigation>().PopAsync();
                };

                await Container.Get<INavigation>().PushAsync(debugPasswordPage);
            }
        }

        private async Task GoToLoginFlow()
        {
            // The new login flow is started through its PinLoginFlowBase type with false as the
            // argument.
            await ((PinLoginFlowBase)new LoginFlowWater()).StartFlow(false);
        }

        private async Task GoToViewTicketFlow()
        {
            if (Container.Get<IPinLoginManager>()?.User != null)
            {
                await new ViewTicketsFlowWater().StartFlow();
            }
        }

        /// <summary>
        /// Both outcomes of the split flow end in a new water ticket flow. A "yes" passes this
        /// ticket as parent, and a "no" starts one with no parent.
        /// </summary>
        private async Task GoToSplitTicketFlow(WaterTicketModel potentialParent)
        {
            SplitTicketFlow flow = new SplitTicketFlow(potentialParent);
            flow.SelectedSplitTicket += HandleSplitTicketYes;
            flow.SelectedNoSplitTicket += HandleSplitTicketNo;
            await flow.StartFlow();
        }
        
        private async Task HandleSplitTicketYes(WaterTicketModel parent)
        {
            // Each handler's work is passed to DoOnce under its own method name as key.
            await DoOnce(async () =>
            {
                await GoToWaterTicketFlow(parent);
            }, nameof(HandleSplitTicketYes));
        }

        private async Task HandleSplitTicketNo()
        {
            await DoOnce(async () =>
            {
                await GoToWaterTicketFlow();
            }, nameof(HandleSplitTicketNo));
        }

        /// <summary>
        /// Returns the newest non-rejected ticket created by the current user in the last 24 hours,
        /// or null when ticket data, the user or a match is missing. The creator is matched as a
        /// string against UserServerId.ToString(). Example: with tickets saved 2 h and 30 h ago,
        /// only the 2 h one passes the cutoff and is returned.
        /// </summary>
        private WaterTicketModel GetEligibleParentWaterTicket()
        {
            WaterTicketModel eligibleParent = null;
            var waterTickets = Container.Get<LocalDataWater>()?.UserCreatedData?.WaterTickets;
            if (waterTickets != null)
            {
                var user = Container.Get<IPinLoginManager>()?.User;
                if (user != null)
                {
                    DateTime utcCutoff = DateTime.UtcNow - new TimeSpan(24, 0, 0);
                    string userId = user.UserServerId.ToString();
                    eligibleParent = waterTickets
                        .Where(ticket => !ticket.IsRejected &&
                                ticket.TicketSaveTimeUtcTicks > utcCutoff.Ticks &&
                                ticket.CreatorUserId == userId)
                        .OrderByDescending(ticket => ticket.TicketSaveTimeUtcTicks)
                        .FirstOrDefault();
                }
            }
            return eligibleParent;
        }

        private async Task HandleCreateTicketClicked()
        {
            TrackMethod(nameof(HandleCreateTicketClicked));
            
            // When UserCreatedData is null the click does nothing.
            if (Container.Get<LocalDataWater>().UserCreatedData != null )
            {
                // The delivery-info check runs first, so a ticket needing delivery info always
                // takes priority over the split offer.
                WaterTicketModel parentWaterTicket = GetMostRecentWaterTicketIfItNeedsDeliveryInfo();
                if (parentWaterTicket != null)
                {
                    AskAboutDeliveryTicketWater(parentWaterTicket);
                }
                else
                {
                    WaterTicketModel potentialParent = GetEligibleParentWaterTicket();

                    if (potentialParent != null)
                    {
                        await GoToSplitTicketFlow(potentialParent);
                    }
                    else
                    {
                        await GoToWaterTicketFlow();
                    }
                }
            }
        }

        private async Task GoToWaterTicketFlow(WaterTicketModel parent = null)
        {
            await new NewWaterTicketFlow(parent).StartFlow();
        }

        private void AskAboutDeliveryTicketWater(WaterTicketModel latestWaterTicket)
        {
            // Well and tank lookups may fail; each missing value shows the "unknown" text in the
            // message instead.
            Tank sourceTank = Container.Get<IFinder>().GetTankByKey(latestWaterTicket.SourceTankId);
            Well wellForTank = null;
            if (sourceTank != null)
            {
                wellForTank = Container.Get<IFinder>().GetWellByKey(sourceTank.WellId);
            }

            // A save time of zero ticks is treated as unknown. Any other value is read as UTC and
            // shown in the ticket's own time zone.
            string dateCreated = latestWaterTicket.TicketSaveTimeUtcTicks != 0
                ? new DateTime(latestWaterTicket.TicketSaveTimeUtcTicks, DateTimeKind.Utc)
                    .UtcToLocalDisplayString(latestWaterTicket.TimeZoneId)
                : Strings.Get("T_Unknown_Common");

            string message = Strings.Get("T_DeliveryPopUpQuestions_DeliveryTicketPopUp")
                + "\n" + "Ticket #: " + (latestWaterTicket.SelveViaTicketNumber ?? Strings.Get("T_Unknown_Common"))
                + "\n" + Strings.Get("T_Well_DeliveryTicketPopUp") + ": " + (wellForTank?.ToString() ?? Strings.Get("T_Unknown_Common"))
                + "\n" + Strings.Get("T_Tank_DeliveryTicketPopUp") + ": " + (sourceTank?.ToString() ?? Strings.Get("T_Unknown_Common"))
                + "\n" + Strings.Get("T_TicketDateTime_WaterDetails") + ": " + dateCreated;

            var buttonTextYes = Strings.Get("T_DeliveryTicketReminder_AddDelivery_ButtonText");
            var buttonTextSplit = Strings.Get("T_DeliveryTicketReminder_AddSplit_ButtonText");
            // The first button starts a delivery ticket for this ticket. The second starts a new
            // ticket with this ticket as the split parent.
            Container.Get<IPopup>().ShowCustomMessage(message, buttonTextYes, buttonTextSplit, () =>
            {
                HandleAddDeliveryTicketClicked(latestWaterTicket);
            }, () =>
            { 
                HandleSplitTicketYes(latestWaterTicket);
            });
        }

        /// <summary>
        /// Uses a 72-hour window and compares the numeric creator id. Only the single newest
        /// matching ticket is checked, so an older ticket without delivery info is never returned.
        /// </summary>
        private WaterTicketModel GetMostRecentWaterTicketIfItNeedsDeliveryInfo()
        {
            WaterTicketModel waterTicketThatNeedsDeliveryInfo = null;
            var waterTickets = Container.Get<LocalDataWater>()?.UserCreatedData?.WaterTickets;
            if (waterTickets != null)
            {
                var user = Container.Get<IPinLoginManager>()?.User;
                if (user != null)
                {
                    DateTime utcCutoff = DateTime.UtcNow - new TimeSpan(72, 0, 0);
                    int userId = user.UserServerId;
                    waterTicketThatNeedsDeliveryInfo = waterTickets
                        .Where(ticket => !ticket.IsRejected &&
                                ticket.TicketSaveTimeUtcTicks > utcCutoff.Ticks &&
                                ticket.CreatorUserIdNumeric == userId)
                        .OrderByDescending(ticket => ticket.TicketSaveTimeUtcTicks)
                        .FirstOrDefault();
                    // The ticket qualifies only if its destination is not Reallocate, its
                    // DeliveryTickets list exists and is empty, and its Children list exists with
                    // no child having delivery tickets. A null DeliveryTickets or Children makes
                    // the comparison with false fail, so null is returned. Example: a 10 h old
                    // ticket with empty DeliveryTickets and empty Children is returned; the same
                    // ticket with Children null is not.
                    if (waterTicketThatNeedsDeliveryInfo != null &&
                        waterTicketThatNeedsDeliveryInfo.DestinationLocationType != ExpenseTicketLocationType.Reallocate &&
                        (waterTicketThatNeedsDeliveryInfo.DeliveryTickets?.Any() == false && waterTicketThatNeedsDeliveryInfo.Children?.Any(ct => ct.DeliveryTickets?.Any() == true) == false))
                    {
                        return waterTicketThatNeedsDeliveryInfo;
                    }
                }
            }
            return null;
        }

        private async Task HandleAddDeliveryTicketClicked(WaterTicketModel parentWaterTicket)
        {
            TrackMethod(nameof(HandleAddDeliveryTicketClicked));


            // The delivery flow receives a TicketReference filled from the parent ticket, not the
            // ticket itself.
            TicketReference reference = new TicketReference();
            reference.SetFrom(parentWaterTicket);
            await new WaterDeliveryTicketFlow(reference).StartFlow();
        }

        private async Task GoToArrivedAtShopFlow()
        {
            // The finder is cast to FinderWater to reach GetAllWaterTickets. The newest non-void
            // ticket by save time is picked.
            var latestTicket = ((Container.Get<IFinder>() as FinderWater).GetAllWaterTickets())
                .Where(tkt => !tkt.IsVoid).OrderByDescending(tkt => tkt.TicketSaveTimeUtcTicks).FirstOrDefault();
            WaterDeliveryTicket deliveryItem = null;
            // deliveryItem stays null when the ticket has no delivery tickets. Otherwise it holds
            // the one with the latest SaveTimeUtc.
            if (latestTicket.DeliveryTickets.Count > 0)
            {
                deliveryItem = latestTicket.DeliveryTickets.OrderByDescending(item => item.SaveTimeUtc).FirstOrDefault();
            }
            await new ArrivedAtShopFlow(latestTicket, deliveryItem).StartFlow();
        }

        private async Task GoToSettingsPage()
        {
            if (Container.Get<IPinLoginManager>()?.User != null)
            {
                SettingsPageWater settingsPage = new SettingsPageWater();
                var viewModel = new SettingsPageViewModelWater();
                // The stored language index is cast directly to the Language enum, so index and
                // enum values must line up.
                int selectedIndex = Container.Get<StringsManagerBase>().LanguageIndex;
                viewModel.SelectedLanguage = (Language)selectedIndex;
                settingsPage.BindingContext = viewModel;
                settingsPage.Title = Strings.Get("T_SettingsTitle_SettingsPage");
                settingsPage.ContactUsClicked += HandleContactUs;
                settingsPage.TestConnectionClicked += HandleTestConnectionClicked;
                settingsPage.EulaClicked += HandleEulaClicked;
                await Container.Get<INavigation>().PushAsync(settingsPage, true);
            }
        }

        private void HandleEulaClicked(object sender, EventArgs e)
        {
            Container.Get<IFullPageMessages>()
                    .ShowStandaloneEula();
        }

        private async void HandleTestConnectionClicked(object sender, EventArgs args)
        {
            IPopup popup = Container.Get<IPopup>();
            // The spinner is shown before the test starts. Both the success path and the catch
            // path hide it again.
            await popup.ShowSpinner(Strings.Get("T_TestingConnection_Popup"));
            
            try
            {
                var resultsMessage = await Container.Get<IConnectionTesting>().TestConnection();
                await popup.HideSpinnersAndToast();
                await popup.ShowMessage(resultsMessage);
            }
            catch (Exception e)
            {
                Container.Get<IMetricReporting>().Track(nameof(HandleTestConnectionClicked), e.GetType().ToString(),
                    e.Message);
                await popup.HideSpinnersAndToast();
            }
            
            
        }

        private void HandleContactUs(object sender, EventArgs args)
        {
            ContactUsPage contactUsPage = new ContactUsPage();
            contactUsPage.Title = Strings.Get("T_ContactUs_SettingsPage");
            // The push is not awaited, so the handler returns before navigation completes.
            Container.Get<INavigation>().PushAsync(contactUsPage, true);
        }
    }
}
