/*
 * Shows a printing Table as one SkiaSharp table view per split returned by SplitOnTags, each
 * wrapped in its own zero-spaced Grid inside a stack layout. Taps from every view are forwarded
 * through CellPushed. Touch handling is switched on when the page appears and off when it
 * disappears. AddViewToCell relies on the grid at index i of viewStackLayout holding skiaViews[i].
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelveVia.Printing;
using SelveVia.Views;
using Xamarin.Forms;
using Cell = SelveVia.Printing.Cell;

namespace SelveVia.Pages
{
    public class TableViewPage : FlowScrollingPageBase
    {
        /// <summary>
        /// Rebuilt on every read by flattening each view's cells in view order; empty before
        /// SetTable or after a null table.
        /// </summary>
        public ProcessedCell[] ProcessedCells =>
            skiaViews.SelectMany(item => item.ProcessedCells).ToArray();

        /// <summary>
        /// Copied into each view during SetTable, so changing it later does not affect views
        /// already built.
        /// </summary>
        public float? MinimumBorderedCellHeight { get; set; }

        StackLayout viewStackLayout;
        /// <summary>
        /// Kept parallel to viewStackLayout.Children, with one entry per table split.
        /// </summary>
        List<TableSkiaSharpView> skiaViews = new List<TableSkiaSharpView>();

        public Action<ProcessedCell> CellPushed;

        public TableViewPage() : base(true)
        {
            CreateLayout();
        }

        private void CreateLayout()
        {
            viewStackLayout = new StackLayout();
            viewStackLayout.Spacing = 0;
            MainStackLayout.Children.Add(viewStackLayout);
        }

        public virtual void SetTable(Table table, HashSet<string> cellActions = null)
        {
            // Clearing both collections keeps them parallel and lets SetTable replace an earlier
            // table; a null table leaves the page empty.
            viewStackLayout.Children.Clear();
            skiaViews.Clear();

            if (table != null)
            {
                foreach (var tableSplit in table.SplitOnTags(table.Tags))
                {
                    var grid = new Grid();
                    grid.RowSpacing = 0;
                    grid.ColumnSpacing = 0;
                    grid.Margin = 0;
                    grid.Padding = 0;

                    var skiaView = new TableSkiaSharpView();
                    skiaView.MinimumBorderedCellHeight = MinimumBorderedCellHeight;

                    // CellPushed is read when a cell is pushed, so it may be assigned after
                    // SetTable.
                    skiaView.CellPushed += cell =>
                    {
                        CellPushed?.Invoke(cell);
                    };

                    skiaView.SetTable(tableSplit, cellActions);

                    grid.Children.Add(skiaView);

                    viewStackLayout.Children.Add(grid);

                    skiaViews.Add(skiaView);
                }
            }
        }

        protected void InvalidateSurface()
        {
            foreach (var skiaView in skiaViews)
            {
                skiaView.InvalidateSurface();
            }

            MainStackLayout?.ForceLayout();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            foreach (var skiaView in skiaViews)
            {
                skiaView.EnableTouchEvents = true;
                // Heights are recomputed on every appearance.
                skiaView.RefreshHeightRequest();
            }
        }

        protected override void OnDisappearing()
        {
            foreach (var skiaView in skiaViews)
            {
                skiaView.EnableTouchEvents = false;
            }

            base.OnDisappearing();
        }

        public void AddViewToCell(View view, Cell cell)
        {
            cell.XamarinFormsViews.Add(view);
            // The view whose split contains the cell gives the index of its grid, so the added
            // view shares that grid with the table drawing.
            var skiaView = skiaViews.FirstOrDefault(item => item.Table.Cells.Contains(cell));
            var tableIndex = skiaViews.IndexOf(skiaView);
            var grid = viewStackLayout.Children[tableIndex] as Grid;
            grid.Children.Add(view);
        }
    }
}
