/*
 * Tests the UI automation lookups of UiInvokeImplementations against small pages built in the
 * test, without starting the app's own pages. Each test starts the test app, builds controls and
 * calls Show, which makes a page holding them the top page of the Container's navigation. The test
 * then calls a lookup and checks its response and the controls. The navigation held at
 * construction is put back in Dispose. xUnit builds a new instance for each test, so each test
 * restores what it found.
 */
using System;
using System.Threading.Tasks;
using SelveVia;
using SelveVia.Content;
using SelveVia.Forms.Cells;
using SelveVia.Printing;
using SelveVia.Shared.UiTestUtilities;
using SelveVia.Views;
using WaterTicket.Tests.Helpers;
using Xamarin.Forms;
using Xunit;

namespace WaterTicket.Tests
{
    /// <summary>
    /// The UI automation layer on a page of its own, made the top page through the Container's
    /// navigation, without starting the app. The navigation the app had is put back afterwards.
    /// </summary>
    public class UiInvokeTests : IDisposable
    {
        /// <summary>
        /// Captured for each instance; Dispose sets it back only when it is not null.
        /// </summary>
        private readonly INavigation appNavigation = Container.TryGet<INavigation>();

        public void Dispose()
        {
            if (appNavigation != null)
                Container.Set(appNavigation);
        }

        /// <summary>Call after TestApp.Start: the app's controls read its theme when built.</summary>
        private static void Show(params View[] views)
        {
            var layout = new StackLayout();
            foreach (var view in views)
                layout.Children.Add(view);
            // The page gets a non-null BindingContext, and the Navigation of its NavigationPage
            // replaces the Container's, which the lookups search from.
            Container.Set<INavigation>(new NavigationPage(new ContentPage { BindingContext = new object(), Content = layout }).Navigation);
        }

        /// <summary>A list whose rows are ViewCells around the view that makeView gives.</summary>
        private static ListView List(string id, object[] rows, Func<View> makeView, string cellId = null) => new ListView
        {
            AutomationId = id,
            ItemsSource = rows,
            ItemTemplate = new DataTemplate(() => new ViewCell { AutomationId = cellId, View = makeView() }),
        };

        /// <summary>
        /// Row fills only TopLeftText; the other texts are empty, and both its AutomationId and
        /// ToString return TopLeftText.
        /// </summary>
        private class Row : IFourTextViewModel
        {
            public string TopLeftText { get; set; }
            public string BottomLeftText => "";
            public string TopRightText => "";
            public string BottomRightText => "";
            public string AutomationId => TopLeftText;
            public GridLength FirstTextColumnWidth => GridLength.Star;
            public GridLength SecondTextColumnWidth => GridLength.Star;
            public override string ToString() => TopLeftText;
        }

        [Fact]
        public async Task AListRowThatMatchesBeforeTheLastRowIsTappedOnceAndReportedAsFound()
        {
            await TestApp.Start();
            var taps = 0;
            Func<View> button = () =>
            {
                var rowButton = new Button();
                // Binding to "." shows the row string itself, so two of the rows read "Go".
                rowButton.SetBinding(Button.TextProperty, ".");
                rowButton.Clicked += (sender, e) => taps++;
                return rowButton;
            };
            Show(List("Rows", new object[] { "Go", "Go", "Stop" }, button));

            // A single tap shows that the search stops at the first of the two matching rows.
            Assert.True(UiInvokeImplementations.TapButton("Go", lookInLists: true, allowNullBindingContext: false).Succeeded);
            Assert.Equal(1, taps);
        }

        [Fact]
        public async Task ACountOfRowCellsMatchedByTheirAutomationIdIsReported()
        {
            await TestApp.Start();
            Show(List("Rows", new object[] { "a", "b" }, () => new Label { Text = "x" }, cellId: "RowCell"));

            // The argument joins the id and a flag with "~~~"; the count comes back as text, one
            // for each row cell.
            var response = UiInvokeImplementations.CountByExactTextOrMarked("RowCell~~~true");

            Assert.True(response.Succeeded);
            Assert.Equal("2", response.Message);
        }

