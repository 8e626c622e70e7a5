/*
 * Builds a vertical seal-editing form whose controls bind by property name to a
 * ValveSealsEditViewModel supplied later as BindingContext. The constructor adds a gauger
 * description label, a manual start/end time section, then three seal sections (off, on, reopen)
 * separated by gaps. For each section, a Create...RowValues method fills a SealSectionUiValues
 * record of binding paths and ids. AddSealSection turns that record into a framed grid through
 * CreateSealEntryGridWithScanButton and adds a disagreement comment view to it. Only the first
 * section's label depends on the constructor arguments; the other two are fixed.
 */
using System;
using Xamarin.Forms;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Views;
using SelveVia.Pages;
using SelveVia.ViewModels;
using SelveVia.Forms;
using SelveVia.Forms.ValueConverters;
using SelveVia.Models;
using SelveVia.Dto;
using SelveVia.ErrorHandling;
using SelveVia.Forms.Views;

namespace SelveVia.Views
{
    public class ValveSealsEditView : StackLayout
    {
        public class Ids
        {   
            public const string SealOffEntry = nameof(SealOffEntry);
            public const string SealOffDisagreeButton = nameof(SealOffDisagreeButton);
            public const string SealOffDisagreeComments = nameof(SealOffDisagreeComments);

            public const string SealOnEntry = nameof(SealOnEntry);
            public const string SealOnDisagreeButton = nameof(SealOnDisagreeButton);
            public const string SealOnDisagreeComments = nameof(SealOnDisagreeComments);

            public const string SealReopenEntry = nameof(SealReopenEntry);
            public const string SealReopenDisagreeButton = nameof(SealReopenDisagreeButton);
            public const string SealReopenDisagreeComments = nameof(SealReopenDisagreeComments);           
        }        

        /// <summary>
        /// Returns the view itself, so adding to MainStackLayout.Children adds directly to this
        /// StackLayout, in call order.
        /// </summary>
        StackLayout MainStackLayout { get => this; }
        /// <summary>
        /// Null until BindingContext holds a ValveSealsEditViewModel. In this file it is only used
        /// inside nameof, which yields the bare property name at compile time, so building the
        /// bindings needs no instance.
        /// </summary>
        public ValveSealsEditViewModel ViewModel { get => BindingContext as ValveSealsEditViewModel; }

        // userRole & valveType is only used by IxleRia
        public ValveSealsEditView(
            UserRole userRole = UserRole.NotSpecified, 
            ValveTypes? valveType = null, 
            bool isIxleRia = false
        ) : base()
        {
            // StackLayout shows children in the order they are added, so this call order fixes the
            // on-screen order: description, time entry, then the three seal sections.
            FlowPageBase.AddGaugerDescriptionLabelTo("HasGaugerData", this);

            AddManualTimeEntryUi();         

            // Seals
            var firstSealsRowValues = CreateFirstSealsRowValues(userRole, valveType, isIxleRia);
            AddSealSection(firstSealsRowValues);
                        
            AddGap(15);
            var secondSealsRowValues = CreateSecondSealsRowValues(userRole, valveType);
            AddSealSection(secondSealsRowValues);
                        
            AddGap(15);
            var thirdSealsRowValues = CreateThirdSealsRowValues();
            AddSealSection(thirdSealsRowValues);
        }

        void AddManualTimeEntryUi()
        {
            var stackLayout = new StackLayout
            {
                Margin = new Thickness(0),
            };
            // When CanEnterManualStartEndTime is false, the warning label and the time view below
            // are hidden together with this container.
            stackLayout.SetBinding(IsVisibleProperty, nameof(ViewModel.CanEnterManualStartEndTime));
            MainStackLayout.Children.Add(stackLayout);

            // Warning
            var labelWarning = new StyledLabel
            {                
                Text = Strings.Get("T_TapToAdjustTimes_HeightSealsFlow"),
                Margin = new Thickness(10, 0, 0, 0)
            };
            stackLayout.Children.Add(labelWarning);

            // Content
            var startStopTimeView = new StartAndEndTimeView
            {
                Margin = new Thickness(10, 0, 0, 0)
            };
            stackLayout.Children.Add(startStopTimeView);
        }

