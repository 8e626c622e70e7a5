/*
 * Builds a delivery ticket for a water ticket, lets the driver edit it through a set of sub-flows,
 * and then saves and sends it. StartFlow looks the water ticket up and seeds the delivery ticket
 * from it before the page is pushed, because the page's table is built from that delivery ticket.
 * The page's events route to the destination, heights/seals, time-entry, comment and camera flows.
 * Each of these writes its result into the shared deliveryTicket and then calls RefreshMainPage,
 * which rebuilds the table in mainViewModel. TimerViewModel is shared with these sub-flows and
 * holds the unloading times until they are copied onto the ticket. Next runs the PIN flow, and
 * only a successful entry reaches the submission page, which saves the ticket and then sends the
 * documents in their MustBeSentFirst order.
 */
using SelveVia;
using SelveVia.ErrorHandling;
using SelveVia.Flows;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.Pages;
using SelveVia.ViewModels;
using SelveVia.ViewModels.DocumentSubmission;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WaterTicket.DataAccess;
using WaterTicket.Pages;
using WaterTicket.Printing;
using WaterTicket.Remote;
using Xamarin.Forms;

namespace WaterTicket.Flows
{
    /// <summary>
    /// Adds a delivery ticket to a saved water ticket. The delivery ticket page starts at the
    /// water ticket's destination, which the driver agrees with or changes; tapping its rows
    /// enters heights or volume, seals, the unloading times and a comment. Next asks for the PIN
    /// and opens the submission page, where the delivery ticket is saved and sent, after the water
    /// ticket when that is not sent yet.
    /// </summary>
    public class WaterDeliveryTicketFlow : FlowBase
    {
        /// <summary>
        /// Only the reference is kept, not the model, so the WaterTicket property finds the ticket
        /// again on every use.
        /// </summary>
        private readonly TicketReference ticketReference;

        /// <summary>
        /// Created in InitializeDeliveryTicket and changed by every sub-flow handler. It joins the
        /// water ticket's DeliveryTickets only in AddAndSaveDeliveryTicket, so until then it exists
        /// only in this flow.
        /// </summary>
        private WaterDeliveryTicket deliveryTicket;

        /// <summary>
        /// Stays null until GoToDeliveryTicketPage runs, so RefreshMainPage and the destination
        /// handlers must not be reached before the page is shown.
        /// </summary>
        private WaterTicketDetailsPageViewModel mainViewModel;

        /// <summary>
        /// Looked up on every use, so it is the ticket as stored now; null when the reference no
        /// longer matches a ticket.
        /// </summary>
        private WaterTicketModel WaterTicket => Container.Get<LocalDataWater>().UserCreatedData.GetAllWaterTicketsRecursively()
            .FirstOrDefault(item => ticketReference.Matches(item));

        /// <summary>
        /// The ticket a split water ticket was split from; null for any other ticket.
        /// </summary>
        private WaterTicketModel ParentOfWaterTicket => Container.Get<LocalDataWater>().UserCreatedData.WaterTickets
            .FirstOrDefault(item => item.Children.Contains(WaterTicket));

        /// <summary>
        /// The timer starts at construction time and is later handed to the destination and
        /// height/seal flows, so every flow records into the same set of times.
        /// </summary>
        public WaterDeliveryTicketFlow(TicketReference ticketReference) : base(true)
        {
            this.ticketReference = ticketReference;
            TimerViewModel = new TimerViewModel(DateTime.UtcNow);
        }

        public async Task StartFlow()
        {
            TrackMethod();

            var waterTicket = WaterTicket;
            // Null when no stored ticket matches the reference; the flow then only shows the
            // message and pushes no page.
            if (waterTicket == null)
            {
                await Popup.ShowMessage(Strings.Get("T_ErrorFindingTicket_ViewTickets"));
                return;
            }

            // Must run before the page is built, since GetTableForDeliveryTicket reads
            // deliveryTicket.
            InitializeDeliveryTicket(waterTicket);
            await GoToDeliveryTicketPage();
        }

