/*
 * Holds a company's id, name and type, and maps the stored type text to the CompanyType enum and
 * back.
 */
using Newtonsoft.Json;
using System.Diagnostics;
using System.Xml.Serialization;

namespace SelveVia.Models
{
    [DebuggerDisplay("{" + nameof(CompanyName) + "}" + " " + "{" + nameof(CompanyId) + "}" + " " + "(" + "{" + nameof(CompanyType) + "}" + ")")]
	public class Company
	{
		public int CompanyId { get; set; }

        public string CompanyName { get; set; }

        public string CompanyType { get; set; }

		/// <summary>
		/// Not serialized, so only the CompanyType string is stored. Reading matches exactly and
		/// case-sensitively, so "producer" or null gives Undefined. Writing Undefined clears the
		/// string to null, and any enum value not listed leaves the string unchanged.
		/// </summary>
		[XmlIgnore]
		[JsonIgnore]
        public CompanyType CompanyTypeAsEnum
        {
            get
            {
                switch(CompanyType)
                {
				    case "Producer":
					    return Models.CompanyType.Producer;
				    case "Marketer":
					    return Models.CompanyType.Marketer;
				    case "Trucking":
					    return Models.CompanyType.Trucking;
				    default:
					    return Models.CompanyType.Undefined;
				}
            }
            set
            {
                switch (value)
                {
                    case Models.CompanyType.Producer:
                        CompanyType = "Producer";
                        break;
                    case Models.CompanyType.Marketer:
                        CompanyType = "Marketer";
                        break;
                    case Models.CompanyType.Trucking:
                        CompanyType = "Trucking";
                        break;
                    case Models.CompanyType.Undefined:
                        CompanyType = null;
                        break;
                }
            }
        }

        public override string ToString()
        {
            return CompanyName;
        }
    }
}
