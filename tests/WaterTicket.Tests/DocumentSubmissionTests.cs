/*
 * Checks how MultipleDocumentSubmissionViewModel sends its documents when some must wait for
 * others. CountingDocument wraps a DocumentSubmissionViewModel whose SendingFunc counts its calls
 * and answers according to a Succeeds flag that a test can change between sends. MustBeSentFirst
 * links a document to the one it waits on. The tests cover a failed document holding back its
 * dependants, Try Again resending the failed document and then what it held, and when the OK
 * button shows.
 */
using System.Threading.Tasks;
using SelveVia.ErrorHandling;
using SelveVia.ViewModels;
using Xunit;

namespace WaterTicket.Tests
{
    public class DocumentSubmissionTests
    {
        /// <summary>
        /// The fields are public so a test can read Sends and change Succeeds after the view model
        /// has been built.
        /// </summary>
        class CountingDocument
        {
            public int Sends;
            public bool Succeeds;
            public DocumentSubmissionViewModel ViewModel;

            public CountingDocument(bool succeeds, DocumentSubmissionViewModel mustBeSentFirst = null)
            {
                Succeeds = succeeds;
                ViewModel = new DocumentSubmissionViewModel
                {
                    MustBeSentFirst = mustBeSentFirst,
                    SendingFunc = () =>
                    {
                        Sends++;
                        // The lambda reads Succeeds at each call, not at construction, so changing
                        // the flag changes the next answer.
                        return Task.FromResult(Succeeds ? GeneralNetworkResponse.SuccessfulAttempt : GeneralNetworkResponse.UnsuccessfulAttempt);
                    },
                };
            }
        }

        [Fact]
        public async Task ADocumentWhosePrerequisiteFailedIsHeldAndNotSent()
        {
            var ticket = new CountingDocument(false);
            // The image waits on the ticket, which always fails on this first pass.
            var image = new CountingDocument(true, ticket.ViewModel);
            var screen = new MultipleDocumentSubmissionViewModel();
            screen.Documents.Add(ticket.ViewModel);
            screen.Documents.Add(image.ViewModel);

            await screen.BeginSending();

            Assert.Equal(DocumentSubmissionStatus.Failed, ticket.ViewModel.Status);
            Assert.True(ticket.ViewModel.IsSendAgainButtonVisible);
            Assert.Equal(DocumentSubmissionStatus.Hold, image.ViewModel.Status);
            // The image was held, so its SendingFunc never ran.
            Assert.Equal(0, image.Sends);
        }

        [Fact]
        public async Task TryAgainResendsOnlyTheFailedOneAndThenWhatWasHeldOnIt()
        {
            var parent = new CountingDocument(true);
            var parentAlreadySent = new CountingDocument(true);
            // A document already Completed before sending starts must be skipped, which the final
            // Sends of 0 checks.
            parentAlreadySent.ViewModel.Status = DocumentSubmissionStatus.Completed;
            // Chain: parent, then the failing ticket, then the image that waits on the ticket.
            var ticket = new CountingDocument(false, parent.ViewModel);
            var image = new CountingDocument(true, ticket.ViewModel);
            var screen = new MultipleDocumentSubmissionViewModel();
            screen.Documents.Add(parentAlreadySent.ViewModel);
            screen.Documents.Add(parent.ViewModel);
            screen.Documents.Add(ticket.ViewModel);
            screen.Documents.Add(image.ViewModel);

            await screen.BeginSending();
            // The ticket succeeds only from now on, and the retry starts from the ticket itself,
            // not from the screen.
            ticket.Succeeds = true;
            await ticket.ViewModel.HandleTryAgainClicked();

            Assert.Equal(0, parentAlreadySent.Sends);
            // Counts traced: parent sent once on the first pass; ticket sent twice, failing and
            // then succeeding; image sent once, only after the retry, having been held on the
            // first pass.
            Assert.Equal(1, parent.Sends);
            Assert.Equal(2, ticket.Sends);
            Assert.Equal(1, image.Sends);
            Assert.Equal(DocumentSubmissionStatus.Succeeded, ticket.ViewModel.Status);
            Assert.Equal(DocumentSubmissionStatus.Succeeded, image.ViewModel.Status);
        }

        [Fact]
        public async Task OkShowsOnceAllDocumentsAreDone()
        {
            // The TaskCompletionSource keeps the send open, so the test can check the state while
            // it is still in flight.
            var sending = new TaskCompletionSource<GeneralNetworkResponse>();
            var ticket = new DocumentSubmissionViewModel { SendingFunc = () => sending.Task };
            var screen = new MultipleDocumentSubmissionViewModel();
            screen.Documents.Add(ticket);
            Assert.False(screen.IsOkButtonVisible);

            // Not awaited, so the Sending status and the hidden OK button can be checked while the
            // send is still pending.
            var beginSending = screen.BeginSending();
            Assert.Equal(DocumentSubmissionStatus.Sending, ticket.Status);
            Assert.False(screen.IsOkButtonVisible);

            // A failed send still counts as done, so OK shows afterwards.
            sending.SetResult(GeneralNetworkResponse.UnsuccessfulAttempt);
            await beginSending;
            Assert.True(screen.IsOkButtonVisible);

            // SendingFunc captures the variable, not the task, so the retry waits on this new
            // source.
            sending = new TaskCompletionSource<GeneralNetworkResponse>();
            var retry = ticket.HandleTryAgainClicked();
            // OK hides again while the retry is in flight.
            Assert.False(screen.IsOkButtonVisible);
            sending.SetResult(GeneralNetworkResponse.SuccessfulAttempt);
            await retry;
            Assert.True(screen.IsOkButtonVisible);
        }
    }
}
