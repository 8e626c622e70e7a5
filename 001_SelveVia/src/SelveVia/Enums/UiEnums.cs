/*
 * Groups small UI-level types: server data kinds, user roles with fixed numbers, web request
 * verbs, and a marker value paired with a size flag.
 */
namespace SelveVia.Enums
{
    public enum ServerDataType
    {
        All,
        Assets,
        Documents
    }

    /// <summary>
    /// Members are listed alphabetically, not by value, and the values are sparse. A new member
    /// added after User without a number would implicitly get 2, which is Admin's value.
    /// </summary>
    public enum ServerUserRole
    {
        Unknown = 0,
        Admin = 2,
        ApiUser = 1018,
        Buyer = 6,
        Dispatch = 12,
        Driver = 4,
        FederalAuditor = 8,
        Gauger = 1011,
        GaugerSupervisor = 1013,
        MarketerAccounting = 14,
        Producer = 5,
        ProducerAccounting = 11,
        ProducerAccountingViewOnly = 1017,
        ProducerManagement = 10,
        ProducerSecurity = 1014,
        ProducerSupervisor = 9,
        Pumper = 7,
        PumperLvl1 = 1016,
        ReportsOnlyUser = 1010,
        Staff = 3,
        Supply = 13,
        Support = 1009,
        TruckerDispatchRestricted = 1019,
        TruckingGauger = 1015,
        User = 1,
    }
    /// <summary>
    /// UNKNOWN is implicit zero, the default.
    /// </summary>
    public enum WebRequestType
    {
        UNKNOWN,
        GET,
        POST,
        PATCH
    }

    public struct MarkerInformation
    {
        public decimal Value;
        public bool IsBig;
    }
}
