/*
 * Walks a driver through choosing a water ticket destination, starting from an optional load
 * request. If the load request names a delivery location, the driver first agrees or disagrees
 * with it. Agreeing copies that location into the shared destination view model and skips the
 * combined destination page. Disagreeing, or having no load request location, shows that page, and
 * choosing a tank there opens a well/tank selection sub-flow. A disagreement leads to a required
 * comment page before Finished is awaited. The static helpers fill the delivery location list and
 * copy the view model onto a ticket model, clearing earlier destination values first.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SelveVia.Enums;
using SelveVia.ErrorHandling;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.Pages;
using SelveVia.ViewModels;
using Strings = SelveVia.Managers.Strings;
using WaterTicket.Flows;
using WaterTicket.Pages;
using WaterTicket.ViewModels;
using Xamarin.Forms;

namespace SelveVia.Flows
{
    public class DestinationFlowWater : FlowBase
    {

        #region fields

        /// <summary>
        /// Shared with the caller: the agree handler, the combined page and the tank sub-flow all
        /// write the selection here, and ApplyVmToModel later reads it.
        /// </summary>
        WaterTicketDestinationPageViewModel viewModel;

        /// <summary>
        /// Set only by Next on the combined page; on paths that skip that page it keeps its default
        /// or earlier value.
        /// </summary>
        ExpenseTicketLocationType selectedDestinationOption;

        int sourceTankProducerId;

        int? primaryTruckingCompany;

        /// <summary>
        /// Written only by the agree or disagree handlers, so with no load request location it
        /// keeps its default value, which never equals the agreed status checked below.
        /// </summary>
        LoadRequestAgreementStatus destinationAgreementStatus;

        #endregion

        #region public properties

        /// <summary>
        /// Takes effect only when a primary trucking company is also set; the sub-flow then shows
        /// messages naming that company as the filter.
        /// </summary>
        public bool ShowMessageAboutWellsFiltered { get; set; }

        /// <summary>
        /// Cleared at the disagreement decision and filled only by the comment page, so after
        /// Finished it holds this run's comment or null.
        /// </summary>
        public DisagreementCommentModelShared DisagreementComment { get; set; }

        public LoadRequestModel LoadRequest { get; set; }

        bool HasLoadRequestSpecifiedDeliveryLocation
        {
            get
            {
                // Any one of the four fields is enough; for example, a load request with only
                // AccountOf filled still triggers the agree/disagree page, although the agree
                // handler copies nothing from AccountOf.
                return LoadRequest != null &&
                            (!string.IsNullOrWhiteSpace(LoadRequest.AccountOf) ||

                            !string.IsNullOrWhiteSpace(LoadRequest.DestinationDescription) ||

                            LoadRequest.DestinationTankId != null ||

                            !string.IsNullOrWhiteSpace(LoadRequest.DestinationPredefinedFacilityNumber));
            }
        }

        #endregion

        #region ctors

        /// <summary>
        /// A null trucking company narrows the delivery location filter to the producer's own
        /// locations and changes which well access entries the barcode check accepts.
        /// </summary>
        public DestinationFlowWater(
            WaterTicketDestinationPageViewModel viewModel,
            int producerIdOfCompanyOwningSourceTank,
            int? primaryTruckingCompany)
            : base(true)
        {
            this.viewModel = viewModel;

            this.sourceTankProducerId = producerIdOfCompanyOwningSourceTank;

            this.primaryTruckingCompany = primaryTruckingCompany;
        }

        #endregion

        #region events

        /// <summary>
        /// HandleFlowFinished invokes this directly, so it needs a subscriber before the flow
        /// reaches its end.
        /// </summary>
        public event Func<Task> Finished;

        #endregion

        #region entrance

        /// <summary>
        /// LoadRequest must be assigned before Start for the agreement step and its shortcuts to
        /// apply.
        /// </summary>
        public async Task Start()
        {
            await DecideOnLoadRequestAgreeDisagreePage();
        }

        #endregion

        #region LoadRequest confirmation page

        async Task DecideOnLoadRequestAgreeDisagreePage()
        {
            TrackMethod();

            if (HasLoadRequestSpecifiedDeliveryLocation)
            {
                await GoToLoadRequestAgreeDisagreePage();
            }
            else
            {
                // load request doesn't have a destination, so no need to make the driver confirm it.

                await ProceedAfterLoadRequestAgreeDisagree();

                return;
            }
        }

        async Task GoToLoadRequestAgreeDisagreePage()
        {
            TrackMethod();

            // This local model is only for the agree/disagree page; the field named viewModel
            // remains the destination page model.
            var viewModel = new DestinationAgreeDisagreeViewModel(LoadRequest);

            var page = new DestinationAgreeDisagreePage
            {
                BindingContext = viewModel
            };
            page.AgreeClicked += HandleAgreeClicked;
            page.DisagreeClicked += HandleDisagreeClicked;

            await PushPageAsync(page);
        }

        async Task HandleAgreeClicked()
        {

            destinationAgreementStatus = LoadRequestAgreementStatus.AgreedWithLoadReqest;

            // Copying the type makes ApplyVmToModel later write the load request's destination
            // kind even though the combined page is skipped.
            viewModel.SelectedOption = this.LoadRequest.DestinationLocationType;

            switch (this.LoadRequest.DestinationLocationType)
            {
                case ExpenseTicketLocationType.ManuallyEnteredFacility:
                    viewModel.DestinationText = this.LoadRequest.DestinationDescription;
                    viewModel.FacilityOperatorText = this.LoadRequest.FacilityOperator;
                    break;

                case ExpenseTicketLocationType.PredefinedFacility:
                    // The null-conditional and FirstOrDefault leave the selection null when the
                    // option list is null or no entry has the load request's facility number.
                    this.viewModel.SelectedPredefinedDeliveryLocation = viewModel.PredefinedDeliveryLocationOptions?
                        .FirstOrDefault(item => item.BackingData.ResourceNumber == this.LoadRequest.DestinationPredefinedFacilityNumber);
                    break;

                case ExpenseTicketLocationType.Tank:
                    this.viewModel.SelectedTankId = this.LoadRequest.DestinationTankId;
                    break;

                // Location types without a case leave the view model fields unchanged.
                case ExpenseTicketLocationType.NoDestination:
                    // nothing to set
                    break;
            }

            await ProceedAfterLoadRequestAgreeDisagree();
        }

        async Task HandleDisagreeClicked()
        {
            destinationAgreementStatus = LoadRequestAgreementStatus.DisagreedWithLoadRequest;

            await ProceedAfterLoadRequestAgreeDisagree();
        }

        async Task ProceedAfterLoadRequestAgreeDisagree()
        {
            await DecideOnCombinedPage();
        }

        #endregion

        #region combined destination page

        async Task DecideOnCombinedPage()
        {
            // Only an accepted load request destination skips the page; a disagreement or a
            // missing location shows it.
            if (!GetIfLoadRequestSpecifiesDestination())
                await GoToCombinedDestinationPage();
            else
                await ProceedAfterCombinedDestinationPage();
        }

        bool GetIfLoadRequestSpecifiesDestination()
        {
            // Both parts are needed because the agreement status alone keeps its default when no
            // location exists.
            return HasLoadRequestSpecifiedDeliveryLocation &&
                destinationAgreementStatus == LoadRequestAgreementStatus.AgreedWithLoadReqest;
        }

        async Task GoToCombinedDestinationPage()
        {
            // The page is made editable here because the driver is choosing the destination rather
            // than confirming one.
            viewModel.AreTextBoxesEnabled = true;
            viewModel.IsForTheAccountOfVisible = false;

            FillWithDestinations(viewModel, this.sourceTankProducerId, this.primaryTruckingCompany);

            var page = new WaterTicketDestinationPage();
            // A title set by the caller wins; otherwise the generic delivery ticket title is used.
            if (!string.IsNullOrWhiteSpace(this.viewModel.FlowPageTitle))
            {
                page.Title = this.viewModel.FlowPageTitle;
            }
            else
            {
                page.Title = SelveVia.Managers.Strings.Get("T_WaterDeliveryTicketTitle_WaterDeliveryTicket");
            }

            page.BindingContext = viewModel;
            // The handler receives the shared view model, so the option read on Next is the one
            // bound to this page.
            page.NextClicked += async (not, used) => await DoOnce(HandleDestinationPageNext, this.viewModel, nameof(GoToCombinedDestinationPage));
            await PushPageAsync(page);
        }

        public static void FillWithDestinations(WaterTicketDestinationPageViewModel viewModel,
            int producerIdOfCompanyOwningSourceTank,
            int? primaryTruckingCompany)
        {
            // The source list is materialized before filtering; for example, with trucking company
            // 7 and producer 3 only locations owned by 7 or 3 remain, and with no trucking company
            // only those owned by 3, then sorted by Description.
            viewModel.PredefinedDeliveryLocationOptions = Container.Get<IFinder>().GetAllWaterTicketDeliveryLocations().ToArray()
                .Where(item => {

                    if (primaryTruckingCompany != null)
                        return item.OwnerCompanyId == primaryTruckingCompany
                        || item.OwnerCompanyId == producerIdOfCompanyOwningSourceTank;
                    else
                        return item.OwnerCompanyId == producerIdOfCompanyOwningSourceTank;

                })
                .Select(item => new WaterTicketDeliveryLocationListViewModel
                {
                    BackingData = item
                })
                .OrderBy(item => item.Description)
                .ToList();
        }

        async Task HandleDestinationPageNext(WaterTicketDestinationPageViewModel viewModel)
        {
            // Recorded so the next decision can tell whether the driver picked a tank.
            selectedDestinationOption = viewModel.SelectedOption;

            await ProceedAfterCombinedDestinationPage();
        }

        async Task ProceedAfterCombinedDestinationPage()
        {
           await DecideOnWellTankSelectionPage();
        }

        #endregion

        #region Well and Tank selection

        async Task DecideOnWellTankSelectionPage()
        {
            // The second condition keeps an accepted load request tank from reopening selection
            // even if selectedDestinationOption still holds Tank.
            if (selectedDestinationOption == ExpenseTicketLocationType.Tank && !GetIfLoadRequestSpecifiesDestination())
                await GoToWellTankSelection();
            else
                await ProceedAfterWellTankSelection();
        }

        async Task GoToWellTankSelection()
        {
            var wellTankSelectionFlow = new WellTankMeterSelectionFlow();
            wellTankSelectionFlow.ShouldShowUserLatLong = false;
            wellTankSelectionFlow.ParentTicketReference = null;
            wellTankSelectionFlow.ProducerCompanyId = sourceTankProducerId;
            wellTankSelectionFlow.TruckingCompanyId = primaryTruckingCompany;
            // Runs for each scanned tank and reports success or a failure message instead of
            // throwing.
            wellTankSelectionFlow.BarcodeValidationFunc = tank =>
            {

                // custom barcode validation which makes sure the scanned tank is allowed
                // to receive water when scanned.

                var finder = Container.Get<IFinder>();
                // A tank whose well cannot be found is rejected before any access check.
                var targetTankWell = finder.GetWellByKey(tank.WellId);
                var result = GeneralResponse.SuccessfulResponse;
                if (targetTankWell == null)
                {
                    result.Succeeded = false;
                    result.Message = Strings.Get("T_CantFindScannedTank_BarcodeUi");
                }
                else if (finder.GetAllWellAccess()
                    .FirstOrDefault(item =>
                    {
                        // A well access entry accepts the tank only when it covers the well, has
                        // no first purchasing marketer and has the same primary trucking company;
                        // with int? comparison, a null trucking company matches only entries whose
                        // PrimaryTruckingCompanyId is also null.
                        if (item.ContainsWell(targetTankWell.WellId) &&
                            item.FirstPurchasingMarketerCompanyId == null)
                            return item.PrimaryTruckingCompanyId == primaryTruckingCompany;

                        return false;

                    }) == null)
                {
                    result.Succeeded = false;
                    result.Message = Strings.Get("T_SelectedDestNotAvailToTruck_WaterDestination");
                }

                return result;
            };

            if (ShowMessageAboutWellsFiltered && primaryTruckingCompany != null)
            {
                var company = Container.Get<IFinder>().GetCompanyByKey(primaryTruckingCompany);
                // GetCompanyByKey's result is dereferenced directly, so the company must exist for
                // this key.
                wellTankSelectionFlow.WellFilteringMessage = Strings.Format("T_WellsFilteredByTrucking_WaterDestination", company.CompanyName);
                wellTankSelectionFlow.TankFilteringMessage = Strings.Format("T_TanksFilteredByTrucking_WaterDestination", company.CompanyName);
            }

            // Limits the sub-flow's choices to wells and tanks shared by the producer.
            wellTankSelectionFlow.SharingRequirement = WaterTicket.Flows.SharingRelationships.SharedByProducer;

            // The sub-flow is captured in the handler so its selected tank can be read when it
            // ends.
            wellTankSelectionFlow.FlowEnded += () => HandleAfterWellTankSelection(wellTankSelectionFlow);
            wellTankSelectionFlow.LeaseInfoNextButtonText = Strings.Get("T_Next");
            await wellTankSelectionFlow.StartFlow(
                WellTankMeterSelectionStartLocation.Beginning,
                false,
                IxleRiaMeasurementMethod.ManualGauging);
        }

        async Task HandleAfterWellTankSelection(WellTankMeterSelectionFlow wellTankSelectionFlow)
        {
            // Only the tank id is stored; SelectedOption already holds Tank from the combined
            // page.
            viewModel.SelectedTankId = wellTankSelectionFlow.SelectedTank.TankId;

            await ProceedAfterWellTankSelection();
        }

        async Task ProceedAfterWellTankSelection()
        {
            await DecideOnDestinationDisagreeCommentPage();
        }

        #endregion

        #region disagreement comment page

        async Task DecideOnDestinationDisagreeCommentPage()
        {
            // Clearing first means a comment from an earlier pass through this step is not
            // reported when the driver now agrees.
            DisagreementComment = null;

            if (LoadRequest != null &&
                destinationAgreementStatus == LoadRequestAgreementStatus.DisagreedWithLoadRequest)
            {
                await GoToDestinationDisagreementCommentPage();
            }
            else
                await ProceedAfterDestinationDisagreementPage();
        }

        async Task GoToDestinationDisagreementCommentPage()
        {
            var viewModel = new CommentViewModel();
            viewModel.CommentLabelText = SelveVia.Managers.Strings.Get("T_EnterDestinationDisagreementComment_AgreeDisagree");
            viewModel.IsRequired = true;
            // int.MaxValue effectively removes the length limit, while IsRequired still demands
            // some text.
            viewModel.MaxCommentLength = int.MaxValue;

            var page = new CommentsPage();
            page.Title = Strings.Get("T_NewWaterTicket_WaterTicketFlow");
            page.BindingContext = viewModel;
            page.NextClicked += () => HandleConfigurationDisagreeNext(viewModel);
            await PushPageAsync(page);
        }

        async Task HandleConfigurationDisagreeNext(CommentViewModel viewModel)
        {
            // The "DeliveryLocation" type must match the string
            // RemoveDeliveryLocationDisagreementComment filters on, or re-applying would keep old
            // comments.
            DisagreementComment = new DisagreementCommentModelShared
            {
                Comments = viewModel.Comment,
                CommentTimeUtc = DateTime.UtcNow,
                DisagreementType = "DeliveryLocation"
            };

            await ProceedAfterDestinationDisagreementPage();
        }

        async Task ProceedAfterDestinationDisagreementPage()
        {
            await HandleFlowFinished();
        }

        #endregion

        #region finish code

        async Task HandleFlowFinished()
        {
            await Finished();
        }

        public async Task PopAllFlowPages()
        {
            // Gives the owner a way to close the flow's pages through the base class ExitFlow.
            await ExitFlow();
        }

        #endregion

        /// <summary>
        /// Order matters: the reset removes earlier delivery location comments before the new one
        /// is added, and clears every destination field before only the selected kind is written;
        /// for example, a Tank selection leaves an empty Destination, a null DeliveryLocationNumber
        /// and the chosen tank id.
        /// </summary>
        public static void ApplyVmToModel(
            WaterTicketDestinationPageViewModel viewModel,
            DisagreementCommentModelShared disagreementComment,
            WaterTicketModelBase waterTicketBase)
        {
            if (waterTicketBase == null)
                throw new ArgumentNullException(nameof(waterTicketBase));

            if (viewModel == null)
                throw new ArgumentNullException(nameof(viewModel));

            ResetAllDestinationValues(waterTicketBase);

            // The comment is stored only on a WaterTicketModel; other WaterTicketModelBase types
            // drop it.
            if (disagreementComment != null && waterTicketBase is WaterTicketModel)
                ((WaterTicketModel)waterTicketBase).DisagreementComments.Add(disagreementComment);

            waterTicketBase.DestinationLocationType = viewModel.SelectedOption;

            // NoDestination and any option without a case keep the cleared values from the reset.
            switch (viewModel.SelectedOption)
            {
                case ExpenseTicketLocationType.ManuallyEnteredFacility:

                    waterTicketBase.Destination = new Destination
                    {
                        FacilityOperator = viewModel.FacilityOperatorText,
                        DestinationDesc = viewModel.DestinationText
                    };

                    break;

                case ExpenseTicketLocationType.Tank:

                    waterTicketBase.DestinationTankId = viewModel.SelectedTankId;

                    break;

                case ExpenseTicketLocationType.PredefinedFacility:

                    // Requires a selected predefined location; a null selection throws here.
                    waterTicketBase.DeliveryLocationNumber = viewModel.SelectedPredefinedDeliveryLocation.BackingData.ResourceNumber;

                    break;
            }
        }

        public static void ResetAllDestinationValues(WaterTicketModelBase waterTicketBase)
        {
            // Only a WaterTicketModel carries disagreement comments, so other ticket types skip
            // the removal.
            var waterTicket = waterTicketBase as WaterTicketModel;
            if (waterTicket != null)
                RemoveDeliveryLocationDisagreementComment(waterTicket);

            waterTicketBase.Destination = new Destination();
            waterTicketBase.DestinationTankId = null;
            waterTicketBase.DeliveryLocationNumber = null;
        }

        public static void RemoveDeliveryLocationDisagreementComment(WaterTicketModel waterTicket)
        {
            // RemoveAll drops every matching entry, so repeated applies never leave more than the
            // one comment added afterwards.
            waterTicket.DisagreementComments.RemoveAll(item => item.DisagreementType == "DeliveryLocation");
        }
    }
}
