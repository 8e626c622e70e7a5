/*
 * Network response for an operation that can be cancelled, with obsolete fields for manual stop
 * requests and step counts.
 */
using System;


namespace SelveVia.ErrorHandling
{
    public class AsyncOperationResponse : GeneralNetworkResponse
    {

        public bool WasOperationCancelled { get; set; }

        [Obsolete("Please stop using AsyncOperation and use Async/Await instead")]
        public bool StoppedManually { get; set; }

        [Obsolete("Please stop using AsyncOperation and use Async/Await instead")]
        public int StepsCompleted { get; set; }

        public override string ToString()
        {
            // The text label StopRequested shows the StoppedManually value, and
            // WasOperationCancelled is not included in the output.
            return string.Format("[AsyncOperationResponse: StopRequested= {0}, StepsCompleted= {1} Succeeded={2}, Message={3}]", StoppedManually, StepsCompleted, Succeeded, Message);
        }

    }

}
