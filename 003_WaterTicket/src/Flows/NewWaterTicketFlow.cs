/*
 * Walks a water ticket through the steps after truck and trailer entry, writing each answer into
 * currentTicket as it goes: optional grindout, the accept or reject question, a broken-seal
 * question for rejected tanks, choosing how volume is measured, the combined height and seals
 * flow, the destination, comments, witness details and the paper ticket number. Each step is a
 * chain: a Decide method picks a branch, a GoTo method opens a page, popup or sub-flow, a Handle
 * method copies the result into the ticket, and a ProceedAfter method calls the next Decide. The
 * branches depend on currentConfiguration flags, currentTicket.IsRejected and the
 * rejectedTicketHasBrokenSeals field, so a later step relies on values set by an earlier one.
 * Several GoTo methods take an optional callback that replaces the default continuation, so a
 * caller can reuse one step without moving on to the rest of the chain.
 */
using SelveVia;
using SelveVia.Dto;
using SelveVia.Enums;
using SelveVia.Flows;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.ViewModels;
using SelveVia.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using WaterTicket.ViewModels;
using WaterTicket.Pages;
using Xamarin.Forms;
using IxleRia;
using System.Threading.Tasks;
using IxleRia.FlowModel;
using IxleRia.Flows;

namespace WaterTicket.Flows
{
    public partial class NewWaterTicketFlow : FlowBase
    {
        /// <summary>
        /// Clears truck and trailer values first so nothing stale survives a hidden section or a
        /// changed selection. A selected TruckModel supplies both number and id. A ManualTruck
        /// supplies only the typed number, so TruckId stays null. Trailer text is kept only when
        /// the trailer section is shown.
        /// </summary>
        private void ApplyTruckAndTrailerNumbersViewModel(TruckAndTrailerNumbersViewModel viewModel)
        {
            currentTicket.TruckNumber = null;
            currentTicket.TruckId = null;
            currentTicket.TrailerNumber = null;

            if (viewModel.SelectedItem != null && viewModel.ShowTruckUi)
            {
                if (viewModel.SelectedItem is TruckModel model)
                {
                    currentTicket.TruckNumber = model.TruckNumber;
                    currentTicket.TruckId = model.TruckId;
                }
                else if (viewModel.SelectedItem is ManualTruck)
                {
                    currentTicket.TruckNumber = viewModel.TruckNumber;
                }
            }
            
            if (viewModel.ShowTrailerUi)
            {
                currentTicket.TrailerNumber = viewModel.TrailerNumber;
            }
        }

        /// <summary>
        /// Entry point into this chain once truck and trailer numbers have been applied.
        /// </summary>
        private async Task ProceedAfterTruckAndTrailerNumbers()
        {
            await DecideOnGrindout();
        }

        private async Task DecideOnGrindout()
        {
            // The lookup result is used directly, so ProductTypeId must resolve to a known product
            // type.
            var productType = Container.Get<IFinder>().GetProductTypeById(currentTicket.ProductTypeId);
            if (productType.HasGrindoutOnWaterTicket())
            {
                await GoToGrindout();
            }
            else
            {
                await ProceedAfterGrindout();
            }
        }

        private async Task GoToGrindout(Func<ObsBswViewModel, Task> nextClickFunc = null)
        {
            // IsSplit is true only for a ticket created from a parent ticket reference.
            var grindOutFlowModel = new GrindOutFlowModel
            {
                GaugedTicket = currentTicket, TicketTypeTitleText = TicketTypeTitleText, AssociatedGaugerData = null, SelectedTruckMeter = null, IsSplit = parentTicketReference != null
            };
            
            var flow = new GrindOutFlow(grindOutFlowModel);
            // The BSW page is set up with every value optional, accept and reject hidden, and
            // crude type and depth hidden. Accepting or rejecting the tank is asked afterwards by
            // AskIfTankIsAccepted.
            flow.BswPercentageValidationStyle = BswPercentageValidationStyle.Validation;
            flow.BswValues.CanUserAcceptAndReject = false;
            flow.BswValues.ForceAllAsOptional = true;
            flow.BswValues.IsCrudeTypeVisible = false;
            flow.BswValues.IsDepthUiVisible = false;
            flow.TimerViewModel = TimerViewModel;
            // With no callback, Next stores the BSW values on the ticket and moves on to the tank
            // question. A callback replaces that continuation completely.
            if (nextClickFunc == null)
            {
                flow.NextClicked += () => HandleGrindoutFlowProceed(flow.BswValues);
            }
            else
            {
                flow.NextClicked += () => nextClickFunc.Invoke(flow.BswValues);
            }

            await flow.StartFlow(GrindOutFlow.StartLocation.GrindOutPage);
        }

