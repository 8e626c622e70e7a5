/*
 * Lays out a water ticket, and separately a delivery ticket, as rows of cells whose widths are
 * fractions of a row, with LineBreak closing each row and AddGap separating sections. Most water
 * ticket values go through a local helper that hands the table a value function and compares the
 * value with a voided ticket when one is given. Names are read from the ticket's asset snapshot
 * first and only then looked up by id through the IFinder taken from the container. Delivery
 * tickets reuse the destination and seal helpers with an id prefix, and show heights split into
 * feet, inches and fraction cells under a header row.
 */
using System;
using System.Linq;
using IxleRia.Printing;
using SelveVia;
using SelveVia.Dto;
using SelveVia.Enums;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Math;
using SelveVia.Models;
using SelveVia.Printing;
using Cell = SelveVia.Printing.Cell;

namespace WaterTicket.Printing
{
    /// <summary>
    /// Builds water tickets and their delivery tickets as table cells, for the ticket screen and
    /// the printer. Cells carry automation ids made of a prefix and their label, which the ticket
    /// pages use to find the cells a tap edits.
    /// </summary>
    public class WaterTicketTablePrintBuilder
    {
        /// <summary>
        /// Heights show in quarter inches.
        /// </summary>
        const int HeightDenominator = 4;

        /// <summary>
        /// Options read by AddWaterTicketToTable: the two flags add optional blocks, and a non-null
        /// VoidedTicket turns on the value comparison.
        /// </summary>
        public class GetTableParameters
        {
            /// <summary>
            /// Adds a titled block of empty lines after the comments, at the end of the water
            /// ticket.
            /// </summary>
            public bool IncludeAdditionalCommentsBlock;

            /// <summary>
            /// Adds a full-width, borderless, small-font note row directly under the header row.
            /// </summary>
            public bool IncludeCopyInfoAtTop;

            /// <summary>
            /// When set, each value that differs on it shows as "old -> new".
            /// </summary>
            public WaterTicketModel VoidedTicket;

            public DisplayMode DeliveryTicketDisplayMode;
        }

        /// <summary>
        /// Fixed automation ids and prefixes. Seal ids are a prefix plus the valve name plus the
        /// seal type, and most delivery ids are DeliveryPrefix plus a cell title, e.g.
        /// "DeliveryTicket Comment".
        /// </summary>
        public class Ids
        {
            public const string SelveViaTicketNumber = "SelveViaTicketNumber";
            public const string DeliveryTicketNumber = "DeliveryTicketNumber";
            public const string DeliveryPrefix = "DeliveryTicket ";
            public const string DeliveryStartTime = "DeliveryTicketStartTime";
            public const string DeliveryEndTime = "DeliveryTicketEndTime";
            public const string DeliveryTruckVolume = "DeliveryTruckVolume";
            public const string SourceSealPrefix = "Source";
            public const string DestinationSealPrefix = "Destination";
        }

        /// <summary>
        /// Starts an empty table and fills it with the water ticket alone; delivery tickets can be
        /// appended to the same table with AddDeliveryTicket.
        /// </summary>
        public static Table GetWaterTicketTable(GetTableParameters parameters, WaterTicketModel waterTicket, WaterTicketModel parentTicket)
        {
            var table = new Table();
            AddWaterTicketToTable(parameters, waterTicket, parentTicket, table);
            return table;
        }

