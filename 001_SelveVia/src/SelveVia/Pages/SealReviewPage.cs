/*
 * Shows a read-only review of the seals recorded for a well and tank, grouped by valve type, with
 * an X button on seals that belong to the current start or end phase. The well and tank fields are
 * bound once in the constructor, while the seal rows are rebuilt in their own StackLayout whenever
 * the binding context changes. Each row binds to its own Seal object. Deleting a seal removes it
 * from the view model's StartingSeals or EndingSeals list and then drops its row. Navigation goes
 * out through NextClicked, BackClicked and AddAnotherClicked.
 */
using System;
using System.Linq;
using SelveVia.Dto;
using SelveVia.Forms.Views;
using SelveVia.Interfaces;
using SelveVia.Views;
using Xamarin.Forms;
using SelveVia.Models;
using SelveVia.ViewModels;

namespace SelveVia.Pages
{
	public class SealReviewPage : FlowScrollingPageBase
	{
		// Layout
		StackLayout sealsStackLayout;

		// Readonlyadders
		ReadonlyDisplayAdder sealsDisplayAdder;

		// View Models
		SealReviewViewModel ViewModel { get { return (SealReviewViewModel)BindingContext; } }

		// Events
		public event EventHandler NextClicked;
		public event EventHandler BackClicked;
		public event EventHandler AddAnotherClicked;

		public SealReviewPage() : base(true)
		{
			// CreateLayout calls RefreshSealValues before any context exists, which places the
			// seal StackLayout between the tank field and the buttons.
			CreateLayout();
			BindingContextChanged += HandleBindingContextChangedInternal;
		}

		void HandleBindingContextChangedInternal(object sender, EventArgs e)
		{
			RefreshSealValues();
		}

		void CreateLayout()
		{
			Title = "Review Seals";
			var mainReadonly = new ReadonlyDisplayAdder();
			MainStackLayout.Spacing = 3;
			mainReadonly.StackLayout = MainStackLayout;

			mainReadonly.AddBoundLeftRightField("Well", nameof(SealReviewViewModel.WellName));
			mainReadonly.AddBoundLeftRightField("Tank Number", nameof(SealReviewViewModel.TankNumber));
			RefreshSealValues();

			CreateCommentBox();
			CreateAddAnotherButton();

			AddBackNextButtons(
				() => NextClicked?.Invoke(this, EventArgs.Empty),
				() => BackClicked?.Invoke(this, EventArgs.Empty)
			);
		}

		void CreateAddAnotherButton()
		{
			var addAnotherButton = new StyledButton();
			addAnotherButton.Text = "Edit/Add Another";
			addAnotherButton.AutomationId = "EditAddAnother_Button";
			addAnotherButton.Clicked += (@not, used) => { AddAnotherClicked.Invoke(this, null); };
			addAnotherButton.SetBinding(IsVisibleProperty, nameof(ViewModel.AddAnotherButtonIsVisible));
			MainStackLayout.Children.Add(addAnotherButton);
		}

		void RefreshSealValues()
		{
			// The seal layout is created once and reused, so later refreshes keep its place in
			// MainStackLayout.
			if (sealsDisplayAdder == null)
			{
				sealsDisplayAdder = new ReadonlyDisplayAdder();
				sealsStackLayout = new StackLayout();
				sealsStackLayout.Spacing = 3;
				sealsDisplayAdder.StackLayout = sealsStackLayout;
				MainStackLayout.Children.Add(sealsStackLayout);
			}

			// Old rows are cleared before rows are added again, so a new context doesn't duplicate
			// them.
			sealsStackLayout.Children.Clear();
			sealsDisplayAdder.AddGap(10);

			if (ViewModel != null)
			{
				// Only the valve types returned for the user's role are listed, in that order.
				foreach (ValveTypes ValveType in ValveTypeExtensions.GetValveTypesForUser(ViewModel.UserRole))
				{
					ShowValvesFor(ValveType, ViewModel.UserRole);
				}
			}
		}

