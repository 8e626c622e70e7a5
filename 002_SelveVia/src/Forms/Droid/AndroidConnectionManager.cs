using System;
using System.Net;
using System.Threading.Tasks;
using Android.Net;
using Plugin.Connectivity;
using SelveVia.Forms.BackgroundService.Droid;

namespace SelveVia.Forms.Droid
{
    /// <summary>
    /// Answers connectivity questions from the system ConnectivityManager, and answers host
    /// reachability through Plugin.Connectivity.
    /// </summary>
    public class AndroidConnectionManager : SelveVia.IConnection
    {
        public class AndroidConnectionStatus
        {
            public bool IsConnected { get; set; }

            public NetworkStatus ConnectionType { get; set; }
        }

        /// <summary>
        /// Value in milliseconds, so 5000 is 5 s. It is both the plugin's probe timeout and the
        /// wait limit in IsRemoteHostReachable.
        /// </summary>
        private const int msTimeout = 5000;

        private readonly ConnectivityManager connectivityManager;

        /// <summary>
        /// Constructs the Android Connection Manager.
        /// </summary>
        public AndroidConnectionManager()
        {
            // The manager is resolved once, so AndroidApplicationStatus.ApplicationContext must be
            // set before this is constructed.
            this.connectivityManager =
                (ConnectivityManager)AndroidApplicationStatus.
                ApplicationContext.GetSystemService (Android.Content.Context.ConnectivityService);
        }

        /// <summary>
        /// Checks the status of the internet connection.
        /// </summary>
        /// <returns>The connection status.</returns>
        private AndroidConnectionStatus CheckIfConnected()
        {
            // A missing manager or no active network gives IsConnected false with type Unknown.
            var info = connectivityManager?.ActiveNetworkInfo;
            var isConnected = info != null && info.IsConnected;

            NetworkStatus networkStatus = NetworkStatus.Unknown;

            if (info != null)
            {
                if (isConnected)
                {
                    // The type name is lower-cased, so "WIFI" maps to Wifi and "MOBILE" to
                    // Cellular. Any other name stays Unknown.
                    switch (info.TypeName.ToLower())
                    {
                        case "wifi":
                            networkStatus = NetworkStatus.ReachableViaWiFiNetwork;
                            break;
                        case "mobile":
                            networkStatus = NetworkStatus.ReachableViaCarrierDataNetwork;
                            break;
                        default:
                            networkStatus = NetworkStatus.Unknown;
                            break;
                    }
                }
            }

            return new AndroidConnectionStatus
            {
                IsConnected = isConnected,
                ConnectionType = networkStatus
            };
        }

        /// <summary>
        /// Indicates if a connection is present.
        /// </summary>
        /// <returns><c>true</c>, if a connection is present, <c>false</c> otherwise.</returns>
        public bool IsConnected()
        {
            var connectionStatus = CheckIfConnected();

            return connectionStatus.IsConnected;
        }

        /// <summary>
        /// Indicates if the remote host can be reached.
        /// </summary>
        /// <returns><c>true</c>, if the host is reachable, <c>false</c> otherwise.</returns>
        /// <param name="remoteHost">Remote host.</param>
        public bool IsRemoteHostReachable(string remoteHost)
        {
            var checkRemoteReachableTask = IsRemoteReachable(remoteHost);

            // Blocks the calling thread for up to 5 s. If the probe has not finished by then, this
            // returns false without reading Result, and the probe keeps running.
            return checkRemoteReachableTask.Wait(msTimeout) && checkRemoteReachableTask.Result;

        }

        /// <summary>
        /// Checks if a remote host is reachable.
        /// </summary>
        /// <returns><c>true</c>, if the remote host is reachable, <c>false</c> otherwise.</returns>
        /// <param name="remoteHost">Remote host.</param>
        private async Task<bool> IsRemoteReachable(string remoteHost)
        {
            try
            {
                // Only TCP port 80 is probed. Every exception becomes false, so the task never
                // faults and Result does not rethrow.
                return await CrossConnectivity.Current.IsRemoteReachable(remoteHost, 80, msTimeout);
            }
            catch (OperationCanceledException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        
        /// <summary>
        /// Returns true only when a response arrives. Connection failures, HTTP error statuses
        /// surfacing as WebException, and a null host all yield false.
        /// </summary>
        public async Task<bool> PerformHttpWebRequest(string remoteHost)
        {
            if (remoteHost != null && !remoteHost.Contains("://"))
            {
                remoteHost = "https://" + remoteHost;
            }

            try
            {
                // Create a Web request for the specified site.
                var request = WebRequest.Create(remoteHost);

                // Get the response.
                var response = await request.GetResponseAsync();

                if (response == null)
                {
                    return false;
                }

                // Closing releases the connection. The body is never read.
                response.Close();

                return true;
            }
            catch (WebException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the type of the connection.
        /// </summary>
        /// <returns>The internet connection status.</returns>
        public NetworkStatus InternetConnectionStatus()
        {
            var connectionStatus = CheckIfConnected();

            return connectionStatus.ConnectionType;
        }
    }
}
