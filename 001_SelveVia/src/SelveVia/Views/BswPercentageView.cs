/*
 * Builds a vertical panel that shows a BSW percentage as a bar filling up over a themed diagram,
 * with a marker scale, a warning text, a picker and a manual entry field that shows or hides. The
 * constructor fills the marker list and then builds every control once. The view model arrives
 * later through BindingContext; at that point the picker items are filled and the view starts
 * listening for BswHeightBox changes. The fill bar and the marker scale both get their heights
 * from BswPercentageViewModel.BswPercentageToHeight, so the bar and the scale line up.
 */
using System.Collections.Generic;
using SelveVia.Content;
using SelveVia.Enums;
using SelveVia.Forms;
using SelveVia.Interfaces;
using SelveVia.ValueConverters;
using SelveVia.ViewModels;
using Xamarin.Forms;
using SelveVia.Managers;
using SelveVia.Forms.Views;

namespace SelveVia.Views
{
    public class BswPercentageView : StackLayout
    {
        /// <summary>
        /// Its items are filled from the view model's BswStrings only when the BindingContext
        /// changes, not when the picker is built.
        /// </summary>
        ExtendedPicker bswPicker;
        /// <summary>
        /// Created in CreateMilliliterOverlay. AddRowFromMarker and AddLabelToMeasureRow write into
        /// this field, so it must be assigned before either one runs.
        /// </summary>
        Grid overlayGrid;
        Grid percentageGrid;
        /// <summary>
        /// Anchored to the bottom of its cell with a starting height of 1. InterpolateFillHeightTo
        /// then animates it to the percentage's height.
        /// </summary>
        BoxView bswFillVisualization;
        BoxView brighterBswBackground;

        /// <summary>
        /// Returns null when the BindingContext is missing or of another type, which is why every
        /// caller checks for null first.
        /// </summary>
        public BswPercentageViewModel ViewModel
        {
            get { return BindingContext as BswPercentageViewModel; }
        }

        /// <summary>
        /// A field initializer runs before the constructor body, so the localized text is ready
        /// when CreateBswWarningLabel reads it.
        /// </summary>
        private string warningLabelText = Strings.Get("T_PercentageToolDiscription_ObsBswView");

        /// <summary>
        /// Must stay in ascending order: CreateMilliliterOverlay turns each gap between
        /// neighbouring values into a row height, and AddLabelToMeasureRow indexes the list from
        /// the end.
        /// </summary>
        List<MarkerInformation> markerValues = new List<MarkerInformation>();

        public BswPercentageView()
        {
            // Only the event is hooked here. Picker items and the first fill animation wait until
            // a view model is actually set.
            BindingContextChanged += HandleBindingContextChanged;
            HorizontalOptions = LayoutOptions.Fill;
            VerticalOptions = LayoutOptions.Fill;
            CreateMarkers();
            CreateAllBswUi();
        }

        private void CreateMarkers()
        {
            // The values are in percent. Entries marked IsBig (0.5, 1.0 and 2.0) get a larger
            // label and a thicker line.
            markerValues.Add(new MarkerInformation() { Value = 0.01M });
            markerValues.Add(new MarkerInformation() { Value = 0.025M });
            markerValues.Add(new MarkerInformation() { Value = 0.05M });
            markerValues.Add(new MarkerInformation() { Value = 0.1M });
            markerValues.Add(new MarkerInformation() { Value = 0.25M });
            markerValues.Add(new MarkerInformation() { Value = 0.5M, IsBig = true });
            markerValues.Add(new MarkerInformation() { Value = 0.75M });
            markerValues.Add(new MarkerInformation() { Value = 1.0M, IsBig = true });
            markerValues.Add(new MarkerInformation() { Value = 1.5M });
            markerValues.Add(new MarkerInformation() { Value = 2.0M, IsBig = true });
        }

        /// <summary>
        /// Children are added in this order: diagram grid, warning label, picker row, manual entry
        /// row. The overlay goes last because it needs percentageGrid from CreateMainGraphics.
        /// </summary>
        private void CreateAllBswUi()
        {
            CreateMainGraphics();
            CreateBswWarningLabel();
            CreateBswPercentageViews();
            CreateMilliliterOverlay(percentageGrid);
        }

