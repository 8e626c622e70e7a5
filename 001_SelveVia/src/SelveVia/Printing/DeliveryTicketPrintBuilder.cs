/*
 * Lays out one delivery ticket as rows of cells in a Table. FillTable stores the ticket, the
 * automation-id index and the target table in static fields. It then adds the header, transaction,
 * destination, meter, mileage and weight, unloading-time and comment sections in that order, with
 * gaps between them. Each value is supplied as a lambda that Table.Add runs at once; if the lambda
 * throws, the cell shows "Unknown". The private helpers read only the static fields, so they work
 * only after FillTable has set them, and each FillTable call replaces them.
 */
using SelveVia.Models;
using System;

namespace SelveVia.Printing
{
    public class DeliveryTicketPrintBuilder
    {
        /// <summary>
        /// Per-call state for the helpers. UpdateAutomationId puts AutomationIdPrefix in front of
        /// each automation id and AutomationIdIndex after it, following an underscore.
        /// </summary>
        private class PrintingContext
        {
            public DeliveryTicketModel CurrentTicket;
            public string AutomationIdPrefix;
            public int AutomationIdIndex;
        }

        /// <summary>
        /// Both statics are overwritten by every FillTable call and read by the private Add and the
        /// section helpers.
        /// </summary>
        private static PrintingContext DefaultContext;
        private static Table currentTable;

        /// <summary>
        /// Cell titles that also serve as automation-id bases, usually suffixed with "_" and the
        /// ticket index. DeliveryTicketNumber uses nameof, so its value is its own name.
        /// </summary>
        public class Ids
        {
            public const string DeliveryTicketNumber = nameof(DeliveryTicketNumber);
            public const string TransactionNumber = "Transaction #";
            public const string RailCarNumber = "Rail Car #";
            public const string DeliveryDate = "Delivery Date";
            public const string Destination = "Destination";
            public const string FacilityOperator = "Facility Operator";
            public const string ForTheAccountOf = "For the Account of";

            public const string MeterObservedTemperature = "Delivery Observed Temp";
            public const string MeterSpecificGravity = "Delivery Specific Grav";
            public const string MeterObservedGravity = "Delivery Observed Grav";
            public const string MeterCorrectedGravity = "Delivery Corrected Grav";
            public const string MeterAverageTemperature = "Delivery Average Temp";
            public const string OpenMeter = "Delivery Open Meter";
            public const string CloseMeter = "Delivery Close Meter";
            public const string MeterGrossVolume = "Delivery Gross Volume";
            public const string MeterBswPercentage = "Delivery Meter BS&W %";
            public const string MeterBswDepth = "Delivery Meter BS&W Depth";
            public const string MeterFactor = "Delivery Meter Meter Factor";
            public const string MeterNetVolume = "Delivery Net Volume";

            public const string Mileage = "Mileage";
            public const string BillableBarrels = "Billable Barrels";

            public const string TareWeight = "Tare Weight";
            public const string NetWeight = "Net Weight";
            public const string GrossWeight = "Gross Weight";
            public const string UnloadedWeight = "Unloaded Weight";

            public const string UnloadingStart = "Unloading Start";
            public const string UnloadingStop = "Unloading Stop";

            public const string DeliveryTicketComment = "Delivery Ticket Comment";
        }

        /// <summary>
        /// Builds a new table for a single ticket, which always gets index 0.
        /// </summary>
        public static Table GetTable(DeliveryTicketModel model)
        {
            Table table = new Table();
            FillTable(table, model);
            return table;
        }

        /// <summary>
        /// Appends to the table passed in, so several tickets can share one table when each uses a
        /// different automationIdIndex. The tag is added before any cells, so it records the last
        /// cell already in the table. That makes Split("Delivery Ticket") cut just before this
        /// ticket's cells.
        /// </summary>
        public static void FillTable(Table table, DeliveryTicketModel model, int automationIdIndex = 0)
        {
            table.AddTag("Delivery Ticket");

            DefaultContext = new PrintingContext();
            DefaultContext.CurrentTicket = model;
            DefaultContext.AutomationIdIndex = automationIdIndex;

            currentTable = table;

            //First line
            Add("", () => { return ""; }).BorderThickness = 0;
            // The first row holds three borderless third-width cells: a blank, the heading and the
            // ticket number. The blank pushes the heading into the middle column.
            Add("", () => { return "Delivery Ticket"; }).BorderThickness = 0;
            Cell ticketNumberCell = Add("", () => { return model.SelveViaTicketNumber; });
            // Replaces the id that Add built from the empty title, which would be just "_" plus
            // the index, with a named id.
            ticketNumberCell.AutomationId = $"{Ids.DeliveryTicketNumber}_{DefaultContext.AutomationIdIndex}";
            ticketNumberCell.BorderThickness = 0;

            // Only sets a flag, so the next cell added starts a new row.
            table.LineBreak();

            //Second line title
            Add(Ids.TransactionNumber, () => { return model.TicketDeliveryData.DeliveryTicketNumber; });
            Add(Ids.RailCarNumber, () => { return model.TicketDeliveryData.RailCarNumber; });
            // The delivery date is the stop-unloading event time, converted to local display using
            // the ticket's time-zone id. This is the same value the Unloading Stop cell shows
            // later.
            Add(Ids.DeliveryDate, () =>
            {
                int timeZone = model.TimeZoneId;

                return model.RecordedTimedEvents.EventTimeUtcFor(TimedEventType.StopUnloading)
                            .UtcToLocalDisplayString(timeZone, false);
            });

            table.LineBreak();


            //3rd line
            Add(Ids.Destination, () => { return model.Destination.DestinationDesc; });
            Add(Ids.FacilityOperator, () => { return model.Destination.FacilityOperator; });
            Add(Ids.ForTheAccountOf, () => { return model.Destination.Account; });

            // Each gap ends the current row, adds a borderless spacer row and makes the next
            // section start on a new row.
            table.AddGap();

            AddMeterMeasures(table);

            table.AddGap();

            AddMileageBillableAndWeight();

            table.AddGap();

            AddUnloadingStartAndStopTimes();

            table.AddGap();

            AddComments();
        }

