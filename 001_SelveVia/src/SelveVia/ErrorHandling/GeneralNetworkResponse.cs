/*
 * Models the result of a network call: success, whether an attempt was made, HTTP status, a
 * detailed server error, the server clock and whether connectivity failed. A generic form adds a
 * Data payload. The static properties give ready-made results. The two SetFrom methods copy
 * between the generic and plain forms, so a typed result can become a plain one and back, but the
 * payload is not carried across.
 */
using SelveVia.Dto;
using SelveVia.Models;
using SelveVia.Models.ExtensionMethods;
using System;
using System.Net;

namespace SelveVia.ErrorHandling
{
    public class GeneralNetworkResponse : OptionallyAttemptedGeneralResponse
    {

        /// <summary>
        /// These are marked obsolete with error set to true, so any use of these two fails to
        /// compile; callers must pick a factory that also states DidAttempt.
        /// </summary>
        [Obsolete("Use one of the types that returns whether an attempt was made", true)]
        public static GeneralNetworkResponse SuccessfulResponse => new GeneralNetworkResponse
        {
            Succeeded = true
        };

        [Obsolete("Use UnsuccessfulAttempt to clearly indicate whether an attempt was made", true)]
        public static GeneralNetworkResponse UnsuccessfulResponse => new GeneralNetworkResponse
        {
            Succeeded = false
        };

        /// <summary>
        /// Each factory property builds a new instance on every read, so a caller can change the
        /// returned result without affecting later reads.
        /// </summary>
        public static GeneralNetworkResponse SuccessfulWithoutAttempt => new GeneralNetworkResponse
        {
            Succeeded = true,
            DidAttempt = false
        };

        public static GeneralNetworkResponse SuccessfulAttempt => new GeneralNetworkResponse
        {
            Succeeded = true,
            DidAttempt = true
        };

        public static GeneralNetworkResponse UnsuccessfulAttempt => new GeneralNetworkResponse
        {
            Succeeded = false,
            DidAttempt = true
        };

        public DetailedInformationModel ServerExceptionResponse { get; set; }

        /// <summary>
        /// Starts as HttpStatusCode.Unused and keeps that value when no status was copied or set.
        /// </summary>
        public HttpStatusCode StatusCode { get; set; } = HttpStatusCode.Unused;

        public DateTime? ServerDateTimeUtc { get; set; }

		public bool IsConnectivityFailure { get; set; }

		/// <summary>
		/// Fills this plain response from a typed one. The base class copies its part first, then
		/// the four network-only fields are copied, and the typed Data is dropped.
		/// </summary>
		public void SetFrom<T>(GeneralNetworkResponse<T> generalNetworkResponseTyped) where T : new()
        {
            base.SetFrom(generalNetworkResponseTyped);
            StatusCode = generalNetworkResponseTyped.StatusCode;
            ServerExceptionResponse = generalNetworkResponseTyped.ServerExceptionResponse;
			IsConnectivityFailure = generalNetworkResponseTyped.IsConnectivityFailure;
            ServerDateTimeUtc = generalNetworkResponseTyped.ServerDateTimeUtc;
		}
    }

    public class GeneralNetworkResponse<T>
        : GeneralNetworkResponse
        where T : new()
    {
        public GeneralNetworkResponse()
        {
            Data = default(T);
        }

        /// <summary>
        /// Builds a typed response from a plain one. Data stays at its default because SetFrom
        /// never assigns it.
        /// </summary>
        public GeneralNetworkResponse(GeneralNetworkResponse nonGenericResponse)
        {
            SetFrom(nonGenericResponse);
        }

        public T Data { get; set; }

        /// <summary>
        /// These hide the base members with new and are not obsolete, so they stay usable through
        /// the generic type. DidAttempt keeps whatever default the base gives.
        /// </summary>
        public static new GeneralNetworkResponse<T> SuccessfulResponse => new GeneralNetworkResponse<T>
        {
            Succeeded = true,
            Data = default(T)
        };

        public static new GeneralNetworkResponse<T> UnsuccessfulResponse => new GeneralNetworkResponse<T>
        {
            Succeeded = false,
            Data = default(T)
        };

        /// <summary>
        /// Mirrors the non-generic SetFrom&lt;T&gt;: the base part is copied first, then status,
        /// server error, connectivity flag and server time, and Data is left as it was.
        /// </summary>
        public void SetFrom(GeneralNetworkResponse nonGenericResponse)
        {
            base.SetFrom(nonGenericResponse);
            StatusCode = nonGenericResponse.StatusCode;
            ServerExceptionResponse = nonGenericResponse.ServerExceptionResponse;
			IsConnectivityFailure = nonGenericResponse.IsConnectivityFailure;
            ServerDateTimeUtc = nonGenericResponse.ServerDateTimeUtc;
		}
    }
}
