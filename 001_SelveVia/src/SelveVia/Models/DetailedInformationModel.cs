/*
 * Carries detail text, a service response code with its description and detail, and a validation
 * result together as one value.
 */
using SelveVia.Dto;

namespace SelveVia.Models
{
    public class DetailedInformationModel
    {
        public string DetailedInformation { get; set; }

        public ServiceExceptionResponseCode ResponseCode { get; set; }

        public string ResponseCodeDescription { get; set; }

        public string ResponseCodeDetail { get; set; }

        public ValidationResultModel ValidationResult { get; set; }
    }
}
