namespace SelveVia.Interfaces
{
    /// <summary>
    /// Decimal properties help with many bug fixes tied to double or float issues for locality down to 2 decimal places around the world
    /// </summary>
    public interface ITankHeightValues
    {
        /// <summary>
        /// Heights in inches; null means the value has not been entered yet.
        /// </summary>
        decimal? OpeningTankHeightInches { get; set; }
        decimal? ClosingTankHeightInches { get; set; }
        decimal? OpeningColorCutHeightInches { get; set; }
        decimal? ClosingColorCutHeightInches { get; set; }
        /// <summary>
        /// Null until a tank is chosen.
        /// </summary>
        int? TankId { get; }
        /// <summary>
        /// Time zone id for the ticket's times.
        /// </summary>
        int TimeZoneId { get; }
    }
}