        private async Task HandleGrindoutFlowProceed(ObsBswViewModel viewModel)
        {
            // Runs only after a grindout. When DecideOnGrindout skips grindout, ValidTank keeps
            // whatever value it already had.
            currentTicket.ValidTank = viewModel.ToModel();
            await ProceedAfterGrindout();
        }

        private async Task ProceedAfterGrindout()
        {
            await AskIfTankIsAccepted();
        }

        /// <summary>
        /// Two-stage question. Yes accepts the tank. No asks for confirmation, where yes rejects
        /// the tank and no calls HandleDeclineRejectTank. That call only clears the list selection
        /// and starts no further step, so the driver stays on the current page.
        /// </summary>
        private async Task AskIfTankIsAccepted()
        {
            async Task DeclineAction()
            {
                var message = Strings.Get("T_RejectTankLoad_AcceptRejectPopup");
                await Popup.ShowYesNoMessage(message, HandleRejectTank, HandleDeclineRejectTank);
            }

            var walkTankMessage = Strings.Get("T_GoodToHaul_AcceptRejectPopup");
            await Popup.ShowYesNoMessage(walkTankMessage, HandleAcceptTank, DeclineAction);
        }

        private async Task HandleAcceptTank()
        {
            currentTicket.IsRejected = false;
            // Resets the flag in case the tank was rejected earlier, so a later return to the
            // rejected branch starts from false.
            rejectedTicketHasBrokenSeals = false;
            
            await ProceedAfterTank();
        }

        private async Task HandleRejectTank()
        {
            currentTicket.IsRejected = true;
            // Measurements, seals and destination are wiped before the seal question, so anything
            // recorded for a rejected tank must be entered again afterwards.
            ClearDataForRejectedTicket(currentTicket);
            await DecideAskIfRejectedTankHasBrokenSeals();
        }

        //the state should be returned to something similar before the rejection initiation
        private Task HandleDeclineRejectTank()
        {
            // Only a FilterableListViewPage on top of the stack has its selection cleared. Any
            // other page is left as it is.
            var lastPage = Container.Get<INavigation>().NavigationStack.LastOrDefault() as FilterableListViewPage;
            lastPage?.ClearSelection();
            return Task.CompletedTask;
        }
        
        //we can skip this question if no seals are even necessary anyway
        private async Task DecideAskIfRejectedTankHasBrokenSeals()
        {
            // When SealsFlags is None the question is skipped. The flag stays false from
            // ClearDataForRejectedTicket, so DecideHeightSealsCombinedFlow then skips the combined
            // flow for this rejected ticket.
            if (currentConfiguration.SealsFlags != AvailableRequiredFlags.None)
            {
                await AskIfRejectedTankHasBrokenSeals();
            }
            else
            {
                await DecideHeightSealsCombinedFlow();
            }
        }

        private async Task AskIfRejectedTankHasBrokenSeals()
        {
            var message = "Has the tank seal been broken?";
            // A broken seal sends the rejected ticket through volume measurement and the seals
            // flow. An intact seal skips both.
            async Task YesAction()
            {
                rejectedTicketHasBrokenSeals = true;
                await DecideAskGaugeVolume();
            }

            async Task NoAction()
            {
                rejectedTicketHasBrokenSeals = false;
                await DecideHeightSealsCombinedFlow();
            }

            await Popup.ShowYesNoMessage(message, YesAction, NoAction);
        }

