/*
 * Decimal helpers for nullable formatting and trailing-zero removal.
 */
namespace System
{
    public static class DecimalExtensionMethods
    {
        public static string ToString(this decimal? value, string format)
        {
            return value?.ToString(format);
        }

        public static decimal RemoveTrailing0s(this decimal value)
        {
            // Decimal division returns the smallest exact scale, so dividing by this 1 turns
            // 2.500m into 2.5m and 3.00m into 3m.
            return value / 1.0000000000000000000000000000m;
        }

        public static decimal? RemoveTrailing0sNullable(this decimal? value)
        {
            return value?.RemoveTrailing0s();
        }
    }
}
