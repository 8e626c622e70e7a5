// Stand-in for the phone in the user's hand: starts the backend stand-in and the app, shows the
// screen as text and takes the user's touches and typing as commands on standard input, one a
// line (words with spaces in "double quotes"); `help` lists them. Run:
//   dotnet run --project stubs/Host [-- --data DIR] [--clean]
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SelveVia.Views;
using SignaturePadView = SignaturePad.Forms.SignaturePadView;
using StandIn.Device;
using Xamarin.Forms;

namespace StandIn.Host
{
    public static class Program
    {
        private const string Help = @"Commands (<id> is an AutomationId, the text shown or a control's handle @n on the screen):
  screen                    show the screen again
  tap <id>                  tap a button, or a field of a drawn table (to edit it)
  tapui <id>                tap another control (toggle, picker button, radio, tappable)
  enter <id> <text>         type into an entry or editor (replaces its text)
  pick <id> <value>         choose a picker's value
  date <id> <yyyy-mm-dd>    set a date picker
  time <id> <hh:mm>         set a time picker
  select <text> | select #<n> | select @<n>   select a list cell by its text, index or handle
  switch <id> on|off        set a switch
  height <id> <inches>      set a tank height selector (e.g. height HeightSelector 120.5)
  stroke <x> <y> <x> <y> ...    draw one finger stroke through the points on the signature pad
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
            // A handle names its control by the AutomationId that no other control on the screen
            // shares; a control without one is touched where it is, as a finger does.
            bool ByName(Action<string> operation)
            {
                var id = Arg(1).StartsWith("@") ? session.Phone.OnMain(() => Screen.IdOf(Arg(1))) : Arg(1);
                if (id != null)
                    operation(id);
                return id != null;
            }
            void Direct<T>(Action<T> touch) => session.Phone.OnMain(() => touch(Find<T>(Screen.Handle(Arg(1)))));
            switch (w[0])
            {
                case "help": return Help;
                case "screen": return null;
                case "tap":
                case "tapui":
                    // FastApp reaches a drawn table's field through TapCustomUi only.
                    var field = session.Phone.OnMain(() => Arg(1).StartsWith("@") ? Screen.Handle(Arg(1)) is Screen.FieldHandle
                        : Screen.Shown.OfType<Screen.FieldHandle>().Any(shown => shown.Cell.AutomationId == Arg(1)));
                    if (!ByName(id => { if (w[0] == "tap" && !field) app.TapButton(id); else app.TapCustomUi(id, true); }))
                        session.Phone.OnMain(() => Touch(Screen.Handle(Arg(1))));
                    return null;
                case "enter":
                    var typed = string.Join(" ", w.Skip(2));
                    if (!ByName(id => app.EnterText(id, typed)))
                        Direct<InputView>(input => input.Text = typed);
                    return null;
                case "pick":
                    var value = string.Join(" ", w.Skip(2));
                    if (!ByName(id => app.SetPicker(id, value)))
                        Direct<Picker>(picker => picker.SelectedIndex = picker.Items.IndexOf(value));
                    return null;
                case "date":
                    if (!ByName(id => app.SetDatePicker(id, DateTime.Parse(Arg(2)))))
                        Direct<DatePicker>(picker => picker.Date = DateTime.Parse(Arg(2)));
                    return null;
                case "time":
                    if (!ByName(id => app.SetTimePicker(id, TimeSpan.Parse(Arg(2)))))
                        Direct<TimePicker>(picker => picker.Time = TimeSpan.Parse(Arg(2)));
                    return null;
                case "select":
                    if (Arg(1).StartsWith("#"))
                        app.SelectCellByIndex(int.Parse(Arg(1).Substring(1)));
                    else if (Arg(1).StartsWith("@"))
                        app.SelectCellByIndex(session.Phone.OnMain(() => ((Screen.CellHandle)Screen.Handle(Arg(1))).Index));
                    else
                        app.SelectCellTextContains(string.Join(" ", w.Skip(1)));
                    return null;
                case "switch":
                    if (Arg(1).StartsWith("@"))
                        session.Phone.OnMain(() => { var toggle = Toggle(Screen.Handle(Arg(1))); toggle.SetValue(toggle.Owner, Arg(2) == "on"); });
                    else if (app.GetSwitchStatus(Arg(1)) != (Arg(2) == "on"))
                        app.TapCustomUi(Arg(1), true);
                    return null;
                case "height":
                    var inches = decimal.Parse(Arg(2), System.Globalization.CultureInfo.InvariantCulture);
                    app.SetHeight(Arg(1).StartsWith("@") ? session.Phone.OnMain(() => Find<HeightSelector>(Screen.Handle(Arg(1))).AutomationId) : Arg(1), inches);
                    return null;
                case "stroke":
                    var points = w.Skip(1).Select(p => double.Parse(p, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                    session.Phone.OnMain(() => Stroke(points));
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

        /// <summary>The control itself or the one around it of the kind the command sets (a height
        /// selector around its button, say).</summary>
        private static T Find<T>(object control)
        {
            for (var element = control as Element; element != null; element = element.Parent)
                if (element is T found)
                    return found;
            throw new ArgumentException("that control takes no such command");
        }

        /// <summary>A finger's tap on the control: a button is clicked, a drawn table's field pushed, a
        /// date or time opened, a switch flipped, an option chosen, a tappable view tapped.</summary>
        private static void Touch(object control)
        {
            switch (control)
            {
                case Screen.FieldHandle field: field.Table.CellPushed?.Invoke(field.Cell); return;
                case IButtonController button: button.SendClicked(); return;
                case DatePicker _:
                case TimePicker _: ((VisualElement)control).Focus(); return;
                case Switch toggle: toggle.IsToggled = !toggle.IsToggled; return;
                // This sets IsChecked to true rather than flipping it, so tapping a checked
                // checkbox leaves it checked, where a finger on a phone unchecks it.
                case View view when view.GetType().GetProperty("IsChecked")?.PropertyType == typeof(bool):
                    view.GetType().GetProperty("IsChecked").SetValue(view, true); return;
                // Only the first tap recognizer fires, whatever its NumberOfTapsRequired; on a
                // phone a single tap fires only those that need one tap.
                case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                    view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view); return;
            }
            throw new ArgumentException("that control takes no tap; try select");
        }

        /// <summary>The on/off state of the control or of the toggle it is part of.</summary>
        private static (object Owner, Action<object, object> SetValue) Toggle(object control)
        {
            for (var element = control as Element; element != null; element = element.Parent)
            {
                var property = element.GetType().GetProperty("IsToggled");
                if (property?.PropertyType == typeof(bool) && property.CanWrite)
                    return (element, property.SetValue);
            }
            throw new ArgumentException("that control is no switch");
        }

        /// <summary>One finger stroke on the signature pad on show, through the points given (x y x
        /// y ...): the pad gets a point every two pixels along it, as a touch screen samples a finger.</summary>
        private static void Stroke(double[] points)
        {
            if (points.Length < 4 || points.Length % 2 != 0)
                throw new ArgumentException("give two or more points, x y each");
            var pad = Screen.Shown.OfType<SignaturePadView>().FirstOrDefault() ?? throw new ArgumentException("no signature pad on the screen");
            var stroke = new List<Point> { new Point(points[0], points[1]) };
            for (int i = 2; i < points.Length; i += 2)
            {
                var from = stroke.Last();
                var to = new Point(points[i], points[i + 1]);
                var steps = Math.Max(1, (int)(from.Distance(to) / 2));
                for (int step = 1; step <= steps; step++)
                    stroke.Add(new Point(from.X + (to.X - from.X) * step / steps, from.Y + (to.Y - from.Y) * step / steps));
            }
            pad.Strokes = pad.Strokes.Append(stroke).ToList();
        }
    }
}
