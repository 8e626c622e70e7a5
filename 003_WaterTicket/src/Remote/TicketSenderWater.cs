/*
 * Uploads locally created water tickets and their attached records (additional freight charges,
 * delivery tickets, images, delivery comments and shop-arrival events) to the web services, and
 * marks each record sent when the server accepts it. TrySendAllAsync is the bulk sync path: it
 * checks connectivity once, sends unsent parent tickets before their children, then freight
 * charges, then delivery tickets, then images of already-sent tickets, and finally saves the local
 * user data. The single-item methods share a pattern: check the connection, build a DTO through
 * ModelToDtoConverter, call the service, and on success copy server-assigned numbers onto the
 * model. Services and local data are resolved through Container each time rather than held in
 * fields. PlaySuccessSound runs whenever a send succeeds, and any failure to play it is reported
 * to metrics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SelveVia;
using SelveVia.Background;
using SelveVia.DataAccess;
using SelveVia.DTOs;
using SelveVia.ErrorHandling;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.Models.Interfaces;
using SelveVia.Converters;
using SelveVia.Dto;
using SelveVia.Dto.Enums;
using SelveVia.Interfaces;
using SelveVia.MetricReporting;
using SelveVia.Popups;
using SelveVia.Remote;
using IxleRia.Models;
using WaterTicket.DataAccess;
using WaterTicket.Interfaces;

namespace WaterTicket.Remote
{
	/// <summary>
	/// Water-specific sender layered on the trucker sender; it overrides the bulk send and adds
	/// per-record senders for water data.
	/// </summary>
	public class TicketSenderWater : TicketSenderTrucker
	{
        /// <summary>
        /// Every delivery comment on the current user's water tickets whose Sent flag is false;
        /// when UserCreatedData is null, the null-conditional chain yields null and an empty array
        /// is returned instead.
        /// </summary>
        public IReadOnlyCollection<DeliveryComment> UnsentDeliveryCommentsForCurrentUser =>
            Container.Get<LocalDataWater>().UserCreatedData?.WaterTickets.SelectMany(ticket => ticket.DeliveryComments)
                .Where(deliveryComment => !deliveryComment.Sent).ToArray() ?? new DeliveryComment[0];

        public async Task<GeneralNetworkResponse> SendDeliveryComment(DeliveryComment deliveryComment, string userKey)
        {
            // The owning ticket is found by searching every water ticket for one whose
            // DeliveryComments contains this comment; it is null when no ticket holds it, and it
            // is passed to the converter either way.
            var parentTicket = Container.Get<IFinder>().GetAllWaterTickets()
                .FirstOrDefault(item => item.DeliveryComments.Contains(deliveryComment));

            var deliveryCommentDto = Container.Get<ModelToDtoConverter>()
                .ToDto(deliveryComment, parentTicket);
            // A null DTO means the converter had no mapping for this comment's runtime type, so
            // the type name goes into the exception message.
            if (deliveryCommentDto == null)
            {
                throw new InvalidOperationException("DTO is null and shouldn't be." + 
                    "\nDelivery comment is of type " + deliveryComment.GetType());
            }
            
            var response =
                await Container.Get<WaterTicket.Shared.WebServicesWater>().SubmitDeliveryComment(
                    deliveryCommentDto, userKey);
            // Sent follows the server outcome on every call, so a failed resend sets it back to
            // false.
            deliveryComment.Sent = response.Succeeded;
            return response;
        }

		/// <summary>
		/// Sends run in a fixed order: unsent tickets (parents first), additional freight charges,
		/// delivery tickets, then images. With WhatToSend.First, each stage is skipped or cut short
		/// once any response has succeeded, so only one item reaches the server.
		/// </summary>
		public override async Task<GeneralNetworkResponse> TrySendAllAsync(
			CancellationToken ct,
			WhatToSend whatToSend,
			IPopup popup = null,
            TruckerUserCreatedDataBase userData = null,
			string userKey = null)
		{
			ct.ThrowIfCancellationRequested();

			// Returned unchanged when there is nothing to send, so callers see success with no
			// attempt made.
			var response = GeneralNetworkResponse.SuccessfulWithoutAttempt;

			if (popup != null)
				await popup.ShowToast(Strings.Get("T_SendingUnsentTickets_SyncSend"));
			{
				// Without caller-supplied data, the signed-in user's data from LocalDataTrucker is
				// used, and it is also what gets saved at the end.
				if (userData == null)
					userData = Container.Get<LocalDataTrucker>().UserCreatedData;
				var unsentData = userData.GetUnsentData();
                
                if (unsentData.TotalItemsToSend > 0)
				{
					// Replace popup message with checking connect here
					if (popup != null)
						await popup.ShowToast(Strings.Get("T_CheckingConnection_Syncing"));
					// The connection check runs once for the whole batch; a failure here returns
					// its response and nothing is sent.
					var connectionCheckMessage = whatToSend == WhatToSend.All
						? Strings.Get("T_CheckConnectionTicketAndComments_SyncSent")
						: Strings.Get("T_CheckConnectionFirstTicketAndComments_SyncSent");
					response = Container.Get<IConnection>().IsConnected(connectionCheckMessage);
					if (response.Succeeded)
					{
						var sendTicketResponses = new List<GeneralNetworkResponse>();
						foreach (var waterTicket in unsentData.WaterTickets)
						{
							// If we should only send our firstly created ticket
							// (for terminating license), and we've already attempted a send, stop here
							if (whatToSend == WhatToSend.First && sendTicketResponses.Any(item => item.Succeeded))
								break;
                    
							if (!waterTicket.IsSent)
							{
								// An unsent ancestor has to reach the server before this ticket,
								// presumably so the child can reference the parent's ticket
								// number; it is sent with a null parent of its own.
								var topmostParent = unsentData.GetUnsentParentTicketFor(waterTicket);
								GeneralNetworkResponse parentResponse = null;
								if (topmostParent != null)
								{
									parentResponse = await SendSingleTicketInternalAsync(topmostParent, null, ct, userKey);
									sendTicketResponses.Add(parentResponse);
								}
								// The ticket is sent when it has no unsent parent, or when the
								// parent succeeded outside First mode. In First mode a successful
								// parent is the one item, so the child waits; when the parent
								// fails the child is never sent.
								if (parentResponse == null || (parentResponse.Succeeded && whatToSend != WhatToSend.First))
								{
									// If it is a ticket (main or CO) (i.e. it has children) that we've created locally on
									// this device, we can send and get the associated SelveVia ticket number parent. But 
									// if we're searching local ticket hierarchies for a parent ticket 
									// number, we have a "stray parent" ticket that we may need to send.
									// By this, I mean - is this a ticket we've retrieved from the server
									// because it's a parent ticket for in-flight local data?
									var strayParent = userData.GetAllWaterTicketsRecursively()
										.FirstOrDefault(item => item.Children.Contains(waterTicket));
									// The containing ticket, if any, is passed as the parent so
									// the converter can link the child to it.
									var sendTicketResponse = await SendSingleTicketInternalAsync(waterTicket,
										strayParent,
										ct,
										userKey);
									sendTicketResponses.Add(sendTicketResponse);
								}
							}
						}

						// This flag is only true in First mode after a success. It is recomputed
						// before each later stage so that stage is skipped once the single item
						// has gone.
						var didSendSucceed = whatToSend == WhatToSend.First &&
						                     sendTicketResponses.Any(item => item.Succeeded);
						// if there are add frt charges, do them second
						if (response.Succeeded
						    && unsentData.AddFrtCharges.Any()
						    && !didSendSucceed)
						{
							// Freight charges go after tickets, because each needs its owning
							// ticket's SelveVia ticket number.
							var addFrtChargesResponses =
								await SendUnsentAddFrtChargesAsync(unsentData.AddFrtCharges, userData, ct, userKey);
							sendTicketResponses.AddRange(addFrtChargesResponses);
						}
						
						didSendSucceed = whatToSend == WhatToSend.First &&
						                 sendTicketResponses.Any(item => item.Succeeded);
						if (response.Succeeded &&
						    unsentData.WaterDeliveryTickets.Any() && !didSendSucceed)
						{
							foreach (var deliveryTicket in unsentData.WaterDeliveryTickets)
							{
								if (whatToSend == WhatToSend.First &&
								    sendTicketResponses.Any(item => item.Succeeded))
									break;

								if (!deliveryTicket.IsSent)
								{
									var ticketAssociatedToDeliveryTicket =
										userData.GetAllWaterTicketsRecursively()
											.FirstOrDefault(item => item.DeliveryTickets
												.Contains(deliveryTicket));
									// A delivery ticket whose owning ticket has no SelveVia number
									// yet, for example because that ticket failed above, is left
									// unsent for a later pass.
									if (ticketAssociatedToDeliveryTicket != null 
									    && !string.IsNullOrEmpty(ticketAssociatedToDeliveryTicket.SelveViaTicketNumber))
									{
										var sendDeliveryTicketResponse =
											await SendDeliveryTicket(deliveryTicket,
												ticketAssociatedToDeliveryTicket.SelveViaTicketNumber,
												userKey);
										sendTicketResponses.Add(sendDeliveryTicketResponse);
									}
								}
							}
						}
                                
						// Don't send images if we're only sending one unsent item
                            
						didSendSucceed = whatToSend == WhatToSend.First &&
						                 sendTicketResponses.Any(item => item.Succeeded);
						// Unsent data is requested again, rather than reusing unsentData from
						// before the ticket sends, so tickets sent in this pass can contribute
						// their images.
						var unsent = userData.GetUnsentData();
						if (response.Succeeded
						    && unsent.SentTicketsWithUnsentImages.Any()
						    && !didSendSucceed)
						{
							foreach (var sentTicketWithUnsentImages in unsent.SentTicketsWithUnsentImages)
							{
								// Only images not yet marked sent are uploaded; the ticket's
								// existing SelveVia number links them on the server.
								var images =
									sentTicketWithUnsentImages.AssociatedImages.Where(item => !item.IsSent);
								foreach (var ticketImageModel in images)
								{
                                    
									if (whatToSend == WhatToSend.First &&
									    sendTicketResponses.Any(item => item.Succeeded))
										break;

									var sendImageResponse = await SendTicketImage(ticketImageModel,
										sentTicketWithUnsentImages.SelveViaTicketNumber,
										userKey);
									sendTicketResponses.Add(sendImageResponse);
								}
							}
						}

						// On partial success, the first failed response's details are copied into
						// the result, and the server time comes from the last successful response.
						if (sendTicketResponses.Any(item => item.Succeeded))
						{
							var firstUnsuccessfulResponse =
								sendTicketResponses.FirstOrDefault(item => !item.Succeeded);
							if (firstUnsuccessfulResponse != null)
								response.SetFrom(firstUnsuccessfulResponse);
							// The server's clock, for the callers' check of the phone's time.
							response.ServerDateTimeUtc = sendTicketResponses.Last(item => item.Succeeded).ServerDateTimeUtc;
							// only play sound if any of the send attempts succeeded
							PlaySuccessSound();
						}

						// Cancellation is honoured here, before the local save, so a cancelled
						// sync leaves the in-memory sent flags unsaved.
						ct.ThrowIfCancellationRequested();
						if (popup != null)
							await popup.ShowToast(Strings.Get("T_UpdatingLocalDb_SyncSend"));
						// Sent flags and server numbers changed on the models only persist through
						// this save. Afterwards the returned response carries the save's outcome
						// and message in place of the network ones.
						if (sendTicketResponses.Any(item => item.Succeeded))
						{
							// Without a user key the default user data is saved; with one, the
							// given userData is saved under that key.
							var saveResponse = string.IsNullOrEmpty(userKey)
								? await Container.Get<LocalDataTrucker>().SaveUserCreatedData()
								: await Container.Get<LocalDataTrucker>()
									.SaveUserCreatedData(userKey, userData);
							response.ContextualId = saveResponse.ContextualId;
							response.Identifier = saveResponse.Identifier;
							response.IsConnectivityFailure = false;
							response.Message = saveResponse.Message;
							response.Succeeded = saveResponse.Succeeded;
							response.StatusCode =
								System.Net.HttpStatusCode
									.Unused; // this property will no longer represent an HTTP status code after this
						}
					}
				}
			}

			return response;
		}

/// <summary>
/// Sends each charge in turn and stops sending after the first failure; later charges are still
/// visited but skipped, so each response in the list matches one charge actually sent.
/// </summary>
private async Task<List<GeneralNetworkResponse>> SendUnsentAddFrtChargesAsync(
    IEnumerable<AdditionalFreightChargesModel> addFrtChargesToSend, TruckerUserCreatedDataBase userData, CancellationToken ct, string userKey = null)
{
    
    var errorOnSend = false;
    var sendAddFrtChargesResponses = new List<GeneralNetworkResponse>();

    var allWaterTickets = userData.GetAllWaterTicketsRecursively();
    
    foreach (var addFrtCharges in addFrtChargesToSend)
    {
        ct.ThrowIfCancellationRequested();
        // First throws if no water ticket in userData contains the charge, so every charge passed
        // in must belong to one of those tickets.
        var waterTicket = allWaterTickets.First(item => item.AdditionalFreightCharges.Contains(addFrtCharges));
        
        if (errorOnSend) 
            continue;
        // We can send OLD add frt charges that have been converted to additional freight charges 
        // i.e. add frt charges with version = 0
        var sendAddFrtChargesResponse =
            await SendAdditionalFreightChargesAsync(addFrtCharges, waterTicket, ct, userKey);
        // On success the charge's Sent flag is set; the overload called here does not save local
        // data, which the bulk caller saves at the end.
        if (sendAddFrtChargesResponse.Succeeded)
        {
            addFrtCharges.Sent = true;
        }
        else
        {
            errorOnSend = true;
        }

        lock (sendAddFrtChargesResponses)
        {
            sendAddFrtChargesResponses.Add(sendAddFrtChargesResponse);
        }
    }

    return sendAddFrtChargesResponses;
}


/// <summary>
/// Single freight-charge send that refuses when the parent ticket is unsent. On success it marks
/// the charge IsSent and saves local data immediately, and any exception becomes a failed response
/// that is also reported to metrics.
/// </summary>
public async Task<GeneralNetworkResponse> SendAdditionalFreightChargesAsync(
    AdditionalFreightChargesModel additionalFreightCharges,
    IAddFrtChargesTicket parentTicket)
{
    var networkResponse = GeneralNetworkResponse.SuccessfulWithoutAttempt;

    try
    {
        networkResponse = Container.Get<IConnection>()
            .IsConnected(Strings.Get("T_CheckConnectionAddFrt_SyncSend"));
        // A connected device still fails here when the parent ticket is unsent, because the charge
        // needs the parent's SelveVia ticket number.
        if (networkResponse.Succeeded && !parentTicket.IsSent)
        {
            networkResponse.Succeeded = false;
            networkResponse.Message = Strings.Get("T_ParentTicketNotSent_SyncSend");
        }

        if (networkResponse.Succeeded)
        {
            // Add frt charges have this property on their model, waterTickets do not
            var userApiKey = parentTicket.UserApiKey;

            // When the parent has no API key and is a water ticket, the key of the PIN-login user
            // whose server id matches the ticket's creator is used; it stays null when no user
            // matches.
            if (string.IsNullOrWhiteSpace(userApiKey) &&
                parentTicket is WaterTicketModelBase waterTicket &&
                Container.Has<IPinLoginManager>())
            {
                var creator = Container.Get<IPinLoginManager>().GetAllUsers()
                    .SingleOrDefault(x => x.UserServerId == waterTicket.CreatorUserIdNumeric);
                        
                userApiKey = creator?.ApiKey;
            }
			            
            // Version 0 charges are sent through the older DTO and endpoint; any other version
            // uses the current ones.
            if (additionalFreightCharges.Version == 0)
            {
	            
                var addFrtChargeDto = 
	                Container.Get<ModelToDtoConverter>().ToOldDto(additionalFreightCharges);
                networkResponse = await Container.Get<IWaterTicketWebServices>()
                    .SendAdditionalFreightChargesAsyncOld(addFrtChargeDto,
                        parentTicket.SelveViaTicketNumber, userApiKey);
            }
            else
            {
                var additionalFreightChargesDto = Container.Get<ModelToDtoConverter>().ToDto(additionalFreightCharges);
                networkResponse =  await Container.Get<IWaterTicketWebServices>().SendAdditionalFreightChargesAsync(additionalFreightChargesDto,
                    parentTicket.SelveViaTicketNumber, userApiKey);
            }

        }

        if (networkResponse.Succeeded)
        {
            additionalFreightCharges.IsSent = true;
            var saveResponse = await Container.Get<ILocalDataBase>().SaveUserCreatedData();
            // A failed local save turns the result into a failure even though the server accepted
            // the charge.
            if (!saveResponse.Succeeded)
            {
                networkResponse.SetFrom(saveResponse);
            }
		}
		
        if (networkResponse.Succeeded)
        {
            networkResponse.Message = Strings.Format("T_AddFrtChargesSubmitted_SyncSend", parentTicket.SelveViaTicketNumber);
        }
    }
    catch (Exception ex)
    {
        networkResponse.Succeeded = false;
        networkResponse.Message = Strings.Get("T_UnknownErrorSendingAddFrtCharges_SyncSend");
        Container.Get<IMetricReporting>().Report(ex);
    }

    return networkResponse;
}

/// <summary>
/// Wraps the internal send and plays the success sound only when it succeeded.
/// </summary>
public async Task<GeneralNetworkResponse> SendAdditionalFreightChargesAsync(
	AdditionalFreightChargesModel additionalFreightCharges,
	IAddFrtChargesTicket parentTicket, CancellationToken ct,
	string userKey = null)
{
	var response = await SendSingleAdditionalFreightChargeInternalAsync(
		     additionalFreightCharges, parentTicket, ct, userKey);
	if (response.Succeeded)
		PlaySuccessSound();
	return response;
}

/// <summary>
/// Checks the connection, resolves the API key and sends by version, like the two-argument
/// overload, but does not check that the parent was sent, does not change sent flags and does not
/// save. Cancellation is checked before and after each step and surfaces as an exception.
/// </summary>
private async Task<GeneralNetworkResponse> SendSingleAdditionalFreightChargeInternalAsync(
    AdditionalFreightChargesModel additionalFreightCharges,
    IAddFrtChargesTicket parentTicket, CancellationToken ct,
    string userKey = null)
{
    var response = GeneralNetworkResponse.SuccessfulWithoutAttempt;

    ct.ThrowIfCancellationRequested();
    
    response = Container.Get<IConnection>().IsConnected(Strings.Get("T_CheckConnectionTicket_SyncSend"));
    ct.ThrowIfCancellationRequested();
    if (response.Succeeded)
        {
            // Add frt charges have this property on their model, waterTickets do not
            var userApiKey = parentTicket.UserApiKey;

            if (string.IsNullOrWhiteSpace(userApiKey) &&
                parentTicket is WaterTicketModelBase waterTicket &&
                Container.Has<IPinLoginManager>())
            {
                var creator = Container.Get<IPinLoginManager>().GetAllUsers()
                    .SingleOrDefault(x => x.UserServerId == waterTicket.CreatorUserIdNumeric);
                        
                userApiKey = creator?.ApiKey;
            }

			        if (additionalFreightCharges.Version == 0)
            {
                var addFrtChargeDto =
                    Container.Get<ModelToDtoConverter>().ToOldDto(additionalFreightCharges);
                response = await Container.Get<IWaterTicketWebServices>()
                    .SendAdditionalFreightChargesAsyncOld(addFrtChargeDto,
                        parentTicket.SelveViaTicketNumber, userApiKey);
            }
            else
            {
                var additionalFreightChargesDto = Container.Get<ModelToDtoConverter>().ToDto(additionalFreightCharges);
                response =  await Container.Get<IWaterTicketWebServices>().SendAdditionalFreightChargesAsync(additionalFreightChargesDto,
                    parentTicket.SelveViaTicketNumber, userApiKey);
            }
        }
     ct.ThrowIfCancellationRequested();
     return response;
}

/// <summary>
/// Sends a shop-arrival event for a ticket that has already been sent, then saves local data. It
/// uses the same messages as the freight-charge send and turns exceptions into a reported failure.
/// </summary>
public async Task<GeneralNetworkResponse> SendArrivedAtShopAsync(
	WaterTicketShopArrivalEvent arrivalEvent,
	WaterTicketModel parentTicket)
{
    var networkResponse = GeneralNetworkResponse.SuccessfulWithoutAttempt;

    try
    {
        networkResponse = Container.Get<IConnection>()
            .IsConnected(Strings.Get("T_CheckConnectionAddFrt_SyncSend"));
        if (networkResponse.Succeeded && !parentTicket.HasBeenSent)
        {
            networkResponse.Succeeded = false;
            networkResponse.Message = Strings.Get("T_ParentTicketNotSent_SyncSend");
        }

        if (networkResponse.Succeeded)
        {
            var arrivedAtShopDto =
                Container.Get<ModelToDtoConverter>()
                    .ToDto(arrivalEvent);
            networkResponse = await Container.Get<IWaterTicketWebServices>().SendArrivedAtShopEventAsync(arrivedAtShopDto,
                parentTicket.SelveViaTicketNumber);

        }

        if (networkResponse.Succeeded)
        {
            var saveResponse = await Container.Get<ILocalDataBase>().SaveUserCreatedData();
            if (!saveResponse.Succeeded)
            {
                networkResponse.SetFrom(saveResponse);
            }
		}
		
        if (networkResponse.Succeeded)
        {
            networkResponse.Message = Strings.Format("T_AddFrtChargesSubmitted_SyncSend", parentTicket.SelveViaTicketNumber);
        }
    }
    catch (Exception ex)
    {
        networkResponse.Succeeded = false;
        networkResponse.Message = Strings.Get("T_UnknownErrorSendingAddFrtCharges_SyncSend");
        Container.Get<IMetricReporting>().Report(ex);
    }

    return networkResponse;
}

	/// <summary>
	/// The company is resolved through the ticket's source well: first the well whose WellId equals
	/// SourceWellId, then the company matching that well's CompanyId, or null when none does.
	/// </summary>
	private static WaterTicketDto GetTicketDto(WaterTicketModel ticket, WaterTicketModel parentTicket)
	{
		var finder = Container.Get<IFinder>();

		var well = finder.GetAllWells().FirstOrDefault(item => item.WellId == ticket.SourceWellId);
		var company = finder.GetAllCompanies().FirstOrDefault(item => item.CompanyId == well.CompanyId);
		
		return Container.Get<ModelToDtoConverter>().ToDto(ticket, parentTicket, company);
	}

	public async Task<GeneralNetworkResponse> SendTicketAsync(WaterTicketModel ticket,
		WaterTicketModel parentTicket, CancellationToken ct, string userKey = null)
	{
		var response = await SendSingleTicketInternalAsync(ticket, parentTicket, ct, userKey);
		if (response.Succeeded)
			PlaySuccessSound();
		return response;
	}

	/// <summary>
	/// Sends one ticket and, on success, stores the server key and SelveVia ticket number on the
	/// model. Cancellation is rethrown to the caller, and other exceptions also propagate because
	/// nothing else is caught.
	/// </summary>
	private async Task<GeneralNetworkResponse> SendSingleTicketInternalAsync(WaterTicketModel ticket,
		WaterTicketModel parentTicket, CancellationToken ct, string userApiKey = null)
	{
        var response = GeneralNetworkResponse.SuccessfulWithoutAttempt;

        try
        {
            ct.ThrowIfCancellationRequested();
            response = Container.Get<IConnection>().IsConnected(Strings.Get("T_CheckConnectionTicket_SyncSend"));
            ct.ThrowIfCancellationRequested();

            if (response.Succeeded)
            {
                var dto = GetTicketDto(ticket, parentTicket);
                response = await Container.Get<IWaterTicketWebServices>().SendTicketAsync(dto, userApiKey);
            }

            ct.ThrowIfCancellationRequested();

            if (response.Succeeded)
            {
                // We're assuming there are no squelched exceptions in the webservice, so the json will always be parseable,
                // and we should be able to set the model's key and ticket number
                var submissionResponse = JsonConvert.DeserializeObject<WaterTicketSubmissionResponseDTO>(response.Message);
                ticket.ServerKey = submissionResponse.EntityId;
                ticket.SelveViaTicketNumber = submissionResponse.TicketNumber;
                // HasBeenSent is set only after both server values are stored, so a sent ticket
                // always has a ticket number for its children and attachments.
                ticket.HasBeenSent = true;
            }
        }
        catch (OperationCanceledException)
        {
            throw;
        }

        return response;
	}

    /// <summary>
    /// The image is tied to its ticket by the ticket number rather than by a local reference.
    /// </summary>
    public async Task<GeneralNetworkResponse> SendTicketImage(TicketImageModel image, string associatedTicketNumber, string userApiKey)
    {
        var imageDto = Container.Get<ModelToDtoConverter>().ToDto(image);
        imageDto.AssociatedTicketNumber = associatedTicketNumber;
        var response = await Container
            .Get<WaterTicket.Shared.WebServicesWater>().SubmitTicketImage(imageDto, userApiKey);
        // DidAttempt guards against a response that reports success without a request, so such a
        // response never marks the image as sent.
        if (response.Succeeded && response.DidAttempt)
        {
            image.IsSent = true;
        }

        return response;
    }

	/// <summary>
	/// Sends a delivery ticket under its owning ticket's SelveVia number and stores the delivery
	/// ticket number the server returns.
	/// </summary>
	public async Task<GeneralNetworkResponse> SendDeliveryTicket(WaterDeliveryTicket waterDeliveryTicket, string owningSelveViaTicketNumber, string userKey = null)
	{
        var response = GeneralNetworkResponse.SuccessfulWithoutAttempt;

        try
        {
            response = Container.Get<IConnection>().IsConnected(Strings.Get("T_CheckConnectionTicket_SyncSend"));
			GeneralNetworkResponse<WaterDeliveryTicketSubmissionResponseDto> webServiceResponse = null;
            if (response.Succeeded)
            {
                var waterDeliveryTicketDto =
                    Container.Get<ModelToDtoConverter>().ToDto(waterDeliveryTicket, owningSelveViaTicketNumber);
				
                webServiceResponse = await Container.Get<WaterTicket.Shared.WebServicesWater>()
                    .SendWaterDeliveryTicket(waterDeliveryTicketDto, userKey);
                    // The typed service response is copied into the plain response, and its Data
                    // is read below only when that copy succeeded.
                    response.SetFrom(webServiceResponse);
            }

            if (response.Succeeded)
            {
	            var responseDto = webServiceResponse.Data;
	            waterDeliveryTicket.SelveViaTicketNumber = responseDto.SelveViaDeliveryTicketNumber;
                waterDeliveryTicket.HasBeenSent = true;
            }
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        
        if (response.Succeeded)
			PlaySuccessSound();
        return response;
	}

    /// <summary>
    /// A failure to play the sound is reported to metrics with a null exception and the player's
    /// message; it never changes a send result.
    /// </summary>
    protected void PlaySuccessSound()
    {
        var soundResponse = Container
            .Get<IAudioPlayer>().PlaySound("greatsuccess.mp3");
        if (!soundResponse.Succeeded)
        {
            Container.Get<IMetricReporting>().Report(null,
                new Dictionary<string, string>
                {
                    {"Class: ", nameof(TicketSenderWater)}, 
                    {"Error Message: ", soundResponse.Message}
                });
        }
    }

	/// <summary>
	/// Determines whether <see cref="AdditionalFreightChargesType.SignatureCharge"/>(s) and
	/// <see cref="AdditionalFreightChargesType.CommentCharge"/>(s) can be added to the given
	/// <see cref="WaterTicketModel"/>.
	/// </summary>
	/// <param name="selectedTicket">The <see cref="WaterTicketModel"/> to evaluate...</param>
	public bool DetermineEligibilityForAddFrtChargesAddons(WaterTicketModel selectedTicket)
	{
		// evaluate time limitation.
		var allTicketsCreatedInTheLast48Hours =
			GetAllTicketsFromLastFortyEightHours();
		// Contains relies on the model's equality against the recent list, so the ticket must be
		// an instance from local user data for the age check to pass.
		var isNotOlderThanFortyEightHours =
			allTicketsCreatedInTheLast48Hours.Contains(selectedTicket);
		
		// Evaluate the state of the attached additional freight charges.
		var allAdditionalFreightChargesTypes =
			((AdditionalFreightChargesType[])Enum.GetValues(typeof(AdditionalFreightChargesType))).ToList();
		var attachedFreightChargesTypes =
			selectedTicket.AdditionalFreightCharges.Select(x => x.Type).ToList(); 
		// All types count as attached only when the counts match and every enum value occurs. For
		// an enum of N values, a ticket holding N charges all of one type matches the count but
		// fails All, so it stays eligible.
		var allChargeTypesAttached = (allAdditionalFreightChargesTypes.Count == attachedFreightChargesTypes.Count && allAdditionalFreightChargesTypes.All(attachedFreightChargesTypes.Contains));
		
		return isNotOlderThanFortyEightHours && !allChargeTypesAttached; 
	}

	private IEnumerable<WaterTicketModel> GetAllTicketsFromLastFortyEightHours()
	{
		var allTickets = Container.Get<LocalDataWater>().UserCreatedData.GetAllWaterTicketsRecursively();
		// The cutoff is inclusive: a ticket saved exactly 48 hours ago in UTC ticks still counts
		// as recent.
		var fortyEightHoursAgoUtcTicks = DateTime.UtcNow.AddHours(-48).Ticks;

		return allTickets.Where(item => item.TicketSaveTimeUtcTicks >= fortyEightHoursAgoUtcTicks);
	}
	} 
}
