/*
 * Builds a legend of icons with captions beneath, laid out in a Grid inside this StackLayout, plus
 * a pair of buttons that hide the grid and show it again. The constructor hands the list to
 * CreateLayout. CreateLayout picks column and row counts from the device idiom and the icon count,
 * adds the Grid definitions, then places each icon through the local AddItem function. On phones
 * with more than five icons, an extra column holds a "Tap to hide" button. The "Show Icon Key"
 * button below the grid starts hidden and trades visibility with the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;

using SelveVia.Content;
using SelveVia.Forms.Views;
using SelveVia.Interfaces;

namespace SelveVia.Views
{
    public class IconKeyView : StackLayout
    {
        /// <summary>
        /// Pairs an image resource name, which is passed to ContentManager.LoadGlobal, with the
        /// caption shown beneath that image.
        /// </summary>
        public struct IconInfo
        {
            public string IconFileName;
            public string IconText;

            public IconInfo(string fileName, string text)
            {
                IconFileName = fileName;
                IconText = text;
            }
        }

        public IconKeyView(List<IconInfo> iconInfos)
        {
            CreateLayout(iconInfos);
        }

        private void CreateLayout(List<IconInfo> iconInfos)
        {
            Spacing = 0;
            Grid grid = new Grid();
            Children.Add(grid);
            // Height in device units of each image row; the caption rows size themselves to their
            // content.
            int size = 16;

            int columnCount;
            int cellsPerRow;
            int rowCount;

            bool addHideKeyBottom;

            // Tablets keep every icon on one row and get no hide button, so more than ten icons is
            // rejected before any cell is placed.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                addHideKeyBottom = false;
                if (iconInfos.Count > 10)
                    throw new InvalidOperationException("Can't have more than 10 per row...maybe....see if this can be expanded or if we need a new row");

                columnCount = System.Math.Min(iconInfos.Count, 10);

                rowCount = 1;
                cellsPerRow = columnCount;
            }
            else //phone
            {
                // Only phones with six or more icons get the hide button. It takes the last
                // column, which is why cellsPerRow ends up one less than columnCount in this
                // branch.
                addHideKeyBottom = iconInfos.Count > 5;


                if (addHideKeyBottom)
                {
                    // Exactly six icons give 4 columns and 2 rows, so three icons per row. Seven
                    // or more use four icons per row: for 7, columnCount = min(7,4)+1 = 5 and
                    // rowCount = 1 + 6/4 = 2, so icons fill row 0 columns 0–3 and row 1 columns
                    // 0–2.
                    if (iconInfos.Count <= 6)
                    {
                        columnCount = 4;
                        rowCount = 2;
                    }
                    else
                    {
                        columnCount = System.Math.Min(iconInfos.Count, 4) + 1;
                        rowCount = 1 + (iconInfos.Count - 1) / 4;
                    }
                    cellsPerRow = columnCount - 1;
                }
                else
                {
                    columnCount = iconInfos.Count;
                    rowCount = 1;
                    cellsPerRow = columnCount;
                }
            }


            for (int i = 0; i < columnCount; i++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star});
            }

            //Note that each row has two cells
            for (int i = 0; i < rowCount; i++)
            {
                // Each logical row takes two Grid rows: a fixed-height one for the image and an
                // Auto one for its caption. AddItem addresses these as y*2 and y*2+1.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(size) });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }

            grid.RowSpacing = 0;

            // Icon i goes to column i % cellsPerRow and logical row i / cellsPerRow. With an empty
            // list the loop body never runs, so a zero cellsPerRow is never divided by.
            for (int i = 0; i < iconInfos.Count; i++)
            {
                AddItem(iconInfos[i].IconFileName, iconInfos[i].IconText, i % cellsPerRow, i / cellsPerRow);
            }

            // Created before the hide button so that the hide handler's closure can make it
            // visible.
            StyledButton showKeyButton = new StyledButton();

            if (addHideKeyBottom)
            {
                StyledButton hideKeyButton = new StyledButton();
                hideKeyButton.Text = "Tap to hide";
                hideKeyButton.Margin = new Thickness(2);
                // Placed in the last column, the one left free of icons because cellsPerRow
                // excludes it.
                grid.Children.Add(hideKeyButton, grid.ColumnDefinitions.Count - 1, 0);
                Grid.SetRowSpan(hideKeyButton, grid.ColumnDefinitions.Count);

                hideKeyButton.Clicked += (sender, e) =>
                {
                    grid.IsVisible = false;
                    showKeyButton.IsVisible = true;
                };
            }

            showKeyButton.Text = "Show Icon Key";

            // UWP gets a taller button (30) than every other platform (25).
            if (Container.Get<IDevice>().OperatingSystem == "UWP")
                showKeyButton.HeightRequest = 30;
            else
                showKeyButton.HeightRequest = 25;

            // Starts hidden because the grid starts visible. Without a hide button, nothing ever
            // makes it visible.
            showKeyButton.IsVisible = false;
            showKeyButton.Margin = new Thickness(8, 0, 8, 0);

            showKeyButton.Clicked += (sender, e) =>
            {
                grid.IsVisible = true;
                showKeyButton.IsVisible = false;
            };

            Children.Add(showKeyButton);

            // Local function that captures grid. It loads the image through ContentManager and
            // puts the image and its caption in the same column, with the caption directly below
            // the image.
            void AddItem(string icon, string text, int x = 0, int y = 0)
            {
                Image image = new Image();
                image.Source = Container.Get<ContentManager>().LoadGlobal(icon);
                grid.Children.Add(image, x, y * 2);

                StyledLabel label = new StyledLabel();
                label.FontSize = 9;
                label.Text = text;
                label.HorizontalOptions = LayoutOptions.Center;
                label.VerticalOptions = LayoutOptions.End;
                grid.Children.Add(label, x, y * 2 + 1);
            }
        }
    }
}
