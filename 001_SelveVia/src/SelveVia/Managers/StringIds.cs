// Key names of the string table (Resources/embedded/SharedStrings.csv), as their callers name them.
namespace SelveVia.Managers
{
    public static class StringIds
    {
        public const string T_Back = "T_Back";
        public const string T_Cancel = "T_Cancel";
        public const string T_IAgree_AgreeDisagree = "T_IAgree_AgreeDisagree";
        public const string T_IDisagree_AgreeDisagree = "T_IDisagree_AgreeDisagree";
        public const string T_Next = "T_Next";
        public const string T_OK = "T_OK";
    }
}
