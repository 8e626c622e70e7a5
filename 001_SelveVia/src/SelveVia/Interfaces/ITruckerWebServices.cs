/*
 * Declares the server calls made outside ticket sending: diagnostics, time checks, version and
 * startup action, user registration and lookup, PIN retrieval and signature upload. Startup
 * action, version posting and both user lookups are synchronous, and the rest are asynchronous.
 */
using SelveVia.Dto;
using SelveVia.ErrorHandling;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SelveVia.Interfaces
{
    public interface ITruckerWebServices
    {
        Task<GeneralNetworkResponse> SubmitUserDiagnosticInfo(UserDiagnosticDTO dto);
        Task<bool> DoServerAndClientTimesMatch();
        ServerRequestedStartupAction GetServerRequestedStartupAction(AppUpdateStatus appUpdateStatus);
        void PostVersion(AppUpdateStatus appUpdateStatus);
        Task<RegisterMultiResponse> RegisterMultiUserAsync(RegisterMultiDTO dto);
        /// <summary>
        /// Fills the caller's list in place, whereas the other overload returns the list inside the
        /// response.
        /// </summary>
        GeneralNetworkResponse GetUsers(List<TruckingUserDTO> listToFill);
        GeneralNetworkResponse<List<TruckingUserDTO>> GetUsers();
        Task<RegisterResponse> RegisterIndividualAsync(RegisterDTO rd);
        Task<PinResponse> RetrievePin(string userKey);
        Task<GeneralNetworkResponse> SubmitSignature(byte[] signatureAsByteArray);
    }
}
