/*
 * Walks the user through the early steps of creating a new ticket, one page or popup at a time.
 * Start runs InitializeNewTicketAndFlow before any step reads currentTicketBase, so it must be
 * called first. From there the flow decides whether the ticket is a split of an earlier ticket,
 * then whether to route through load request selection, and may confirm or replace the load
 * request's tank. Every branch meets at ProceedAfterLoadRequestFlow. The steps share state through
 * currentTicketBase, parentTicketReference and ticketCreationType, and each step hands off by
 * awaiting the next one or by pushing a page whose callbacks call it.
 */
using Newtonsoft.Json;
using SelveVia;
using SelveVia.Forms.Cells;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.Models.Enums;
using SelveVia.Flows;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System.Collections.Generic;
using SelveVia.Forms;
using SelveVia.Interfaces;
using SelveVia.ViewModels;
using SelveVia.Pages;
using SelveVia.MetricReporting;
using Xamarin.Forms;
using IxleRia.ViewModels;
using IxleRia.Pages;

namespace IxleRia.Flows
{
	public abstract partial class NewDocumentBasedTicketFlow : FlowBase, IFlow
	{
		/// <summary>
		/// Compile-time constant, so any code that reads it has the value false fixed in at compile
		/// time.
		/// </summary>
		public const bool CanPumperUsersCreateTruckMeterTickets = false;

		/// <summary>
		/// Set only when the ticket becomes a split; HandleSplitTicketNoSelected resets it to null,
		/// and TryGetTicketFromReference resolves it back to the parent ticket.
		/// </summary>
		protected TicketReference parentTicketReference;
		/// <summary>
		/// Holds Basic or Split and is written only during the split decision; IsSplitTicket reads
		/// it.
		/// </summary>
		protected TicketCreationType ticketCreationType;

		/// <summary>
		/// The ticket being built; most members dereference it without a null check, so it must be
		/// set before any step runs.
		/// </summary>
		protected TicketBase currentTicketBase;
		protected bool isTicketAlreadyInserted;
		protected bool isTicketAlreadySent;
		protected GaugerTicketModelBase associatedGaugerData;

		protected bool IsSplitTicket
		{
			get
			{
				return ticketCreationType == TicketCreationType.Split;
			}
		}

		private NewOilTicketDetailsViewModel mainViewModel;

		private OilTicketEditDetailsPage mainPage;

		private CancellationTokenSource refreshToken;

		protected abstract Task GoToAfterTicketCreationFlow();

		/// <summary>
		/// Used as the title of every page this flow pushes; a LeaseMeter ticket gets the metered
		/// title and every other measurement method gets the other title.
		/// </summary>
		protected string TicketTypeTitleText
		{
			get
			{
				if (currentTicketBase.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.LeaseMeter)
				{
					return GetMeteredTicketTypeTitleText();
				}

				return GetIxleRiaTypeTitleText();
			}
		}

		/// <summary>
		/// Explicit interface implementation, so the ticket is exposed only through IFlow.
		/// </summary>
		object IFlow.MainDocument
		{
			get
			{
				return currentTicketBase;
			}
		}

		/// <summary>
		/// currentTicketBase may be null here, in which case a null id is passed to the finder.
		/// </summary>
		protected LoadRequestModel ParentLoadRequest
		{
			get => Container.Get<IFinder>().GetLoadRequestByServerKey(currentTicketBase?.ParentLoadRequestId);
		}

		/// <summary>
		/// Takes the well from the lease meter for LeaseMeter tickets and from the selected tank
		/// otherwise; it is null when neither is found.
		/// </summary>
		private int? SelectedWellId
		{
			get
			{
				if (currentTicketBase.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.LeaseMeter)
				{
					return SelectedLeaseMeter?.WellId;
				}
				else
				{
					return GetSelectedTank()?.WellId;
				}
			}
		}