        [Fact]
        public async Task ControlsWithoutASelectionOrAnIdDoNotStopTheSearchForAnother()
        {
            await TestApp.Start();
            var wanted = new FullPagePickerStandard { AutomationId = "Wanted", ItemsSource = new[] { "A", "B" } };
            var pump = new Switch { AutomationId = "PumpSwitch", IsToggled = true };
            // A picker with no items and a Switch with no AutomationId come before the wanted
            // controls, and the search must pass them.
            Show(new FullPagePickerStandard { AutomationId = "Other" }, wanted, new Switch(), pump);

            Assert.True(UiInvokeImplementations.SetPickerValue("Wanted~~~B").Succeeded);
            Assert.Equal("B", wanted.SelectedItem);
            // The lowercase, partial "pump" still finds the switch marked PumpSwitch.
            var status = UiInvokeImplementations.GetSwitchStatus("pump");
            Assert.True(status.Succeeded, status.Message);
            Assert.Equal("True", status.Message);
        }

        [Fact]
        public async Task AHiddenSwitchReportsItIsHiddenWhileAHiddenEntryStillTakesNoText()
        {
            await TestApp.Start();
            var entry = new Entry { AutomationId = "HiddenEntry", IsVisible = false };
            Show(new Switch { AutomationId = "HiddenSwitch", IsVisible = false }, entry);

            // A hidden switch is still found and reports False. A hidden entry is not written to,
            // so EnterText fails and the entry's text stays null.
            var visibility = UiInvokeImplementations.GetSwitchvisibility("hiddenswitch");
            Assert.True(visibility.Succeeded, visibility.Message);
            Assert.Equal("False", visibility.Message);
            Assert.False(UiInvokeImplementations.EnterText("HiddenEntry~~~x").Succeeded);
            Assert.Null(entry.Text);
        }

        [Fact]
        public async Task TextListsAreFoundByTheirIdPastOtherListsAndAListWithoutAnId()
        {
            await TestApp.Start();
            Func<View> label = () => new Label();
            Show(List("First", new object[] { new Row { TopLeftText = "first row" } }, label),
                       List(null, new object[] { new Row { TopLeftText = "no id row" } }, label),
                       List("Wanted", new object[] { new Row { TopLeftText = "wanted row" } }, label));

            // Of the three lists only the one marked Wanted must be read; the middle one has no
            // AutomationId.
            var response = UiInvokeImplementations.GetFourTextCellList("wanted");

            Assert.True(response.Succeeded, response.Message);
            Assert.Contains("wanted row", response.Message);
            Assert.DoesNotContain("first row", response.Message);

            var oneText = UiInvokeImplementations.GetOneTextCellList("wanted");
            Assert.True(oneText.Succeeded, oneText.Message);
            // The one-text form returns the rows as a JSON array of strings.
            Assert.Equal("[\"wanted row\"]", oneText.Message);
        }

        [Fact]
        public async Task TextIsFoundInADrawnTableWithAFieldThatHasNoValue()
        {
            await TestApp.Start();
            // A ContentManager is registered only when none is, so a run that already has one
            // keeps it.
            if (!Container.Has<ContentManager>())
                Container.Set(new ContentManager());
            var table = new Table();
            // The first field has a null value, which the text search must get past to reach
            // "12.5".
            table.Add("Empty", (string)null, 0.5m);
            table.Add("Rate", "12.5", 0.5m);
            var tableView = new TableSkiaSharpView();
            tableView.SetTable(table);
            Show(tableView);

            var response = UiInvokeImplementations.GetTextContaining("12.5~~~false");

            Assert.True(response.Succeeded, response.Message);
            Assert.Equal("12.5", response.Message);
        }
    }
}
