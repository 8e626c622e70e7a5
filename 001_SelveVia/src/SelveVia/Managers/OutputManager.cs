/*
 * Print formats the current local time as minutes:seconds.milliseconds, padded to 2, 2 and 3
 * digits, after five dashes.
 */
using System;

namespace SelveVia.Managers {
    public static class OutputManager {
        public static void Print(string message) {
            var now = DateTime.Now;
            var output = $"-----{now.Minute.ToString("00")}:{now.Second.ToString("00")}.{now.Millisecond.ToString("000")}";
        }
    }
}