		/// <summary>
		/// A meter serial number already on the ticket wins, and a blank or whitespace-only serial
		/// counts as missing; otherwise the meter assigned to the ticket's truck is used.
		/// </summary>
		private Meter SelectedTruckMeter
		{
			get
			{
				var finder = Container.Get<IFinder>();
				var meters = finder.GetAllMeters();

				if (!string.IsNullOrWhiteSpace(currentTicketBase.MeterMeasure?.SerialNumber))
				{
					return meters.FirstOrDefault(m => m.SerialNumber == currentTicketBase.MeterMeasure.SerialNumber);
				}

				var selectedTruck = finder.GetAllTrucks().FirstOrDefault(item => item.TruckId == currentTicketBase.TruckId);
				return meters.FirstOrDefault(item => item.MeterId == selectedTruck?.MeterId);
			}
		}

		private Meter SelectedLeaseMeter
		{
			get
			{
				var finder = Container.Get<IFinder>();
				return finder.GetMeterByKey(currentTicketBase.MeterId);
			}
		}

		/// <summary>
		/// A truck meter takes precedence, and the lease meter is used only when no truck meter
		/// resolves.
		/// </summary>
		private Meter SelectedEffectiveMeter
		{
			get
			{
				return SelectedTruckMeter ?? SelectedLeaseMeter;
			}
		}

		/// <summary>
		/// The timer's start is stamped in UTC when the flow is constructed, and the handler is
		/// attached before any step runs.
		/// </summary>
		public NewDocumentBasedTicketFlow() : base(trackFlow: true)
		{
			TimerViewModel = new TimerViewModel(DateTime.UtcNow);
			TimerViewModel.PropertyChanged += HandleTimerViewModelPropertyChanged;
		}

		// Begins the flow at the split ticket decision
		public async Task Start(IxleRiaMeasurementMethod measurementMethod)
		{
			// Order matters: the ticket must exist before the reserved number and the TicketStart
			// timestamp are applied to it.
			InitializeNewTicketAndFlow(measurementMethod);
			ApplyReservedTicketNumber();
			TimerViewModel.AddOrUpdate(TimedEventType.TicketStart);
			await DecidePromptForSplitTicket();
		}

		// Starts a split ticket with the parent already selected
		public async Task Start(TicketBase parentSplit)
		{
			InitializeNewTicketAndFlow(parentSplit.IxleRiaMeasurementMethod);
			ApplyReservedTicketNumber();
			TimerViewModel.AddOrUpdate(TimedEventType.TicketStart);

			parentTicketReference = new TicketReference();
			if (parentSplit is MeteredTicket mt)
			{
				parentTicketReference.SetFrom(mt);
				currentTicketBase.ParentTicketType = TicketType.MeteredTicket;
			}
			else if (parentSplit is IxleRiaModel rt)
			{
				parentTicketReference.SetFrom(rt);
				currentTicketBase.ParentTicketType = TicketType.IxleRia;
			}

			ApplyParentTicketInfoToCurrentSplitTicket();
			await ProceedAfterSplitTicketSelection();
		}

		/// <summary>
		/// A ticket is treated as Basic with no prompt when the user's company is a Producer or
		/// when no split-eligible parent exists for this measurement method.
		/// </summary>
		protected async Task DecidePromptForSplitTicket()
		{
			CrashIfNoUser();
			TrackMethod(nameof(DecidePromptForSplitTicket));
			// If the user is a Producer, we don't want them making split tickets. Just go straight to the first screen after split selection.
			if (CurrentUserCompany.CompanyTypeAsEnum == CompanyType.Producer)
			{
				await HandleSplitTicketDecision(false);
				return;
			}

			var availableParent = Container.Get<IFinder>().GetNewestSplitParentEligibleTicket(currentTicketBase.IxleRiaMeasurementMethod);

			if (availableParent == null)
			{
				await HandleSplitTicketDecision(false);
			}
			else
			{
				await PromptForSplitTicket();
			}
		}

		/// <summary>
		/// Two nested yes/no popups decide the outcome, and only "yes" to the first followed by
		/// "no" to the second makes a split ticket. "No" to the first, or "yes" to the second,
		/// gives a Basic ticket.
		/// </summary>
		private async Task PromptForSplitTicket()
		{
			CrashIfNoUser();
			TrackMethod(nameof(PromptForSplitTicket));
			var popupItem = Strings.Get("T_IsSplitTicket_HomePage");

			await Container.Get<IPopup>().ShowYesNoMessage(popupItem, async () =>
			{
				var popupSplit = Strings.Get("T_FirstLoadSplitTicket_Popup");
				await Container.Get<IPopup>().ShowYesNoMessage(popupSplit, async () =>
				{
					await HandleSplitTicketDecision(false);
				}, async () =>
				{
					await HandleSplitTicketDecision(true);
				});
			}, async () => //no button callback.
			{
				await HandleSplitTicketDecision(false); //this is a basic ticket, no second popup
			});
		}

