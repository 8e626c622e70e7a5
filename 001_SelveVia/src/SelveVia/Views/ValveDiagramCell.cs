/*
 * Draws one valve of a tank diagram as an image inside a grid cell, and holds fixed indicator
 * geometry for several valves. ValveDiagramCell reads ValveType and IsHighlighted from its
 * ValveInfoViewModel binding context and maps the type to a diagram column. From that column it
 * picks the embedded front or side valve image, its alignment and its mirroring. It redraws on
 * every view model property change and reports taps as ValveTouched with the valve type.
 * ValveIndicatorValues builds ValveIndicator objects whose point lists start from a full
 * TankDiagramPoint and continue with points given by only an X or only a Y value.
 */
using System;
using System.ComponentModel;
using SelveVia.Content;
using SelveVia.Dto;
using SelveVia.Forms;
using SelveVia.ViewModels;
using Xamarin.Forms;

namespace SelveVia.Views {
    class ValveDiagramCell : Grid {

        Image valveImage;

        public ValveInfoViewModel ViewModel { get => BindingContext as ValveInfoViewModel; }

        public event Action<ValveTypes> ValveTouched;

        public ValveDiagramCell() {
            this.BindingContextChanged += HandleBindingContextChanged;
            this.VerticalOptions = LayoutOptions.FillAndExpand;
            this.HorizontalOptions = LayoutOptions.FillAndExpand;

            var tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += HandleTouchEvent;
            this.GestureRecognizers.Add(tapGesture);
            
            valveImage = new Image();
            this.Children.Add(valveImage);
        }

        /// <summary>
        /// Draws at once for the new view model, then again on any of its property changes,
        /// whichever property changed.
        /// </summary>
        void HandleBindingContextChanged(object sender, EventArgs args)
        {
            if (ViewModel != null)
            {
                UpdateValveImage();
                ViewModel.PropertyChanged += (not, used) => {
                    UpdateValveImage();
                };
            }
        }

        /// <summary>
        /// Picks the image and its placement from the column that GetGridCell gives. Drain maps to
        /// column 0: side valve, aligned Start with a -10 left margin and a bottom margin of 20.
        /// Sales maps to column 1: front valve, centered, bottom margin 20. Recycle maps to column
        /// 2: side valve mirrored by RotationY 180 and aligned End, bottom margin 0. Both
        /// equalization types map to column 0. For a type GetGridCell doesn't list, the column is
        /// -1, no case matches, and only the bare prefix reaches Load.
        /// </summary>
        public void UpdateValveImage()
        {
            // Embedded-resource prefix; each case below appends the file name, using the Highlight
            // variant when IsHighlighted is set.
            string relativeImagePath = "SelveVia.Resources.embedded.";

            ApplyVerticalOptions(ViewModel.ValveType, valveImage);
            int bottomMargin = GetBottomMargin(ViewModel.ValveType);
            GetGridCell(ViewModel.ValveType, out int row, out int column);


            switch (column)
            {
                case 0:
                    if (ViewModel.IsHighlighted) 
                        relativeImagePath += "sidevalve-wfHighlight.png";
                    else 
                        relativeImagePath += "sidevalve-wf.png";
                        
                    valveImage.HorizontalOptions = LayoutOptions.Start;
                    valveImage.Margin = new Thickness(-10, 0, 0, bottomMargin);
                    break;
                case 1:
                    if (ViewModel.IsHighlighted)
                        relativeImagePath += "frontvalve-wfHighlight.png";
                        else
                        relativeImagePath += "frontvalve-wf.png";

                    valveImage.HorizontalOptions = LayoutOptions.Center;
                    valveImage.Margin = new Thickness(0, 0, 0, bottomMargin);
                    break;
                case 2:
                    if (ViewModel.IsHighlighted) 
                        relativeImagePath += "sidevalve-wfHighlight.png";
                    else 
                        relativeImagePath += "sidevalve-wf.png";

                    valveImage.RotationY = 180;

                    valveImage.HorizontalOptions = LayoutOptions.End;
                    valveImage.Margin = new Thickness(0, 0, 0, bottomMargin);
                    break;
            };

            valveImage.Source = Container.Get<ContentManager>().Load(relativeImagePath, this.GetType());
        }

        /// <summary>
        /// Sales and Drain sit 20 units above the cell's bottom; every other type sits on it.
        /// </summary>
        int GetBottomMargin(ValveTypes valveType) 
        {
            switch (valveType)
            {
                case ValveTypes.Sales:
                    return 20;
                case ValveTypes.Drain:
                    return 20;
                default:
                    return 0;
            }
        }

