// Stand-in for the phone's display: what the user would see, as text. The top page of the app's
// navigation (modal pages first) and the popups over it, each with its title and its visible
// labels, buttons, entries, pickers, switches, dates, times, list and collection cells, the fields
// of drawn tables and the signature pad, with AutomationIds; then the notifications on show. Each
// control gets a handle (@n) for the commands, as a finger finds it by its place. Read on the main
// thread.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Rg.Plugins.Popup.Services;
using SelveVia.Printing;
using SelveVia.Views;
using SignaturePadView = SignaturePad.Forms.SignaturePadView;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Cell = Xamarin.Forms.Cell;

namespace StandIn.Host
{
    /// <summary>
    /// Turns the screen into text and numbers its controls: Read goes from the top modal page
    /// through navigation, master-detail and tabbed pages to the page on show, walks its visible
    /// logical children, then adds popups and active Android notifications. Lines starting with a
    /// bracket get handles, as do list and collection cells and drawn table fields; TableView cells
    /// do not. The new list replaces handles only when Read ends, so Handle and IdOf use the last
    /// whole read, and IdOf gives an AutomationId only if no other handle shares it. Collection
    /// item views are built from ItemTemplate, cached per item and reused.
    /// </summary>
    public static class Screen
    {
        /// <summary>The controls of the last screen read, by handle: an Element, a list or collection
        /// cell (a CellHandle) or a drawn table's field (a FieldHandle).</summary>
        private static List<object> handles = new List<object>();

        public static IReadOnlyList<object> Shown => handles;

        private static List<object> reading;

        /// <summary>The views made for collection items, kept while the item lives.</summary>
        private static readonly ConditionalWeakTable<object, View> itemViews = new ConditionalWeakTable<object, View>();

        public static string Read()
        {
            var text = new StringBuilder();
            var page = TopPage(Application.Current?.MainPage);
            if (page == null)
            {
                return "(nothing on the screen)\n";
            }
            reading = new List<object>();
            Describe(page, "page", text);
            foreach (var popup in PopupNavigation.Instance.PopupStack)
            {
                Describe(popup, "popup", text);
            }
            var notifications = (Android.App.NotificationManager)Android.App.Application.Context?.GetSystemService(Android.Content.Context.NotificationService);
            foreach (var notification in notifications?.ActiveNotifications.Values ?? Enumerable.Empty<Android.App.Notification>())
            {
                text.Append("== notification ").Append(Quote(notification.Extras.GetString(Android.App.Notification.ExtraTitle)))
                    .Append(' ').Append(Quote(notification.Extras.GetString(Android.App.Notification.ExtraBigText))).Append('\n');
            }
            handles = reading;
            return text.ToString();
        }

        /// <summary>The control behind a handle ("@n") of the last screen read.</summary>
        public static object Handle(string handle)
        {
            var list = handles;
            if (int.TryParse(handle.TrimStart('@'), out var n) && n >= 1 && n <= list.Count)
                return list[n - 1];
            throw new ArgumentException("no control " + handle + " on the screen; type screen");
        }

        /// <summary>The AutomationId that reaches the handle's control alone on the screen, else null.</summary>
        public static string IdOf(string handle)
        {
            var id = AutomationIdOf(Handle(handle));
            return !string.IsNullOrEmpty(id) && handles.Count(shown => AutomationIdOf(shown) == id) == 1 ? id : null;
        }

        private static string AutomationIdOf(object control) => control switch
        {
            Element element => element.AutomationId,
            FieldHandle field => field.Cell.AutomationId,
            _ => null,
        };

        /// <summary>A cell of a list or collection, at its index.</summary>
        public class CellHandle
        {
            public int Index;
        }

        /// <summary>A field of a table drawn by a TableSkiaSharpView.</summary>
        public class FieldHandle
        {
            public TableSkiaSharpView Table;
            public ProcessedCell Cell;
        }

        private static string Numbered(object control, string line)
        {
            reading.Add(control);
            return "@" + reading.Count + " " + line;
        }

