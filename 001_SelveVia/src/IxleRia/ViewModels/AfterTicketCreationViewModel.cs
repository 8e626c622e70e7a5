/*
 * Tracks and displays the outcome of sending a newly created ticket, its additional freight
 * charges and its images. Callers set Ticket (and optionally ParentTicket) and
 * DoesUserWantToSubmit, then report results through HandleSubmissionComplete or
 * HandleImageSubmissionComplete. The stored responses decide SubmissionStatus and
 * ImagesSubmissionStatus, and the message text, icon file names and resubmit-button flags are all
 * derived from those two statuses. ResetSubmission and ResetImageSubmission clear the responses so
 * the statuses drop back to Waiting before a retry. Some derived values declare DependsOn
 * attributes, while the image-status chain and the add-on button texts are refreshed through
 * explicit NotifyPropertyChanged calls.
 */
using SelveVia.Enums;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.Models.Enums;
using System;
using System.Linq;
using Xamarin.Forms;
using SelveVia.Interfaces;
using Container = SelveVia.Container;
using SelveVia.Content;
using SelveVia.ErrorHandling;
using SelveVia.ViewModels;

namespace IxleRia.ViewModels
{
    public class AfterTicketCreationViewModel : ViewModel
    {
        /// <summary>
        /// Plain backing field rather than a Get/Set value, so SubmissionStatus reads it directly
        /// and only the DoesUserWantToSubmit setter raises notifications for it.
        /// </summary>
        bool doesUserWantToSubmit;
        /// <summary>
        /// Stays null until HandleSubmissionComplete runs; while the user wants to submit, null is
        /// what makes SubmissionStatus report Waiting.
        /// </summary>
        GeneralResponse TicketSubmissionResponse { get { return Get<GeneralResponse>(); } set { Set(value); } }
        /// <summary>
        /// A null value counts as "not failed" in Message and IconFileName, so a ticket with no
        /// freight-charge response can still show success.
        /// </summary>
        GeneralResponse AdditionalFreightChargesResponse { get { return Get<GeneralResponse>(); } set { Set(value); } }
        /// <summary>
        /// Null means the images are still Waiting; only its Succeeded flag and the two Any* flags
        /// below decide the other image states.
        /// </summary>
        GeneralResponse TicketImageResponse { get { return Get<GeneralResponse>(); } set { Set(value); } }

        /// <summary>
        /// These two flags are read only when TicketImageResponse exists and did not succeed, to
        /// tell a partial failure from a total one; nothing here sets them.
        /// </summary>
        public bool AnyImageFailed { get { return Get<bool>(); } set { Set(value); } }
        public bool AnyImageSucceeded { get { return Get<bool>(); } set { Set(value); } }

        public enum SubmissionStatusValues
        {
            NotSending,
            Waiting,
            Finished
        }

        public enum ImageSubmissionStatusValues
        {
            Waiting,
            AllSucceeded,
            SomeFailed,
            Failed
        }

        /// <summary>
        /// The user's choice is checked first, so stored responses are ignored while nothing is
        /// being sent. Only the ticket response decides Finished; the freight-charge response
        /// affects the wording and icon, not the status.
        /// </summary>
        [DependsOn(nameof(TicketSubmissionResponse)), DependsOn(nameof(AdditionalFreightChargesResponse))]
        public SubmissionStatusValues SubmissionStatus
        {
            get
            {
                if (!doesUserWantToSubmit)
                {
                    return SubmissionStatusValues.NotSending;
                }
                else if (TicketSubmissionResponse == null)
                {
                    return SubmissionStatusValues.Waiting;
                }
                else
                {
                    return SubmissionStatusValues.Finished;
                }
            }
        }

        /// <summary>
        /// Checks run in order: a missing response is Waiting regardless of the flags, a successful
        /// response wins over the flags, and SomeFailed needs both flags true. For example, a
        /// failed response with AnyImageSucceeded true but AnyImageFailed false yields Failed.
        /// </summary>
        public ImageSubmissionStatusValues ImagesSubmissionStatus
        {
            get
            {
                if (TicketImageResponse == null)
                {
                    return ImageSubmissionStatusValues.Waiting;
                }
                else if (TicketImageResponse.Succeeded)
                {
                    return ImageSubmissionStatusValues.AllSucceeded;
                }
                else if (AnyImageSucceeded && AnyImageFailed)
                {
                    return ImageSubmissionStatusValues.SomeFailed;
                }
                else
                {
                    return ImageSubmissionStatusValues.Failed;
                }
            }
        }

