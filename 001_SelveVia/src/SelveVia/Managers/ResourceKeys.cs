// Key names of the string table (Resources/embedded/SharedStrings.csv), as their callers name them.
namespace SelveVia.Managers
{
    /// <summary>
    /// Each value spells its constant's name, so ResourceKeys.T_Yes and the literal "T_Yes" that
    /// ExtendedToggleSwitch passes to Strings.Get as its default on-text name the same table row;
    /// T_No is likewise its default off-text.
    /// </summary>
    public static class ResourceKeys
    {
        public const string T_Agree_AgreeDisagree = "T_Agree_AgreeDisagree";
        /// <summary>
        /// StringIds.T_Back holds the same string, so both constants reach one table entry, and a
        /// change to that entry's text affects the callers of both.
        /// </summary>
        public const string T_Back = "T_Back";
        public const string T_DestinationDescription_DeliveryTicket = "T_DestinationDescription_DeliveryTicket";
        public const string T_Disagree_AgreeDisagree = "T_Disagree_AgreeDisagree";
        public const string T_DoYouAgreeWithDestination_AgreeDisagree = "T_DoYouAgreeWithDestination_AgreeDisagree";
        public const string T_FacilityOperator_DeliveryTicket = "T_FacilityOperator_DeliveryTicket";
        public const string T_ForTheAccountOf_DeliveryTicket = "T_ForTheAccountOf_DeliveryTicket";
        public const string T_MeterGoodToHaul_AcceptRejectPopup = "T_MeterGoodToHaul_AcceptRejectPopup";
        public const string T_No = "T_No";
        public const string T_OpeningGaugerName_TankPage = "T_OpeningGaugerName_TankPage";
        public const string T_RejectMeterLoad_AcceptRejectPopup = "T_RejectMeterLoad_AcceptRejectPopup";
        public const string T_WillLoadBeSplit_SplitTicketPage = "T_WillLoadBeSplit_SplitTicketPage";
        public const string T_Yes = "T_Yes";
    }
}
