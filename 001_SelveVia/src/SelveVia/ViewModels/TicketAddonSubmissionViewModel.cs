/*
 * Tracks how the delivery ticket's image upload went after submission.
 * `HandleImageSubmissionComplete` stores the response and `ResetImageSubmission` clears it.
 * `ImagesSubmissionStatus` combines that response with the `AnyImageSucceeded` and
 * `AnyImageFailed` flags, which callers set separately. The message, icon and resubmit button all
 * derive from that status, so both methods raise those change notices by name.
 */
using SelveVia.ErrorHandling;
using SelveVia.Managers;
using SelveVia.Interfaces;
using SelveVia.Models;
using System;
using SelveVia.Enums;

namespace SelveVia.ViewModels
{
    public class TicketAddonSubmissionViewModel : ViewModel
    {
        public DeliveryTicketModel DeliveryTicket { get; set; }

        public string Message
        {
            get => Get<string>();
            set { Set(value); }
        }

        public enum ImageSubmissionStatusValues
        {
            /// <summary>
            /// No request was made to send the images
            /// </summary>
            Waiting,

            /// <summary> Images were fully successful in sending </summary>
            AllSucceeded,

            /// <summary> Attempted to send an image but at least one failed </summary>
            SomeFailed,

            /// <summary> Images failed entirely </summary>
            Failed,
        }

        public ImageSubmissionStatusValues ImagesSubmissionStatus
        {
            get
            {
                // No stored response means no send has finished yet (or it was reset).
                if (TicketImageResponse == null)
                {
                    return ImageSubmissionStatusValues.Waiting;
                }
                else if (TicketImageResponse.Succeeded)
                {
                    return ImageSubmissionStatusValues.AllSucceeded;
                }
                else
                {
                    // Partial failure needs both flags set; a failed response with only one flag,
                    // or neither, counts as a full failure.
                    if (AnyImageSucceeded && AnyImageFailed)
                    {
                        return ImageSubmissionStatusValues.SomeFailed;
                    }

                    return ImageSubmissionStatusValues.Failed;
                }
            }
        }

        public string ImageMessage
        {
            get
            {
                switch (ImagesSubmissionStatus)
                {
                    case ImageSubmissionStatusValues.Waiting:
                        return Strings.Get("T_TicketImagesWaitingToSend_TicketImages");
                    case ImageSubmissionStatusValues.SomeFailed:
                    case ImageSubmissionStatusValues.AllSucceeded:
                    case ImageSubmissionStatusValues.Failed:
                        // Every state after sending shows the same sent-count text taken from the
                        // ticket's images.
                        return GetTicketImagesSentStatus(DeliveryTicket);
                    default:
                        throw new NotImplementedException($"{ImagesSubmissionStatus} not supported");
                }
            }
        }

        private string GetTicketImagesSentStatus(DeliveryTicketModel deliveryTicket)
        {
            // A ticket with no images gets a single space rather than a count.
            var imageSentStatus = " ";
            if (deliveryTicket.AssociatedImages.Count > 0)
            {
                var sentCount = 0;
                foreach (var i in deliveryTicket.AssociatedImages)
                {
                    if (i.IsSent)
                        sentCount++;
                }
                // Example: three images with two marked `IsSent` formats the text with 2 and 3.
                imageSentStatus = Strings.Format("T_NumberOfImagesSentSuccessfully_TicketImages", sentCount, deliveryTicket.AssociatedImages.Count);
            }
            return imageSentStatus;
        }

        /// <summary>
        /// A null ticket makes the count null, and the comparison then gives false.
        /// </summary>
        public bool ShowImageStatus => DeliveryTicket?.AssociatedImages.Count > 0;

        public bool AnyImageFailed
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool AnyImageSucceeded
        {
            get => Get<bool>();
            set => Set(value);
        }

        /// <summary>
        /// Private, so the status can change only through `HandleImageSubmissionComplete` and
        /// `ResetImageSubmission`.
        /// </summary>
        private GeneralResponse TicketImageResponse
        {
            get => Get<GeneralResponse>();
            set => Set(value);
        }

        [DependsOn(nameof(ImageIconFileName))]
        public Xamarin.Forms.ImageSource ImageIconFile => Container
            .Get<SelveVia.Content.ContentManager>()
            .LoadGlobal(ImageIconFileName);

        [DependsOn(nameof(ImagesSubmissionStatus))]
        public string ImageIconFileName
        {
            get
            {
                switch (ImagesSubmissionStatus)
                {
                    case ImageSubmissionStatusValues.Waiting:
                        // Only the waiting hourglass depends on the app theme; the result icons
                        // are the same in both themes.
                        if (Container.Get<IAppOptionsManager>().CurrentAppTheme != AppTheme.Dark)
                            return "hourglass_lighttheme.png";
                        else
                            return "hourglass_darktheme.png";
                    case ImageSubmissionStatusValues.AllSucceeded:
                        return "icon_success.png";
                    case ImageSubmissionStatusValues.SomeFailed:
                        // Partial and total failure share one icon; the message text tells them
                        // apart by count.
                        return "icon_failure.png";
                    case ImageSubmissionStatusValues.Failed:
                        return "icon_failure.png";
                    default:
                        throw new NotImplementedException($"{ImagesSubmissionStatus} not supported");
                }
            }
        }

        /// <summary> Tells the page whether or not the main ticket was sent </summary>
        public bool DeliveryTicketSent
        {
            get => Get<bool>();
            set => Set(value);
        }

        [DependsOn(nameof(DeliveryTicketSent))]
        public bool ShowImageResubmitButton => (ImagesSubmissionStatus == ImageSubmissionStatusValues.Failed && DeliveryTicketSent)
            || (ImagesSubmissionStatus == ImageSubmissionStatusValues.SomeFailed && DeliveryTicketSent);

        public void ResetImageSubmission()
        {
            TicketImageResponse = null;
            // `ImageMessage` and `ImageIconFile` read the response only through the status, so
            // their change notices are raised here by name.
            NotifyPropertyChanged(nameof(ImageMessage));
            NotifyPropertyChanged(nameof(ImageIconFile));
        }

        public void HandleImageSubmissionComplete(GeneralResponse imageResponse)
        {
            // The response is stored before the notices fire, so the bound values read the new
            // status.
            TicketImageResponse = imageResponse;

            NotifyPropertyChanged(nameof(ShowImageResubmitButton));
            NotifyPropertyChanged(nameof(ImageMessage));
            NotifyPropertyChanged(nameof(ImageIconFile));
        }

        protected override void AddValidationRules()
        {

        }
    }
}
