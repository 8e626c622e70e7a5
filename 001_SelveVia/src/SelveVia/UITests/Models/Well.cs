/*
 * Settable data model of a well for UI tests. It holds identifiers, ownership, land-survey
 * location strings, optional coordinates and reference ids for county, basin, state, route and
 * time zone.
 */
using System;
namespace SelveVia.UITests.Models
{

    public class Well
    {
		

        public int WellId { get; set; }
        

        public string Api { get; set; }
        

        public string Name { get; set; }
        
		

        public int CompanyId { get; set; }
        

        public Nullable<int> Area { get; set; }
        
		

        public int FieldId { get; set; }
        

        /// <summary>
        /// Section, Township, Range and Quadrants are kept as strings as given, with no parsing.
        /// </summary>
        public string Section { get; set; }
        

        public string Township { get; set; }
        

        public string Range { get; set; }
        

        public string Quadrants { get; set; }
        
		

        public int CountyId { get; set; }
        

        public string Coc { get; set; }
        

        /// <summary>
        /// Lat and Lon are nullable doubles, so a well can lack coordinates.
        /// </summary>
        public Nullable<double> Lat { get; set; }
        

        public Nullable<double> Lon { get; set; }
        

        public bool IsMetered { get; set; }
        

        public string FederalId { get; set; }
        

        public string LeaseIdentifier { get; set; }
        
		

        public Nullable<int> CrudeTypeId { get; set; }
        

        public string Fmp { get; set; }
        
		

        public int BasinId { get; set; }
        
		

        public Nullable<int> RouteId { get; set; }
        
		

        public int StateId { get; set; }
        
		

        /// <summary>
        /// PreviousId and CreationDate are not nullable here, unlike on Meter, so when unset they
        /// default to 0 and DateTime.MinValue.
        /// </summary>
        public int PreviousId { get; set; }
        

        public System.DateTime CreationDate { get; set; }
        
		

        public int TimeZoneId { get; set; }
        

        public string TurnByTurnDirections { get; set; }
        
		

        public int CompanyDefinedResourceId { get; set; }
    }
}
