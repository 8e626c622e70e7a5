/*
 * Runs the height and color-cut steps of a new water ticket, then the submission screen. Each
 * height handler starts an edit-height sub-flow on a given first page, ending on the closing color
 * cut page when configuration makes it available and on closing height otherwise; when the
 * sub-flow finishes, HandleEditHeight pops it and moves to the AFE/LOE page or straight past it.
 * GoToSubmissionPage numbers the ticket's images and lists the parent ticket, the current ticket
 * and every image as documents to send. It pushes the page, saves the ticket and starts sending
 * only if that save succeeded.
 */
using SelveVia.Flows;
using System.Threading.Tasks;
using WaterTicket.Models;
using Xamarin.Forms;
using WaterTicket.Pages;
using System.Collections.Generic;
using SelveVia.Interfaces;
using SelveVia.Dto;
using SelveVia.Models;
using SelveVia.ViewModels;
using System;
using SelveVia.Managers;
using SelveVia.ErrorHandling;
using SelveVia.Popups;
using SelveVia.ViewModels.DocumentSubmission;
using System.Linq;
using WaterTicket.Remote;
using SelveVia.Utilities;
using SelveVia;

namespace WaterTicket.Flows
{
    public partial class NewWaterTicketFlow : FlowBase
    {
        private async Task HandleEditHeight(EditHeightColorCutFlow flow)
        {
            // Any finish action other than Continue leaves the flow where it is, with nothing
            // popped.
            if (flow.Result.FinishAction != EditHeightFlowResult.AfterFlowAction.Continue)
            {
                return;
            }

            // Pops the sub-flow's page before the next page is pushed or the flow moves on.
            await TryPopAsync();

            if (FlowHelperUtilities.CurrentConfiguration.AfeLoeNumberFlags.IsAvailable())
            {
                await GoToAfeLoePage(true);
            }
            else
            {
                // When LoadRequest is null or its AfeLoe is empty, the ticket keeps its own AfeLoe
                // value.
                if (LoadRequest?.AfeLoe.IsNullOrEmpty() == false)
                {
                    currentTicket.AfeLoe = LoadRequest.AfeLoe;
                }

                await ProceedAfterAfeLoe();
            }
        }

        private async Task HandleAfeLoeOpeningHeight()
        {
            var flow = CreateEditHeightColorCutFlow();
            // End page of the sub-flow; it becomes ClosingColorCut only when configuration reports
            // that flag as available.
            var editHeightFlowPage = EditHeightFlowPage.ClosingHeight;

            if (currentConfiguration?.ClosingColorCutFlags.IsAvailable() == true)
            {
                editHeightFlowPage = EditHeightFlowPage.ClosingColorCut;
            }

            // Without a TicketProductType the color cut requirement falls back to Possible.
            await flow.StartFlow(currentTicket, EditHeightFlowPage.OpeningHeight, TicketProductType?.ColorCutRequirement ?? ColorCutRequirement.Possible, editHeightFlowPage);

            // HandleEditHeight decides the next step once this sub-flow finishes.
            flow.FlowFinished += () => HandleEditHeight(flow);
        }

        private async Task HandleAfterAfeLoeOpeningHeight()
        {
            // Starts on the opening height page with the same end-page choice as
            // HandleAfeLoeOpeningHeight.
            var flow = CreateEditHeightColorCutFlow();
            var editHeightFlowPage = EditHeightFlowPage.ClosingHeight;

            if (currentConfiguration?.ClosingColorCutFlags.IsAvailable() == true)
            {
                editHeightFlowPage = EditHeightFlowPage.ClosingColorCut;
            }

            await flow.StartFlow(currentTicket, EditHeightFlowPage.OpeningHeight, TicketProductType?.ColorCutRequirement ?? ColorCutRequirement.Possible, editHeightFlowPage);

            flow.FlowFinished += () => HandleEditHeight(flow);
        }

        private async Task HandleClosingHeight()
        {
            var flow = CreateEditHeightColorCutFlow();
            var editHeightFlowPage = EditHeightFlowPage.ClosingHeight;

            if (currentConfiguration?.ClosingColorCutFlags.IsAvailable() == true)
            {
                editHeightFlowPage = EditHeightFlowPage.ClosingColorCut;
            }

            // Starts on closing height, so without color cut the sub-flow begins and ends on the
            // same page.
            await flow.StartFlow(currentTicket, EditHeightFlowPage.ClosingHeight, TicketProductType?.ColorCutRequirement ?? ColorCutRequirement.Possible, editHeightFlowPage);

            flow.FlowFinished += () => HandleEditHeight(flow);
        }

