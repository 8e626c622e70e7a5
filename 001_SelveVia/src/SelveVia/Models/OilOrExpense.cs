/*
 * Oil-or-expense choice plus a filter variant that adds Both; the shared members keep equal
 * numbers.
 */
namespace SelveVia.Models
{
    public enum OilOrExpense
    {
        Oil = 0,
        Expense = 1
    }

    public enum OilOrExpenseOrBothForFilter
    {
        Oil = 0,
        Expense = 1,
        Both = 2
    }
}