        void ApplyVerticalOptions(ValveTypes valveType, Image image) 
        {
            switch (valveType)
            {
                case ValveTypes.Sales:
                    image.VerticalOptions = LayoutOptions.End;
                    break;
                case ValveTypes.Drain:
                    image.VerticalOptions = LayoutOptions.End;
                    break;
                default:
                    image.VerticalOptions = LayoutOptions.End;
                    break;
            }
        }
        /// <summary>
        /// Fixed diagram position per valve type; -1 in both outputs marks a type with no position.
        /// </summary>
        public static void GetGridCell(ValveTypes valveType, out int row, out int column)
        {
            switch (valveType)
            {
                case ValveTypes.Sales:
                    row = 2;
                    column = 1;
                    break;
                case ValveTypes.Drain:
                    row = 2;
                    column = 0;
                    break;
                case ValveTypes.Recycle:
                    row = 2;
                    column = 2;
                    break;
                case ValveTypes.EqualizationOverflowLeft:
                    row = 0;
                    column = 0;
                    break;
                case ValveTypes.EqualizationOverflowRight:
                    row = 0;
                    column = 0;
                    break;
                default:
                    row = -1;
                    column = -1;
                    break;
            }
        }

        /// <summary>
        /// Passes only the valve type, read from the current view model at tap time.
        /// </summary>
        void HandleTouchEvent(object sender, EventArgs e)
        {
            ValveTouched?.Invoke(ViewModel.ValveType);
        }
    }

    /// <summary>
    /// Each method returns a new ValveIndicator, so callers can change one without affecting
    /// another. HasCircle is true for all but the production indicator.
    /// </summary>
    public static class ValveIndicatorValues {
        public static ValveIndicator CreateSalesValveMeasurements() {
            return new ValveIndicator() {
                HasCircle = true,
                Points = new TankDiagramPoint[] {
                    new TankDiagramPoint(0.5f.TankPercent(), 12.TankInchesFromBottom()),
                    TankDiagramPoint.NewX(0.8f.DiagramPercent()),
                    TankDiagramPoint.NewY(1f.DiagramPercent())
                }
            };
        }
        public static ValveIndicator CreateDrainValveMeasurements() {
            return new ValveIndicator() {
                HasCircle = true,
                Points = new TankDiagramPoint[] {
                    new TankDiagramPoint(0.2f.TankPercent(), 1.TankInchesFromBottom()),
                    TankDiagramPoint.NewX(0.05f.DiagramPercent()),
                    TankDiagramPoint.NewY(1f.DiagramPercent())
                }
            };
        }
        /// <summary>
        /// Six points: the start, then Y, Y, X, Y and X steps. The first Y step uses the shared
        /// EqualizingOverflowY and the second an 18f.PixelsFromLast() value; the path ends at X
        /// 1f.DiagramPercent().
        /// </summary>
        public static ValveIndicator CreateProductionValveMeasurements() {
            return new ValveIndicator() {
                HasCircle = false,
                Points = new TankDiagramPoint[] {
                    new TankDiagramPoint(0.86f.TankPercent(), 0.TankInchesFromTopNoPerspective()),
                    TankDiagramPoint.NewY(EqualizingOverflowY),
                    TankDiagramPoint.NewY(18f.PixelsFromLast()),
                    TankDiagramPoint.NewX(0.95f.DiagramPercent()),
                    TankDiagramPoint.NewY(10f.DiagramAbs()),
                    TankDiagramPoint.NewX(1f.DiagramPercent())
                }
            };
        }

        public static ValveIndicator CreateEqualizingLeftMeasurements() {
            return new ValveIndicator() {
                HasCircle = true,
                Points = new TankDiagramPoint[] {
                    new TankDiagramPoint(0.06f.TankPercent(), EqualizingOverflowY),
                    TankDiagramPoint.NewY(0.05f.DiagramPercent()),
                    TankDiagramPoint.NewX(0.05f.DiagramPercent()),
                    TankDiagramPoint.NewY(0f.DiagramPercent())
                }
            };
        }

        /// <summary>
        /// The shortest list: the start at 0.94 of the tank's width and EqualizingOverflowY, then a
        /// single Y step to 0f.DiagramPercent().
        /// </summary>
        public static ValveIndicator CreateEqualizingRightMeasurements() {
            return new ValveIndicator() {
                HasCircle = true,
                Points = new TankDiagramPoint[] {
                    new TankDiagramPoint(0.94f.TankPercent(), EqualizingOverflowY),
                    TankDiagramPoint.NewY(0f.DiagramPercent())
                }
            };
        }

        /// <summary>
        /// Shared tank height for the equalizing and production indicators. As a static field, it
        /// is set before any of the methods above runs.
        /// </summary>
        static TankDiagramUnit EqualizingOverflowY = 4.TankInchesFromTop();
    }
}