        /// <summary>
        /// Adds at most one comment row. Its automation id is built from
        /// DefaultContext.AutomationIdIndex.
        /// </summary>
        private static void AddComments(int automationIdIndex = 0)
        {
            // The null-conditional chain means a missing ticket, delivery data or comment model
            // produces no row instead of an exception.
            CommentModel comment = DefaultContext.CurrentTicket?.TicketDeliveryData?.Comments;

            if (comment?.Comments != null)
            {
                AddCommentRow(currentTable, DefaultContext.CurrentTicket, "Delivery Comment", comment.Comments, comment.CommentTimeUtc, "", $"{Ids.DeliveryTicketComment}_{DefaultContext.AutomationIdIndex}");
            }
        }

        /// <summary>
        /// Writes a half-width comment cell plus two quarter-width cells for the time and the
        /// driver name. It calls Table.Add directly, so the comment cell's id is the override or
        /// the bare title, without the usual index suffix.
        /// </summary>
        private static void AddCommentRow(Table table, DeliveryTicketModel ticket, string title, string commentText, DateTime utcDate, string driverName, string overridingAutomationId = null)
        {
            table.Add(title, commentText, .5m)
                 .AutomationId = overridingAutomationId ?? title;

            string time = "";
            // A default DateTime (year 1) or any date up to 2000 leaves the time blank. A
            // conversion that throws is also left blank.
            if (utcDate.Year > 2000)
            {
                try
                {
                    time = utcDate.UtcToLocalDisplayString(ticket.TimeZoneId, false);
                }
                catch
                {
                }
            }

            table.Add("", time, .25m);
            table.Add("", driverName, .25m);
        }

        /// <summary>
        /// Start takes half a row and stop a third. Because the next cell begins a new row, or stop
        /// is the last cell, GetProcessedCells stretches stop to the paper edge.
        /// </summary>
        private static void AddUnloadingStartAndStopTimes()
        {
            DeliveryTicketModel ticket = DefaultContext.CurrentTicket;
            int timeZoneId = ticket.TimeZoneId;

            Add(Ids.UnloadingStart, () =>
            {
                return ticket.RecordedTimedEvents.EventTimeUtcFor(TimedEventType.StartUnloading).UtcToLocalDisplayString(timeZoneId, false);
            }, .5m)
            .AutomationId = $"{Ids.UnloadingStart}_{DefaultContext.AutomationIdIndex}";

            Add(Ids.UnloadingStop, () =>
            {
                return ticket.RecordedTimedEvents.EventTimeUtcFor(TimedEventType.StopUnloading).UtcToLocalDisplayString(timeZoneId, false);
            })
            .AutomationId = $"{Ids.UnloadingStop}_{DefaultContext.AutomationIdIndex}";
        }

