/*
 * Holds an expense-location id and name, two resource numbers kept as text, and a facility id
 * whose value, 52, equals DeliveryLocation4Msiwt1.
 */
namespace SelveVia.UITests
{
    using Models;

    public partial class Ids
    {
        public static int MSIP1ExpenseLocation = 51;
        public static string MSIP1ExpenseLocationName = "MSIP1 Expense Location";

        public static string ExpenseLocationResourceNumberForMSIP1 = "1000044";

        public static string ExpenseLocationResourceNumberForMSIWT1 = "1000045";

        public static int VirtualNonLeaseFacilityIdForExpenseLocationOfMSIWT1 = 52;
    }
}