        private void InitializeDeliveryTicket(WaterTicketModel waterTicket)
        {
            // The load is expected where the water ticket says it goes; unloading starts now.
            deliveryTicket = new WaterDeliveryTicket
            {
                CreatorUserId = Container.Get<IPinLoginManager>().User.UserServerId.ToString(),
                VolumeOrHeightEntered = waterTicket.VolumeOrHeightEntered,
                DestinationLocationType = waterTicket.DestinationLocationType,
                DestinationTankId = waterTicket.DestinationTankId,
                DeliveryLocationNumber = waterTicket.DeliveryLocationNumber,
            };

            // A new Destination holding the two fields is created, so the delivery ticket does not
            // share the water ticket's Destination object; when the water ticket has none, the
            // delivery ticket's Destination is left as the initializer made it.
            if (waterTicket.Destination != null)
            {
                deliveryTicket.Destination = new Destination
                {
                    DestinationDesc = waterTicket.Destination.DestinationDesc,
                    FacilityOperator = waterTicket.Destination.FacilityOperator,
                };
            }

            // The start time is recorded in TimerViewModel first and read back from it, so the
            // time shown later in EditUnloadingTime is the same value stored on the ticket.
            TimerViewModel.AddOrUpdate(TimedEventType.StartUnloading);
            deliveryTicket.StartUnloadingTimeUtc = GetRecordedTimeUtc(TimedEventType.StartUnloading);
        }

        #region Delivery ticket page

        private async Task GoToDeliveryTicketPage()
        {
            // The status starts at Neither; HandleAgreeWithDestination sets Agree, and a finished
            // destination flow sets Disagree.
            mainViewModel = new WaterTicketDetailsPageViewModel
            {
                CanEdit = true,
                ShowNextButton = true,
                CanEditCurrentTicketImages = true,
                DestinationAgreementStatus = DestinationAgreementStatus.Neither,
            };
            // The page holds exactly one table, and RefreshMainPage replaces it at index 0.
            mainViewModel.TablesInSplit.Add(GetTableForDeliveryTicket());
            mainViewModel.CurrentTableIndex = 0;

            // No cells are disabled on this page.
            var page = new DeliveryTicketCreateEditPage(new List<string>())
            {
                BindingContext = mainViewModel
            };
            page.AgreeWithDestinationClicked += HandleAgreeWithDestination;
            page.DisagreeWithDestinationClicked += GoToDestinationFlow;
            page.DestinationClicked += GoToDestinationFlow;
            page.HeightsClicked += () => GoToHeightSealsFlow(EnterVolumeOrGaugeHeight.GaugeHeight);
            page.VolumeClicked += () => GoToHeightSealsFlow(EnterVolumeOrGaugeHeight.EnterVolume);
            // Seals reuse the current mode instead of switching it. For example, a ticket seeded
            // with GaugeHeight stays GaugeHeight after only seals are edited, so
            // HandleHeightSealsFlowFinished keeps its heights.
            page.SealsClicked += () => GoToHeightSealsFlow(deliveryTicket.VolumeOrHeightEntered);
            page.StartTimeClicked += () => EditUnloadingTime(TimedEventType.StartUnloading);
            page.EndTimeClicked += () => EditUnloadingTime(TimedEventType.StopUnloading);
            page.CommentsClicked += GoToCommentsPage;
            page.AddImageClicked += GoToAddImage;
            // Removing an image refreshes the page, which rebuilds TicketImages from
            // AssociatedImages.
            page.XButtonClicked += image =>
            {
                deliveryTicket.AssociatedImages.Remove(image);
                RefreshMainPage();
                return Task.CompletedTask;
            };
            page.NextClicked += HandleDeliveryTicketNext;

            await PushPageAsync(page);
        }

        private SelveVia.Printing.Table GetTableForDeliveryTicket()
        {
            var table = new SelveVia.Printing.Table();
            // A fresh table is built on each call, and WaterTicket is looked up again here, so the
            // row reflects the ticket as stored now.
            WaterTicketTablePrintBuilder.AddDeliveryTicket(GetTableParameters(), deliveryTicket, WaterTicket, table);
            return table;
        }

        private static WaterTicketTablePrintBuilder.GetTableParameters GetTableParameters()
        {
            // A new parameter object is returned on each call; the page, the refresh and the
            // details view all render with the same inline delivery-ticket mode.
            return new WaterTicketTablePrintBuilder.GetTableParameters
            {
                IncludeAdditionalCommentsBlock = false,
                IncludeCopyInfoAtTop = false,
                VoidedTicket = null,
                DeliveryTicketDisplayMode = IxleRia.Printing.DisplayMode.Inline
            };
        }

