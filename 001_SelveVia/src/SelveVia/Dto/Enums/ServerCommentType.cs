namespace SelveVia.Dto.Enums
{
    /// <summary>
    /// This is the type of comment
    /// Please make sure to update EvenType in script loader to match these values and types
    /// </summary>
    public enum ServerCommentType
    {
        /// <summary>
        /// Values are explicit and contiguous from 0 to 17, so the next new type would be 18.
        /// </summary>
        Unknown = 0,
        Lease = 1,
        Producer = 2,
        Marketer = 3,
        TruckingCompany = 4,
        Delivery = 5, // this comment type is used for Arrive time events
        Rejected = 6,
        Pumper = 7,
        Witness = 8,
        Correction = 9,
        Location = 10,
        DeliveryTicket = 11,
        LoadRequest = 12,
        Void = 13,
        ManualEntry = 14,
        Disagreement = 15,
        TankDisagreement = 16,
        Water = 17
    }
}
