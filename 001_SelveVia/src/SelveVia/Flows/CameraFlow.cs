/*
 * Gets one photo for a ticket and adds it to the ticket's image list. On UWP the photo is picked
 * from the library; on other platforms it is taken with the camera. The constructor fixes the
 * image's ticket category, number and file name from the ticket's runtime type and its existing
 * images. HandlePictureAccepted stamps those values onto the image, attaches it and exits the
 * flow, which raises AfterFlowFinished.
 */
using System;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System.Threading.Tasks;
using SelveVia.Models.Interfaces;
using SelveVia.Managers;
using SelveVia.Interfaces;
using SelveVia.Models;
using System.IO;
using System.Linq;

namespace SelveVia.Flows
{
	public class CameraFlow : FlowBase
	{
		/// <summary>
		/// Called only from ExitFlow, and ExitFlow runs only after a picture is accepted, so a
		/// cancelled or unavailable capture never raises it.
		/// </summary>
		public Action AfterFlowFinished;
		public TicketImageModel TicketImage { get; set; }

		private string imageName;
		private int imageNumber;
		private IImageContainingTicket currentTicket;
		private TicketImageModel.TicketTypes ticketType { get; set; }

		public CameraFlow(IImageContainingTicket ticket) : base(trackFlow: true)
		{
			currentTicket = ticket;
			// The checks run in order and the first match wins; any ticket that matches none of
			// them is filed as a plain Ticket image.
			if (ticket is WaterDeliveryTicket)
			{
				ticketType = TicketImageModel.TicketTypes.ExpenseDeliveryTicket;
			}
			else if (ticket is DeliveryTicketModel)
			{
				ticketType = TicketImageModel.TicketTypes.DeliveryTicket;
			}
			else if (ticket is PumperMobile.Interfaces.IPumperReviewableTicket)
			{
				ticketType = TicketImageModel.TicketTypes.TicketReview;
			}
			else
			{
				ticketType = TicketImageModel.TicketTypes.Ticket;
			}

			// Numbers images per category: a ticket already holding two images of this type gets
			// imageNumber 3 and the name "<ticket number>_3".
			var imagesOfThisType = ticket.AssociatedImages.Count(i => i.AssociatedTicketType == ticketType);
			imageNumber = imagesOfThisType + 1;
			imageName = string.Format("{0}_{1}", ticket.SelveViaTicketNumber, imageNumber);
		}

		public async Task StartFlow()
		{
			TrackMethod();
			await CrossMedia.Current.Initialize();
			// UWP picks an existing photo with the same size and compression limits instead of
			// launching the camera, and shows a spinner for the whole selection.
			if (Container.Get<IDevice>().OperatingSystem == "UWP")
			{
				var spinner = await Popup.ShowSpinner("Selecting Image...");
                var picture = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions() { CompressionQuality = 40, PhotoSize = PhotoSize.MaxWidthHeight, MaxWidthHeight = 765});

                if (picture != null)
                {
                    TicketImage = new TicketImageModel { ImageAsByteArray = File.ReadAllBytes(picture.Path), TimeTakenUtc = DateTime.UtcNow };
                    await HandlePictureAccepted();
                }
                await Popup.HideSpinner(spinner);
            }
			else if(CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported)
			{
                // Sets the manager's InitiatedBackgroundingOfApp flag before the camera app takes
                // over the screen.
                Container.Get<CameraBackgroundManager>().InitiatedBackgroundingOfApp = true;

                MediaFile picture = null;
				try
				{
					picture = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
					{
						PhotoSize = PhotoSize.MaxWidthHeight,
                        MaxWidthHeight = 765,
                        CompressionQuality = 40,
                        Name = imageName,
						Directory = "sample"
					});
				}
				catch(Exception e)
				{
					//for some reason the taking photo async throws an exception when closing out of the camera.  This seems to be a known issue and the best i can find
					//is to catch it
				}

				if (picture != null)
				{
					TicketImage = new TicketImageModel();
					// The bytes are read from the file the media plugin saved, so the image
					// travels with the ticket as a byte array rather than as a path.
					TicketImage.ImageAsByteArray = File.ReadAllBytes(picture.Path);
					TicketImage.TimeTakenUtc = DateTime.UtcNow;
					await HandlePictureAccepted();
				}
			}
		}

		private async Task HandlePictureRejected()
		{
			await ExitFlow();
		}

		private async Task HandlePictureAccepted()
		{
			TicketImage.AssociatedTicketType = ticketType;
			TicketImage.TicketImageNumber = imageNumber;
			// Tags the image with the API key of the user currently logged in, read from
			// ILoginManager.
			TicketImage.CreatorApiKey = Container.Get<ILoginManager>().User.ApiKey;

			currentTicket.AssociatedImages.Add(TicketImage);
			await ExitFlow();
		}

		protected override async Task ExitFlow()
		{
			await base.ExitFlow();

			AfterFlowFinished?.Invoke();
		}
	}
}
