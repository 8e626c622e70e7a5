/*
 * Seal record states numbered 0 to 6; OpenProducer is zero, so it is the default.
 */
namespace SelveVia.Dto
{
    public enum SealRecordStatuses
    {
        OpenProducer = 0,
        ClosedProducer = 1,
        ReopenProducer = 2,
        ExistingTrucker = 3,
        NewTrucker = 4,
        ObservedTrucker = 5,
        Observed = 6
    }
}
