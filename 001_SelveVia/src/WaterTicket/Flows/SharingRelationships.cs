/*
 * Sharing relationship choices; Any is 0, so an unset value reads as Any.
 */
namespace WaterTicket.Flows
{
    public enum SharingRelationships
    {
        Any = 0,
        SharedByProducer = 1,
        SharedByMarketer = 2
    }
}