        /// <summary>
        /// Clears seals, tank and color cut heights, truck volume and all destination values, sets
        /// the location type to NoDestination and removes the delivery location disagreement
        /// comment, leaving a rejected ticket with no measurement or destination data.
        /// </summary>
        private void ClearDataForRejectedTicket(WaterTicketModel model)
        {
            model.StartingValveSeals.Clear();
            model.EndingValveSeals.Clear();
            model.OpeningTankHeightInches = null;
            model.ClosingTankHeightInches = null;
            model.OpeningColorCutHeightInches = null;
            model.ClosingColorCutHeightInches = null;
            model.TruckMeterVolume = null;
            DestinationFlowWater.ResetAllDestinationValues(model);
            model.DestinationLocationType = ExpenseTicketLocationType.NoDestination;
            rejectedTicketHasBrokenSeals = false;
            
            RemoveAllDisagreementCommentsForRejectedTicket();
        }

        private void RemoveAllDisagreementCommentsForRejectedTicket()
        {
            DestinationFlowWater.RemoveDeliveryLocationDisagreementComment(currentTicket);
        }

        private async Task ProceedAfterTank()
        {
            await DecideAskGaugeVolume();
        }

        private async Task DecideAskGaugeVolume()
        {
            // Needs at least one volume measurement flag. With flags None the mode is ignored and
            // VolumeOrHeightEntered keeps its current value.
            var hasGaugingStuff = currentConfiguration.VolumeMeasurementFlags != AvailableRequiredFlags.None;
            // DriverChoice opens a page to choose, HeightMeasurements and TruckVolume pick gauge
            // height or entered volume without asking, and any other mode skips the choice.
            if (currentConfiguration.VolumeMeasurementMode == VolumeMeasurementMode.DriverChoice && hasGaugingStuff)
            {
                await GoToAskGaugeVolumePage();
            }
            else if (hasGaugingStuff && currentConfiguration.VolumeMeasurementMode == VolumeMeasurementMode.HeightMeasurements)
            {
                await HandleSelectToGaugeHeight();
            }
            else if (hasGaugingStuff && currentConfiguration.VolumeMeasurementMode == VolumeMeasurementMode.TruckVolume)
            {
                await HandleSelectToEnterVolume();
            }
            else
            {
                await ProceedAfterAskGaugeVolume();
            }
        }

        private async Task GoToAskGaugeVolumePage()
        {
            var viewModel = new GaugeOrVolumeViewModel();
            // The no-measurement option is offered only for rejected tickets.
            viewModel.ShowNoVolumeMeasurementButton = currentTicket.IsRejected;
            var page = new GaugeOrVolumePage {BindingContext = viewModel};
            // Each of the three buttons records its choice and then continues to
            // DecideHeightSealsCombinedFlow.
            page.EnterVolumeClicked += HandleSelectToEnterVolume;
            page.GaugeHeightClicked += HandleSelectToGaugeHeight;
            page.NoVolumeMeasurementClicked += HandleSelectNoVolumeMeasurement;
            await PushPageAsync(page);
        }

        private async Task HandleSelectToEnterVolume()
        {
            SetEnterVolumeOrGaugeHeight(EnterVolumeOrGaugeHeight.EnterVolume);
            await ProceedAfterAskGaugeVolume();
        }

        private async Task HandleSelectToGaugeHeight()
        {
            SetEnterVolumeOrGaugeHeight(EnterVolumeOrGaugeHeight.GaugeHeight);
            await ProceedAfterAskGaugeVolume();
        }

        private async Task HandleSelectNoVolumeMeasurement()
        {
            SetEnterVolumeOrGaugeHeight(EnterVolumeOrGaugeHeight.Neither);
            await ProceedAfterAskGaugeVolume();
        }

