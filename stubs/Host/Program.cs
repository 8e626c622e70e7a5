// Stand-in for the phone in the user's hand: starts the backend stand-in and the app, shows the
// screen as text and takes the user's touches and typing as commands on standard input, one a
// line (words with spaces in "double quotes"); `help` lists them. Run:
//   dotnet run --project stubs/Host [-- --data DIR] [--clean]
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using StandIn.Device;

namespace StandIn.Host
{
    public static class Program
    {
        private const string Help = @"Commands (<id> is an AutomationId or the text shown):
  screen                    show the screen again
  tap <id>                  tap a button
  tapui <id>                tap another control (toggle, picker button, radio, tappable)
  enter <id> <text>         type into an entry or editor (replaces its text)
  pick <id> <value>         choose a picker's value
  date <id> <yyyy-mm-dd>    set a date picker
  time <id> <hh:mm>         set a time picker
  select <text> | select #<n>   select a list cell by its text or index
  switch <id> on|off        set a switch
  back                      tap the page's Back button
  key back                  press the phone's back key
  wait <text> [seconds]     wait until some text shows
  leave | return            leave the app (pause, stop) | come back to it (restart, start, resume)
  alarm                     fire the alarms the app set, now
  broadcast <action> [name=value ...]   send a broadcast to the receivers that declare it
  gps <latitude> <longitude> | gps off   the phone's position
  network on|off            the phone's network
  barcode <text>            what the camera scans next
  camera <image file>       the picture the camera takes next
  quit";

        public static int Main(string[] args)
        {
            var dataIndex = Array.IndexOf(args, "--data");
            var data = dataIndex >= 0 && dataIndex + 1 < args.Length ? args[dataIndex + 1] : null;
            using (var session = Session.Start(data, args.Contains("--clean")))
            {
                Console.WriteLine("Data folder: " + HostDevice.DataFolder + "; backend: " + session.ServerUrl + " (type help for commands)");
                Show(session, 20);
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    var words = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToArray();
                    if (words.Length == 0)
                        continue;
                    if (Console.IsInputRedirected)
                        Console.WriteLine("> " + line);
                    if (words[0] == "quit")
                        break;
                    try
                    {
                        var said = Run(session, words);
                        if (said != null)
                            Console.WriteLine(said);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("! " + ex.Message);
                    }
                    Show(session, 10);
                }
            }
            return 0;
        }

        /// <summary>Shows the screen once it has settled, and the errors the app reported meanwhile.</summary>
        private static void Show(Session session, double maxSeconds)
        {
            Console.Write(session.Settle(maxSeconds));
            while (Microsoft.AppCenter.Crashes.Crashes.TrackedErrors.TryDequeue(out var reported))
                Console.WriteLine("! the app reported: " + reported.Error.GetType().Name + ": " + reported.Error.Message);
        }

        /// <summary>Carries out one command; returns what to tell the user, if anything.</summary>
        public static string Run(Session session, string[] w)
        {
            var app = session.App;
            string Arg(int i) => i < w.Length ? w[i] : throw new ArgumentException("missing argument; type help");
            switch (w[0])
            {
                case "help": return Help;
                case "screen": return null;
                case "tap": app.TapButton(Arg(1)); return null;
                case "tapui": app.TapCustomUi(Arg(1), true); return null;
                case "enter": app.EnterText(Arg(1), string.Join(" ", w.Skip(2))); return null;
                case "pick": app.SetPicker(Arg(1), string.Join(" ", w.Skip(2))); return null;
                case "date": app.SetDatePicker(Arg(1), DateTime.Parse(Arg(2))); return null;
                case "time": app.SetTimePicker(Arg(1), TimeSpan.Parse(Arg(2))); return null;
                case "select":
                    if (Arg(1).StartsWith("#"))
                        app.SelectCellByIndex(int.Parse(Arg(1).Substring(1)));
                    else
                        app.SelectCellTextContains(string.Join(" ", w.Skip(1)));
                    return null;
                case "switch":
                    if (app.GetSwitchStatus(Arg(1)) != (Arg(2) == "on"))
                        app.TapCustomUi(Arg(1), true);
                    return null;
                case "back": app.NavigateBack(); return null;
                case "key" when Arg(1) == "back": session.Phone.PressBack(); return null;
                case "wait": app.WaitForElementContaining(Arg(1), true, TimeSpan.FromSeconds(w.Length > 2 ? double.Parse(w[2]) : 20)); return null;
                case "leave": session.Phone.Leave(); return null;
                case "return": session.Phone.Return(); return null;
                case "alarm": return session.Phone.FireAlarms() + " alarm(s) fired";
                case "broadcast":
                    var extras = w.Skip(2).Select(a => a.Split('=', 2)).ToDictionary(a => a[0], a => a.Length > 1 ? a[1] : "");
                    return "delivered to: " + string.Join(", ", session.Phone.Broadcast(Arg(1), extras).Select(t => t.Name));
                case "gps":
                    HostDevice.Latitude = Arg(1) == "off" ? (double?)null : double.Parse(Arg(1));
                    HostDevice.Longitude = Arg(1) == "off" ? (double?)null : double.Parse(Arg(2));
                    return null;
                case "network": HostDevice.NetworkAvailable = Arg(1) == "on"; return null;
                case "barcode": HostDevice.NextBarcode = Arg(1); return null;
                case "camera": HostDevice.CameraPicturePath = Arg(1); return null;
                default: throw new ArgumentException("unknown command " + w[0] + "; type help");
            }
        }
    }
}