        /// <summary>
        /// Replacing the table redraws the page with the delivery ticket's current values.
        /// </summary>
        private void RefreshMainPage()
        {
            mainViewModel.TablesInSplit[0] = GetTableForDeliveryTicket();
            // Clearing before re-adding makes removed images disappear and keeps the others from
            // appearing twice.
            mainViewModel.TicketImages.Clear();
            foreach (var image in deliveryTicket.AssociatedImages)
            {
                mainViewModel.TicketImages.Add(image);
            }
        }

        private async Task PopBackToMainPage()
        {
            // Pops whatever pages a sub-flow pushed until the delivery ticket page is on top, then
            // redraws it with the values the sub-flow wrote.
            await PopBackToLast<DeliveryTicketCreateEditPage>();
            RefreshMainPage();
        }

        #endregion

        #region Destination

        private Task HandleAgreeWithDestination()
        {
            // Agreeing only changes the status; the destination copied from the water ticket stays
            // on the delivery ticket.
            mainViewModel.DestinationAgreementStatus = DestinationAgreementStatus.Agree;
            return Task.CompletedTask;
        }

        private async Task GoToDestinationFlow()
        {
            var waterTicket = WaterTicket;
            var finder = Container.Get<IFinder>();
            // Destinations are offered as for the water ticket: those of its source well's
            // producer and of its trucking company.
            var producerId = finder.GetWellByKey(waterTicket.SourceWellId)?.CompanyId ?? 0;
            var truckingCompanyId = waterTicket.PrimaryTruckingCompanyId ?? 0;

            var viewModel = new WaterTicketDestinationPageViewModel();
            DestinationFlowWater.FillWithDestinations(viewModel, producerId, truckingCompanyId);
            // The view model is prefilled from the delivery ticket, so reopening the flow shows
            // the destination chosen before.
            viewModel.SetFrom(deliveryTicket, null);
            viewModel.FlowPageTitle = Strings.Get("T_WaterDeliveryTicketTitle_WaterDeliveryTicket");

            var flow = new DestinationFlowWater(viewModel, producerId, truckingCompanyId);
            flow.TimerViewModel = TimerViewModel;
            flow.Finished += async () =>
            {
                // Both the disagree button and a tap on the destination row lead here, so either
                // path marks the status Disagree once the flow finishes.
                DestinationFlowWater.ApplyVmToModel(viewModel, flow.DisagreementComment, deliveryTicket);
                mainViewModel.DestinationAgreementStatus = DestinationAgreementStatus.Disagree;
                await PopBackToMainPage();
            };

            await flow.Start();
        }

        #endregion

        #region Heights, volume and seals

        private async Task GoToHeightSealsFlow(EnterVolumeOrGaugeHeight volumeOrHeight)
        {
            var waterTicket = WaterTicket;
            // The mode is stored before the flow starts because HandleHeightSealsFlowFinished
            // reads it from the ticket to decide which values to keep.
            deliveryTicket.VolumeOrHeightEntered = volumeOrHeight;

            var productType = Container.Get<IFinder>().GetProductTypeById(waterTicket.ProductTypeId);
            var flow = new HeightSealsCombinedFlowWater(volumeOrHeight, new HeightSealsPageViewModel(), ColorCutRequirement.Required)
            {
                HaulingWaterOrOil = productType?.HasGrindoutOnWaterTicket() ?? false ? WaterOrOil.Water : WaterOrOil.Oil,
                LoadingOrDelivery = LoadingOrDelivering.Delivering,
                TimerViewModel = TimerViewModel,
            };
            // The handler receives the flow itself so it can read the seals and the entered values
            // from it.
            flow.NextClicked += () => HandleHeightSealsFlowFinished(flow);

            // The water ticket's configuration decides which values are asked for; a ticket
            // without a known configuration gets the flow without one.
            var configuration = Container.Get<IFinder>().GetExpenseTicketConfigurationByid(waterTicket.ExpenseTicketConfigurationId);
            if (configuration != null)
            {
                await flow.StartFlow(UserRole.WaterTrucker, deliveryTicket, configuration);
            }
            else
            {
                // The cast selects the StartFlow overload that takes a GaugerTicketModelBase,
                // passing no configuration.
                await flow.StartFlow(UserRole.WaterTrucker, deliveryTicket, (GaugerTicketModelBase)null);
            }
        }