		void ShowValvesFor(ValveTypes valveType, UserRole userRole)
		{
			Seal openSeal, closeSeal, roSeal;
			bool openCanDelete, closeCanDelete, roCanDelete;
			// For producer valves, O shows the Existing seal and C shows the Close seal, both from
			// StartingSeals, and RO shows the Open seal from EndingSeals. For other valves, O
			// comes from StartingSeals, C comes from EndingSeals, and there is no RO row. Rows are
			// removable only when they belong to the current phase. For example, in the End phase
			// a producer valve allows removing only RO.
			if (valveType.GetValveCategory(userRole) == ValveCategory.ProducerValves)
			{
				openSeal = ViewModel.StartingSeals.FirstOrDefault(item => item.ValveType == valveType && item.SealType == SealTypes.Existing);
				openCanDelete = ViewModel.StartOrEnd == ViewModels.StartOrEnd.Start;
				closeSeal = ViewModel.StartingSeals.FirstOrDefault(item => item.ValveType == valveType && item.SealType == SealTypes.Close);
				closeCanDelete = ViewModel.StartOrEnd == ViewModels.StartOrEnd.Start;
				roSeal = ViewModel.EndingSeals.FirstOrDefault(item => item.ValveType == valveType && item.SealType == SealTypes.Open);
				roCanDelete = ViewModel.StartOrEnd == ViewModels.StartOrEnd.End;
			}
			else
			{
				openSeal = ViewModel.StartingSeals.FirstOrDefault(item => item.ValveType == valveType && item.SealType == SealTypes.Open);
				openCanDelete = ViewModel.StartOrEnd == ViewModels.StartOrEnd.Start;
				closeSeal = ViewModel.EndingSeals.FirstOrDefault(item => item.ValveType == valveType && item.SealType == SealTypes.Close);
				closeCanDelete = ViewModel.StartOrEnd == ViewModels.StartOrEnd.End;
				roSeal = null;
				roCanDelete = false;
			}

			var _ = valveType.GetFriendlyName();

			TryCreateSealValueDisplay(openSeal,
				"O",
				openCanDelete,
				userRole);

			TryCreateSealValueDisplay(closeSeal,
				"C",
				closeCanDelete,
				userRole);

			TryCreateSealValueDisplay(roSeal,
				"RO",
				roCanDelete,
				userRole);

			// The gap after a valve group is added only when at least one of its rows was shown.
			if (openSeal != null || closeSeal != null || roSeal != null)
			{
				sealsDisplayAdder.AddGap(7);
			}
		}

		/// <summary>
		/// A null seal adds nothing. Otherwise the label is the valve's friendly name plus the
		/// suffix, such as "(C)".
		/// </summary>
		void TryCreateSealValueDisplay(Seal sealValue, string suffix, bool canRemove, UserRole userRole)
		{
			if (sealValue != null)
			{
				string frontText;
				frontText = sealValue.ValveType.GetFriendlyName() + " (" + suffix + ")";

				var grid = sealsDisplayAdder.AddBoundLeftRightField(
					frontText,
					nameof(Seal.SealValue));
				// The row binds to the seal itself, so its right-hand value shows and follows
				// Seal.SealValue.
				grid.BindingContext = sealValue;

				// A third column, 50 units wide, holds the X button at column 2.
				grid.ColumnDefinitions.Add(new ColumnDefinition
				{
					Width = new GridLength(50)
				});

				if (canRemove)
				{
					var removeButton = new StyledButton { Text = "X" };
					removeButton.Clicked += (not, used) =>
					{
						// In the Start phase, an Existing producer seal can't be deleted while
						// StartingSeals holds a Close seal for the same valve type.
						if (ViewModel.StartOrEnd == ViewModels.StartOrEnd.Start &&
						   sealValue.ValveType.GetValveCategory(userRole) == ValveCategory.ProducerValves &&
						   sealValue.SealType == SealTypes.Existing &&
						   ViewModel.StartingSeals.Any(item => item.ValveType == sealValue.ValveType &&
											item.SealType == SealTypes.Close))
						{
							Container.Get<IPopup>().ShowMessage(
								"This seal is required because a closing seal has been recorded. Delete the closing seal first to delete this seal.");
							return; // don't allow user to remove opening seals if closing values exist
						}
						// StartingSeals is checked first, and the seal is removed from whichever
						// list holds it.
						if (ViewModel.StartingSeals.Contains(sealValue))
						{
							ViewModel.StartingSeals.Remove(sealValue);
						}
						else if (ViewModel.EndingSeals.Contains(sealValue))
						{
							ViewModel.EndingSeals.Remove(sealValue);
						}
						// Only this row is removed; the group's gap stays until the next refresh.
						sealsStackLayout.Children.Remove(grid);
					};
					// This gives IDs such as "CRemove_Button", shared by every row with the same
					// suffix.
					removeButton.AutomationId = suffix + "Remove_Button";
					grid.Children.Add(removeButton, 2, 0);
				}
			}
		}

		void CreateCommentBox()
		{
		}
	}
}