        /// <summary>
        /// Changing the measurement method wipes all heights and the truck volume, while choosing
        /// the same method again keeps them. For example, switching from GaugeHeight with an
        /// opening height already entered to EnterVolume sets that height to null.
        /// </summary>
        private void SetEnterVolumeOrGaugeHeight(EnterVolumeOrGaugeHeight newVolumeOrGaugeHeight)
        {
            if (currentTicket.VolumeOrHeightEntered != newVolumeOrGaugeHeight)
            {
                currentTicket.OpeningTankHeightInches = null;
                currentTicket.OpeningColorCutHeightInches = null;
                currentTicket.ClosingTankHeightInches = null;
                currentTicket.ClosingColorCutHeightInches = null;
                currentTicket.TruckMeterVolume = null;
            }

            currentTicket.VolumeOrHeightEntered = newVolumeOrGaugeHeight;
        }

        private async Task ProceedAfterAskGaugeVolume()
        {
            await DecideHeightSealsCombinedFlow();
        }

        private async Task DecideHeightSealsCombinedFlow()
        {
            // Fails with a named exception before any configuration flags are read.
            if (currentConfiguration == null)
            {
                throw new NullReferenceException(nameof(currentConfiguration));
            }

            // A rejected ticket enters the flow only if its seal was broken, and any ticket needs
            // volume or seals flags set. Rejected with an intact seal skips it, accepted with
            // SealsFlags set enters it, and accepted with both flags None skips it.
            if ((rejectedTicketHasBrokenSeals || !currentTicket.IsRejected) &&
                ((currentConfiguration.VolumeMeasurementFlags != AvailableRequiredFlags.None) ||
                (currentConfiguration.SealsFlags != AvailableRequiredFlags.None)))
            {
                await GoToCombinedSealsVolumeFlow();
            }
            else
            {
                await ProceedAfterHeightSealsCombinedFlow();
            }
        }
        
        private async Task GoToCombinedSealsVolumeFlow(Func<HeightSealsCombinedFlowWater, Task> nextClicked = null)
        {
            var volumePageViewModel = new HeightSealsPageViewModel();
            var flow = new HeightSealsCombinedFlowWater(currentTicket.VolumeOrHeightEntered, volumePageViewModel, ColorCutRequirement.Required)
            {
                HaulingWaterOrOil = TicketProductType?.HasGrindoutOnWaterTicket() ?? false ? WaterOrOil.Water : WaterOrOil.Oil,
                LoadRequest = LoadRequest,
                TimerViewModel = TimerViewModel,
            };

            if (nextClicked == null)
            {
                // With no callback, Next copies heights, seals and volume into the ticket and
                // continues to the destination step.
                flow.NextClicked += () => HandleSealsHeightFlowFinished(flow);
            }
            else
            {
                flow.NextClicked += () => nextClicked.Invoke(flow);
            }
            
            await flow.StartFlow(UserRole.WaterTrucker, currentTicket, currentConfiguration);
        }

        private async Task HandleSealsHeightFlowFinished(HeightSealsCombinedFlowBase flow)
        {
            ApplyHeightAndSealsValuesFromFlow(flow);
            await ProceedAfterHeightSealsCombinedFlow();
        }

