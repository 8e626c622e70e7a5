/*
 * True for null or false; only a true value gives false.
 */
namespace System
{
    public static class BoolExtensionMethods
    {
        public static bool IsNotTrue(this bool? value)
        {
            return value != true;
        }
    }
}