        private Grid CreateMainGraphics()
        {
            // Create what will be the main graphics grid, containing the other images, and also serving as a host for the overlay.
            percentageGrid = new Grid
            {
                ColumnSpacing = 0,
                RowDefinitions = { new RowDefinition { Height = 250 } },
                HeightRequest = 250,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition { Width = 88.79},
                    new ColumnDefinition { Width = new GridLength(0.25d, GridUnitType.Star)},
                    new ColumnDefinition { Width = 135.42 },
                    new ColumnDefinition { Width = 20 },
                    new ColumnDefinition { Width = new GridLength(0.75d, GridUnitType.Star) },
                },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            // The diagram grid is the stack's first child, so it sits above the text and input
            // rows.
            Children.Add(percentageGrid);
            // percentageGrid

            Image bswDiagram = new Image();
            // The image file is picked from the current app theme; every other setting is the same
            // for both themes.
            string bswImg = Container.Get<IAppOptionsManager>().CurrentAppTheme == AppTheme.Dark ? "bswpercentageview2_dark.png" : "bswpercentageview2_light.png";
            bswDiagram.Source = Container.Get<ContentManager>().LoadGlobal(bswImg);
            // percentageGrid | bswDiagram


            bswFillVisualization = new BoxView
            {
                Color = Styling.BswPercentageViewDiagramFillColor,
                WidthRequest = 132,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 1,
            };
            // percentageGrid | bswDiagram | bswFillVisualization

            brighterBswBackground = new BoxView
            {
                Color = Styling.BswPercentageViewDiagramFillBackgroundColor,
                WidthRequest = bswFillVisualization.WidthRequest,
                VerticalOptions = bswFillVisualization.VerticalOptions,
                HeightRequest = BswPercentageViewModel.BswPercentageToHeight(2.1m),
            };

            // All three views share column 3, and later children draw on top. The pale background
            // therefore sits lowest, the fill covers it, and the diagram image is drawn over both.
            percentageGrid.Children.Add(brighterBswBackground, 3, 0);
            // percentageGrid | bswDiagram | bswFillVisualization | brighterBswBackground

            percentageGrid.Children.Add(bswFillVisualization, 3, 0);
            // percentageGrid | bswDiagram | bswFillVisualization | brighterBswBackground

            percentageGrid.Children.Add(bswDiagram, 3, 0);
            // percentageGrid | bswDiagram | bswFillVisualization | brighterBswBackground

            StackLayout seeArea = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
            };

            // Column 1 (88.79 wide) holds the zoomed-area picture and its caption, to the left of
            // the diagram.
            percentageGrid.Children.Add(seeArea, 1, 0);
            // percentageGrid | bswDiagram | bswFillVisualization | seeArea

            bswDiagram = new Image();
            string zoomedImg = Container.Get<IAppOptionsManager>().CurrentAppTheme == AppTheme.Dark ? "zoomedareashown_dark.png" : "zoomedareashown_light.png";
            bswDiagram.Source = Container.Get<ContentManager>().LoadGlobal(zoomedImg);
            bswDiagram.VerticalOptions = LayoutOptions.EndAndExpand;
            bswDiagram.HorizontalOptions = LayoutOptions.FillAndExpand;

            // EndAndExpand pushes the picture to the bottom of seeArea, so the caption added next
            // sits right under it.
            seeArea.Children.Add(bswDiagram);
            // percentageGrid | bswDiagram | bswFillVisualization | seeArea | *bswDiagram

            StyledLabel areaLabel = new StyledLabel
            {
                Text = "Area Shown",
                FontSize = 8,
                HorizontalOptions = LayoutOptions.Center,
            };

            seeArea.Children.Add(areaLabel);
            // percentageGrid | bswDiagram | bswFillVisualization | seeArea | bswDiagram | *areaLabel

            return percentageGrid;


        }

        private void CreateBswWarningLabel()
        {
            StyledLabel warningLabel = new StyledLabel
            {
                Text = warningLabelText,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 10
            };

            // Added after percentageGrid, so the warning text appears under the diagram.
            Children.Add(warningLabel);
        }

        /// <summary>
        /// Fixed AutomationId strings for the picker and the manual entry, so they can be found by
        /// these ids.
        /// </summary>
        public class Ids
        {
            public const string BswPicker = "Bsw_Picker";
            public const string ManualBswTextBox = "ManualBSW_Entry";
        }

