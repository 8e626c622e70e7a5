/*
 * Shows full-page text screens, each a GeneralTextPage with only a back button that pops the
 * navigation stack. Texts are looked up in Strings when they are needed, so the EULA and clause
 * strings are fetched again on every access. Subclasses supply the About screen, and displayInfos
 * is built the first time the EULA is shown.
 */
using System;
using SelveVia.Forms;
using Xamarin.Essentials;
using SelveVia.Interfaces;
using System.Collections.Generic;
using Xamarin.Forms;
using SelveVia.ViewModels;
using SelveVia.Pages;

namespace SelveVia.Managers {
    public abstract class FullPageMessageManagerBase: IFullPageMessages {

        #region Constant strings
        public static string  ElectronicSignatureString { get {
                return Strings.Get("electronic_signature_clause_ios");
            }
        }
        public static string UseOfSmartPhoneString {
            get {
                return Strings.Get("use_of_smart_phone_ios"); 
            }
        }
        #endregion

        /// <summary>
        /// A list of messages to display to the customer if individual foldouts are desired.
        /// </summary>
        protected List<DisplayInfo> displayInfos;

        /// <summary>
        /// Shows a message to the user - should be called within the app, not at start-up
        /// </summary>
        public void ShowFullpage(string message) {
            // The empty header leaves the page to the single message.
            var viewModel = new GeneralTextViewModel {
                Header = "",
                CancelButtonText = Strings.Get("T_Back"),
                CancelClick = BackOut,
            };
            viewModel.Messages.Add(message);
            viewModel.UseCancelButtonOnly = true;
            var page = new GeneralTextPage() {
                ViewModel = viewModel
            };


            PushPageAsync(page);


        }
        /// <summary>
        /// async void: callers can't await the push, and they can't catch an exception thrown by
        /// PushAsync.
        /// </summary>
        protected async void PushPageAsync(Page page) {
            await Container.Get<INavigation>().PushAsync(page);
        }
        /// <summary>
        /// Wired as CancelClick, so the back button pops the page pushed by the methods above.
        /// </summary>
        protected async void BackOut() {
            await Container.Get<INavigation>().PopAsync();
        }
        public abstract void ShowStandaloneAbout();
        public void ShowStandaloneEula() {
            // Built on the first call only; the EULA page itself uses EulaMessages, not
            // displayInfos.
            if( displayInfos == null )
                ConstructDisplayInfos();
            var viewModel = new GeneralTextViewModel {
                Header = Strings.Get("T_Eula_Header"),
                CancelButtonText = Strings.Get("T_Back"),
                CancelClick = BackOut
            };
            viewModel.Messages.AddRange(EulaMessages);
            viewModel.UseCancelButtonOnly = true;
            var page = new GeneralTextPage() {
                ViewModel = viewModel
            };

            PushPageAsync(page);
        }
        /// <summary>
        /// Lazy iterator: the eight parts are fetched from Strings in order each time it is
        /// enumerated.
        /// </summary>
        public static IEnumerable<string> EulaMessages {
            get {
                yield return Strings.Get("eula_ios");
                yield return Strings.Get("eula_ios_part2");
                yield return Strings.Get("eula_ios_part3");
                yield return Strings.Get("eula_ios_part4");
                yield return Strings.Get("eula_ios_part5");
                yield return Strings.Get("eula_ios_part6");
                yield return Strings.Get("eula_ios_part7");
                yield return Strings.Get("eula_ios_part8");
            }
        }
        /// <summary>
        /// Adds two entries, electronic signature then smartphone use; MessagePart2 stays null in
        /// both.
        /// </summary>
        private void ConstructDisplayInfos() {
            displayInfos = new List<DisplayInfo>();
            DisplayInfo esig = new DisplayInfo();
            esig.Header = Strings.Get("T_UseOfElectronicSigTitle_RegistrationFlow");
            esig.Message = ElectronicSignatureString;
            displayInfos.Add(esig);
            DisplayInfo sphone = new DisplayInfo();
            sphone.Header = Strings.Get("T_UseOfSmartPhoneTitle_RegistrationFlow");
            sphone.Message = UseOfSmartPhoneString;
            displayInfos.Add(sphone);
        }

        protected struct DisplayInfo {
            public string Header;
            public string Message;
            public string MessagePart2;
        }
    }
}
