using System.Collections.Generic;
using SelveVia.Dto;

namespace SelveVia.Models
{
    /// <summary>
    /// The validation faults a server reply carried with its detail.
    /// </summary>
    public class ValidationResultModel
    {
        public List<ValidationFaultDto> Faults { get; set; } = new List<ValidationFaultDto>();
    }
}
