using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace SelveVia.Models
{
    /// <summary>
    /// A well (lease or pad) with its location, owner and time zone.
    /// </summary>
    public class Well
    {
        public int WellId { get; set; }

        /// <summary>
        /// Another name for WellId.
        /// </summary>
        [XmlIgnore, JsonIgnore]
        public int ServerKey { get => WellId; set => WellId = value; }

        public string API { get; set; } = "";
        public string Name { get; set; } = "";
        public int FieldId { get; set; }
        public string LeaseIdentifier { get; set; } = "";
        public string Section { get; set; } = "";
        public string Township { get; set; } = "";
        public string Range { get; set; } = "";
        public int RouteId { get; set; }
        public int CountyId { get; set; }
        public string FMP { get; set; }

        /// <summary>
        /// The producer that owns the well.
        /// </summary>
        public int? CompanyId { get; set; }

        public int? Area { get; set; }
        public string Quadrants { get; set; } = "";
        public string COC { get; set; } = "";
        public decimal? Lat { get; set; }
        public decimal? Lon { get; set; }
        public bool IsMetered { get; set; }
        public int? CrudeTypeId { get; set; }
        public string TurnByTurnDirections { get; set; }
        public string ResourceNumber { get; set; }
        public int? TimeZoneId { get; set; }

        /// <summary>
        /// Quadrants, section, township and range, e.g. "NWNE 12 4N 65W".
        /// </summary>
        [XmlIgnore, JsonIgnore]
        public string LegalDescription => $"{Quadrants} {Section} {Township} {Range}";

        /// <summary>
        /// The reference values companies keep for this well.
        /// </summary>
        public List<CompanyWellData> CompanyWellData { get; set; } = new List<CompanyWellData>();

        public override string ToString()
        {
            return Name;
        }
    }
}
