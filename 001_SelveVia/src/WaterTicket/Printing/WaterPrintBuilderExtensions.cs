/*
 * Helpers that fill a list of labeled print rows and turn UTC times into the ticket's local time.
 * Every row goes through PrintSafe, so a field lookup that throws or returns null prints as empty
 * text instead of stopping the build. The time helpers add the ticket's time zone offset directly
 * to the tick count.
 */
using SelveVia.Models;
using SelveVia.ViewModels;
using System;
using System.Collections.Generic;
using SelveVia.Managers;

namespace WaterTicket.Printing
{
    internal static class WaterPrintBuilderExtensions
    {
        public static void Add(this List<LabeledListItem> list, string label, Func<string> fieldTextFnc, FormattingOptions formatting = FormattingOptions.None)
        {
            PrintSafe(list, label, fieldTextFnc, formatting);
        }

        public static void Add(this List<LabeledListItem> list, string label)
        {
            PrintSafe(list, label, null);
        }

        public static void Newline(this List<LabeledListItem> list)
        {
            // Both texts are null here, so after PrintSafe the row has an empty label and detail,
            // which gives a blank line.
            PrintSafe(list, null, null, FormattingOptions.SingleEntry);
        }

        /// <summary>
        /// The field function runs inside try/catch, so any exception becomes an empty detail. Null
        /// label or detail also become empty strings, so no row ever carries a null.
        /// </summary>
        private static void PrintSafe(List<LabeledListItem> list, string labelText, Func<string> fieldTextFunc, FormattingOptions formatting = FormattingOptions.None, int specialFormatIndex = 0)
        {
            string fieldText = "";
            try
            {
                fieldText = fieldTextFunc != null ? fieldTextFunc() : null;
            }
            catch
            {
                fieldText = "";
            }

            // Ensure that Label and Detail are properly stripped of null values.
            if (labelText == null)
                labelText = string.Empty;
            if (fieldText == null)
                fieldText = string.Empty;

            // With SingleEntry, the label is replaced by the field text, so label and detail
            // match.
            if (formatting == FormattingOptions.SingleEntry)
            {
                labelText = fieldText;
            }

            list.Add(new LabeledListItem
            {
                Label = labelText,
                Detail = fieldText,
                Formatting = formatting,
                SpecialFormatIndex = specialFormatIndex
            });
        }

        public static DateTime ToLocal(this WaterTicketModel waterTicketModel, DateTime utcTime)
        {
            // Offset is added as raw ticks; for example, an Offset of -36,000,000,000 (one hour)
            // turns 12:00 UTC into 11:00 marked Local.
            return new DateTime(utcTime.Ticks + waterTicketModel.TimeZoneModel.Offset, DateTimeKind.Local);
        }

        public static DateTime? ToNullableLocal(this WaterTicketModel waterTicketModel, DateTime? utcTime)
        {
            // A null input stays null instead of being shifted.
            if (utcTime == null)
                return null;
            return new DateTime(utcTime.Value.Ticks + waterTicketModel.TimeZoneModel.Offset, DateTimeKind.Local);
        }

        public static DateTime ToLocal(this WaterTicketModel waterTicketModel, long utcTicks)
        {
            return new DateTime(utcTicks + waterTicketModel.TimeZoneModel.Offset, DateTimeKind.Local);
        }
    }
}
