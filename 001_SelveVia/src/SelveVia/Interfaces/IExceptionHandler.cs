using System;

namespace SelveVia.Interfaces
{
    /// <summary>
    /// To help determine what type of information the end user should see and how to format that data for end user consumption
    /// </summary>
    public interface IExceptionHandler
    {
        /// <summary>
        /// Extracts useful information from an exception.
        /// </summary>
        /// <param name="e">The exception</param>
        /// <param name="forceEndUser">If true, the message will provide information useful to the end user if that information is available. If false, message will contain exception type as well.</param>
        string FormatMessage(Exception e, bool forceEndUser = false);
        /// <summary>
        /// Distinguishes connectivity failures so callers can retry or show an offline message.
        /// </summary>
        bool IsConnectivityError(Exception exception);
    }
}
