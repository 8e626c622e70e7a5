/*
 * Grid helpers that append a column or row definition and, optionally, place a view in the new
 * slot.
 */
namespace Xamarin.Forms
{
    public static class GridExtensions
    {
        public static void AddColumn(this Grid grid, GridLength width)
        {
            // Creates the definition collection when none exists before adding to it.
            if (grid.ColumnDefinitions == null)
            {
                grid.ColumnDefinitions = new ColumnDefinitionCollection();
            }

            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = width });
        }

        public static void AddColumn(this Grid grid, GridLength width, View view)
        {
            if (grid.ColumnDefinitions == null)
            {
                grid.ColumnDefinitions = new ColumnDefinitionCollection();
            }

            // The count before the add is the new column's index, so the view lands in that column
            // on row 0; AddRow below does the same for rows at column 0.
            var columnIndex = grid.ColumnDefinitions.Count;
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = width });
            grid.Children.Add(view, columnIndex, 0);
        }

        public static void AddRow(this Grid grid, GridLength height)
        {
            if (grid.RowDefinitions == null)
            {
                grid.RowDefinitions = new RowDefinitionCollection();
            }

            grid.RowDefinitions.Add(new RowDefinition { Height = height });
        }

        public static void AddRow(this Grid grid, GridLength height, View view)
        {
            if (grid.RowDefinitions == null)
            {
                grid.RowDefinitions = new RowDefinitionCollection();
            }

            var rowIndex = grid.RowDefinitions.Count;
            grid.RowDefinitions.Add(new RowDefinition { Height = height });
            grid.Children.Add(view, 0, rowIndex);
        }

        /// <summary>
        /// Places the view at the given column and row, for callers that name the cell by column
        /// and row rather than Grid's left and top.
        /// </summary>
        public static void Add(this Grid.IGridList<View> children, View view, int column, int row)
        {
            // An instance method wins over an extension with the same signature, so this call goes
            // to IGridList's own Add with column as left and row as top, not back into this
            // method.
            children.Add(view, column, row);
        }
    }
}
