/*
 * Builds a plain-text network diagnostic report. TestConnection reads the Wi-Fi switch from
 * IDevice, resolves one IConnection from Container and awaits each test in turn, so results appear
 * in a fixed order. The status and reachability tests run twice, and their strings go under two
 * separate headings before the HttpWebRequest test. Each test wraps the synchronous IConnection
 * call in Task.Run so it runs off the caller's thread.
 */
using System.Threading.Tasks;
using SelveVia.Interfaces;

namespace SelveVia.Remote
{
	public class ConnectionTesting : IConnectionTesting
	{
		public virtual async Task<string> TestConnection()
		{
			var isWifiSwitchOn = Container.Get<IDevice>().IsWiFiOn;
			var connection = Container.Get<IConnection>();

			var internetConnectionStatusMessage = await this.TestInternetConnectionStatus(connection);
			var bigThreeReachabilityMessage = await this.TestBigThreeReachability(connection);

			var internetConnectionStatusMessageOld = await this.TestInternetConnectionStatus(connection);
			var bigThreeReachabilityMessageOld = await this.TestBigThreeReachability(connection);

			var performHttpWebRequestTestMessage = await this.TestBigThreeWithHttpWebRequest(connection);

			return "Is Wifi Switch on: " + (isWifiSwitchOn ? "Yes" : "No")
				+ "\n\nNew Reachability Tests:\n" + internetConnectionStatusMessage
				+ "\n" + bigThreeReachabilityMessage

				+ "\n\nOld Reachability Tests:\n" + internetConnectionStatusMessageOld
				+ "\n" + bigThreeReachabilityMessageOld

				+ "\n\nReachability with HttpWebRequest:\n" + performHttpWebRequestTestMessage

				+ "\n\nRTM Server Test(s):\n\n";
		}

		public async Task<string> TestInternetConnectionStatus(IConnection reachability)
		{
			var connectionStatus = await Task.Run(() => {
				return reachability.InternetConnectionStatus();
			});
			
			// NetworkStatus values not matched below leave statusString empty, giving "Connection
			// Status: " with nothing after it.
			var statusString = "";
			switch (connectionStatus)
			{
				case NetworkStatus.ReachableViaWiFiNetwork:
					statusString = "Connected to Wifi";
					break;
				case NetworkStatus.ReachableViaCarrierDataNetwork:
					statusString = "Connected to Data";
					break;
				case NetworkStatus.ReachableViaEthernetNetwork:
					statusString = "Connected to Ethernet";
					break;
				case NetworkStatus.NotReachable:
					statusString = "No Connection";
					break;
			}
			return "\nConnection Status: " + statusString;
		}

		public async Task<string> TestBigThreeReachability(IConnection reachability)
		{
			// The three host checks start at once on the thread pool. WhenAll waits for all of
			// them, and if any one throws, the await rethrows and no string is returned.
			var checkReachabilityGoogleTask = Task.Run(() => 
				reachability.IsRemoteHostReachable("http://www.google.com"));
			
			var checkReachabilityYahooTask = Task.Run(() => 
				reachability.IsRemoteHostReachable("http://www.yahoo.com"));
			
			var checkReachabilityMSTask = Task.Run(() => 
				reachability.IsRemoteHostReachable("http://www.msn.com"));

			await Task.WhenAll(checkReachabilityGoogleTask, checkReachabilityYahooTask, checkReachabilityMSTask);

			// Reading .Result here does not block, because WhenAll has already completed every
			// task.
			return $"\nGoogle Reachable: {checkReachabilityGoogleTask.Result}\n Yahoo Reachable: {checkReachabilityYahooTask.Result}\n MSN Reachable: {checkReachabilityMSTask.Result}";
		}

		public async Task<string> TestBigThreeWithHttpWebRequest(IConnection reachability)
		{
			// Uses the same pattern as TestBigThreeReachability, but probes each host with
			// PerformHttpWebRequest and puts its result text into the report as returned.
			var checkWebReqGoogleTask = Task.Run(() =>
				reachability.PerformHttpWebRequest("http://www.google.com"));
			
			var checkWebReqYahooTask = Task.Run(() =>
				reachability.PerformHttpWebRequest("http://www.yahoo.com"));
			
			var checkWebReqMSTask = Task.Run(() =>
				reachability.PerformHttpWebRequest("http://www.msn.com"));

			await Task.WhenAll(checkWebReqGoogleTask, checkWebReqYahooTask, checkWebReqMSTask);

			return $"\nGoogle Web Request: {checkWebReqGoogleTask.Result}\n Yahoo Web Request: {checkWebReqYahooTask.Result}\n MSN Web Request: {checkWebReqMSTask.Result}";
		}
	}
}
