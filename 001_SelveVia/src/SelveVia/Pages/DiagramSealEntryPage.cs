/*
 * Builds a seal-entry page for one valve: a tank diagram, a previous-seal section and a new-seal
 * section (each a toggle, a label and a barcode view), a picker for why the seal changed, and
 * back/next buttons. The page's binding context is assigned from outside after construction. A
 * BindingContextChanged handler then gives the previous-seal and new-seal sub-view-models to the
 * two barcode views and highlights the valve type on the diagram. Next only raises NextClicked for
 * the owner to handle.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using SelveVia.Dto;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.ViewModels;
using SelveVia.Views;
using System;
using Xamarin.Forms;
using SelveVia.Forms;
using SelveVia.Forms.Views;

namespace SelveVia.Pages
{
    public class DiagramSealEntryPage : FlowScrollingPageBase
    {
        private TankValvesView tankValvesView;
        private BarcodeView previousSealView;
        private BarcodeView newSealView;

        /// <summary>
        /// Null until a DiagramSealEntryViewModel is assigned as the binding context.
        /// </summary>
        private DiagramSealEntryViewModel ViewModel => BindingContext as DiagramSealEntryViewModel;
        public event EventHandler NextClicked;

        public DiagramSealEntryPage(UserRole userRole) : base(true)
        {
            // The layout is built before the handler is attached, because the handler writes to
            // views that CreateLayout creates.
            CreateLayout(userRole);

            BindingContextChanged += HandleBindingContextChanged;
        }

        private void HandleBindingContextChanged(object sender, EventArgs e)
        {
            // With a null view model, both barcode views get a null context and Highlight is not
            // called.
            previousSealView.BindingContext = ViewModel?.PreviousSealViewModel;
            newSealView.BindingContext = ViewModel?.NewSealViewModel;

            if (ViewModel != null)
            {
                (tankValvesView.BindingContext as TankValvesViewModel).Highlight(ViewModel.ValveType);
            }
        }

        private void CreateLayout(UserRole userRole)
        {
            Title = "Enter Seal Value";

            AddTankView(userRole);
            AddGap(5);
            AddSealEntryUi();

            AddButtons();
        }

        private void AddTankView(UserRole userRole)
        {
            tankValvesView = new TankValvesView();
            // The diagram gets its own view model built from the user role, so it does not inherit
            // the page's context; the handler casts it back to call Highlight.
            tankValvesView.BindingContext = new TankValvesViewModel(userRole);
            MainStackLayout.Children.Add(tankValvesView);
        }

        private void AddSealEntryUi()
        {
            AddPreviousSealUi();
            AddGap(5);

            AddNewSealUi();
            AddWhyChangedPicker();
        }

        private void AddWhyChangedPicker()
        {
            var picker = new ExtendedPicker();
            picker.SetBinding(Picker.ItemsSourceProperty, "SealChangeEvents");
            picker.SetBinding(VisualElement.IsVisibleProperty, "ShowSealChangeEventUi");
            MainStackLayout.Children.Add(picker);
        }

        private void AddNewSealUi()
        {
            var toggle = new ExtendedLabeledToggleSwitch();
            toggle.LabelText = "I am closing this valve";
            // This toggle and the label below inherit the page's context, so their bindings read
            // the page view model.
            toggle.SetBinding(VisualElement.IsVisibleProperty, "ShowIAmClosingSwitch");
            toggle.SetBinding(ExtendedToggleSwitch.IsToggledProperty, "IsReplacingSwitchOn");
            toggle.HorizontalOptions = LayoutOptions.Start;
            MainStackLayout.Children.Add(toggle);

            var label = new StyledLabel();
            label.SetBinding(Label.TextProperty, "NewSealLabelText");
            label.SetBinding(VisualElement.IsVisibleProperty, "ShowReplacingSealUi");
            MainStackLayout.Children.Add(label);

            newSealView = new BarcodeView();
            // Once HandleBindingContextChanged gives this view its own context,
            // IsEntireViewVisible is read from the new-seal sub-view-model, not from the page view
            // model.
            newSealView.SetBinding(VisualElement.IsVisibleProperty, "IsEntireViewVisible");            
            MainStackLayout.Children.Add(newSealView);
        }

        private void AddPreviousSealUi()
        {
            var toggle = new ExtendedLabeledToggleSwitch();
            toggle.LabelText = "This valve has a seal";
            toggle.SetBinding(VisualElement.IsVisibleProperty, "AllowSwitchingExistingSeal");
            toggle.SetBinding(ExtendedToggleSwitch.IsToggledProperty, "ExistingValveHasSeal");
            toggle.HorizontalOptions = LayoutOptions.Start;
            MainStackLayout.Children.Add(toggle);

            var label = new StyledLabel();
            label.SetBinding(Label.TextProperty, "PreviousSealLabel");
            label.SetBinding(VisualElement.IsVisibleProperty, "ShowPreviousSealUi");

            MainStackLayout.Children.Add(label);

            previousSealView = new BarcodeView();
            // Resolved against the previous-seal sub-view-model once the handler assigns it.
            previousSealView.SetBinding(VisualElement.IsVisibleProperty, "IsEntireViewVisible");            
            MainStackLayout.Children.Add(previousSealView);            
        }

        private void AddButtons()
        {
            AddBackNextButtons(
                HandleNextClicked,
                null,
                out var backButton, out var nextButton);

            // Only the next button is customized: its caption comes from the view model's
            // NextButtonText.
            nextButton.SetBinding(Button.TextProperty, "NextButtonText");
        }

        private void HandleNextClicked()
        {
            NextClicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