		/// <summary>
		/// Records the choice in ticketCreationType before moving on, so the following pages see
		/// the final creation type.
		/// </summary>
		private async Task HandleSplitTicketDecision(bool isSplit)
		{
			TrackMethod(nameof(HandleSplitTicketDecision));
			CrashIfNoUser();

			if (isSplit)
			{
				ticketCreationType = TicketCreationType.Split;
				await GoToSplitSelectionPage();
			}
			else
			{
				ticketCreationType = TicketCreationType.Basic;
				await ProceedAfterSplitTicketSelection();
			}
		}

		/// <summary>
		/// This method will go to the split selection screen.
		/// </summary>
		private async Task GoToSplitSelectionPage()
		{
			// Repeats the same parent lookup as DecidePromptForSplitTicket. If building the list
			// throws, for example because no parent is found, the error and the parent's string
			// form go to metric reporting and the page is still pushed with whatever the view
			// model holds.
			var viewModel = new SplitTicketVmListViewModel();
			TicketBase parentTicketTemp = null;
			IEnumerable<TicketBase> childTickets = null;
			try
			{
				parentTicketTemp = Container.Get<IFinder>().GetNewestSplitParentEligibleTicket(currentTicketBase.IxleRiaMeasurementMethod);
				viewModel.ParentSplitTicketViewModel = new SplitTicketViewModel(parentTicketTemp);
				viewModel.ChildSplitTicketViewModels = new List<SplitTicketViewModel>();
				foreach (var child in parentTicketTemp.ChildTickets)
				{
					viewModel.ChildSplitTicketViewModels.Add(new SplitTicketViewModel(child));
				}
			}
			catch (Exception e)
			{
				Dictionary<string, string> inputs = new Dictionary<string, string>();
				inputs.Add("Method", nameof(GoToSplitSelectionPage));

				if (parentTicketTemp == null)
					inputs.Add("parentTicketTemp", "null");
				else
					inputs.Add("parentTicketTemp", parentTicketTemp.ToString());

				if (childTickets == null)
					inputs.Add("childTickets", "null");
				else
				{
					inputs.Add("childTickets count", childTickets.Count().ToString());
					int t = 0;
					foreach (var child in childTickets)
					{
						inputs.Add("childTickets " + t.ToString(), child.ToString());
						t++;
					}
				}
				Container.Get<IMetricReporting>().Report(e, inputs);
			}

			var page = new SplitTicketViewPage
			{
				YesClicked = async () => await HandleSplitTicketYesSelected(viewModel),
				NoClicked = async () => await HandleSplitTicketNoSelected()
			};

			page.Title = TicketTypeTitleText;
			page.BindingContext = viewModel;
			await PushPageAsync(page);
		}

		/// <summary>
		/// The parent type comes from the measurement method: LeaseMeter tickets take the parent as
		/// a MeteredTicket and all others as an IxleRiaModel.
		/// </summary>
		private async Task HandleSplitTicketYesSelected(SplitTicketVmListViewModel viewModel)
		{
			parentTicketReference = new TicketReference();
			// The parent's type follows the measurement method: lease-meter tickets split from a
			// metered ticket, all others from a ixleria.
			if (currentTicketBase.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.LeaseMeter)
			{
				parentTicketReference.SetFrom(viewModel.ParentSplitTicketViewModel.BackingData as MeteredTicket);
				currentTicketBase.ParentTicketType = TicketType.MeteredTicket;
			}
			else
			{
				parentTicketReference.SetFrom(viewModel.ParentSplitTicketViewModel.BackingData as IxleRiaModel);
				currentTicketBase.ParentTicketType = TicketType.IxleRia;
			}

			ApplyParentTicketInfoToCurrentSplitTicket();
			await ProceedAfterSplitTicketSelection();
		}

