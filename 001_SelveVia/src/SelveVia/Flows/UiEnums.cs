/*
 * Flow enums for visit kind, load-request agreement and seal/height page layout; the first member
 * of each is zero and the default.
 */
namespace SelveVia.Flows
{
    public enum PageVisit
    {
        First,
        Edit
    }

    public enum Visit
    {
        FirstThroughRegularFlow,
        ReviewEdit
    }
    public enum LoadRequestAgreementStatus
    {
        AgreedWithLoadReqest,
        DisagreedWithLoadRequest
    }

    public enum SealsHeightCombinedFlowMode
    {
        SealsOnly,
        SealsAndHeightOnePage,
        SealsAndHeightSeparatePages
    }
}
