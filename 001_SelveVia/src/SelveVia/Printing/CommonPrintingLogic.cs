/*
 * Writes a heading and then one block of rows per additional freight charge into a Table. Charges
 * are sorted by Type, and their position in that order is appended to every automation id. A
 * charge's Version chooses between one full-width row pair and up to three narrower hours/comments
 * pairs. After that, each set flag adds a "Yes" row, and an authorization number adds a row when
 * present. Ids lists string prefixes that match the ones built here.
 */
using SelveVia.Dto.Enums;
using SelveVia.Models;
using System.Collections.Generic;
using System.Linq;

namespace SelveVia.Printing
{
    public class CommonPrintingLogic
    {
        public static void AddAdditionalFreightCharges(List<AdditionalFreightChargesModel> charges, Table currentTable)
        {
            // The heading row reserves no value space, so it is only as tall as its title.
            currentTable.Add("Additional Freight Charges", "").IncludeSpaceForValue = false;
            currentTable.LineBreak();

            // OrderBy is a stable sort, so charges with the same Type keep their input order. That
            // order fixes the index i used in their automation ids.
            var sortedCharges = charges.OrderBy(item => item.Type).ToArray();

            for (var i = 0; i < sortedCharges.Length; i++)
            {
                var charge = sortedCharges[i];
                AddAdditionalFreightCharge(currentTable, charge, i);
                // A gap follows every charge, the last one included.
                currentTable.AddGap(false);
            }
        }

        /// <summary>
        /// Works out which rows to add from the charge's fields and appends them to currentTable in
        /// a fixed order. Index is appended to each automation id, e.g. index 2 gives
        /// "AFC_ChainUp2".
        /// </summary>
        private static void AddAdditionalFreightCharge(Table currentTable, AdditionalFreightChargesModel charge, int index)
        {
            if (charge.Version == AdditionalFreightChargesModel.AdditionalFreightChargesVersion.InitialVersion)
            {
                // Ratio decimal.One gives the row the full width. The value is a delegate that
                // reads charge when invoked and formats the capture time with the culture's "g"
                // short date and time pattern.
                currentTable.Add(charge.Type.GetFriendlyString(), () => $"{charge.NumberOfHours} hours at {charge.CapturedDateTimeLocal.ToString("g")}", decimal.One).AutomationId = $"AFC_ChargeType{index}";
                currentTable.Add("Comments", () => charge.Comments, decimal.One).AutomationId = $"AFC_Comments{index}";
            }
            else
            {
                // Each demurrage kind that is set adds an hours cell of 0.24 and a comments cell
                // of 0.7, 0.94 in total. All three kinds reuse the same two ids for this index, so
                // the ids alone do not tell them apart.
                if (charge.HasLoadingDemurrage)
                {
                    currentTable.Add("Loading", () => $"{charge.LoadingDemurrageHours} hours", .24M).AutomationId = $"AFC_ChargeType{index}";
                    currentTable.Add("Loading Comments", () => charge.LoadingDemurrageComments, .7M).AutomationId = $"AFC_Comments{index}";
                }
                if (charge.HasEnRouteDemurrage)
                {
                    currentTable.Add("En Route", () => $"{charge.EnRouteDemurrageHours} hours", .24M).AutomationId = $"AFC_ChargeType{index}";
                    currentTable.Add("En Route Comments", () => charge.EnRouteDemurrageComments, .7M).AutomationId = $"AFC_Comments{index}";
                }
                if (charge.HasUnloadingDemurrage)
                {
                    currentTable.Add("Unloading", () => $"{charge.UnloadingDemurrageHours} hours", .24M).AutomationId = $"AFC_ChargeType{index}";
                    currentTable.Add("Unloading Comments", () => charge.UnloadingDemurrageComments, .7M).AutomationId = $"AFC_Comments{index}";
                }
            }

            // Flags that are false add no row at all; nothing prints "No". These rows use the Add
            // overload without a width ratio.
            if (charge.ChainUp)
            {
                currentTable.Add("Chain Up", () => "Yes").AutomationId = $"AFC_ChainUp{index}";
            }

            if (charge.GrindOut)
            {
                currentTable.Add("Grind Out", () => "Yes").AutomationId = $"AFC_GrindOut{index}";
            }

            if (charge.Split)
            {
                currentTable.Add("Split", () => "Yes").AutomationId = $"AFC_Split{index}";
            }

            if (charge.ShuttleBobTail)
            {
                // This id text must stay equal to Ids.ShuttleBobTail, spelling included.
                currentTable.Add("Shuttle / Bob Tail", () => "Yes").AutomationId = $"AFC_SuttleBobTail{index}";
            }

            if (charge.MinimumLoadCharge)
            {
                currentTable.Add("Minimum Load Charge", () => "Yes").AutomationId = $"AFC_MinimumLoadCharge{index}";
            }

            if (charge.LeaseLocationIssue)
            {
                currentTable.Add("Lease Location Issue", () => "Yes").AutomationId = $"AFC_LeaseLocationIssue{index}";
            }

            if (charge.CreateAlert)
            {
                currentTable.Add("Create Alert", () => "Yes").AutomationId = $"AFC_CreateAlert{index}";
            }

            if (charge.PumpRequired)
            {
                currentTable.Add("Pump Required", () => "Yes").AutomationId = $"AFC_PumpRequired{index}";
            }

            if (charge.H2S)
            {
                currentTable.Add("H2S", () => "Yes").AutomationId = $"AFC_H2S{index}";
            }

            // Null, empty or whitespace-only numbers add no row. The printed value is trimmed.
            if (!string.IsNullOrWhiteSpace(charge.AuthorizationNumber))
            {
                currentTable.Add("Authorization #", () => charge?.AuthorizationNumber?.Trim()).AutomationId = $"AFC_AuthorizationNumber{index}";
            }
        }

        /// <summary>
        /// Automation id prefixes matching those built in AddAdditionalFreightCharge. The charge
        /// index is appended after the prefix.
        /// </summary>
        public static class Ids
        {
            public const string ChargeType = "AFC_ChargeType";
            public const string Comments = "AFC_Comments";
            public const string ChainUp = "AFC_ChainUp";
            public const string GrindOut = "AFC_GrindOut";
            public const string Split = "AFC_Split";
            public const string ShuttleBobTail = "AFC_SuttleBobTail";
            public const string MinimumLoadCharge = "AFC_MinimumLoadCharge";
            public const string LeaseLocationIssue = "AFC_LeaseLocationIssue";
            public const string CreateAlert = "AFC_CreateAlert";
            public const string PumpRequired = "AFC_PumpRequired";
            public const string H2S = "AFC_H2S";
            public const string TruckType = "AFC_TruckType";
            public const string AuthorizationNumber = "AFC_AuthorizationNumber";

        }
    }
}