        private async Task GoToSubmissionPage()
        {
            // Recorded times can no longer be edited once submission starts.
            TimerViewModel.CanEditTimes = false;
            var viewModel = new WaterTicketSubmissionPageViewModel()
            {
                MainWaterTicket = currentTicket
            };
            if (currentTicket.AssociatedImages.Any())
            {
                // Images are numbered from 1 in list order, so three images get 1, 2 and 3.
                var imageNumber = 1;

                foreach (var image in currentTicket.AssociatedImages)
                {
                    image.AssociatedTicketType = TicketImageModel.TicketTypes.Water;
                    image.TicketImageNumber = imageNumber;
                    imageNumber++;
                }
            }
            WaterTicketSubmissionViewModel parentImageContainerViewModel = null;
            var parentTicket = GetParentWaterTicketFromReference();
            if (parentTicket != null)
            {
                parentImageContainerViewModel = CreateImageListFromWaterTicket(parentTicket);
                // The parent shows as Completed if already sent, otherwise Hold.
                parentImageContainerViewModel.Status = parentTicket?.IsSent == true ? DocumentSubmissionStatus.Completed : DocumentSubmissionStatus.Hold;

                viewModel.Documents.Add(parentImageContainerViewModel);
                FunctionToFillImageContainerViewModels(parentImageContainerViewModel);
            }

            var imageContainerViewModel = CreateImageListFromWaterTicket(currentTicket, parentTicket);

            // Null when there is no parent ticket, so the current ticket then waits on nothing.
            imageContainerViewModel.MustBeSentFirst = parentImageContainerViewModel;

            viewModel.Documents.Add(imageContainerViewModel);
            // Each container's images are added right after it, giving the order parent, parent
            // images, current ticket, current images.
            FunctionToFillImageContainerViewModels(imageContainerViewModel);
            var flowPage = new WaterTicketSubmissionPage()
            {
                BindingContext = viewModel
            };

            flowPage.NextClicked += ExitFlow;
            flowPage.ViewTicketClicked += ShowAfterSendTicketDetails;
            flowPage.AddDeliveryTicketClicked += HandleAddDeliveryTicketClicked;
            flowPage.PrintTicketClicked += HandlePrintTicketClicked;
            flowPage.AddDeliveryCommentClicked += async delegate
            {
                await HandleAddDeliveryComment(viewModel);
            };
            await PushPageAsync(flowPage);
            CreateAssetSnapShotForCurrentTicket();
            CacheAssociatedDocuments();
            // The ticket is saved after the page is shown; if the save fails, no sending begins.
            var response = await AddAndSaveNewTicket();
            if (response.Succeeded)
            {
                await viewModel.BeginSending();
            }

            void FunctionToFillImageContainerViewModels(WaterTicketSubmissionViewModel containerViewModel)
            {
                for (int i = 0; i < containerViewModel.WaterTicket.AssociatedImages.Count; i++)
                {
                    // A copy of the index is captured so each title keeps its own number; index 0
                    // gives title number 1, counted per container rather than from
                    // TicketImageNumber.
                    int copyOfI = i;
                    TicketImageModel image = containerViewModel.WaterTicket.AssociatedImages[i];
                    // Each image document waits on its container ticket and sends under that
                    // ticket's SelveViaTicketNumber.
                    var documentViewModel = new DocumentSubmissionViewModel
                    {
                        BackingDocument = image,
                        MustBeSentFirst = containerViewModel,
                        SendingFunc = () => Container.Get<TicketSenderWater>().SendTicketImage(image, containerViewModel.WaterTicket.SelveViaTicketNumber, null),
                        GetDocumentTitleFunc = () => Strings.Format("T_ImageNumber_TicketImages", (copyOfI + 1).ToString()),
                        GetDocumentDetailsFunc = () => image.TimeTakenUtc.ToLocalTime().ToString("G")
                    };
                    viewModel.Documents.Add(documentViewModel);
                }
            }
        }
    }
}
