namespace SelveVia.Views
{
    // DIAGRAM IS WHAT WAS DRAWN AND BLOWN UP AND THEN BEING INSPECTED BY THE USER
    // TANK IS THE ACTUAL TANK... THE USER INTERACTS WITH THIS IN THE MAP... THE TANK IS THE TRUTH

    public enum MeasurementType
    {
        /// <summary>
        /// Diagram values refer to the enlarged drawing, tank values to the real tank; the tank
        /// values are the reference.
        /// </summary>
        DiagramAbsolute = 0,
        TankAbsolute = 1,
        DiagramPercentage = 2,
        TankPercentage = 3,
        TankInchesFromBottom = 4,
        TankInchesFromBottomNoPerspective = 5,
        TankInchesFromTop = 6,
        TankInchesFromTopNoPerspective = 7,
        /// <summary>
        /// Measured relative to the previous point rather than to the diagram or tank.
        /// </summary>
        LastPoint = 8,
        LastPointRelativePixels = 9
    }
}
