/*
 * Id and name of the facility operator; id 78 also equals DeliveryLocation1.
 */
namespace SelveVia.UITests
{
    using Models;

    public partial class Ids
    {
        public static int FacilityOperator = 78;
        
        public static string FacilityOperatorName = "FacilityOperator";
    }
}
