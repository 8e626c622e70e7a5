/*
 * Id and name pair for one route, RouteWithOnlyOneWell.
 */
namespace SelveVia.UITests
{
    public partial class Ids
    {
        public static int RouteWithOnlyOneWellId = 86;
        public static string RouteWithOnlyOneWellName = "RouteWithOnlyOneWell";
    }
}