        private void ApplyHeightAndSealsValuesFromFlow(HeightSealsCombinedFlowBase flow)
        {
            // Seals are split by their starting or ending test. A seal that passes neither is not
            // kept on the ticket.
            currentTicket.StartingValveSeals.Clear();
            currentTicket.StartingValveSeals.AddRange(flow.AllSeals.Where(item => item.IsSealStarting()));
            currentTicket.EndingValveSeals.Clear();
            currentTicket.EndingValveSeals.AddRange(flow.AllSeals.Where(item => item.IsSealEnding()));
            
            // Heights and truck volume are exclusive. Gauging keeps the four heights and nulls the
            // volume, while EnterVolume or Neither keeps the manually entered volume and nulls the
            // heights.
            if (currentTicket.VolumeOrHeightEntered == EnterVolumeOrGaugeHeight.GaugeHeight)
            {
                currentTicket.OpeningTankHeightInches = flow.HeightSealsMainPageViewModel.HeightInformationStackViewModel.OpeningTankHeightInches;
                currentTicket.OpeningColorCutHeightInches = flow.HeightSealsMainPageViewModel.HeightInformationStackViewModel.OpeningColorCutHeightInches;
                currentTicket.ClosingTankHeightInches = flow.HeightSealsMainPageViewModel.HeightInformationStackViewModel.ClosingTankHeightInches;
                currentTicket.ClosingColorCutHeightInches = flow.HeightSealsMainPageViewModel.HeightInformationStackViewModel.ClosingColorCutHeightInches;
                currentTicket.TruckMeterVolume = null;
            }
            else
            {
                currentTicket.OpeningTankHeightInches = null;
                currentTicket.OpeningColorCutHeightInches = null;
                currentTicket.ClosingTankHeightInches = null;
                currentTicket.ClosingColorCutHeightInches = null;
                currentTicket.TruckMeterVolume = flow.HeightSealsMainPageViewModel.ManuallyEnteredWaterVolume;
            }
        }

        private async Task ProceedAfterHeightSealsCombinedFlow()
        {
            await DecideEnterDestination();
        }

        private async Task DecideEnterDestination()
        {
            //REJECTED: no destinations
            if (currentTicket.IsRejected || (currentTicket.ProductTypeId == ProductType.NoProductProductType))
            {
                DestinationFlowWater.ResetAllDestinationValues(currentTicket);
                await ProceedAfterDestination();
                return;
            }

            //if the ticket is a split ticket, we grab the destination info from the source ticket
            if (parentTicketReference != null)
            {
                SetTicketDestinationFromParent();
                await ProceedAfterDestination();
            }
            else
            {
                await GoToDestinationFlow();
            }
        }
        
        private async Task GoToDestinationFlow(Func<DestinationFlowWater, WaterTicketDestinationPageViewModel, Task> nextClicked = null, WaterTicketDestinationPageViewModel viewModel = null)
        {
            // The customer id is the CompanyId of the ticket's source well. A null trucking
            // company id becomes 0.
            var customerId = (int)Container.Get<IFinder>().GetWellByKey(currentTicket.SourceWellId).CompanyId;
            var ticketTruckingCompanyId = currentTicket.PrimaryTruckingCompanyId ?? 0;
            // The destination view model is created and filled once and then kept on
            // ticketViewModel, so returning to this step shows the earlier choices.
            if (ticketViewModel.DestinationViewModel == null)
            {
                ticketViewModel.DestinationViewModel = new WaterTicketDestinationPageViewModel();
                DestinationFlowWater.FillWithDestinations(ticketViewModel.DestinationViewModel, customerId, ticketTruckingCompanyId);
                ticketViewModel.DestinationViewModel.SetFrom(currentTicket, null);
            }
            
            // A view model passed in by the caller is used for the flow and the title, while the
            // option settings below always go to the cached view model.
            if (viewModel == null)
            {
                viewModel = ticketViewModel.DestinationViewModel;
            }

            viewModel.FlowPageTitle = Strings.Get("T_OrderDestination_LoadRequestDetails");
            ticketViewModel.DestinationViewModel.ShowNoDestinationOption = currentTicket.ProductTypeId == ProductType.NoProductProductType;
            // When the no-destination option is hidden, a NoDestination selection falls back to
            // WellSite so that the hidden option cannot stay selected.
            if (!ticketViewModel.DestinationViewModel.ShowNoDestinationOption
                && ticketViewModel.DestinationViewModel.SelectedOption == ExpenseTicketLocationType.NoDestination)
            {
                ticketViewModel.DestinationViewModel.SelectedOption = ExpenseTicketLocationType.WellSite;
            }

            var flow = new DestinationFlowWater(viewModel, customerId, ticketTruckingCompanyId);
            flow.LoadRequest = LoadRequest;
            flow.TimerViewModel = TimerViewModel;
            if (nextClicked == null)
            {
                // With no callback, finishing copies the view model and any disagreement comment
                // into the ticket and continues to comments.
                flow.Finished += () => HandleDestinationFlowFinished(flow, viewModel);
            }
            else
            {
                flow.Finished += () => nextClicked.Invoke(flow, viewModel);
            }

            await flow.Start();
        }
        
