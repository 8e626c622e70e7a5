using System;
using System.Threading.Tasks;
using SelveVia.Content;
using SelveVia.Enums;
using SelveVia.ErrorHandling;
using SelveVia.Interfaces;
using Xamarin.Forms;

namespace SelveVia.ViewModels
{
    /// <summary>
    /// One document on the sending screen after a ticket: its title and details, its send status
    /// with an icon, and a try-again button after a failed send. A document whose MustBeSentFirst
    /// has not been sent is held rather than sent.
    /// </summary>
    public class DocumentSubmissionViewModel : ViewModel
    {
        public object BackingDocument { get; set; }

        public DocumentSubmissionViewModel MustBeSentFirst { get; set; }

        public Func<Task<GeneralNetworkResponse>> SendingFunc { get; set; }

        public Func<string> GetDocumentTitleFunc { get; set; }

        public Func<string> GetDocumentDetailsFunc { get; set; }

        /// <summary>
        /// The hourglass of a document waiting to be sent, drawn for the current theme.
        /// </summary>
        public static string HourglassImageName => Container.Get<IAppOptionsManager>().CurrentAppTheme == AppTheme.Light ? "hourglass_lighttheme.png" : "hourglass_darktheme.png";

        /// <summary>
        /// The response of the latest send, null until one was made.
        /// </summary>
        public GeneralNetworkResponse GeneralNetworkResponse
        {
            get => Get<GeneralNetworkResponse>();
            set => Set(value);
        }

        public DocumentSubmissionStatus Status
        {
            get => Get<DocumentSubmissionStatus>();
            set => Set(value);
        }

        /// <summary>
        /// Sent now or before this screen was shown.
        /// </summary>
        internal bool IsDone => Status == DocumentSubmissionStatus.Succeeded || Status == DocumentSubmissionStatus.Completed;

        [DependsOn(nameof(Status))]
        [DependsOn(nameof(GeneralNetworkResponse))]
        public string TopText => GetDocumentTitleFunc?.Invoke();

        [DependsOn(nameof(Status))]
        [DependsOn(nameof(GeneralNetworkResponse))]
        public string BottomText => GetDocumentDetailsFunc?.Invoke();

        [DependsOn(nameof(Status))]
        public string StatusImageName
        {
            get
            {
                switch (Status)
                {
                    case DocumentSubmissionStatus.Succeeded:
                    case DocumentSubmissionStatus.Completed:
                        return "icon_sent.png";
                    case DocumentSubmissionStatus.Failed:
                        return "icon_failure.png";
                    case DocumentSubmissionStatus.Sending:
                        return "Refresh.png";
                    default:
                        return HourglassImageName;
                }
            }
        }

        [DependsOn(nameof(StatusImageName))]
        public ImageSource StatusImage => Container.Get<ContentManager>().LoadGlobal(StatusImageName);

        [DependsOn(nameof(Status))]
        public bool IsActivityIndicatorVisible => Status == DocumentSubmissionStatus.Sending;

        [DependsOn(nameof(Status))]
        [DependsOn(nameof(GeneralNetworkResponse))]
        public string ErrorMessage => Status == DocumentSubmissionStatus.Failed ? GeneralNetworkResponse?.Message : null;

        [DependsOn(nameof(Status))]
        public bool IsSendAgainButtonVisible => Status == DocumentSubmissionStatus.Failed;

        /// <summary>
        /// Sends this document again, and only this one.
        /// </summary>
        public Task HandleTryAgainClicked()
        {
            return Send();
        }

        /// <summary>
        /// Holds the document while what must be sent first is not sent; otherwise sends it and
        /// keeps the response. A send that throws counts as a failed attempt.
        /// </summary>
        internal async Task Send()
        {
            if (MustBeSentFirst?.IsDone == false)
            {
                Status = DocumentSubmissionStatus.Hold;
                return;
            }

            Status = DocumentSubmissionStatus.Sending;

            GeneralNetworkResponse response;
            try
            {
                response = await SendingFunc();
            }
            catch (Exception e)
            {
                response = GeneralNetworkResponse.UnsuccessfulAttempt;
                response.Message = e.Message;
            }

            GeneralNetworkResponse = response;
            Status = response?.Succeeded == true ? DocumentSubmissionStatus.Succeeded : DocumentSubmissionStatus.Failed;
        }

        protected override void AddValidationRules()
        {
        }
    }
}