        /// <summary>
        /// One record per seal section, all strings: a label string id, automation ids, and binding
        /// paths resolved against the BindingContext. AddSealSection skips the grid visibility
        /// binding when that path is null or empty.
        /// </summary>
        class SealSectionUiValues
        {
            public string IsSealEntryGridVisibleBinding;
            public string LabelStringId;
            public string SealEntryBinding;
            public string IsEntryEditableBinding;
            public string EntryAutomationId;
            public string IsButtonNASwitchToggled;
            public string IsButtonNASwitchVisible;
            public string IsSealSwitchEnabled;
            public string IsDisagreeCommentVisibleBinding;
            public string DisagreeCommentBinding;
            public string DisagreeCommentAutomationId;
        }

        /// <summary>
        /// Picks the first section's label. For example, userRole Tech with valveType Drain and
        /// isIxleRia true gives the "existing" label. A non-Tech role with Drain and isIxleRia true
        /// gives the generic label. A null valveType, or any role with isIxleRia false and a
        /// non-Drain valve, keeps the SealOff label.
        /// </summary>
        SealSectionUiValues CreateFirstSealsRowValues(UserRole userRole, ValveTypes? valveType, bool isIxleRia)
        {
            var sealSectionUiValues = new SealSectionUiValues
            {
                LabelStringId = "T_SealOff_HeightSealsFlow",
            };

            // UnexpectedClose           
            var isSupplementingUnexpectedClose = userRole == UserRole.Tech
                && valveType.HasValue
                && valveType != ValveTypes.Sales;

            // Only a drain valve on a ixleria uses the generic label.
            var needsSecondRow = valveType == ValveTypes.Drain && isIxleRia;

            // The tech case is checked first, so a tech on a drain valve ixleria still gets the
            // "existing" label.
            if (isSupplementingUnexpectedClose)
            {
                // A Tech role with a non-null valveType other than Sales gets this label.
                sealSectionUiValues.LabelStringId = "T_SealExisting_HeightSealsFlow";
            }
            // Other flows
            else if (needsSecondRow)
            {
                sealSectionUiValues.LabelStringId = "T_SealGeneric_HeightSealsFlow";
            }

            // Bindings
            sealSectionUiValues.IsSealEntryGridVisibleBinding = nameof(ViewModel.IsFirstRowVisible);            
            // From here on, every path points at the Off-prefixed members of the view model. Only
            // the label text varies between flows.
            sealSectionUiValues.SealEntryBinding = nameof(ViewModel.EffectiveOffSeal);
            sealSectionUiValues.IsEntryEditableBinding = nameof(ViewModel.IsOffSealEntryEnabled);
            sealSectionUiValues.EntryAutomationId = Ids.SealOffEntry;
            sealSectionUiValues.IsButtonNASwitchToggled = nameof(ViewModel.IsOffButtonNASwitchToggled);
            sealSectionUiValues.IsButtonNASwitchVisible = nameof(ViewModel.IsOffButtonNASwitchVisible);
            sealSectionUiValues.IsSealSwitchEnabled = nameof(ViewModel.IsOffSealSwitchEnabled);            
            sealSectionUiValues.IsDisagreeCommentVisibleBinding = nameof(ViewModel.HasOffSealGaugerData);
            sealSectionUiValues.DisagreeCommentBinding = nameof(ViewModel.OffSealDisagreementComment);     
            sealSectionUiValues.DisagreeCommentAutomationId = Ids.SealOffDisagreeComments;

            return sealSectionUiValues;
        }

        /// <summary>
        /// Builds one section: a framed grid with label, entry, scan button and N/A switch, added
        /// to this layout, then a comment view placed inside the same grid.
        /// </summary>
        void AddSealSection(SealSectionUiValues sealSectionUiValues)
        { 
            // Main seal area          
            var sealGrid = CreateSealEntryGridWithScanButton(
                Strings.Get(sealSectionUiValues.LabelStringId),
                sealSectionUiValues.SealEntryBinding,
                sealSectionUiValues.IsEntryEditableBinding,    
                sealSectionUiValues.EntryAutomationId,       
                sealSectionUiValues.IsButtonNASwitchToggled,
                sealSectionUiValues.IsButtonNASwitchVisible,
                sealSectionUiValues.IsSealSwitchEnabled
            );


            // All three Create... methods set this path, so each section's grid is bound. The
            // check only matters for a record left without one.
            var isSealEntryGridVisibleBinding = !string.IsNullOrEmpty(sealSectionUiValues.IsSealEntryGridVisibleBinding);
            if (isSealEntryGridVisibleBinding)
            {
                sealGrid.SetBinding(IsVisibleProperty, sealSectionUiValues.IsSealEntryGridVisibleBinding);
            }

            // Appended to end of sealForm
            MainStackLayout.Children.Add(sealGrid);

            // The comment view gets its own visibility binding, here the section's
            // Has...GaugerData flag, so it can show or hide independently of the grid's other
            // rows.
            var disagreeCommentView = FlowPageBase.CreateCommentView(
                sealSectionUiValues.IsDisagreeCommentVisibleBinding,
                sealSectionUiValues.DisagreeCommentBinding,
                sealSectionUiValues.DisagreeCommentAutomationId
            );

            disagreeCommentView.Margin = new Thickness(3, 0, 3, 0);

            // Row 4 of the six auto-sized rows, spanning both columns, so the comment sits inside
            // the section's background frame below the N/A switch row.
            sealGrid.Children.Add(disagreeCommentView, 0, 4);
            Grid.SetColumnSpan(disagreeCommentView, 2);
        }

