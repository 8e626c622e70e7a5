// Stand-in for the phone's display: what the user would see, as text. The top page of the app's
// navigation (modal pages first) and the popups over it, each with its title and its visible
// labels, buttons, entries, pickers, switches, dates, times and list cells, with AutomationIds.
// Read on the main thread.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace StandIn.Host
{
    public static class Screen
    {
        public static string Read()
        {
            var text = new StringBuilder();
            var page = TopPage(Application.Current?.MainPage);
            if (page == null)
            {
                return "(nothing on the screen)\n";
            }
            Describe(page, "page", text);
            foreach (var popup in PopupNavigation.Instance.PopupStack)
            {
                Describe(popup, "popup", text);
            }
            return text.ToString();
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
                text.Append(indent).Append(line).Append(Id(element)).Append('\n');
            }
            if (element is ListView list)
            {
                var index = 0;
                foreach (Cell cell in ((ITemplatedItemsView<Cell>)list).TemplatedItems)
                {
                    var cellText = string.Join(" | ", CellTexts(cell));
                    text.Append(indent).Append("  [cell ").Append(index++).Append("] ").Append(cellText).Append(Id(cell)).Append('\n');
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
                    return "[button" + Disabled(button) + "] " + Quote(button.Text);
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