        /// <summary>
        /// parentTicket is the ticket a split ticket was split from, or null.
        /// </summary>
        public static void AddWaterTicketToTable(GetTableParameters parameters, WaterTicketModel waterTicket, WaterTicketModel parentTicket, Table table)
        {
            // Fetched once and captured by the value functions below, so every lookup in this
            // table uses the same finder.
            var finder = Container.Get<IFinder>();
            var voided = parameters.VoidedTicket;

            // Every cell made here compares: the value function runs on the current ticket and,
            // when there is one, on the voided ticket, and Compare joins the two. The title
            // doubles as the automation id, so two cells with the same title would share an id.
            Cell Add(string title, Func<WaterTicketModel, string> value, decimal blocks)
            {
                // With no voided ticket, the previous value is null and the flag is false, so
                // Compare returns the current value alone.
                var cell = table.Add(title, () => Compare(value(waterTicket), voided == null ? null : value(voided), voided != null), blocks);
                cell.AutomationId = title;
                return cell;
            }

            // The header row is three borderless thirds added with table.Add directly, so none of
            // them is compared with the voided ticket.
            var companyCell = table.Add("", () => GetTruckingCompanyName(waterTicket, finder), 1M / 3M);
            companyCell.BorderThickness = 0;
            var titleCell = table.Add("", () => "Water Ticket", 1M / 3M);
            titleCell.BorderThickness = 0;
            titleCell.Centered = true;
            // Until the ticket has a number, the cell shows a placeholder text instead of staying
            // empty.
            var numberCell = table.Add("", () => waterTicket.SelveViaTicketNumber.IsNullOrEmpty() ? "Issued after submit" : waterTicket.SelveViaTicketNumber, 1M / 3M);
            numberCell.BorderThickness = 0;
            numberCell.AutomationId = Ids.SelveViaTicketNumber;
            table.LineBreak();

            if (parameters.IncludeCopyInfoAtTop)
            {
                var copyInfoCell = table.Add("", () => "SelveVia copy of the water ticket. The original water ticket can be accessed at www.ticketportal.example or on the driver's phone.", 1M);
                copyInfoCell.BorderThickness = 0;
                copyInfoCell.ValueFontSize = FontSize.Small;
                table.LineBreak();
            }

            // A ticket passed as its own parent gets no Split From row.
            if (parentTicket != null && parentTicket != waterTicket)
            {
                // The function ignores its ticket argument and reads the parent for both sides, so
                // the comparison never shows an arrow here.
                Add("Split From", ticket => parentTicket.SelveViaTicketNumber, 1M);
                table.LineBreak();
            }

            // Save time goes from UTC ticks to the ticket's own time zone, in the short date and
            // time format "g".
            Add("Save Date", ticket => ticket.ToLocal(ticket.TicketSaveTimeUtcTicks).ToString("g"), 1M / 3M);
            Add("HAZMAT Class", ticket => ticket.AssetSnapShot?.MaterialDesc ?? finder.GetMaterialByKey(ticket.MaterialId)?.MaterialDesc, 1M / 3M);
            Add("Load", ticket => ticket.IsRejected ? "Rejected" : "Accepted", 1M / 3M);
            table.LineBreak();

            // Each row's widths add up to 1 (halves or thirds) before LineBreak. The snapshot name
            // wins over the company looked up by id.
            Add("Hauling for", ticket => ticket.AssetSnapShot?.PrimaryTruckingCompanyName ?? finder.GetCompanyByKey(ticket.PrimaryTruckingCompanyId)?.CompanyName, 0.5M);
            // Has no finder fallback, so a ticket without a snapshot shows an empty trucker.
            Add("Trucker", ticket => ticket.AssetSnapShot?.TruckDriverName, 0.5M);
            table.LineBreak();

            Add("Lease/Pad Name", ticket => ticket.AssetSnapShot?.SourceLeasePadName ?? finder.GetWellByKey(ticket.SourceWellId)?.Name, 0.5M);
            // The ticket holds no field id, so the field is reached through the source well's
            // FieldId. A well that is not found passes a null key on to GetFieldByKey.
            Add("Field", ticket => ticket.AssetSnapShot?.SourceFieldName ?? finder.GetFieldByKey(finder.GetWellByKey(ticket.SourceWellId)?.FieldId)?.FieldName, 0.5M);
            table.LineBreak();

            Add("Tank", ticket => ticket.AssetSnapShot?.SourceTankProducerTankNumber ?? finder.GetTankByKey(ticket.SourceTankId)?.ProducerId, 0.5M);
            // The tank size is reached the same way, through the source tank's TankTypeId.
            Add("Tank Size", ticket => ticket.AssetSnapShot?.SourceTankCapacityDescription ?? finder.GetTankTypeByKey(finder.GetTankByKey(ticket.SourceTankId)?.TankTypeId)?.TankDescription, 0.5M);
            table.LineBreak();

            Add("Product Type", ticket =>
            {
                // The product type is not part of the snapshot and is always looked up in the
                // synced list. An unknown id gives an empty cell.
                var productType = finder.GetAllProductTypes().FirstOrDefault(item => item.ProductTypeId == ticket.ProductTypeId);
                return productType != null ? Strings.Get(productType.StringId) : null;
            }, 1M / 3M);
            Add("Truck #", ticket => ticket.TruckNumber, 1M / 3M);
            Add("Trailer #", ticket => ticket.TrailerNumber, 1M / 3M);
            table.LineBreak();

            // Whether the row appears depends only on the current ticket; the voided ticket is not
            // consulted for this decision.
            if (!waterTicket.AfeLoe.IsNullOrEmpty())
            {
                Add("AFE/LOE", ticket => ticket.AfeLoe, 1M);
                table.LineBreak();
            }

            table.AddGap();
            // HeightText returns null for a reading that was not taken, so the cell stays empty
            // instead of showing zero.
            Add("Opening Height", ticket => HeightText(ticket.OpeningTankHeightInches), 0.5M);
            Add("Color Cut Height", ticket => HeightText(ticket.OpeningColorCutHeightInches), 0.5M);
            table.LineBreak();
            Add("Closing Height", ticket => HeightText(ticket.ClosingTankHeightInches), 0.5M);
            Add("Closing Color Cut Height", ticket => HeightText(ticket.ClosingColorCutHeightInches), 0.5M);
            table.LineBreak();

            // Entered Volume is the raw meter figure; Volume Removed is computed from the heights
            // and the source tank type.
            Add("Entered Volume", ticket => ticket.TruckMeterVolume?.ToString(), 0.5M);
            Add("Volume Removed", ticket => GetVolumeRemoved(ticket, finder), 0.5M);
            table.LineBreak();

            if (waterTicket.ValidTank != null)
            {
                // Gravity shows one decimal, temperature at most one, and BS&W up to three
                // decimals plus a percent sign, e.g. 0.25 shows as "0.25%".
                Add("Observed Gravity", ticket => ticket.ValidTank?.ObsGravity?.ToString("0.0"), 1M / 3M);
                Add("Observed Temperature", ticket => ticket.ValidTank?.ObsTemp?.ToString("0.#"), 1M / 3M);
                Add("BS&W", ticket => ticket.ValidTank?.BswPercentage == null ? null : ticket.ValidTank.BswPercentage.Value.ToString("0.###") + "%", 1M / 3M);
                table.LineBreak();
            }

            // Water ticket seals get the "Source" prefix. The destination cells get an empty
            // prefix, so their ids equal their titles, like the other cells here.
            AddSeals(waterTicket, Ids.SourceSealPrefix, table);
            AddDestination(waterTicket, "", table, finder);

            if (!waterTicket.Comments.IsNullOrEmpty())
            {
                table.AddGap();
                Add("Comments", ticket => ticket.Comments, 1M);
                table.LineBreak();
            }

            if (parameters.IncludeAdditionalCommentsBlock)
            {
                table.AddGap();
                // The value is a plain string of four newlines, which leaves an empty area; it is
                // not passed through Compare.
                var commentsBlock = table.Add("Additional Comments", "\n\n\n\n", 1M);
                commentsBlock.AutomationId = "Additional Comments";
                table.LineBreak();
            }
        }

