/*
 * Holds the list of validation faults, which is null until assigned.
 */
using System.Collections.Generic;

namespace SelveVia.Dto
{
    public class ValidationResultDto
    {
        public List<ValidationFaultDto> Faults { get; set; }
    }
}
