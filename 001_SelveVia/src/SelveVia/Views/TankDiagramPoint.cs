/*
 * Pairs two TankDiagramUnit values as a point, and NewX and NewY set only one coordinate, filling
 * the other with TankDiagramUnit.Last.
 */
using System.Linq;

namespace SelveVia.Views
{
    public struct TankDiagramPoint
    {
        /// <summary>
        /// Public writable fields on a struct mean changing a copy leaves the original unchanged.
        /// </summary>
        public TankDiagramUnit X;
        public TankDiagramUnit Y;

        public TankDiagramPoint(TankDiagramUnit x, TankDiagramUnit y)
        {
            X = x;
            Y = y;
        }

        public static TankDiagramPoint NewX(TankDiagramUnit x)
        {
            return new TankDiagramPoint(x, TankDiagramUnit.Last);
        }

        public static TankDiagramPoint NewY(TankDiagramUnit y)
        {
            return new TankDiagramPoint(TankDiagramUnit.Last, y);
        }
    }
}