        /// <summary>
        /// Adds a delivery ticket of waterTicket, whose time zone its times are shown in.
        /// </summary>
        public static void AddDeliveryTicket(GetTableParameters parameters, WaterDeliveryTicket deliveryTicket, WaterTicketModel waterTicket, Table table)
        {
            // Delivery cells are added straight to the table and are never compared with a voided
            // ticket.
            var finder = Container.Get<IFinder>();
            table.AddTag("Delivery Ticket");

            // A blank borderless third keeps the title in the middle third, matching the water
            // ticket header, where the company name fills that spot.
            var blankCell = table.Add("", "", 1M / 3M);
            blankCell.BorderThickness = 0;
            var titleCell = table.Add("", () => "Delivery Ticket", 1M / 3M);
            titleCell.BorderThickness = 0;
            titleCell.Centered = true;
            var numberCell = table.Add("", () => deliveryTicket.SelveViaTicketNumber, 1M / 3M);
            numberCell.BorderThickness = 0;
            numberCell.AutomationId = Ids.DeliveryTicketNumber;
            table.LineBreak();

            // Times are converted with the water ticket's time zone. A missing time gives an empty
            // cell through the null-conditional ToString.
            table.Add("Date", () => waterTicket.ToNullableLocal(deliveryTicket.SaveTimeUtc)?.ToString("g"), 1M / 3M).AutomationId = Ids.DeliveryPrefix + "Date";
            table.Add("Start Unloading", () => waterTicket.ToNullableLocal(deliveryTicket.StartUnloadingTimeUtc)?.ToString("g"), 1M / 3M).AutomationId = Ids.DeliveryStartTime;
            table.Add("Stop Unloading", () => waterTicket.ToNullableLocal(deliveryTicket.StopUnloadingTimeUtc)?.ToString("g"), 1M / 3M).AutomationId = Ids.DeliveryEndTime;
            table.LineBreak();

            AddDestination(deliveryTicket, Ids.DeliveryPrefix, table, finder);

            table.AddGap();
            // The height block is a header row and then four rows, all in the same 0.31 / 0.23
            // column widths.
            AddHeightHeader(table);
            AddHeightRow(table, "Beginning", "DeliveryOpenHeight", deliveryTicket.OpeningTankHeightInches);
            AddHeightRow(table, "Color Cut", "DeliveryOpenColorCut", deliveryTicket.OpeningColorCutHeightInches);
            AddHeightRow(table, "Closing", "DeliveryCloseHeight", deliveryTicket.ClosingTankHeightInches);
            AddHeightRow(table, "Closing Color Cut", "DeliveryCloseColorCut", deliveryTicket.ClosingColorCutHeightInches);

            // Gross Barrels takes a whole row. Its id is DeliveryTruckVolume, not a prefixed
            // title.
            table.Add("Gross Barrels", () => GetDeliveredBarrels(deliveryTicket, finder), 1M).AutomationId = Ids.DeliveryTruckVolume;
            table.LineBreak();

            AddSeals(deliveryTicket, Ids.DestinationSealPrefix, table);

            table.Add("Comment", () => deliveryTicket.Comments, 1M).AutomationId = Ids.DeliveryPrefix + "Comment";
            table.LineBreak();
        }