        private void CreateBswPercentageViews()
        {
            Grid bswPercentageViewsGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                },
            };
            Children.Add(bswPercentageViewsGrid);

            StyledLabel label = new StyledLabel
            {
                Text = Strings.Get("T_BswPercentLabel_ObsBswView"),
                VerticalOptions = LayoutOptions.Center,
            };

            bswPercentageViewsGrid.Children.Add(label, 0, 0);

            bswPicker = new ExtendedPicker();
            // Only the binding is set here. It resolves once the BindingContext is a view model
            // that has SelectedBswIndex.
            bswPicker.SetBinding(Picker.SelectedIndexProperty, "SelectedBswIndex");
            //IOS and Android can't set standard AutomationIds, so we must specifically set each one.
            bswPicker.AutomationId = Ids.BswPicker;
            bswPercentageViewsGrid.Children.Add(bswPicker, 1, 0);

            Grid manualBswGrid = CreateManualBswGrid();
            // Added to this stack as its own child, under the picker row, not inside
            // bswPercentageViewsGrid.
            Children.Add(manualBswGrid);
        }

        private Grid CreateManualBswGrid()
        {
            Grid manualBswGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                },
            };

            // The whole row, label and entry together, is shown or hidden by the view model's
            // IsBswManualEntry.
            manualBswGrid.SetBinding(IsVisibleProperty, "IsBswManualEntry");

            StyledLabel label = new StyledLabel
            {
                Text = Strings.Get("T_ManualBswPer_ObsBswView"),
                VerticalOptions = LayoutOptions.Center
            };

            var manualBswTextBox = new ExtendedEntry
            {
                Keyboard = Keyboard.Numeric,
                AllowDecimal = true,
                //IOS and Android can't set standard AutomationIds, so we must specifically set each one.
                AutomationId = Ids.ManualBswTextBox,
            };
            // Two-way binding to the nullable ManualBsw goes through a converter between a
            // nullable decimal and a string.
            manualBswTextBox.SetTextAndErrorBinding("ManualBsw", BindingMode.TwoWay, new NullableDecimalToStringConverter());

            manualBswGrid.Children.Add(label, 0, 0);
            manualBswGrid.Children.Add(manualBswTextBox, 1, 0);

            return manualBswGrid;
        }

        private void HandleBindingContextChanged(object sender, System.EventArgs args)
        {
            var vm = ViewModel;
            if (vm != null)
            {
                if (bswPicker != null)
                {
                    // Items go in before SelectedIndex is set, so the stored index points at an
                    // item that already exists.
                    foreach (string str in vm.BswStrings)
                    {
                        bswPicker.Items.Add(str);
                    }

                    bswPicker.SelectedIndex = vm.SelectedBswIndex;
                }
                (BindingContext as ViewModel).PropertyChanged += HandleVmPropertyChanged;
                InterpolateFillHeightTo(ViewModel.BswHeightBox);
            }
        }

        void HandleVmPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            // Only BswHeightBox moves the bar; every other property change is ignored.
            if (args.PropertyName == nameof(BswPercentageViewModel.BswHeightBox))
            {
                InterpolateFillHeightTo(ViewModel.BswHeightBox);
            }
        }

        /// <summary>
        /// Re-animates to the view model's BswHeightBox on request, for callers that need the bar
        /// redrawn without a property change.
        /// </summary>
        public void ForceRefreshDisplayedHeight()
        {
            var vm = ViewModel;
            if (vm != null)
            {
                double height = vm.BswHeightBox;
                InterpolateFillHeightTo(height);
            }
        }

        /// <summary>
        /// Works from the raw Bsw percentage instead of BswHeightBox. When Bsw is null, nothing
        /// happens.
        /// </summary>
        public void InterpolateFillHeightToCurrent()
        {
            var vm = ViewModel;
            if (vm != null)
            {
                if (vm.Bsw != null)
                {
                    double heightValue = BswPercentageViewModel.BswPercentageToHeight((decimal)vm.Bsw);
                    InterpolateFillHeightTo(heightValue);
                }
            }
        }

        private void InterpolateFillHeightTo(double newHeight)
        {
            // Skips the animation while the fill box's bounds still have -1 in width or height, so
            // the bottom edge read below is a real position.
            if (bswFillVisualization.Bounds.Width != -1)
            {
                if (bswFillVisualization.Bounds.Height > -1)
                {
                    var bottom = bswFillVisualization.Bounds.Bottom;
                    var bounds = bswFillVisualization.Bounds;
                    bounds.Height = newHeight;
                    // Keeps the bottom edge where it is and moves the top. For example, with a
                    // bottom of 250 and a new height of 100, Y becomes 150. LayoutTo then animates
                    // there over 800 ms.
                    bounds.Y = bottom - bounds.Height;
                    bswFillVisualization.LayoutTo(bounds, 800, Easing.CubicOut);
                }
            }
        }

        private void AddLabelToMeasureRow(int index, MarkerInformation markerInformation)
        {
            StyledLabel label = new StyledLabel();
            string labelForValue = markerInformation.Value.ToString();
            // Pads only strings shorter than three characters. For example, "2" becomes "2." and
            // then "2.0". The marker values here already print with a decimal digit, since 1.0M
            // keeps its trailing zero in ToString.
            if (labelForValue.Length < 3)
            {
                if (labelForValue.Length == 1)
                {
                    labelForValue += ".";
                }

                if (!labelForValue.EndsWith("0"))
                {
                    labelForValue += "0";
                }
            }
            label.Text = labelForValue + "%";
            label.HorizontalOptions = LayoutOptions.End;
            label.VerticalOptions = LayoutOptions.Start;

            if (markerInformation.IsBig)
            {
                label.FontSize = 10;
            }
            else
            {
                label.FontSize = 8;
            }

            // The label and the line share one row, both aligned to the row's top edge. That edge
            // is the height of this marker's value.
            overlayGrid.Children.Add(label, 0, index);

            BoxView boxView = new BoxView();

            if (markerInformation.IsBig)
            {
                boxView.HeightRequest = 2;
                boxView.Color = Styling.BswPercentageViewDiagramMarkerBigColor;
            }
            else
            {
                boxView.HeightRequest = 1;
                boxView.Color = Styling.BswPercentageViewDiagramMarkerSmallColor;
            }

            boxView.HorizontalOptions = LayoutOptions.End;
            boxView.VerticalOptions = LayoutOptions.Start;
            // Big markers are 2 units tall in the big-marker color; small ones are 1 unit tall in
            // the small-marker color. Both are the same width and aligned right.
            boxView.WidthRequest = 87.71;

            overlayGrid.Children.Add(boxView, 0, index);

        }

        private void CreateMilliliterOverlay(Grid parentGrid)
        {

            //Creates overlayGrid variable, and adds it to the main Diagram Grid, percentageGrid
            overlayGrid = new Grid
            {
                RowSpacing = 0,
                RowDefinitions =
                        {
                            new RowDefinition { Height = new GridLength(1, GridUnitType.Star)},
                        },
                ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star)},
                        },
            };

            // Running total of the row heights added so far. Each marker's row height is its own
            // height minus this total, so the bands stack up without overlap.
            double pixelHeightAtRow = 0;
            for (int i = 0; i < markerValues.Count; i++)
            {
                double pixelHeight = BswPercentageViewModel.BswPercentageToHeight(markerValues[i].Value) - pixelHeightAtRow;
                // Each new row is inserted at index 1, so the rows end up in reverse order. Row 1
                // is the band from 1.5 to 2.0, and row 10 is the band from 0 to 0.01. The star row
                // 0 takes the rest of the space at the top, so the bands sit at the bottom, like
                // the fill bar.
                AddRowFromMarker(overlayGrid, pixelHeight);
                pixelHeightAtRow += pixelHeight;
            }

            var items = markerValues.Count - 1;
            for (int i = 0; i < markerValues.Count; i++)
            {
                int index = items - i;
                // Row i+1 is paired with marker items-i. For example, i = 0 puts the 2.0 marker on
                // row 1, whose top edge lies at the height of 2.0, and i = 9 puts 0.01 on row 10.
                AddLabelToMeasureRow(i + 1, markerValues[index]);
            }
            // Spans columns 3 and 4 of row 0, over the diagram and the 20-unit column to its
            // right.
            parentGrid.Children.Add(overlayGrid, 3, 5, 0, 1);

        }

        void AddRowFromMarker(Grid grid, double pixels)
        {
            // Each band is a fixed height so it matches BswPercentageToHeight, the mapping that
            // also sets the fill bar's height.
            var gridheight = new GridLength(pixels, GridUnitType.Absolute);
            var rowdef = new RowDefinition { Height = gridheight };
            // Always inserts into the overlayGrid field at index 1, after the initial star row,
            // whatever grid is passed in.
            overlayGrid.RowDefinitions.Insert(1, rowdef);
        }
    }
}