        private async Task HandleDestinationFlowFinished(DestinationFlowWater flow, WaterTicketDestinationPageViewModel viewModel)
        {
            DestinationFlowWater.ApplyVmToModel(viewModel, flow.DisagreementComment, currentTicket);
            await ProceedAfterDestination();
        }

        /// <summary>
        /// Changes nothing when the parent ticket cannot be found. A Destination object is created
        /// only when the parent has one. An existing description is kept when the parent has none.
        /// The delivery location number and tank id are copied even when they are null.
        /// </summary>
        private void SetTicketDestinationFromParent()
        {
            var ancestorTicket = GetParentWaterTicketFromReference();
            if (ancestorTicket != null)
            {
                currentTicket.DestinationLocationType = ancestorTicket.DestinationLocationType;
                if (currentTicket.Destination == null && ancestorTicket.Destination != null)
                {
                    currentTicket.Destination = new Destination();
                }

                if (ancestorTicket.Destination != null)
                {
                    currentTicket.Destination.DestinationDesc = ancestorTicket.Destination.DestinationDesc;
                    currentTicket.Destination.FacilityOperator = ancestorTicket.Destination.FacilityOperator;
                }

                currentTicket.DeliveryLocationNumber = ancestorTicket.DeliveryLocationNumber;
                currentTicket.DestinationTankId = ancestorTicket.DestinationTankId;
            }
        }

        private async Task ProceedAfterDestination()
        {
            await DecideOnCommentsPage();
        }

        private async Task DecideOnCommentsPage()
        {
            // Comments are always asked; nothing is checked here.
            await GoToCommentsPage();
        }
        
        private async Task GoToCommentsPage(Func<CommentViewModel, Task> nextClicked = null)
        {
            TrackMethod("GoToCommentsPage");
            var commentViewModel = new CommentViewModel();
            commentViewModel.Comment = currentTicket.Comments;
            // A comment is required only for a rejected ticket. The message uses the
            // comments-required string shown when it is missing.
            commentViewModel.IsRequired = currentTicket.IsRejected;
            commentViewModel.MissingCommentMessage = Strings.Get("T_CommentsRequiredForRejected_Comments");
            var questionPage = new EditorFlowPage();
            if (nextClicked == null)
            {
                // With no callback, Next saves the comment text and moves on to the witness
                // question.
                questionPage.NextClicked += () => HandleCommentsNextClick(commentViewModel);
            }
            else
            {
                questionPage.NextClicked += () => nextClicked.Invoke(commentViewModel);
            }
            
            questionPage.Title = Strings.Get("T_CommentsTitle_Comments");
            questionPage.Message = Strings.Get("T_EnterCommentsLabel_Comments");
            questionPage.BindingContext = commentViewModel;
            await PushPageAsync(questionPage);
        }

        private async Task HandleCommentsNextClick(CommentViewModel commentViewModel)
        {
            currentTicket.Comments = commentViewModel.Comment;
            await AskIfWitnessed();
        }

        private async Task AskIfWitnessed()
        {
            async Task YesAction()
            {
                await GoToWitnessCommentPage();
            }

            async Task NoAction()
            {
                // Answering no clears witness details left from an earlier pass before moving on.
                ClearWitnessValues();
                await ProceedAfterWitness();
            }

            await Popup.ShowYesNoMessage(Strings.Get("T_WasWitnessedQuestion_Comments"), YesAction, NoAction);
        }

        private void ClearWitnessValues()
        {
            currentTicket.WitnessComment = null;
            currentTicket.SendToWitnessEmail = null;
        }