        /// <summary>
        /// Where the load went, by the kind of destination chosen; the snapshot taken when the
        /// ticket was saved wins over what the synced data says now.
        /// </summary>
        static void AddDestination(WaterTicketModelBase ticket, string automationIdPrefix, Table table, IFinder finder)
        {
            // Prefixes the automation id with the caller's prefix, e.g. "DeliveryTicket
            // Destination" for a delivery ticket and plain "Destination" for a water ticket.
            void AddDestinationCell(string title, Func<string> value, decimal blocks)
            {
                table.Add(title, value, blocks).AutomationId = automationIdPrefix + title;
            }

            // A location type not listed below adds nothing and also skips the line break, so no
            // empty row is closed.
            switch (ticket.DestinationLocationType)
            {
                case ExpenseTicketLocationType.Unspecified:
                case ExpenseTicketLocationType.ManuallyEnteredFacility:
                    // Unspecified and manually entered destinations are stored on the ticket
                    // itself and need no lookup.
                    AddDestinationCell("Destination", () => ticket.Destination?.DestinationDesc, 0.5M);
                    AddDestinationCell("Facility Operator", () => ticket.Destination?.FacilityOperator, 0.5M);
                    break;
                case ExpenseTicketLocationType.PredefinedFacility:
                    // The lookup runs once, while the cells are built; the value functions only
                    // read its result, and the snapshot still wins.
                    var deliveryLocation = finder.GetWaterTicketDeliveryLocation(ticket.DeliveryLocationNumber);
                    AddDestinationCell("Destination", () => ticket.AssetSnapShot?.DestinationFacilityName ?? deliveryLocation?.FacilityName, 0.5M);
                    AddDestinationCell("Facility Operator", () => ticket.AssetSnapShot?.DestinationFacilityOperator ?? deliveryLocation?.FacilityOperator, 0.5M);
                    break;
                case ExpenseTicketLocationType.Tank:
                    var destinationTank = finder.GetTankByKey(ticket.DestinationTankId);
                    // The well comes from the destination tank through GetAssociatedWell, because
                    // the ticket stores only the tank id.
                    AddDestinationCell("Destination Well", () => ticket.AssetSnapShot?.DestinationLeasePadName ?? finder.GetAssociatedWell(destinationTank)?.Name, 0.5M);
                    AddDestinationCell("Destination Tank", () => ticket.AssetSnapShot?.DestinationTankProducerTankNumber ?? destinationTank?.ProducerId, 0.5M);
                    break;
                case ExpenseTicketLocationType.NoDestination:
                    // Takes a full row, since there is no second value to pair it with.
                    AddDestinationCell("Destination", () => "No Destination Entered", 1M);
                    break;
                default:
                    return;
            }

            table.LineBreak();
        }

