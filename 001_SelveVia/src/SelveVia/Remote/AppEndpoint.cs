namespace SelveVia.Remote
{
    /// <summary>
    /// An unset field defaults to IxleRiaMobile (0).
    /// </summary>
    public enum AppEndpoint
    {
        IxleRiaMobile = 0,
        Water = 1,
        Gauger = 2,
        Pumper = 3,
        Common = 4,
    }
}