        /// <summary>
        /// A null response gives false because null == false is false, so the button appears only
        /// after a response that actually failed.
        /// </summary>
        [DependsOn(nameof(TicketSubmissionResponse))]
        public bool ShowResubmitButton => TicketSubmissionResponse?.Succeeded == false;

        public bool ShowImageResubmitButton
        {
            get
            {
                // Image resubmission is offered only once the ticket itself was accepted; a null
                // ticket response is treated as not succeeded, so the button stays hidden while
                // the ticket is still Waiting.
                return ImagesSubmissionStatus == ImageSubmissionStatusValues.Failed && (TicketSubmissionResponse?.Succeeded ?? false)
                        || ImagesSubmissionStatus == ImageSubmissionStatusValues.SomeFailed && (TicketSubmissionResponse?.Succeeded ?? false);
            }
        }

        /// <summary>
        /// Reads Ticket.AssociatedImages directly, so Ticket must be assigned before this is bound.
        /// </summary>
        public bool ShowImageStatus => Ticket.AssociatedImages.Count > 0;

        public int TicketId { get; set; }

        public string SelveViaTicketNumber { get; set; }

        public TicketType TicketType { get; set; }

        public TicketBase Ticket { get; set; }

        public TicketBase ParentTicket { get; set; }

        /// <summary>
        /// Delivery add-on buttons show only when the ticket's IsValid is true.
        /// </summary>
        public bool ShowDeliveryAddonButtons => Ticket.IsValid == true;

        [DependsOn(nameof(SubmissionStatus)), DependsOn(nameof(TicketSubmissionResponse)), DependsOn(nameof(AdditionalFreightChargesResponse))]
        public string Message
        {
            get
            {
                switch (SubmissionStatus)
                {
                    case SubmissionStatusValues.NotSending:
                        return Strings.Get("T_TicketSavedNotSent_AfterTicketCreationPage");
                    case SubmissionStatusValues.Waiting:
                        return Strings.Get("T_SendingTicket_AfterTicketCreationPage");
                    case SubmissionStatusValues.Finished:
                        // Finished with either response failed shows the do-not-recreate warning;
                        // a null freight response does not trigger it.
                        if (TicketSubmissionResponse?.Succeeded == false || AdditionalFreightChargesResponse?.Succeeded == false)
                        {
                            return Strings.Get("T_DoNotRecreateTicket_AfterTicketCreationPage");
                        }
                        else
                        {
                            return GetSentTicketStatus(Ticket);
                        }
                    default:
                        throw new NotImplementedException(SubmissionStatus.ToString() + " not supported");
                }
            }
        }

        public string ImageMessage
        {
            get
            {
                switch (ImagesSubmissionStatus)
                {
                    // All three finished image states share the sent-count text; only
                    // ImageIconFileName tells them apart.
                    case ImageSubmissionStatusValues.Waiting:
                        return Strings.Get("T_TicketImagesWaitingToSend_TicketImages");
                    case ImageSubmissionStatusValues.SomeFailed:
                        return GetTicketImagesSentStatus(Ticket);
                    case ImageSubmissionStatusValues.AllSucceeded:
                        return GetTicketImagesSentStatus(Ticket);
                    case ImageSubmissionStatusValues.Failed:
                        return GetTicketImagesSentStatus(Ticket);
                    default:
                        throw new NotImplementedException(ImagesSubmissionStatus.ToString() + " not supported");
                }
            }
        }

        [DependsOn(nameof(IconFileName))]
        public ImageSource IconFile => Container.Get<ContentManager>().LoadGlobal(IconFileName);
        [DependsOn(nameof(ImageIconFileName))]
        public ImageSource ImageIconFile => Container.Get<ContentManager>().LoadGlobal(ImageIconFileName);