        /// <summary>
        /// One cell a seal, in the gauger's order, named by valve and seal type.
        /// </summary>
        static void AddSeals(WaterTicketModelBase ticket, string automationIdPrefix, Table table)
        {
            // Seals without a value are dropped before sorting. The order uses the gauger's sort
            // index, while the label below uses the water trucker's valve name.
            var seals = ticket.AllSeals.Where(item => !string.IsNullOrEmpty(item.SealValue)).OrderBy(item => SealExtensions.SealToSortIndex(item, UserRole.Gauger)).ToArray();
            foreach (var seal in seals)
            {
                var valveName = seal.ValveType.GetFriendlyName(UserRole.WaterTrucker);
                // The id uses the seal type's enum text, not its friendly name: prefix plus valve
                // name plus SealType.
                table.Add($"{valveName} {seal.SealType.GetFriendlyName()}", () => seal.SealValue, 0.5M).AutomationId = automationIdPrefix + valveName + seal.SealType;
            }

            // With no seals, no row was started, so no line break is added.
            if (seals.Any())
            {
                table.LineBreak();
            }
        }

        static void AddHeightHeader(Table table)
        {
            // The widths add up to 0.31 + 3 × 0.23 = 1.00, one full row. These title-only cells
            // reserve no space for a value.
            foreach (var (title, blocks) in new[] { ("", 0.31M), ("Feet", 0.23M), ("In.", 0.23M), ("Fr.", 0.23M) })
            {
                table.Add(title, "", blocks).IncludeSpaceForValue = false;
            }

            table.LineBreak();
        }