        private async Task HandleHeightSealsFlowFinished(HeightSealsCombinedFlowWater flow)
        {
            // Seals are replaced as a whole, so editing twice does not add them twice.
            deliveryTicket.StartingValveSeals.Clear();
            // Only seals marked as starting or ending are kept; a seal that is neither is not
            // copied onto the ticket.
            deliveryTicket.StartingValveSeals.AddRange(flow.AllSeals.Where(item => item.IsSealStarting()));
            deliveryTicket.EndingValveSeals.Clear();
            deliveryTicket.EndingValveSeals.AddRange(flow.AllSeals.Where(item => item.IsSealEnding()));

            // One kind of measurement is kept: heights clear the volume and a volume clears the
            // heights.
            var heights = flow.HeightSealsMainPageViewModel.HeightInformationStackViewModel;
            // For example, after the heights row sets GaugeHeight, the four heights are copied and
            // TruckMeterVolume becomes null; after the volume row, the heights are nulled and the
            // manually entered volume is stored.
            if (deliveryTicket.VolumeOrHeightEntered == EnterVolumeOrGaugeHeight.GaugeHeight)
            {
                deliveryTicket.OpeningTankHeightInches = heights.OpeningTankHeightInches;
                deliveryTicket.OpeningColorCutHeightInches = heights.OpeningColorCutHeightInches;
                deliveryTicket.ClosingTankHeightInches = heights.ClosingTankHeightInches;
                deliveryTicket.ClosingColorCutHeightInches = heights.ClosingColorCutHeightInches;
                deliveryTicket.TruckMeterVolume = null;
            }
            else
            {
                deliveryTicket.OpeningTankHeightInches = null;
                deliveryTicket.OpeningColorCutHeightInches = null;
                deliveryTicket.ClosingTankHeightInches = null;
                deliveryTicket.ClosingColorCutHeightInches = null;
                deliveryTicket.TruckMeterVolume = flow.HeightSealsMainPageViewModel.ManuallyEnteredWaterVolume;
            }

            // All of the flow's pages are popped before the refresh, so the updated table is drawn
            // on the delivery ticket page.
            await flow.PopAllFlowPages();
            RefreshMainPage();
        }

        #endregion

        #region Unloading times and comment

        private async Task EditUnloadingTime(TimedEventType eventType)
        {
            // A time not recorded yet starts at now and is then edited.
            if (GetRecordedTimeUtc(eventType) == null)
            {
                TimerViewModel.AddOrUpdate(eventType);
            }

            // The entry was either recorded earlier or just added above, so First finds it.
            var recordedTime = TimerViewModel.RecordedTimes.First(item => item.EventType == eventType);
            await ShowTimeEntryForEvent(recordedTime, () =>
            {
                // Both times are copied on every edit, so the ticket always matches TimerViewModel
                // even for the time that was not edited.
                ApplyUnloadingTimes();
                RefreshMainPage();
                return Task.CompletedTask;
            });
        }

        private void ApplyUnloadingTimes()
        {
            deliveryTicket.StartUnloadingTimeUtc = GetRecordedTimeUtc(TimedEventType.StartUnloading);
            deliveryTicket.StopUnloadingTimeUtc = GetRecordedTimeUtc(TimedEventType.StopUnloading);
        }

        private DateTime? GetRecordedTimeUtc(TimedEventType eventType)
        {
            // Returns null when no time of that type has been recorded; when there are several,
            // the first one wins.
            return TimerViewModel.RecordedTimes.FirstOrDefault(item => item.EventType == eventType)?.EventTimeUtc;
        }

        private async Task GoToCommentsPage()
        {
            var viewModel = new CommentViewModel
            {
                Comment = deliveryTicket.Comments
            };
            var page = new EditorFlowPage
            {
                Title = Strings.Get("T_CommentsTitle_Comments"),
                Message = Strings.Get("T_EnterCommentsLabel_Comments"),
                BindingContext = viewModel
            };
            // Comments change only on Next; leaving the page any other way keeps the old comment.
            page.NextClicked += async () =>
            {
                deliveryTicket.Comments = viewModel.Comment;
                await PopBackToMainPage();
            };

            await PushPageAsync(page);
        }