		/// <summary>
		/// Undoes any parent data, including ParentId and the copied bill of lading, so the ticket
		/// continues as a plain Basic ticket.
		/// </summary>
		private async Task HandleSplitTicketNoSelected()
		{
			CrashIfNoUser();

			//If the no button is clicked, leave as a plain ticket.
			parentTicketReference = null;
			currentTicketBase.ParentId = 0;
			currentTicketBase.ManualBillOfLadingNumber = null;
			ticketCreationType = TicketCreationType.Basic;
			await ProceedAfterSplitTicketSelection();
		}

		/// <summary>
		/// Single point where the Start overloads and the split yes/no handlers meet before the
		/// load request step.
		/// </summary>
		private async Task ProceedAfterSplitTicketSelection()
		{
			await DecideOnLoadRequest();
		}

		/// <summary>
		/// Copies the parent's bill of lading, which becomes null if the parent cannot be resolved,
		/// and marks the ticket as Split. Additional freight charges are touched only when the
		/// parent's last entry has an authorization number.
		/// </summary>
		private void ApplyParentTicketInfoToCurrentSplitTicket()
		{
			var parentDocument = TryGetTicketFromReference(parentTicketReference);

			#region Set BOL

			currentTicketBase.ManualBillOfLadingNumber = parentDocument?.ManualBillOfLadingNumber;

			#endregion

			#region Set AFC Number

			// If they have something after filling in AFCs, autofill the last one
			if (!string.IsNullOrWhiteSpace(parentDocument?.AdditionalFreightCharges?.LastOrDefault()?.AuthorizationNumber))
			{
				// The first existing charge is reused, or a new version 1 entry is created. The
				// list is then replaced by that one entry, so if the ticket held [A, B] and the
				// parent's last authorization is "X", the ticket ends with just [A] carrying "X".
				var newestAFC = currentTicketBase.AdditionalFreightCharges
					?.FirstOrDefault();

				if (newestAFC == null)
				{
					//Initialize one
					newestAFC = new AdditionalFreightChargesModel
					{
						Version = 1,
						CapturedDateTimeLocal = DateTime.Now,
						CapturedDateTimeUtc = DateTime.UtcNow
					};
				}

				newestAFC.AuthorizationNumber = parentDocument.AdditionalFreightCharges.Last().AuthorizationNumber;

				currentTicketBase.AdditionalFreightCharges = new List<AdditionalFreightChargesModel> { newestAFC };

			}


			#endregion

			ticketCreationType = TicketCreationType.Split;
		}


		/// <summary>
		/// Producers, and users with no matching incomplete load requests, go straight on with
		/// ParentLoadRequestId cleared, so no stale link remains.
		/// </summary>
		private async Task DecideOnLoadRequest()
		{
			CrashIfNoUser();
			if (CurrentUserCompany.CompanyTypeAsEnum == CompanyType.Producer || !DoesUserHaveIncompleteLoadRequests())
			{
				currentTicketBase.ParentLoadRequestId = null;
				await ProceedAfterLoadRequestFlow();
			}
			else
			{
				await GoToLoadRequestFlow();
			}
		}

		/// <summary>
		/// When a specific load request is passed in, home page auto send and sync is suppressed
		/// and the stack is popped to root before the load request flow starts.
		/// </summary>
		protected async Task GoToLoadRequestFlow(LoadRequestModel loadRequest = null)
		{
			TrackMethod(nameof(GoToLoadRequestFlow));
			if (loadRequest != null)
			{
				Container.Get<UiSuppressionManager>().SuppressedUi.Add("HomePageSyncLogicBase.AutoSendAndSync");
				await PopToRootAsync();
			}

			var flow = new LoadRequestFlow
			{
				TopTitleText = TicketTypeTitleText,
				RequiredProducer = this.GetProducerIdRequiredByParentTicket(),
				ParentTicketDeliveryLocationForTheAccountId = TryGetTicketFromReference(parentTicketReference)?.Destination?.DeliveryLocationAccountOfId,
				TimerViewModel = this.TimerViewModel,
			};
			// Subscribed before StartFlow so the finish callback cannot be missed.
			flow.AfterFlowFinished += async () => await HandleAfterDispatchedLoadsFinished(flow);

			await flow.StartFlow(currentTicketBase.IxleRiaMeasurementMethod, UserRole.RtmTrucker, loadRequest);
		}

