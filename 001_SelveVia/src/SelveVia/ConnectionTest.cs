/*
 * Declares contracts for network checks. IConnection reports reachability and connectivity for a
 * host or for the device. IConnectionTesting runs test routines that each return a text result
 * asynchronously, and most of them take an IConnection. NetworkStatus starts at NotReachable, so
 * its default value means unreachable.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace SelveVia
{
    public interface IConnection
    {
        Task<bool> PerformHttpWebRequest(string remoteHost);

        NetworkStatus InternetConnectionStatus();

        bool IsConnected();

        bool IsRemoteHostReachable(string remoteHost);
    }

    public enum NetworkStatus
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaWiFiNetwork = 2,
        ReachableViaEthernetNetwork = 3,
        Unknown = 4
    }

    public interface IConnectionTesting
    {
        Task<string> TestConnection();

        Task<string> TestInternetConnectionStatus(IConnection reachability);

        Task<string> TestBigThreeReachability(IConnection reachability);

        Task<string> TestBigThreeWithHttpWebRequest(IConnection reachability);
    }
}
