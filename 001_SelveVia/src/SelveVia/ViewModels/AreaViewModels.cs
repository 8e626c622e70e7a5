/*
 * Collects the enums and small interfaces shared by view models: validation and comment kinds,
 * formatting options, layout positions, measurement and printing choices, and contracts for depth
 * pickers, maps and user location. Position is aliased to the Xamarin.Forms.Maps type, so
 * IMapViewModel.MapCenter is always a map position. Most enums give their first member the value
 * 0, so that member is what an unset field reads as.
 */
using System;
using Xamarin.Forms.Maps;
using Position = Xamarin.Forms.Maps.Position;

namespace SelveVia.ViewModels
{
    /// <summary>
    /// UnknownRejectedAccepted is 0, so an unset style reads as it rather than as Validation.
    /// </summary>
    public enum BswPercentageValidationStyle
    {
        UnknownRejectedAccepted = 0,
        ForceRejected = 1,
        ForceAccepted = 2,
        Validation = 3,
    }

    /// <summary>
    /// The first three members match TicketType's numbers (IxleRia 0, MeteredTicket 1, WaterTicket
    /// 2), but 3 is DeliveryTicket here and GaugerTicket in TicketType, so convert by name.
    /// </summary>
    public enum CommentParentType
    {
        IxleRia = 0,
        MeteredTicket = 1,
        WaterTicket = 2,
        DeliveryTicket = 3,
    }

    public enum CommentType
    {
        EmbeddedInTicket = 0,
        Witness = 1,
        Delivery = 2,
        RtmTankDisagreement = 3,
        Other = 4,
    }

    public enum DestinationAgreementStatus
    {
        Neither = 0,
        Agree = 1,
        Disagree = 2,
    }

    public enum DocumentSubmissionStatus
    {
        NotStarted = 0,
        Sending = 1,
        Succeeded = 2,
        Failed = 3,
        Completed = 4,
        Hold = 5
    }

    /// <summary>
    /// These are single values from 0 to 12, not bit flags; for example, Total (3) is its own
    /// option and not Tabbed (1) combined with NewLine (2).
    /// </summary>
    public enum FormattingOptions
    {
        None = 0,
        Tabbed = 1,
        NewLine = 2,
        Total = 3,
        SingleEntry = 4,
        SingleEntryWhenPrinting = 5,
        SingleEntryPrintExclusive = 6,
        BoldSingleEntryPrintExclusive = 7,
        Inline = 8,
        Hyperlink = 9,
        TabbedSingleEntryWhenPrinting = 10,
        SpecialFormatWhenPrinting = 11,
        Separator = 12
    }

    public enum HorizontalLocation
    {
        Left = 0,
        Center = 1,
        Right = 2
    }

    /// <summary>
    /// Depth picker contract with feet, inch and inch-fraction selection indices, a settable change
    /// callback and an optional NA toggle.
    /// </summary>
    public interface IDepthViewModel
    {
        /// <summary>
        /// Returns the three available ranges through out parameters rather than a result object.
        /// </summary>
        void GetAvailableValues(out int feet, out int inches, out int fractionInches);      
        /// <summary>
        /// The half-inch variant returns a maximum feet count plus a decimal inches-as-feet value
        /// instead of separate fraction values.
        /// </summary>
        void GetAvailableValuesHalfInchResolution(out int maxFeet, out decimal maxInchesAsFeet);        
        Action AnyDepthIndexChanged { get; set; }
        int SelectedFeetIndex { get; }
        int SelectedInchesIndex { get; }
        int SelectedFractionInchesIndex { get; }
        int IncrementDenominator { get; }
        string NaLabelText { get; }
        bool ShowNaToggle { get; }
        bool DepthIsNa { get; }
    }

    /// <summary>
    /// The pin coordinates are nullable decimals, while MapCenter is a Maps Position holding
    /// doubles, so moving between them needs a conversion.
    /// </summary>
    public interface IMapViewModel
    {
        Position MapCenter { get; }
        double MapDisplayRadius { get; }
        bool ShowMap { get; }
        bool ShowUser { get; }
        MapType CurrentMapType { get; set; }
        decimal? PinLat { get; }
        decimal? PinLon { get; }
        string CannotNavigateMessage { get; }
    }

    /// <summary>
    /// User location state in which latitude and longitude are nullable and the obtaining and error
    /// flags are settable by callers.
    /// </summary>
    public interface IUserLatLong
    {
        bool IsObtainingUserLatLon { get; set; }
        decimal? UserLatitude { get; set; }
        decimal? UserLongitude { get; set; }
        string UserLatLongDisplay { get; }
        bool ShowUserLatLong { get; }
        bool HadErrorGettingLatLong { get; set; }
        bool HasSavedLatLong { get; }
    }

    public enum LoadingOrDelivering
    {
        Loading = 0,
        Delivering = 1
    }

    /// <summary>
    /// CompareToLoggedInUsernamePass takes the implicit value 1.
    /// </summary>
    public enum LoginBehavior
    {
        PerformFullLogin = 0,
        CompareToLoggedInUsernamePass,
    }

    public enum MeasurementResolution
    {
        HalfInch = 0,
        QuarterOrEighthInch = 1
    }

    public enum ObsBswViewMode
    {
        AllValues = 0, // Obs AND BSW
        BswValuesOnly = 1, // ONLY BSW (Saved as Obs)
        ObservedValuesOnly = 2, // ONLY SG and Temp (No BSW entered)
        UiForTank = 3
    }

    /// <summary>
    /// Same numbers as IxleRia.ViewModels.OpenOrClose; the two are distinct types and need a cast
    /// to convert.
    /// </summary>
    public enum OpenOrClose
    {
        Open = 0,
        Close = 1
    }

    /// <summary>
    /// The values are indexes, not widths: Two is 0, Three is 1 and Four is 2, so casting to int
    /// does not give inches.
    /// </summary>
    public enum PrinterInches
    {
        Two = 0,
        Three = 1,
        Four = 2
    }

    public enum StartOrEnd
    {
        Start = 0,
        End = 1
    }

    public enum TicketPrintLayout
    {
        Ticket = 0,
        Receipt = 1
    }

    public enum VerticalLocation
    {
        Top = 0,
        Middle = 1,
        Bottom = 2
    }

    public enum WaterOrOil
    {
        Water = 0,
        Oil = 1
    }

    public enum WellOrUser
    {
        Well = 0,
        User = 1,
    }

    public enum WellTankSelectionMode
    {
        SearchWellTank = 0,
        ScanBarcode = 1,
        ByLocation = 2
    }
}
