/*
 * Shows the signed-in driver a list of their incomplete load requests and, after a selection, a
 * detail page for the chosen one. StartFlow stores the measurement method and user role: the
 * method filters the list and the role shapes the detail view model. GetLoadRequests filters and
 * sorts the models, ToViewModel turns each into a cell with an icon and four corner texts, and a
 * selection may pass through warning popups before GoToDispatchedLoadDetailsPage runs.
 * SelectedLoadRequest is the state the list and detail steps share. Leaving the flow, through the
 * "not shown" button or the detail page's Next, invokes AfterFlowFinished for the caller to
 * handle.
 */
using SelveVia.ErrorHandling;
using SelveVia.Flows;
using SelveVia.Forms;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.Pages;
using SelveVia.Utilities;
using SelveVia.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SelveVia.Flows
{
    public class LoadRequestFlow : FlowBase
    {
        /// <summary>
        /// Used as the title of both the list page and the detail page, so set it before calling
        /// StartFlow.
        /// </summary>
        public string TopTitleText { get; set; }

        private string CancelLoadRequestFlowMessage = Strings.Get("T_CancelLoadRequestFlowMessage_LoadRequestFlow");

        /// <summary>
        /// Invoked when the user leaves the flow, either by confirming the "load not shown" popup
        /// or by clicking Next on the detail page; its task is returned to that popup or page
        /// callback.
        /// </summary>
        public event Func<Task> AfterFlowFinished;

        private string GaugerAssignedNoGaugerTicket = Strings.Get("T_GaugerAssignedNoGaugerTicket_LoadRequestFlow");

        /// <summary>
        /// Set by StartFlow or a list selection and cleared by the "not shown" button;
        /// GoToDispatchedLoadDetailsPage reads its members, so it must be non-null before that
        /// call.
        /// </summary>
        public LoadRequestModel SelectedLoadRequest { get; private set; }

        /// <summary>
        /// When non-null, only load requests whose well belongs to this company id are listed, and
        /// requests without a well are dropped.
        /// </summary>
        public int? RequiredProducer { get; set; }

        /// <summary>
        /// When both this and the selected request's delivery-location account are set and they
        /// differ, selecting the request shows a continue/back warning first.
        /// </summary>
        public int? ParentTicketDeliveryLocationForTheAccountId { get; set; }

        private UserRole userRole;

        private IxleRiaMeasurementMethod measurementMethod;

        /// <summary>
        /// Use this method to start this flow.
        /// </summary>
        public async Task StartFlow(IxleRiaMeasurementMethod measurementMethod, UserRole userRole, LoadRequestModel model = null)
        {
            // Stored before any page is built, because GetLoadRequests uses the method to choose
            // metered or unmetered requests and the detail view model is given the role.
            this.measurementMethod = measurementMethod;
            this.userRole = userRole;
            TrackMethod();

            // With a preselected model, the list is pushed first without animation so the details
            // page sits on top of it and going back lands on the list.
            if (model != null)
            {
                await GoToDispatchedLoadListPage(false);
                SelectedLoadRequest = model;
                await GoToDispatchedLoadDetailsPage();
            }
            else
            {
                await GoToDispatchedLoadListPage();
            }
        }

        #region DispatchedLoadListPage Methods

        /// <summary>
        /// Brings up the drivers dispatched load list page
        /// </summary>
        private async Task GoToDispatchedLoadListPage(bool animate = true)
        {
            TrackMethod();
            var page = new ListViewPage<LoadRequestCell, LoadRequestListViewModel>(false);
            page.RowHeight = 60;
            page.Title = TopTitleText;

            page.ViewModel.SubtitleText = Strings.Get("T_DispatchedLoads_LoadRequestFlow");

            page.ViewModel.MessageShownIfNoItems = Strings.Get("T_NoDispatchedLoads_LoadRequestFlow");

            // Both the "load not shown" button and item selection go through DoOnce; the page is
            // passed to the selection handler so it can read and clear the selected row.
            page.AddButton(Strings.Get("T_LoadNotShownAbove_LoadRequestFlow"), async (not, used) =>
            {
                await DoOnce(HandleLoadNotShownAboveSelected);
            });

            page.ItemSelected += async (not, used) =>
            {
                await DoOnce(HandleLoadRequestSelected, page);
            };

            // The list view model is filled before the page is pushed.
            var loadRequests = GetLoadRequests();
            // Fill the list view model
            foreach (var loadRequest in loadRequests)
            {
                var itemViewModel = ToViewModel(loadRequest);
                page.ViewModel.Add(itemViewModel);
            }

            await PushPageAsync(page, animate);

            page.ForceUpdateCells();
        }

        private ICollection<LoadRequestModel> GetLoadRequests()
        {
            var user = Container.Get<ILoginManager>().User;

            // Throws instead of returning an empty list, because the filter below needs the
            // driver's server id.
            if (user == null)
            {
                throw new NullReferenceException("User is null, cannot fetch load requests");
            }

            int userId = user.UserServerId;

            // A lease-meter run lists only metered requests, and any other method lists only
            // unmetered ones.
            var returnMeteredLoadRequests = measurementMethod == IxleRiaMeasurementMethod.LeaseMeter;

            var loadRequests = Container.Get<IUserCreatedDataFinder>().GetCurrentUserIncompleteLoadRequests().Where(item => item.AssignedDriverUserId == userId && item.IsMetered == returnMeteredLoadRequests);

            if (RequiredProducer != null)
            {
                var finder = Container.Get<IFinder>();

                // If the well lookup returns null, the null-conditional makes the comparison false
                // and the request is dropped.
                loadRequests = loadRequests.Where(item => item.WellId != null && finder.GetWellByKey(item.WellId.Value)?.CompanyId == RequiredProducer);
            }

            // false sorts before true, so priority loads come first; within each group, earlier
            // pull dates come first and requests with no pull date go last through long.MaxValue.
            // For example, an undated priority load still comes before a non-priority load due
            // today.
            loadRequests = loadRequests.OrderBy(item => !item.IsPriorityLoad).ThenBy(item => item.PullDate ?? long.MaxValue);

            // Convert to array and return
            return loadRequests.ToArray();
        }

        /// <summary>
        /// Handles a load request being selected in the list
        /// </summary>
        private async Task HandleLoadRequestSelected(ListViewPage<LoadRequestCell, LoadRequestListViewModel> page)
        {
            TrackMethod();
            var selectedViewModel = page.ViewModel.SelectedItem;

            if (selectedViewModel == null)
            {
                throw new InvalidOperationException("The view model must be a DispatchedLoadViewModel");
            }
            // The first flag means the load has an assigned gauger user, and the second means the
            // finder actually found a gauge ticket; together they pick which warning, if any, is
            // shown.
            var gaugeTicketAssociatedWithLoad = selectedViewModel.BackingData.AssignedGaugerUserId != null;
            var hasGaugeTicket = Container.Get<IFinder>().GetAssociatedGaugerTicket(selectedViewModel.BackingData) != null;
            // Set before any popup so the continue callbacks open details for this request;
            // choosing back only deselects the row and leaves SelectedLoadRequest set until the
            // next selection.
            SelectedLoadRequest = selectedViewModel.BackingData;
            if (gaugeTicketAssociatedWithLoad && !hasGaugeTicket)
            {
                await Popup.ShowOkCancelMessage(GaugerAssignedNoGaugerTicket, async () =>
                {
                    await GoToDispatchedLoadDetailsPage();
                }, async () =>
                {
                    page.Deselect();
                });
            }
            else if (hasGaugeTicket && measurementMethod == IxleRiaMeasurementMethod.TruckMeter)
            {
                // A gauge ticket already exists and the driver is measuring by truck meter, so the
                // user must confirm before continuing.
                await Popup.ShowContinueBackMessage(Strings.Get("T_LoadAlreadyGauged_LoadRequestFlow"), async () =>
                {
                    await GoToDispatchedLoadDetailsPage();
                }, async () =>
                {
                    page.Deselect();
                });
            }
            else if (ParentTicketDeliveryLocationForTheAccountId != null &&
                     SelectedLoadRequest.OilDeliveryLocationAccountOfId != null &&
                     ParentTicketDeliveryLocationForTheAccountId != SelectedLoadRequest.OilDeliveryLocationAccountOfId)
            {
                // Reached only when neither gauger case applies, and a destination mismatch is
                // checked only when both account ids are known.
                await Popup.ShowContinueBackMessage(Strings.Get("T_ParentTicketDestinationNotMatchLoadRequest_LoadRequestFlow"), async () =>
               {
                   await GoToDispatchedLoadDetailsPage();
               }, async () => 
               {
                   page.Deselect();
               });
            }
            else
            {
                await GoToDispatchedLoadDetailsPage();
            }
        }

        /// <summary>
        /// The button that says that the load isn't shown
        /// </summary>
        private async Task HandleLoadNotShownAboveSelected()
        {
            TrackMethod();
            // Cleared so that no earlier selection carries over when the user leaves without
            // choosing a load; the back option has no callback.
            SelectedLoadRequest = null;
            await Popup.ShowContinueBackMessage(CancelLoadRequestFlowMessage, () =>
            {
                return AfterFlowFinished();
            }, null);
        }

        public LoadRequestListViewModel ToViewModel(LoadRequestModel loadRequestModel)
        {
            var viewModel = new LoadRequestListViewModel();

            var finder = Container.Get<IFinder>();

            // Missing ids become 0, which is then looked up like any other key.
            var wellId = loadRequestModel.WellId ?? 0;
            var tankId = loadRequestModel.TankId ?? 0;

            var gaugerTicket = Container.Get<IFinder>().GetAssociatedGaugerTicket(loadRequestModel);
            // The gauger ticket's well and tank replace the request's own ids only when the ticket
            // has both; a ticket with only a well changes nothing.
            if (gaugerTicket != null)
            {
                if (gaugerTicket.Well != null)
                {
                    if (gaugerTicket.Tank != null)
                    {
                        wellId = gaugerTicket.Well.Value;
                        tankId = gaugerTicket.Tank.Value;
                    }
                }
            }

            var well = finder.GetWellByKey(wellId);
            var tank = finder.GetTankByKey(tankId);

            // Each Assign helper fills the icon or one corner text; BackingData keeps the original
            // model so the selection handler can reach it.
            AssignImage(loadRequestModel, viewModel);
            AssignTopLeftText(loadRequestModel, viewModel, well, tank);
            AssignBottomLeftText(viewModel, finder, well, loadRequestModel);
            AssignTopRightText(loadRequestModel, viewModel);
            AssignBottomRightText(loadRequestModel, viewModel);

            viewModel.BackingData = loadRequestModel;

            return viewModel;
        }

        private void AssignTopLeftText(LoadRequestModel loadRequestModel, LoadRequestListViewModel toReturn, Well well, Tank tank)
        {
            // Uses the request number and falls back to the server key; if an exception is thrown,
            // the text becomes "LR#Error getting value".
            var loadId = "LR#" + GetStringSafe(() => loadRequestModel.SelveViaLoadRequestNumber ?? loadRequestModel.ServerKey.ToString());
            string tankString;
            // A null TankId compares as false here, so requests with no tank, or with a tank id of
            // zero or below, show "Meter".
            if (loadRequestModel.TankId > 0)
            {
                tankString = GetStringSafe(() => tank.ProducerId, "Unknown Tank");
            }
            else
            {
                tankString = "Meter";
            }
            // Produces two lines, the load id and then "well > tank"; a null well or tank throws
            // inside GetStringSafe and the "Unknown" text is used instead.
            toReturn.TopLeftText = loadId + "\n" + GetStringSafe(() => well.Name, "Unknown Well") + " > " + tankString;
        }

        private void AssignBottomLeftText(LoadRequestListViewModel toReturn, IFinder finder, Well well, LoadRequestModel loadRequest)
        {
            toReturn.BottomLeftText = GetStringSafe(() =>
            {
                // If no company matches, or the well is null, the property access throws and the
                // fallback "Unknown Producer" is used.
                return finder.GetAllCompanies().FirstOrDefault(company => company.CompanyId == well.CompanyId).CompanyName;
            }
                , "Unknown Producer");

            var driversPrimaryTruckingCompany = Container.Get<ILoginManager>().User?.CompanyId;
            string truckingCompanyName = null;
            // A second line "for <company>" is added only when the driver's own company is known,
            // differs from the request's trucking company, and that company's name is found.
            if (driversPrimaryTruckingCompany != null && driversPrimaryTruckingCompany != loadRequest.TruckingCompanyId)
            {
                truckingCompanyName = Container.Get<IFinder>().GetCompanyByKey(loadRequest.TruckingCompanyId)?.CompanyName;
            }

            if (!string.IsNullOrEmpty(truckingCompanyName))
            {
                toReturn.BottomLeftText = toReturn.BottomLeftText + "\nfor " + truckingCompanyName;
            }
        }

        private void AssignTopRightText(LoadRequestModel loadRequestModel, LoadRequestListViewModel toReturn)
        {
            var finder = Container.Get<IFinder>();

            string truckTypeString = null;
            if (loadRequestModel.TruckTypeId != null)
            {
                truckTypeString = (finder.GetTruckTypeByKey(loadRequestModel.TruckTypeId.Value))?.TruckTypeDesc;
            }

            string toAssign = null;

            // Appending to a null string yields just the appended text, so toAssign ends up
            // holding the order number, the truck type, or both joined by a newline; with neither,
            // TopRightText stays null.
            if (!string.IsNullOrEmpty(loadRequestModel?.OrderNumber))
            {
                string orderNumStr = "Order#" + loadRequestModel.OrderNumber;
                toAssign += orderNumStr;
            }

            if (!string.IsNullOrEmpty(truckTypeString))
            {
                if (!toAssign.IsNullOrEmpty())
                {
                    toAssign += "\n";
                }
                toAssign += truckTypeString;
            }
            toReturn.TopRightText = toAssign;
        }

        private void AssignBottomRightText(LoadRequestModel loadRequestModel, LoadRequestListViewModel toReturn)
        {
            toReturn.BottomRightText = GetStringSafe(() =>
            {
                if (loadRequestModel.PullDate != null)
                {
                    // PullDate is read as DateTime ticks and shown as a short date in the current
                    // culture; a request with no pull date gets an empty string.
                    return new DateTime(loadRequestModel.PullDate.Value).ToString("d");
                }
                return "";
            }
            , "Error getting value");
        }

        /// <summary>
        /// Takes a string, and returns either the string, or "Error getting value" if exception is thrown
        /// while trying to get the string
        /// </summary>
        private string GetStringSafe(Func<string> stringFunction, string errorMessage = "Error getting value")
        {
            // Catches every exception, so the lambdas can dereference lookups that may be null and
            // fall back to errorMessage.
            try
            {
                return stringFunction();
            }
            catch
            {
                return errorMessage;
            }
        }

        private static void AssignImage(LoadRequestModel loadRequestModel, LoadRequestListViewModel toReturn)
        {
            // Assign the images for Exclamation point
            var useRedExclamation = false;
            if (loadRequestModel.PullDate != null)
            {
                // Only calendar dates are compared: a pull date of today or earlier, or a priority
                // load, gives the red icon, and a future or missing date on a non-priority load
                // gives orange.
                var pullDate = new DateTime(loadRequestModel.PullDate.Value).Date;
                var today = DateTime.Now.Date;
                useRedExclamation = pullDate <= today;
            }
            useRedExclamation |= loadRequestModel.IsPriorityLoad;

            if (useRedExclamation)
            {
                toReturn.ImageName = "redexclamation.png";
            }
            else
            {
                toReturn.ImageName = "orangeexclamation.png";
            }
        }

        #endregion DispatchedLoadListPage Methods

        #region DispatchedLoadDetailsPage Methods

        /// <summary>
        /// Brings up the dispatched load details page.
        /// </summary>
        private async Task GoToDispatchedLoadDetailsPage()
        {
            var viewModel = new LoadRequestDetailViewModel();
            viewModel.SetFrom(SelectedLoadRequest, userRole);
            // Follows the same rule as the list's bottom-left text: the request's trucking company
            // name is set only when it differs from the driver's own company.
            var driversPrimaryTruckingCompany = Container.Get<ILoginManager>().User?.CompanyId;

            if (driversPrimaryTruckingCompany != null && SelectedLoadRequest.TruckingCompanyId != driversPrimaryTruckingCompany)
            {
                viewModel.PrimaryTruckingCompanyName = Container.Get<IFinder>().GetCompanyByKey(SelectedLoadRequest.TruckingCompanyId)?.CompanyName;
            }

            viewModel.SubtitleText = Strings.Get("T_Details_LoadRequestFlow");

            var page = new LoadRequestDetailsPage();

            page.Title = TopTitleText;

            page.BindingContext = viewModel;

            // Next ends the flow by handing control to AfterFlowFinished, and nothing is popped
            // here.
            page.NextClicked += () =>
            {
                return AfterFlowFinished();
            };

            await PushPageAsync(page);
        }

        #endregion DispatchedLoadDetailsPage Methods

        public LoadRequestFlow() : base(true)
        { }
    }
}
