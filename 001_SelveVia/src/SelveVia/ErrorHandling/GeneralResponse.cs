/*
 * Defines the basic success or failure result with a message, an error kind and a context id, plus
 * a generic variant that carries Data. Results are filled directly, from an exception, from
 * another result or from a network result through the SetFrom overloads, and each overload copies
 * a different subset of fields.
 */
using SelveVia.Dto;
using SelveVia.Models;
using SelveVia.Models.ExtensionMethods;
using System;

namespace SelveVia.ErrorHandling
{
    public class GeneralResponse<T> : GeneralResponse
    {
        public GeneralResponse()
        {
            Data = default(T);
        }

        public GeneralResponse(GeneralResponse nonGenericResponse)
        {
            SetFrom(nonGenericResponse);
        }

        public T Data { get; set; }

        /// <summary>
        /// Resets Data to its default before copying, so any payload set earlier is discarded
        /// rather than kept.
        /// </summary>
        public void SetFrom(GeneralResponse nonGenericResponse)
        {
            Data = default(T);
            Identifier = nonGenericResponse.Identifier;
            Succeeded = nonGenericResponse.Succeeded;
            Message = nonGenericResponse.Message;
            ContextualId = nonGenericResponse.ContextualId;
        }
    }

    public class GeneralResponse
    {
        public static GeneralResponse SuccessfulResponse => new GeneralResponse
        {
            Succeeded = true
        };

        public static GeneralResponse UnsuccessfulResponse => new GeneralResponse
        {
            Succeeded = false
        };

        public ErrorType Identifier;

        /// <summary>
        /// Members without explicit values count on from None = 0, so Other is 1 and
        /// EstimatedBarrels is 27. ParentTicketNotSent is pinned to 28 and Meter to 30, which
        /// leaves 29 unused. Inserting a member before EstimatedBarrels would shift every later
        /// implicit value.
        /// </summary>
        public enum ErrorType
        {
            None = 0,
            Other,
			GrossVolume,
			NetVolume,
			OpenMeter,
			CloseMeter,
			ObsTemperature,
			AverageTemperature,
			BSW,
			MeterFactor,
			CompressionFactor,
			TicketNumber,
			CorrectionFactor,
			NoConnection,
			ServerClientTimeMismatch,
			UserCancelled,
			TimeMismatch,
			Well,
			Tank,
			PullDate,
			TankType,
			InchesPerDay,
			TankHeight,
			MaterialType,
			MeasurementType,
			Comments,
			Truck,
			EstimatedBarrels,
            Meter = 30,
            ParentTicketNotSent = 28

		};

        public bool Succeeded { get; set; }

        public string Message { get; set; }

        public int ContextualId { get; set; }

        public GeneralResponse()
        {
        }

        public GeneralResponse(Exception e)
        {
            SetFrom(e);
        }

        /// <summary>
        /// Sets only Succeeded and Message. Identifier and ContextualId keep their current values.
        /// </summary>
        public void SetFrom(Exception e)
        {
            Succeeded = false;
            Message = e.Message;
        }

        /// <summary>
        /// Copies the four shared fields of another response.
        /// </summary>
        public void SetFrom(GeneralResponse otherResponse)
        {
            Identifier = otherResponse.Identifier;
            Succeeded = otherResponse.Succeeded;
            Message = otherResponse.Message;
            ContextualId = otherResponse.ContextualId;
        }

        /// <summary>
        /// Copies success, message and context id from a network result, but not Identifier. When
        /// the server returned a detailed error other than UnknownException, the message becomes
        /// the DetailedDescription attribute text on that response code if the enum value carries
        /// one; otherwise the network message stays.
        /// </summary>
        public void SetFrom(GeneralNetworkResponse networkResponse)
        {
            Succeeded = networkResponse.Succeeded;
            Message = networkResponse.Message;
            ContextualId = networkResponse.ContextualId;
            var serverException = networkResponse.ServerExceptionResponse;
            if (serverException != null && serverException.ResponseCode != ServiceExceptionResponseCode.UnknownException)
            {
                Message = serverException.ResponseCode.GetAttributeOfType<Dto.DetailedDescriptionAttribute>()?.DetailedDescription ?? Message;
            }
        }

        public override string ToString()
        {
            return string.Format("[GeneralResponse: Succeeded={0}, Message={1}]", Succeeded, Message);
        }

    }

}