		protected bool DoesUserHaveIncompleteLoadRequests()
		{
			CrashIfNoUser();
			return GetIncompleteLoadRequestsForSelectedCompanies().Any();
		}

		/// <summary>
		/// Both measurement branches apply the same filter: a request counts as incomplete while
		/// either OilShipped or OilReceived is null. The list is then narrowed to the producer and
		/// marketer required by the parent ticket.
		/// </summary>
		private IReadOnlyCollection<LoadRequestModel> GetIncompleteLoadRequestsForSelectedCompanies()
		{
			var finder = Container.Get<IFinder>();
			UserBase user = Container.Get<ILoginManager>().User;
			var userId = user.UserServerId;
			var userFinder = Container.Get<IUserCreatedDataFinder>();
			var incompleteLoadRequests = userFinder.GetCurrentUserIncompleteLoadRequests();
			if (currentTicketBase.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.LeaseMeter)
			{
				incompleteLoadRequests = incompleteLoadRequests.Where(item => item.OilShipped == null || item.OilReceived == null).ToArray();

			}
			else
			{
				incompleteLoadRequests = incompleteLoadRequests.Where(item => item.OilShipped == null || item.OilReceived == null).ToArray();

			}
			var requiredProducer = GetProducerIdRequiredByParentTicket();
			var requiredMarketer = GetMarketerIdRequiredByParentTicket();

			if (requiredProducer.HasValue)
			{
				// Matches by reference identity. With required producer 7, a request is kept only
				// if its producer is the same object instance that GetCompanyByKey(7) returns.
				incompleteLoadRequests = incompleteLoadRequests.Where(item => ReferenceEquals(finder.GetProducerForLoadRequest(item), finder.GetCompanyByKey(requiredProducer.Value))).ToArray();
			}

			if (requiredMarketer.HasValue)
			{
				incompleteLoadRequests = incompleteLoadRequests.Where(item => ReferenceEquals(finder.GetMarketerForLoadRequest(item), finder.GetCompanyByKey(requiredMarketer.Value))).ToArray();
			}

			return incompleteLoadRequests;
		}

		private async Task HandleAfterDispatchedLoadsFinished(LoadRequestFlow flow)
		{
			var shouldProceed = true;
			var loadRequestTank = default(Tank);
			var selectedRequest = flow.SelectedLoadRequest;
			// Values from any earlier pass through the load request flow are wiped before new ones
			// are applied. Seals must be non-null here, while DisagreementComments may be null.
			currentTicketBase.Seals.Clear();
			currentTicketBase.OpenTankMeasure = null;
			currentTicketBase.CloseTankMeasure = null;
			currentTicketBase.Destination = null;
			currentTicketBase.ValidTank = null;
			currentTicketBase.DisagreementComments?.Clear();

			if (flow.SelectedLoadRequest != null)
			{
				// Only this path can leave shouldProceed false, which skips both the tank agreement
				// page and the next step.
				loadRequestTank = ApplyLoadRequestValuesToTicket(ref shouldProceed, selectedRequest);
			}
			else
			{
				ResetDataReturningFromLoadRequest();
			}

			if (shouldProceed)
			{
				// The tank agreement page is shown only when a load request is attached, that
				// request supplied a tank, and tank selection is allowed.
				if (currentTicketBase.ParentLoadRequestId != null && loadRequestTank != null && CanSelectTank())
				{
					await GoToLoadRequestTankAgreementPage(loadRequestTank);
				}
				else
				{
					await ProceedAfterLoadRequestFlow();
				}
			}
		}