        [DependsOn(nameof(SubmissionStatus)), DependsOn(nameof(TicketSubmissionResponse)), DependsOn(nameof(AdditionalFreightChargesResponse))]
        public string IconFileName
        {
            get
            {
                switch (SubmissionStatus)
                {
                    case SubmissionStatusValues.NotSending:
                        return "icon_unsent.png";
                    case SubmissionStatusValues.Waiting:
                        // The hourglass variant follows the theme current at the moment of
                        // reading; nothing here re-notifies when the theme changes.
                        return Container.Get<IAppOptionsManager>().CurrentAppTheme == AppTheme.Dark
                            ? "hourglass_darktheme.png"
                            : "hourglass_lighttheme.png";
                    case SubmissionStatusValues.Finished:
                        if (TicketSubmissionResponse?.Succeeded == false || AdditionalFreightChargesResponse?.Succeeded == false)
                        {
                            return "icon_failure.png";
                        }
                        else
                        {
                            return "icon_success.png";
                        }
                    default:
                        throw new NotImplementedException(SubmissionStatus.ToString() + " not supported");
                }
            }
        }

        [DependsOn(nameof(ImagesSubmissionStatus))]
        public string ImageIconFileName
        {
            get
            {
                switch (ImagesSubmissionStatus)
                {
                    case ImageSubmissionStatusValues.Waiting:
                        return Container.Get<IAppOptionsManager>().CurrentAppTheme == AppTheme.Dark
                            ? "hourglass_darktheme.png"
                            : "hourglass_lighttheme.png";
                    case ImageSubmissionStatusValues.AllSucceeded:
                        return "icon_success.png";
                    case ImageSubmissionStatusValues.SomeFailed:
                        return "icon_failure.png";
                    case ImageSubmissionStatusValues.Failed:
                        return "icon_failure.png";
                    default:
                        throw new NotImplementedException(ImagesSubmissionStatus.ToString() + " not supported");
                }
            }
        }

        public bool DoesUserWantToSubmit
        {
            get => doesUserWantToSubmit;
            set
            {
                // SubmissionStatus reads the field without any attribute linking it to this
                // property, so the two values that depend on it are notified here by hand.
                SetProperty(ref doesUserWantToSubmit, value);
                NotifyPropertyChanged(nameof(Message));
                NotifyPropertyChanged(nameof(IconFileName));
            }
        }

        public string AddPaperTicketNumberButtonText => Strings.Get("T_AddPaperTicketNumber_AfterTicketCreationPage");
        public bool IsPaperTicketNumberButtonVisible => Ticket.PaperTicketNumber == null;
        /// <summary>
        /// When ParentTicket is set, its delivery comments decide the wording instead of Ticket's.
        /// A null ticket or a null or empty list gives the first-time text.
        /// </summary>
        public string AddDeliveryCommentButtonText => (ParentTicket ?? Ticket)?.DeliveryComments?.Any()==true ? Strings.Get("T_AddAnotherDeliveryComment_AfterTicketCreationPage") : Strings.Get("T_AddDeliveryComment_AfterTicketCreationPage");
        public string AddDeliveryTicketButtonText => (ParentTicket ?? Ticket)?.DeliveryTickets?.Any()==true ? Strings.Get("T_AddAnotherDeliveryTicket_AfterTicketCreationPage") : Strings.Get("T_AddDeliveryTicket_AfterTicketCreationPage");
        /// <summary>
        /// Unlike the two lines above, this reads Ticket directly, so it never consults
        /// ParentTicket.
        /// </summary>
        public string AddAdditionalFreightChargesText => Ticket.AdditionalFreightCharges?.Any()==true ? Strings.Get("T_EditAddFrtCharges_AfterTicketCreationPage") : Strings.Get("T_AddAddFrtCharges_AfterTicketCreationPage");
        public bool ShowAdditionalFreightChargesButton => true;

        /// <summary>
        /// For an IxleRiaModel, a line is appended for each calculated barrel value that has a
        /// value, as label, colon and number with no space. For example, if only
        /// CalculatedNetBarrels is set, the result is the sent line plus one net-barrels line. The
        /// ticket number always comes from the Ticket property, whatever is passed in.
        /// </summary>
        string GetSentTicketStatus(TicketBase ticket)
        {
            if (ticket is IxleRiaModel ixleRia)
            {
                string retVal = $"Ticket {Ticket.SelveViaTicketNumber} {Strings.Get("T_SentSuccessfully_AfterTicketCreationPage")}";

                if (ixleRia.CalculatedGrossStandardBarrels.HasValue)
                {
                    retVal += $"\n{Strings.Get("T_GrossStandardBarrels_AfterTicketCreationPage")}:{ixleRia.CalculatedGrossStandardBarrels}";
                }

                if (ixleRia.CalculatedActualGrossBarrels.HasValue)
                {
                    retVal += $"\n{Strings.Get("T_ActualGrossBarrels_AfterTicketCreationPage")}:{ixleRia.CalculatedActualGrossBarrels}";
                }

                if (ixleRia.CalculatedNetBarrels.HasValue)
                {
                    retVal += $"\n{Strings.Get("T_NetBarrels_AfterTicketCreationPage")}:{ixleRia.CalculatedNetBarrels}";
                }
                return retVal;
            }
            else
            {
                return $"Ticket {Ticket.SelveViaTicketNumber} {Strings.Get("T_SentSuccessfully_AfterTicketCreationPage")}";
            }
        }

