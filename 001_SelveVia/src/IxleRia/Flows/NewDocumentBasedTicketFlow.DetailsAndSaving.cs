/*
 * Handles the detail actions for a metered or IxleRia ticket being created, and saves the finished
 * ticket. Most handlers open a page, popup or sub-flow and write its result into currentTicketBase
 * when it completes. They then call RefreshMainPageViewModel and close what they pushed, so the
 * edit page shows the ticket's latest values. The partial class shares currentTicketBase,
 * parentTicketReference, ParentLoadRequest, TimerViewModel and the insertion flag. Saving runs in
 * a fixed order: GoToCredentialsPage, then HandleCredentialsEntered once the credentials succeed,
 * then SaveTicketAsync, and on success GoToAfterTicketCreationFlow.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using SelveVia;
using SelveVia.DataAccess;
using SelveVia.Flows;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.MetricReporting;
using SelveVia.Models;
using SelveVia.Models.Enums;
using SelveVia.Pages;
using SelveVia.Popups;
using SelveVia.ViewModels;
using WaterTicket.Flows;
using Xamarin.Forms;
using Container = SelveVia.Container;

namespace IxleRia.Flows
{
	public abstract partial class NewDocumentBasedTicketFlow : FlowBase, IFlow
	{
		/// <summary>
		/// The well, tank or meter selection that ended last; the lease meter steps read the
		/// selected meter from it.
		/// </summary>
		private WellTankMeterSelectionFlow completedWellTankMeterSelectionFlow;

		#region User and company

		/// <summary>
		/// Looked up again on every access through the current login user and the finder; nothing
		/// is cached here.
		/// </summary>
		protected Company CurrentUserCompany => Container.Get<IFinder>().GetCompanyByKey(Container.Get<ILoginManager>().User.CompanyId);

		protected CompanyType CurrentCompanyType => CurrentUserCompany.CompanyTypeAsEnum;

		/// <summary>
		/// Every ticket belongs to the logged-in user, so a missing user stops the flow.
		/// </summary>
		protected void CrashIfNoUser()
		{
			if (Container.Get<ILoginManager>().User == null)
			{
				throw new InvalidOperationException("No user is logged in, so no ticket can be created.");
			}
		}

		#endregion

		#region Titles

		private string GetMeteredTicketTypeTitleText()
		{
			return "Metered Ticket";
		}

		private string GetIxleRiaTypeTitleText()
		{
			// A truck meter measurement gets its own title, and every other measurement method
			// gets the plain type name.
			return currentTicketBase.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.TruckMeter ? "Truck Meter Ticket" : "IxleRia";
		}

		#endregion

		#region Parent ticket, tank and load request

		/// <summary>
		/// Null for no reference, and for a reference that matches no stored ticket (reported,
		/// not thrown).
		/// </summary>
		protected TicketBase TryGetTicketFromReference(TicketReference reference)
		{
			if (reference == null)
			{
				return null;
			}

			// A finder failure is reported as handled, so a reference that can no longer be
			// resolved is treated as no parent and the flow continues.
			try
			{
				return Container.Get<IFinder>().GetTicketFromReference(reference);
			}
			catch (Exception e)
			{
				Container.Get<IMetricReporting>().Report(e, SelveViaSeverity.Handled);
				return null;
			}
		}

		private Tank GetSelectedTank()
		{
			return Container.Get<IFinder>().GetTankByKey(currentTicketBase.TankId);
		}

		/// <summary>
		/// The producer owning the well of the parent ticket's tank, or of its meter when it has no
		/// tank; null without a parent.
		/// </summary>
		protected int? GetProducerIdRequiredByParentTicket()
		{
			var parentTicket = TryGetTicketFromReference(parentTicketReference);
			if (parentTicket == null)
			{
				return null;
			}

			var finder = Container.Get<IFinder>();
			int? wellId = null;
			// The tank wins over the meter, and ids of zero or below count as unset. For example,
			// a parent with TankId 12 and MeterId 5 uses tank 12's well, and the meter is read
			// only when TankId is 0 or less.
			if (parentTicket.TankId > 0)
			{
				wellId = finder.GetTankByKey(parentTicket.TankId)?.WellId;
			}
			else if (parentTicket.MeterId > 0)
			{
				wellId = finder.GetMeterByKey(parentTicket.MeterId)?.WellId;
			}

			return finder.GetWellByKey(wellId)?.CompanyId;
		}

		private int? GetMarketerIdRequiredByParentTicket()
		{
			// Null both when there is no parent and when the parent has no marketing company.
			return TryGetTicketFromReference(parentTicketReference)?.MarketingCompanyId;
		}

		/// <summary>
		/// Only a manually gauged ticket picks its own tank; on the other tickets the load request's
		/// tank is taken as it is.
		/// </summary>
		private bool CanSelectTank()
		{
			return currentTicketBase.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.ManualGauging;
		}

		private bool DoesLoadRequestSpecifyAnyDeliveryLocationInformation()
		{
			var loadRequest = ParentLoadRequest;
			// Any one of the four fields is enough, but strings that are empty or only whitespace
			// do not count.
			return loadRequest != null &&
			       (!loadRequest.AccountOf.IsNullOrWhiteSpace() ||
			        !loadRequest.FacilityOperator.IsNullOrWhiteSpace() ||
			        !loadRequest.DestinationDescription.IsNullOrWhiteSpace() ||
			        loadRequest.OilDeliveryLocationAccountOfId != null);
		}

		#endregion

		#region Times

		private void HandleTimerViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only changes to the recorded times are copied into the ticket, and other timer
			// property changes are ignored.
			if (e.PropertyName == nameof(TimerViewModel.RecordedTimes))
			{
				ApplyTimeValues();
			}
		}

		/// <summary>
		/// The ticket holds one event a type; the timer's events replace those of the same type,
		/// and events the timer does not hold (such as the lookup time) stay.
		/// </summary>
		private void ApplyTimeValues()
		{
			// The timer can raise changes before a ticket exists, and then there is nothing to
			// update.
			if (currentTicketBase == null)
			{
				return;
			}

			// A snapshot of the timer's list is looped over, so the timer's own collection is not
			// enumerated while the ticket's list is being changed.
			foreach (var recordedTime in TimerViewModel.RecordedTimes.ToList())
			{
				// Remove then add keeps one event per type. For example, a ticket holding a
				// SaveTime event ends up with only the timer's newer SaveTime.
				currentTicketBase.RecordedTimedEvents.RemoveAll(item => item.EventType == recordedTime.EventType);
				currentTicketBase.RecordedTimedEvents.Add(recordedTime);
			}
		}

		private void ClearTimeValue(TimedEventType eventType)
		{
			// Both sides are cleared because ApplyTimeValues copies the timer's events back into
			// the ticket, so an event left in the timer would return.
			TimerViewModel.Remove(eventType);
			currentTicketBase.RecordedTimedEvents.RemoveAll(item => item.EventType == eventType);
		}

		#endregion

		#region Well, tank and meter

		private async Task HandleAfterWellTankMeterSelected(WellTankMeterSelectionFlow wellTankSelectionFlow)
		{
			// Kept so the lease meter steps can later read the selected meter from this flow.
			completedWellTankMeterSelectionFlow = wellTankSelectionFlow;
			// Lease meter tickets select a meter rather than a tank, so they hand off here and
			// skip the tank handling below.
			if (currentTicketBase.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.LeaseMeter)
			{
				await HandleWellTankMeterSelectionComplete(wellTankSelectionFlow);
				return;
			}

			var finder = Container.Get<IFinder>();
			var selectedTank = wellTankSelectionFlow.SelectedTank;
			// Reselecting the same tank keeps what was entered for it.
			if (currentTicketBase.TankId != selectedTank.TankId)
			{
				// The previous well is read before TankId is overwritten, because GetSelectedTank
				// looks up the tank by currentTicketBase.TankId.
				var previousWell = finder.GetWellByKey(GetSelectedTank()?.WellId);
				currentTicketBase.TankId = selectedTank.TankId;
				var currentWell = finder.GetWellByKey(selectedTank.WellId);
				// Only a change of well resets the crude type, so moving to another tank on the
				// same well keeps it.
				if (previousWell != currentWell)
				{
					HandleWellChange(currentWell);
				}

				ResetDueToTankChange();
			}

			RefreshMainPageViewModel();
			// The selection pages close before the load request prompt appears.
			await wellTankSelectionFlow.PopAllFlowPages();

			var incompleteLoadRequest = GetIncompleteDispatchedLoad(selectedTank);
			// A matching incomplete dispatched load is offered only when the ticket has no load
			// request yet, and answering yes applies it after the fact.
			if (incompleteLoadRequest != null && currentTicketBase.ParentLoadRequestId == null)
			{
				await Container.Get<IPopup>().ShowYesNoMessage(Strings.Get("T_AssignedLoadMatchesMeter_TankSelectionList"), async () =>
				{
					await ApplyAfterTheFactLoadRequest(incompleteLoadRequest);
				});
			}
		}

		private async Task HandleLeaseMeterSelectionAfterProperLoadRequestWasSelectedOrNotAvailable()
		{
			var finder = Container.Get<IFinder>();
			// Relies on completedWellTankMeterSelectionFlow having been set by
			// HandleAfterWellTankMeterSelected.
			var selectedMeter = completedWellTankMeterSelectionFlow.SelectedMeter;
			// Choosing the same meter again keeps what was entered for it. Otherwise the old
			// meter's well is looked up before MeterId is overwritten, and it is compared with the
			// new meter's well.
			if (currentTicketBase.MeterId != selectedMeter.MeterId)
			{
				var previousWell = finder.GetWellByKey(finder.GetMeterByKey(currentTicketBase.MeterId)?.WellId);
				currentTicketBase.MeterId = selectedMeter.MeterId;
				var currentWell = finder.GetWellByKey(selectedMeter.WellId);
				if (previousWell != currentWell)
				{
					HandleWellChange(currentWell);
				}

				ResetDueToMeterChange();
			}

			RefreshMainPageViewModel();
			await completedWellTankMeterSelectionFlow.PopAllFlowPages();
		}

		/// <summary>
		/// The crude type follows the new well unless the load request names one.
		/// </summary>
		private void HandleWellChange(Well currentWell)
		{
			// For example, a load request with crude type 3 and a new well with 7 gives 3. With no
			// load request, or none naming a crude type, the result is 7, and it is null when both
			// are null.
			currentTicketBase.EffectiveCrudeTypeId = ParentLoadRequest?.CrudeTypeId ?? currentWell?.CrudeTypeId;
		}

		private async Task GoToMeterValuesPage()
		{
			await ShowMeterInfoPage();
		}

		#endregion

		#region Comments and disagreements

		private async Task HandleLeaseCommentClicked()
		{
			var viewModel = new CommentViewModel
			{
				Comment = currentTicketBase.Comment?.Comments,
				CommentType = CommentType.EmbeddedInTicket,
				ParentType = CommentParentType.IxleRia,
			};
			viewModel.AfterSuccessfulValidation = async () =>
			{
				// Blank text removes the comment entirely. Otherwise a new Comment replaces the
				// old one, so every edit restamps the comment time.
				currentTicketBase.Comment = viewModel.Comment.IsNullOrWhiteSpace() ? null : new Comment { Comments = viewModel.Comment, CommentTimeUtc = DateTime.UtcNow };
				await RefreshAndReturnToMainPage();
			};

			await PushCommentsPage(viewModel);
		}

		private async Task HandleWitnessCommentClicked()
		{
			var viewModel = new CommentViewModel
			{
				Comment = currentTicketBase.Witness?.Comments,
				CommentType = CommentType.Witness,
				ParentType = CommentParentType.IxleRia,
				WitnessEmail = currentTicketBase.SendToWitnessEmail,
			};
			viewModel.AfterSuccessfulValidation = async () =>
			{
				currentTicketBase.Witness = viewModel.Comment.IsNullOrWhiteSpace() ? null : new Witness { Comments = viewModel.Comment, CommentTimeUtc = DateTime.UtcNow };
				// The witness email is stored even when the witness comment was cleared.
				currentTicketBase.SendToWitnessEmail = viewModel.WitnessEmail;
				await RefreshAndReturnToMainPage();
			};

			await PushCommentsPage(viewModel);
		}

		/// <summary>
		/// The driver's name is typed as first and last name; the first word is the first name.
		/// </summary>
		private async Task HandleDriverNameClicked()
		{
			var viewModel = new CommentViewModel
			{
				Comment = $"{currentTicketBase.DriverFirstName} {currentTicketBase.DriverLastName}".Trim(),
				CommentLabelText = Strings.Get("T_DriverName_SharedTicketDetails"),
				CommentType = CommentType.Other,
			};
			viewModel.AfterSuccessfulValidation = async () =>
			{
				// The split stops at two parts, so "A B C" gives first name "A" and last name "B
				// C". A single word leaves the last name null, and empty input leaves both null.
				var names = (viewModel.Comment ?? "").Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
				currentTicketBase.DriverFirstName = names.ElementAtOrDefault(0);
				currentTicketBase.DriverLastName = names.ElementAtOrDefault(1);
				await RefreshAndReturnToMainPage();
			};

			await PushCommentsPage(viewModel);
		}

		private async Task HandleRtmLoadRequestTankClicked()
		{
			await GoToEditDisagreementComment(DisagreementLocationsShared.RtmLoadRequestTank, RefreshAndReturnToMainPage);
		}

		private async Task HandleDeliveryLocationClicked()
		{
			await GoToEditDisagreementComment(DisagreementLocationsShared.DeliveryLocation, RefreshAndReturnToMainPage);
		}

		/// <summary>
		/// Offers the ticket's disagreements with the gauger, each opening its comment.
		/// </summary>
		private async Task HandleTicketDisagreementLocationClicked()
		{
			// Materialized once, so each Contains check below does not enumerate the locations
			// again.
			var locations = GetGaugerTicketDisagreementLocations().ToArray();
			var popup = new MultiOptionBox();
			popup.Title = Strings.Get("T_EnterDisagreementComment_Common");
			// Options are offered only for disagreements that already have a comment and whose
			// type is a gauger ticket location.
			foreach (var comment in currentTicketBase.DisagreementComments.Where(item => locations.Contains(item.DisagreementType)))
			{
				// Copied per iteration so that each option's callback opens its own type.
				var disagreementType = comment.DisagreementType;
				popup.AddOption(DisagreementLocationsShared.GetFriendlyDisagreementName(disagreementType), () => GoToEditDisagreementComment(disagreementType, RefreshAndReturnToMainPage));
			}

			// Replaces any open popup of the same type instead of stacking on top of it.
			await Popup.PushAndReplaceExistingOfType(popup);
		}

		/// <summary>
		/// One comment a disagreement type: the entered text replaces that of an existing comment.
		/// </summary>
		private async Task GoToEditDisagreementComment(string disagreementType, Func<Task> afterCommentEntered)
		{
			var existingComment = currentTicketBase.DisagreementComments.FirstOrDefault(item => item.DisagreementType == disagreementType);
			var viewModel = new CommentViewModel
			{
				Comment = existingComment?.Comments,
				CommentLabelText = Strings.Format("T_EnterDisagreementComment_DisagreementNames", DisagreementLocationsShared.GetFriendlyDisagreementName(disagreementType)),
				CommentType = CommentType.RtmTankDisagreement,
				ParentType = CommentParentType.IxleRia,
				IsRequired = true,
				MaxCommentLength = int.MaxValue
			};
			viewModel.AfterSuccessfulValidation = async () =>
			{
				// Looked up again when saving, so a comment added while the page was open is
				// updated rather than duplicated.
				var disagreementComment = currentTicketBase.DisagreementComments.FirstOrDefault(item => item.DisagreementType == disagreementType);
				if (disagreementComment == null)
				{
					disagreementComment = new DisagreementCommentModelShared { DisagreementType = disagreementType };
					currentTicketBase.DisagreementComments.Add(disagreementComment);
				}

				disagreementComment.Comments = viewModel.Comment;
				disagreementComment.CommentTimeUtc = DateTime.UtcNow;
				await afterCommentEntered();
			};

			await PushCommentsPage(viewModel);
		}

		private void RemoveDeliveryLocationDisagreementComment()
		{
			// Every delivery location disagreement is removed, not just the first one found.
			currentTicketBase.DisagreementComments.RemoveAll(item => item.DisagreementType == DisagreementLocationsShared.DeliveryLocation);
		}

		private async Task PushCommentsPage(CommentViewModel viewModel)
		{
			var page = new CommentsPage
			{
				Title = TicketTypeTitleText,
				BindingContext = viewModel
			};

			await PushPageAsync(page);
		}

		private async Task RefreshAndReturnToMainPage()
		{
			RefreshMainPageViewModel();
			// Returns to the most recent edit details page, dropping whatever was pushed above it.
			await PopBackToLast<OilTicketEditDetailsPage>();
		}

		#endregion

		#region Destination

		private async Task HandleDestinationClicked()
		{
			var flow = new DeliveryLocationFlow
			{
				TopTitleText = TicketTypeTitleText,
				SelectedMarketerId = currentTicketBase.MarketingCompanyId,
				PrimaryTruckingCompanyId = currentTicketBase.PrimaryTruckingCompanyId,
				ticketBaseDestination = currentTicketBase.Destination,
				LoadRequest = ParentLoadRequest,
				TimerViewModel = TimerViewModel,
			};

			// On completion the destination is replaced and any old delivery location disagreement
			// is dropped. The flow's new disagreement is added only if the flow produced one.
			await flow.StartFlow(async () =>
			{
				currentTicketBase.Destination = flow.Destination;
				RemoveDeliveryLocationDisagreementComment();
				if (flow.DisagreementComment != null)
				{
					currentTicketBase.DisagreementComments.Add(flow.DisagreementComment);
				}

				RefreshMainPageViewModel();
				await flow.PopAllFlowPages();
			});
		}

		#endregion

		#region Freight charges

		private async Task HandleAdditionalFreightChargesClicked()
		{
			await GoToAdditionalFreightChargesFlow(null);
		}

		/// <summary>
		/// The charge entered replaces the ticket's last one, as a saved charge does; nextAction is
		/// awaited once the charges page has closed.
		/// </summary>
		private async Task GoToAdditionalFreightChargesFlow(Task nextAction)
		{
			var flow = new AdditionalFreightChargesFlowRtm(currentTicketBase, parentTicketReference)
			{
				EndOfFlowBehavior = AdditionalFreightChargesFlowBase.FlowBehavior.ExitAfterFreightChargesPage,
				TimerViewModel = TimerViewModel,
			};
			flow.AfterFlowFinished += async () =>
			{
				if (flow.AdditionalFreightCharges != null)
				{
					// For example, charges [A, B] become [A, C], and an empty list becomes [C].
					// When the flow produced no charges the list stays untouched.
					if (currentTicketBase.AdditionalFreightCharges.Count > 0)
					{
						currentTicketBase.AdditionalFreightCharges.RemoveAt(currentTicketBase.AdditionalFreightCharges.Count - 1);
					}

					currentTicketBase.AdditionalFreightCharges.Add(flow.AdditionalFreightCharges);
				}

				RefreshMainPageViewModel();
				// nextAction is a task rather than a delegate, so it is only awaited here, not
				// started. Null, as passed by HandleAdditionalFreightChargesClicked, skips it.
				if (nextAction != null)
				{
					await nextAction;
				}
			};

			await flow.StartFlow();
		}

		private async Task HandleDeleteAdditionalFreightCharges()
		{
			await Popup.ShowYesNoMessage("Delete the additional freight charge?", () =>
			{
				// Only a charge not sent yet can go.
				var lastCharge = currentTicketBase.AdditionalFreightCharges.LastOrDefault();
				// With no charge, or a last charge already sent, nothing is removed, but the page
				// is still refreshed.
				if (lastCharge != null && !lastCharge.Sent)
				{
					currentTicketBase.AdditionalFreightCharges.Remove(lastCharge);
				}

				RefreshMainPageViewModel();
				return Task.CompletedTask;
			});
		}

		#endregion

		#region Trucking companies

		/// <summary>
		/// The companies hauling for the primary trucking company on the marketer's wells, by
		/// name; a row without a hauler names the primary company itself.
		/// </summary>
		private Company[] GetEligibleThirdPartyTruckingCompanies()
		{
			var finder = Container.Get<IFinder>();
			// For example, rows for primary company 10 and marketer 20 with haulers 30, none and
			// 30 give ids 30 and 10. Ids with no stored company are dropped, and the rest are
			// sorted by company name.
			return finder.GetAllWellAccess()
				.Where(item => item.PrimaryTruckingCompanyId == currentTicketBase.PrimaryTruckingCompanyId
				               && item.FirstPurchasingMarketerCompanyId == currentTicketBase.MarketingCompanyId)
				.Select(item => item.HaulingCompanyId ?? item.PrimaryTruckingCompanyId)
				.Distinct()
				.Select(item => finder.GetCompanyByKey(item))
				.Where(item => item != null)
				.OrderBy(item => item.CompanyName)
				.ToArray();
		}

		private async Task HandleSelectThirdPartyTruckingCompany(FilterableListSelectionViewModel<ToStringToDescriptionViewModel> viewModel)
		{
			var company = viewModel.SelectedItem.BackingData as Company;
			currentTicketBase.HaulingCompanyId = company.CompanyId;
			RefreshMainPageViewModel();
			await PopAsync();
		}

		#endregion

		#region Images

		private async Task GoToAddImage()
		{
			var flow = new CameraFlow(currentTicketBase);
			// The main page is refreshed when the camera flow ends, so a new image appears in the
			// list.
			flow.AfterFlowFinished = RefreshMainPageViewModel;
			await flow.StartFlow();
		}

		private async Task DebugAddImageToTicket()
		{
			await GoToAddImage();
		}

		private async Task GoToViewImage(TicketImageModel image)
		{
			var viewModel = new ViewImagePageViewModel
			{
				CanDeleteImage = !image.IsSent,
			};
			viewModel.SetFrom(image);
			var page = new ViewImagePage(viewModel);
			await PushPageAsync(page);
		}

		private async Task GoToHandleImageXButtonClicked(TicketImageModel image)
		{
			await Popup.ShowYesNoMessage(Strings.Get("T_DeleteImage_TicketImages") + "?", () =>
			{
				currentTicketBase.AssociatedImages.Remove(image);
				RefreshMainPageViewModel();
				return Task.CompletedTask;
			});
		}

		#endregion

		#region Credentials and saving

		private async Task DecideOnCredentials()
		{
			await GoToCredentialsPage();
		}

		private async Task GoToCredentialsPage()
		{
			var flow = new SubmissionCredentialsEntryFlowBase
			{
				TicketType = TicketTypeTitleText,
				PageTitle = TicketTypeTitleText,
			};
			// Saving starts only once credentials were entered successfully.
			flow.SuccessfulCredentialsEntered = HandleCredentialsEntered;
			await flow.StartFlow();
		}

		private async Task HandleCredentialsEntered()
		{
			var response = await SaveTicketAsync();
			// A failed save has already shown its message inside SaveTicketAsync, and the user
			// stays on the current page.
			if (response.Succeeded)
			{
				await GoToAfterTicketCreationFlow();
			}
		}

		/// <summary>
		/// A split ticket is stored under its parent, any other ticket at the top level; the load
		/// request and gauger ticket it was made from are kept with it. A failed save is shown.
		/// </summary>
		private async Task<SelveVia.ErrorHandling.GeneralResponse> SaveTicketAsync()
		{
			var localData = Container.Get<LocalDataTrucker>();
			// The flag makes a retry after a failed save store the ticket again without adding it
			// a second time.
			if (!isTicketAlreadyInserted)
			{
				var parentTicket = TryGetTicketFromReference(parentTicketReference);
				if (currentTicketBase is MeteredTicket meteredTicket)
				{
					// A split ticket joins its parent's child list only when the parent has the
					// same ticket type. Otherwise the ticket is added at the top level.
					if (parentTicket is MeteredTicket parentMeteredTicket)
					{
						parentMeteredTicket.ChildMeteredTickets.Add(meteredTicket);
					}
					else
					{
						localData.AddUserCreatedMeteredTicket(meteredTicket);
					}
				}
				else if (currentTicketBase is IxleRiaModel ixleRia)
				{
					if (parentTicket is IxleRiaModel parentIxleRia)
					{
						parentIxleRia.ChildIxleRias.Add(ixleRia);
					}
					else
					{
						localData.AddUserCreatedIxleRia(ixleRia);
					}
				}

				isTicketAlreadyInserted = true;
			}

			// Refreshed on every save, so the ticket carries the latest load request and gauger
			// data with it.
			currentTicketBase.CachedLoadRequest = ParentLoadRequest;
			currentTicketBase.CachedGaugerTicket = associatedGaugerData;
			// Each save attempt restamps the save time on the timer.
			TimerViewModel.AddOrUpdate(TimedEventType.SaveTime);

			// Saves all user-created data held by the local store, not only this ticket.
			var response = await localData.SaveUserCreatedData();
			if (!response.Succeeded)
			{
				await Popup.ShowMessage(response.Message);
			}

			return response;
		}

		#endregion
	}
}
