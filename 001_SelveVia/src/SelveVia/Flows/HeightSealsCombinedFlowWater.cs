/*
 * Lets the user enter opening and closing tank and color cut heights for a water or oil haul
 * through an EditHeightColorCutFlow, then writes the results back to the main page view model.
 * Each click handler builds a flow, copies the hauling and loading settings onto it, chooses a
 * page to pass as StartFlow's last argument, and subscribes HandleHeightFlowFinished. That handler
 * copies the chosen halves of the entered values and refreshes the page's derived state. A closing
 * entry is refused with a popup until the opening gauge, and a required opening color cut, exist.
 */
using SelveVia.Dto;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SelveVia.Flows
{
    public class HeightSealsCombinedFlowWater : HeightSealsCombinedFlowBase
    {
        /// <summary>
        /// Only the flow started from the opening-height click receives this request.
        /// </summary>
        public LoadRequestModel LoadRequest { get; set; } = null;
        public WaterOrOil HaulingWaterOrOil { get; set; }

        public HeightSealsCombinedFlowWater(EnterVolumeOrGaugeHeight volumeOrHeight, HeightSealsPageViewModel viewModel, ColorCutRequirement colorCutRequirement) : base(volumeOrHeight, viewModel, colorCutRequirement)
        {
        }

        protected override async Task OnOpenHeightClicked()
        {
            TrackMethod(nameof(OnOpenHeightClicked));

            // Worked out before the flow starts and captured by the finish lambda, so whether
            // closing values are also written back depends on the state at the moment of the
            // click.
            var doesUserNeedToEnterClosingHeights = (HeightSealsMainPageViewModel.HeightInformationStackViewModel.ClosingTankHeightInches.HasValue || HeightSealsMainPageViewModel.HeightInformationStackViewModel.ClosingColorCutHeightInches.HasValue);

            EditHeightColorCutFlow flow = new EditHeightColorCutFlow();
            flow.HaulingWaterOrOil = HaulingWaterOrOil;
            flow.LoadingOrDelivering = LoadingOrDelivery;
            flow.LoadRequest = LoadRequest;
            flow.IsClosingColorCutRequired = HeightSealsMainPageViewModel.ClosingColorCutFlags.IsRequired();
            flow.FlowFinished += () => HandleHeightFlowFinished(flow, true, doesUserNeedToEnterClosingHeights);
            // Defaults to the opening color cut page. If any closing value exists it becomes
            // ClosingHeight, or ClosingColorCut when closing color cut is available; for example,
            // a stored closing tank height with color cut available gives ClosingColorCut.
            var flowStartingPage = EditHeightFlowPage.OpeningColorCut;

            if (doesUserNeedToEnterClosingHeights)
            {
                flowStartingPage = EditHeightFlowPage.ClosingHeight;

                if (HeightSealsMainPageViewModel.ClosingColorCutFlags.IsAvailable())
                {
                    flowStartingPage = EditHeightFlowPage.ClosingColorCut;
                }
            }

            await flow.StartFlow(HeightSealsMainPageViewModel.HeightInformationStackViewModel, EditHeightFlowPage.OpeningHeight, colorCutRequirement, flowStartingPage);
            return;
        }

        protected override async Task OnCloseHeightClicked()
        {
            TrackMethod(nameof(OnCloseHeightClicked));

            // Closing is blocked when the opening tank height is missing, or when the opening
            // color cut is missing while closing color cut is required and the requirement is
            // neither Disable nor Exclude.
            var needToEnterOpeningGaugeFirst = (HeightSealsMainPageViewModel.HeightInformationStackViewModel.OpeningTankHeightInches == null);
            var needToEnterOpeningColorCutFirst = (HeightSealsMainPageViewModel.HeightInformationStackViewModel.OpeningColorCutHeightInches == null &&
                HeightSealsMainPageViewModel.ClosingColorCutFlags.IsRequired() && colorCutRequirement != ColorCutRequirement.Disable && colorCutRequirement != ColorCutRequirement.Exclude);

            if (!needToEnterOpeningGaugeFirst && !needToEnterOpeningColorCutFirst)
            {
                EditHeightColorCutFlow flow;
                flow = new EditHeightColorCutFlow();
                flow.HaulingWaterOrOil = HaulingWaterOrOil;
                flow.LoadingOrDelivering = LoadingOrDelivery;
                flow.IsClosingColorCutRequired = HeightSealsMainPageViewModel.ClosingColorCutFlags.IsRequired();
                // Passing false keeps the stored opening values untouched; only closing values are
                // copied back.
                flow.FlowFinished += () => HandleHeightFlowFinished(flow, false, true);

                var flowStartingPage = EditHeightFlowPage.ClosingHeight;
                if (HeightSealsMainPageViewModel.ClosingColorCutFlags.IsAvailable())
                {
                    flowStartingPage = EditHeightFlowPage.ClosingColorCut;
                }

                await flow.StartFlow(HeightSealsMainPageViewModel.HeightInformationStackViewModel, EditHeightFlowPage.ClosingHeight, colorCutRequirement, flowStartingPage);
            }
            else if (needToEnterOpeningGaugeFirst)
            {
                await Popup.ShowMessage(Strings.Get("T_OpenGaugeMustBeFirst_HeightSealsFlow"));
            }
            else if(needToEnterOpeningColorCutFirst)
            {
                // Shows the same message text as the missing-gauge branch.
                await Popup.ShowMessage(Strings.Get("T_OpenGaugeMustBeFirst_HeightSealsFlow"));
            }
        }

        /// <summary>
        /// When both flags are true the closing block runs last, so CurrentDisplay ends on Close.
        /// Color cut values use a null-conditional read, so a missing color cut view model stores
        /// null, while the tank height view models are read directly. The three refresh calls run
        /// after both assignments so they see the final values. The work is synchronous and returns
        /// an already completed task.
        /// </summary>
        private Task HandleHeightFlowFinished(EditHeightColorCutFlow flow, bool applyOpeningHeights, bool applyClosingHeights)
        {
            if (applyOpeningHeights)
            {
                HeightSealsMainPageViewModel.HeightInformationStackViewModel.OpeningTankHeightInches = flow.OpeningTankHeightViewModel.TotalSelectedInches;
                HeightSealsMainPageViewModel.HeightInformationStackViewModel.OpeningColorCutHeightInches = flow.OpeningColorCutHeightViewModel?.TotalSelectedInches;
                HeightSealsMainPageViewModel.CurrentDisplay = OpenOrClose.Open;
            }

            if (applyClosingHeights)
            {
                HeightSealsMainPageViewModel.HeightInformationStackViewModel.ClosingTankHeightInches = flow.ClosingTankHeightViewModel.TotalSelectedInches;
                HeightSealsMainPageViewModel.HeightInformationStackViewModel.ClosingColorCutHeightInches = flow.ClosingColorCutHeightViewModel?.TotalSelectedInches;
                HeightSealsMainPageViewModel.CurrentDisplay = OpenOrClose.Close;
            }

            HeightSealsMainPageViewModel.RefreshRatios();
            HeightSealsMainPageViewModel.RefreshHasAnyDataBeenEntered();
            HeightSealsMainPageViewModel.RefreshShowOpenCloseViewButtons();

            return Task.CompletedTask;
        }
    }
}
