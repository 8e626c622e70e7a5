/*
 * Drives the running app from inside its own process. Each action runs a UiInvokeImplementations
 * call on the Xamarin.Forms main thread and reads the GeneralResponse it returns, whose Message
 * carries either a result or an error text. Most actions go through TryUiActionMultipleTimes,
 * which retries every 200 ms until the call succeeds, a hard error message comes back, or the time
 * limit runs out (15 s by default). The presence and absence waits poll a count of matching
 * elements instead, with a 20 s default. Several arguments are packed into one string joined by
 * "~~~", and fixed sleeps after taps and selections pace the UI between steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using SelveVia.Interfaces;
using SelveVia.Models;
using SelveVia.UiTestUtilities;
using Xamarin.Forms;
using SelveVia.Shared.UiTestUtilities;
using SelveVia.ErrorHandling;

namespace SelveVia.UITests.Utilities
{
    /// <summary>
    /// Per-test wrapper around the in-app UI helpers. It keeps only the device and the label of the
    /// last successful button tap as state.
    /// </summary>
    public class FastApp
    {
        /// <summary>
        /// Joins several arguments into the single string each UiInvokeImplementations call
        /// accepts, e.g. "Name_Entry" and "abc" become "Name_Entry~~~abc".
        /// </summary>
        private static string ParameterSeparator = "~~~";
        /// <summary>
        /// Set once by the constructor; GetAppVersion does not read it and resolves its own IDevice
        /// from Container.
        /// </summary>
        public IDevice Device { get; private set; }
        bool shouldLaunchReplOnCrash;
        public string PackageName;

        public FastApp(Xamarin.Forms.IConfigPlatform platform, IDevice device)
        {
            Device = device;
        }

        /// <summary>
        /// Clears a field by entering an empty string through the same retrying path, so it throws
        /// if the field is not found within 15 s.
        /// </summary>
        public void ClearText(string marked)
        {
            EnterTextInternal(marked, "");
        }

        public void EnterText(string marked, string text)
        {
            EnterTextInternal(marked, text);
        }

        /// <summary>
        /// Throws when the button cannot be tapped in time; TryTapButton is the variant that
        /// returns false instead.
        /// </summary>
        public void TapButton(string markedOrText, TimeSpan? maxTimeToWait = null, bool includeLists = false, [System.Runtime.CompilerServices.CallerMemberName] string caller = null)
        {
            TapButtonInternal(markedOrText, maxTimeToWait, includeLists, caller);
        }

        public bool TryTapButton(string markedOrText, TimeSpan? maxTimeToWait = null, bool includeLists = false, [System.Runtime.CompilerServices.CallerMemberName] string caller = null)
        {
            return TapButtonInternal(markedOrText, maxTimeToWait, includeLists, caller, false);
        }

        /// <summary>
        /// Label of the last successful tap, compared with the next tap's label by
        /// AreButtonTypesMatched.
        /// </summary>
        private string lastTapButtonMarkedOrTest;
        private bool TapButtonInternal(string markedOrText, TimeSpan? maxTimeToWait, bool includeLists, string caller, bool throwExceptionIfFailed = true)
        {
            // A second tap from the same button pair gets an extra 500 ms first, e.g. "Ok" right
            // after a successful "Cancel", or "Next" right after "Back".
            if (AreButtonTypesMatched(markedOrText, lastTapButtonMarkedOrTest))
            {
                Thread.Sleep(500);
            }
            
            Func<object> uiAction = () => { return UiInvokeImplementations.TapButton(markedOrText, includeLists, true); };
            var response = this.TryUiActionMultipleTimes(markedOrText, maxTimeToWait, uiAction, throwExceptionIfFailed, nameof(TapButtonInternal));

            // Runs after every attempt that did not throw, whether it succeeded or not, so each
            // tap costs at least 360 ms.
            Thread.Sleep(360);
            if (response.Succeeded)
            {
                // Only a success updates the remembered label, so a failed try leaves the previous
                // label in place for the next comparison.
                lastTapButtonMarkedOrTest = markedOrText;
            }

            return response.Succeeded;
        }

        /// <summary>
        /// Matching is exact and case-sensitive within three fixed pairs. "OK" or a null label
        /// never match, and any label outside the pairs returns false.
        /// </summary>
        private bool AreButtonTypesMatched(string markedOrText, string lastTapButtonMarkedOrTest)
        {
            if (markedOrText == "Yes" || markedOrText == "No")
            {
                return (lastTapButtonMarkedOrTest == "Yes" || lastTapButtonMarkedOrTest == "No");
            }

            if (markedOrText == "Ok" || markedOrText == "Cancel")
            {
                return (lastTapButtonMarkedOrTest == "Ok" || lastTapButtonMarkedOrTest == "Cancel");
            }

            if (markedOrText == "Back" || markedOrText == "Next")
            {
                return (lastTapButtonMarkedOrTest == "Back" || lastTapButtonMarkedOrTest == "Next");
            }

            return false;
        }

        public void TapCustomUi(string markedOrText, bool includeLists = false)
        {
            Func<object> uiAction = () => { return UiInvokeImplementations.TapCustomUi(markedOrText, includeLists); };
            this.TryUiActionMultipleTimes(markedOrText, null, uiAction, true, nameof(this.TapCustomUi));
        }

        /// <summary>
        /// Shared retry loop for most actions. uiAction must return a GeneralResponse, because the
        /// result is cast and a different type throws InvalidCastException. It returns the last
        /// response, or throws when it fails and throwExceptionIfFailed is true.
        /// </summary>
        private GeneralResponse TryUiActionMultipleTimes(string markedOrText, TimeSpan? maxTimeToWait, Func<object> uiAction, bool throwExceptionIfFailed = true, [System.Runtime.CompilerServices.CallerMemberName] string caller = null)
        {
            // Start time for the time limit. With a zero or negative maxTimeToWait the loop never
            // runs and the initial unsuccessful response is returned or thrown.
            var now = DateTime.Now;

            if (!maxTimeToWait.HasValue)
            {
                maxTimeToWait = TimeSpan.FromSeconds(15);
            }

            GeneralResponse response = GeneralResponse.UnsuccessfulResponse;

            while (!response.Succeeded && DateTime.Now - now < maxTimeToWait)
            {
                // Marshals the action onto the main thread and blocks this test thread until it
                // has finished.
                Xamarin.Forms.Device.InvokeOnMainThreadAsync(() => response = (GeneralResponse)uiAction()).Wait();
                if (!response.Succeeded)
                {
                    // A null or empty message, or the no-view-model message, means the page is not
                    // ready yet and the action is retried. Any other message is a definite failure
                    // that ends the loop at once.
                    if (!string.IsNullOrEmpty(response.Message) && response.Message != noViewModelMessage)
                    {
                        break;
                    }

                    // With the 200 ms gap, the default 15 s allows roughly 75 attempts, fewer when
                    // each action takes time.
                    Thread.Sleep(200);
                }
            }

            if (!response.Succeeded)
            {
                if (throwExceptionIfFailed)
                {
                    throw new Exception("Could not find element \"" + markedOrText + "\"\n" + response.Message);
                }
            }

            if (response.Succeeded)
            {
                // Short settle time after a success, before the caller's next step.
                Thread.Sleep(100);
            }

            return response;
        }

        /// <summary>
        /// Each tap throws if "Back" is not found. A count of zero or less taps nothing.
        /// </summary>
        public void NavigateBack(int numberOfPagesToGoBack = 1)
        {
            for (int i = 0; i < numberOfPagesToGoBack; i++)
            {
                TapButton("Back", null, caller: nameof(this.NavigateBack));
            }
        }

        /// <summary>
        /// Checks for up to 400 ms whether an element containing the title is shown. If it is not,
        /// it tries "Back", which can itself retry for 15 s, and taps "Cancel" when no Back can be
        /// tapped. It repeats until the title appears, and a missing Cancel throws.
        /// </summary>
        public void NavigateBackTo(string pageTitle)
        {
            while (!WaitForElementContaining(pageTitle, maxTimeToWait: TimeSpan.FromMilliseconds(400), crashIfNotFound: false))
            {
                if (!TryTapButton("Back", caller: nameof(this.NavigateBackTo)))
                {
                    TapButton("Cancel", caller: nameof(this.NavigateBackTo));
                }
            }
        }

        /// <summary>
        /// Waits up to 20 s for the pin prompt, enters the pin and accepts it. The closing 1.5 s
        /// sleep gives the next screen time before the caller continues.
        /// </summary>
        public void EnterPin(string pin = "1111")
        {
            WaitForElementContaining("Enter Pin");
            this.EnterText("EnteredPin_Entry", pin);
            TapButton("Accept", caller: nameof(this.EnterPin));
            Thread.Sleep(1500);
        }

        public void EnterEmailAndPassword(string email, string password)
        {
            this.EnterText("Email_Entry", email);
            this.EnterText("Password_Entry", password);
            TapButton("Submit", caller: nameof(this.EnterEmailAndPassword));
        }

        /// <summary>
        /// Shared by EnterText and ClearText. The field name and the text travel as one packed
        /// string, and a failure always throws.
        /// </summary>
        void EnterTextInternal(string marked, string text, TimeSpan? maxTimeToWait = null)
        {
            var combined = marked + ParameterSeparator + text;
            Func<object> uiAction = () => { return UiInvokeImplementations.EnterText(combined); };
            TryUiActionMultipleTimes(marked, maxTimeToWait, uiAction, true, nameof(EnterTextInternal));
        }

        /// <summary>
        /// Same packing and retry as EnterTextInternal, but routed to a different in-app
        /// implementation.
        /// </summary>
        public void EnterText_SetValueOnExtendedEntryViewModel(string marked, string text, TimeSpan? maxTimeToWait = null)
        {
            var combined = marked + ParameterSeparator + text;
            Func<object> uiAction = () => { return UiInvokeImplementations.EnterText_SetValueOnExtendedEntryViewModel(combined); };
            TryUiActionMultipleTimes(marked, maxTimeToWait, uiAction, true, nameof(EnterText_SetValueOnExtendedEntryViewModel));
        }

        public void SetDatePicker(string marked, DateTime dateTime, TimeSpan? maxTimeToWait = null)
        {
            // The date is converted with ToIso8601 before packing, so the app side receives a text
            // form, not a DateTime.
            var combined = marked + ParameterSeparator + dateTime.ToIso8601();
            Func<object> uiAction = () => { return UiInvokeImplementations.SetDatePicker(combined); };
            TryUiActionMultipleTimes(marked, maxTimeToWait, uiAction, true, nameof(SetDatePicker));
        }

        public void SetTimePicker(string marked, TimeSpan timeSpan, TimeSpan? maxTimeToWait = null)
        {
            // Uses the TimeSpan's default text form, e.g. 1 h 30 min is packed as "01:30:00".
            var combined = marked + ParameterSeparator + timeSpan;
            Func<object> uiAction = () => { return UiInvokeImplementations.SetTimePicker(combined); };
            TryUiActionMultipleTimes(marked, maxTimeToWait, uiAction, true, nameof(SetTimePicker));
        }

        /// <summary>
        /// The message is parsed with Convert.ToBoolean, which accepts "True" or "true" in any
        /// casing; any other text throws FormatException.
        /// </summary>
        public bool GetSwitchStatus(string marked)
        {
            Func<object> uiAction = () => { return UiInvokeImplementations.GetSwitchStatus(marked); };
            var response = this.TryUiActionMultipleTimes(marked, null, uiAction, true, nameof(GetSwitchStatus));

            if (response.Succeeded)
            {
                return Convert.ToBoolean(response.Message);
            }
            else
            {
                throw new Exception(response.Message);
            }
        }

        /// <summary>
        /// Same flow as GetSwitchStatus, using the visibility query.
        /// </summary>
        public bool GetSwitchvisibility(string marked)
        {
            Func<object> uiAction = () => { return UiInvokeImplementations.GetSwitchvisibility(marked); };
            var response = this.TryUiActionMultipleTimes(marked, null, uiAction, true, nameof(GetSwitchvisibility));

            if (response.Succeeded)
            {
                return Convert.ToBoolean(response.Message);
            }
            else
            {
                throw new Exception(response.Message);
            }
        }
        /// <summary>
        /// One direct call, not marshaled to the main thread and not retried. A failure throws with
        /// the app's message.
        /// </summary>
        public string GetGeneralTextPageMessage()
        {
            var results = UiInvokeImplementations.GetGeneralTextPageMessage();

            if (results.Succeeded)
            {
                return results.Message;
            }
            else
            {
                throw new Exception(results.Message);
            }
        }

        /// <summary>
        /// One attempt on the main thread that returns false on failure instead of throwing.
        /// </summary>
        public bool SelectHazmatCellTextContains(string title, string details)
        {
            var combined = title + ParameterSeparator + details;
            var results = GeneralResponse.UnsuccessfulResponse;
            Xamarin.Forms.Device.InvokeOnMainThreadAsync(() => results = UiInvokeImplementations.SelectHazmatCellTextContains(combined)).Wait();
            return results.Succeeded;
        }

        /// <summary>
        /// One direct call without main-thread marshaling or retry.
        /// </summary>
        public bool ClearSearchBox(string marked)
        {
            var results = UiInvokeImplementations.ClearSearchBox(marked);

            return results.Succeeded;
        }

        /// <summary>
        /// One direct call whose message holds a JSON list. If the call reports failure or the JSON
        /// yields null, an Exception with no message is thrown.
        /// </summary>
        public List<FourTextCell> GetFourTextCellList(string marked)
        {
            var results = UiInvokeImplementations.GetFourTextCellList(marked);
            var fourTextCells = JsonConvert.DeserializeObject<List<FourTextCell>>(results.Message);

            if (results.Succeeded && fourTextCells != null)
            {
                return fourTextCells;
            }
            else
            {
                throw new Exception();
            }
        }

        /// <summary>
        /// One attempt on the main thread. The message is a JSON array of strings, and the same
        /// message-less Exception rule applies.
        /// </summary>
        public List<string> GetOneTextCellList(string marked)
        {
            GeneralResponse results = null;
            Xamarin.Forms.Device.InvokeOnMainThreadAsync(() => results = UiInvokeImplementations.GetOneTextCellList(marked)).Wait();
            var oneTextCells = JsonConvert.DeserializeObject<List<string>>(results.Message);

            if (results.Succeeded && oneTextCells != null)
            {
                return oneTextCells;
            }
            else
            {
                throw new Exception();
            }
        }

        /// <summary>
        /// One attempt on the main thread. The message is one FourTextCell as JSON.
        /// </summary>
        public FourTextCell GetFourTextCellTextContains(string marked)
        {
            GeneralResponse results = null;
            Xamarin.Forms.Device.InvokeOnMainThreadAsync(() => results = UiInvokeImplementations.GetFourTextCellTextContains(marked)).Wait();
            var fourTextCell = JsonConvert.DeserializeObject<FourTextCell>(results.Message);

            if (results.Succeeded && fourTextCell != null)
            {
                return fourTextCell;
            }
            else
            {
                throw new Exception();
            }
        }

        /// <summary>
        /// Single attempt on the main thread. The message holds one ReviewIxleRiaListCell as
        /// JSON.
        /// </summary>
        public ReviewIxleRiaListCell GetReviewIxleRiaListViewModelTextContains(string marked)
        {
            GeneralResponse results = null;
            Xamarin.Forms.Device.InvokeOnMainThreadAsync(() => results = UiInvokeImplementations.GetReviewIxleRiaListViewModelTextContains(marked)).Wait();
            var reviewIxleRiaListCell = JsonConvert.DeserializeObject<ReviewIxleRiaListCell>(results.Message);

            if (results.Succeeded && reviewIxleRiaListCell != null)
            {
                return reviewIxleRiaListCell;
            }
            else
            {
                throw new Exception();
            }
        }

        /// <summary>
        /// Packs the picker label with the target value, e.g. "Unit~~~Gallons", and retries like
        /// other actions.
        /// </summary>
        public void SetPicker(string markedOrText, string toValue)
        {
            var combined = markedOrText + ParameterSeparator + toValue;
            Func<object> uiAction = () => { return UiInvokeImplementations.SetPickerValue(combined); };
            var results = this.TryUiActionMultipleTimes(markedOrText, null, uiAction, true, nameof(this.SetPicker));

            if (!results.Succeeded)
            {
                throw new Exception("Could not set picker \"" + markedOrText + "\"\n" + results.Message);
            }
        }

        /// <summary>
        /// One direct call whose response is discarded, so a failed scroll goes unnoticed here.
        /// </summary>
        public void ScrollToCell(string text)
        {
            UiInvokeImplementations.ScrollToCell(text);
        }

        /// <summary>
        /// Retries until the app reports the icon for the matching cell, then returns that message
        /// text.
        /// </summary>
        public string GetCellIconTextContains(string text)
        {
            Func<object> uiAction = () => { return UiInvokeImplementations.GetCellIconTextContains(text); };
            var response = this.TryUiActionMultipleTimes(text, null, uiAction, true, nameof(this.GetCellIconTextContains));
            if (response.Succeeded)
            {
                return response.Message;
            }
            else
            {
                throw new Exception(response.Message);
            }
        }

        /// <summary>
        /// One direct call with no retry and no main-thread marshaling.
        /// </summary>
        public string GetSubscriptionListCellDetailsTextContains(string text)
        {
            var response = UiInvokeImplementations.GetSubscriptionListCellDetailsTextContains(text);
            if (response.Succeeded)
            {
                return response.Message;
            }
            else
            {
                throw new Exception(response.Message);
            }
        }

        /// <summary>
        /// crashIfNotFound becomes throwExceptionIfFailed. After a successful selection it waits
        /// 200 ms before returning.
        /// </summary>
        public bool SelectCellTextContains(string text, TimeSpan? maxTimeToWait = null, bool crashIfNotFound = true)
        {
            Func<object> uiAction = null;
            uiAction = () => { return UiInvokeImplementations.SelectCellTextContains(text); };

            var results = TryUiActionMultipleTimes(text, maxTimeToWait, uiAction, crashIfNotFound, nameof(SelectCellTextContains));
            if (results.Succeeded)
            {
                Thread.Sleep(200);
            }
            return results.Succeeded;
        }

        public bool SelectCellByIndex(int index, TimeSpan? maxTimeToWait = null, bool crashIfNotFound = true)
        {
            Func<object> uiAction = null;
            uiAction = () => { return UiInvokeImplementations.SelectCellByIndex(index); };

            // The index text is used only as the label in the error message.
            var results = TryUiActionMultipleTimes(index.ToString(), maxTimeToWait, uiAction, crashIfNotFound, nameof(SelectCellByIndex));
            return results.Succeeded;
        }

        public bool EnterSignatureStroke(float fromX, float fromY, float toX, float toY, TimeSpan? maxTimeToWait = null, bool crashIfNotFound = true)
        {
            Func<object> uiAction = null;
            // Packs four coordinates, e.g. 10, 20, 30, 40 becomes "10~~~20~~~30~~~40". Floats use
            // the current culture's number format.
            var combined = fromX + ParameterSeparator + fromY + ParameterSeparator + toX + ParameterSeparator + toY;
            uiAction = () => { return UiInvokeImplementations.EnterSignatureStroke(combined); };

            var results = TryUiActionMultipleTimes("", maxTimeToWait, uiAction, crashIfNotFound, nameof(EnterSignatureStroke));
            return results.Succeeded;
        }

        public void SetHeight(string marked, decimal? heightInInches, TimeSpan? maxTimeToWait = null)
        {
            Func<object> uiAction = null;
            // A null height packs as "Height~~~" because a null concatenates as empty. The decimal
            // uses the current culture's format, e.g. "70.5".
            var combined = marked + ParameterSeparator + heightInInches;
            uiAction = () => { return UiInvokeImplementations.SetHeight(combined); };
            
            var results = TryUiActionMultipleTimes(combined, maxTimeToWait, uiAction, true, nameof(SetHeight));
        }

        private string GetTime()
        {
            var ts = DateTime.Now.TimeOfDay;
            return ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00") + "." + ts.Milliseconds.ToString("000");
        }

        /// <summary>
        /// One attempt on the main thread, with lookInLists sent as "true" or "false". A failure
        /// throws, and the count is read with int.Parse.
        /// </summary>
        public int CountByExactTextOrMarked(string textOrMarked, bool lookInLists = false)
        {
            var generalResponse = GeneralResponse.UnsuccessfulResponse;
            var combined = textOrMarked + ParameterSeparator + lookInLists.ToString().ToLower();
            Xamarin.Forms.Device.InvokeOnMainThreadAsync(() => generalResponse = UiInvokeImplementations.CountByExactTextOrMarked(combined)).Wait();
            if (!generalResponse.Succeeded)
            {
                throw new Exception(generalResponse.Message);
            }
            return int.Parse(generalResponse.Message);
        }

        /// <summary>
        /// Returns the field text and its rounding format as a two-element array. A null label is
        /// passed to GetText as empty, but GetMeterMeasureRoundingDecimal then throws
        /// NullReferenceException on it.
        /// </summary>
        public string[] GetDecimalTextAndFormatString(string label)
        {
            var number = GetText(label ?? "");
            var roundingFormat = GetMeterMeasureRoundingDecimal(label);

            return new[] { number, roundingFormat };
        }

        public string GetText(string marked, bool lookInLists = false, bool throwExceptionIfFailed = true, TimeSpan? maxTimeToWait = null)
        {
            var combined = marked + ParameterSeparator + lookInLists.ToString().ToLowerInvariant();
            // A Func<GeneralResponse> is accepted where Func<object> is expected because delegate
            // return types are covariant.
            Func<GeneralResponse> uiAction = () => { return UiInvokeImplementations.GetText(combined); };
            
            var results = TryUiActionMultipleTimes(marked, maxTimeToWait, uiAction, throwExceptionIfFailed, nameof(GetText));

            if (results.Succeeded)
            {
                return results.Message;
            }
            else
            {
                if (throwExceptionIfFailed)
                {
                    throw new Exception(results.Message);
                }

                // Reached only when throwExceptionIfFailed is false; a failure then yields null.
                return null;
            }
        }

        /// <summary>
        /// Same as GetText with the limit fixed at 5 s.
        /// </summary>
        public string GetTextShortWait(string marked, bool lookInLists = false, bool throwExceptionIfFailed = true)
        {
            var combined = marked + ParameterSeparator + lookInLists.ToString().ToLowerInvariant();
            Func<GeneralResponse> uiAction = () => { return UiInvokeImplementations.GetText(combined); };

            var results = TryUiActionMultipleTimes(marked, TimeSpan.FromSeconds(5), uiAction, throwExceptionIfFailed, nameof(GetTextShortWait));

            if (results.Succeeded)
            {
                return results.Message;
            }
            else
            {
                if (throwExceptionIfFailed)
                {
                    throw new Exception(results.Message);
                }

                return null;
            }
        }

        /// <summary>
        /// Always searches outside lists and uses the default 15 s and throwing behaviour.
        /// </summary>
        public string GetTextContaining(string marked)
        {
            Func<object> uiAction = null;
            bool lookInLists = false;
            var combined = marked + ParameterSeparator + lookInLists.ToString().ToLowerInvariant();
            uiAction = () => { return UiInvokeImplementations.GetTextContaining(combined); };

            var response = TryUiActionMultipleTimes(marked, null, uiAction);

            if(!response.Succeeded && !response.Message.IsNullOrEmpty())
            {
                throw new Exception(response.Message);
            }

            return response.Message;
        }

        /// <summary>
        /// Retries like other actions and parses the returned message as the cell index.
        /// </summary>
        public int? GetIndexOfCellContaining(string text)
        {
            Func<object> uiAction = null;
            uiAction = () => { return UiInvokeImplementations.GetIndexOfCellContaining(text); };

            var results = TryUiActionMultipleTimes(text, null, uiAction, true, nameof(GetIndexOfCellContaining));
            if (results.Succeeded)
            {
                return int.Parse(results.Message);
            }

            return null;
        }

        /// <summary>
        /// Exact matches use the exact-text count; the Containing variants use the substring count.
        /// The crash flags choose between throwing and returning false.
        /// </summary>
        public bool WaitForElementExact(string markedOrText, bool lookInLists = false, TimeSpan? maxTimeToWait = null, bool crashIfNotFound = true)
        {
            return WaitForElementInternal(markedOrText, maxTimeToWait, crashIfNotFound, true, lookInLists);
        }

        public bool WaitForNoElementExact(string markedOrText, bool lookInLists = false, TimeSpan? maxTimeToWait = null, bool crashIfFound = true)
        {
            return WaitForNoElementInternal(markedOrText, maxTimeToWait, crashIfFound, true, lookInLists);
        }

        public bool WaitForElementContaining(string markedOrText, bool lookInLists = false, TimeSpan? maxTimeToWait = null, bool crashIfNotFound = true)
        {
            return WaitForElementInternal(markedOrText, maxTimeToWait, crashIfNotFound, false, lookInLists);
        }

        public bool WaitForNoElementContaining(string markedOrText, bool lookInLists = false, TimeSpan? maxTimeToWait = null, bool crashIfFound = true)
        {
            return WaitForNoElementInternal(markedOrText, maxTimeToWait, crashIfFound, false, lookInLists);
        }

        /// <summary>
        /// The one failure message treated as transient by every retry loop; any other non-empty
        /// failure message stops retrying.
        /// </summary>
        const string noViewModelMessage = "No view model set on the page.";

        /// <summary>
        /// Polls a count of matches every 200 ms for up to 20 s by default. A successful response
        /// must hold an integer, since int.Parse throws on any other text.
        /// </summary>
        private bool WaitForElementInternal(string markedOrText, TimeSpan? maxTimeToWait, bool crashIfNotFound, bool exactMatch, bool lookInLists)
        {
            var now = DateTime.Now;

            if (!maxTimeToWait.HasValue)
            {
                maxTimeToWait = TimeSpan.FromSeconds(20);
            }

            GeneralResponse response = GeneralResponse.UnsuccessfulResponse;
            var combined = markedOrText + ParameterSeparator + lookInLists.ToString().ToLowerInvariant();

            Func<GeneralResponse> uiAction = null;
            if (exactMatch)
            {
                uiAction = () => { return UiInvokeImplementations.CountByExactTextOrMarked(combined); };
            }
            else
            {
                uiAction = () => { return UiInvokeImplementations.CountByTextContaining(combined); };
            }

            // Keeps polling while the call fails or reports zero matches, and while time remains.
            while ((!response.Succeeded || int.Parse(response.Message) == 0) && DateTime.Now - now < maxTimeToWait)
            {
                Xamarin.Forms.Device.InvokeOnMainThreadAsync(() => response = uiAction()).Wait();
                if (!response.Succeeded)
                {
                    if (!string.IsNullOrEmpty(response.Message) && response.Message != noViewModelMessage)
                    {
                        break;
                    }
                    Thread.Sleep(200);
                }
                else
                {
                    // Any non-zero count ends the wait at once.
                    if (int.Parse(response.Message) != 0)
                    {
                        break;
                    }

                    Thread.Sleep(200);
                }
            }

            // E.g. a successful count of "2" gives true. A zero count at timeout, or a hard
            // failure, gives false.
            var found = response.Succeeded && int.Parse(response.Message) > 0;

            if (!found && crashIfNotFound)
            {
                throw new Exception("Could not find element \"" + markedOrText + "\"\n" + response.Message);
            }
            return found;
        }

        /// <summary>
        /// Mirror of WaitForElementInternal that waits for a count of zero. It starts from a
        /// successful response, so with no time left the result depends on that response's message.
        /// </summary>
        private bool WaitForNoElementInternal(string markedOrText, TimeSpan? maxTimeToWait, bool crashIfFound, bool exactMatch, bool lookInLists)
        {
            var now = DateTime.Now;

            if (!maxTimeToWait.HasValue)
            {
                maxTimeToWait = TimeSpan.FromSeconds(20);
            }

            GeneralResponse response = GeneralResponse.SuccessfulResponse;

            Func<GeneralResponse> uiAction = null;
            var combined = markedOrText + ParameterSeparator + lookInLists.ToString().ToLowerInvariant();
            if (exactMatch)
            {
                uiAction = () => { return UiInvokeImplementations.CountByExactTextOrMarked(combined); };
            }
            else
            {
                uiAction = () => { return UiInvokeImplementations.CountByTextContaining(combined); };
            }

            while (DateTime.Now - now < maxTimeToWait)
            {
                Xamarin.Forms.Device.InvokeOnMainThreadAsync(() => response = uiAction()).Wait();
                if (!response.Succeeded)
                {
                    if (!string.IsNullOrEmpty(response.Message) && response.Message != noViewModelMessage)
                    {
                        break;
                    }
                    Thread.Sleep(200);
                }
                else
                {
                    // A count of zero or less ends the polling; a positive count sleeps 200 ms and
                    // polls again.
                    if (int.Parse(response.Message) <= 0)
                    {
                        break;
                    }

                    Thread.Sleep(200);
                }
            }

            // A null message counts as zero, so a successful response without a count means no
            // element. A hard failure gives false.
            var noElement = response.Succeeded && (response.Message == null || int.Parse(response.Message) == 0);

            if (!noElement && crashIfFound)
            {
                throw new Exception("Element was present \"" + markedOrText + "\"\n" + response.Message);
            }
            return noElement;
        }

        /// <summary>
        /// Retries with an empty label until the app returns the automation info text.
        /// </summary>
        public string GetSkiaViewAutomationInfo()
        {
            Func<GeneralResponse> uiAction = () => { return UiInvokeImplementations.GetSkiaViewAutomationInfo(); };
            var response = this.TryUiActionMultipleTimes("", null, uiAction, true, nameof(this.GetSkiaViewAutomationInfo));
            if (response.Succeeded)
            {
                return response.Message;
            }
            else
            {
                throw new Exception(response.Message);
            }
        }

        public string GetAppVersion()
        {
            // Resolved from Container at call time instead of using the Device property.
            return Container.Get<IDevice>().AppVersionNumber;
        }

        /// <summary>
        /// Maps a field label to the decimal format of its MeterMeasureValue. The two volume checks
        /// match substrings, e.g. "Meter Gross Volume" gets the GrossVolume format. The remaining
        /// labels must match exactly and case-sensitively, and any other label returns an empty
        /// string.
        /// </summary>
        public static string GetMeterMeasureRoundingDecimal(string label)
        {
            if (label.Contains("Gross Volume"))
            {
                return MeterMeasureValue.GrossVolume.DecimalFormat;
            }
            else if (label.Contains("Net Volume"))
            {
                return MeterMeasureValue.NetVolume.DecimalFormat;
            }
            else if (label == "Open Meter")
            {
                return MeterMeasureValue.OpenReading.DecimalFormat;
            }
            else if (label == "Close Meter")
            {
                return MeterMeasureValue.CloseReading.DecimalFormat;
            }
            else if (label == "Meter BS&W %")
            {
                return MeterMeasureValue.BswPercent.DecimalFormat;
            }
            else if (label == "Meter Meter Factor")
            {
                return MeterMeasureValue.MeterFactor.DecimalFormat;
            }
            else if (label == "Observed Grav")
            {
                return MeterMeasureValue.ObservedGravity.DecimalFormat;
            }
            else if (label == "Corrected Grav")
            {
                return MeterMeasureValue.CorrectedGravity.DecimalFormat;
            }
            else if (label == "Meter Observed Temp")
            {
                return MeterMeasureValue.ObservedTemperature.DecimalFormat;
            }
            else if (label == "Average Temp")
            {
                return MeterMeasureValue.AverageTemperature.DecimalFormat;
            }
            else if (label == "Specific Grav")
            {
                return MeterMeasureValue.SpecificGravity.DecimalFormat;
            }

            return string.Empty;
        }

        /// <summary>
        /// One attempt on the main thread that returns the message without checking success.
        /// </summary>
        public string GetCurrentPageType()
        {
            var response = GeneralResponse.SuccessfulResponse;
            Xamarin.Forms.Device.InvokeOnMainThreadAsync(() => response = UiInvokeImplementations.GetCurrentPageType()).Wait();
            return response.Message;
        }

        /// <summary>
        /// Reads the main document from the flow resolved from Container, on the calling thread.
        /// </summary>
        public object GetCurrentMainDocument()
        {

            var flow = Container.Get<SelveVia.Flows.IFlow>();
            return flow.MainDocument;
        }

        /// <summary>
        /// Calls a public method, found by name through reflection, on the current Android
        /// activity. An object[] is spread as the argument list, e.g. new object[] { 1, "a" } calls
        /// Foo(1, "a"). Any other non-null value is passed as the single argument, and null calls
        /// the method with no arguments. Overloads that share the name make GetMethod throw
        /// AmbiguousMatchException.
        /// </summary>
        public object Invoke(string functionName, object data)
        {

            var currentActivity = Forms.BackgroundService.Droid.AndroidApplicationStatus.CurrentActivity;

            var type = currentActivity.GetType();
            var method = type.GetMethod(functionName);
            if (method == null)
            {
                throw new InvalidOperationException($"Could not find method {functionName} in class {type?.Name}");
            }

            var array = data as object[];
            if (array != null)
            {
                return method.Invoke(currentActivity, array);
            }
            if (data != null)
            {
                var p = new object[] { data };
                return method.Invoke(currentActivity, p);
            }
            else
            {
                return method.Invoke(currentActivity, null);
            }
        }
    }
}