        /// <summary>The page on show: the top modal page, else the main page, inside their navigation pages.</summary>
        public static Page TopPage(Page main)
        {
            var page = main?.Navigation.ModalStack.LastOrDefault() ?? main;
            while (true)
            {
                switch (page)
                {
                    case NavigationPage navigation: page = navigation.CurrentPage; break;
                    case MasterDetailPage masterDetail: page = masterDetail.Detail; break;
                    case TabbedPage tabbed: page = tabbed.CurrentPage; break;
                    default: return page;
                }
            }
        }

        private static void Describe(Page page, string kind, StringBuilder text)
        {
            text.Append("== ").Append(kind).Append(' ').Append(page.GetType().Name);
            if (!string.IsNullOrEmpty(page.Title))
                text.Append(" \"").Append(page.Title).Append('"');
            text.Append(Id(page)).Append('\n');
            if (page is ContentPage content && content.Content != null)
                Walk(content.Content, "  ", text);
        }

        private static void Walk(Element element, string indent, StringBuilder text)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            var line = Line(element);
            if (line != null)
            {
                text.Append(indent).Append(line.StartsWith("[") ? Numbered(element, line) : line).Append(Id(element)).Append('\n');
            }
            if (element is ListView list)
            {
                var index = 0;
                foreach (Cell cell in ((ITemplatedItemsView<Cell>)list).TemplatedItems)
                {
                    var cellLine = Numbered(new CellHandle { Index = index }, "[cell " + index++ + "] ");
                    text.Append(indent).Append("  ").Append(cellLine).Append(string.Join(" | ", CellTexts(cell))).Append(Id(cell)).Append('\n');
                }
                return;
            }
            if (element is CollectionView collection)
            {
                var index = 0;
                foreach (var item in collection.ItemsSource ?? Enumerable.Empty<object>())
                {
                    var view = itemViews.GetValue(item, _ =>
                    {
                        var made = (View)collection.ItemTemplate.CreateContent();
                        made.BindingContext = item;
                        made.Parent = collection;
                        return made;
                    });
                    var cellLine = Numbered(new CellHandle { Index = index }, "[cell " + index++ + "] ");
                    var lines = new StringBuilder();
                    Walk(view, "", lines);
                    text.Append(indent).Append("  ").Append(cellLine).Append(string.Join(" | ", lines.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries))).Append('\n');
                }
                return;
            }
            if (element is TableSkiaSharpView drawn)
            {
                foreach (var cell in drawn.ProcessedCells ?? new ProcessedCell[0])
                {
                    var field = "[field" + (cell.IsEditable ? ", editable" : "") + "] " + Quote(cell.TitleText) + " = " + Quote(cell.ValueText);
                    text.Append(indent).Append(Numbered(new FieldHandle { Table = drawn, Cell = cell }, field))
                        .Append(string.IsNullOrEmpty(cell.AutomationId) ? "" : "  #" + cell.AutomationId).Append('\n');
                }
                return;
            }
            if (element is TableView table)
            {
                foreach (var section in table.Root)
                    foreach (var cell in section)
                        text.Append(indent).Append("  [cell] ").Append(string.Join(" | ", CellTexts(cell))).Append(Id(cell)).Append('\n');
                return;
            }
            if (line != null && element is IButtonController)
                return;
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                Walk(child, indent, text);
            }
        }

        private static string Line(Element element)
        {
            switch (element)
            {
                case Label label:
                    var labelText = label.FormattedText?.ToString() ?? label.Text;
                    return string.IsNullOrWhiteSpace(labelText) ? null : Quote(labelText);
                case Button button:
                    return "[button" + Disabled(button) + "] " + Quote(button.Text) + (string.IsNullOrEmpty(button.Text) && button.ImageSource != null ? " (image" + ImageName(button.ImageSource) + ")" : "");
                case Entry entry:
                    return "[entry" + Disabled(entry) + "] " + Quote(entry.Text) + Placeholder(entry.Placeholder);
                case Editor editor:
                    return "[editor" + Disabled(editor) + "] " + Quote(editor.Text) + Placeholder(editor.Placeholder);
                case SearchBar search:
                    return "[search] " + Quote(search.Text) + Placeholder(search.Placeholder);
                case Picker picker:
                    var items = picker.Items.Count > 0 ? picker.Items.Cast<object>() : (picker.ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>());
                    return "[picker] " + Quote(picker.Title) + " = " + Quote(picker.SelectedItem?.ToString())
                        + " of {" + string.Join(", ", items.Select(i => i?.ToString())) + "}";
                case Switch toggle:
                    return "[switch] " + (toggle.IsToggled ? "on" : "off");
                case CheckBox check:
                    return "[checkbox] " + (check.IsChecked ? "checked" : "unchecked");
                case DatePicker date:
                    return "[date] " + date.Date.ToString("yyyy-MM-dd");
                case TimePicker time:
                    return "[time] " + time.Time.ToString(@"hh\:mm");
                case Image image when image.Source != null:
                    return "(image" + ImageName(image.Source) + ")";
                case SignaturePadView pad:
                    return "[signature pad] " + pad.Strokes.Count() + " strokes, " + pad.Strokes.Sum(stroke => stroke.Count()) + " points";
                case IButtonController _:
                    var buttonText = element.GetType().GetProperty("Text")?.GetValue(element) as string;
                    return "[button] " + Quote(buttonText);
            }
            var checkedProperty = element.GetType().GetProperty("IsChecked");
            var textProperty = element.GetType().GetProperty("Text");
            if (checkedProperty?.PropertyType == typeof(bool) && textProperty != null)
                return "[option] " + Quote(textProperty.GetValue(element) as string) + ((bool)checkedProperty.GetValue(element) ? " (chosen)" : "");
            var tap = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().Any() == true;
            return tap && !string.IsNullOrEmpty(element.AutomationId) ? "[tappable]" : null;
        }

        /// <summary>The file an image shows, after a space: a file's name, else the name that an image
        /// loaded from the app's resources was read under, which its stream's loader keeps.</summary>
        private static string ImageName(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file:
                    return " " + System.IO.Path.GetFileName(file.File);
                case StreamImageSource stream when Captured(stream.Stream?.Target, 3) is string name:
                    return " " + name.Substring(name.LastIndexOf('.', Math.Max(0, name.Length - 5)) + 1);
                default:
                    return "";
            }
        }

        private static string Captured(object closure, int depth)
        {
            if (closure == null || depth == 0)
                return null;
            foreach (var field in closure.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var value = field.GetValue(closure);
                if (value is string name)
                    return name;
                if (value is Delegate inner && Captured(inner.Target, depth - 1) is string found)
                    return found;
            }
            return null;
        }

        private static IEnumerable<string> CellTexts(Cell cell)
        {
            switch (cell)
            {
                case TextCell textCell:
                    return new[] { textCell.Text, textCell.Detail }.Where(t => !string.IsNullOrEmpty(t));
                case SwitchCell switchCell:
                    return new[] { switchCell.Text, switchCell.On ? "on" : "off" };
                case EntryCell entryCell:
                    return new[] { entryCell.Label, Quote(entryCell.Text) };
                case ViewCell viewCell when viewCell.View != null:
                    var lines = new StringBuilder();
                    Walk(viewCell.View, "", lines);
                    return lines.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
                default:
                    return Enumerable.Empty<string>();
            }
        }

        private static string Quote(string text) => "\"" + (text ?? "").Replace("\n", "\\n") + "\"";

        private static string Placeholder(string placeholder) => string.IsNullOrEmpty(placeholder) ? "" : " (" + placeholder + ")";

        private static string Disabled(VisualElement element) => element.IsEnabled ? "" : ", disabled";

        private static string Id(Element element) => string.IsNullOrEmpty(element.AutomationId) ? "" : "  #" + element.AutomationId;
    }
}
