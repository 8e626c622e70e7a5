/*
 * Handles the actions on a document-based ticket's detail page: accepting or rejecting the ticket,
 * opening grind-out (BSW and crude type) sub-flows, the tank-height and seals flows, the metered
 * sales-valve seals page, meter values, the opening-gauger pick and hazmat. Most handlers build a
 * view model or sub-flow from currentTicketBase, subscribe to its Next or completion event, and
 * then write the results back onto currentTicketBase. They then call RefreshMainPageViewModel and
 * pop back to the details page. Accept or reject state lives in the ticket's nullable IsValid, and
 * rejecting also clears data that other handlers wrote. Sales-valve seal times are mirrored into
 * TimerViewModel as SalesValveOff and SalesValveOn events, so seals and timer must be updated
 * together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelveVia;
using SelveVia.Dto;
using SelveVia.Enums;
using SelveVia.Flows;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.Pages;
using SelveVia.Pages.MeteredTicket;
using SelveVia.Popups;
using SelveVia.ViewModels;
using IxleRia;
using IxleRia.Flows;
using IxleRia.FlowModel;
using IxleRia.ViewModels;
using Xamarin.Forms;

namespace IxleRia.Flows
{
    public abstract partial class NewDocumentBasedTicketFlow : FlowBase, IFlow
    {
        /// <summary>
        /// Returns the first incomplete load request, from the selected companies, that is assigned
        /// to the logged-in user, is on the same well as the meter, has no tank and is metered.
        /// Otherwise it returns null. It throws if no user is logged in.
        /// </summary>
        private LoadRequestModel GetIncompleteDispatchedLoad(Meter selectedMeter)
        {
            UserBase user = Container.Get<ILoginManager>().User;
            if (user == null)
            {
                throw new NullReferenceException("User is null cannot fetch load requests");
            }
            int userId = user.UserServerId;
            return GetIncompleteLoadRequestsForSelectedCompanies().FirstOrDefault(delegate(LoadRequestModel request)
            {
                int? assignedDriverUserId = request.AssignedDriverUserId;
                int? currentUserId = userId;
                // The nullable comparison matches only when both sides hold equal values or both
                // are null. currentUserId always has a value, so a request with no assigned driver
                // never matches, even when userId is 0.
                if (assignedDriverUserId.GetValueOrDefault() == currentUserId.GetValueOrDefault() && assignedDriverUserId.HasValue == currentUserId.HasValue)
                {
                    int? requestWellId = request.WellId;
                    int? meterWellId = selectedMeter.WellId;
                    // The well test lets a null well match a null well. For example, a request
                    // with WellId null and a meter with WellId null pass, while 5 against null
                    // fails.
                    if ((requestWellId.GetValueOrDefault() == meterWellId.GetValueOrDefault()) & (requestWellId.HasValue == meterWellId.HasValue))
                    {
                        int? tankId = request.TankId;
                        // Requests tied to a tank are excluded, and a tankless request is taken
                        // only if IsMetered is true.
                        if (!tankId.HasValue)
                        {
                            return request.IsMetered;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            });
        }

        /// <summary>
        /// Shows an accept/reject popup, with a different message for LeaseMeter tickets. Both
        /// buttons call their handler with popAndRefresh true, so the handler closes the popup and
        /// refreshes the page itself.
        /// </summary>
        private async Task HandleStatusClicked()
        {
            AcceptRejectCancelView view = new AcceptRejectCancelView();
            if (currentTicketBase.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.LeaseMeter)
            {
                view.MessageText = Strings.Get("T_MeterGoodToHaul_AcceptRejectPopup");
            }
            else
            {
                view.MessageText = Strings.Get("T_GoodToHaul_AcceptRejectPopup");
            }
            view.AgreeText = Strings.Get("T_Accept");
            view.DisagreeText = Strings.Get("T_Reject");
            view.AgreeClicked += () => HandleTicketAcceptedClicked(true);
            view.DisagreeClicked += () => HandleTicketRejectClicked(true);
            await Popup.PushAndReplaceExistingOfType(view);
        }

        /// <summary>
        /// Runs the state change only when IsValid is false or null. Accepting an already accepted
        /// ticket leaves its destination untouched. Sub-flows pass popAndRefresh false because they
        /// refresh and pop their own pages afterwards.
        /// </summary>
        private async Task HandleTicketAcceptedClicked(bool popAndRefresh = true)
        {
            bool? isValid = currentTicketBase.IsValid;
            bool flag = true;
            // This is true for false or null, and only then does the ticket move to accepted and
            // get the default destination.
            if (isValid.GetValueOrDefault() != flag || !isValid.HasValue)
            {
                currentTicketBase.IsValid = true;
                ApplyDefaultDestination();
                if (popAndRefresh)
                {
                    RefreshMainPageViewModel();
                }
            }
            if (popAndRefresh)
            {
                await Popup.PopAsync();
            }
        }

        /// <summary>
        /// Mirrors accept. The ticket data is cleared only on the move to rejected, so rejecting
        /// twice clears once, and a null IsValid counts as a move.
        /// </summary>
        private async Task HandleTicketRejectClicked(bool popAndRefresh = true)
        {
            bool? isValid = currentTicketBase.IsValid;
            bool flag = false;
            if (isValid.GetValueOrDefault() != flag || !isValid.HasValue)
            {
                currentTicketBase.IsValid = false;
                ClearDataForRejectedTicket();
                if (popAndRefresh)
                {
                    RefreshMainPageViewModel();
                }
            }
            if (popAndRefresh)
            {
                await Popup.PopAsync();
            }
        }

        /// <summary>
        /// Rejecting removes both sales-valve times and the destination. The close tank measure is
        /// removed only on IxleRiaModel tickets. Every disagreement comment except "ObsBsw" and
        /// "RtmLoadRequestTank" is removed.
        /// </summary>
        private void ClearDataForRejectedTicket()
        {
            ClearTimeValue(TimedEventType.SalesValveOff);
            ClearTimeValue(TimedEventType.SalesValveOn);
            if (currentTicketBase is IxleRiaModel ixleRiaModel)
            {
                ixleRiaModel.CloseTankMeasure = null;
            }
            currentTicketBase.Destination = null;
            RemoveAllDisagreementCommentsForRejectedTicket();
        }

        /// <summary>
        /// Manual OBS always opens the grind-out flow at its grind-out page.
        /// </summary>
        private async Task HandleManualObsClicked()
        {
            await DecideGrindOutFlow();
        }

        private async Task DecideGrindOutFlow()
        {
            await GoToGrindOutFlow(GrindOutFlow.StartLocation.GrindOutPage);
        }

        /// <summary>
        /// Builds a grind-out sub-flow seeded from the ticket through BswValues.SetFrom, with every
        /// field optional. Accept/reject inside it is offered only to ManualGauging tickets. The
        /// Next handler is subscribed after StartFlow is awaited, and its closure keeps
        /// startLocation so HandleGrindOutNext knows which fields to copy back.
        /// </summary>
        private async Task GoToGrindOutFlow(GrindOutFlow.StartLocation startLocation)
        {
            GrindOutFlowModel flowModel = new GrindOutFlowModel
            {
                GaugedTicket = currentTicketBase,
                TicketTypeTitleText = TicketTypeTitleText,
                AssociatedGaugerData = associatedGaugerData,
                SelectedTruckMeter = SelectedTruckMeter,
                IsSplit = IsSplitTicket
            };
            flowModel.UserCompanyType = CurrentUserCompany.CompanyTypeAsEnum;
            GrindOutFlow flow = new GrindOutFlow(flowModel);
            flow.BswValues.CanUserAcceptAndReject = currentTicketBase.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.ManualGauging;
            flow.BswValues.ForceAllAsOptional = true;
            flow.BswPercentageValidationStyle = BswPercentageValidationStyle.UnknownRejectedAccepted;
            flow.TimerViewModel = TimerViewModel;
            flow.BswValues.SetFrom(currentTicketBase);
            flow.BswValues.TicketCreationMode = TicketCreationMode.TicketLayout;
            flow.BswValues.IxleRiaMeasurementMethod = currentTicketBase.IxleRiaMeasurementMethod;
            // Authorization-number taps inside the grind-out flow open the additional freight
            // charges flow, passing on the continuation task it hands over.
            flow.AuthorizationNumberClicked += delegate(Task nextAction)
            {
                return GoToAdditionalFreightChargesFlow(nextAction);
            };
            await flow.StartFlow(startLocation);
            flow.NextClicked += () => HandleGrindOutNext(flow.BswValues, flow, startLocation);
        }

        /// <summary>
        /// Copies results back according to where the flow started. CrudeType copies only the crude
        /// type, and BswPercentage copies only ValidTank. Any other start copies crude type,
        /// applies accept or reject, then ValidTank and the ObsBsw comment.
        /// </summary>
        private async Task HandleGrindOutNext(ObsBswViewModel viewModel, GrindOutFlow flow, GrindOutFlow.StartLocation startLocation)
        {
            if (startLocation == GrindOutFlow.StartLocation.CrudeType)
            {
                currentTicketBase.EffectiveCrudeTypeId = viewModel.CrudeTypeId;
            }
            else if (startLocation == GrindOutFlow.StartLocation.BswPercentage)
            {
                currentTicketBase.ValidTank = viewModel.ToModel();
            }
            else
            {
                currentTicketBase.EffectiveCrudeTypeId = viewModel.CrudeTypeId;
                // Accept or reject runs before ValidTank and the comment are written. A reject
                // keeps the ObsBsw comment, because IsDisagreementAfterObsBsw is false for it, and
                // that comment is then updated below.
                if (viewModel.IsAccepted)
                {
                    await HandleTicketAcceptedClicked(false);
                }
                else
                {
                    await HandleTicketRejectClicked(false);
                }
                currentTicketBase.ValidTank = viewModel.ToModel();
                string disagreementLocation = "ObsBsw";
                DisagreementCommentModelShared existingObsBswDisagreement = currentTicketBase.DisagreementComments.FirstOrDefault((DisagreementCommentModelShared item) => item.DisagreementType == disagreementLocation);
                // With gauger comments visible, a single ObsBsw comment is created if absent and
                // given the text and the current UTC time. With them hidden, the existing one is
                // removed. Only the first ObsBsw comment is touched if there are several.
                if (viewModel.IsGaugerCommentsVisibile)
                {
                    if (existingObsBswDisagreement == null)
                    {
                        DisagreementCommentModelShared newComment = new DisagreementCommentModelShared();
                        newComment.DisagreementType = disagreementLocation;
                        currentTicketBase.DisagreementComments.Add(newComment);
                        existingObsBswDisagreement = newComment;
                    }
                    existingObsBswDisagreement.Comments = viewModel.CommentText;
                    existingObsBswDisagreement.CommentTimeUtc = DateTime.UtcNow;
                }
                else if (existingObsBswDisagreement != null)
                {
                    currentTicketBase.DisagreementComments.Remove(existingObsBswDisagreement);
                }
            }
            // The ticket is refreshed on the main page before every grind-out page is popped, so
            // the details page shows the new values when it reappears.
            RefreshMainPageViewModel();
            await flow.PopAllFlowPages();
        }

        /// <summary>
        /// Removes the delivery-location comment, then every comment whose type is neither ObsBsw
        /// nor RtmLoadRequestTank. For example, types ObsBsw, OpeningTankHeight and
        /// RtmLoadRequestTank leave ObsBsw and RtmLoadRequestTank.
        /// </summary>
        protected void RemoveAllDisagreementCommentsForRejectedTicket()
        {
            RemoveDeliveryLocationDisagreementComment();
            currentTicketBase.DisagreementComments.RemoveAll((DisagreementCommentModelShared item) => IsDisagreementAfterObsBsw(item.DisagreementType));
        }

        /// <summary>
        /// Returns true for any other value, including null, so comments with no type are removed
        /// on reject.
        /// </summary>
        public bool IsDisagreementAfterObsBsw(string disagreementType)
        {
            if (!(disagreementType == "ObsBsw") && !(disagreementType == "RtmLoadRequestTank"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// With gauger data present the flow starts at crude type, otherwise at BSW percentage.
        /// </summary>
        private async Task HandleBswPercentageClicked()
        {
            GrindOutFlow.StartLocation startLocation = ((associatedGaugerData == null) ? GrindOutFlow.StartLocation.BswPercentage : GrindOutFlow.StartLocation.CrudeType);
            await GoToGrindOutFlow(startLocation);
        }

        private async Task HandleOpenCloseClicked()
        {
            await DecideSealsHeightCombinedFlow();
        }

        /// <summary>
        /// The combined heights and seals flow needs a tank. A missing or non-positive TankId shows
        /// a message instead.
        /// </summary>
        private async Task DecideSealsHeightCombinedFlow()
        {
            if (currentTicketBase.TankId > 0)
            {
                await GoToHeightSealsCombinedFlow();
            }
            else
            {
                string messageText = Strings.Get("T_TankRequiredForGrindout_TicketDetails");
                await Popup.ShowMessage(messageText);
            }
        }

        /// <summary>
        /// Seals and heights are optional in this flow, and the tank-inside field is shown only for
        /// ManualGauging. Gauger data is passed only for a ManualGauging ticket with a parent load
        /// request, otherwise null is passed.
        /// </summary>
        private async Task GoToHeightSealsCombinedFlow()
        {
            HeightSealsPageViewModel heightSealsViewModel = new HeightSealsPageViewModel();
            heightSealsViewModel.AreSealsRequired = false;
            heightSealsViewModel.HeightInformationStackViewModel.AreValuesRequired = false;
            heightSealsViewModel.IsTankInsideVisible = currentTicketBase.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.ManualGauging;
            HeightSealsCombinedFlowRtm flow = new HeightSealsCombinedFlowRtm(EnterVolumeOrGaugeHeight.GaugeHeight, heightSealsViewModel);
            flow.TimerViewModel = TimerViewModel;
            flow.TicketTypeTitleText = TicketTypeTitleText;
            flow.IsSplitTicket = IsSplitTicket;
            flow.CurrentUserCompanyType = CurrentUserCompany.CompanyTypeAsEnum;
            bool useGaugerData = currentTicketBase.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.ManualGauging && currentTicketBase.ParentLoadRequestId.HasValue;
            GaugerTicketModelBase fromGaugerHeightShared = null;
            if (useGaugerData)
            {
                fromGaugerHeightShared = associatedGaugerData;
            }
            flow.NextClicked += () => HandleSealsHeightFlowFinished(flow);
            await flow.StartFlow(UserRole.RtmTrucker, currentTicketBase, fromGaugerHeightShared);
        }

        /// <summary>
        /// Applies the flow's values, refreshes the main page, then pops all the flow's pages.
        /// </summary>
        private async Task HandleSealsHeightFlowFinished(HeightSealsCombinedFlowRtm flow)
        {
            TrackMethod("HandleSealsHeightFlowFinished");
            ApplyHeightAndSealsValuesFromFlow(flow);
            RefreshMainPageViewModel();
            await flow.PopAllFlowPages();
        }

        /// <summary>
        /// Replaces the ticket's seals with the flow's seals every time. Valve times and tank
        /// measures are written only when IsValid is true, so a rejected or undecided ticket gets
        /// its seals but no times or measures.
        /// </summary>
        private void ApplyHeightAndSealsValuesFromFlow(HeightSealsCombinedFlowRtm flow)
        {
            currentTicketBase.Seals.Clear();
            List<Seal> flowSeals = flow.GetEffectiveSeals();
            // The open sales seal sets SalesValveOff and the close sales seal sets SalesValveOn.
            Seal openSealValue = flowSeals.FirstOrDefault((Seal item) => item.SealType == SealTypes.Open && item.ValveType == ValveTypes.Sales);
            Seal closeSealValue = flowSeals.FirstOrDefault((Seal item) => item.SealType == SealTypes.Close && item.ValveType == ValveTypes.Sales);
            bool? isValid = currentTicketBase.IsValid;
            bool flag = true;
            if (isValid.GetValueOrDefault() == flag && isValid.HasValue)
            {
                if (openSealValue != null)
                {
                    // An edited time is written with the last argument false even if it is null.
                    // An unedited time is written with true, and only when it has a value.
                    if (flow.SealsOffTimeWasEdited)
                    {
                        TimerViewModel.AddOrUpdate(TimedEventType.SalesValveOff, openSealValue.RecordedDateTimeUtc, false);
                    }
                    else if (openSealValue.RecordedDateTimeUtc.HasValue)
                    {
                        TimerViewModel.AddOrUpdate(TimedEventType.SalesValveOff, openSealValue.RecordedDateTimeUtc, true);
                    }
                }
                if (closeSealValue != null)
                {
                    if (flow.SealsOnTimeWasEdited)
                    {
                        TimerViewModel.AddOrUpdate(TimedEventType.SalesValveOn, closeSealValue.RecordedDateTimeUtc, false);
                    }
                    else if (closeSealValue.RecordedDateTimeUtc.HasValue)
                    {
                        TimerViewModel.AddOrUpdate(TimedEventType.SalesValveOn, closeSealValue.RecordedDateTimeUtc, true);
                    }
                }
                // Each tank measure is rebuilt from its height view model only when that view
                // model exists. When it is absent, the ticket's earlier measure stays.
                if (flow.OpenTankHeightViewModel != null)
                {
                    currentTicketBase.OpenTankMeasure = new TankMeasure
                    {
                        TotalInches = flow.OpenTankHeightViewModel?.TotalSelectedInches,
                        Temperature = flow.OpenTankHeightViewModel?.Temperature
                    };
                }
                if (flow.CloseTankHeightViewModel != null)
                {
                    currentTicketBase.CloseTankMeasure = new TankMeasure
                    {
                        TotalInches = flow.CloseTankHeightViewModel?.TotalSelectedInches,
                        Temperature = flow.CloseTankHeightViewModel?.Temperature
                    };
                }
            }
            foreach (Seal effectiveSeal in flowSeals)
            {
                currentTicketBase.Seals.Add(effectiveSeal);
            }
            // Seal-location and OpeningTankHeight comments are dropped and replaced by the flow's
            // comments. Comments of other types stay, and the flow's comments are added as they
            // are.
            string[] sealDisagreementLocations = DisagreementLocationsShared.SealDisagreementLocations;
            foreach (string sealDisagreementLocation in sealDisagreementLocations)
            {
                currentTicketBase.DisagreementComments.RemoveAll((DisagreementCommentModelShared x) => x.DisagreementType == sealDisagreementLocation);
            }
            currentTicketBase.DisagreementComments.RemoveAll((DisagreementCommentModelShared x) => x.DisagreementType == "OpeningTankHeight");
            foreach (DisagreementCommentModelShared flowDisagreementComment in flow.DisagreementComments)
            {
                currentTicketBase.DisagreementComments.Add(flowDisagreementComment);
            }
            // The gauger is taken from the open-height view model whenever it exists, regardless
            // of IsValid.
            if (flow.OpenTankHeightViewModel != null)
            {
                currentTicketBase.ManualGaugerId = flow.OpenTankHeightViewModel.ManualGaugerId;
                currentTicketBase.ManualGaugerName = flow.OpenTankHeightViewModel.ManualGaugerName;
            }
        }

        private async Task HandleOpeningGaugerClicked()
        {
            // The gauger list is limited to the ticket's marketing company, and the callback
            // applies the choice when the flow completes.
            SelectOpeningGaugerFlow flow = new SelectOpeningGaugerFlow(currentTicketBase.MarketingCompanyId);
            await flow.StartFlow(delegate
            {
                HandleOpenGaugerEdit(flow.FlowViewModel);
            });
        }

        /// <summary>
        /// Clears both gauger fields, then sets exactly one of them: the typed name for a manual
        /// entry, otherwise the selected id.
        /// </summary>
        private async void HandleOpenGaugerEdit(OpeningGaugerFlowViewModel viewModel)
        {
            currentTicketBase.ManualGaugerName = null;
            currentTicketBase.ManualGaugerId = null;
            if (viewModel.ManuallyEnteredOpeningGauger)
            {
                currentTicketBase.ManualGaugerName = viewModel.ManualOpeningGaugerName;
            }
            else
            {
                currentTicketBase.ManualGaugerId = viewModel.OpeningGaugerId;
            }
            RefreshMainPageViewModel();
            await this.PopBackToLast<OilTicketEditDetailsPage>();
        }

        public async Task HandleCrudeTypeClicked()
        {
            GrindOutFlow.StartLocation startLocation = ((associatedGaugerData != null) ? GrindOutFlow.StartLocation.CrudeType : GrindOutFlow.StartLocation.GrindOutPage);
            await GoToGrindOutFlow(startLocation);
        }

        /// <summary>
        /// LeaseMeter tickets edit seals on the sales-valve page. Other methods use the combined
        /// flow, which needs a tank.
        /// </summary>
        private async Task HandleSealsClicked()
        {
            if (currentTicketBase.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.LeaseMeter)
            {
                await DecideMeteredTicketSealsPage();
            }
            else
            {
                await DecideSealsHeightCombinedFlow();
            }
        }

        /// <summary>
        /// The ticket's seals go through IXmlManager.Clone before the page gets them. The ticket's
        /// own seal list is rebuilt only when Next runs ApplySealsValues.
        /// </summary>
        private async Task DecideMeteredTicketSealsPage()
        {
            IXmlManager xmlManager = Container.Get<IXmlManager>();
            List<Seal> existingSeals = currentTicketBase.Seals.Select((Seal item) => xmlManager.Clone(item)).ToList();
            ValveSealsEditViewModel viewModel = CreateValveSealEditViewModel(existingSeals);
            SalesValveSealsPage page = new SalesValveSealsPage(UserRole.RtmTrucker);
            page.Title = TicketTypeTitleText;
            page.BindingContext = viewModel;
            page.NextClicked += () => HandleSalesValveNextClicked(viewModel);
            await PushPageAsync(page, animated: true);
        }

        /// <summary>
        /// Fills the view model from the existing sales On and Off seals, matched by the type
        /// Seal.GetSealType gives for RtmTrucker. A stored value of "N/A" turns on the matching N/A
        /// switch.
        /// </summary>
        private ValveSealsEditViewModel CreateValveSealEditViewModel(IEnumerable<Seal> existingSeals)
        {
            ValveTypes salesValveType = ValveTypes.Sales;
            UserRole currentUserRole = UserRole.RtmTrucker;
            ValveSealsEditViewModel viewModel = new ValveSealsEditViewModel();
            viewModel.SetFrom(currentUserRole, salesValveType);
            SealTypes? onSealTypeNullable = Seal.GetSealType(OnOffOpen.On, salesValveType, UserRole.RtmTrucker);
            Seal existingOnSeal = existingSeals.FirstOrDefault((Seal item) => item.ValveType == salesValveType && onSealTypeNullable.HasValue && item.SealType == onSealTypeNullable);
            viewModel.EffectiveOnSeal = existingOnSeal?.SealValue;
            viewModel.IsOnButtonNASwitchToggled = viewModel.EffectiveOnSeal == "N/A";
            SealTypes? offSealTypeNullable = Seal.GetSealType(OnOffOpen.Off, salesValveType, currentUserRole);
            Seal existingOffSeal = existingSeals.FirstOrDefault((Seal item) => item.ValveType == salesValveType && offSealTypeNullable.HasValue && item.SealType == offSealTypeNullable);
            viewModel.EffectiveOffSeal = existingOffSeal?.SealValue;
            viewModel.IsOffButtonNASwitchToggled = viewModel.EffectiveOffSeal == "N/A";
            // Both locals are fixed, so this is true here and the time fields are always filled
            // and required.
            viewModel.CanEnterManualStartEndTime = currentUserRole == UserRole.RtmTrucker && salesValveType == ValveTypes.Sales;
            if (viewModel.CanEnterManualStartEndTime)
            {
                // By default the off time is now and the on time is 30 minutes later, so 14:00
                // gives 14:30. Only when both seals have recorded UTC times are those times used,
                // converted to local.
                TimeSpan timeIntervalFromServerTime = TimeSpan.FromMinutes(30.0);
                DateTime effectiveOffSealDefaultDateTime = DateTime.Now;
                DateTime effectiveOnSealDefaultDateTime = DateTime.Now + timeIntervalFromServerTime;
                if (existingOffSeal?.RecordedDateTimeUtc.HasValue == true && existingOnSeal != null && existingOnSeal.RecordedDateTimeUtc.HasValue)
                {
                    DateTime serverOffTime = existingOffSeal.RecordedDateTimeUtc.Value;
                    DateTime serverOnTime = existingOnSeal.RecordedDateTimeUtc.Value;
                    effectiveOffSealDefaultDateTime = serverOffTime.ToLocalTime();
                    effectiveOnSealDefaultDateTime = serverOnTime.ToLocalTime();
                }
                viewModel.StartDateLocal = effectiveOffSealDefaultDateTime.Date;
                viewModel.StartTimeLocal = effectiveOffSealDefaultDateTime.TimeOfDay;
                viewModel.EndDateLocal = effectiveOnSealDefaultDateTime.Date;
                viewModel.EndTimeLocal = effectiveOnSealDefaultDateTime.TimeOfDay;
                viewModel.IsRequired = true;
            }
            viewModel.TimeZoneId = currentTicketBase.TimeZoneId;
            return viewModel;
        }

        private async Task HandleSalesValveNextClicked(ValveSealsEditViewModel viewModel)
        {
            ApplySealsValues(viewModel);
            RefreshMainPageViewModel();
            await this.PopBackToLast<OilTicketEditDetailsPage>();
        }

        /// <summary>
        /// Clears the seals and both valve timer events, then rebuilds each side whose seal value
        /// is not blank. A blank side leaves no seal and no timer event. A non-blank side needs
        /// both its date and its time set, since the sum is read with Value.
        /// </summary>
        private void ApplySealsValues(ValveSealsEditViewModel viewModel)
        {
            currentTicketBase.Seals.Clear();
            string offSeal = viewModel.EffectiveOffSeal;
            DateTime? offTime = viewModel.StartDateLocal + viewModel.StartTimeLocal;
            string onSeal = viewModel.EffectiveOnSeal;
            DateTime? onTime = viewModel.EndDateLocal + viewModel.EndTimeLocal;
            TimerViewModel.Remove(TimedEventType.SalesValveOff);
            TimerViewModel.Remove(TimedEventType.SalesValveOn);
            if (!string.IsNullOrWhiteSpace(offSeal))
            {
                // The local date plus time is converted to UTC and its whole seconds are removed.
                // For example, a time ending in 09:15:42 becomes one ending in :15:00 in UTC.
                DateTime utcOffTime = offTime.Value.ToUniversalTime();
                int seconds = utcOffTime.Second;
                utcOffTime = utcOffTime.AddSeconds(-seconds);
                Seal offSealValue = CreateSealFrom(offSeal, ValveTypes.Sales, OnOffOpen.Off, utcOffTime);
                currentTicketBase.Seals.Add(offSealValue);
                TimerViewModel.AddOrUpdate(TimedEventType.SalesValveOff, utcOffTime, false);
            }
            if (!string.IsNullOrWhiteSpace(onSeal))
            {
                DateTime utcOnTime = onTime.Value.ToUniversalTime();
                int seconds = utcOnTime.Second;
                utcOnTime = utcOnTime.AddSeconds(-seconds);
                Seal onSealValue = CreateSealFrom(onSeal, ValveTypes.Sales, OnOffOpen.On, utcOnTime);
                currentTicketBase.Seals.Add(onSealValue);
                TimerViewModel.AddOrUpdate(TimedEventType.SalesValveOn, utcOnTime, false);
            }
        }

        /// <summary>
        /// The role is fixed to RtmTrucker, and the combination must map to a seal type, since its
        /// Value is read.
        /// </summary>
        private Seal CreateSealFrom(string sealValue, ValveTypes valveType, OnOffOpen onOffOpen, DateTime utcTime)
        {
            UserRole role = UserRole.RtmTrucker;
            ValveTypeExtensions.GetValveCategory(valveType, role);
            SealTypes? sealType = Seal.GetSealType(onOffOpen, valveType, role);
            return new Seal
            {
                SealType = sealType.Value,
                ValveType = valveType,
                SealValue = sealValue,
                RecordedDateTimeUtc = utcTime
            };
        }

        private async Task HandleMeterValuesClicked()
        {
            await DecideMeterValuesPage();
        }

        /// <summary>
        /// A meter is required for LeaseMeter tickets, and for TruckMeter tickets when the company
        /// is a trucking company. The lease meter is used before the truck meter. The message names
        /// a metered truck for TruckMeter and a meter otherwise.
        /// </summary>
        private async Task DecideMeterValuesPage()
        {
            Meter selectedMeter = SelectedLeaseMeter ?? SelectedTruckMeter;
            if ((currentTicketBase.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.LeaseMeter || (currentTicketBase.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.TruckMeter && CurrentCompanyType == CompanyType.Trucking)) && selectedMeter == null)
            {
                string requiredMessageText = null;
                if (currentTicketBase.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.TruckMeter)
                {
                    requiredMessageText = Strings.Get("T_MeteredTruckRequiredForMeterValues_TicketDetails");
                }
                else
                {
                    requiredMessageText = Strings.Get("T_MeterRequiredForMeterValues_TicketDetails");
                }
                await Popup.ShowMessage(requiredMessageText);
            }
            else
            {
                await GoToMeterValuesPage();
            }
        }

        /// <summary>
        /// Writes the meter info to the ticket, then accepts when IsAcceptedTicket is true and
        /// rejects otherwise, including when it is null. The page is refreshed once here, after
        /// accept or reject.
        /// </summary>
        private async Task HandleMeterInfoComplete(MeterInfoViewModel viewModel)
        {
            viewModel.WriteMeterInfo(currentTicketBase, false);
            bool? isAcceptedTicket = viewModel.IsAcceptedTicket;
            bool flag = true;
            if (isAcceptedTicket.GetValueOrDefault() == flag && isAcceptedTicket.HasValue)
            {
                await HandleTicketAcceptedClicked(false);
            }
            else
            {
                await HandleTicketRejectClicked(false);
            }
            RefreshMainPageViewModel();
            await this.PopBackToLast<OilTicketEditDetailsPage>();
        }

        private async Task HandleMeterBswPercentageClicked()
        {
            GrindOutFlow.StartLocation startLocation = GrindOutFlow.StartLocation.BswPercentage;
            await HandleMeterGrindOutValuesClicked(startLocation);
        }

        private async Task HandleMeterGrindOutValuesClicked()
        {
            GrindOutFlow.StartLocation startLocation = GrindOutFlow.StartLocation.GrindOutPage;
            await HandleMeterGrindOutValuesClicked(startLocation);
        }

        /// <summary>
        /// Chooses the page by these rules. With no meter where one is required, a message is
        /// shown. With no meter where none is required, the Enter Grindout checkbox decides.
        /// LeaseMeter tickets, or meters that don't require a grind-out, go to meter values. A
        /// truck meter that requires a grind-out opens the grind-out flow at startLocation.
        /// </summary>
        private async Task HandleMeterGrindOutValuesClicked(GrindOutFlow.StartLocation startLocation)
        {
            Meter selectedMeter = SelectedLeaseMeter ?? SelectedTruckMeter;
            // Trucking companies need a meter for any method, and other companies need one only
            // for LeaseMeter. For example, a non-trucking TruckMeter ticket without a meter goes
            // to the checkbox branch below.
            bool meterRequired = CurrentCompanyType == CompanyType.Trucking || currentTicketBase.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.LeaseMeter;
            if (selectedMeter == null && meterRequired)
            {
                string requiredMessageText = null;
                if (currentTicketBase.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.TruckMeter)
                {
                    requiredMessageText = Strings.Get("T_MeteredTruckRequiredForMeterValues_TicketDetails");
                }
                else
                {
                    requiredMessageText = Strings.Get("T_MeterRequiredForMeterValues_TicketDetails");
                }
                await Popup.ShowMessage(requiredMessageText);
            }
            else if (selectedMeter == null)
            {
                if (mainViewModel.IsEnterGrindoutChecked)
                {
                    await GoToGrindOutFlow(GrindOutFlow.StartLocation.GrindOutPage);
                }
                else
                {
                    await GoToMeterValuesPage();
                }
            }
            else if (currentTicketBase.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.LeaseMeter || !selectedMeter.GrindoutRequired)
            {
                await GoToMeterValuesPage();
            }
            else
            {
                await GoToGrindOutFlow(startLocation);
            }
        }

        /// <summary>
        /// Hazmat goes straight to the hazmat class step.
        /// </summary>
        public async Task HandleHazmatClicked()
        {
            await DecideOnHazmatClass();
        }

        private async Task DecideOnHazmatClass()
        {
            await GoToHazmatClass();
        }
    }
}
