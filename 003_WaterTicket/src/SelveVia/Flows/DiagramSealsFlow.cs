/*
 * Drives the pages that record a ticket's valve seals, in a start phase or an end phase chosen by
 * StartOrEnd. In the start phase the user picks a valve, enters its seals, reviews them and may
 * add another valve. In the end phase there is no selection page: the flow visits, one at a time,
 * each valve whose starting seals call for an ending seal. Entered seals build up in
 * FlowModel.ValveSealValues, which entry pages prefill from and review pages show and write back.
 * Back on a review page undoes the last entry through lastAddedSeals, and FlowFinished is raised
 * once the phase is complete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelveVia.Dto;
using SelveVia.FlowModels;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.Pages;
using SelveVia.ViewModels;
using Xamarin.Forms;
using ValveCategory = SelveVia.Dto.ValveCategory;

namespace SelveVia.Flows
{
	/// <summary>
	/// Can be used to start and end a ticket's diagram seals.
	/// </summary>
    public class DiagramSealsFlow: FlowBase
	{
        /// <summary>
        /// The one seal review page kept on the stack. When a newer review page is pushed, this
        /// page and the pages under it from the same round are removed. It is cleared whenever the
        /// review page leaves the stack through Back or a failed check.
        /// </summary>
        SealReviewPage sealReviewPage;
        public UserRole UserRole { get; set; }

        public DiagramSealsFlow()
            : base(true)
        {
        }

		/// <summary>
		/// Seals entered in the current phase. Entry pages prefill from this list, and review pages
		/// show it and replace it.
		/// </summary>
		public DiagramSealsFlowModel FlowModel { get; private set; } = new DiagramSealsFlowModel();
		public StartOrEnd StartOrEnd { get; set; }

		/// <summary>
		/// Seals recorded in the start phase. They are read only in the end phase, to pick the
		/// valves that still need ending seals and to show beside the new seals.
		/// </summary>
		public List<Seal> PreviouslySetStartingSeals { get; private set; } = new List<Seal>();

		/// <summary>
		/// Seals added by the most recent entry page, so Back on the review page can remove exactly
		/// those.
		/// </summary>
		List<Seal> lastAddedSeals = new List<Seal>();

		public event EventHandler FlowFinished;

		public void StartFlow()
		{
			// In the end phase, First throws when no valve needs an ending seal, so
			// PreviouslySetStartingSeals must already hold such a seal.
			if (StartOrEnd == StartOrEnd.Start)
			{
				GoToTankValveSelectionPage();
			}
			else
			{
			    // just go straight into entering these values (no valve selection page on the end part of diagram seals)
                GoToSealEntryPage(GetRemainingEndingSealsYetToBeEntered().ToList().First());
            }
		}

		private void GoToTankValveSelectionPage()
		{
			var viewModel = new TankValvesSelectionViewModel(UserRole);
			// Valve types that already have seals, so the selection page knows which valves are
			// done.
			viewModel.AlreadySetValveTypes.AddRange(FlowModel.ValveSealValues.Select(item => item.ValveType));

			var page = new TankValveSelectionPage()
			{
				BindingContext = viewModel,
			};

			page.NextClicked += HandleValveSelection;
			Push(page);
		}

		void HandleValveSelection(object sender, EventArgs args)
		{
			var viewModel = (sender as TankValveSelectionPage).BindingContext as TankValvesSelectionViewModel;
			var valveType = viewModel.SelectedValveType;
			GoToSealEntryPage(valveType);
		}

		void GoToSealEntryPage(ValveTypes valveType)
		{
			if (valveType == ValveTypes.Invalid)
			{
				throw new ArgumentException(string.Format("Invalid valve type: {0}", valveType));
			}
			var viewModel = new DiagramSealEntryViewModel();
			viewModel.UserRole = UserRole;
			viewModel.ValveType = valveType;

			SealTypes? existingSealType;
			SealTypes? replacedSealType;
			// The seal kinds this valve takes in this phase decide which of the two fields are
			// prefilled.
			GetExistReplaceSealTypes(valveType, out existingSealType, out replacedSealType);

			if (existingSealType.HasValue)
			{
				var existingSealValue = FlowModel.ValveSealValues.FirstOrDefault (item => item.ValveType == valveType && item.SealType == existingSealType.Value);
				viewModel.PreviousSealViewModel.EnteredText = existingSealValue?.SealValue;
			}

			if (replacedSealType.HasValue)
			{
				var sealValue = FlowModel.ValveSealValues.FirstOrDefault (item => item.ValveType == valveType && item.SealType == replacedSealType.Value);
				// The replacing switch starts on only when a replacement seal was already entered
				// for this valve, so reopening the page shows the earlier choice.
				var isReplacing = !string.IsNullOrEmpty(sealValue?.SealValue);
				viewModel.IsReplacingSwitchOn = isReplacing;
				viewModel.NewSealViewModel.EnteredText = sealValue?.SealValue;
			}

			viewModel.StartOrEnd = StartOrEnd;
			// The start phase compares against the seals entered so far. The end phase shows the
			// start-phase seals as existing values and the seals entered so far as ending values.
			if (StartOrEnd == StartOrEnd.Start)
			{
			    viewModel.ExistingStartingValues.Clear ();
				viewModel.ExistingStartingValues.AddRange (FlowModel.ValveSealValues);
			}
			else
            {
                viewModel.ExistingStartingValues.AddRange(PreviouslySetStartingSeals);
				viewModel.ExistingEndingValues.Clear ();
				viewModel.ExistingEndingValues.AddRange (FlowModel.ValveSealValues);
			}

			var page = new DiagramSealEntryPage(UserRole)
			{
				BindingContext = viewModel,
			};
			page.NextClicked += HandleDiagramSealEntryNextClicked;

			Push(page);
		}

		void HandleDiagramSealEntryNextClicked(object sender, EventArgs e)
		{
			var viewModel = (sender as Page)?.BindingContext as DiagramSealEntryViewModel;
			ApplySeal(viewModel);
			GoToSealReviewPage();
		}

		void ApplySeal(DiagramSealEntryViewModel viewModel)
		{
			var valveType = viewModel.ValveType;
			SealTypes? existingSealType;
			SealTypes? replacedSealType;
			GetExistReplaceSealTypes(valveType, out existingSealType, out replacedSealType);

			// All seals for this valve are dropped first, so entering the same valve again
			// replaces its seals instead of duplicating them.
			FlowModel.ValveSealValues.RemoveAll(item => item.ValveType == valveType);

			// A previous seal is kept only when this phase has an existing seal type, text was
			// entered and the page shows that field; text left in a hidden field is ignored.
			var existingIsValid = existingSealType != null && !string.IsNullOrEmpty(viewModel.PreviousSealViewModel.EnteredText) && viewModel.ShowPreviousSealUi;
			// Both seals from one entry share this timestamp.
			var dateTimeUtc = DateTime.UtcNow;

			// Reset before adding, so Back undoes only this entry's seals.
			lastAddedSeals.Clear();

			if (existingIsValid)
			{
				var existingSealValue = viewModel.PreviousSealViewModel.EnteredText;
			    var sealToAdd = new Seal
			    {
			        ValveType = valveType, SealType = existingSealType.Value, SealValue = existingSealValue,
			        RecordedDateTimeUtc = dateTimeUtc
			    };
			    FlowModel.ValveSealValues.Add (sealToAdd);
                lastAddedSeals.Add(sealToAdd);
            }

			var replacingIsValid = viewModel.ShowReplacingSealUi ? !string.IsNullOrEmpty(viewModel.NewSealViewModel.EnteredText) : false;
			if (replacedSealType != null &&
				replacingIsValid)
			{
				var replacedSealValue = viewModel.NewSealViewModel.EnteredText;
			    var sealToAdd = new Seal
			    {
			        ValveType = valveType, SealType = replacedSealType.Value, SealValue = replacedSealValue,
			        RecordedDateTimeUtc = dateTimeUtc
			    };
			    FlowModel.ValveSealValues.Add(sealToAdd);
                lastAddedSeals.Add(sealToAdd);
            }
		}

		void GetExistReplaceSealTypes (ValveTypes valveType, out SealTypes? existingSealType, out SealTypes? replacedSealType)
		{
			existingSealType = null;
			replacedSealType = null;

			// Start phase: a NotATankSensor valve takes only a Starting seal, and any other
			// category takes an OpenDevice seal plus an optional CloseDevice replacement. End
			// phase: only a replacement is taken, CloseDevice for NotATankSensor and Starting
			// otherwise.
			if (StartOrEnd == StartOrEnd.Start)
			{
				if (valveType.GetValveCategory(UserRole) == ValveCategory.NotATankSensor)
					existingSealType = SealTypes.Starting;
				else
				{
					existingSealType = SealTypes.OpenDevice;
					replacedSealType = SealTypes.CloseDevice;
				}
			}
			else
			{
				if (valveType.GetValveCategory(UserRole) == ValveCategory.NotATankSensor)
					replacedSealType = SealTypes.CloseDevice;
				else
					replacedSealType = SealTypes.Starting;
			}
		}

		void GoToSealReviewPage()
		{
			var viewModel = CreateSealReviewViewModel();
			var page = CreateSealReviewPage(viewModel);
			PushSealReviewPage(page);
		}

		void PushSealReviewPage(SealReviewPage page)
		{
			Push(page);

		    // The new page is pushed first, then the earlier round is removed from below it.
		    if (sealReviewPage != null)
            {
	            var hasValveSelectionPage = StartOrEnd == StartOrEnd.Start;
                // Remove the previously pushed seal review page and the previous entry page (and the valve selection page when starting).
                var navigation = Container.Get<INavigation>();
                var navigationStack = navigation.NavigationStack;
                // Example, start phase: in [Sel1, Entry1, Review1, Sel2, Entry2, Review2], Review1
                // sits at i, so Review1, Entry1 at i-1 and Sel1 at i-2 are removed, leaving one
                // round. Removing from the top down keeps the lower indexes on the same pages.
                var indexOfSealReviewPage = navigationStack.ToList().IndexOf(sealReviewPage);
                navigation.RemovePage(sealReviewPage);
                navigation.RemovePage(navigationStack[indexOfSealReviewPage - 1]);
                if (hasValveSelectionPage)
                {
                    navigation.RemovePage(navigationStack[indexOfSealReviewPage - 2]);
                }
            }

            sealReviewPage = page;
		}

		SealReviewPage CreateSealReviewPage(SealReviewViewModel viewModel)
		{
			var page = new SealReviewPage()
			{
				BindingContext = viewModel,
			};
			page.NextClicked += HandleSealReviewNextClicked;
			page.BackClicked += HandleSealReviewBackClicked;
			page.AddAnotherClicked += HandleSealReviewAddAnotherClicked;
			return page;
		}

		void HandleSealReviewAddAnotherClicked(object sender, EventArgs e)
		{
			var viewModel = ((Page)sender).BindingContext as SealReviewViewModel;
			// The review page's starting seals replace the flow's list before another valve is
			// chosen.
			ApplySealsFrom (viewModel);
			GoToTankValveSelectionPage ();
		}

		SealReviewViewModel CreateSealReviewViewModel()
		{
			if (FlowModel.Well == null || FlowModel.Tank == null)
			{
				throw new InvalidOperationException("Well and Tank need to be set");
			}

			var viewModel = new SealReviewViewModel();
			viewModel.UserRole = UserRole;
			viewModel.Well = FlowModel.Well;
			viewModel.Tank = FlowModel.Tank;

			viewModel.StartOrEnd = StartOrEnd;
			if (StartOrEnd == StartOrEnd.Start)
			{
				// Only the start phase can add another valve, because the end phase walks the
				// required valves by itself.
				viewModel.AddAnotherButtonIsVisible = true;
				viewModel.StartingSeals.AddRange (FlowModel.ValveSealValues);
			}
			else
			{
				viewModel.AddAnotherButtonIsVisible = false;
				viewModel.StartingSeals.AddRange(PreviouslySetStartingSeals);
				viewModel.EndingSeals.AddRange (FlowModel.ValveSealValues);
			}

			return viewModel;
		}

		void HandleSealReviewBackClicked(object sender, EventArgs args)
		{
            // Cleared because Back pops this review page, so the next push must not try to remove
            // it.
            sealReviewPage = null;
			FlowModel.ValveSealValues.RemoveAll(item => lastAddedSeals.Contains(item));

			Container.Get<INavigation>().PopAsync();
		}

		void HandleSealReviewNextClicked(object sender, EventArgs args)
		{
			var viewModel = ((Page)sender).BindingContext as SealReviewViewModel;
			ApplySealsFrom (viewModel);
			if (StartOrEnd == StartOrEnd.Start)
			{
				// The only check is that at least one seal exists. On failure, dismissing the
				// message returns the user to the first valve selection page, which removes the
				// review page.
				var message = GetStartingSealsFailedValidationMessage();
				if (!string.IsNullOrEmpty(message))
				{
				    Container.Get<IPopup>().ShowMessage(message, () =>
				    {
					    sealReviewPage = null;
					    PopBackToFirst<TankValveSelectionPage>();
				    });
					return;
				}

				Finished ();
			}
			else
			{
				// check if there are more to enter
			    var valvesNeedingSealsLeft = GetRemainingEndingSealsYetToBeEntered();
			    // Valves that already have an entry are skipped, so each Next moves to the next
			    // valve still missing one.
			    if (valvesNeedingSealsLeft.Any())
			    {
				    GoToSealEntryPage(valvesNeedingSealsLeft.First());
				}
				else
				{
					Finished ();
				}
			}
		}

		void ApplySealsFrom (SealReviewViewModel viewModel)
		{
			// The list is replaced rather than merged, because the review page's list is taken as
			// the full set for this phase.
			FlowModel.ValveSealValues.Clear();
			if (StartOrEnd == StartOrEnd.Start)
			{
				FlowModel.ValveSealValues.AddRange(viewModel.StartingSeals);
			}
			else
			{
				FlowModel.ValveSealValues.AddRange(viewModel.EndingSeals);
			}
		}

		string GetStartingSealsFailedValidationMessage()
		{
			// At least 1 seal
			if (FlowModel.ValveSealValues.Count == 0)
			{
				return "At least one seal is required";
			}
			return null;
		}

		public IEnumerable<ValveTypes> GetValvesNeedingEndingSeals()
		{
			// NotATankSensor valves with any starting seal need an ending seal, and TankSensor
			// valves need one only when they had a CloseDevice seal. Example: A (NotATankSensor,
			// Starting) plus B (TankSensor, OpenDevice and CloseDevice) gives A and B.
			var openingValvesNeedingEnding = PreviouslySetStartingSeals.Where(item => item.ValveType.GetValveCategory(UserRole) == ValveCategory.NotATankSensor).Select(item => item.ValveType);
			var closingValvesNeedingEnding = PreviouslySetStartingSeals.Where(item => item.ValveType.GetValveCategory(UserRole) == ValveCategory.TankSensor && item.SealType == SealTypes.CloseDevice).Select(item => item.ValveType);

			return openingValvesNeedingEnding.Concat(closingValvesNeedingEnding);
		}

		IEnumerable<ValveTypes> GetRemainingEndingSealsYetToBeEntered()
		{
		    // Evaluated lazily, so each enumeration reflects the current ValveSealValues, and
		    // Except also drops duplicate valve types. Example: with A and B needed and A entered,
		    // only B is left.
		    var valveTypesNeedingEnding = GetValvesNeedingEndingSeals();

		    var alreadyEnteredValveTypes = FlowModel.ValveSealValues.Select(item => item.ValveType);

            return valveTypesNeedingEnding.Except(alreadyEnteredValveTypes);
		}

		void Finished()
		{
			// Raised with null event args.
			FlowFinished?.Invoke(this, null);
		}

		void Push(Page page)
		{
			// The push is not awaited.
			Container.Get<INavigation>().PushAsync(page);
		}
    }
}