		private async Task GoToLoadRequestTankAgreementPage(Tank loadRequestTank)
		{
			// Both buttons go through DoOnce with the load request's tank as the argument.
			var viewModel = new LoadRequestTankAgreementViewModel()
			{
				SubtitleText = Strings.Get("T_TankAgreement_AgreeDisagree"),
				BackingTank = loadRequestTank,
				AgreeButtonClicked = async () => await DoOnce(HandleLoadRequestTankAgreeClicked, loadRequestTank),
				DisagreeButtonClicked = async () => await DoOnce(HandleLoadRequestTankDisagreeClicked, loadRequestTank)
			};

			var page = new LoadRequestTankAgreementPage
			{
				Title = TicketTypeTitleText,
				BindingContext = viewModel
			};

			await PushPageAsync(page);
		}

		/// <summary>
		/// Accepting the load request's tank also removes the first earlier tank disagreement
		/// comment, so the ticket no longer says the user disagreed.
		/// </summary>
		private async Task HandleLoadRequestTankAgreeClicked(Tank loadRequestTank)
		{
			currentTicketBase.TankId = loadRequestTank.TankId;

			ResetDueToTankChange();

			// Delete any previous tank disagreement comments
			var disagreementLocation = "RtmLoadRequestTank";
			var disagreementToRemove = currentTicketBase.DisagreementComments.FirstOrDefault(item => item.DisagreementType == disagreementLocation);
			if (disagreementToRemove != null)
			{
				currentTicketBase.DisagreementComments.Remove(disagreementToRemove);
			}

			await ProceedAfterLoadRequestFlow();
		}

		private void ResetDueToMeterChange()
		{
			currentTicketBase.MeterMeasure = null;
		}

		/// <summary>
		/// With one tank or none on the well there is nothing else to choose, so the user gets a
		/// warning and stays on the agreement page.
		/// </summary>
		private async Task HandleLoadRequestTankDisagreeClicked(Tank loadRequestTank)
		{
			TrackMethod(nameof(HandleLoadRequestTankDisagreeClicked));
			var selectedWell = Container.Get<IFinder>().GetAssociatedWell(loadRequestTank); ;
			if (GetAvailableTanksForTankListPage(selectedWell).Count() > 1)
			{
				await GoToLoadRequestNewTankSelectionPage(selectedWell, loadRequestTank);
			}
			else
			{
				await Container.Get<IPopup>().ShowMessage(Strings.Get("T_WellOneTankWarning_AgreeDisagree"));
			}
		}

		private async Task GoToLoadRequestNewTankSelectionPage(Well selectedWell, Tank loadRequestTankSelection)
		{
			// The handler is attached and the page pushed before its view model is built, so the
			// page shows while the tanks load; the spinner is hidden once the binding is set.
			var page = CreateTankSelectionPage();
			page.ItemSelected += (sender, e) => HandleLoadRequestNewTankSelected(sender, loadRequestTankSelection);
			await PushPageAsync(page);

			var viewModel = (await CreateTanksViewModel(selectedWell));
			viewModel.SubtitleText = Strings.Get("T_SelectANewTank_AgreeDisagree");
			page.BindingContext = viewModel;
			Container.Get<IPopup>().HideSpinnersAndToast();
		}

		/// <summary>
		/// Builds the tank list inside Task.Run, off the calling thread. A tank with no tank type,
		/// or a missing well, gets an empty string for that text.
		/// </summary>
		private async Task<FilterableTankListViewModel> CreateTanksViewModel(Well selectedWell)
		{
			var viewModel = new FilterableTankListViewModel();
			await Task.Run(() =>
			{
				foreach (var tank in GetAvailableTanksForTankListPage(selectedWell))
				{
					var associatedTankType = Container.Get<IFinder>().GetAssociatedTankType(tank);
					string tankTypeName = "";
					if (associatedTankType != null)
					{
						tankTypeName = associatedTankType.TankDescription;
					}

					string selectedWellName = "";
					if (selectedWell != null)
					{
						selectedWellName = selectedWell.Name;
					}

					var tankVm = new TankListViewModel(selectedWellName, tankTypeName);
					tankVm.BackingData = tank;
					viewModel.Add(tankVm);
				}

				var messageIfNoItems = GetNoTanksFoundMessage(selectedWell, viewModel);
				
				viewModel.MessageShownIfNoItems = messageIfNoItems;
			});

			return viewModel;
		}