        /// <summary>
        /// Lays out three rows of four quarter-width cells. Each value is formatted with its
        /// measure's DecimalFormat. A null value makes ToString unreachable, so the cell text is
        /// null.
        /// </summary>
        private static void AddMeterMeasures(Table table)
        {
            var model = DefaultContext.CurrentTicket;
            var data = model.TicketDeliveryData;

            Add("Observed Temp", () =>
            {
                return data.ObsTemperature?.ToString(MeterMeasureValue.ObservedTemperature.DecimalFormat);
            }, .25m)
            .AutomationId = $"{Ids.MeterObservedTemperature}_{DefaultContext.AutomationIdIndex}";

            Add("Specific Grav", () =>
            {
                return data.SpecificGravity?.ToString(MeterMeasureValue.SpecificGravity.DecimalFormat);
            }, .25m)
            .AutomationId = $"{Ids.MeterSpecificGravity}_{DefaultContext.AutomationIdIndex}";

            Add("Observed Grav", () =>
            {
                return data.ObsGravity?.ToString(MeterMeasureValue.ObservedGravity.DecimalFormat);
            }, .25m)
            .AutomationId = $"{Ids.MeterObservedGravity}_{DefaultContext.AutomationIdIndex}";

            Add("Corrected Grav", () =>
            {
                return data.ActualGravity?.ToString(MeterMeasureValue.CorrectedGravity.DecimalFormat);
            }, .25m)
            .AutomationId = $"{Ids.MeterCorrectedGravity}_{DefaultContext.AutomationIdIndex}";

            currentTable.LineBreak();

            Add("Average Temp", () =>
            {
                return data.AverageTemp?.ToString(MeterMeasureValue.AverageTemperature.DecimalFormat);
            }, .25m)
            .AutomationId = $"{Ids.MeterAverageTemperature}_{DefaultContext.AutomationIdIndex}";

            Add("Open Meter", () =>
            {
                return data.OpenMeter?.ToString(MeterMeasureValue.OpenReading.DecimalFormat);
            }, .25m)
            .AutomationId = $"{Ids.OpenMeter}_{DefaultContext.AutomationIdIndex}";

            Add("Close Meter", () =>
            {
                return data.CloseMeter?.ToString(MeterMeasureValue.CloseReading.DecimalFormat);
            }, .25m)
            .AutomationId = $"{Ids.CloseMeter}_{DefaultContext.AutomationIdIndex}";

            Add("Gross Volume", () =>
            {
                return data.GrossVolume?.ToString(MeterMeasureValue.GrossVolume.DecimalFormat);
            }, .25m)
            .AutomationId = $"{Ids.MeterGrossVolume}_{DefaultContext.AutomationIdIndex}";


            currentTable.LineBreak();

            Add("BS&W %", () =>
            {
                return data.Bsw?.ToString(MeterMeasureValue.BswPercent.DecimalFormat);
            }, .25m)
            .AutomationId = $"{Ids.MeterBswPercentage}_{DefaultContext.AutomationIdIndex}";

            Add("Meter Factor", () =>
            {
                return data.MeterFactor?.ToString(MeterMeasureValue.MeterFactor.DecimalFormat);
            }, .25m)
            .AutomationId = $"{Ids.MeterFactor}_{DefaultContext.AutomationIdIndex}";


            // An empty placeholder keeps Net Volume in the fourth column, under Gross Volume.
            Add("", () => { return ""; }, .25m);

            Add("Net Volume", () =>
            {
                return data.NetVolume?.ToString(MeterMeasureValue.NetVolume.DecimalFormat);
            }, .25m)
            .AutomationId = $"{Ids.MeterNetVolume}_{DefaultContext.AutomationIdIndex}";
        }

        /// <summary>
        /// Adds six third-width cells without any LineBreak, so width overflow splits them into two
        /// rows of three. Each width is 0.33333333 - 0.0001 = 0.33323333 of the paper: three of
        /// them total 0.99969999, and a fourth would exceed 1.
        /// </summary>
        private static void AddMileageBillableAndWeight()
        {
            TicketDeliveryDataModel data = DefaultContext.CurrentTicket.TicketDeliveryData;

            Add(Ids.Mileage, () =>
            {
                return data.Miles?.ToString(DeliveryTicketValue.Miles.DecimalFormat);
            });

            Add(Ids.BillableBarrels, () =>
            {
                return data.BillableBarrels?.ToString(DeliveryTicketValue.BillableBarrels.DecimalFormat);
            });

            Add(Ids.TareWeight, () =>
            {
                return data.TareWeight?.ToString(DeliveryTicketValue.TareWeight.DecimalFormat);
            });

            Add(Ids.NetWeight, () =>
            {
                return data.NetWeight?.ToString(DeliveryTicketValue.NetWeight.DecimalFormat);
            });

            Add(Ids.GrossWeight, () =>
            {
                return data.GrossWeight?.ToString(DeliveryTicketValue.GrossWeight.DecimalFormat);
            });

            Add(Ids.UnloadedWeight, () =>
            {
                return data.UnloadedWeight?.ToString(DeliveryTicketValue.UnloadedWeight.DecimalFormat);
            });
        }


        /// <summary>
        /// Default width is one third of the row. After Table.Add, the id is rebuilt from the
        /// title, so "Mileage" with index 2 and no prefix becomes "Mileage_2". Callers that set
        /// AutomationId afterwards replace this value.
        /// </summary>
        private static Cell Add(string title, Func<string> valueDisplayFunc, decimal blocks = 0.33333333m)
        {
            Cell retVal = currentTable.Add(title, valueDisplayFunc, blocks);
            retVal.AutomationId = title;
            UpdateAutomationId(retVal, DefaultContext);
            return retVal;
        }

        /// <summary>
        /// Appends to the id the cell already has, so calling it twice on one cell adds the prefix
        /// and suffix twice.
        /// </summary>
        private static void UpdateAutomationId(Cell cell, PrintingContext context = null)
        {
            if (context == null)
                context = DefaultContext;

            cell.AutomationId = $"{context.AutomationIdPrefix}{cell.AutomationId}_{context.AutomationIdIndex}";
        }
    }
}
