/*
 * Wraps the connection check in a GeneralNetworkResponse. Succeeded mirrors connectivity and
 * IsConnectivityFailure is its inverse. Message comes from a localized template with the caller's
 * subject inserted.
 */
using SelveVia.ErrorHandling;
using SelveVia.Managers;

namespace SelveVia
{
    public static class IConnectionExtensions
    {
        public static GeneralNetworkResponse IsConnected(this IConnection connection, string subjectForFailMessage)
        {
            var response = new GeneralNetworkResponse();
            var hasConnectivity = connection.IsConnected();

            response.Succeeded = hasConnectivity;
            response.IsConnectivityFailure = !hasConnectivity;
            // The message is filled in whether or not the check passed.
            response.Message = Strings.Format(
                                   "T_NoConnectivityWithInsertedSentence_Common",
                                   subjectForFailMessage);

            return response;
        }
    }
}
