using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace SelveVia.ViewModels
{
    /// <summary>
    /// The documents of the sending screen, sent in list order (so what must be sent first comes
    /// earlier in the list). OK shows once sending is over and nothing is being sent again.
    /// </summary>
    public class MultipleDocumentSubmissionViewModel : ViewModel
    {
        private bool isSendingAll;

        public ObservableCollection<DocumentSubmissionViewModel> Documents { get; } = new ObservableCollection<DocumentSubmissionViewModel>();

        private bool HasFinishedSending
        {
            get => Get<bool>();
            set => Set(value);
        }

        [DependsOn(nameof(HasFinishedSending))]
        public bool IsOkButtonVisible => HasFinishedSending && !Documents.Any(item => item.Status == DocumentSubmissionStatus.Sending);

        public MultipleDocumentSubmissionViewModel()
        {
            Documents.CollectionChanged += HandleDocumentsChanged;
        }

        /// <summary>
        /// Sends every document not yet sent, one after the other; a document whose prerequisite
        /// failed is held.
        /// </summary>
        public async Task BeginSending()
        {
            isSendingAll = true;
            try
            {
                foreach (var document in Documents.ToList())
                {
                    if (!document.IsDone)
                    {
                        await document.Send();
                    }
                }
            }
            finally
            {
                isSendingAll = false;
            }

            HasFinishedSending = true;
        }

        private void HandleDocumentsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (DocumentSubmissionViewModel document in e.NewItems ?? new DocumentSubmissionViewModel[0])
            {
                document.PropertyChanged += HandleDocumentPropertyChanged;
            }

            foreach (DocumentSubmissionViewModel document in e.OldItems ?? new DocumentSubmissionViewModel[0])
            {
                document.PropertyChanged -= HandleDocumentPropertyChanged;
            }
        }

        /// <summary>
        /// Once a document is sent again after a failure, the documents held on it are sent.
        /// </summary>
        private async void HandleDocumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(DocumentSubmissionViewModel.Status))
            {
                return;
            }

            NotifyPropertyChanged(nameof(IsOkButtonVisible));

            var document = (DocumentSubmissionViewModel)sender;
            if (!isSendingAll && document.Status == DocumentSubmissionStatus.Succeeded)
            {
                foreach (var heldDocument in Documents.Where(item => item.MustBeSentFirst == document && item.Status == DocumentSubmissionStatus.Hold).ToList())
                {
                    await heldDocument.Send();
                }
            }
        }

        protected override void AddValidationRules()
        {
        }
    }
}
