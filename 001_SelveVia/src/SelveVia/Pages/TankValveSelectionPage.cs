/*
 * Lets the user choose a tank valve either by touching it on a diagram or by picking it from a
 * list; both paths set the view model's SelectedIndex. The diagram gets its own binding context,
 * ValvesDiagramViewModel, each time the page's binding context changes. A touch highlights the
 * matching diagram location and moves the picker, which is bound to SelectedIndex. Next raises
 * NextClicked.
 */
using System;
using SelveVia.Dto;
using SelveVia.Forms;
using SelveVia.Forms.Views;
using SelveVia.ViewModels;
using SelveVia.Views;
using Xamarin.Forms;

namespace SelveVia.Pages
{
    public class TankValveSelectionPage : FlowScrollingPageBase
    {
        public TankValvesSelectionViewModel ViewModel => BindingContext as TankValvesSelectionViewModel;

        public event EventHandler NextClicked;

        TankValvesView tankValvesView;

        public TankValveSelectionPage() : base(true)
        {
            CreateLayout();
            // The handler is attached after CreateLayout, because it uses tankValvesView.
            BindingContextChanged += HandleBindingContextChanged;
        }

        void HandleBindingContextChanged(object sender, EventArgs e)
        {
            // A null context is skipped. A context with no diagram view model throws, so the
            // diagram is never left unbound.
            if (BindingContext != null)
            {
                if (ViewModel.ValvesDiagramViewModel == null)
                {
                    throw new InvalidOperationException("ValvesDiagramViewModel must be set to a non-null value");
                }

                tankValvesView.BindingContext = ViewModel.ValvesDiagramViewModel;
            }
        }

        void CreateLayout()
        {
            Title = "Tank Valve Seals";

            tankValvesView = new TankValvesView();
            tankValvesView.HeightRequest = 375;

            tankValvesView.InternalScale = 1.5;

            tankValvesView.ValveTouched += HandleValveTouched;
            MainStackLayout.Children.Add(tankValvesView);

            AddGap(5);

            var selectYourValveMessage = new StyledLabel
            {
                Text = "Select a valve:"
            };

            MainStackLayout.Children.Add(selectYourValveMessage);

            var valvesPicker = new ExtendedPicker();
            // Both bindings resolve against the page's binding context; the picker's SelectedIndex
            // binding writes the user's choice back to the view model.
            valvesPicker.SetBinding(Picker.ItemsSourceProperty, nameof(ViewModel.AvailableValveNames));
            valvesPicker.SetBinding(Picker.SelectedIndexProperty, nameof(ViewModel.SelectedIndex));
            valvesPicker.AutomationId = "ValveSelection";
            MainStackLayout.Children.Add(valvesPicker);

            AddGap(10);

            var valveAlreadySetMessage = new StyledLabel
            {
                Text = "You have already entered a seal for this valve. Click \"Next\" to change the seal"
            };

            // Shown only while ShowAlreadySetMessage is true.
            valveAlreadySetMessage.SetBinding(IsVisibleProperty, nameof(ViewModel.ShowAlreadySetMessage));
            MainStackLayout.Children.Add(valveAlreadySetMessage);

            AddBackNextButtons(() => NextClicked(this, EventArgs.Empty));
        }

        /// <summary>
        /// Each location is highlighted only if its type matches the touched valve, which clears
        /// earlier highlights. For locations [A, B, C], touching B highlights only B and sets
        /// SelectedIndex to 1. If nothing matches, every highlight is cleared and SelectedIndex
        /// becomes -1. If several match, the last index wins.
        /// </summary>
        void HandleValveTouched(ValveTypes valve)
        {
            var valves = ViewModel.ValvesDiagramViewModel.TankValveLocations;

            var matchingValveIndex = -1;

            for (var valveIndex = 0; valveIndex < valves.Count; valveIndex++)
            {
                var valveVm = valves[valveIndex];
                var match = valveVm.ValveType == valve;
                valveVm.IsHighlighted = match;
                if (match)
                {
                    matchingValveIndex = valveIndex;
                }
            }

            ViewModel.SelectedIndex = matchingValveIndex;
        }
    }
}
