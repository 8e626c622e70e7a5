/*
 * Drives and reads the live Xamarin.Forms screens for automated UI tests. Each public command
 * builds two things: a predicate that picks out the wanted element, and an action to run on that
 * element. Both go to the public TryPerformOperation, which searches the open popups from the
 * topmost down and then the top modal or navigation page. The recursive private overload walks
 * layouts, view cells and, when asked, list rows. Two-part arguments arrive joined by
 * MarkedAndTextSeparator and are split first. Actions write what they read into local variables
 * captured by their lambdas, which the command copies into the GeneralResponse Message after the
 * walk.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Newtonsoft.Json;

using PumperMobile.ViewModels;

using SelveVia.Forms;
using SelveVia.Forms.Cells;
using SelveVia.ErrorHandling;
using SelveVia.Forms.Views;
using SelveVia.Forms.ViewModels;
using SelveVia.Interfaces;
using SelveVia.Printing;
using SelveVia.Views;
using SelveVia.Pages;

using Device = Xamarin.Forms.Device;
using Switch = Xamarin.Forms.Switch;
using Cell = Xamarin.Forms.Cell;
using ImageButton = SelveVia.Forms.Views.ImageButton;

using Xamarin.Forms;
using SignaturePad.Forms;
using SignaturePadView = SignaturePad.Forms.SignaturePadView;
using SelveVia.ViewModels;


namespace SelveVia.Shared.UiTestUtilities {
    /// <summary>
    /// Commands return a GeneralResponse. Succeeded normally means an element matched and its
    /// action ran without throwing. Message carries the value read (text, a count, True or False,
    /// JSON) or the text of an exception caught during the search.
    /// </summary>
    public static class UiInvokeImplementations {

        #region InvokeImplementations

        /// <summary>
        /// Taps the first visible Button, ImageButton or Frame whose AutomationId equals
        /// markedOrText exactly; for the two button types, an equal Text also matches.
        /// allowNullBindingContext lets the search run on a top page whose BindingContext is still
        /// null, which TryPerformOperation otherwise refuses.
        /// </summary>
        public static GeneralResponse TapButton(string markedOrText, bool lookInLists, bool allowNullBindingContext) {
            Func<Element, bool> isMatch = possibleMatch => {
                Button button = possibleMatch as Button;
                if (button != null) {
                    return button.IsVisible && (button.AutomationId == markedOrText || button.Text == markedOrText);
                }
                ImageButton imageButton = possibleMatch as ImageButton;
                if (imageButton != null) {
                    return imageButton.IsVisible && (imageButton.AutomationId == markedOrText || imageButton.Text == markedOrText);
                }
                Frame frame = possibleMatch as Frame;
                if (frame != null) {
                    return frame.IsVisible && frame.AutomationId == markedOrText;
                }
                return false;
            };
            // Types are tried in order, and the first cast that succeeds decides the tap.
            // StyledButton and ImageButton raise their own click, and a Frame runs its first
            // gesture recognizer's command with a null parameter. Any other element the predicate
            // accepted is a plain Button, clicked through IButtonController.
            Action<Element> operation = foundElement => {
                StyledButton styledButton = foundElement as StyledButton;
                if (styledButton != null) {
                    styledButton.SendClicked();
                    return;
                }
                ImageButton imageButton = foundElement as ImageButton;
                if (imageButton != null) {
                    imageButton.SendClicked();
                    return;
                }
                var frame = foundElement as Frame;
                // The first gesture recognizer is taken as a TapGestureRecognizer with a Command.
                // This runs inside the walker's catch, so a Frame set up any other way turns into
                // a failed response carrying the exception text.
                if (frame != null) {
                    (frame.GestureRecognizers[0] as TapGestureRecognizer).Command.Execute(null);
                    return;
                }
                ((IButtonController)foundElement).SendClicked();
            };
            // stopOnFound ends the search at the first match. If two buttons share a label, only
            // the first reached is tapped: popups before the page, children in layout order.
            return TryPerformOperation(isMatch, operation, stopOnFound: true, lookInLists: lookInLists, allowNullBindingContext:allowNullBindingContext);
        }

        /// <summary>
        /// Expects "id~~~text" and splits at the first separator only, so "Notes~~~a~~~b" sets the
        /// Notes field to "a~~~b". Without a separator IndexOf gives -1, and Substring throws here,
        /// before any search and outside any catch.
        /// </summary>
        public static GeneralResponse EnterText(string markedAndTextCombined) {
            var separatorIndex = markedAndTextCombined.IndexOf(MarkedAndTextSeparator);
            var marked = markedAndTextCombined.Substring(0, separatorIndex);
            var text = markedAndTextCombined.Substring(separatorIndex + MarkedAndTextSeparator.Length);

            // Matches on exact AutomationId alone and, unlike TapButton, does not test visibility.
            // The walker still skips hidden views and everything inside hidden layouts.
            Func<Element, bool> isMatch = possibleMatch => possibleMatch.AutomationId == marked && (possibleMatch is Editor || possibleMatch is Entry || possibleMatch is StyledSearchBar );
            // Assigns Text straight on the control. Bindings and change handlers react as to any
            // Text change, but no keystrokes and no Completed event are produced.
            Action<Element> operation = foundElement => {
                var entry = foundElement as Entry;
                if (entry != null) {
                    entry.Text = text;
                    return;
                }
                var editor = foundElement as Editor;
                if (editor != null) {
                    editor.Text = text;
                    return;
                }
                var searchBar = foundElement as StyledSearchBar;
                if (searchBar != null) {
                    searchBar.Text = text;
                    return;
                }
            };
            // lookInLists is false, so entries inside list rows are never reached by this command.
            return TryPerformOperation(isMatch, operation, stopOnFound: true, lookInLists:false);
        }

        /// <summary>
        /// Takes the same "id~~~text" input and first-separator split as EnterText. Here only an
        /// ExtendedEntry matches, and the value goes through its SetTextOnViewModel instead of the
        /// Text property.
        /// </summary>
        public static GeneralResponse EnterText_SetValueOnExtendedEntryViewModel(string markedAndTextCombined) {
            var separatorIndex = markedAndTextCombined.IndexOf(MarkedAndTextSeparator);
            var marked = markedAndTextCombined.Substring(0, separatorIndex);
            var text = markedAndTextCombined.Substring(separatorIndex + MarkedAndTextSeparator.Length);

            Func<Element, bool> isMatch = possibleMatch => possibleMatch.AutomationId == marked && possibleMatch is ExtendedEntry;
            Action<Element> operation = foundElement => {
                var entry = foundElement as ExtendedEntry;
                if (entry != null) {
                    entry.SetTextOnViewModel(text);
                }
            };
            return TryPerformOperation(isMatch, operation, stopOnFound: true, lookInLists: false);
        }

        /// <summary>
        /// Input is "idOrCurrentValue~~~newValue". The first part may be the picker's AutomationId
        /// or the text of its current selection, so a picker can be addressed by what it shows.
        /// </summary>
        public static GeneralResponse SetPickerValue(string combined) {
            int separatorIndex = combined.IndexOf(MarkedAndTextSeparator);
            var markedOrText = combined.Substring(0, separatorIndex);
            var toValue = combined.Substring(separatorIndex + MarkedAndTextSeparator.Length);

            Func<Element, bool> isMatch = possibleMatch => {
                ExtendedPicker extendedPicker = possibleMatch as ExtendedPicker;
                if (extendedPicker != null) {
                    // A picker with no selection can match only by its AutomationId.
                    return extendedPicker.IsVisible && (extendedPicker.AutomationId == markedOrText || extendedPicker.SelectedItem?.ToString() == markedOrText);
                }
                FullPagePickerStandard fullPagePickerStandard = possibleMatch as FullPagePickerStandard;
                if (fullPagePickerStandard != null) {
                    return fullPagePickerStandard.IsVisible && (fullPagePickerStandard.AutomationId == markedOrText || fullPagePickerStandard.SelectedItem?.ToString() == markedOrText);
                }
                return false;
            };
            Action<Element> operation = foundElement => {
                ExtendedPicker extendedPicker = foundElement as ExtendedPicker;
                if (extendedPicker != null) {
                    string match = extendedPicker.Items.FirstOrDefault(item => item == toValue);
                    // Looks for an exact match among Items; with none found the index stays 0, so
                    // the first item is selected. Example: Items "Gas","Oil" and value "Oil" give
                    // index 1, while "Water" gives index 0 and selects "Gas".
                    var index = 0;
                    if (match != null) {
                        index = extendedPicker.Items.IndexOf(match);
                    }
                    extendedPicker.SelectedIndex = index;
                    return;
                }
                FullPagePickerStandard fullPagePickerStandard = foundElement as FullPagePickerStandard;
                if(fullPagePickerStandard != null) {
                    // Compares each item's ToString with the new value and selects the first equal
                    // item. With no equal item the selection is left as it was, and the command
                    // still reports success.
                    foreach( var item in fullPagePickerStandard.ItemsSource) {
                        if (item.ToString() == toValue) {
                            fullPagePickerStandard.SelectedItem = item;
                            break;
                        }
                    }
                }
            };
            return TryPerformOperation(isMatch, operation, stopOnFound: true, lookInLists: false);
        }

        /// <summary>
        /// Input is "id~~~date", and FromIso8601 converts the date part. The conversion runs inside
        /// the action, so if it throws, the command returns a failed response with the exception
        /// text instead of throwing.
        /// </summary>
        public static GeneralResponse SetDatePicker(string combined ) {
            int separatorIndex = combined.IndexOf(MarkedAndTextSeparator);
            var marked = combined.Substring(0, separatorIndex);
            var dateText = combined.Substring(separatorIndex + MarkedAndTextSeparator.Length);
            Func<Element, bool> isMatch = possibleMatch => possibleMatch.AutomationId == marked && possibleMatch is DatePicker;
            Action<Element> operation = foundElement => {
                var datePicker = foundElement as DatePicker;
                datePicker.Date = dateText.FromIso8601();
            };
            return TryPerformOperation(isMatch, operation, stopOnFound: true, lookInLists: false);
        }
        public static GeneralResponse SetTimePicker(string combined) {
            int separatorIndex = combined.IndexOf(MarkedAndTextSeparator);
            var marked = combined.Substring(0, separatorIndex);
            var timeText = combined.Substring(separatorIndex + MarkedAndTextSeparator.Length);
            Func<Element, bool> isMatch = possibleMatch => possibleMatch.AutomationId == marked && possibleMatch is TimePicker;
            Action<Element> operation = foundElement => {
                var timePicker = foundElement as TimePicker;
                // TimeSpan.Parse reads forms such as "14:30" (14 hours 30 minutes) or "08:05:30".
                // Text it rejects throws inside the action and comes back as a failed response
                // with the exception text.
                timePicker.Time = TimeSpan.Parse(timeText);
            };
            return TryPerformOperation(isMatch, operation, stopOnFound: true, lookInLists: false);
        }
        /// <summary>
        /// Reports the toggle state of the first switch whose AutomationId contains text, ignoring
        /// case, so "notify" finds "EmailNotifySwitch". Message becomes "True" or "False". If the
        /// action never sets the state, Message is empty, because a null bool? prints as an empty
        /// string.
        /// </summary>
        public static GeneralResponse GetSwitchStatus(string text) {
            bool? isSwitchEnabled = null;
            string textLower = text.ToLower();
            Func<Element, bool> isMatch = possibleMatch => {
                Switch switchControl = possibleMatch as Switch;
                if (switchControl != null) {
                    // A switch whose AutomationId is null never matches.
                    return switchControl.AutomationId?.ToLower().Contains(textLower) == true;
                }
                SwitchWithLabel switchWithLabel = possibleMatch as SwitchWithLabel;
                if (switchWithLabel != null) {
                    return switchWithLabel.AutomationId?.ToLower().Contains(textLower) == true;
                }
                ExtendedToggleSwitch extendedToggleSwitch = possibleMatch as ExtendedToggleSwitch;
                if (extendedToggleSwitch != null) {
                    return extendedToggleSwitch.AutomationId?.ToLower().Contains(textLower) == true;
                }
                return false;
            };
            // The action repeats the predicate's AutomationId test, so it only ever reads controls
            // the predicate already accepted.
            Action<Element> operation = foundElement => {
                Switch switchControl = foundElement as Switch;
                if (switchControl != null) {
                    if( switchControl.AutomationId.ToLower().Contains(textLower)) {
                        isSwitchEnabled = switchControl.IsToggled;
                    }
                    return;
                }
                SwitchWithLabel switchWithLabel = foundElement as SwitchWithLabel;
                if (switchWithLabel != null) {
                    if (switchWithLabel.AutomationId.ToLower().Contains(textLower)) {
                        isSwitchEnabled = switchWithLabel.IsToggled;
                        
                    }
                    return;
                }
                ExtendedToggleSwitch extendedToggleSwitch = foundElement as ExtendedToggleSwitch;
                if( extendedToggleSwitch != null && extendedToggleSwitch.AutomationId.ToLower().Contains(textLower) ) {
                    isSwitchEnabled = extendedToggleSwitch.IsToggled;
                }
            };

            // lookInLists is true, so switches inside list rows can be found as well as those on
            // the page.
            GeneralResponse generalResponse = TryPerformOperation(isMatch, operation, stopOnFound: true, lookInLists: true);

            if (generalResponse.Succeeded) {
                generalResponse.Message = isSwitchEnabled.ToString(); 
            }
            return generalResponse;
        }

        /// <summary>
        /// Same matching as GetSwitchStatus, but it reports IsVisible instead of the toggle state.
        /// Hidden controls are searched too, but the children of a hidden layout are not, so only a
        /// switch hidden by itself can report False.
        /// </summary>
        public static GeneralResponse GetSwitchvisibility(string text) {
            // Stays null unless a matching switch is reached, and is then written into Message the
            // same way as the toggle state in GetSwitchStatus.
            bool? isSwitchVisible = null;
            string textLower = text.ToLower();
            Func<Element, bool> isMatch = possibleMatch => {
                Switch switchControl = possibleMatch as Switch;
                if (switchControl != null) {
                    return switchControl.AutomationId?.ToLower().Contains(textLower) == true;
                }
                SwitchWithLabel switchWithLabel = possibleMatch as SwitchWithLabel;
                if (switchWithLabel != null) {
                    return switchWithLabel.AutomationId?.ToLower().Contains(textLower) == true;
                }
                return false;
            };
            Action<Element> operation = foundElement => {
                Switch switchControl = foundElement as Switch;
                if (switchControl != null) {
                    if (switchControl.AutomationId.ToLower().Contains(textLower)) {
                        isSwitchVisible = switchControl.IsVisible;
                    }
                    return;
                }
                SwitchWithLabel switchWithLabel = foundElement as SwitchWithLabel;
                if (switchWithLabel != null) {
                    if (switchWithLabel.AutomationId.ToLower().Contains(textLower)) {
                        isSwitchVisible = switchWithLabel.IsVisible;
                    }
                }
            };

            GeneralResponse generalResponse = TryPerformOperation(isMatch, operation, stopOnFound: true, lookInLists: true, includeHidden: true);

            if (generalResponse.Succeeded) {
                generalResponse.Message = isSwitchVisible.ToString();
            }
            return generalResponse;
        }

        /// <summary>
        /// Uses the first ListView reached, whether or not its rows contain the text, and scrolls
        /// the matching row into view without animation. Success only means a list was found: with
        /// no matching row nothing scrolls. A null ItemsSource makes the row lookup throw, which
        /// becomes a failed response.
        /// </summary>
        public static GeneralResponse ScrollToCell(string text) {
            bool isMatch(Element possibleMatch) => possibleMatch is ListView;

            string textLower = text.ToLower();

            return TryPerformOperation(isMatch, foundElement => {
                var listView = foundElement as ListView;
                var cell = GetMatchingListItemViewModelByContainingCell(listView.ItemsSource, textLower);
                if (cell != null) {
                    listView.ScrollTo(cell, ScrollToPosition.MakeVisible, false);
                }
            }, lookInLists: true, stopOnFound: true);
        }

        /// <summary>
        /// Unlike ScrollToCell, the predicate already requires a row containing the text. Lists
        /// without one are passed over, and the search goes on to the next ListView or
        /// CollectionView.
        /// </summary>
        public static GeneralResponse GetCellIconTextContains(string text) {
            string textLower = text.ToLower();

            Func<Element, bool> isMatch = possibleMatch => possibleMatch is ListView listView
                                                                 && listView.ItemsSource != null
                                                                 && GetMatchingListItemViewModelByContainingCell(listView.ItemsSource, textLower) != null
                                                           || possibleMatch is CollectionView collectionView
                                                                 && collectionView.ItemsSource != null
                                                                 && GetMatchingListItemViewModelByContainingCell(collectionView.ItemsSource, textLower) != null;

            string imageName = null;
            Action<Element> operation = foundElement => {
                object matchingCell = null;
                var listView = foundElement as ListView;
                var collectionView = foundElement as CollectionView;
                if (listView != null) {
                    matchingCell = GetMatchingListItemViewModelByContainingCell(listView.ItemsSource, textLower);
                }else if( collectionView != null) {
                    matchingCell = GetMatchingListItemViewModelByContainingCell(collectionView.ItemsSource, textLower);
                }
                // Image names are read by row type in a fixed order: ReviewIxleRiaListViewModel,
                // then LoadRequestListItemViewModelPumper, then IFourTextImageViewModel. A row of
                // any other type leaves the name null, and Message is then set to null.
                if (matchingCell != null) {                   
                    var reviewIxleRiaListPumper = matchingCell as ReviewIxleRiaListViewModel;
                    if( reviewIxleRiaListPumper != null) {
                        imageName = reviewIxleRiaListPumper.TicketStatusImageName;
                        return;
                    }

                    var loadRequestListItem = matchingCell as LoadRequestListItemViewModelPumper;
                    if (loadRequestListItem != null) {
                        imageName = loadRequestListItem.LoadRequestStatusImageName;
                        return;
                    }

                    var regularCell = matchingCell as IFourTextImageViewModel;
                    if (regularCell != null) {
                        imageName = regularCell.ImageName;
                    }
                }
            };
            var response = TryPerformOperation(isMatch, operation, lookInLists: true, stopOnFound: true);

            if (response.Succeeded) {
                response.Message = imageName;
            }

            return response;
        }

        /// <summary>
        /// Reads IsSelected of the row containing the text in the first ListView reached, as
        /// lower-case "true" or "false". If that list has no such row, or the row is not a
        /// MultiSelectViewModel, the response still succeeds and Message is left as the walk
        /// returned it.
        /// </summary>
        public static GeneralResponse GetCellIsSelectedTextContains(string text) {
            string textLower = text.ToLower();

            bool isMatch(Element possibleMatch) => possibleMatch is ListView;

            bool selected = false;
            bool found = false;
            Action<Element> operation = foundElement => {
                var listView = foundElement as ListView;
                var matchingCell = GetMatchingListItemViewModelByContainingCell(listView.ItemsSource, textLower) as MultiSelectViewModel;
                if (matchingCell != null) {
                    found = true;
                    selected = matchingCell.IsSelected;
                }
            };
            var response = TryPerformOperation(isMatch, operation, lookInLists: true, stopOnFound: true);

            if (response.Succeeded && found) {
                response.Message = selected.ToString().ToLowerInvariant();
            }

            return response;
        }

        /// <summary>
        /// Returns the Detail of the matching row when it is a RouteSubscriptionListItemViewModel
        /// or a FieldSubscriptionListViewModel. As in GetCellIsSelectedTextContains, only the first
        /// ListView reached is examined.
        /// </summary>
        public static GeneralResponse GetSubscriptionListCellDetailsTextContains(string text) {
            string textLower = text.ToLower();

            bool isMatch(Element possibleMatch) => possibleMatch is ListView;


            string details = null;
            bool found = false;
            Action<Element> operation = foundElement => {
                var listView = foundElement as ListView;
                var matchingCell = GetMatchingListItemViewModelByContainingCell(listView.ItemsSource, textLower);
                RouteSubscriptionListItemViewModel routeSubscriptionListItemViewModel = matchingCell as RouteSubscriptionListItemViewModel;
                if( routeSubscriptionListItemViewModel != null) {
                    found = true;
                    details = routeSubscriptionListItemViewModel.Detail;
                }
                FieldSubscriptionListViewModel fieldSubscriptionListViewModel = matchingCell as FieldSubscriptionListViewModel;
                if (fieldSubscriptionListViewModel!= null) {
                    found = true;
                    details = fieldSubscriptionListViewModel.Detail;
                }
            };
            var response = TryPerformOperation(isMatch, operation, lookInLists: true, stopOnFound: true);

            if (response.Succeeded && found) {
                response.Message = details;
            }

            return response;
        }

        /// <summary>
        /// Works like ScrollToCell but also handles CollectionView, and skips lists that hold no
        /// matching row. The first list that really contains the text is the one scrolled.
        /// </summary>
        public static GeneralResponse ScrollToCellTextContains(string text) {
            string textLower = text.ToLower();

            Func<Element, bool> isMatch = possibleMatch => possibleMatch is ListView listView
                                                                 && listView.ItemsSource != null
                                                                 && GetMatchingListItemViewModelByContainingCell(listView.ItemsSource, textLower) != null
                                                           || possibleMatch is CollectionView collectionView
                                                                 && collectionView.ItemsSource != null
                                                                 && GetMatchingListItemViewModelByContainingCell(collectionView.ItemsSource, textLower) != null;

            // The row is looked up a second time here because the predicate returns only a bool
            // and cannot hand the row over.
            Action<Element> operation = foundElement => {
                object matchingCell = null;
                var listView = foundElement as ListView;
                var collectionView = foundElement as CollectionView;
                if (listView != null) {
                    matchingCell = GetMatchingListItemViewModelByContainingCell(listView.ItemsSource, textLower);
                } else if (collectionView != null) {
                    matchingCell = GetMatchingListItemViewModelByContainingCell(collectionView.ItemsSource, textLower);
                }
                if (matchingCell != null) {
                    if (listView != null) {
                        listView.ScrollTo(matchingCell, ScrollToPosition.MakeVisible, false);
                    } else if (collectionView != null) {
                        collectionView.ScrollTo(matchingCell, position: ScrollToPosition.MakeVisible, animate: false);
                    }
                }
            };
            return TryPerformOperation(isMatch, operation, lookInLists: true, stopOnFound: true);
        }

        /// <summary>
        /// Selects the first row containing the text, ignoring case, in the first ListView or
        /// CollectionView that holds one.
        /// </summary>
        public static GeneralResponse SelectCellTextContains(string text) {
            string textLower = text.ToLower();

            Func<Element, bool> isMatch = possibleMatch => possibleMatch is ListView listView
                                                                 && listView.ItemsSource != null
                                                                 && GetMatchingListItemViewModelByContainingCell(listView.ItemsSource, textLower) != null
                                                           || possibleMatch is CollectionView collectionView
                                                                 && collectionView.ItemsSource != null
                                                                 && GetMatchingListItemViewModelByContainingCell(collectionView.ItemsSource, textLower) != null;

            Action<Element> operation = foundElement => {
                object matchingCell = null;
                var listView = foundElement as ListView;
                var collectionView = foundElement as CollectionView;
                if (listView != null) {
                    matchingCell = GetMatchingListItemViewModelByContainingCell(listView.ItemsSource, textLower);
                } else if (collectionView != null) {
                    matchingCell = GetMatchingListItemViewModelByContainingCell(collectionView.ItemsSource, textLower);
                }
                if (matchingCell != null) {
                    // Multi-select rows flip IsSelected instead of becoming the list's selection,
                    // so calling this twice on the same row leaves it unselected. Other rows are
                    // assigned as SelectedItem in place of a tap.
                    var multiSelectViewModel = matchingCell as MultiSelectViewModel;
                    if (multiSelectViewModel != null) {
                        multiSelectViewModel.IsSelected = !multiSelectViewModel.IsSelected;
                        return;
                    }
                    if (listView != null) {
                        listView.SelectedItem = matchingCell; // this works because the view model is a two test cell
                    }else if( collectionView != null) {
                        collectionView.SelectedItem = matchingCell; 
                    }
                }
            };
            return TryPerformOperation(isMatch, operation, lookInLists: true, stopOnFound: true);
        }

        /// <summary>
        /// Picks the row at a zero-based position in the first list with a non-null ItemsSource,
        /// counting in enumeration order: rows a, b, c with index 2 give c. A negative index or one
        /// past the end finds no row, so nothing is selected and the response still succeeds.
        /// </summary>
        public static GeneralResponse SelectCellByIndex(int index) {
            Func<Element, bool> isMatch = possibleMatch => possibleMatch is ListView listView && listView.ItemsSource != null
                                                        || possibleMatch is CollectionView collectionView && collectionView.ItemsSource != null;

            Action<Element> operation = foundElement => {
                object matchingCell = null;
                var listView = foundElement as ListView;
                var collectionView = foundElement as CollectionView;
                if (listView != null) {
                    matchingCell = listView.ItemsSource.At(index);
                } else if (collectionView != null) {
                    matchingCell = collectionView.ItemsSource.At(index);
                }
                if (matchingCell != null) {
                    var multiSelectViewModel = matchingCell as MultiSelectViewModel;
                    if (multiSelectViewModel != null) {
                        multiSelectViewModel.IsSelected = !multiSelectViewModel.IsSelected;
                        return;
                    }
                    if (listView != null) {
                        listView.SelectedItem = matchingCell; // this works because the view model is a two test cell
                    } else if (collectionView != null) {
                        collectionView.SelectedItem = matchingCell;
                    }
                }
            };
            return TryPerformOperation(isMatch, operation, lookInLists: true, stopOnFound: true);
        }

        /// <summary>
        /// Returns the zero-based position of the first row containing the text, in the first
        /// ListView that holds one. Example: rows "Alpha", "Beta", "Gamma" and text "bet" give "1".
        /// Any error text from the walk is dropped; without an index the result is the plain
        /// unsuccessful response.
        /// </summary>
        public static GeneralResponse GetIndexOfCellContaining(string text) {
            int? foundIndex = null;
            string textLower = text.ToLower();
            Func<Element, bool> isMatch = possibleMatch => possibleMatch is ListView listView && listView.ItemsSource != null && GetMatchingListItemViewModelByContainingCell(listView.ItemsSource, textLower) != null;

            Action<Element> operation = foundElement => {
                var listView = foundElement as ListView;
                var matchingCell = GetMatchingListItemViewModelByContainingCell(listView.ItemsSource, textLower);
                if (matchingCell != null) {
                    int index = 0;
                    // The position is found by reference equality with the matched row,
                    // enumerating ItemsSource again from the start.
                    foreach (var item in listView.ItemsSource) {
                        if (item == matchingCell) {
                            foundIndex = index;
                            break;
                        }
                        ++index;
                    }
                }
            };
            TryPerformOperation(isMatch, operation, lookInLists: true, stopOnFound: true);

            if (foundIndex == null) {
                return GeneralResponse.UnsuccessfulResponse;
            } else {
                var responseWithIndex = GeneralResponse.SuccessfulResponse;
                responseWithIndex.Message = foundIndex.ToString();
                return responseWithIndex;
            }
        }

        /// <summary>
        /// Input is "title~~~details", and both parts are lowered. Both must be contained in the
        /// same MaterialListViewModel row: "acid~~~class 8" matches Title "Battery Acid" with
        /// Detail "Class 8 corrosive".
        /// </summary>
        public static GeneralResponse SelectHazmatCellTextContains(string combined) {
            int separatorIndex = combined.IndexOf(MarkedAndTextSeparator);
            var textLower = combined.Substring(0, separatorIndex).ToLower();
            var detailsLower = combined.Substring(separatorIndex + MarkedAndTextSeparator.Length).ToLower();

            Func<Element, bool> isMatch = possibleMatch => possibleMatch is ListView listView
                                                                 && listView.ItemsSource != null
                                                                 && GetMatchingListItemViewModelByContainingCell(listView.ItemsSource, textLower, detailsLower) != null;

            Action<Element> operation = foundElement => {
                var listView = foundElement as ListView;
                var matchingCell = GetMatchingListItemViewModelByContainingCell(listView.ItemsSource, textLower, detailsLower);
                if (matchingCell != null) {
                    // Uses the same toggle-or-select rule as SelectCellTextContains, but only
                    // ListView rows are considered.
                    var multiSelectViewModel = matchingCell as MultiSelectViewModel;
                    if (multiSelectViewModel != null) {
                        multiSelectViewModel.IsSelected = !multiSelectViewModel.IsSelected;
                        return;
                    } else {
                        listView.SelectedItem = matchingCell;
                    }
                }
            };
            return TryPerformOperation(isMatch, operation, lookInLists: true, stopOnFound: true);
        }
        /// <summary>
        /// Only a ListView with this AutomationId (compared case-insensitively) matches, so the
        /// search moves past other lists. Cast throws if any row does not implement
        /// IFourTextViewModel.
        /// </summary>
        public static GeneralResponse GetFourTextCellList(string text) {
            string textLower = text.ToLower();

            Func<Element, bool> isMatch = possibleMatch => possibleMatch is Xamarin.Forms.ListView listView && listView.AutomationId?.ToLower() == textLower;

            bool found = false;
            IEnumerable itemSource = null;
            List<IFourTextViewModel> castList = new List<IFourTextViewModel>();

            Action<Element> operation = foundElement => {
                Xamarin.Forms.ListView listView = foundElement as Xamarin.Forms.ListView;
                itemSource = listView.ItemsSource;
                if (listView.AutomationId.ToLower() == textLower) // get matching list view
                {
                    found = true;
                    castList = itemSource.Cast<IFourTextViewModel>().ToList();
                }

            };

            var response = TryPerformOperation(isMatch, operation, lookInLists: true, stopOnFound: true);

            if (response.Succeeded && found) {
                // Json.NET turns the cast rows into a JSON array for Message. This happens only
                // when the named list was found, so a miss leaves Message as the walk returned it.
                string listViewSerializedText = JsonConvert.SerializeObject(castList);
                response.Message = listViewSerializedText;
            }

            return response;
        }

        /// <summary>
        /// As in GetFourTextCellList, only a list with this AutomationId matches. The ItemsSource
        /// must be an IEnumerable&lt;object&gt;; a list of value types fails the cast.
        /// </summary>
        public static GeneralResponse GetOneTextCellList(string text) {
            string textLower = text.ToLower();
            Func<Element, bool> isMatch = possibleMatch => {
                if( possibleMatch is ListView matchingListView )
                {
                    return matchingListView.AutomationId?.ToLower() == textLower;
                }
                if( possibleMatch is FilterableListSelectionView matchingSelectionView)
                {
                    return matchingSelectionView.AutomationId?.ToLower() == textLower;
                }
                return false;
            };

            bool found = false;
            IEnumerable<object> itemSource = null;
            List<string> castList = new List<string>();

            Action<Element> operation = foundElement => {
                if ( foundElement is ListView listView)
                {
                    itemSource = (IEnumerable<object>)listView.ItemsSource;
                    found = listView.AutomationId.ToLower() == textLower;
                }
                else if (foundElement is FilterableListSelectionView filterableListSelectionView)
                {
                    // For a FilterableListSelectionView the rows come from its inner ListView,
                    // while the outer view's own AutomationId decides the match.
                    itemSource = (IEnumerable<object>)filterableListSelectionView.ListView.ItemsSource;
                    found = filterableListSelectionView.AutomationId.ToLower() == textLower;
                }
                if (found) {
                    // Each row becomes its ToString text, so rows whose ToString gives "Alpha" and
                    // "Beta" serialize as ["Alpha","Beta"].
                    castList = itemSource.Select(c => c.ToString()).ToList();
                }

            };

            var response = TryPerformOperation(isMatch, operation, lookInLists: true, stopOnFound: true);

            if (response.Succeeded && found) {
                string listViewSerializedText = JsonConvert.SerializeObject(castList);
                response.Message = listViewSerializedText;
            }

            return response;
        }


        /// <summary>
        /// Copies the four corner texts of the matching row into a FourTextCell and returns it as
        /// JSON. The row is taken from the first ListView reached. If that list holds no such
        /// IFourTextViewModel row, the response succeeds without Message being set.
        /// </summary>
        public static GeneralResponse GetFourTextCellTextContains(string text) {
            string textLower = text.ToLower();

            Func<Element, bool> isMatch = possibleMatch => possibleMatch is Xamarin.Forms.ListView;

            // Serves only as the JSON shape for the copied texts; its four properties are filled
            // from the matching row.
            SelveVia.UiTestUtilities.FourTextCell fourTextCell = new SelveVia.UiTestUtilities.FourTextCell();
            bool found = false;
            IEnumerable itemSource = null;

            Action<Element> operation = foundElement => {
                Xamarin.Forms.ListView listView = foundElement as Xamarin.Forms.ListView;
                itemSource = listView.ItemsSource;
                var matchingCell = GetMatchingListItemViewModelByContainingCell(itemSource, textLower) as IFourTextViewModel;
                if (matchingCell != null) // get matching cell view
                {
                    found = true;
                    fourTextCell.TopLeftText = matchingCell.TopLeftText;
                    fourTextCell.TopRightText = matchingCell.TopRightText;
                    fourTextCell.BottomLeftText = matchingCell.BottomLeftText;
                    fourTextCell.BottomRightText = matchingCell.BottomRightText;
                }

            };
            var response = TryPerformOperation(isMatch, operation, lookInLists: true, stopOnFound: true);

            if (response.Succeeded && found) {
                string viewSerializedText = JsonConvert.SerializeObject(fourTextCell);
                response.Message = viewSerializedText;
            }

            return response;
        }

        /// <summary>
        /// Serializes the whole ReviewIxleRiaListViewModel row containing the text, taken from the
        /// first CollectionView with a non-null ItemsSource. The blank instance created up front is
        /// never sent, because Message is set only when a row was found.
        /// </summary>
        public static GeneralResponse GetReviewIxleRiaListViewModelTextContains(string text) {
            string textLower = text.ToLower();

            Func<Element, bool> isMatch = possibleMatch => possibleMatch is CollectionView collectionView && collectionView.ItemsSource != null;

            ReviewIxleRiaListViewModel reviewIxleRiaListViewModel = new ReviewIxleRiaListViewModel();
            bool found = false;
            IEnumerable itemSource = null;

            Action<Element> operation = foundElement => {
                var collectionView = (CollectionView)foundElement;
                itemSource = collectionView.ItemsSource;
                var matchingCell = GetMatchingListItemViewModelByContainingCell(itemSource, textLower) as ReviewIxleRiaListViewModel;
                if (matchingCell != null) {
                    found = true;
                    reviewIxleRiaListViewModel = matchingCell;
                }
            };
            var response = TryPerformOperation(isMatch, operation, lookInLists: true, stopOnFound: true);

            if (response.Succeeded && found) {
                string viewSerializedText = JsonConvert.SerializeObject(reviewIxleRiaListViewModel);
                response.Message = viewSerializedText;
            }

            return response;
        }

        /// <summary>
        /// Returns the matching row's Title and Detail as JSON, using the same first-ListView rule
        /// as GetFourTextCellTextContains.
        /// </summary>
        public static GeneralResponse GetTwoTextCellTextContains(string text) {
            string textLower = text.ToLower();

            Func<Element, bool> isMatch = possibleMatch => possibleMatch is Xamarin.Forms.ListView;

            SelveVia.UiTestUtilities.TwoTextCell twoTextCell = new SelveVia.UiTestUtilities.TwoTextCell();
            bool found = false;
            IEnumerable itemSource = null;

            Action<Element> operation = foundElement => {
                Xamarin.Forms.ListView listView = foundElement as Xamarin.Forms.ListView;
                itemSource = listView.ItemsSource;
                var matchingCell = GetMatchingListItemViewModelByContainingCell(itemSource, textLower) as ITwoTextViewModel;
                if (matchingCell != null) // get matching cell view
                {
                    found = true;
                    twoTextCell.Title = matchingCell.Title;
                    twoTextCell.Detail = matchingCell.Detail;
                }

            };
            var response = TryPerformOperation(isMatch, operation, lookInLists: true, stopOnFound: true);

            if (response.Succeeded && found) {
                string viewSerializedText = JsonConvert.SerializeObject(twoTextCell);
                response.Message = viewSerializedText;
            }

            return response;
        }

        /// <summary>
        /// Returns the first row where any listed text contains textLower. Only the row side is
        /// lowered, so callers must pass lower-case text: "ab12" finds a row whose TopLeftText is
        /// "Ticket AB12", while "AB12" finds nothing. Null rows and null texts never match. An
        /// empty search text matches the first row with any non-null listed text.
        /// </summary>
        public static object GetMatchingListItemViewModelByContainingCell(IEnumerable itemsSource, string textLower) {
            if (itemsSource == null) {
                throw new ArgumentNullException(nameof(itemsSource));
            }
            return itemsSource.FirstOrDefaultEnum(item
                          => (item as ReviewIxleRiaListViewModel)?.TicketTypeAndNumberText?.ToLower().Contains(textLower) == true
                          || (item as ReviewIxleRiaListViewModel)?.AutomationId?.ToLower().Contains(textLower) == true
                          || (item as ReviewIxleRiaListViewModel)?.AssetAndVolumeText?.ToLower().Contains(textLower) == true
                          || (item as LoadRequestListItemViewModelPumper)?.TicketPrefixAndNumber?.ToLower().Contains(textLower) == true
                          || (item as LoadRequestListItemViewModelPumper)?.AutomationId?.ToLower().Contains(textLower) == true
                          || (item as LoadRequestListItemViewModelPumper)?.TopRowMainText?.ToLower().Contains(textLower) == true
                          || (item as IFourTextImageViewModel)?.TopLeftText?.ToLower().Contains(textLower) == true
                          || (item as IFourTextImageViewModel)?.TopRightText?.ToLower().Contains(textLower) == true
                          || (item as IFourTextImageViewModel)?.BottomLeftText?.ToLower().Contains(textLower) == true
                          || (item as IFourTextImageViewModel)?.BottomRightText?.ToLower().Contains(textLower) == true
                          || (item as IFourTextViewModel)?.TopLeftText?.ToLower().Contains(textLower) == true
                          || (item as IFourTextViewModel)?.TopRightText?.ToLower().Contains(textLower) == true
                          || (item as IFourTextViewModel)?.BottomLeftText?.ToLower().Contains(textLower) == true
                          || (item as IFourTextViewModel)?.BottomRightText?.ToLower().Contains(textLower) == true
                          || (item as IThreeTextViewModel)?.TopLeftText?.ToLower().Contains(textLower) == true
                          || (item as IThreeTextViewModel)?.TopRightText?.ToLower().Contains(textLower) == true
                          || (item as IThreeTextViewModel)?.BottomLeftText?.ToLower().Contains(textLower) == true
                          || (item as ITwoTextViewModel)?.Title?.ToLower().Contains(textLower) == true
                          || (item as ITwoTextViewModel)?.Detail?.ToLower().Contains(textLower) == true
                          || (item as IBasicTextViewModel)?.Description?.ToLower()?.Contains(textLower) == true);
        }

        /// <summary>
        /// Overload for material rows. Title must contain titleLower and Detail must contain
        /// detailsLower, and only MaterialListViewModel rows qualify.
        /// </summary>
        public static object GetMatchingListItemViewModelByContainingCell(IEnumerable itemsSource, string titleLower, string detailsLower) {
            if (itemsSource == null) {
                throw new ArgumentNullException(nameof(itemsSource));
            }
            return itemsSource.FirstOrDefaultEnum(item
                          => item is MaterialListViewModel materialListViewModel &&
                             materialListViewModel.Title?.ToLower().Contains(titleLower) == true &&
                             materialListViewModel.Detail?.ToLower().Contains(detailsLower) == true );
        }

        /// <summary>
        /// Input is "id~~~inches". An empty height part gives null, so "HeightField~~~" clears the
        /// value, while "HeightField~~~70.5" sets 70.5. decimal.Parse uses the current culture and
        /// runs before the search, outside any catch, so text it rejects throws to the caller.
        /// </summary>
        public static GeneralResponse SetHeight(string combined) {
            int separatorIndex = combined.IndexOf(MarkedAndTextSeparator);
            var markedOrText = combined.Substring(0, separatorIndex);
            var heightText = combined.Substring(separatorIndex + MarkedAndTextSeparator.Length);
            decimal? heightInInches = null;
            if (!heightText.IsNullOrEmpty()) {
                heightInInches = decimal.Parse(heightText);
            }

            Func<Element, bool> isMatch = possibleMatch => {
                HeightSelector heightSelector = possibleMatch as HeightSelector;
                if (heightSelector != null) {
                    return heightSelector.AutomationId == markedOrText;
                }
                HeightSlider heightSlider = possibleMatch as HeightSlider;
                if (heightSlider != null) {
                    return heightSlider.AutomationId == markedOrText;
                }
                return false;
            };
            Action<Element> operation = foundElement => {
                HeightSelector heightSelector = foundElement as HeightSelector;
                if (heightSelector != null) {
                    heightSelector.HeightInInches = heightInInches;
                    return;
                }
                HeightSlider heightSlider = foundElement as HeightSlider;
                if (heightSlider != null) {
                    heightSlider.HeightInInches = heightInInches;
                }
            };
            return TryPerformOperation(isMatch, operation, stopOnFound: true, lookInLists: false);
        }

        /// <summary>
        /// Collects automation details from every TableSkiaSharpView that has processed cells,
        /// because stopOnFound is false. Each table appends its lines under the single header line.
        /// List rows are not searched.
        /// </summary>
        public static GeneralResponse GetSkiaViewAutomationInfo() {
            bool isMatch(Element possibleMatch) => possibleMatch is TableSkiaSharpView tableView && tableView.ProcessedCells?.Length > 0;

            var builder = new System.Text.StringBuilder();
            builder.AppendLine("[AutomationId] [Title] [Value without newlines]");
            var response = TryPerformOperation(isMatch, foundElement => {
                var tableView = foundElement as TableSkiaSharpView;
                if (tableView != null) {
                    tableView.FillWithAutomationIdInfo(builder);
                }
            }, lookInLists: false, stopOnFound: false);

            if (response.Succeeded) {
                response.Message = builder.ToString();
            }

            return response;
        }

        #endregion InvokeImplementations

        #region Helpers
        #region TryPerformOperation
        /// <summary>
        /// Entry point used by the commands. Any exception inside it, including while reading the
        /// page stacks, becomes an unsuccessful response whose Message is the exception text.
        /// Callers therefore get a response instead of an exception.
        /// </summary>
        public static GeneralResponse TryPerformOperation(Func<Element, bool> isMatch, Action<Element> operation, bool stopOnFound, bool lookInLists, bool allowNullBindingContext = false, bool includeHidden = false) {
            try {
                var response = GeneralResponse.UnsuccessfulResponse;

                // The popup stack is copied to an array first, so an action that pushes or pops a
                // popup does not disturb this loop.
                var popupPages = PopupNavigation.Instance.PopupStack.ToArray();
                // Starts from the end of the array, where the most recently pushed popup sits.
                for (int i = popupPages.Length - 1; i > -1; --i) {
                    var pageInStack = popupPages[i];
                    // Each popup is read as a ContentPage, the type Rg.Plugins.Popup's PopupPage
                    // derives from.
                    var popupContentPage = pageInStack as ContentPage;
                    var pageContent = popupContentPage.Content;
                    if (pageContent != null) {
                        // Popups are always searched with stopOnFound true, whatever the caller
                        // passed. A counting command therefore gets at most one hit from a popup.
                        response = TryPerformOperation(pageContent, isMatch, operation, true, lookInLists: lookInLists, includeHidden: includeHidden);
                    }
                    // A popup search that failed, even with an error message, does not end the
                    // loop; the next popup down is tried. The first success skips the top page
                    // entirely.
                    if (response.Succeeded) {
                        break;
                    }
                }

                ContentPage top = null;
                if (!response.Succeeded) {
                    top = GetTopContentPage();
                    // The top page is searched only when its BindingContext is set, when the
                    // caller allows a null one, or when it is a SignaturePadPage. Otherwise the
                    // response carries an explanatory message.
                    if (top?.BindingContext != null || allowNullBindingContext || top is SignaturePadPage ) {
                        var content = top.Content;
                        if (content != null) {
                            response = TryPerformOperation(content, isMatch, operation, stopOnFound: stopOnFound, lookInLists: lookInLists, includeHidden: includeHidden);
                        }
                    } else {
                        response.Message = "No view model set on the page.";
                        response.Succeeded = false;
                    }
                }
                // On failure the top page's AutomationIds are logged to show what could have been
                // matched; the listing does not change the response.
                if (!response.Succeeded) {
                    OutputError(lookInLists, top);
                }

                return response;
            } catch (Exception e) {
                var response = GeneralResponse.UnsuccessfulResponse;
                response.Message = e.ToString();
                return response;
            }
        }

        /// <summary>
        /// Lists every non-empty AutomationId on the page by matching all elements and walking
        /// without stopping. Debug.WriteLine only writes in builds with DEBUG defined.
        /// </summary>
        private static void OutputError( bool lookInLists, ContentPage top ) {
            var content = top.Content;
            List<string> foundObjects = new List<string>();
            Func<Element, bool> isMatch = possibleMatch => {
                return true;
            };
            Action<Element> operation = foundElement => {
                if (!string.IsNullOrEmpty(foundElement.AutomationId)) {
                    foundObjects.Add(foundElement.AutomationId);
                }
            };
            TryPerformOperation(content, isMatch, operation, false, lookInLists: lookInLists);

            string message = "Could not find matching object. Found:";
            foreach (var objectString in foundObjects) {
                message += "\n" + objectString;
            }
            Debug.WriteLine(message);
        }

        /// <summary>
        /// The modal stack wins over the navigation stack, and the last entry of a stack is the
        /// topmost page. The result is null when both stacks are empty or when the top page is not
        /// a ContentPage.
        /// </summary>
        private static ContentPage GetTopContentPage() {
            var stack = Container.Get<INavigation>();
            ContentPage top = null;
            if (stack.ModalStack.Any()) {
                top = stack.ModalStack.Last() as ContentPage;
            } else if (stack.NavigationStack.Any()) {
                top = stack.NavigationStack.Last() as ContentPage;
            }

            return top;
        }

        /// <summary>
        /// Recursive search from one element, which is tested first. If the predicate throws, its
        /// exception text becomes Message and no action runs. On a match the action runs and the
        /// result becomes a success, or a failure carrying the exception text if the action throws.
        /// </summary>
        private static GeneralResponse TryPerformOperation(Element element, Func<Element, bool> isMatch, Action<Element> operation, bool stopOnFound = true, bool lookInLists = false, bool includeHidden = false) {
            var response = GeneralResponse.UnsuccessfulResponse;
            var match = false;
            try {
                match = isMatch(element);
            } catch (Exception e) {
                response = GeneralResponse.UnsuccessfulResponse;
                response.Message = e.ToString();
            }
            if (match) {
                try {
                    operation(element);
                    response = GeneralResponse.SuccessfulResponse;
                } catch (Exception e) {
                    response.Succeeded = false;
                    response.Message = e.ToString();
                }
            }
            // Descends when the caller wants every match, or when nothing is found yet and no
            // error is held. With stopOnFound true, a matched element's children are not searched,
            // and neither are the children of an element whose test threw.
            if (!stopOnFound || (!response.Succeeded && response.Message.IsNullOrEmpty())) {
                var layout = element as Layout;
                if (layout != null) {
                    // A hidden Layout is never entered, even with includeHidden. includeHidden
                    // therefore only reaches hidden views whose parent layouts are visible.
                    if (layout.IsVisible) {
                        foreach (var child in layout.Children) {
                            var skipNotVisible = false;
                            var view = child as View;
                            if (view != null) {
                                // Only View children carry IsVisible; other Element children are
                                // always searched, and hidden ones too when includeHidden is set.
                                skipNotVisible = !view.IsVisible && !includeHidden;
                            }
                            // A skipped child leaves a failure with no message, which the merge
                            // below ignores.
                            var operationResponse = GeneralResponse.UnsuccessfulResponse;
                            if (!skipNotVisible) {
                                operationResponse = TryPerformOperation(child, isMatch, operation, stopOnFound, lookInLists: lookInLists, includeHidden: includeHidden);
                            }
                            var operationResponseHasMessage = !operationResponse.Succeeded && !operationResponse.Message.IsNullOrWhiteSpace();
                            var responseHasMessage = !response.Succeeded && !response.Message.IsNullOrWhiteSpace();
                            // An error from the child always replaces the running result. A
                            // child's success replaces it only when no error is already held. With
                            // stopOnFound false, an early success stays in place while later
                            // children fail quietly, which is how counting commands end as a
                            // success.
                            if ((!responseHasMessage && operationResponse.Succeeded) || operationResponseHasMessage) {
                                response = operationResponse;
                            }
                            // A non-empty message ends the walk of the remaining siblings, even
                            // when stopOnFound is false.
                            if (!response.Message.IsNullOrEmpty()) {
                                break;
                            }
                            if (response.Succeeded && stopOnFound) {
                                break;
                            }
                        }
                    }
                } else {
                    // A ViewCell is searched through its View, and that result replaces whatever
                    // the cell's own test gave.
                    var viewCell = element as ViewCell;
                    if (viewCell != null) {
                        response = TryPerformOperation(viewCell.View, isMatch, operation, stopOnFound: stopOnFound, lookInLists: lookInLists, includeHidden: includeHidden);
                    } else if (lookInLists) {
                        ListView listView = null;
                        FilterableListSelectionView filterableListSelectionView = element as FilterableListSelectionView;
                        if (filterableListSelectionView is FilterableListSelectionView) {
                            listView = filterableListSelectionView.ListView;
                        }else if( element is ListView ) {
                            listView = (ListView)element;
                        }
                        if (listView != null) {
                            // TemplatedItems is found by name through reflection on the list's
                            // runtime type. If no such property exists, the rows go unsearched and
                            // the current result stands.
                            var templateCellProperty = listView.GetType().GetRuntimeProperties().FirstOrDefault(info => info.Name == "TemplatedItems");
                            if (templateCellProperty is PropertyInfo) {
                                var enumerable = templateCellProperty.GetValue(listView) as ITemplatedItemsList<Cell>;
                                // Rows are taken as a layout's children are: a row's error, or its
                                // success when no error is held, replaces the running result, and
                                // an error, or a success with stopOnFound, ends the loop. The
                                // foreach cast assumes every templated cell is a ViewCell.
                                foreach (ViewCell cell in enumerable) {
                                    var cellResponse = TryPerformOperation(cell, isMatch, operation, stopOnFound, lookInLists: lookInLists, includeHidden: includeHidden);
                                    var cellResponseHasMessage = !cellResponse.Succeeded && !cellResponse.Message.IsNullOrWhiteSpace();
                                    var responseHasMessage = !response.Succeeded && !response.Message.IsNullOrWhiteSpace();
                                    if ((!responseHasMessage && cellResponse.Succeeded) || cellResponseHasMessage) {
                                        response = cellResponse;
                                    }
                                    if (!response.Message.IsNullOrEmpty() || (response.Succeeded && stopOnFound)) {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return response;
        }
        #endregion TryPerformOperation

        #region Support Method

        /// <summary>
        /// Joins the parts of two-part arguments, as in "SaveButton~~~true". It is a public mutable
        /// static, so the parsers here and every caller building arguments depend on the same
        /// value.
        /// </summary>
        public static string MarkedAndTextSeparator = "~~~";

        /// <summary>
        /// Splits on every separator and drops empty pieces. "Save~~~false" gives "Save" and
        /// "false", but "~~~false" gives only "false", which shifts the indexes callers rely on.
        /// </summary>
        public static string[] SplitBySeparator(this string combined) {
            return combined.Split(new[] { MarkedAndTextSeparator }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Enumerates up to the zero-based index and returns that item, or null when the index is
        /// negative or past the end. A null item at the index looks the same as a miss.
        /// </summary>
        public static object At(this IEnumerable enumerable, int index) {
            int i = 0;
            foreach (var item in enumerable) {
                if (i == index) {
                    return item;
                }
                ++i;
            }
            return null;
        }
        #endregion Support Method

        #region CustomInputFunctions
        /// <summary>
        /// Input is "fromX~~~fromY~~~toX~~~toY". Example: "10~~~20~~~110~~~20" has separators at 2,
        /// 7 and 13, giving fromY "20", toX "110" and toY "20", a stroke from (10,20) to (110,20).
        /// Fewer than three separators make the indexing throw before any search. Convert.ToSingle
        /// uses the current culture.
        /// </summary>
        public static GeneralResponse EnterSignatureStroke(string combined) {
            var separatorIndices = AllIndexesOf(combined, MarkedAndTextSeparator);
            float fromX = Convert.ToSingle(combined.Substring(0, separatorIndices[0]));
            float fromY = Convert.ToSingle(combined.Substring(separatorIndices[0] + MarkedAndTextSeparator.Length, separatorIndices[1] - separatorIndices[0] - MarkedAndTextSeparator.Length));
            float toX = Convert.ToSingle(combined.Substring(separatorIndices[1] + MarkedAndTextSeparator.Length, separatorIndices[2] - separatorIndices[1] - MarkedAndTextSeparator.Length));
            float toY = Convert.ToSingle(combined.Substring(separatorIndices[2] + MarkedAndTextSeparator.Length));

            // Only the first SignaturePadView reached is drawn on; list rows are searched as well
            // as the page.
            Func<Element, bool> isMatch = possibleMatch => possibleMatch is SignaturePadView;

            Action<Element> operation = foundElement => {
                var pad = foundElement as SignaturePadView;
                if( pad != null ) {
                    var from = new Point(fromX, fromY);
                    var to = new Point(toX, toY);
                    var p = new List<Point> { from, to };
                    // The stroke list is copied, the new two-point stroke is appended, and the
                    // whole list is assigned back to Strokes instead of being changed in place.
                    var strokes = pad.SignaturePadCanvas.Strokes.ToList();
                    strokes.Add(p);
                    pad.SignaturePadCanvas.Strokes = strokes;
                }
            };
            return TryPerformOperation(isMatch, operation, lookInLists: true, stopOnFound: true);

            // Collects non-overlapping positions of value, moving past each hit by its length. For
            // example, "~~~~" holds a single separator, at 0.
            List<int> AllIndexesOf(string str, string value) {
                List<int> indexes = new List<int>();
                int initIndex = 0;
                while (true) {
                    initIndex = str.IndexOf(value, initIndex);
                    if (initIndex == -1) {
                        return indexes;
                    }
                    indexes.Add(initIndex);
                    initIndex += value.Length;
                }
            }
        }
        /// <summary>
        /// Reports the class name of the topmost modal page, or else of the topmost navigation
        /// page. It always succeeds; when both stacks are empty, no name is set.
        /// </summary>
        public static GeneralResponse GetCurrentPageType() {
            var stack = Container.Get<INavigation>();
            var response = GeneralResponse.SuccessfulResponse;
            if (stack.ModalStack.Count > 0) {
                response.Message = stack.ModalStack.Last().GetType().Name;
            } else if (stack.NavigationStack.Count > 0) {
                response.Message = stack.NavigationStack.Last().GetType().Name;
            }
            return response;
        }

        /// <summary>
        /// Taps custom controls by AutomationId or by a control-specific key. The keys are a
        /// SealOnOffOpenDisplay's ValveTypeName, an ExtendedToggleSwitch's ToggleAutomationId, or
        /// the AutomationId of a processed cell in a TableSkiaSharpView. Hidden visual elements
        /// never match.
        /// </summary>
        public static GeneralResponse TapCustomUi(string markedOrText, bool lookInLists) {
            Func<Element, bool> isMatch = possibleMatch => {

                if ((possibleMatch as VisualElement)?.IsVisible == false) {
                    return false;
                }
                // Any element with this exact AutomationId matches here, before the type-specific
                // tests, which therefore only add the extra keys.
                if (possibleMatch.AutomationId == markedOrText) {
                    return true;
                }
                var sealLevelControl = possibleMatch as SealOnOffOpenDisplay;
                if (sealLevelControl != null) {
                    return sealLevelControl.ValveTypeName == markedOrText;
                }
                var extendedToggleSwitch = possibleMatch as ExtendedToggleSwitch;
                if( extendedToggleSwitch != null) {
                    return extendedToggleSwitch.ToggleAutomationId == markedOrText;
                }
                // A table matches when any processed cell carries the key; null ProcessedCells
                // count as no match.
                var tableView = possibleMatch as TableSkiaSharpView;
                if (tableView != null) {
                    return tableView.ProcessedCells?.Any(item => item.AutomationId == markedOrText) == true;
                }
                if (possibleMatch is ExtendedTimePicker) {
                    return ((ExtendedTimePicker)possibleMatch).AutomationId == markedOrText;
                }
                if (possibleMatch is ExtendedDatePicker) {
                    return ((ExtendedDatePicker)possibleMatch).AutomationId == markedOrText;
                }
                return false;
            };
            // Actions are chosen by type in this order. Switches flip, a RadioButton is only ever
            // checked, and date and time pickers take focus. Any other view gets its first
            // TapGestureRecognizer's tap; a view without one is left untouched and the response
            // still succeeds.
            Action<Element> operation = foundElement => {
                var sealLevelControl = foundElement as SealOnOffOpenDisplay;
                if (sealLevelControl != null) {
                    sealLevelControl.SendClicked();
                    return;
                }
                var toggleSwitch = foundElement as ExtendedToggleSwitch;
                if (toggleSwitch != null) {
                    toggleSwitch.IsToggled = !toggleSwitch.IsToggled;
                    return;
                }
                var switchControl = foundElement as Switch;
                if (switchControl != null) {
                    switchControl.IsToggled = !switchControl.IsToggled;
                    return;
                }
                var radioButton = foundElement as Plugin.InputKit.Shared.Controls.RadioButton;
                if (radioButton != null) {
                    radioButton.IsChecked = true;
                    return;
                }
                var picker = foundElement as FullPagePickerStandard;
                if (picker != null) {
                    picker.SendClicked();
                    return;
                }
                HeightSelector heightSelector = foundElement as HeightSelector;
                if (heightSelector != null) {
                    heightSelector.SendMainButtonClick();
                    return;
                }

                var tableView = foundElement as TableSkiaSharpView;
                if (tableView != null) {
                    // Pushes the first processed cell whose AutomationId equals the key, the same
                    // cell the predicate found.
                    var cell = tableView.ProcessedCells.First(item => item.AutomationId == markedOrText);
                    tableView.CellPushed(cell);
                    return;
                }
                if (foundElement is ExtendedDatePicker datePicker) {
                    datePicker.Focus();
                    return;
                }
                if (foundElement is ExtendedTimePicker timePicker) {
                    timePicker.Focus();
                    return;
                }
                var foundView = foundElement as View;
                if (foundView != null) {
                    (foundView.GestureRecognizers.FirstOrDefault(item => item is TapGestureRecognizer) as TapGestureRecognizer)?.SendTapped(foundView);
                }
            };
            return TryPerformOperation(isMatch, operation, stopOnFound: true, lookInLists: lookInLists);
        }

        /// <summary>
        /// Clears a StyledSearchBar by resetting its Text property to the default value through
        /// ClearValue instead of assigning a string.
        /// </summary>
        public static GeneralResponse ClearSearchBox(string automationId) {
            Func<Element, bool> isMatch = possibleMatch => {
                var searchBar = possibleMatch as StyledSearchBar;
                if (searchBar != null) {
                    return searchBar.AutomationId == automationId;
                }
                return false;
            };
            Action<Element> operation = foundElement => {
                var searchBar = foundElement as StyledSearchBar;
                if (searchBar != null) {
                    searchBar.ClearValue(SearchBar.TextProperty);
                }
            };
            return TryPerformOperation(isMatch, operation, stopOnFound: true, lookInLists: false);
        }

        /// <summary>
        /// Input is "textOrId~~~lookInLists", and every element in the walk is checked. Counted are
        /// lists with a row containing the text (ignoring case), visible buttons or other elements
        /// whose AutomationId equals it, and elements whose own text equals it exactly. A matching
        /// ListView counts once, however many rows match.
        /// </summary>
        public static GeneralResponse CountByExactTextOrMarked(string combined) {
            var count = 0;
            List<String> textListForFillCall = new List<string>();

            // A missing separator gives a failed response with an explanatory message instead of
            // an exception.
            if (!combined.Contains(MarkedAndTextSeparator)) {
                var separatorResponse = GeneralResponse.UnsuccessfulResponse;
                separatorResponse.Message = $"Error trying to get text for combined because the separator is not present: \"{combined}\"";
                return separatorResponse;
            }
            var split = SplitBySeparator(combined);
            var textOrMarked = split[0];
            // bool.Parse accepts "true" or "false" in any letter case and throws on anything else,
            // outside any catch.
            bool passedLookInLists = bool.Parse(split[1]);
            var textLower = textOrMarked?.ToLowerInvariant();
            Func<Element, bool> isMatch = (Element element) => {
                var listView = element as ListView;
                if (listView != null) {
                    return listView.ItemsSource != null && GetMatchingListItemViewModelByContainingCell(listView.ItemsSource, textLower) != null;
                }
                if (element.AutomationId == textOrMarked) {
                    var button = element as Button;
                    if (button != null) {
                        return button.IsVisible;
                    }
                    var imageButton = element as ImageButton;
                    if (imageButton != null) {
                        return imageButton.IsVisible;
                    }
                    return true; //other types of views need IsVisible checked if they can be hidden.
                }
                // The shared list is cleared first because the predicate runs once for every
                // visited element.
                textListForFillCall.Clear();
                FillWithElementText(element, textListForFillCall);
                if (textListForFillCall.Any(item => item == textOrMarked)) {
                    return true;
                }
                return false;
            };
            // stopOnFound false makes the walk visit every element and run the counter on each
            // match. A popup is still searched with stopOnFound true.
            var response = TryPerformOperation(isMatch, (element) => count++, stopOnFound: false, lookInLists: passedLookInLists);
            // A failure without a message only means nothing matched, so it becomes a success
            // carrying the count. A failure with a message is an error and is passed through as
            // is.
            if (response.Succeeded) {
                response.Message = count.ToString();
            } else if (string.IsNullOrEmpty(response.Message)) {
                response.Succeeded = true;
                response.Message = count.ToString();
            }
            return response;
        }

        /// <summary>
        /// Input is "text~~~lookInLists". Counts substring hits: the top page's title once, each
        /// element whose text contains it once, and in a TableSkiaSharpView each processed cell's
        /// title and value separately. All but the title ignore case.
        /// </summary>
        public static GeneralResponse CountByTextContaining(string combined) {
            var count = 0;
            List<String> textListForFillCall = new List<string>();
            var split = SplitBySeparator(combined);
            var text = split[0];
            if (split.Length < 2) {
                throw new ArgumentException("Trying to parse and expecting ~~~ in string: " + combined);
            }
            bool passedLookInLists = bool.Parse(split[1]);
            var textLower = text?.ToLowerInvariant();
            var currentPage = GetTopContentPage() as SelveViaPageBase;
            if (currentPage != null) {
                // The title test uses the text as given and so is case-sensitive: "Pump" counts
                // for a page titled "Pump Status", but "pump" does not.
                if (currentPage.Title?.Contains(text) == true) {
                    count++;
                }
            }
            Func<Element, bool> isMatch = (Element element) => {
                var sKiaView = element as TableSkiaSharpView;
                if (sKiaView != null) {
                    var processedCells = sKiaView.ProcessedCells;
                    return processedCells?.Count(item => item.TitleText?.ToLowerInvariant()?.Contains(textLower) == true) > 0 ||
                           processedCells?.Count(item => item.ValueText?.ToLowerInvariant()?.Contains(textLower) == true) > 0;
                }
                textListForFillCall.Clear();
                FillWithElementText(element, textListForFillCall);
                return textListForFillCall.Any(item => item?.ToLowerInvariant().Contains(textLower) == true);
            };
            var response = TryPerformOperation(isMatch, (element) => {
                var tableView = element as TableSkiaSharpView;
                if (tableView != null) {
                    var processedCells = tableView.ProcessedCells;
                    // A cell whose title and value both contain the text adds 2. Example: titles
                    // "Oil Level" and "Gas", values "oil: 3" and "5", and text "oil" add 1 + 1 = 2
                    // for the table.
                    var titleTextCount = processedCells?.Count(item => item.TitleText?.ToLowerInvariant()?.Contains(textLower) == true);
                    var valueTextCount = processedCells?.Count(item => item.ValueText?.ToLowerInvariant()?.Contains(textLower) == true);
                    if (titleTextCount != null) {
                        count += titleTextCount.Value;
                    }
                    if (valueTextCount != null) {
                        count += valueTextCount.Value;
                    }
                } else {
                    count++;
                }
            }, stopOnFound: false, lookInLists: passedLookInLists);
            if (response.Succeeded) {
                response.Message = count.ToString();
            } else if (!response.Succeeded && response.Message.IsNullOrEmpty() && count > 0) {
                response.Succeeded = true;
                response.Message = count.ToString();
            } else if (string.IsNullOrEmpty(response.Message)) {
                response.Succeeded = true;
                response.Message = 0.ToString();
            }
            return response;
        }

        /// <summary>
        /// Input is "text~~~lookInLists". Finds the first element whose text contains the search
        /// text, case-sensitively, and returns that element's first text. For a multi-text cell
        /// this is its first field, even when a later field held the match. In a TableSkiaSharpView
        /// only cell values are searched, and the whole matching value is returned.
        /// </summary>
        public static GeneralResponse GetTextContaining(string combined) {
            string text = null;

            if (!combined.Contains(MarkedAndTextSeparator)) {
                var separatorResponse = GeneralResponse.UnsuccessfulResponse;
                separatorResponse.Message = $"Error trying to get text for combined because the separator is not present: \"{combined}\"";
                return separatorResponse;
            }
            var split = SplitBySeparator(combined);
            var marked = split[0];
            bool passedLookInLists = bool.Parse(split[1]); ;
            List<String> textListForFillCall = new List<string>();
            Func<Element, bool> isMatch = (Element element) => {
                var sKiaView = element as TableSkiaSharpView;
                if (sKiaView != null) {
                    var processedCells = sKiaView.ProcessedCells;
                    // A processed cell with a null ValueText never matches.
                    return processedCells?.FirstOrDefault(item => item.ValueText?.Contains(marked) == true) != null;
                }
                textListForFillCall.Clear();
                FillWithElementText(element, textListForFillCall);
                return textListForFillCall.Any(item => item?.Contains(marked) == true);
            };
            // stopOnFound is true, so only the first matching element's text is read.
            var response = TryPerformOperation(isMatch, (element) => {
                var sKiaView = element as TableSkiaSharpView;
                if (sKiaView != null) {
                    var processedCells = sKiaView.ProcessedCells;
                    if (processedCells != null) {
                        var cell = processedCells.FirstOrDefault(item => item.ValueText?.Contains(marked) == true);
                        text = cell?.ValueText;
                    }
                } else {
                    textListForFillCall.Clear();
                    FillWithElementText(element, textListForFillCall);
                    text = textListForFillCall.FirstOrDefault();
                }
            }, stopOnFound: true, lookInLists: passedLookInLists);
            if (response.Succeeded) {
                response.Message = text;
            }
            return response;
        }

        /// <summary>
        /// Input is "id~~~lookInLists". Matches an element by exact AutomationId, or a table cell
        /// by its AutomationId with "_Value" or "_Title" appended. For a cell "Pressure",
        /// "Pressure_Value" returns ValueText and "Pressure_Title" returns TitleText. Other
        /// elements return the first text FillWithElementText gives.
        /// </summary>
        public static GeneralResponse GetText(string combined) {
            string text = null;

            // There is no separator check here, unlike GetTextContaining. SplitBySeparator must
            // yield two parts, or reading split[1] throws.
            var split = SplitBySeparator(combined);
            var marked = split[0];
            bool passedLookInLists = bool.Parse(split[1]); ;
            List<String> textListForFillCall = new List<string>();

            var response = TryPerformOperation(element => {
                var sKiaView = element as TableSkiaSharpView;
                if (sKiaView != null) {
                    var processedCells = sKiaView.ProcessedCells;
                    return processedCells?.FirstOrDefault(item => item.AutomationId + "_Value" == marked || item.AutomationId + "_Title" == marked) != null;
                }
                return element.AutomationId == marked;
            }, element => {
                var sKiaView = element as TableSkiaSharpView;
                if (sKiaView != null) {
                    var processedCells = sKiaView.ProcessedCells;
                    if (processedCells != null) {
                        var cell = processedCells.FirstOrDefault(item => item.AutomationId + "_Value" == marked || item.AutomationId + "_Title" == marked);
                        if (marked.EndsWith("_Value")) {
                            text = cell?.ValueText;
                        } else {
                            text = cell?.TitleText;
                        }
                    }
                } else {
                    textListForFillCall.Clear();
                    FillWithElementText(element, textListForFillCall);
                    text = textListForFillCall.FirstOrDefault();
                }
            }, stopOnFound: true, lookInLists: passedLookInLists);
            if (response.Succeeded) {
                response.Message = text;
            }
            return response;
        }

        /// <summary>
        /// Appends the texts element displays to stringList, stopping at the first type that fits;
        /// null texts are added as they are. Cells add their fields in the order top left, top
        /// right, bottom left, bottom right, or Title then Detail. Elements of other types add
        /// nothing.
        /// </summary>
        static void FillWithElementText(Element element, List<string> stringList) {
            var button = element as Button;
            if (button != null) {
                stringList.Add(button.Text);
                return;
            }
            var imageButton = element as ImageButton;
            if (imageButton != null) {
                stringList.Add(imageButton.Text);
                return;
            }
            var label = element as Label;
            if (label != null) {
                stringList.Add(label.Text);
                return;
            }
            var entry = element as Entry;
            if (entry != null) {
                stringList.Add(entry.Text);
                return;
            }
            var editor = element as Editor;
            if (editor != null) {
                stringList.Add(editor.Text);
                return;
            }
            var heightSelector = element as HeightSelector;
            if (heightSelector != null) {
                stringList.Add(heightSelector.ButtonText);
                return;
            }
            // A Picker contributes its selected item's text, or null when nothing is selected.
            var picker = element as Xamarin.Forms.Picker;
            if (picker != null) {
                stringList.Add(picker.SelectedItem?.ToString());
                return;
            }
            BasicTextCell oneTextCell = element as BasicTextCell;
            if (oneTextCell != null) {
                stringList.Add(oneTextCell.Description);
                return;
            }

            var twoTextCell = element as TwoTextCell;
            if (twoTextCell != null) {
                stringList.Add(twoTextCell.Title);
                stringList.Add(twoTextCell.Detail);
                return;
            }
            var threeTextCell = element as ThreeTextCell;
            if (threeTextCell != null) {
                stringList.Add(threeTextCell.TopLeftText);
                stringList.Add(threeTextCell.TopRightText);
                stringList.Add(threeTextCell.BottomLeftText);
                return;
            }
            var fourTextCell = element as FourTextCell;
            if (fourTextCell != null) {
                stringList.Add(fourTextCell.TopLeftText);
                stringList.Add(fourTextCell.TopRightText);
                stringList.Add(fourTextCell.BottomLeftText);
                stringList.Add(fourTextCell.BottomRightText);
            }
        }

        /// <summary>
        /// Reads the message labels "&lt;id&gt;_0", "&lt;id&gt;_1" and so on until a lookup fails,
        /// and joins their texts. The final response is the failed lookup with the joined text
        /// placed in Message, succeeded when at least one label was read.
        /// </summary>
        public static GeneralResponse GetGeneralTextPageMessage() {
            var text = "";
            var lineResponse = new GeneralResponse();
            var i = 0;
            do {
                // Each line is looked up by exact AutomationId outside list rows. The loop stops
                // at the first index with no matching label.
                lineResponse = GetText($"{GeneralTextPage.Ids.GeneralTextPageMessage}_{i}{MarkedAndTextSeparator}false");
                text += lineResponse.Message;
                i++;
            } while (lineResponse.Succeeded);
            lineResponse.Message = text;
            // i counts every lookup, including the failed last one. If _0 is found and _1 is
            // missing, i ends at 2 and the result succeeds; if _0 is missing, i ends at 1 and it
            // fails.
            lineResponse.Succeeded = i > 1;
            return lineResponse;
        }
        #endregion CustomInputFunctions
        #endregion Helpers
    }
}
