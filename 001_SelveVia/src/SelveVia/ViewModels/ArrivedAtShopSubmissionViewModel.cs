/*
 * Turns the progress of submitting an arrived-at-shop time for a water ticket into label text, a
 * status message and a status icon for the view. The status, the save-failure flag and whether the
 * ticket went out before the arrival was added are all set from outside. The derived strings and
 * image are computed from them on each read, and DependsOn attributes name the inputs each one
 * reads. No validation rules are registered.
 */
using SelveVia.Content;
using SelveVia.Dto.Enums;
using SelveVia.Interfaces;
using SelveVia.Models;
using Xamarin.Forms;

namespace SelveVia.ViewModels
{
    public class ArrivedAtShopSubmissionViewModel : ViewModel
    {
        public DocumentSubmissionStatus ArrivedAtShopSubmissionStatus
        {
            get => Get<DocumentSubmissionStatus>();
            set => Set(value);
        }

        public WaterTicketModel Ticket
        {
            get => Get<WaterTicketModel>();
            set => Set(value);
        }

        public bool FailedToSaveArrivedAtShop
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool TicketWasSentBeforeAddingArrival
        {
            get => Get<bool>();
            set => Set(value);
        }

        /// <summary>
        /// Once the ticket has already been sent, only the arrival is being submitted, so the label
        /// names just that. Otherwise it names both.
        /// </summary>
        [DependsOn(nameof(TicketWasSentBeforeAddingArrival))]
        public string SubmissionStatusLabelText => TicketWasSentBeforeAddingArrival ? "Arrived At Shop" : "Ticket and Arrived At Shop";

        /// <summary>
        /// A Failed status splits three ways: a local save failure, a send failure after the ticket
        /// was already sent, or a combined submission that was saved but not sent. Statuses not
        /// listed give null.
        /// </summary>
        [DependsOn(nameof(FailedToSaveArrivedAtShop))]
        [DependsOn(nameof(ArrivedAtShopSubmissionStatus))]
        public string ArrivedAtShopSubmissionStatusMessage
        {
            get
            {
                switch (ArrivedAtShopSubmissionStatus)
                {
                    case DocumentSubmissionStatus.NotStarted:
                        return "Saving...";
                    case DocumentSubmissionStatus.Sending:
                        return "Sending...";
                    case DocumentSubmissionStatus.Succeeded:
                        return TicketWasSentBeforeAddingArrival ? "Arrived at shop time successfully submitted." : "Ticket and Arrived At Shop time successfully submitted.";
                    case DocumentSubmissionStatus.Failed:
                        if(FailedToSaveArrivedAtShop)
                        {
                            return "Error saving Arrived At Shop time.";
                        }

                        return TicketWasSentBeforeAddingArrival ? "Arrived At Shop time failed to send. Please reconnect and try again." : "Arrived At Shop time saved but not sent.";
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// NotStarted and Sending share the hourglass icon, chosen to match the current light or
        /// dark app theme read from the options manager on each access.
        /// </summary>
        [DependsOn(nameof(ArrivedAtShopSubmissionStatus))]
        public string ArrivedAtShopSubmissionStatusImageName
        {
            get
            {
                switch (ArrivedAtShopSubmissionStatus)
                {
                    case DocumentSubmissionStatus.NotStarted:
                    case DocumentSubmissionStatus.Sending:
                        return Container.Get<IAppOptionsManager>().CurrentAppTheme == Enums.AppTheme.Light ? "hourglass_lighttheme.png" : "hourglass_darktheme.png";
                    case DocumentSubmissionStatus.Succeeded:
                        return "icon_success.png";
                    case DocumentSubmissionStatus.Failed:
                        return "icon_failure.png";
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Loads the named image through the content manager. Its dependency on the image name ties
        /// it, through that property, to status changes.
        /// </summary>
        [DependsOn(nameof(ArrivedAtShopSubmissionStatusImageName))]
        public ImageSource ArrivedAtShopSubmissionStatusImageSource => Container.Get<ContentManager>().LoadGlobal(ArrivedAtShopSubmissionStatusImageName);

        protected override void AddValidationRules()
        {
        }
    }
}
