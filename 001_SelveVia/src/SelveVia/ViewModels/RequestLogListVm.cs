/*
 * Turns one web service request log into a three-text list row: the endpoint top left, the local
 * date top right, and the start of the request JSON underneath. BackingData keeps the source log
 * so the full record stays reachable from the row.
 */
using System;
using SelveVia.Forms.Cells;
using SelveVia.Remote;

namespace SelveVia.ViewModels
{
    public class RequestLogListVm: IThreeTextViewModel
    {
        public string Endpoint { get; set; }
        public DateTime Date { get; set; }
        public string JsonSummary { get; set; }
        public WebServiceRequestLog BackingData { get; set; }

        public string TopLeftText => Endpoint;
        /// <summary>
        /// Uses the default DateTime formatting of the current culture.
        /// </summary>
        public string TopRightText => Date.ToString();
        public string BottomLeftText => JsonSummary;

        public RequestLogListVm()
        {

        }
        public RequestLogListVm(WebServiceRequestLog requestLog) 
        {
            SetFrom(requestLog);
        }


        public void SetFrom(WebServiceRequestLog requestLog)
        {
            BackingData = requestLog;
            Endpoint = requestLog.Endpoint;
            Date = requestLog.LocalDate;
            if (requestLog.Json != null)
            {
                // Caps the summary at 50 characters: a 20-character body is kept whole, while a
                // 300-character body is cut to its first 50. When Json is null the summary is left
                // as it was, so it stays null on a fresh instance.
                int summaryLength = System.Math.Min(50, requestLog.Json.Length);
                JsonSummary = requestLog.Json.Substring(0, summaryLength);
            }

        }
    }
}
