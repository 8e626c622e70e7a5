namespace SelveVia.Flows
{
    /// <summary>
    /// How an EditHeightColorCutFlow ended, for the flow that started it.
    /// </summary>
    public class EditHeightFlowResult
    {
        public enum AfterFlowAction
        {
            /// <summary>
            /// The flow has not reached its last page yet.
            /// </summary>
            None,
            /// <summary>
            /// The driver went past the last page; the starting flow moves on.
            /// </summary>
            Continue
        }

        public AfterFlowAction FinishAction { get; set; }
    }
}
