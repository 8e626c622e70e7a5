// Stand-in for Xam.Plugin.Connectivity: IsRemoteReachable opens a real TCP connection to the host
// and port, within the time given, when the phone has a network (HostDevice.NetworkAvailable).
using System;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Connectivity.Abstractions;
using StandIn.Device;

namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000);
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; } = new ConnectivityImplementation();
    }

    internal class ConnectivityImplementation : IConnectivity
    {
        public async Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000)
        {
            if (!HostDevice.NetworkAvailable || string.IsNullOrWhiteSpace(host))
            {
                return false;
            }
            host = host.Replace("http://", string.Empty).Replace("https://", string.Empty).TrimEnd('/');
            using (var timeout = new CancellationTokenSource(msTimeout))
            using (var client = new TcpClient())
            {
                try
                {
                    await client.ConnectAsync(host, port, timeout.Token);
                    return client.Connected;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
    }
}