        private async Task GoToAddImage()
        {
            var flow = new CameraFlow(deliveryTicket);
            // The camera flow attaches images to deliveryTicket, and the refresh afterwards shows
            // them.
            flow.AfterFlowFinished = RefreshMainPage;
            await flow.StartFlow();
        }

        #endregion

        #region PIN, saving and sending

        private async Task HandleDeliveryTicketNext()
        {
            // Unloading ends when the driver moves on, unless an end time was entered.
            if (GetRecordedTimeUtc(TimedEventType.StopUnloading) == null)
            {
                // For example, a driver who never opened the end-time row gets the moment Next was
                // tapped as the stop time; an end time entered earlier is kept.
                TimerViewModel.AddOrUpdate(TimedEventType.StopUnloading);
            }

            // The times are copied before the PIN, so the ticket being saved carries both.
            ApplyUnloadingTimes();

            var flow = new SubmissionCredentialsEntryFlowBase
            {
                TicketType = Strings.Get("T_Title_DeliveryTicket"),
                PageTitle = Strings.Get("T_WaterDeliveryTicketTitle_WaterDeliveryTicket"),
            };
            // The submission page opens only after credentials are accepted.
            flow.SuccessfulCredentialsEntered = GoToSubmissionPage;

            await flow.StartFlow();
        }

        private async Task GoToSubmissionPage()
        {
            // Both tickets are looked up again, so any that were sent earlier are not sent again.
            var waterTicket = WaterTicket;
            var parentTicket = ParentOfWaterTicket;
            var viewModel = new MultipleDocumentSubmissionViewModel();

            // The delivery ticket names its water ticket's number, so an unsent water ticket (and
            // the ticket it was split from) is sent first.
            DocumentSubmissionViewModel parentDocument = null;
            if (parentTicket != null && !parentTicket.IsSent)
            {
                parentDocument = CreateWaterTicketDocument(parentTicket, null, null);
                viewModel.Documents.Add(parentDocument);
            }

            DocumentSubmissionViewModel waterTicketDocument = null;
            if (!waterTicket.IsSent)
            {
                // The parent document is this document's prerequisite; it is null when there is no
                // parent or the parent was already sent, and then nothing has to go first.
                waterTicketDocument = CreateWaterTicketDocument(waterTicket, parentTicket, parentDocument);
                viewModel.Documents.Add(waterTicketDocument);
            }

            var deliveryDocument = new WaterDeliveryTicketSubmissionViewModel
            {
                WaterDeliveryTicket = deliveryTicket,
                MustBeSentFirst = waterTicketDocument,
            };
            // SelveViaTicketNumber is read when the send runs, not when the lambda is made, so a
            // number assigned by sending the water ticket first is the one used.
            deliveryDocument.SendingFunc = () => SendAndSave(() => Container.Get<TicketSenderWater>().SendDeliveryTicket(deliveryTicket, waterTicket.SelveViaTicketNumber));
            viewModel.Documents.Add(deliveryDocument);

            var page = new WaterDeliveryTicketSubmissionPage
            {
                BindingContext = viewModel
            };
            page.NextClicked += ExitFlow;
            page.ViewTicketClicked += ShowTicketDetails;
            page.PrintTicketClicked += HandlePrintTicketClicked;

            // The page shows first, so the driver sees the documents while the ticket is saved;
            // nothing is sent when the save fails.
            await PushPageAsync(page);
            // The delivery ticket is added to the water ticket and saved here, after the page is
            // already showing.
            var response = await AddAndSaveDeliveryTicket(waterTicket);
            if (response.Succeeded)
            {
                await viewModel.BeginSending();
            }
        }

        private WaterTicketSubmissionViewModel CreateWaterTicketDocument(WaterTicketModel ticket, WaterTicketModel parentTicket, DocumentSubmissionViewModel mustBeSentFirst)
        {
            var document = new WaterTicketSubmissionViewModel
            {
                WaterTicket = ticket,
                MustBeSentFirst = mustBeSentFirst,
            };
            // The parent is passed along so a split ticket is sent with reference to the ticket it
            // came from.
            document.SendingFunc = () => SendAndSave(() => Container.Get<TicketSenderWater>().SendTicketAsync(ticket, parentTicket, CancellationToken.None));
            return document;
        }

