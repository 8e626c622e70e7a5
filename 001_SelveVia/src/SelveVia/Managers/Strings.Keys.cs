// Key names of the string table (Resources/embedded/SharedStrings.csv), as their callers name them.
namespace SelveVia.Managers
{
    public static partial class Strings
    {
        /// <summary>
        /// Keys at this level are used as Strings.T_..., next to Strings.Get, which takes such a
        /// key. Each value spells its constant's name exactly, so changing a value points every
        /// caller at a different table row, while renaming a constant changes no key.
        /// </summary>
        public const string T_AssociatedImagesTitle_TicketImages = "T_AssociatedImagesTitle_TicketImages";
        public const string T_ChangeValueOfDisagreement_TankPage = "T_ChangeValueOfDisagreement_TankPage";
        public const string T_ClosingCannotEqualOpening_TankPage = "T_ClosingCannotEqualOpening_TankPage";
        public const string T_DeliveryAssociatedImagesTitle_TicketImages = "T_DeliveryAssociatedImagesTitle_TicketImages";
        /// <summary>
        /// T_DepthMustBeGreaterThan0_HeightDepthUi and T_HeightGreaterThan0_TankPage differ in
        /// their suffix, so they are two separate keys; editing one table row leaves the other's
        /// text as it was.
        /// </summary>
        public const string T_DepthMustBeGreaterThan0_HeightDepthUi = "T_DepthMustBeGreaterThan0_HeightDepthUi";
        public const string T_EnterDisagreementComment_Common = "T_EnterDisagreementComment_Common";
        public const string T_EnterDisagreementWithGauger_TankPage = "T_EnterDisagreementWithGauger_TankPage";
        public const string T_EstimatedCloseBarrels_HeightSealsFlow = "T_EstimatedCloseBarrels_HeightSealsFlow";
        public const string T_EstimatedOpenBarrels_HeightSealsFlow = "T_EstimatedOpenBarrels_HeightSealsFlow";
        public const string T_EstimatedTruckBarrels_HeightSealsFlow = "T_EstimatedTruckBarrels_HeightSealsFlow";
        public const string T_GaugerDisagrementExceedMax_TankPage = "T_GaugerDisagrementExceedMax_TankPage";
        public const string T_HeightGreaterThan0_TankPage = "T_HeightGreaterThan0_TankPage";
        public const string T_LoadRequestStrap_OpenTankPage = "T_LoadRequestStrap_OpenTankPage";
        public const string T_TankTemperature_HeightSealsFlow = "T_TankTemperature_HeightSealsFlow";
        /// <summary>
        /// The constants stand in ordinal order, in which capitals sort before lower-case letters:
        /// the W of T_TempWarning is compared with the e of T_TemperatureCannotBeAbove, so
        /// T_TempWarning comes first.
        /// </summary>
        public const string T_TempWarning_OpenTankPage = "T_TempWarning_OpenTankPage";
        public const string T_TemperatureCannotBeAbove_TankPage = "T_TemperatureCannotBeAbove_TankPage";
        public const string T_TemperatureCannotBeBelow_TankPage = "T_TemperatureCannotBeBelow_TankPage";
        public const string T_TemperatureValueMustBeSet_TankPage = "T_TemperatureValueMustBeSet_TankPage";
        public const string T_TruckBarrelsGreaterTruck_TankPage = "T_TruckBarrelsGreaterTruck_TankPage";
        public const string T_UnknownGauger_OpenTankPage = "T_UnknownGauger_OpenTankPage";
        public const string T_UnknownTankIncrement_HeightSealsFlow = "T_UnknownTankIncrement_HeightSealsFlow";

        /// <summary>
        /// Nested so callers write Strings.T.T_Cancel; the class name is not part of the key, whose
        /// value is still just T_Cancel, the same string StringIds.T_Cancel holds, so both name one
        /// row.
        /// </summary>
        public static class T
        {
            /// <summary>
            /// Because these are const, the compiler copies each value into the code that uses it;
            /// a caller in another assembly sees a changed value only after that assembly is
            /// rebuilt.
            /// </summary>
            public const string T_AuthCodeInvalidFromServer_RegistrationFlow = "T_AuthCodeInvalidFromServer_RegistrationFlow";
            public const string T_AuthCode_RegistrationFlow = "T_AuthCode_RegistrationFlow";
            public const string T_Cancel = "T_Cancel";
            public const string T_CheckingLogin_Syncing = "T_CheckingLogin_Syncing";
            public const string T_ConfirmPin_RegistrationFlow = "T_ConfirmPin_RegistrationFlow";
            public const string T_CouldNotLogin_RegistrationFlow = "T_CouldNotLogin_RegistrationFlow";
            public const string T_Email_RegistrationFlow = "T_Email_RegistrationFlow";
            public const string T_FirstName_RegistrationFlow = "T_FirstName_RegistrationFlow";
            public const string T_LastName_RegistrationFlow = "T_LastName_RegistrationFlow";
            /// <summary>
            /// Suffixes are not tied to a class: _RegistrationFlow keys sit in both Strings.T and
            /// Strings.KEYS, and _Common keys in both Strings and Strings.T, so a new key's suffix
            /// does not decide which class it belongs in.
            /// </summary>
            public const string T_NoConnectivity_Common = "T_NoConnectivity_Common";
            public const string T_PhoneNumber_RegistrationFlow = "T_PhoneNumber_RegistrationFlow";
            public const string T_PinLengthMessage_RegistrationFlow = "T_PinLengthMessage_RegistrationFlow";
            public const string T_Pin_RegistrationFlow = "T_Pin_RegistrationFlow";
            public const string T_ProcessingPopup_RegistrationFlow = "T_ProcessingPopup_RegistrationFlow";
            public const string T_RegisteringSpinner_RegistrationFlow = "T_RegisteringSpinner_RegistrationFlow";
            public const string T_StartingBackgroundSync_Syncing = "T_StartingBackgroundSync_Syncing";
            public const string T_Submit = "T_Submit";
            public const string T_Syncing_Syncing = "T_Syncing_Syncing";
            public const string T_TestingConnection_Popup = "T_TestingConnection_Popup";
        }