        /// <summary>
        /// A height as feet, inches and a fraction, in cells named automationIdStem plus Feet,
        /// Inches and Fraction.
        /// </summary>
        static void AddHeightRow(Table table, string title, string automationIdStem, decimal? totalInches)
        {
            // A null height still produces all three cells, with null values, so each row keeps
            // its automation ids.
            var measurement = totalInches == null ? null : new Measurement(totalInches.Value, HeightDenominator);
            // The first column shows the row label as its value with no title space, lined up
            // under the header's blank 0.31 cell.
            table.Add(null, title, 0.31M).IncludeSpaceForTitle = false;
            foreach (var (part, value, blocks) in new[]
            {
                ("Feet", measurement?.Feet.ToString(), 0.23M),
                ("Inches", measurement?.Inches.ToString(), 0.23M),
                ("Fraction", measurement == null ? null : $"{measurement.FractionNumerator}/{measurement.FractionDenominator}", 0.23M),
            })
            {
                var cell = table.Add(null, value, blocks);
                cell.IncludeSpaceForTitle = false;
                // For example, the stem "DeliveryOpenHeight" gives DeliveryOpenHeightFeet,
                // DeliveryOpenHeightInches and DeliveryOpenHeightFraction.
                cell.AutomationId = automationIdStem + part;
            }

            table.LineBreak();
        }

        static string HeightText(decimal? totalInches)
        {
            // Single-cell form of the same measurement, used by the water ticket's height cells.
            return totalInches == null ? null : new Measurement(totalInches.Value, HeightDenominator).ToFtInDisplay();
        }

        static string Compare(string current, string previous, bool hasVoidedTicket)
        {
            // Shows an arrow only when a voided ticket exists and the values differ. For example,
            // "120" then "118" gives "120 -> 118", and a null previous value gives " -> 118".
            return hasVoidedTicket && current != previous ? previous + " -> " + current : current;
        }

        /// <summary>
        /// Loading drains the source tank, so what was removed is opening minus closing height.
        /// </summary>
        static string GetVolumeRemoved(WaterTicketModel ticket, IFinder finder)
        {
            // Uses the tank type from synced data through the current SourceTankId, because the
            // snapshot holds only the capacity text.
            var tankType = finder.GetTankTypeByKey(finder.GetTankByKey(ticket.SourceTankId)?.TankTypeId);
            if (ticket.OpeningTankHeightInches == null || ticket.ClosingTankHeightInches == null || tankType == null)
            {
                return null;
            }

            // An opening height of 120 and a closing height of 96 pass 24 inches to
            // InchesToBarrels, and the barrels are rounded to two decimals before ToString.
            return System.Math.Round(MathHelper.InchesToBarrels(ticket.OpeningTankHeightInches.Value - ticket.ClosingTankHeightInches.Value, tankType), 2).ToString();
        }

        /// <summary>
        /// The volume the driver entered, else what the destination tank rose by.
        /// </summary>
        static string GetDeliveredBarrels(WaterDeliveryTicket deliveryTicket, IFinder finder)
        {
            // A meter volume wins over the heights, e.g. 150 shows as "150.00".
            if (deliveryTicket.TruckMeterVolume != null)
            {
                return deliveryTicket.TruckMeterVolume.Value.ToString("0.00");
            }

            var tankType = finder.GetTankTypeByKey(finder.GetTankByKey(deliveryTicket.DestinationTankId)?.TankTypeId);
            if (deliveryTicket.OpeningTankHeightInches == null || deliveryTicket.ClosingTankHeightInches == null || tankType == null)
            {
                return null;
            }

            // Delivery fills the destination tank, so the difference is closing minus opening. The
            // result is formatted with "0.00" rather than passed through Math.Round.
            return MathHelper.InchesToBarrels(deliveryTicket.ClosingTankHeightInches.Value - deliveryTicket.OpeningTankHeightInches.Value, tankType).ToString("0.00");
        }

        static string GetTruckingCompanyName(WaterTicketModel waterTicket, IFinder finder)
        {
            // Falls back to the creator's company, while the Hauling for cell falls back to the
            // primary trucking company. With a snapshot, both cells show the snapshot's primary
            // trucking name.
            return waterTicket.AssetSnapShot?.PrimaryTruckingCompanyName ?? finder.GetCompanyByKey(new int?(waterTicket.CreatorCompanyId))?.CompanyName;
        }
    }
}