		/// <summary>
		/// Chooses the message in this order: a known well gives the per-well message; otherwise no
		/// required producer gives the "no tanks at all" message; a required producer id with no
		/// matching company gives the id-only message; and a resolved company adds its name.
		/// </summary>
		private string GetNoTanksFoundMessage(Well selectedWell, FilterableTankListViewModel viewModel)
		{
			string messageIfNoItems = Strings.Get("T_NoTanksFound_TankSelectionList");
			if (selectedWell == null)
			{
				var requiredProducer = this.GetProducerIdRequiredByParentTicket();
				if (requiredProducer == null)
				{
					messageIfNoItems = Strings.Get("T_NoTanksAtAll_TankSelectionList");
				}
				else
				{
					var requiredProducerCompany = Container.Get<IFinder>().GetCompanyByKey(requiredProducer.Value);
					if (requiredProducerCompany == null)
					{
						messageIfNoItems = Strings.Format("T_NoTankWithOutProducerName_TankSelectionList", requiredProducer.Value);
					}
					else
					{
						messageIfNoItems = Strings.Format("T_NoTankWithProducerName_TankSelectionList", requiredProducerCompany.CompanyName, requiredProducer.Value);
					}
				}
			}
			else
			{
				messageIfNoItems = Strings.Format("T_NoTankOnWell_TankSelectionList", selectedWell.Name, selectedWell.WellId);
			}

			return messageIfNoItems;
		}

		/// <summary>
		/// TankId is set and tank-dependent data reset before the comparison. Picking the load
		/// request's own tank shows a warning and then takes the agree path; any other tank
		/// requires a disagreement comment.
		/// </summary>
		private async void HandleLoadRequestNewTankSelected(object sender, Tank loadRequestTankSelection)
		{
			var page = (sender as FilterableListViewPage<TwoTextCell>);
			var item = page.SelectedItem as TankListViewModel;
			var newTank = item.BackingData;
			currentTicketBase.TankId = newTank.TankId;

			ResetDueToTankChange();

			if (newTank == loadRequestTankSelection)
			{
				await Container.Get<IPopup>().ShowMessage(Strings.Get("T_SameTankWarning_AgreeDisagree"), () => HandleLoadRequestTankAgreeClicked(newTank));
			}
			else
			{
				await GoToLoadRequestTankDisagreementCommentPage();
			}
		}

		private async Task GoToLoadRequestTankDisagreementCommentPage()
		{
			// The comment is mandatory and has no practical length limit, and the next step runs
			// only after validation succeeds.
			var viewModel = new CommentViewModel()
			{
				CommentType = CommentType.RtmTankDisagreement,
				ParentType = CommentParentType.IxleRia,
				IsRequired = true,
				MaxCommentLength = int.MaxValue
			};
			viewModel.AfterSuccessfulValidation = () => HandleLoadRequestTankDisagreementCommentClick(viewModel);

			var page = new CommentsPage
			{
				Title = TicketTypeTitleText,
				BindingContext = viewModel
			};

			await PushPageAsync(page);
		}

		/// <summary>
		/// Keeps at most one "RtmLoadRequestTank" disagreement, updating an existing one in place
		/// with new text and a UTC time rather than adding a duplicate.
		/// </summary>
		private async Task HandleLoadRequestTankDisagreementCommentClick(CommentViewModel viewModel)
		{
			var disagreementLocation = "RtmLoadRequestTank";
			var disagreementComment = currentTicketBase.DisagreementComments.FirstOrDefault(item => item.DisagreementType == disagreementLocation);
			if (disagreementComment == null)
			{
				disagreementComment = new DisagreementCommentModelShared();
				disagreementComment.DisagreementType = disagreementLocation;
				currentTicketBase.DisagreementComments.Add(disagreementComment);
			}

			disagreementComment.Comments = viewModel.Comment;
			disagreementComment.CommentTimeUtc = DateTime.UtcNow;
			await ProceedAfterLoadRequestFlow();
		}

		private FilterableListViewPage<TwoTextCell> CreateTankSelectionPage()
		{
			TrackMethod(nameof(CreateTankSelectionPage));
			return new TankListPage { Title = TicketTypeTitleText };
		}
	}
}
