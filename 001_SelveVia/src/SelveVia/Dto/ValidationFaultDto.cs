/*
 * One validation fault; Details reads the DetailedDescriptionAttribute on Code's enum member, or
 * null if there is none.
 */
using SelveVia.Models.ExtensionMethods;

namespace SelveVia.Dto
{
    public class ValidationFaultDto
    {
        public string Message { get; set; }

        public string Details => ((ServiceExceptionResponseCode)Code).GetAttributeOfType<DetailedDescriptionAttribute>()?.DetailedDescription;
        public int Code { get; set; }
    }
}
