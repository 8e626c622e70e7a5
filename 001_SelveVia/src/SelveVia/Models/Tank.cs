/*
 * Data holder for a tank's identifiers, type, flags and per-company data. TankValue is an alias
 * that reads and writes Barcode, and Json.NET skips it.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SelveVia.Models;

namespace SelveVia.Models
{
    public class Tank
    {
        public int TankId { get; set; }
        
        [Obsolete("Use Barcode"), JsonIgnore]
        public string TankValue { get => this.Barcode; set => Barcode = value; }
        
        /// <summary>
        /// Value used by scanners to identify the tank that they scanned
        /// </summary>
        public string Barcode { get; set; }
        public int WellId { get; set; }
        public int TankTypeId { get; set; }
        public string ProducerId { get; set; }
        
        public int IncrementDenominator { get; set; }

        public bool IsDisabled { get; set; }
        
        public string AfeLoe { get; set; }
        
        public bool IsWater { get; set; }
        
        public string ResourceNumber { get; set; }

        /// <summary>
        /// Starts as an empty list so that items can be added without a null check, unless a caller
        /// or deserializer assigns null.
        /// </summary>
        public List<CompanyTankData> CompanyTankData { get; set; } = new List<CompanyTankData>();
        
        /// <summary>
        /// Shows the tank as its ProducerId, which may be null.
        /// </summary>
        public override string ToString()
        {
            return ProducerId;
        } 
    }
}