        private async Task GoToWitnessCommentPage(Func<CommentViewModel, Task> overridingAction = null)
        {
            var witnessViewModel = new CommentViewModel();
            // The page starts from any witness comment and email already on the ticket, and the
            // comment is required.
            witnessViewModel.Comment = currentTicket.WitnessComment;
            witnessViewModel.CommentType = CommentType.Witness;
            witnessViewModel.WitnessEmail = currentTicket.SendToWitnessEmail;
            witnessViewModel.IsRequired = true;
            witnessViewModel.MissingCommentMessage = Strings.Get("T_WitnessRequiredMessage_Comments");
            witnessViewModel.WitnessEmailLabel = Strings.Get("T_WitnessEntryLabel_Comments");
            
            Container.Get<IMetricReporting>().TrackMethod(nameof(NewWaterTicketFlow), nameof(GoToWitnessCommentPage));
            var questionPage = new EditorFlowPage(true);
            if (overridingAction == null)
            {
                // With no callback, Next saves the comment and email and moves on to the paper
                // ticket question.
                questionPage.NextClicked += () => HandleWitnessAcceptClick(witnessViewModel);
            }
            else
            {
                questionPage.NextClicked += () => overridingAction.Invoke(witnessViewModel);
            }

            questionPage.Title = Strings.Get("T_WitnessPageTitle_Comments");
            questionPage.Message = Strings.Get("T_WitnessPageLabel_Comments");
            questionPage.BindingContext = witnessViewModel;
            await PushPageAsync(questionPage);
        }

        private async Task HandleWitnessAcceptClick(CommentViewModel viewModel)
        {
            ApplyWitnessCommentViewModel(viewModel);
            await ProceedAfterWitness();
        }

        private void ApplyWitnessCommentViewModel(CommentViewModel viewModel)
        {
            currentTicket.WitnessComment = viewModel.Comment;
            currentTicket.SendToWitnessEmail = viewModel.WitnessEmail;
        }
        
        private async Task ProceedAfterWitness()
        {
            await AskAboutPaperTicketNumber();
        }

        private async Task AskAboutPaperTicketNumber()
        {
            Task YesAction()
            {
                return GoToAddPaperTicketNumberPage();
            }

            // Answering yes opens the entry page, and answering no hands the decision to
            // HandlePaperTicketNumberNo.
            await Popup.ShowYesNoMessage(Strings.Get("T_AskAboutPaperTicketNumber_PaperTicketNumber"), YesAction, HandlePaperTicketNumberNo);
        }

        private async Task GoToAddPaperTicketNumberPage(Action<PaperTicketNumberEditViewModel> nextClicked = null)
        {
            var viewModel = new PaperTicketNumberEditViewModel();
            // Entry is required only in the default chain. A caller that passes its own callback
            // gets an optional field.
            viewModel.IsRequired = nextClicked == null;
            if (currentTicket.PaperTicketNumbers.Any())
            {
                // Only the first stored paper ticket number is pre-filled, even if the ticket
                // holds several.
                viewModel.BarcodeEntryText = currentTicket.PaperTicketNumbers.First().Number;
            }
            TrackMethod("GoToAddPaperTicketNumberPage");
            var page = new PaperTicketNumberPage { BindingContext = viewModel };
            if (nextClicked == null)
            {
                // The default continuation runs inside DoOnce keyed by this method's name. The
                // Next button stays enabled after a click, so repeated taps go through that call.
                nextClicked = async (vm) =>
                {
                    await DoOnce(async () => { await HandleAddPaperTicketNextClick(vm); }, nameof(GoToAddPaperTicketNumberPage));
                };
            }

            // The event arguments are ignored, and the view model captured when the page was built
            // is passed on.
            page.NextClicked += (not, used) =>
            {
                nextClicked.Invoke(viewModel);
            };

            page.DisableNextButtonAfterClick = false;
            await PushPageAsync(page);
        }
        
        private async Task HandleAddPaperTicketNextClick(PaperTicketNumberEditViewModel viewModel)
        {
            // Replaces the stored paper ticket number with the entered one before moving to the
            // following step.
            ReplacePaperTicketNumber(viewModel);
            await ProceedAfterPaperTicketNumber();
        }
    }
}