        /// <summary>
        /// Returns a single space when there are no images. Otherwise it counts the images whose
        /// IsSent is true and formats that count with the total, e.g. 2 of 3 sent passes (2, 3).
        /// </summary>
        string GetTicketImagesSentStatus(TicketBase ticket)
        {
            string retVal = " ";

            if (ticket.AssociatedImages.Count > 0)
            {
                int imagesSent = 0;
                foreach (var image in ticket.AssociatedImages)
                {
                    if (image.IsSent)
                    {
                        imagesSent++;
                    }
                }
                retVal = Strings.Format("T_NumberOfImagesSentSuccessfully_TicketImages", imagesSent, ticket.AssociatedImages.Count);
            }

            return retVal;
        }

        /// <summary>
        /// Clears both responses, so SubmissionStatus returns to Waiting if the user still wants to
        /// submit, and ShowResubmitButton turns false.
        /// </summary>
        public void ResetSubmission()
        {
            TicketSubmissionResponse = null;
            AdditionalFreightChargesResponse = null;
        }

        /// <summary>
        /// Image status has no DependsOn link to this response, so the message and icon are
        /// notified explicitly after the reset to Waiting.
        /// </summary>
        public void ResetImageSubmission()
        {
            TicketImageResponse = null;
            NotifyPropertyChanged(nameof(ImageMessage));
            NotifyPropertyChanged(nameof(ImageIconFile));
        }

        /// <summary>
        /// Any image response is applied first; the ticket and freight responses are stored
        /// afterwards. ShowImageResubmitButton is then notified again because it also reads
        /// TicketSubmissionResponse, which has just changed.
        /// </summary>
        public void HandleSubmissionComplete(GeneralResponse ticketResponse, GeneralResponse additionalFreightChargesResponse, GeneralResponse imageResponse = null)
        {
            if(imageResponse != null)
            {
                HandleImageSubmissionComplete(imageResponse);
            }
            TicketSubmissionResponse = ticketResponse;
            AdditionalFreightChargesResponse = additionalFreightChargesResponse;
            NotifyPropertyChanged(nameof(ShowImageResubmitButton));
        }

        /// <summary>
        /// ShowImageResubmitButton, ImageMessage and ImageIconFile are computed from
        /// TicketImageResponse without DependsOn links, so each is notified by hand.
        /// </summary>
        public void HandleImageSubmissionComplete( GeneralResponse imageResponse )
        {
            TicketImageResponse = imageResponse;

            NotifyPropertyChanged(nameof(ShowImageResubmitButton));
            NotifyPropertyChanged(nameof(ImageMessage));
            NotifyPropertyChanged(nameof(ImageIconFile));
        }

        /// <summary>
        /// The add-on button texts and visibility are computed from Ticket and ParentTicket with no
        /// other change notification; callers run this after modifying the ticket's add-ons.
        /// </summary>
        public void BroadcastAllPropertiesChanged()
        {
            NotifyPropertyChanged(nameof(AddPaperTicketNumberButtonText));
            NotifyPropertyChanged(nameof(IsPaperTicketNumberButtonVisible));
            NotifyPropertyChanged(nameof(AddDeliveryCommentButtonText));
            NotifyPropertyChanged(nameof(AddDeliveryTicketButtonText));
            NotifyPropertyChanged(nameof(AddAdditionalFreightChargesText));
            NotifyPropertyChanged(nameof(ShowAdditionalFreightChargesButton));
        }

        /// <summary>
        /// No validation rules apply to this view model.
        /// </summary>
        protected override void AddValidationRules()
        {
        }
    }
}
