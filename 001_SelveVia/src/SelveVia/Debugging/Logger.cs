/*
 * Collects a process-wide in-memory log: WriteLine appends timestamped entries and Log returns the
 * whole text so far.
 */
using System;
using System.Text;

namespace SelveVia.Debugging {
    public static class Logger {
        private static StringBuilder stringBuilder = new StringBuilder();

        public static string Log {
            get {
                return stringBuilder.ToString();
            }
        }

        public static void WriteLine(string line) {
            var now = DateTime.Now.TimeOfDay;
            // The stamp is local minutes:seconds only, e.g. "07:42", and the extra "\n" leaves a
            // blank line after each entry.
            stringBuilder.AppendLine((now).ToString("mm") + ":" + (now).ToString("ss") + " " + line + "\n");
        }
    }
}