        /// <summary>
        /// None of the keys in this group also appears as a constant in Strings or Strings.T, so
        /// these names are reached only through Strings.KEYS.
        /// </summary>
        public static class KEYS
        {
            public const string T_AuthCodeCantBeEmpty_RegistrationFlow = "T_AuthCodeCantBeEmpty_RegistrationFlow";
            public const string T_AuthCodeInvalidLength_RegistrationFlow = "T_AuthCodeInvalidLength_RegistrationFlow";
            public const string T_CouldNotContactServer_RegistrationFlow = "T_CouldNotContactServer_RegistrationFlow";
            public const string T_EventPrefix_TimedEvent = "T_EventPrefix_TimedEvent";
            public const string T_FirstNameRequired_RegistrationFlow = "T_FirstNameRequired_RegistrationFlow";
            /// <summary>
            /// T_HowUsed_Registration and the other _Registration keys end differently from the
            /// _RegistrationFlow keys, so the two suffixes are not interchangeable when a key is
            /// looked up.
            /// </summary>
            public const string T_HowUsed_Registration = "T_HowUsed_Registration";
            public const string T_IncorrectPin_PinLogin = "T_IncorrectPin_PinLogin";
            public const string T_IndividualUserDetails_Registration = "T_IndividualUserDetails_Registration";
            public const string T_IndividualUserHeader_Registration = "T_IndividualUserHeader_Registration";
            public const string T_InvalidEmail_RegistrationFlow = "T_InvalidEmail_RegistrationFlow";
            public const string T_LastNameRequired_RegistrationFlow = "T_LastNameRequired_RegistrationFlow";
            public const string T_MultiUserDetails_Registration = "T_MultiUserDetails_Registration";
            public const string T_MultiUserHeader_Registration = "T_MultiUserHeader_Registration";
            public const string T_NoPrinterDetected_Printing = "T_NoPrinterDetected_Printing";
            public const string T_PhoneNumberMustHaveAreaCode_RegistrationFlow = "T_PhoneNumberMustHaveAreaCode_RegistrationFlow";
            public const string T_PhoneNumberRequired_RegistrationFlow = "T_PhoneNumberRequired_RegistrationFlow";
            public const string T_PhoneNumberTooLong_RegistrationFlow = "T_PhoneNumberTooLong_RegistrationFlow";
            public const string T_PinDownloadSucceed_PinLogin = "T_PinDownloadSucceed_PinLogin";
            public const string T_PinMustBeUniqueDigits_RegistrationFlow = "T_PinMustBeUniqueDigits_RegistrationFlow";
            public const string T_PinRetrievedButNotSaved_PinLogin = "T_PinRetrievedButNotSaved_PinLogin";
            public const string T_PinsMustMatch_RegistrationFlow = "T_PinsMustMatch_RegistrationFlow";
            public const string T_Retrieving_PinLogin = "T_Retrieving_PinLogin";
            public const string T_SelectPrinterDevice_Printing = "T_SelectPrinterDevice_Printing";
            public const string T_SelectPrinterType_Printing = "T_SelectPrinterType_Printing";
            public const string T_TimeNoMoreThan1Hour_TimedEvent = "T_TimeNoMoreThan1Hour_TimedEvent";
            public const string T_Tomorrow_TimedEvent = "T_Tomorrow_TimedEvent";
            public const string T_UnableToPrint_Printing = "T_UnableToPrint_Printing";
            public const string T_Welcome_Registration = "T_Welcome_Registration";
            public const string T_Yesterday_TimedEvent = "T_Yesterday_TimedEvent";
        }

        /// <summary>
        /// Unlike every other constant in this class, Title does not repeat its value:
        /// Strings.TruckAndTrailerNumber.Title holds T_Title_TruckAndTrailerNumber, so a search for
        /// the key text finds this line rather than the constant's name.
        /// </summary>
        public static class TruckAndTrailerNumber
        {
            public const string Title = "T_Title_TruckAndTrailerNumber";
        }
    }
}
