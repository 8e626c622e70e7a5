/*
 * Holds a fixed, in-memory catalog of six crude types, each with a server key, a short name, an
 * ordering number and an active flag, and hands the same list to every caller. ToString returns
 * the name, so a type shows as its short name wherever it is bound to text.
 */
using System;
using System.Collections.Generic;

namespace SelveVia.Models
{
    public class CrudeTypeModel
    {
        /// <summary>
        /// Returns the shared static list itself. The read-only interface stops callers adding or
        /// removing entries, but each item's setters still change the one copy that every caller
        /// sees.
        /// </summary>
        public static IReadOnlyCollection<CrudeTypeModel> GetStandardCrudeTypes()
        {
            return crudeTypes;
        }

        static List<CrudeTypeModel> crudeTypes = new List<CrudeTypeModel>()
        {
            new CrudeTypeModel()
            {
                ServerKey = 1,
                Name = "BLK",
                IsActive = true,
                Ordering = 1,
            },
            new CrudeTypeModel()
            {
                ServerKey = 2,
                Name = "YEL",
                IsActive = true,
                Ordering = 2,
            },
            new CrudeTypeModel()
            {
                ServerKey = 3,
                Name = "SWT",
                IsActive = true,
                Ordering = 3,
            },
            new CrudeTypeModel()
            {
                ServerKey = 4,
                Name = "SOUR",
                IsActive = true,
                Ordering = 4,
            },
            new CrudeTypeModel()
            {
                ServerKey = 5,
                Name = "COND",
                IsActive = true,
                Ordering = 5,
            },
            new CrudeTypeModel()
            {
                ServerKey = 6,
                Name = "H2S",
                IsActive = true,
                Ordering = 6,
            },
        };

        /// <summary>
        /// Alias that reads and writes ServerKey, so both names always hold the same value.
        /// </summary>
        [Obsolete("Use ServerKey")]
        public int RemoteId
        {
            get { return ServerKey; }
            set { ServerKey = value; }
        }

        public int ServerKey { get; set; }

        public string Name { get; set; }

        public int Ordering { get; set; }

        public bool IsActive { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
