/*
 * Compares a server UTC time with the device clock. It returns a localized warning showing both
 * local times when they differ by more than 15 minutes either way, and null otherwise.
 */
using System;

using SelveVia.Managers;
using SelveVia.Models;

using Strings = SelveVia.Managers.Strings;

namespace SelveVia.ErrorHandling
{
    public class TimeOffsetLogic
    {
        public static string GetMessageForServerTime(DateTime serverTimeUtc)
        {
            string message = null;

            var deviceTime = DateTime.UtcNow;
            var offsetFromDevice= serverTimeUtc- deviceTime;
            
            // The bounds are strict: an offset of exactly 900 seconds gives no message, while a
            // server 20 minutes ahead (offset +1200 s) does.
            if(offsetFromDevice > TimeSpan.FromSeconds(900) ||
              offsetFromDevice < TimeSpan.FromSeconds(-900))
            {
                var deviceTimeLocal = deviceTime.ToLocalTime();
                // Rebuilding the server time from deviceTime keeps DateTimeKind.Utc, so
                // ToLocalTime converts it whatever kind serverTimeUtc had.
                var serverDateTimeLocal = (deviceTime + offsetFromDevice).ToLocalTime();
                message = Strings.Format("T_PhoneIncorrectTime_TicketSubmission", deviceTimeLocal, serverDateTimeLocal);
            }

            return message;
        }
    }
}
