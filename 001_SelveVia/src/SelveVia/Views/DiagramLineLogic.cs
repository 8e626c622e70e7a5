/*
 * Draws an axis-aligned connector from (X1,Y1) to (X2,Y2) on an AbsoluteLayout, using one black
 * BoxView per straight segment and an optional circle image centred on the end point. The caller
 * sets the layout and coordinates, calls CreateVisuals once to add the pieces, and calls
 * UpdateLinePositions to size and place them whenever the coordinates change. RemoveFromParent
 * takes the pieces and circle back out of the layout. A start and end at the same Y throw
 * NotSupportedException.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace SelveVia.Views
{
    public class DiagramLineLogic
    {
        /// <summary>
        /// The shortest horizontal run leaving the start before the line may turn vertical.
        /// </summary>
        private const double MinLineLength = 9;
        private const double LineWidth = 2;

        public AbsoluteLayout AbsoluteLayout { get; set; }
        public double X1 { get; set; }
        public double Y1 { get; set; }
        public double X2 { get; set; }
        public double Y2 { get; set; }
        public Direction StartingDirection { get; set; }
        public bool ShouldDisplayCircle { get; set; }

        private List<BoxView> linePieces;
        private Image circleImage;

        /// <summary>
        /// Adds the pieces but does not place them; their bounds are set only by
        /// UpdateLinePositions.
        /// </summary>
        public void CreateVisuals()
        {
            List<Point> points = GetLinePoints();

            linePieces = new List<BoxView>();
            // There is one piece per segment, so one fewer than the number of points, which gives
            // 2 or 3 pieces. Later position updates add or remove pieces when the number of
            // points changes.
            for (int i = 0, count = points.Count - 1; i < count; i++)
            {
                AddLinePiece();
            }

            if (ShouldDisplayCircle)
            {
                circleImage = new Image();
                circleImage.Source = ImageSource.FromResource("SelveVia.Resources.embedded.TankVolumeCutoutDiagram.ValveCircle.png");
                circleImage.SizeChanged += HandleCircleSizeChanged;

                AbsoluteLayout.Children.Add(circleImage);
            }
        }

        private void AddLinePiece()
        {
            var boxView = new BoxView();
            boxView.Color = Color.Black;

            linePieces.Add(boxView);

            AbsoluteLayout.Children.Add(boxView);
        }

        /// <summary>
        /// Centres the circle on (X2,Y2) using its measured size, which is known only once the
        /// image has been sized.
        /// </summary>
        private void HandleCircleSizeChanged(object sender, System.EventArgs e)
        {
            if (ShouldDisplayCircle)
            {
                var rect = new Rectangle(X2 - circleImage.Width / 2, Y2 - circleImage.Height / 2, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);
                AbsoluteLayout.SetLayoutBounds(circleImage, rect);
            }
        }

        /// <summary>
        /// Gets the points of the straight lines required to represent the diagram lines decided by the enclosing class.
        /// </summary>
        /// <returns>The line points.</returns>
        private List<Point> GetLinePoints()
        {
            var points = new List<Point>();

            // First point is the starting location
            points.Add(new Point(X1, Y1));

            if (Y2 == Y1)
            {
                throw new System.NotSupportedException("Start and end points at the same height are not supported.");
            }

            // Example with StartingDirection Right and X1 0: X2 5 is under 9, so the points are
            // (0,Y1),(9,Y1),(9,Y2),(5,Y2), giving three segments. X2 20 gives
            // (0,Y1),(20,Y1),(20,Y2), giving two segments.
            if (StartingDirection == Direction.Right)
            {
                if (X2 < X1 + MinLineLength)
                {
                    points.Add(new Point(X1 + MinLineLength, Y1));
                    points.Add(new Point(X1 + MinLineLength, Y2));
                }
                else
                {
                    points.Add(new Point(X2, Y1));
                }
            }
            else
            {
                // This mirrors the right-hand case: the line leaves leftward and needs at least
                // MinLineLength before it turns.
                if (X2 > X1 - MinLineLength)
                {
                    points.Add(new Point(X1 - MinLineLength, Y1));
                    points.Add(new Point(X1 - MinLineLength, Y2));
                }
                else
                {
                    points.Add(new Point(X2, Y1));
                }
            }

            points.Add(new Point(X2, Y2));

            return points;
        }

        public void UpdateLinePositions()
        {
            var linePoints = GetLinePoints();

            // The piece count follows the segment count, which can change between 2 and 3 as the
            // end point moves past the minimum run.
            while (linePieces.Count < linePoints.Count - 1)
            {
                AddLinePiece();
            }
            while (linePieces.Count > linePoints.Count - 1)
            {
                var extraPiece = linePieces[linePieces.Count - 1];
                linePieces.RemoveAt(linePieces.Count - 1);
                AbsoluteLayout.Children.Remove(extraPiece);
            }

            for (int i = 0; i < linePieces.Count; i++)
            {
                var linePiece = linePieces[i];

                var minX = System.Math.Min(linePoints[i].X, linePoints[i + 1].X);
                var maxX = System.Math.Max(linePoints[i].X, linePoints[i + 1].X);
                var minY = System.Math.Min(linePoints[i].Y, linePoints[i + 1].Y);
                var maxY = System.Math.Max(linePoints[i].Y, linePoints[i + 1].Y);

                // Every segment is horizontal or vertical, so equal Y values mark a horizontal
                // one.
                var isHorizontal = minY == maxY;

                // The line's thickness is centred on the segment, offsetting it by half of
                // LineWidth.
                Rectangle bounds = default(Rectangle);
                if (isHorizontal)
                {
                    bounds.Left = minX;
                    bounds.Width = maxX - minX;
                    bounds.Top = minY - LineWidth / 2;
                    bounds.Height = LineWidth;
                } else
                {
                    bounds.Top = minY;
                    bounds.Height = maxY - minY;
                    bounds.Left = minX - LineWidth / 2;
                    bounds.Width = LineWidth;
                }

                AbsoluteLayout.SetLayoutBounds(linePiece, bounds);
            }

            if (circleImage != null)
            {
                // The circle is re-centred because X2 or Y2 may have moved while its size stayed
                // the same.
                HandleCircleSizeChanged(circleImage, System.EventArgs.Empty);
            }
        }

        public void RemoveFromParent()
        {
            foreach (var linePiece in linePieces)
            {
                AbsoluteLayout.Children.Remove(linePiece);

            }
            if (circleImage != null)
            {
                AbsoluteLayout.Children.Remove(circleImage);
            }
        }
    }
}
