// Stand-in for the WaterTicket backend service, run on its own:
//   dotnet run --project stubs/Server [-- --urls http://127.0.0.1:5080] [--seed path/to/seed.json]
using System;
using Microsoft.Extensions.Hosting;

namespace StandIn.Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var app = ServerApp.Create(args);
            app.Start();
            foreach (var url in app.Urls)
                Console.WriteLine("WaterTicket service stand-in listening: WATERTICKET_SERVER=" + url + "/");
            app.WaitForShutdown();
        }
    }
}