        /// <summary>
        /// A successful send changes the ticket (its number and sent state), so the driver's data
        /// is saved after it.
        /// </summary>
        private async Task<GeneralNetworkResponse> SendAndSave(Func<Task<GeneralNetworkResponse>> send)
        {
            var response = await send();
            // A failed send leaves the stored data unsaved and returns the response as it is, so
            // the submission view model sees the failure.
            if (response.Succeeded)
            {
                await Container.Get<LocalDataWater>().SaveUserCreatedData();
            }

            return response;
        }

        private async Task<GeneralResponse> AddAndSaveDeliveryTicket(WaterTicketModel waterTicket)
        {
            // The save time and the name snapshot are set before the ticket joins the water
            // ticket, so the saved copy contains them.
            deliveryTicket.SaveTimeUtc = DateTime.UtcNow;
            CreateAssetSnapShotForDeliveryTicket();
            waterTicket.DeliveryTickets.Add(deliveryTicket);

            var response = await Container.Get<LocalDataWater>().SaveUserCreatedData();
            if (!response.Succeeded)
            {
                // The message is shown here, and the failed response makes GoToSubmissionPage skip
                // sending.
                await Popup.ShowMessage(response.Message);
            }

            return response;
        }

        /// <summary>
        /// Names of the destination as they are now, so the delivery ticket still reads correctly
        /// after a sync drops or renames them.
        /// </summary>
        private void CreateAssetSnapShotForDeliveryTicket()
        {
            var finder = Container.Get<IFinder>();
            // Missing ids or tanks yield null through the `?.` chains, leaving the matching
            // snapshot names null instead of throwing.
            var destinationTank = finder.GetTankByKey(deliveryTicket.DestinationTankId);
            var deliveryLocation = finder.GetWaterTicketDeliveryLocation(deliveryTicket.DeliveryLocationNumber);

            deliveryTicket.AssetSnapShot = new AssetNameSnapshot
            {
                DestinationTankProducerTankNumber = destinationTank?.ProducerId,
                DestinationTankCapacityDescription = finder.GetTankTypeByKey(destinationTank?.TankTypeId)?.TankDescription,
                DestinationLeasePadName = finder.GetWellByKey(destinationTank?.WellId)?.Name,
                DestinationFacilityOperator = deliveryLocation?.FacilityOperator,
                DestinationFacilityName = deliveryLocation?.FacilityName,
            };
        }

        #endregion

        #region After sending

        private async Task ShowTicketDetails()
        {
            var waterTicket = WaterTicket;
            var viewModel = new WaterTicketDetailsPageViewModel
            {
                IsSent = waterTicket.IsSent,
                CanPrint = true,
                CanViewLoadingTicketImages = true,
            };

            // The water ticket with its delivery tickets below it.
            var table = WaterTicketTablePrintBuilder.GetWaterTicketTable(GetTableParameters(), waterTicket, ParentOfWaterTicket);
            // The list includes the delivery ticket just saved, since AddAndSaveDeliveryTicket
            // added it; a gap separates each delivery ticket from the one above.
            foreach (var item in waterTicket.DeliveryTickets)
            {
                table.AddGap(false);
                WaterTicketTablePrintBuilder.AddDeliveryTicket(GetTableParameters(), item, waterTicket, table);
            }

            viewModel.TablesInSplit.Add(table);
            viewModel.CurrentTableIndex = 0;
            // Only the water ticket's own images are listed here, not those of its delivery
            // tickets.
            foreach (var image in waterTicket.AssociatedImages)
            {
                viewModel.TicketImages.Add(image);
            }

            var page = new WaterTicketDetailsPage(new List<string>())
            {
                Title = Strings.Get("T_TicketDetailsTitle_ViewTickets"),
                BindingContext = viewModel
            };
            page.PrintClicked += HandlePrintTicketClicked;

            await PushPageAsync(page);
        }

        private async Task HandlePrintTicketClicked()
        {
            // The ticket and its parent are looked up at print time, so the printed copy reflects
            // the sent state.
            await new PrintWaterTicketFlow(WaterTicket, ParentOfWaterTicket).StartFlow();
        }

        #endregion
    }
}
