/*
 * Tracks progress of a long operation for listeners. Changing CompletedSteps or CustomMessage
 * raises StepsUpdated only when the value actually differs. NotifyFinished copies a
 * GeneralResponse into an AsyncOperationResponse and raises Finished at most once. Once
 * StopRequested is set, by RequestStop or by finishing, step changes no longer notify, while
 * message changes still do.
 */
using SelveVia.ErrorHandling;
using SelveVia.Interfaces;
using System;

namespace SelveVia.Forms
{
    [Obsolete("Please stop using AsyncOperation and use Async/Await instead")]
    public class AsyncOperation
    {
        public bool HasFinished { get; private set; }
        public bool StopRequested { get; private set; }

        private DateTime startTimeUtc;
        /// <summary>
        /// Set only by RequestStop, and reported as StoppedManually so that listeners can tell a
        /// requested stop from a normal finish.
        /// </summary>
        private bool stoppedManually;

        public event Action StepsUpdated;
        public event Action<AsyncOperationResponse> Finished;

        public int TotalSteps { get; set; } = 0;
        int completedSteps = 0;
        public int CompletedSteps
        {
            get
            {
                return this.completedSteps;
            }
            set
            {
                if (this.completedSteps != value)
                {
                    this.completedSteps = value;
                    // Step events are suppressed after a stop or finish; the new value is still
                    // stored.
                    if (StopRequested == false)
                    {
                        StepsUpdated?.Invoke();
                    }
                }
            }
        }

        string customMessage;
        public string CustomMessage
        {
            get
            {
                return this.customMessage;
            }
            set
            {
                if (this.customMessage != value)
                {
                    this.customMessage = value;
                    StepsUpdated?.Invoke();
                }
            }
        }

        public void RequestStop()
        {
            StopRequested = true;
            stoppedManually = true;
        }

        public void NotifyFinished(GeneralResponse response)
        {
            // A repeated call is tracked and ignored, so Finished fires at most once.
            if (HasFinished)
            {
                Container.Get<Interfaces.IMetricReporting>().Track("NotifyFinished() - NotifyFinished has already been raised");
                return;
            }

            this.StopRequested = true;
            this.HasFinished = true;
            var completeArgs = new AsyncOperationResponse();
            completeArgs.StoppedManually = stoppedManually;
            completeArgs.StepsCompleted = this.CompletedSteps;
            completeArgs.Succeeded = response.Succeeded;
            completeArgs.ContextualId = response.ContextualId;
            completeArgs.Identifier = response.Identifier;
            completeArgs.Message = response.Message;


            Finished?.Invoke(completeArgs);
        }

        public AsyncOperation()
        {
            this.startTimeUtc = DateTime.UtcNow;
        }

        /// <summary>
        /// Returns the label, a space, then the elapsed TimeSpan. For example, "Sync" after 90.5
        /// seconds gives "Sync 00:01:30.5000000". A null label leaves just a leading space.
        /// </summary>
        public string GetTimeFromStart(string label = null)
        {
            var diff = DateTime.UtcNow - this.startTimeUtc;
            return label + " " + diff.ToString();
        }

    }
}
