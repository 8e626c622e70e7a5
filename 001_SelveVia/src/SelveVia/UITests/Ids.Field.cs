/*
 * Two field id and name pairs for the UI tests, stored as public static members of Ids.
 */
namespace SelveVia.UITests
{
    public partial class Ids
    {
        public static int FieldForIxleRiasId = 3221;

        public static string FieldForIxleRiaName = "FieldOnAnadarko";


        public static int FieldForSubscribeByField = 3222;

        public static string FieldForSubscribeByFieldName = "FieldForSubscribeByField";
    }
}
