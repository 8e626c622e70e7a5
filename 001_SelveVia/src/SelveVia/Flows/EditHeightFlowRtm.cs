/*
 * Runs a one- or two-page edit of a ticket's tank heights, showing the opening height page, the
 * closing height page, or both in order. Each page is the same page type bound to a different view
 * model. Start records which page comes first and last, and each page's Next handler uses that to
 * push the next page or finish. Before the closing page is shown, its view model is filled from
 * the opening height, the ticket and a tank lookup. On finish the flow raises ApplyChangedValues
 * with both view models, then FlowFinished.
 */
using SelveVia.Enums;
using SelveVia.Flows;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using IxleRia.Pages;
using IxleRia.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SelveVia.Flows
{
    public class EditHeightFlowRtm : FlowBase
    {
        /// <summary>
        /// Both view models come from the caller; the closing one may still be created inside
        /// GoToCloseTankHeightPage, and that new instance is the one ApplyChangedValues hands back.
        /// </summary>
        TankHeightViewModelRtm openTankHeightViewModel;
        TankHeightViewModelRtm closeTankHeightViewModel;
        GaugerTicketModelBase GaugerBackingData;
        
        // shown as the page title
        string TicketTypeTitleText = "";
        public enum Pages
        {
            OpenHeight,
            CloseHeight
        }
        public event EventHandler ManualGaugerButtonClicked;
        /// <summary>
        /// The first flag is true when the opening page was part of the run; the second is true
        /// only when finishing from the closing page. The open and close view models follow.
        /// </summary>
        public event Action<bool, bool, TankHeightViewModelRtm, TankHeightViewModelRtm> ApplyChangedValues;
        public event EventHandler FlowFinished;
        IxleRiaModel currentTicket = null;


        /// <summary>
        /// The ticket is cast to IxleRiaModel with "as", so a ticket of any other IGaugedTicket
        /// type leaves currentTicket null and the close page then fails on its first use.
        /// </summary>
        public EditHeightFlowRtm(IGaugedTicket currentTicket, GaugerTicketModelBase gaugerTicket, TankHeightViewModelRtm openTankHeightViewModel, TankHeightViewModelRtm closeTankHeightViewModel, string ticketTypeTitleText)
        : base(true)
        {
            GaugerBackingData = gaugerTicket;
            this.currentTicket = currentTicket as IxleRiaModel;
            this.openTankHeightViewModel = openTankHeightViewModel;
            this.closeTankHeightViewModel = closeTankHeightViewModel;
            TicketTypeTitleText = ticketTypeTitleText;
        }

        /// <summary>
        /// Set by Start and read later by the Next handlers, so Start must run before any page can
        /// be finished.
        /// </summary>
        Pages firstPage;
        Pages lastPage;
        public async Task Start(Pages firstPage, Pages lastPage)
        {
            this.firstPage = firstPage;
            this.lastPage = lastPage;
            // Any other value opens the closing page directly. A run that starts there ends there
            // even if lastPage says OpenHeight.
            if (firstPage == Pages.OpenHeight)
                await GoToOpenTankHeightPage();
            else
                await GoToCloseTankHeightPage();
        }

        private async Task GoToOpenTankHeightPage()
        {
            TrackMethod();
            var ixleRiaTankHeightPage = new IxleRiaTankHeightPage();
            // Inside this lambda DoOnce's caller name resolves to GoToOpenTankHeightPage, so the
            // key is "EditHeightFlowRtm.GoToOpenTankHeightPage". Repeated Next taps are dropped
            // while the handler is still awaiting.
            ixleRiaTankHeightPage.NextClicked += async (not, used) => await DoOnce(HandleOpenTankHeightNext);
            ixleRiaTankHeightPage.Title = TicketTypeTitleText;

            ixleRiaTankHeightPage.BindingContext = openTankHeightViewModel;
            ixleRiaTankHeightPage.ManualGaugerButtonClicked += async (not, used) => ManualGaugerButtonClicked(this, null);

            await PushPageAsync(ixleRiaTankHeightPage);
        }

        /// <summary>
        /// On an open-only run only this single page is popped, through PopAsync rather than
        /// ExitFlow.
        /// </summary>
        private async Task HandleOpenTankHeightNext()
        {
            if (lastPage == Pages.CloseHeight)
                await GoToCloseTankHeightPage();
            else
            {
                ApplyChangedValues(true, false, openTankHeightViewModel, closeTankHeightViewModel);

                await PopAsync();
                FlowFinished?.Invoke(this, null);
            }
        }

        private async Task GoToCloseTankHeightPage()
        {
            // The closing page's maximum and opening values are taken from the opening height.
            // Without it a message is shown and nothing is pushed.
            if (openTankHeightViewModel?.TotalSelectedInches == null)
            {
                await Popup.ShowMessage(Strings.Get("T_YouMustFirstSetOpenHeight"));
                return;
            }

            // Otherwise, proceed with CLOSE tank...
            if (closeTankHeightViewModel == null)
                closeTankHeightViewModel = new TankHeightViewModelRtm() {TotalSelectedInches = null };

            closeTankHeightViewModel.IsAcceptedTicket = currentTicket.IsValid == true;
            closeTankHeightViewModel.TankId = currentTicket.TankId;

            // load IncrementDenominator
            Tank tank = Container.Get<IFinder>().GetTankByKey(currentTicket.TankId);
            // A missing tank makes this method throw, and the exception reaches whoever awaited
            // Start or the Next handler.
            if (tank != null)
                closeTankHeightViewModel.IncrementDenominator = tank.IncrementDenominator;
            else
            {
                // tank is NULL -- tank not found by TankId...
                // .GetTankByKey() doesn't throw an exception when it can't find the tank.  :-(  So handle that case here...
                string msg = "Could not find tank with given tankId " + currentTicket.TankId.ToString() + ".";
                if (currentTicket.ParentLoadRequestId != null)
                    msg += $"\nOn Load Request {currentTicket.ParentLoadRequestId}";
                throw new NullReferenceException(msg);
            }

            closeTankHeightViewModel.OpenOrClose = OpenOrClose.Close;

            // The user can't select more than is in the tank...  That's just common sense...
            closeTankHeightViewModel.MaxHeightInInches = openTankHeightViewModel.TotalSelectedInches.Value;

            // The opening height was entered in INCHES...
            closeTankHeightViewModel.OpeningHeightTotalInches = openTankHeightViewModel.TotalSelectedInches.Value;
            closeTankHeightViewModel.SubtitleText = Strings.Get("T_Title_CloseTankPage");

            // Bind observed temperature if applicable...
            closeTankHeightViewModel.OtherMeasurements.Clear();
            // The list is cleared just above, so re-entering this page with the same view model
            // does not stack duplicate temperature rows.
            if (currentTicket.ValidTank?.ObsTemp != null)
            {
                var observedMeasurement = new TemperatureMeasurement(Strings.Get("T_ObservedTemperature_TankPage"), currentTicket.ValidTank.ObsTemp.Value);
                closeTankHeightViewModel.OtherMeasurements.Add(observedMeasurement);
            }
            // Bind opening temperature if applicable...
            if (openTankHeightViewModel?.Temperature != null)
            {
                var openingMeasurement = new TemperatureMeasurement(Strings.Get("T_OpenTemperature_CloseTankPage"), openTankHeightViewModel.Temperature.Value);
                closeTankHeightViewModel.OtherMeasurements.Add(openingMeasurement);
            }

            // Pre-populate the temperature fields, if no temps are found...
            if (closeTankHeightViewModel.Temperature == null)
                closeTankHeightViewModel.Temperature = currentTicket.CloseTankMeasure?.Temperature;

            // Pre-populate the inches/fractions fields, if no measurement has been recorded...
            if (closeTankHeightViewModel.TotalSelectedInches == null)
                closeTankHeightViewModel.TotalSelectedInches = currentTicket.CloseTankMeasure?.TotalInches;

            // Still no CLOSING HEIGHT value?  Just sub in the OPENING HEIGHT value...
            if (closeTankHeightViewModel.TotalSelectedInches == null)
                closeTankHeightViewModel.TotalSelectedInches = closeTankHeightViewModel.OpeningHeightTotalInches;

            // Keep the closing height within the maximum height...
            if (closeTankHeightViewModel.TotalSelectedInches != null)
                closeTankHeightViewModel.TotalSelectedInches = System.Math.Min(closeTankHeightViewModel.TotalSelectedInches.Value, closeTankHeightViewModel.MaxHeightInInches);

            // Now, navigate...
            var ixleRiaTankHeightPage = new IxleRiaTankHeightPage();
            // Before this push the closing height is taken from the view model, else from the
            // ticket's close measure, else from the opening height, and is then capped at the
            // opening height. For example, opening 120 with a ticket closing 130 shows 120.
            ixleRiaTankHeightPage.NextClicked += async (not, used) => await DoOnce(HandleCloseTankHeightNext);
            ixleRiaTankHeightPage.Title = this.TicketTypeTitleText;

            ixleRiaTankHeightPage.BindingContext = this.closeTankHeightViewModel;
            await PushPageAsync(ixleRiaTankHeightPage);
        }

        private async Task HandleCloseTankHeightNext()
        {
            // True only when this run began on the opening page, so a close-only run reports the
            // open side as unchanged.
            bool isFirstTank = firstPage == Pages.OpenHeight;

            ApplyChangedValues(isFirstTank, true, openTankHeightViewModel, closeTankHeightViewModel);

            // ExitFlow unwinds every page pushed since this flow was constructed, both pages on a
            // two-page run.
            await ExitFlow();
            FlowFinished?.Invoke(this, null);
        }
    }
}
