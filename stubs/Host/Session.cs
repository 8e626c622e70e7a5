// Stand-in for a phone with the app installed and its backend reachable: the backend stand-in
// started on a free loopback port (unless WATERTICKET_SERVER already names one), the app's data
// folder, the app launched, and the project's FastApp over the running app for the user's touches.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using SelveVia;
using SelveVia.Interfaces;
using SelveVia.UITests.Utilities;
using StandIn.Server;

namespace StandIn.Host
{
    public class Session : IDisposable
    {
        private WebApplication server;

        public Phone Phone { get; private set; }

        public FastApp App { get; private set; }

        /// <summary>The backend's base URL, ending in '/'.</summary>
        public string ServerUrl { get; private set; }

        /// <summary>Starts the backend (if needed) and the app. dataFolder null: WATERTICKET_DATA, else a new folder.</summary>
        public static Session Start(string dataFolder = null, bool clean = false)
        {
            var session = new Session();
            dataFolder = dataFolder ?? Environment.GetEnvironmentVariable("WATERTICKET_DATA")
                ?? Path.Combine(Path.GetTempPath(), "waterticket-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Phone.InstallDataFolder(dataFolder, clean);
            session.ServerUrl = Environment.GetEnvironmentVariable("WATERTICKET_SERVER");
            if (string.IsNullOrEmpty(session.ServerUrl))
            {
                session.server = ServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
                session.server.StartAsync().GetAwaiter().GetResult();
                session.ServerUrl = session.server.Urls.First() + "/";
                Environment.SetEnvironmentVariable("WATERTICKET_SERVER", session.ServerUrl);
            }
            session.Phone = new Phone(Assembly.Load("WaterTicket.Droid"));
            session.Phone.Launch();
            session.App = new FastApp(null, Container.Get<IDevice>());
            return session;
        }

        /// <summary>Waits until the screen stops changing (or the time is up) and returns it.</summary>
        public string Settle(double maxSeconds = 10)
        {
            var until = DateTime.UtcNow.AddSeconds(maxSeconds);
            var shown = Phone.OnMain(Screen.Read);
            while (DateTime.UtcNow < until)
            {
                Thread.Sleep(300);
                var now = Phone.OnMain(Screen.Read);
                if (now == shown)
                {
                    break;
                }
                shown = now;
            }
            return shown;
        }

        public void Dispose()
        {
            if (server != null)
            {
                Environment.SetEnvironmentVariable("WATERTICKET_SERVER", null);
                server.DisposeAsync().AsTask().GetAwaiter().GetResult();
            }
        }
    }
}
