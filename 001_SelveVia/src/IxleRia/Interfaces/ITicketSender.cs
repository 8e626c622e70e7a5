/*
 * Declares the contract for sending tickets and their related data to the server: whole-ticket
 * batches, single tickets, images, delivery comments, delivery tickets, paper ticket numbers and
 * extra freight charges. Every send is asynchronous and returns a response object. Many methods
 * take optional userData and userKey arguments that default to null.
 */
using SelveVia.Background;
using SelveVia.Dto;
using SelveVia.ErrorHandling;
using SelveVia.Interfaces;
using SelveVia.Models;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace IxleRia.Interfaces
{
    public interface ITicketSender
    {
        /// <summary>
        /// A settable parameterless callback; implementers decide when it is invoked.
        /// </summary>
        Action AfterSendFinished { get; set; }
        int GetUnsentTicketCountForCurrentUser();

        /// <summary>
        /// The cancellation token comes first and is required, while popup, userData and userKey
        /// are optional and default to null.
        /// </summary>
        Task<GeneralNetworkResponse> TrySendAllAsync(CancellationToken ct, WhatToSend whatToSend, IPopup popup = null, TruckerUserCreatedDataBase userData = null, string userKey = null);
        void AddNecessaryDataTo(OilTicketDtoBase ticket);
        
        Task<GeneralNetworkResponse> SendEntireDbToServer();
        Task<GeneralResponse> SendSingleTicket(TicketBase ticket, IPopup popup);
        Task<GeneralNetworkResponse> SendTicketImage(TicketImageModel image, string associatedTicketNumber, string userApiKey);
        Task<GeneralNetworkResponse> SendDeliveryComment(DeliveryComment deliveryComment, TruckerUserCreatedDataBase userData = default, string userKey = default);
        Task<GeneralNetworkResponse> SendDeliveryCommentAsync(DeliveryComment deliveryComment);
        Task<GeneralNetworkResponse> SubmitDeliveryTicketAsync(DeliveryTicketModel deliveryTicket, TruckerUserCreatedDataBase userData = default, string userKey = default);
        /// <summary>
        /// Unlike its sibling methods, this one needs an explicit isFirstSendAttempt flag from the
        /// caller.
        /// </summary>
        Task<GeneralNetworkResponse> SubmitPaperTicketNumber(PaperTicketNumberModel model, bool isFirstSendAttempt, TruckerUserCreatedDataBase userData = default, string userKey = default);
        Task<GeneralNetworkResponse> SendAdditionalFreightChargesAsync(AdditionalFreightChargesModel model, TicketBase parentTicket, TruckerUserCreatedDataBase userData = default, string userKey = default);
    }
}