        /// <summary>
        /// Adds a transparent spacer of the given height to the end of this layout. When a
        /// visibility binding path is given, the spacer can collapse along with a bound section.
        /// </summary>
        protected BoxView AddGap(float size, string visibilityBinding = null)
        {
            var box = new BoxView
            {
                HeightRequest = size,
                Color = Color.Transparent
            };
            
            if (!string.IsNullOrEmpty(visibilityBinding))
            {                
                box.SetBinding(IsVisibleProperty, visibilityBinding);
            }

            // Children is the same collection as MainStackLayout.Children, so the gap lands after
            // whatever was added before it.
            Children.Add(box);

            return box;
        }

        /// <summary>
        /// The parameters are not read; the second section's values are the same for every role and
        /// valve type.
        /// </summary>
        SealSectionUiValues CreateSecondSealsRowValues(UserRole userRole, ValveTypes? valveType)
        {
            return new SealSectionUiValues
            {
                LabelStringId = "T_SealOn_HeightSealsFlow",
                IsSealEntryGridVisibleBinding = nameof(ViewModel.IsSecondRowVisible),
                SealEntryBinding = nameof(ViewModel.EffectiveOnSeal),
                IsEntryEditableBinding = nameof(ViewModel.IsOnSealEntryEnabled),
                EntryAutomationId = Ids.SealOnEntry,
                IsButtonNASwitchToggled = nameof(ViewModel.IsOnButtonNASwitchToggled),
                IsButtonNASwitchVisible = nameof(ViewModel.IsOnButtonNASwitchVisible),
                IsSealSwitchEnabled = nameof(ViewModel.IsOnSealSwitchEnabled),
                IsDisagreeCommentVisibleBinding = nameof(ViewModel.HasOnSealGaugerData),
                DisagreeCommentBinding = nameof(ViewModel.OnSealDisagreementComment),
                DisagreeCommentAutomationId = Ids.SealOnDisagreeComments
            };

        }

        SealSectionUiValues CreateThirdSealsRowValues()
        {
            return new SealSectionUiValues
            {
                LabelStringId = "T_SealReopen_HeightSealsFlow",
                IsSealEntryGridVisibleBinding = nameof(ViewModel.IsThirdRowVisible),
                SealEntryBinding = nameof(ViewModel.EffectiveReopenSeal),
                IsEntryEditableBinding = nameof(ViewModel.IsReopenSealEntryEnabled),
                EntryAutomationId = Ids.SealReopenEntry,
                IsButtonNASwitchToggled = nameof(ViewModel.IsReopenButtonNASwitchToggled),
                IsButtonNASwitchVisible = nameof(ViewModel.IsReopenButtonNASwitchVisible),
                IsSealSwitchEnabled = nameof(ViewModel.IsReopenSealSwitchEnabled),
                IsDisagreeCommentVisibleBinding = nameof(ViewModel.HasReopenSealGaugerData),
                DisagreeCommentBinding = nameof(ViewModel.ReopenSealDisagreementComment),
                DisagreeCommentAutomationId = Ids.SealReopenDisagreeComments
            };
        }

        /// <summary>
        /// Two star columns of 0.75 and 0.25 split the width 3:1. For example, 400 units gives
        /// about 300 for the label, entry and switch, and 100 for the scan button. Rows are
        /// auto-sized, so a row with no visible child takes little height.
        /// </summary>
        private Grid CreateSealEntryGridWithScanButton(
            string labelName, 
            string entryTextBinding, 
            string entryEnabledBinding,
            string entryAutomationId, 
            string switchToggleBinding, 
            string switchVisibleBinding,
            string switchEnabledBinding
        )
        {
            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(0.75, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(0.25, GridUnitType.Star) },
                }
            };

