/*
 * One well as synced from the server: its identity, lease and legal location, route, county,
 * company, coordinates, crude type, directions and time zone. Most string fields default to empty
 * rather than null.
 */
using System;
using SelveVia.Models.Enums;

namespace SelveVia.Dto {
    public class WellDTO {
        public int WellId { get; set; }
        public string API { get; set; } = "";
        public string Name { get; set; } = "";
        public int FieldId { get; set; }
        public string LeaseIdentifier { get; set; } = "";
        public string Section { get; set; } = "";
        public string Township { get; set; } = "";
        public string Range { get; set; } = "";
        public int RouteId { get; set; }
        public int CountyId { get; set; }
        /// <summary>
        /// Unlike its neighbours, FMP has no default and may be null.
        /// </summary>
        public string FMP { get; set; }
        public int CompanyId { get; set; }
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
        /// Returns Name, which is empty rather than null by default.
        /// </summary>
        public override string ToString() {
            return Name;
        }
    }
}