            // Create frame area
            var backgroundFrame = new Frame();
            // Added first, so later children draw on top of the frame.
            grid.Children.Add(backgroundFrame);
            // Spanning every row and column makes the frame a border around the whole section.
            Grid.SetRowSpan(backgroundFrame, grid.RowDefinitions.Count);
            Grid.SetColumnSpan(backgroundFrame, grid.ColumnDefinitions.Count);
            backgroundFrame.HasShadow = false;
            backgroundFrame.HorizontalOptions = LayoutOptions.Fill;
            backgroundFrame.VerticalOptions = LayoutOptions.Fill;
            backgroundFrame.BackgroundColor = Color.Transparent;
            backgroundFrame.BorderColor = Styling.GroupBoxBorder;

            // Add label in spot 0,0
            grid.Children.Add(
                new StyledLabel
                {
                    Text = labelName,
                    Margin = new Thickness(3, 0, 0, 0)
                },
                column: 0,
                row: 0
            );

            // Add Entry
            var sealEntry = new ExtendedEntry();
            // Binds the entry to the section's seal value path.
            sealEntry.SetTextAndErrorBinding(entryTextBinding);
            sealEntry.SetBinding(IsEnabledProperty, entryEnabledBinding);
            sealEntry.DefaultShowNumberKeyboardMode = true;
            sealEntry.AutomationId = entryAutomationId;
            sealEntry.Margin = new Thickness(3, 0, 0, 0);
            grid.Children.Add(
                sealEntry,
                0, //column
                1 //row
            );

            // Add Scan Button
            var scanButton = new StyledButton
            {
                Text = Strings.Get("T_SealScanButtonTitle_HeightSealsFlow")
            };
            // Shares the entry's enabled binding, so scanning is unavailable whenever typing is.
            scanButton.SetBinding(IsEnabledProperty, entryEnabledBinding);
            // Built from the localized label text, so this id changes with the display language.
            scanButton.AutomationId = labelName + "_ScanButton";
            scanButton.Clicked += async (not, used) => 
            {
                // The validator lambda returns the message from ValidateNonBlankAlphaNumericString
                // for each scanned code. The scanner reports success or failure in barcodeResult.
                var barcodeResult = await Container.Get<IBarcodeScanner>().ShowBarcodeScannerAsync(barcode => GeneralResponseValidator.ValidateNonBlankAlphaNumericString(barcode, null).Message);
                if (barcodeResult.Succeeded)
                {
                    // Writes the scanned code into the entry, the same path a typed value takes
                    // into the entry's binding.
                    sealEntry.Text = barcodeResult.Data;
                }
                else
                {
                    // On failure, the scanner's message is shown in a popup and the entry is left
                    // unchanged.
                    Container.Get<IPopup>().ShowMessage(barcodeResult.Message);
                }
            };
            scanButton.Margin = new Thickness(0, 0, 3, 0);

            grid.Children.Add(scanButton, column: 1, row: 1);

            // Add N/A, Switch
            var switchStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Start
            };

            switchStackLayout.Margin = new Thickness(3, 0, 3, 0);
            // The label and the switch are shown or hidden together by this binding.
            switchStackLayout.SetBinding(IsVisibleProperty, switchVisibleBinding);    

            var naStyledTextLabel = new StyledLabel
            {
                Text = Strings.Get("T_NA"),
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Start
            };
           
            var swtch = new ExtendedToggleSwitch
            {        
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start
            };

            // Toggling the switch updates the section's N/A toggled path. A separate binding
            // controls whether the switch can be used at all.
            swtch.SetBinding(ExtendedToggleSwitch.IsToggledProperty, switchToggleBinding);
            swtch.SetBinding(IsEnabledProperty, switchEnabledBinding);
            // Derived from the entry id, e.g. SealOffEntry becomes SealOffEntrySwitch.
            swtch.AutomationId = entryAutomationId + "Switch";

            switchStackLayout.Children.Add(naStyledTextLabel);
            switchStackLayout.Children.Add(swtch);

            // Row 2, column 0, under the entry.
            grid.Children.Add(switchStackLayout, 0, 2);

            return grid;
        }
       
    }
}
