/*
 * Builds the layout of a ticket as a SelveVia.Printing.Table of cells placed in rows, where each
 * cell takes a fraction ("blocks") of the row width. GetTable is the only public method: it resets
 * the static table and default context, then appends sections in a fixed order (header, asset
 * details, measurements, seals, previous ticket, seal record, trucking, review, comments, freight
 * charges, delivery tickets, signature). GetTableParameters decides which sections appear. Every
 * helper writes into the static currentTable and many read DefaultContext, so helpers only work
 * inside a GetTable call. When a voided ticket is supplied, changed values print as "old -> new"
 * on a yellow background.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using SelveVia;
using SelveVia.DataAccess;
using SelveVia.Dto;
using SelveVia.Dto.Enums;
using SelveVia.ExtensionMethods;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Math;
using SelveVia.Models;
using SelveVia.Models.Enums;
using SelveVia.Printing;
using Cell = SelveVia.Printing.Cell;

namespace IxleRia.Printing
{
    public class IxleRiaPrintBuilder
    {
        #region fields

        /// <summary>
        /// Standard .NET "n2" numeric format: two decimals with group separators in the current
        /// culture, so 1234.5 prints as "1,234.50" under an English culture. The calculated barrel
        /// cells of manual gauging use it.
        /// </summary>
        const string volumeFormat = "n2";

        /// <summary>
        /// Table built by the current GetTable call. Helpers append to it directly, and
        /// AddSealRecordRow searches its Cells for duplicates, so it has to stay the same instance
        /// for a whole build.
        /// </summary>
        static SelveVia.Printing.Table currentTable;

        // This is used to track what row we are adding, so that we can write automation ids based on it.
        static int SealRecordRowIndex;
        #endregion

        #region Properties

        /// <summary>
        /// Context of the ticket being built, with a null colour and a null prefix. Add,
        /// AddTruckNumberMeterNameRow, AddMeasureTypeStatusRow, AddPurchaseAliasRow and
        /// AddTruckingCompanyDriverInformation read it, so GetTable has to set it before any of
        /// them runs.
        /// </summary>
        static PrintingContext DefaultContext;

        #endregion

        #region Public Methods

        // Platform-dependent values for height of dropdown cells for seal recording and previous ticket
        public const int IosDropdownCellHeight = 135;
        /// <summary>
        /// GetTable also uses the Android value as the minimum height of the grindout checkbox cell
        /// and the barrels/gallons cell, on every platform.
        /// </summary>
        public const int AndroidDropdownCellHeight = 120;

        /// <summary>
        /// Appends every section to a new static table and returns that table. A ticket whose
        /// measurement method is ElectronicGauging or WeightsAndGravity makes the method switches
        /// throw NotImplementedException, unless the asset rows are skipped because a trucking
        /// company still has to be picked.
        /// </summary>
        public static Table GetTable(GetTableParameters parameters)
        {
            // Resolved once here and then passed to, or captured by, the cell value functions
            // below.
            IFinder finder = Container.Get<IFinder>();
            // A new context on every call keeps the voided ticket of an earlier build from leaking
            // into this one. The voided ticket is what turns on the "old -> new" comparison
            // display in AddExplicitTicket.
            DefaultContext = new PrintingContext();
            DefaultContext.CurrentTicket = parameters.CurrentTicket;
            DefaultContext.VoidedTicket = parameters.VoidedTicket;

            TicketBase currentTicket = parameters.CurrentTicket;

            currentTable = new SelveVia.Printing.Table();

            var instructionalString = Strings.Get("T_TapToSelectMarketer_IxleRiaDetails");
            // The header row is three thirds: marketing company, title and ticket number. In
            // building mode an unset marketer yields an empty value, and the instructional text is
            // passed along for that cell.
            var cell = Add("", ticket => GetMarketingCompanyName(ticket, finder, parameters), 1M / 3M, instructionalText: instructionalString);
            cell.ValueFontSize = FontSize.Small;
            cell.BorderThickness = 0;
            cell.AutomationId = Ids.MarketingCompany;

            var titleCell = Add("", ticket => GetTicketTitle(ticket), 1M / 3M);
            titleCell.BorderThickness = 0;
            titleCell.Centered = true;
            titleCell.AutomationId = "TicketTitle";

            var ticketNumberCell = Add("", ticket => ticket.SelveViaTicketNumber, 1M / 3M);
            ticketNumberCell.BorderThickness = 0;
            ticketNumberCell.AutomationId = Ids.SelveViaTicketNumber;

            // The load request row is added only when the ticket has a cached load request or a
            // parent load request id. It comes before the line break that closes the header.
            if (currentTicket.CachedLoadRequest != null || currentTicket.ParentLoadRequestId != null)
                AddLoadRequestRow(finder, currentTicket);
            currentTable.LineBreak();

            if (parameters.IncludeCopyInfoAtTop)
            {
                // This notice cell appears only on request. It takes a third of the row and ends
                // with its own line break.
                var topInfoCell = currentTable.Add("", () => "SelveVia Bill of Lading And Copy of Original IxleRia\nThe original IxleRia can be accessed at www.ixlerias.example or on driver's phone.", .3333333M);
                topInfoCell.BorderThickness = 0;
                topInfoCell.ValueFontSize = FontSize.Small;
                currentTable.LineBreak();
            }
            // Paper ticket and manual bill of lading split the row in halves. Each Ids constant
            // serves as both the title and the automation id.
            Add(Ids.PaperTicketNumber, ticket => ticket.PaperTicketNumber?.Number, blocks: 0.5m).AutomationId = Ids.PaperTicketNumber;
            Add(Ids.ManualBillOfLading, ticket => ticket.ManualBillOfLadingNumber, blocks: 0.5m).AutomationId = Ids.ManualBillOfLading;
            currentTable.LineBreak();

            // Every asset block from here to the API number is skipped when a full ticket is being
            // built without a primary trucking company. Lease/pad name (0.5), FMP (0.25) and save
            // date (0.25) fill one row. The name prefers the asset snapshot over the current well.
            if (!NeedsToPickTruckingCompany(parameters))
                Add(Ids.LeasePadName, ticket =>
                {
                    Well well = GetWellFor(ticket, finder);

                    return ticket.AssetSnapShot?.SourceLeasePadName ?? well?.Name;
                }, blocks: 0.5m).AutomationId = Ids.LeasePadName;
            if (!NeedsToPickTruckingCompany(parameters))
                Add(Ids.FMPNumber, ticket => GetWellFor(ticket, finder)?.FMP, blocks: 0.25m).AutomationId = Ids.FMPNumber;
            if (!NeedsToPickTruckingCompany(parameters))
            {
                // Added straight to the table with a closure over currentTicket rather than
                // through Add. Because of this the save date never shows a voided-ticket
                // comparison.
                currentTable.Add(Ids.SaveDate, () => GetSaveDate(currentTicket), 0.25m).AutomationId = Ids.SaveDate;
                currentTable.LineBreak();
            }

            if (!NeedsToPickTruckingCompany(parameters))
            {
                // The field row is split evenly among three or four cells, depending on whether
                // the producer is included.
                AddFieldFieldOperatorLine(finder, currentTable, parameters.IncludeProducer);
                currentTable.LineBreak();
            }

            // Legal description 0.5, County 0.65/3 ≈ 0.2167, State 0.11 and API 1/6 ≈ 0.1667
            // together take about 0.993 of the row.
            if (!NeedsToPickTruckingCompany(parameters))
                Add(Ids.LegalDescription, ticket => GetWellFor(ticket, finder)?.LegalDescription, blocks: 0.5m).AutomationId = Ids.LegalDescription;

            if (!NeedsToPickTruckingCompany(parameters))
                Add(Ids.County, ticket =>
                {
                    Well well = GetWellFor(ticket, finder);
                    // The county comes from the well's CountyId and the state from the county's
                    // StateId. A null at any step gives a null value.
                    return finder.GetCountyByKey(well?.CountyId)?.CountyName;
                }, blocks: 0.65m / 3).AutomationId = Ids.County;

            if (!NeedsToPickTruckingCompany(parameters))
                Add(Ids.State, ticket =>
                {
                    Well well = GetWellFor(ticket, finder);
                    County county = finder.GetCountyByKey(well?.CountyId);
                    return finder.GetStateByKey(county?.StateId)?.StateAbbreviation;
                }, 0.11m).AutomationId = Ids.State;

            if (!NeedsToPickTruckingCompany(parameters))
                Add(Ids.APINumber, ticket => GetWellFor(ticket, finder)?.API, blocks: 1m / 6).AutomationId = Ids.APINumber;
            currentTable.AddTag("AfterApiAndMeasurements");
            currentTable.LineBreak();

            if (!NeedsToPickTruckingCompany(parameters))
            {
                // First pass by measurement method, adding identification rows. LeaseMeter adds
                // meter name plus the measure/status row. ManualGauging adds the tank row plus
                // calculated gravity and barrels. TruckMeter adds the tank row, and adds the
                // measure/status row only once no truck still has to be picked.
                switch (currentTicket.IxleRiaMeasurementMethod)
                {
                    case IxleRiaMeasurementMethod.LeaseMeter:
                        AddMeterNameRow(finder);
                        currentTable.LineBreak();
                        AddMeasureTypeStatusRow(finder, parameters.CurrentTicketParent, parameters);
                        break;
                    case IxleRiaMeasurementMethod.ManualGauging:
                        AddTankNameRow(finder, parameters);
                        currentTable.LineBreak();
                        AddCalculatedGravityBblsRow(finder, parameters.CurrentTicketParent);
                        break;
                    case IxleRiaMeasurementMethod.TruckMeter:
                        AddTankNameRow(finder, parameters);
                        if (!parameters.NeedsToPickTruck)
                        {
                            currentTable.LineBreak();
                            AddMeasureTypeStatusRow(finder, parameters.CurrentTicketParent, parameters);
                        }
                        break;
                    case IxleRiaMeasurementMethod.ElectronicGauging:
                    case IxleRiaMeasurementMethod.WeightsAndGravity:
                        throw new NotImplementedException();
                }

                currentTable.AddGap(false);
            }

            // Empty full-width, borderless cell that only reserves height; its automation id is
            // the handle other code can use to find it. The barrels/gallons cell below follows the
            // same pattern.
            if (parameters.ShouldShowEnterGrindoutCheckbox)
            {
                var checkboxRowCell = currentTable.Add("", "", 1, "");
                checkboxRowCell.MinimumDigitalHeight = AndroidDropdownCellHeight;
                checkboxRowCell.BorderThickness = 0;
                checkboxRowCell.AutomationId = "EnterGrindoutCell";
            }

            if (parameters.ShouldShowBarrelsOrGallonsSwitch)
            {
                var barrelsOrGallonsRowCell = currentTable.Add("", "", 1, "");
                barrelsOrGallonsRowCell.MinimumDigitalHeight = AndroidDropdownCellHeight;
                barrelsOrGallonsRowCell.BorderThickness = 0;
                barrelsOrGallonsRowCell.AutomationId = "GallonsOrBarrelsCell";
            }

            // Second pass adds the measured values, by the same methods as the first switch, using
            // DefaultContext so voided comparisons apply.
            if (!NeedsToPickTruckingCompany(parameters))
            {
                switch (currentTicket.IxleRiaMeasurementMethod)
                {
                    case IxleRiaMeasurementMethod.LeaseMeter:
                        AddMeterMeasure(finder, DefaultContext, parameters);
                        break;
                    case IxleRiaMeasurementMethod.ManualGauging:
                        AddGaugedValues(finder, DefaultContext);
                        break;
                    case IxleRiaMeasurementMethod.TruckMeter:
                        if (!parameters.NeedsToPickTruck)
                            AddMeterMeasure(finder, DefaultContext, parameters);
                        break;
                    case IxleRiaMeasurementMethod.ElectronicGauging:
                    case IxleRiaMeasurementMethod.WeightsAndGravity:
                        throw new NotImplementedException();
                }

                currentTable.AddGap(false);
            }

            // Seals appear only when neither a truck nor a trucking company still has to be
            // picked.
            if (!parameters.NeedsToPickTruck && !NeedsToPickTruckingCompany(parameters))
            {
                AddSeals(DefaultContext, parameters);
                currentTable.AddGap(false);
            }

            currentTable.AddTag("MeasurementsDone");
            // The previous ticket section is added only when PreviousTicketOnTank is set; its own
            // state decides between header only and expanded.
            TicketBase previousTicketOnTank = parameters.PreviousTicketOnTank;
            if (previousTicketOnTank != null)
            {
                AddPreviousTicketSection(parameters, finder, previousTicketOnTank);
            }

            if (parameters.ShowSealRecord)
                AddSealRecordSection(parameters, finder, currentTicket);

            // Trucking details appear when no truck has to be picked, and also when a trucking
            // company has to be picked. So a truck meter ticket still missing its trucking company
            // shows this block even though its truck is also missing.
            if (!parameters.NeedsToPickTruck || NeedsToPickTruckingCompany(parameters))
                AddTruckingCompanyDriverInformation(finder, currentTable, parameters);
            currentTable.LineBreak();

            // The truck/trailer row is skipped only when a full ticket is being built without a
            // primary trucking company. The meter serial row follows only when the current
            // ticket's meter measure has a non-blank serial.
            if (!(parameters.DisplayMode == DisplayMode.BuildingFullTicket && NeedsToPickTruckingCompany(parameters)))
            {
                AddTruckNumberMeterNameRow(finder, currentTable);
                if (!String.IsNullOrWhiteSpace(currentTicket.MeterMeasure?.SerialNumber))
                {
                    currentTable.LineBreak();
                    AddTruckMeterSerialNumberRow();
                }
            }

            currentTable.LineBreak();

            // Opening gauger and gauger ticket number are shown only for manual gauging, as two
            // halves.
            if (currentTicket.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.ManualGauging)
            {
                Add(Ids.OpeningGauger, ticket => GetOpeningGauger(ticket, finder), blocks: 0.5m).AutomationId = Ids.OpeningGauger;
                Add(Ids.GaugerTicketNumber, ticket => GetGaugerTicketNumber(ticket, finder), blocks: 0.5m).AutomationId = Ids.GaugerTicketNumber;
                currentTable.LineBreak();
            }

            AddPurchaseAliasRow(finder, parameters.IncludeDestination);

            // The review row appears for any status other than NoAction. Accepted prints
            // "Reviewed" and every other status prints "Reviewed with Exceptions". The date/time
            // cell is null when no review time was stored, and each of the three cells is a third.
            if (currentTicket.PumperAcceptedStatus != PumperAcceptedStatus.NoAction)
            {
                currentTable.AddGap(false);
                currentTable.Add(Ids.TicketReviewed, () =>
                    currentTicket.PumperAcceptedStatus == PumperAcceptedStatus.Accepted ?
                    $"Reviewed" :
                    $"Reviewed with Exceptions"
                    , 1M / 3M).AutomationId = Ids.TicketReviewed;
                currentTable.Add(Ids.TicketReviewedDateTime, () =>
                {
                    if (!currentTicket.PumperReviewDateTimeUtc.HasValue)
                    {
                        return null;
                    }

                    return currentTicket.PumperReviewDateTimeUtc.UtcToLocalDisplayString(currentTicket.TimeZoneId);

                }, 1M / 3M).AutomationId = Ids.TicketReviewedDateTime;
                currentTable.Add(Ids.OperatorsRep, () => $"{currentTicket.PumperFirstName} {currentTicket.PumperLastName}", 1M / 3M).AutomationId = Ids.OperatorsRep;
            }

            if (parameters.IncludeDestination)
            {
                currentTable.AddGap(false);

                AddDestinationInformation(finder);

                currentTable.LineBreak();
            }

            if (!(parameters.DisplayMode == DisplayMode.BuildingFullTicket && NeedsToPickTruckingCompany(parameters)))
            {
                Add(Ids.SelveViaBillOfLading, ticket => ticket.SelveViaBillOfLadingNumber, 1).AutomationId = Ids.SelveViaBillOfLading;
                currentTable.AddGap(false);
            }

            currentTable.AddTag("BeforeComments");
            AddComments(currentTicket, currentTable, finder, parameters.IncludeDestination, parameters);
            currentTable.AddTag("AfterComments");

            // Freight charges belong to the parent ticket when one is given, otherwise to the
            // current ticket. With no charges, building mode and the necessary assets selected, a
            // tap-to-add cell is shown. With charges, a gap and the list are shown. Otherwise
            // nothing appears.
            var freightChargesHost = parameters.CurrentTicketParent ?? currentTicket;

            if (freightChargesHost.AdditionalFreightCharges.Count == 0
            && parameters.DisplayMode == DisplayMode.BuildingFullTicket
            && currentTicket.HasNecessaryAssetsSelected(parameters.CurrentUserCompanyType == CompanyType.Producer))
            {
                currentTable.Add("",
                        "", decimal.One,
                        Strings.Get("T_TapToEnterAdditionalFreightCharges_TicketDetails"))
                    .AutomationId = Ids.TapToAddFreightCharges;
            }
            else if (freightChargesHost.AdditionalFreightCharges.Count > 0)
            {
                List<AdditionalFreightChargesModel> additionalFreightCharges = freightChargesHost.AdditionalFreightCharges;
                currentTable.AddGap(false);
                CommonPrintingLogic.AddAdditionalFreightCharges(additionalFreightCharges, currentTable);
            }

            if (parameters.IncludeDestination)
            {
                if (!(parameters.DisplayMode == DisplayMode.BuildingFullTicket && NeedsToPickTruckingCompany(parameters)))
                {
                    // Each delivery ticket is filled in with its position (0, 1, …). The closing
                    // gap is added only when at least one exists.
                    for (int i = 0; i < currentTicket.DeliveryTickets.Count; i++)
                    {
                        var deliveryTicket = currentTicket.DeliveryTickets[i];
                        DeliveryTicketPrintBuilder.FillTable(currentTable, deliveryTicket, i);
                    }

                    if (currentTicket.DeliveryTickets?.Any() == true)
                    {
                        currentTable.AddGap(false);
                    }
                }
            }

            // The six newlines give the signature cell the height of six blank lines.
            if (parameters.IncludeSignatureBoxAtBottom)
                currentTable.Add("Driver Signature", () => "\n\n\n\n\n\n", 1);

            currentTable.AddTag("BeforeEnd");
            // Closing cell of a third of the row, with no border and no title or value space.
            var final = currentTable.Add(string.Empty, string.Empty, .3333333M);
            final.BorderThickness = 0;
            final.IncludeSpaceForTitle = false;
            final.IncludeSpaceForValue = false;
            currentTable.AddTag("After");
            // Null values become empty strings so every cell keeps room for a value. Cells that
            // already hold text are left as they are.
            if (parameters.AlwaysLeaveRoomForValues)
            {
                foreach (var c in currentTable.Cells)
                {
                    if (c.ValueText == null)
                    {
                        c.ValueText = "";
                    }
                }
            }
            return currentTable;
        }

        #endregion

        #region Sections

        /// <summary>
        /// Uses its own context: light grey background, "Previous" automation id prefix and no
        /// voided ticket, so nothing here shows a comparison. The header cell is always added; the
        /// measurements follow only when the state is Expanded.
        /// </summary>
        private static void AddPreviousTicketSection(GetTableParameters parameters, IFinder finder, TicketBase previousTicketOnTank)
        {
            var context = new PrintingContext();
            context.CurrentTicket = previousTicketOnTank;
            context.VoidedTicket = null;
            context.DefaultColor = Color.LightGray;
            context.AutomationIdPrefix = "Previous";

            // For example, ticket number 5678 with status text S and save date D gives "Previous
            // Ticket 5678 (S)", then a newline, then "on D".
            string previousTicketText = $"Previous Ticket {previousTicketOnTank.SelveViaTicketNumber} ({previousTicketOnTank.GetStatusString()}){Environment.NewLine}on {GetSaveDate(previousTicketOnTank)}";

            var cell = currentTable.Add("", () => previousTicketText, 1);
            cell.BorderThickness = 0;
            cell.Centered = true;
            cell.BackgroundColor = context.DefaultColor;
            cell.AutomationId = Ids.PreviousTicketHeader;
            currentTable.AddTag("PreviousTicketCell");

            if (parameters.PreviousTicketState == PreviousTicketState.Expanded)
            {
                switch (previousTicketOnTank.IxleRiaMeasurementMethod)
                {
                    case IxleRiaMeasurementMethod.LeaseMeter:
                        AddMeterMeasure(finder, context, parameters);
                        break;
                    case IxleRiaMeasurementMethod.ManualGauging:
                        AddGaugedValues(finder, context);
                        break;
                    case IxleRiaMeasurementMethod.TruckMeter:
                        AddMeterMeasure(finder, context, parameters);
                        break;
                    case IxleRiaMeasurementMethod.ElectronicGauging:
                    case IxleRiaMeasurementMethod.WeightsAndGravity:
                        throw new NotImplementedException();
                }

                // AddGap may return null, so the grey colour is applied only when a gap cell was
                // created.
                var gap = currentTable.AddGap(false);
                if (gap != null)
                {
                    gap.BackgroundColor = context.DefaultColor;
                }

                // Seals are repeated for manual gauging and truck meter previous tickets, but not
                // for lease meter ones.
                if (previousTicketOnTank.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.ManualGauging ||
                    previousTicketOnTank.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.TruckMeter)
                {
                    AddSeals(context, parameters);
                    currentTable.AddGap(false);
                }
            }
        }

        /// <summary>
        /// With ShowSealRecord set, the header and the dropdown cell are always added, and the
        /// event rows only when SealsRecordState is Expanded. SealEvents has to be non-null in the
        /// expanded case because its Count is read.
        /// </summary>
        private static void AddSealRecordSection(GetTableParameters parameters, IFinder finder, TicketBase currentTicket)
        {
            var tank = Container.Get<IFinder>().GetTankByKey(currentTicket.TankId);
            var well = Container.Get<IFinder>().GetAssociatedWell(tank);
            var sealsRecordText = $"Sales Valve Seal Record";
            var cell = currentTable.Add("", () => sealsRecordText, 1);
            cell.BorderThickness = 0;
            cell.Centered = true;
            cell.BackgroundColor = Color.LightGray;
            cell.AutomationId = Ids.SealsRecordHeader;
            currentTable.AddTag("SealsRecordCell");

            var dropDownCell = currentTable.Add("", () => "", 1);
            dropDownCell.BorderThickness = 0;
            dropDownCell.Centered = true;
            dropDownCell.BackgroundColor = Color.LightGray;
            dropDownCell.AutomationId = Ids.SealsRecordDropdownCell;
            currentTable.AddTag("SealsRecordDropdownCell");

            if (parameters.SealsRecordState == SealsRecordState.Expanded)
            {
                // The minimum height depends on the runtime platform. On a platform other than
                // Android or iOS no minimum height is set.
                if (Device.RuntimePlatform == Device.Android)
                {
                    dropDownCell.MinimumDigitalHeight = AndroidDropdownCellHeight;
                }
                else if (Device.RuntimePlatform == Device.iOS)
                {
                    dropDownCell.MinimumDigitalHeight = IosDropdownCellHeight;
                }

                if (parameters.SealEvents.Count > 0)
                {
                    // Column header row of four quarter-width cells holding titles only: date,
                    // event, off/observed seal and on seal.
                    var cellDate = currentTable.Add("Date", "", 1 / 4M);
                    cellDate.BackgroundColor = Color.LightGray;
                    cellDate.IncludeSpaceForValue = false;
                    var cellEventType = currentTable.Add("Seal Event", "", 1 / 4M);
                    cellEventType.BackgroundColor = Color.LightGray;
                    cellEventType.IncludeSpaceForValue = false;
                    var cellOpenSealValue = currentTable.Add("Seal Obs/Off #", "", 1 / 4M);
                    cellOpenSealValue.BackgroundColor = Color.LightGray;
                    cellOpenSealValue.IncludeSpaceForValue = false;
                    var cellCloseSealValue = currentTable.Add("Seal On #", "", 1 / 4M);
                    cellCloseSealValue.BackgroundColor = Color.LightGray;
                    cellCloseSealValue.IncludeSpaceForValue = false;

                    var timeZoneId = currentTicket.TimeZoneId;

                    // Reset before the rows so the automation ids of this build start at _0.
                    SealRecordRowIndex = 0;
                    // Newest events come first. Take(100) runs before AddSealRecordRow filters, so
                    // skipped events still count toward the 100.
                    foreach (var sealEvent in parameters.SealEvents.OrderByDescending(se => se.RecordedDateTimeUtc).Take(100))
                    {
                        AddSealRecordRow(sealEvent, parameters, timeZoneId);
                    }
                }
                else
                {
                    var noRecordText = $"No seal record for selected tank.";
                    // With no events, a single third-width title cell carries the message and
                    // leaves no value space.
                    var noRecordCell = currentTable.Add(noRecordText, "", .3333333M);
                    noRecordCell.BackgroundColor = Color.LightGray;
                    noRecordCell.IncludeSpaceForValue = false;
                }

                currentTable.AddGap(false);
            }
        }

        /// <summary>
        /// Prints one row of four quarter-width grey cells (date, event type, off seal, on seal)
        /// for a sales valve event whose status is not ReopenProducer. Other events print nothing
        /// and do not advance SealRecordRowIndex.
        /// </summary>
        private static void AddSealRecordRow(SealEventSealModel sealEvent, GetTableParameters parameters, int timeZoneId)
        {
            if (sealEvent.ValveType == ValveTypes.Sales &&
                sealEvent.SealRecordStatus != SealRecordStatuses.ReopenProducer)
            {
                // For example, a TicketType of IxleRia and the number 1234 give the key
                // "IxleRia 1234". That same text becomes the event-type cell of the row printed
                // for that ticket.
                var sealKey = $"{sealEvent.TicketType} {sealEvent.SelveViaTicketNumber}";
                // True when the event carries a ticket number. Only such events are paired with a
                // partner event and checked against printed cells.
                var seekTicketNumberInCells = !sealEvent.SelveViaTicketNumber.IsNullOrWhiteSpace();
                // If a cell already holds exactly the key, the partner event of that ticket was
                // already printed, so this event is skipped. Events without a ticket number are
                // never looked up and are always printed as manual events.
                if ((seekTicketNumberInCells ? currentTable.Cells.FirstOrDefault(item => item.ValueText == sealKey) : null) == null)
                {
                    // The recorded UTC time is shown in the ticket's time zone, not in the
                    // event's.
                    var dateText = sealEvent.RecordedDateTimeUtc.UtcToLocalDisplayString(timeZoneId);
                    string eventTypeText = "";
                    string openSealText = "";
                    string closeSealText = "";
                    // Manual events put Observed, ObservedTrucker and ExistingTrucker values in
                    // the off/observed column and every other status in the on column.
                    if (!seekTicketNumberInCells)
                    {
                        if (sealEvent.SealRecordStatus == SealRecordStatuses.Observed || sealEvent.SealRecordStatus == SealRecordStatuses.ObservedTrucker || sealEvent.SealRecordStatus == SealRecordStatuses.ExistingTrucker)
                        {
                            openSealText = sealEvent.SealValue;
                        }
                        else
                        {
                            closeSealText = sealEvent.SealValue;
                        }

                        eventTypeText = "Manual Event";
                    }
                    else
                    {
                        if (sealEvent.SealRecordStatus == SealRecordStatuses.ExistingTrucker || sealEvent.SealRecordStatus == SealRecordStatuses.ObservedTrucker)
                        {
                            // We come from the "close ixleria seal" since this is existing
                            // Get the open seal from an observed seal event, which is going to come later
                            openSealText = sealEvent.SealValue;
                            // The partner is searched for in all SealEvents, not only the 100
                            // taken, and the first NewTrucker sales event of the same ticket
                            // number wins.
                            var openingSealEvent = seekTicketNumberInCells ? parameters.SealEvents.FirstOrDefault(item => item.SelveViaTicketNumber == sealEvent.SelveViaTicketNumber && item.SealRecordStatus == SealRecordStatuses.NewTrucker && item.ValveType == ValveTypes.Sales) : null;
                            if (openingSealEvent != null)
                            {
                                closeSealText = openingSealEvent.SealValue;
                            }
                            eventTypeText = $"{sealEvent.TicketType} {sealEvent.SelveViaTicketNumber}";
                        }
                        else if (sealEvent.SealRecordStatus == SealRecordStatuses.NewTrucker)
                        {
                            // A NewTrucker event goes in the on column and takes its off value
                            // from the ExistingTrucker partner. For example, an ExistingTrucker
                            // "A1" and a NewTrucker "B2" of one ticket give a single row with A1
                            // and B2, printed by whichever of the two is newer. Note that only
                            // ExistingTrucker is sought here, while the branch above also handles
                            // ObservedTrucker.
                            closeSealText = sealEvent.SealValue;
                            var closingSealEvent = seekTicketNumberInCells ? parameters.SealEvents.FirstOrDefault(item => item.SelveViaTicketNumber == sealEvent.SelveViaTicketNumber && item.SealRecordStatus == SealRecordStatuses.ExistingTrucker && item.ValveType == ValveTypes.Sales) : null;
                            if (closingSealEvent != null)
                            {
                                openSealText = closingSealEvent.SealValue;
                            }
                            eventTypeText = $"{sealEvent.TicketType} {sealEvent.SelveViaTicketNumber}";
                        }
                    }

                    // Ticket events of any other status leave the event type empty. Their row
                    // shows only the date, and they never block later events, because no cell gets
                    // their key.
                    var cellDate = currentTable.Add("", dateText, 1 / 4M);
                    cellDate.BackgroundColor = Color.LightGray;
                    cellDate.AutomationId = $"{Ids.SealRecordDate}_{SealRecordRowIndex}";

                    var cellEventType = currentTable.Add("", eventTypeText, 1 / 4M);
                    cellEventType.BackgroundColor = Color.LightGray;
                    cellEventType.AutomationId = $"{Ids.SealRecordEventType}_{SealRecordRowIndex}";

                    var cellOpenSealValue = currentTable.Add("", openSealText, 1 / 4M);
                    cellOpenSealValue.BackgroundColor = Color.LightGray;
                    cellOpenSealValue.AutomationId = $"{Ids.SealRecordOpenSealValue}_{SealRecordRowIndex}";

                    var cellCloseSealValue = currentTable.Add("", closeSealText, 1 / 4M);
                    cellCloseSealValue.BackgroundColor = Color.LightGray;
                    cellCloseSealValue.AutomationId = $"{Ids.SealRecordCloseSealValue}_{SealRecordRowIndex}";

                    // Grows only for printed rows, so ids stay contiguous (_0, _1, _2) even when
                    // events in between were skipped.
                    SealRecordRowIndex++;
                }
            }
        }

        /// <summary>
        /// True only when building a full ticket by truck meter that has no truck yet. Unlike
        /// GetTableParameters.NeedsToPickTruck, this ignores the user's company type.
        /// </summary>
        private static bool NeedsToPickTruck(GetTableParameters parameters)
        {
            if (parameters.DisplayMode == DisplayMode.BuildingFullTicket
                && parameters.CurrentTicket.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.TruckMeter)
                return parameters.CurrentTicket.TruckId == null;
            return false;
        }

        /// <summary>
        /// True only when building a full ticket whose PrimaryTruckingCompanyId is null. GetTable
        /// uses it to hide asset, measurement, seal, truck and bill of lading rows until the
        /// company is chosen.
        /// </summary>
        private static bool NeedsToPickTruckingCompany(GetTableParameters parameters)
        {
            if (parameters.DisplayMode == DisplayMode.BuildingFullTicket && parameters.CurrentTicket.PrimaryTruckingCompanyId == null)
                return true;
            return false;
        }

        /// <summary>
        /// Three borderless thirds without title space: order number, an empty spacer, and the load
        /// request number.
        /// </summary>
        private static void AddLoadRequestRow(IFinder finder, TicketBase currentTicket)
        {
            var cell = currentTable.Add(
                "",
                () => GetOrderNumber(currentTicket, finder),
                1M / 3M);
            cell.ValueFontSize = FontSize.Small;
            cell.BorderThickness = 0;
            cell.IncludeSpaceForTitle = false;
            cell.AutomationId = Ids.OrderNumber;

            var paddingCell = currentTable.Add("", "", 1M / 3M);
            paddingCell.BorderThickness = 0;
            paddingCell.Centered = true;
            paddingCell.IncludeSpaceForTitle = false;

            // ParentLoadRequestId is preferred over the cached request's server key. With id 42
            // the cell reads "LR# 42"; with both null it reads "LR# ".
            var lrCell = currentTable.Add("", () => $"LR# {currentTicket.ParentLoadRequestId ?? currentTicket.CachedLoadRequest?.ServerKey}", .3333333M);
            lrCell.BorderThickness = 0;
            lrCell.IncludeSpaceForTitle = false;
            lrCell.AutomationId = Ids.LoadRequestNumber;
        }

        #endregion

        #region Cells

        /// <summary>
        /// Shortcut for AddExplicitTicket on DefaultContext. The default width is about a third of
        /// a row.
        /// </summary>
        private static Cell Add(string title, Func<TicketBase, string> valueDisplayFunc, decimal blocks = 0.33333333m, string instructionalText = "", Func<TicketBase, bool> showCondition = null)
        {
            return AddExplicitTicket(DefaultContext, title, valueDisplayFunc, blocks, instructionalText, showCondition);
        }

        /// <summary>
        /// Holds the tickets and styling one section is rendered with. A null DefaultColor leaves
        /// the background unset, and a null AutomationIdPrefix adds nothing when concatenated.
        /// </summary>
        private class PrintingContext
        {
            public TicketBase CurrentTicket;
            public TicketBase VoidedTicket;
            public Color? DefaultColor;
            public string AutomationIdPrefix;
        }

        /// <summary>
        /// A cell is added only if showCondition passes for the current ticket, or failing that for
        /// the voided one. When hidden, it returns a new Cell that was never added to the table, so
        /// whatever callers set on it does not reach the output.
        /// </summary>
        private static Cell AddExplicitTicket(PrintingContext context, string title, Func<TicketBase, string> valueDisplayFunc, decimal blocks = 0.33333333m, string instructionalText = "", Func<TicketBase, bool> showCondition = null)
        {
            var currentTicket = context.CurrentTicket;
            var voidedTicket = context.VoidedTicket;
            var defaultColor = context.DefaultColor;

            var cell = new Cell();
            var shouldShow = true;
            if (showCondition != null)
            {
                shouldShow = showCondition(currentTicket);
                if (!shouldShow && voidedTicket != null)
                {
                    shouldShow = showCondition(voidedTicket);
                }
            }

            if (shouldShow)
            {
                Color? cellBackgroundColor = null;
                string cellValue = null;
                // A value function that throws, for example a cast to IxleRiaModel applied to a
                // metered ticket, is treated as an empty value rather than failing the build.
                try
                {
                    cellValue = valueDisplayFunc(currentTicket);
                }
                catch (Exception)
                {
                    cellValue = null;
                }

                // With a voided ticket, blank values count as null and the two are compared.
                // Voided "10" and current "12" print "10 -> 12" on yellow. Voided blank and
                // current "12" print "(not entered) -> 12". Two blanks are equal and print null.
                string voidedValue = null;
                string cellValueText = null;
                if (voidedTicket != null)
                {
                    try
                    {
                        voidedValue = valueDisplayFunc(voidedTicket);
                    }
                    catch (Exception)
                    {
                        voidedValue = null;
                    }

                    // treat white space strings same as null so that -> still shows up.
                    if (string.IsNullOrWhiteSpace(cellValue))
                    {
                        cellValue = null;
                    }
                    if (string.IsNullOrWhiteSpace(voidedValue))
                    {
                        voidedValue = null;
                    }

                    if (voidedValue == cellValue)
                    {
                        cellValueText = cellValue;
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(voidedValue)) voidedValue = "(not entered)";
                        if (string.IsNullOrEmpty(cellValue)) cellValue = "(not entered)";

                        cellValueText = voidedValue + " -> " + cellValue;
                        cellBackgroundColor = Color.Yellow;
                    }
                }
                else
                {
                    cellValueText = cellValue;
                }

                // The background is yellow for a changed value, otherwise the context colour.
                // UpdateAutomationId prefixes whatever id the cell has now. Callers that then
                // assign AutomationId replace that value, which is why they prepend
                // context.AutomationIdPrefix themselves.
                cell = currentTable.Add(title, cellValueText, blocks, instructionalText);
                cell.BackgroundColor = cellBackgroundColor ?? defaultColor;
                UpdateAutomationId(cell, context);
            }
            return cell;
        }

        /// <summary>
        /// Truck and trailer fill one row. Normally each takes half; for truck meter tickets the
        /// cell also names the meter and takes 2/3, leaving 1/3 for the trailer.
        /// </summary>
        private static void AddTruckNumberMeterNameRow(IFinder finder, SelveVia.Printing.Table table)
        {
            var truckPlaceholder = "Truck #";
            var truckSize = .5M;

            if (DefaultContext.CurrentTicket.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.TruckMeter)
            {
                truckPlaceholder = "Truck #/Meter Name";
                truckSize = 2 / 3M;
            }

            Add(truckPlaceholder,
                ticket => GetTruckNumberAndMeterName(ticket, finder),
                truckSize).AutomationId = Ids.TruckNumber;
            decimal trailerSize = 1m - truckSize;
            Add(Ids.TrailerNumber, ticket => ticket.TrailerNumber, trailerSize).AutomationId = Ids.TrailerNumber;
        }

        /// <summary>
        /// Full-width row, shown when the current or voided ticket has a non-blank meter serial
        /// number.
        /// </summary>
        private static void AddTruckMeterSerialNumberRow()
        {
            Add("Meter Serial #",
                    ticket => ticket.MeterMeasure?.SerialNumber,
                    1,
                    string.Empty,
                    showCondition: ticket => !String.IsNullOrWhiteSpace(ticket?.MeterMeasure?.SerialNumber)).AutomationId = Ids.MeterSerialNumber;
        }

        #endregion

        #region Cell Value Functions

        /// <summary>
        /// Uses the cached load request, else looks one up by ParentLoadRequestId. Order number 123
        /// gives "Order# 123"; an empty order number or no request gives null.
        /// </summary>
        private static string GetOrderNumber(TicketBase ticket, IFinder finder)
        {
            LoadRequestModel loadRequest = ticket.CachedLoadRequest;
            if (loadRequest == null)
            {
                loadRequest = finder.GetLoadRequestByServerKey(ticket.ParentLoadRequestId);
            }

            if (!String.IsNullOrEmpty(loadRequest?.OrderNumber))
            {
                return $"Order# {loadRequest?.OrderNumber}";
            }

            return null;
        }


        /// <summary>
        /// With the producer included, four cells take 0.25 each (field, producer, unit/CA,
        /// federal); without it, three cells take a third each.
        /// </summary>
        private static void AddFieldFieldOperatorLine(IFinder finder, SelveVia.Printing.Table table, bool includeProducer)
        {
            var fields = 3 + (includeProducer ? 1 : 0);

            Add(
                Ids.Field,
                ticket =>
                {
                    Well well = GetWellFor(ticket, finder);

                    return finder.GetFieldByKey(well?.FieldId)?.FieldName;
                },
                1 / (decimal)fields
            ).AutomationId = Ids.Field;
            if (includeProducer)
            {
                // Prefers the producer name from the asset snapshot and falls back to the company
                // that owns the ticket's well.
                Add(Ids.Producer,
                 ticket =>
                 {
                     string producerCompanyName = ticket.AssetSnapShot?.ProducerCompanyName;
                     if (String.IsNullOrEmpty(producerCompanyName))
                     {
                         Well well = GetWellFor(ticket, finder);
                         producerCompanyName = finder.GetCompanyByKey(well?.CompanyId)?.CompanyName;
                     }

                     return producerCompanyName;
                 }, 1 / (decimal)fields).AutomationId = Ids.Producer;
            }

            Add(Ids.UnitCANumber, ticket => GetWellFor(ticket, finder)?.LeaseIdentifier, 1 / (decimal)fields).AutomationId = Ids.UnitCANumber;
            Add(Ids.FederalNumber, ticket => GetWellFor(ticket, finder)?.COC, 1 / (decimal)fields).AutomationId = Ids.FederalNumber;
        }

        /// <summary>
        /// In building mode, a marketing company id of 0 yields an empty string. Otherwise the
        /// company's name is looked up, giving null when none is found.
        /// </summary>
        private static string GetMarketingCompanyName(TicketBase ticket, IFinder finder, GetTableParameters parameters)
        {
            if (ticket.MarketingCompanyId == 0 && parameters.DisplayMode == DisplayMode.BuildingFullTicket)
                return string.Empty;

            Company marketingCo = finder.GetCompanyByKey(ticket.MarketingCompanyId);
            return marketingCo?.CompanyName;
        }

        /// <summary>
        /// Both the default case and ManualGauging return "IxleRia". Two methods throw, and
        /// because the call runs inside AddExplicitTicket's try block the title cell is then left
        /// empty.
        /// </summary>
        private static string GetTicketTitle(TicketBase ticket)
        {
            switch (ticket.IxleRiaMeasurementMethod)
            {
                case IxleRiaMeasurementMethod.ElectronicGauging:
                    throw new NotImplementedException();
                case IxleRiaMeasurementMethod.LeaseMeter:
                    return "Metered Ticket";
                case IxleRiaMeasurementMethod.ManualGauging:
                    return "IxleRia";
                case IxleRiaMeasurementMethod.TruckMeter:
                    return "Truck Meter Ticket";
                case IxleRiaMeasurementMethod.WeightsAndGravity:
                    throw new NotImplementedException();
                default:
                    return "IxleRia";
            }
        }

        /// <summary>
        /// IxleRiaModel tickets reach the well through their tank. MeteredTicket tickets go through
        /// their meter and fall back to the load request's well when the meter is not found. Any
        /// other ticket type gives null.
        /// </summary>
        private static Well GetWellFor(TicketBase ticket, IFinder finder)
        {
            IxleRiaModel ixleRia = ticket as IxleRiaModel;
            if (ixleRia != null)
            {
                Tank tank = finder.GetTankByKey(ixleRia.TankId);
                return finder.GetWellByKey(tank?.WellId);
            }

            MeteredTicket meteredTicket = ticket as MeteredTicket;
            if (meteredTicket != null)
            {
                Meter meter = finder.GetMeterByKey(meteredTicket.MeterId);
                // The load request is resolved before the meter check, but it is used only when no
                // meter is found.
                LoadRequestModel loadRequest = ticket.CachedLoadRequest ?? finder.GetLoadRequestByServerKey(ticket.ParentLoadRequestId);
                if (meter != null)
                {

                    return finder.GetWellByKey(meter?.WellId);
                }
                else if (loadRequest != null && loadRequest.WellId != null)
                {


                    return finder.GetWellByKey(loadRequest.WellId);
                }
                else
                    return null;
            }

            return null;
        }

        /// <summary>
        /// SaveTime is read as UTC ticks and converted to the ticket's time zone. The time part is
        /// then dropped and the date formatted with the current culture's short date pattern ("d").
        /// </summary>
        private static string GetSaveDate(TicketBase ticket)
        {
            var localTime = new DateTime(ticket.SaveTime, DateTimeKind.Utc)
                .UtcToLocal(ticket.TimeZoneId);

            localTime = localTime.Date;

            return localTime.ToString("d");
        }

        /// <summary>
        /// Meter name (half, snapshot name first, else the meter record) and meter transaction
        /// number (half).
        /// </summary>
        private static void AddMeterNameRow(IFinder finder)
        {
            Add(Ids.MeterName,
                ticket =>
                {
                    Meter meter = finder.GetMeterByKey(ticket?.MeterId);
                    return ticket.AssetSnapShot?.SourceMeterName ?? meter?.MeterName;
                },
                0.5M).AutomationId = Ids.MeterName;

            Add("Transaction #", ticket => ticket.MeterTransactionNumber, blocks: 0.5M).AutomationId = Ids.MeterTransactionNumber;
        }

        private static void AddMeasureTypeStatusRow(
            IFinder finder,
            TicketBase forcedParentTicket,
            GetTableParameters parameters)
        {
            // Finds the meter behind a ticket: a MeteredTicket's own meter, or an IxleRiaModel's
            // truck's meter. Any other type gives null.
            Func<TicketBase, Meter> getMeter = ticket =>
                {
                    Meter meter = null;

                    var meteredTicket = ticket as MeteredTicket;

                    if (meteredTicket != null)
                    {
                        meter = finder.GetMeterByKey(meteredTicket?.MeterId);
                    }
                    else
                    {
                        var ixleRia = ticket as IxleRiaModel;

                        if (ixleRia != null)
                        {
                            var truck = finder.GetTruckByKey(ixleRia.TruckId);
                            meter = finder.GetMeterByKey(truck?.MeterId);
                        }
                    }

                    return meter;
                };

            // Each cell is a quarter (1/2/2 = 0.25). A truck meter IxleRia ticket gets measure
            // type, crude type, transaction and split-with, which makes four quarters.
            var blocks = 1 / 2M / 2;

            Add(Ids.MeasureType,
                ticket =>
                {
                    Meter meter = getMeter(ticket);

                    // Order of precedence: a stored measure type id of 1 prints Barrels and 2
                    // prints Gallons. Then the meter's flags decide, barrels first. In building
                    // mode Barrels is the fallback; otherwise the value is empty.
                    if (ticket.MeterMeasure?.MeterMeasureTypeId == 1)
                        return "Barrels";
                    if (ticket.MeterMeasure?.MeterMeasureTypeId == 2)
                        return "Gallons";
                    if (meter?.HasBarrels == true)
                        return "Barrels";
                    if (meter?.HasGallons == true)
                        return "Gallons";
                    if (parameters.DisplayMode == DisplayMode.BuildingFullTicket)
                        return "Barrels";
                    return "";
                },
                blocks).AutomationId = Ids.MeasureType;

            // This checks the type of DefaultContext's current ticket once, not each ticket the
            // value function later receives.
            if (DefaultContext.CurrentTicket is MeteredTicket)
            {
                Add(Ids.Status, ticket => ValidToDisplay(ticket.IsValid, parameters), blocks, instructionalText: Strings.Get("T_TapToSelectBoughtOrRejected_TicketDetails")).AutomationId = Ids.Status;
            }

            Add(Ids.CrudeType, ticket => GetCrudeType(ticket, finder), blocks).AutomationId = Ids.CrudeType;

            if (DefaultContext.CurrentTicket.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.TruckMeter)
            {
                Add("Transaction #", ticket => ticket.MeterTransactionNumber, blocks).AutomationId = Ids.MeterTransactionNumber;
            }

            // Split-with shows the forced parent's number when one is given (see
            // GetParentTicketNumber).
            Add(Ids.SplitWith, ticket => GetParentTicketNumber(ticket, finder, forcedParentTicket), blocks).AutomationId = Ids.SplitWith;
        }

        /// <summary>
        /// Maps IsValid: true gives "Bought", false gives "Rejected" and null gives an empty
        /// string.
        /// </summary>
        private static string ValidToDisplay(bool? isValid, GetTableParameters parameters)
        {
            if (isValid == true) return "Bought";
            if (isValid == false) return "Rejected";
            return "";
        }

        /// <summary>
        /// A forced parent wins and prints its number, or "Determined after submit" while it has
        /// none. Otherwise a positive ParentId triggers a search by ParentTicketType. Other parent
        /// types and ParentId ≤ 0 give null.
        /// </summary>
        private static string GetParentTicketNumber(
            TicketBase ticket,
            IFinder finder,
            TicketBase forcedParentTicket)
        {
            if (forcedParentTicket != null)
            {
                return forcedParentTicket.SelveViaTicketNumber ?? "Determined after submit";
            }

            if (ticket.ParentId > 0)
            {
                switch (ticket.ParentTicketType)
                {
                    case TicketType.IxleRia:
                        // Matches by id or by the candidate's ChildTickets containing this ticket,
                        // scanning every ticket of that type and taking the first hit.
                        var parentIxleRia = finder.GetAllIxleRias().FirstOrDefault(item => item.IxleRiaId == ticket.ParentId || item.ChildTickets.Contains(ticket));
                        return parentIxleRia?.SelveViaTicketNumber;
                    case TicketType.MeteredTicket:
                        var parentMeteredTicket = finder.GetAllMeteredTickets().FirstOrDefault(item => item.MeteredTicketId == ticket.ParentId || item.ChildTickets.Contains(ticket));
                        return parentMeteredTicket?.SelveViaTicketNumber;
                }
            }

            return null;
        }
        /// <summary>
        /// Tank number, tank capacity and status in thirds. The tank is found only for IxleRiaModel
        /// tickets; for others the lookup gets a null key. Snapshot values come first.
        /// </summary>
        private static void AddTankNameRow(IFinder finder, GetTableParameters parameters)
        {
            Tank getTank(TicketBase ticket)
            {
                IxleRiaModel ixleRia = ticket as IxleRiaModel;
                return finder.GetTankByKey(ixleRia?.TankId);
            };
            Add(Ids.TankNumber,
                ticket => ticket.AssetSnapShot?.SourceTankProducerTankNumber ?? getTank(ticket)?.ProducerId,
                1M / 3M).AutomationId = Ids.TankNumber;
            Add(Ids.TankSize,
                ticket => ticket.AssetSnapShot?.SourceTankCapacityDescription ??
                finder.GetTankTypeByKey(getTank(ticket)?.TankTypeId)?.TankDescription,
                1M / 3M).AutomationId = Ids.TankSize;


            Add(Ids.Status, ticket => ValidToDisplay(ticket.IsValid, parameters),
                1M / 3M,
                instructionalText: Strings.Get("T_TapToSelectBoughtOrRejected_TicketDetails")).AutomationId = Ids.Status;
        }

        private static void AddCalculatedGravityBblsRow(IFinder finder, TicketBase forcedParentTicket)
        {
            // Thirds: gravity at 60 F, total net barrels and split-with. Number formats come from
            // the MeterMeasureValue definitions.
            Add(Ids.GravityAtSixtyF, ticket => ((IxleRiaModel)ticket).CalculatedCorrectedGravity?.ToString(SelveVia.Models.MeterMeasureValue.CorrectedGravity.DecimalFormat), 1M / 3M).AutomationId = Ids.GravityAtSixtyF;
            Add(Ids.TotalNetBarrels, ticket => ((IxleRiaModel)ticket).CalculatedNetBarrels?.ToString(SelveVia.Models.MeterMeasureValue.NetVolume?.DecimalFormat), 1M / 3M).AutomationId = Ids.TotalNetBarrels;
            Add(Ids.SplitWith, ticket => GetParentTicketNumber(ticket, finder, forcedParentTicket), 1M / 3M).AutomationId = Ids.SplitWith;
        }

        private static void AddMeterMeasure(IFinder finder, PrintingContext context, GetTableParameters parameters)
        {
            // Observed temperature, observed gravity and BS&W % fall back to the valid tank's
            // readings when the meter measure has none. Every id gets the context prefix, so a
            // previous ticket yields ids like "Previous" + "Gross Volume".
            AddExplicitTicket(
              context,
              "Observed Temp",
              ticket => (ticket.MeterMeasure?.ObsTemperature ?? ticket.ValidTank?.ObsTemp)?.ToString(SelveVia.Models.MeterMeasureValue.ObservedTemperature.DecimalFormat),
              blocks: 1M / 4M).AutomationId = context.AutomationIdPrefix + Ids.MeterObservedTemperature;

            AddExplicitTicket(
                context, "Specific Grav",

                ticket => ticket.MeterMeasure?.SpecificGravity?.ToString(SelveVia.Models.MeterMeasureValue.SpecificGravity.DecimalFormat),
                blocks: 1M / 4M).AutomationId = context.AutomationIdPrefix + Ids.MeterSpecificGravity;

            AddExplicitTicket(
              context,
              "Observed Grav",
              ticket => (ticket.MeterMeasure?.ObsGravity ?? ticket.ValidTank?.ObsGravity)?.ToString(SelveVia.Models.MeterMeasureValue.ObservedGravity.DecimalFormat),
              blocks: 1M / 4M).AutomationId = context.AutomationIdPrefix + Ids.MeterObservedGravity;

            AddExplicitTicket(
                context,
                "Corrected Grav",
                ticket => ticket.MeterMeasure?.ActualGravity?.ToString(SelveVia.Models.MeterMeasureValue.CorrectedGravity.DecimalFormat),
                blocks: 1M / 4M).AutomationId = context.AutomationIdPrefix + Ids.MeterCorrectedGravity;

            // The second row holds average temperature, open and close readings, and gross volume,
            // each a quarter.
            currentTable.LineBreak();

            AddExplicitTicket(
                context,
                "Average Temp",
                ticket => ticket.MeterMeasure?.AverageTemp?.ToString(SelveVia.Models.MeterMeasureValue.AverageTemperature.DecimalFormat),
                blocks: 1M / 4M).AutomationId = context.AutomationIdPrefix + Ids.MeterAverageTemperature;


            AddExplicitTicket(
                context,
                "Open Meter",
                ticket => ticket.MeterMeasure?.OpenMeter?.ToString(SelveVia.Models.MeterMeasureValue.OpenReading.DecimalFormat),
                blocks: 1M / 4M).AutomationId = context.AutomationIdPrefix + Ids.OpenMeter;
            AddExplicitTicket(
                context,
                "Close Meter",
                ticket => ticket.MeterMeasure?.CloseMeter?.ToString(SelveVia.Models.MeterMeasureValue.CloseReading.DecimalFormat),
                blocks: 1M / 4M).AutomationId = context.AutomationIdPrefix + Ids.CloseMeter;
            AddExplicitTicket(
                context,
                "Gross Volume",
                ticket => ticket.MeterMeasure?.GrossVolume?.ToString(SelveVia.Models.MeterMeasureValue.GrossVolume.DecimalFormat),
                blocks: 1M / 4M).AutomationId = context.AutomationIdPrefix + Ids.MeterGrossVolume;

            currentTable.LineBreak();

            AddExplicitTicket(context, "BS&W %",
                ticket => (ticket.MeterMeasure?.Bsw ?? ticket.ValidTank?.BswPercentage).ToString(SelveVia.Models.MeterMeasureValue.BswPercent.DecimalFormat),
                blocks: 1M / 4M).AutomationId = context.AutomationIdPrefix + Ids.MeterBswPercentage;

            // Depth is shown whenever a depth exists. Without one, it is shown only in building
            // mode, and then only for truck meter tickets. A null ticket gives false.
            bool shouldShowBswDepth(TicketBase ticket)
            {
                if (BswDepth(ticket) != null)
                {
                    return true;
                }

                if (parameters.DisplayMode == DisplayMode.BuildingFullTicket)
                {
                    if (ticket == null)
                    {
                        return false;
                    }

                    return ticket.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.TruckMeter;
                }

                return false;
            }

            AddExplicitTicket(context,
                "BS&W Depth",
                ticket =>
                {
                    decimal? bswDepth = BswDepth(ticket);
                    // The tank's increment denominator sets the fraction step that Measurement
                    // uses for the display string.
                    var tankDenominator = GetTankDenominator(ticket, finder);
                    if (bswDepth != null)
                    {
                        var measurement = new Measurement(bswDepth.Value, tankDenominator);
                        return measurement.ToShortDisplay();
                    }

                    return null;
                },
                1M / 4M,
                string.Empty,
                shouldShowBswDepth).AutomationId = context.AutomationIdPrefix + Ids.MeterBswDepth;

            AddExplicitTicket(context, "Meter Factor", ticket => ticket.MeterMeasure?.MeterFactor?.ToString(SelveVia.Models.MeterMeasureValue.MeterFactor.DecimalFormat), blocks: 1M / 4M).AutomationId = context.AutomationIdPrefix + Ids.MeterFactor;

            // When neither ticket shows the depth, a blank quarter is added after Meter Factor so
            // that the third row still holds four cells.
            if (!shouldShowBswDepth(context.VoidedTicket) && !shouldShowBswDepth(context.CurrentTicket))
            {
                AddExplicitTicket(context, "", ticket => "", blocks: 1m / 4m);
            }

            // True when the meter measure holds any of tare, gross, unloaded or net weight. The
            // four weight cells are added only then.
            bool shouldShowWeights(TicketBase ticket)
            {
                if (ticket.MeterMeasure != null)
                {
                    var mm = ticket.MeterMeasure;
                    if (mm.TareWeight != null || mm.GrossWeight != null || mm.UnloadedWeight != null || mm.NetWeight != null)
                    {
                        return true;
                    }
                }
                return false;
            }

            // Net volume and the weight cells follow without a line break, each a quarter.
            AddExplicitTicket(context, "Net Volume", ticket => ticket.MeterMeasure?.NetVolume?.ToString(SelveVia.Models.MeterMeasureValue.NetVolume.DecimalFormat), blocks: 1M / 4M).AutomationId = context.AutomationIdPrefix + Ids.MeterNetVolume;
            string placeholder = string.Empty;
            AddExplicitTicket(context, "Tare Weight", ticket => ticket.MeterMeasure?.TareWeight?.ToString(SelveVia.Models.MeterMeasureValue.TareWeight.DecimalFormat), blocks: 1M / 4M, instructionalText: placeholder, showCondition: ticket => shouldShowWeights(ticket)).AutomationId = context.AutomationIdPrefix + Ids.MeterTareWeight;
            AddExplicitTicket(context, "Gross Weight", ticket => ticket.MeterMeasure?.GrossWeight?.ToString(SelveVia.Models.MeterMeasureValue.GrossWeight.DecimalFormat), blocks: 1M / 4M, instructionalText: placeholder, showCondition: ticket => shouldShowWeights(ticket)).AutomationId = context.AutomationIdPrefix + Ids.MeterGrossWeight;
            AddExplicitTicket(context, "Unloaded Weight", ticket => ticket.MeterMeasure?.UnloadedWeight?.ToString(SelveVia.Models.MeterMeasureValue.UnloadedWeight.DecimalFormat), blocks: 1M / 4M, instructionalText: placeholder, showCondition: ticket => shouldShowWeights(ticket)).AutomationId = context.AutomationIdPrefix + Ids.MeterUnloadedWeight;
            AddExplicitTicket(context, "Net Weight", ticket => ticket.MeterMeasure?.NetWeight?.ToString(SelveVia.Models.MeterMeasureValue.NetWeight.DecimalFormat), blocks: 1M / 4M, instructionalText: placeholder, showCondition: ticket => shouldShowWeights(ticket)).AutomationId = context.AutomationIdPrefix + Ids.MeterNetWeight;
        }

        /// <summary>
        /// Tank heights come first. Calculated open/close barrels follow only after the current
        /// ticket was sent, and the grindout values come last, each block on its own rows.
        /// </summary>
        private static void AddGaugedValues(IFinder finder, PrintingContext context)
        {
            AddGaugedHeightAndTemperatureValues(finder, context);
            if (context.CurrentTicket.IsSent)
            {
                currentTable.LineBreak();
                AddCalculatedOpenCloseBarrels(context);
            }
            currentTable.LineBreak();
            AddManualGrindoutValues(finder, context);
        }

        private static void AddGaugedHeightAndTemperatureValues(IFinder finder, PrintingContext context)
        {
            // Label row whose widths (0.15, 0.13, 0.12, 0.14, 0.13, 0.20) add to 0.87.
            // AddMeasurementRow uses the same widths so its columns line up under these labels.
            var openLabelCell = currentTable.Add("", "", 0.15M);
            openLabelCell.IncludeSpaceForValue = false;
            openLabelCell.BackgroundColor = context.DefaultColor;
            var feetLabelCell = currentTable.Add("Feet", "", 0.13M);
            feetLabelCell.IncludeSpaceForValue = false;
            feetLabelCell.BackgroundColor = context.DefaultColor;
            var inchesLabelCell = currentTable.Add("In.", "", .12M);
            inchesLabelCell.IncludeSpaceForValue = false;
            inchesLabelCell.BackgroundColor = context.DefaultColor;
            var fractionLabelCell = currentTable.Add("Fr.", "", 0.14M);
            fractionLabelCell.IncludeSpaceForValue = false;
            fractionLabelCell.BackgroundColor = context.DefaultColor;
            var temperatureLabelCell = currentTable.Add("Temp.", "", 0.13M);
            temperatureLabelCell.IncludeSpaceForValue = false;
            temperatureLabelCell.BackgroundColor = context.DefaultColor;

            var dateTimeLabelCell = currentTable.Add("Date/Time", "", .20M);
            dateTimeLabelCell.IncludeSpaceForValue = false;
            dateTimeLabelCell.BackgroundColor = context.DefaultColor;

            // The context ticket is assumed to be a IxleRiaModel. A voided ticket of another
            // type simply gives no comparison values.
            var currentTicket = context.CurrentTicket as IxleRiaModel;
            var voidedTicket = context.VoidedTicket as IxleRiaModel;
            int timeZoneId = currentTicket.TimeZoneId;
            var openTankMeasurement = currentTicket?.OpenTankMeasure;
            var openTankMeasurementVoided = voidedTicket?.OpenTankMeasure;


            string dateTimeString = null;
            // The time of the first SalesValveOff event, in the ticket's time zone, fills the open
            // row's date/time only when IsValid is true; otherwise the cell is null.
            if (currentTicket.IsValid == true)
            {
                var salesValveOffEvent = currentTicket?.RecordedTimedEvents.FirstOrDefault(item => item.EventType == TimedEventType.SalesValveOff);
                if (salesValveOffEvent != null)
                {
                    dateTimeString = salesValveOffEvent.EventTimeUtc.UtcToLocalDisplayString(timeZoneId);
                }
            }

            AddMeasurementRow(openTankMeasurement?.TotalInches, openTankMeasurementVoided?.TotalInches, openTankMeasurement?.Temperature, openTankMeasurementVoided?.Temperature, context, dateTimeString, "Open", finder);

            var closeTankMeasurement = currentTicket?.CloseTankMeasure;
            var closeTankMeasurementVoided = voidedTicket?.CloseTankMeasure;

            var currentSaveTime = new DateTime(currentTicket.SaveTime, DateTimeKind.Utc);

            dateTimeString = null;
            if (currentTicket.IsValid == true)
            {
                // Likewise, the first SalesValveOn event fills the close row's date/time.
                var salesValveOnEvent = currentTicket?.RecordedTimedEvents.FirstOrDefault(item => item.EventType == TimedEventType.SalesValveOn);
                if (salesValveOnEvent != null)
                {
                    dateTimeString = salesValveOnEvent.EventTimeUtc.UtcToLocalDisplayString(timeZoneId);
                }
            }

            AddMeasurementRow(closeTankMeasurement?.TotalInches, closeTankMeasurementVoided?.TotalInches, closeTankMeasurement?.Temperature, closeTankMeasurementVoided?.Temperature, context, dateTimeString, "Close", finder);
        }

        /// <summary>
        /// Three rows: column titles, open values and close values. The label column is 0.46/3 ≈
        /// 0.153 wide and each value column 1.25/3 ≈ 0.417, about 0.987 of a row in total.
        /// </summary>
        private static void AddCalculatedOpenCloseBarrels(PrintingContext context)
        {
            decimal blocks = .46M / 3;

            var labelCell = currentTable.Add("", "", blocks);
            labelCell.IncludeSpaceForValue = false;
            labelCell.BackgroundColor = context.DefaultColor;
            var standardHeaderCell = currentTable.Add("Standard Gross Bbls.", "", 1.25M / 3);
            standardHeaderCell.IncludeSpaceForValue = false;
            standardHeaderCell.BackgroundColor = context.DefaultColor;
            var actualHeaderCell = currentTable.Add("Actual Strapped Bbls.", "", 1.25M / 3);
            actualHeaderCell.IncludeSpaceForValue = false;
            actualHeaderCell.BackgroundColor = context.DefaultColor;

            currentTable.LineBreak();
            var openLabelCell = currentTable.Add("", "Open", blocks);
            openLabelCell.IncludeSpaceForTitle = false;
            openLabelCell.BackgroundColor = context.DefaultColor;
            var openStandardCell = AddExplicitTicket(
                context,
                "",
                ticket =>
                {
                    decimal? openStandardBarrels = ((IxleRiaModel)ticket).CalculatedOpenStandardGrosBarrels;
                    return openStandardBarrels?.ToString(volumeFormat);
                }
                , 1.25M / 3);
            openStandardCell.IncludeSpaceForTitle = false;
            openStandardCell.AutomationId = context.AutomationIdPrefix + Ids.OpenStandardBbls;

            var openActualCell = AddExplicitTicket(
                context,
                    "",
                    ticket =>
                    {
                        decimal? openActualBarrels = ((IxleRiaModel)ticket).CalculatedOpenActualBarrels;
                        return openActualBarrels?.ToString(volumeFormat);
                    }
                , 1.25M / 3);
            openActualCell.IncludeSpaceForTitle = false;
            openActualCell.AutomationId = context.AutomationIdPrefix + Ids.OpenActualBbls;

            currentTable.LineBreak();
            var closeLabelCell = currentTable.Add("", "Close", blocks);
            closeLabelCell.IncludeSpaceForTitle = false;
            closeLabelCell.BackgroundColor = context.DefaultColor;
            var closeStandardGrossBarrelsCell = AddExplicitTicket(context, "", ticket =>
            {
                decimal? closeStandardBarrels = ((IxleRiaModel)ticket).CalculatedCloseStandardGrossBarrels;
                return closeStandardBarrels?.ToString(volumeFormat);
            }
            , 1.25M / 3);
            closeStandardGrossBarrelsCell.IncludeSpaceForTitle = false;
            closeStandardGrossBarrelsCell.AutomationId = context.AutomationIdPrefix + Ids.CloseStandardBbls;

            var closeActualGrossBarrelsCell = AddExplicitTicket(context, "", ticket =>
            {
                decimal? closeActualBarrels = ((IxleRiaModel)ticket).CalculatedCloseActualGrossBarrels;
                return closeActualBarrels?.ToString(volumeFormat);
            }
                , 1.25M / 3);
            closeActualGrossBarrelsCell.IncludeSpaceForTitle = false;
            closeActualGrossBarrelsCell.AutomationId = context.AutomationIdPrefix + Ids.CloseActualBbls;
        }

        private static void AddManualGrindoutValues(IFinder finder, PrintingContext context)
        {
            // First row: observed gravity, observed temperature, BS&W % and BS&W depth from the
            // valid tank, each a quarter, printed with the default ToString.
            AddExplicitTicket(context, "Obs Grav.", ticket => (ticket?.ValidTank?.ObsGravity)?.ToString(), .25M).AutomationId = context.AutomationIdPrefix + Ids.ObservedGravityManualGrindout;
            AddExplicitTicket(context, "Obs Temp.", ticket => (ticket?.ValidTank?.ObsTemp)?.ToString(), .25M).AutomationId = context.AutomationIdPrefix + Ids.ObservedTemperatureManualGrindout;
            AddExplicitTicket(context, "BS&W %", ticket => (ticket?.ValidTank?.BswPercentage)?.ToString(), .25M).AutomationId = context.AutomationIdPrefix + Ids.BswPercentManualGrindout;
            AddExplicitTicket(context, "BS&W Depth", ticket =>
            {
                var denominator = GetTankDenominator(ticket, finder);
                string bswString = "";
                var validTank = ticket?.ValidTank;
                if (validTank != null)
                {
                    // The depth string stays empty when the ticket has no valid tank or no depth
                    // recorded.
                    if (validTank.BswDepthInInches != null)
                    {
                        bswString = new Measurement(validTank.BswDepthInInches.Value, denominator).ToShortDisplay();
                    }
                }

                return bswString;
            }
            , .25M).AutomationId = context.AutomationIdPrefix + Ids.BswDepthManualGrindout;

            currentTable.LineBreak();

            // Second row: crude type takes 0.25, and the two barrel totals share the remaining
            // 0.75 at 0.375 each.
            var width = .25M;

            AddExplicitTicket(context, "Crude Type",
                ticket => GetCrudeType(ticket, finder), blocks: width).AutomationId = context.AutomationIdPrefix + Ids.CrudeType;

            AddExplicitTicket(context, "Total Std. Gross Bbls.",
                  ticket =>
                {
                    decimal? grossStandardBarrels = ((IxleRiaModel)ticket).CalculatedGrossStandardBarrels;
                    return grossStandardBarrels?.ToString(volumeFormat);
                }
                , blocks: (1 - width) / 2).AutomationId = context.AutomationIdPrefix + Ids.TotalStandardBbls;

            AddExplicitTicket(context, "Total Actual Strapped Bbls.",
                ticket =>
                {
                    decimal? actualGrossBarrels = ((IxleRiaModel)ticket).CalculatedActualGrossBarrels;
                    return actualGrossBarrels?.ToString(volumeFormat);
                }
                , blocks: (1 - width) / 2).AutomationId = context.AutomationIdPrefix + Ids.TotalActualBbls;
        }


        private static string GetCrudeType(TicketBase ticket, IFinder finder)
        {
            // Uses EffectiveCrudeTypeId; null when no crude type record matches.
            CrudeTypeModel crudeType = finder.GetCrudeTypeByKey(ticket.EffectiveCrudeTypeId);
            return crudeType?.Name;
        }

        /// <summary>
        /// The denominator sets the smallest fraction of an inch in displayed heights. It stays 4
        /// unless the ixleria's tank has a positive increment denominator.
        /// </summary>
        private static int GetTankDenominator(TicketBase ticket, IFinder finder)
        {
            // defaults to a quarter
            var result = 4;

            var ixleRiaModel = ticket as IxleRiaModel;
            if (ixleRiaModel != null)
            {
                var tank = finder.GetTankByKey(ixleRiaModel.TankId);
                if (tank?.IncrementDenominator > 0)
                {
                    result = tank.IncrementDenominator;
                }
            }

            return result;
        }

        /// <summary>
        /// Adds the seal grid for a ticket in the given context. Sales seals show unless a lease
        /// meter ticket is viewed outside building mode with no sales seal values. The other valves
        /// show for every method except lease meter. For example, a lease meter ticket in view mode
        /// with empty sales seals adds nothing.
        /// </summary>
        private static void AddSeals(PrintingContext context, GetTableParameters parameters)
        {
            var measurementMethod = context.CurrentTicket.IxleRiaMeasurementMethod;
            var timeZoneId = context.CurrentTicket.TimeZoneId;
            var isLeaseMeterNotBeingBuilt = (measurementMethod == IxleRiaMeasurementMethod.LeaseMeter) &&
                                            parameters.DisplayMode != DisplayMode.BuildingFullTicket;

            var seals = context.CurrentTicket.Seals;
            var openSeal = seals.FirstOrDefault(s => s.SealType == SealTypes.Open && s.ValveType == ValveTypes.Sales);
            var closeSeal = seals.FirstOrDefault(s => s.SealType == SealTypes.Close && s.ValveType == ValveTypes.Sales);
            var showSalesSeals = !isLeaseMeterNotBeingBuilt ||
                                 openSeal?.SealValue.IsNullOrEmpty() == false ||
                                 closeSeal?.SealValue.IsNullOrEmpty() == false;
            var showOtherValves = measurementMethod != IxleRiaMeasurementMethod.LeaseMeter;
            if (showSalesSeals || showOtherValves)
            {
                // Header row of four equal columns: blank, "Seal Off #", "Seal On #" and "Seal
                // Reopen #".
                AddSealRow(context, true, "", "Seal Off #", "Seal On #", "Seal Reopen #");

                DateTime? openSealRecordedTime = null;
                if (openSeal != null)
                {
                    if (openSeal.RecordedDateTimeUtc.HasValue)
                        openSealRecordedTime = openSeal.RecordedDateTimeUtc.Value.UtcToLocal(timeZoneId);
                }
                DateTime? closeSealRecordedTime = null;
                if (closeSeal != null)
                {
                    if (closeSeal.RecordedDateTimeUtc.HasValue)
                        closeSealRecordedTime = closeSeal.RecordedDateTimeUtc.Value.UtcToLocal(timeZoneId);
                }

                // The seal time row appears only when either sales seal has a recorded time. Times
                // are converted to the ticket's zone before being formatted.
                if (openSealRecordedTime.HasValue || closeSealRecordedTime.HasValue)
                {
                    var cells = AddSealRow(
                        context,
                        false,
                        "Seal Time",
                        openSealRecordedTime.HasValue
                            ? openSealRecordedTime.GetValueOrDefault().LocalToLocalDisplayString(timeZoneId)
                            : null,
                        closeSealRecordedTime.HasValue
                            ? closeSealRecordedTime.GetValueOrDefault().LocalToLocalDisplayString(timeZoneId)
                            : null, ""
                        );

                    // The time row yields three value cells; the first two hold the off and on
                    // times.
                    cells[0].AutomationId = context.AutomationIdPrefix + Ids.SalesSealOffTime;
                    cells[1].AutomationId = context.AutomationIdPrefix + Ids.SalesSealOnTime;
                }

                if (showSalesSeals)
                {
                    // On the sales valve row, Open lands in the "Seal Off #" column and Close in
                    // "Seal On #"; the reopen column stays empty.
                    AddSealRow(
                        context,
                        "Tank Sales Valve",
                        ValveTypes.Sales,
                        SealTypes.Open, SealTypes.Close);
                }

                if (showOtherValves)
                {
                    // The production and equalization rows fill all three columns (Existing,
                    // Close, Open). The drain row fills only the first.
                    AddSealRow(
                        context,
                        "Production Inlet Valve",
                        ValveTypes.Production,
                        SealTypes.Existing, SealTypes.Close, SealTypes.Open);

                    AddSealRow(
                        context,
                        "Left Eq./ Overflow Valve",
                        ValveTypes.EqualizationOverflowLeft,
                        SealTypes.Existing, SealTypes.Close, SealTypes.Open);

                    AddSealRow(
                        context,
                        "Right Eq./ Overflow Valve",
                        ValveTypes.EqualizationOverflowRight,
                        SealTypes.Existing, SealTypes.Close, SealTypes.Open);

                    AddSealRow(
                        context,
                        "Drain Valve",
                        ValveTypes.Drain,
                        SealTypes.Existing);
                }

                currentTable.LineBreak();
            }
        }

        /// <summary>
        /// Company cells are thirds, or halves when the current or voided ticket has a separate
        /// hauling company. With a separate hauler, the primary and hauling companies fill a row of
        /// halves; without one only the primary company shows, unless the building-mode rule below
        /// adds the hauler cell.
        /// </summary>
        private static void AddTruckingCompanyDriverInformation(IFinder finder, SelveVia.Printing.Table table, GetTableParameters parameters)
        {
            var blocks = 1M / 3M;

            if (ShouldAddThirdPartyTC(DefaultContext.CurrentTicket) || ShouldAddThirdPartyTC(DefaultContext.VoidedTicket))
            {
                blocks = 1M / 2M;
            }

            // The primary company name prefers the asset snapshot and falls back to a lookup by
            // PrimaryTruckingCompanyId.
            Add(Ids.PrimaryTruckingCompany,
                ticket =>
                {
                    string primaryTruckingCompanyName = ticket.AssetSnapShot?.PrimaryTruckingCompanyName ??
                        finder.GetCompanyByKey(ticket.PrimaryTruckingCompanyId)?.CompanyName;

                    return primaryTruckingCompanyName;
                },
                 blocks,
                instructionalText: Strings.Get("T_TapToSetPrimaryTruckingCompany_TicketDetails")).AutomationId = Ids.PrimaryTruckingCompany;



            Add(
                Ids.ThirdPartyTruckingCompany,
                ticket =>
                {
                    string thirdPartyTruckingCompanyName =
                     ticket.AssetSnapShot?.CreatorCompanyName ??
                     finder.GetCompanyByKey(ticket.HaulingCompanyId)?.CompanyName;

                    return thirdPartyTruckingCompanyName;
                },
                blocks,
                string.Empty,
                showCondition: ticket =>
                {
                    // In building mode the hauler cell also shows, as a prompt, when the ticket
                    // has no separate hauler, no parent ticket and no parent load request. Outside
                    // building mode it needs a separate hauler.
                    if (parameters.DisplayMode == DisplayMode.BuildingFullTicket)
                    {
                        bool noParentOrLoadRequest = !ShouldAddThirdPartyTC(ticket) && parameters.CurrentTicketParent == null && ticket.ParentLoadRequestId == null;
                        return ShouldAddThirdPartyTC(ticket) | noParentOrLoadRequest;
                    }

                    return ShouldAddThirdPartyTC(ticket);
                }).AutomationId = Ids.ThirdPartyTruckingCompany;

            // The driver, address and hazmat rows appear outside building mode, or in building
            // mode once a trucking company is set.
            if ((parameters.DisplayMode != DisplayMode.BuildingFullTicket || !NeedsToPickTruckingCompany(parameters)))
            {
                table.LineBreak();

                Add(Ids.DriverName, ticket => GetDriverName(ticket, finder), blocks).AutomationId = Ids.DriverName;

                table.Add("Signature", "On File", blocks);

                table.LineBreak();
                // Company address (2/3) and emergency number (1/3) come from the finder's truck
                // info, not from the ticket, so they are the same for every ticket.
                var truckInfo = Container.Get<IFinder>().GetTruckInfo();
                table.Add("", () => truckInfo?.GetFormattedCompanyAddress(), 2M / 3M);
                table.Add("Emergency Phone #", () => truckInfo?.EmergencyNumber, 1M / 3M);
                table.LineBreak();

                Add(Ids.HazmatClass, ticket => GetMaterialDescription(ticket, finder), blocks: 2M / 3M).AutomationId = Ids.HazmatClass;
                Add(Ids.Cargo, ticket => finder.GetCargoTankByKey(ticket.CargoTanksId)?.Description, blocks: 1M / 3M).AutomationId = Ids.Cargo;
            }


            // True when the ticket is non-null, its primary trucking company id differs from its
            // hauling company id, and both company names resolve to non-empty text.
            bool ShouldAddThirdPartyTC(TicketBase ticket)
            {
                if (ticket == null)
                {
                    return false;
                }

                var truckingCompanyName = ticket.AssetSnapShot?.PrimaryTruckingCompanyName ??
                                         finder.GetCompanyByKey(ticket.PrimaryTruckingCompanyId)?.CompanyName;


                var hauler = ticket.AssetSnapShot?.CreatorCompanyName ??
                                         finder.GetCompanyByKey(ticket.HaulingCompanyId)?.CompanyName;

                return ticket.PrimaryTruckingCompanyId != ticket.HaulingCompanyId && !string.IsNullOrEmpty(truckingCompanyName) && !string.IsNullOrEmpty(hauler);
            }
        }

        /// <summary>
        /// A non-blank free-text material description wins; otherwise the MaterialDesc of the
        /// material record is returned.
        /// </summary>
        private static string GetMaterialDescription(TicketBase ticket, IFinder finder)
        {
            var materialFromDb = Container.Get<IFinder>().GetMaterialByKey(ticket.MaterialId);

            if (!string.IsNullOrWhiteSpace(ticket.OtherMaterialDescription))
            {
                return ticket.OtherMaterialDescription;
            }
            else
            {
                return Container.Get<IFinder>().GetMaterialByKey(ticket.MaterialId)?.MaterialDesc;
            }
        }
        #endregion

        #region Grid Helpers

        /// <summary>
        /// Prints one valve row: the title, then one value per requested seal type, with the
        /// remaining columns left empty. Automation ids are built from the title and the seal type.
        /// </summary>
        private static void AddSealRow(PrintingContext context, string title, ValveTypes valveType, params SealTypes[] sealTypes)
        {
            // For each seal type, the first seal of that type on this valve, or null; the array
            // keeps the order of sealTypes.
            var currentSeals = sealTypes.Select(sealType => context.CurrentTicket.Seals.FirstOrDefault(s => s.SealType == sealType && s.ValveType == valveType)).ToArray();
            Seal[] previousSeals = null;
            if (context.VoidedTicket != null)
            {
                previousSeals = sealTypes.Select(sealType => context.VoidedTicket.Seals.FirstOrDefault(s => s.SealType == sealType && s.ValveType == valveType)).ToArray();
            }
            // Indices past the requested types give "". With a voided ticket, differing values
            // print as "prev -> cur", e.g. "111 -> 222"; equal values print once.
            string getSealValue(int index)
            {
                if (index < currentSeals.Length)
                {
                    if (context.VoidedTicket == null)
                    {
                        return currentSeals[index]?.SealValue;
                    }
                    else
                    {
                        if (currentSeals[index]?.SealValue != previousSeals[index]?.SealValue)
                        {
                            return previousSeals[index]?.SealValue + " -> " + currentSeals[index]?.SealValue;
                        }
                        else
                        {
                            return currentSeals[index]?.SealValue;
                        }
                    }
                }
                return "";
            }

            var cells = AddSealRow(
                 context,
                 false,
                 title,
                 getSealValue(0),
                 getSealValue(1),
                 getSealValue(2)
             );
            // Each value cell's id is prefix + title + seal type. Positions with no seal type use
            // "NoSealType", so the drain row yields "Drain ValveExisting", then "Drain
            // ValveNoSealType" twice.
            for (var i = 0; i < cells.Length; i++)
            {
                var sealTypeString = "NoSealType";
                if (i < sealTypes.Length)
                {
                    sealTypeString = sealTypes[i].ToString();
                }
                cells[i].AutomationId = context.AutomationIdPrefix + title + sealTypeString;
            }
        }

        /// <summary>
        /// Every value gets 1 / values.Length of the row, so four values make quarters. The first
        /// value is the row label; it loses its border when empty. Only the value cells of
        /// non-title rows are returned, so title rows return an empty array.
        /// </summary>
        private static Cell[] AddSealRow(PrintingContext context, bool isTitle, params string[] values)
        {
            var blocks = 1.0M / values.Length;
            Cell cell;

            cell = currentTable.Add("", values[0], blocks);
            if (string.IsNullOrEmpty(values[0]))
            {
                cell.BorderThickness = 0;
            }
            cell.IncludeSpaceForValue = !isTitle;
            cell.IncludeSpaceForTitle = isTitle;
            cell.BackgroundColor = context.DefaultColor;

            List<Cell> cells = new List<Cell>();
            for (int i = 1; i < values.Length; i++)
            {
                if (isTitle)
                {
                    cell = currentTable.Add(values[i], "", blocks);
                    cell.BackgroundColor = context.DefaultColor;

                }
                else
                {
                    cell = currentTable.Add("", values[i], blocks);
                    cells.Add(cell);
                    // Any value containing " -> " is highlighted yellow, but only while a voided
                    // ticket is present.
                    if (context.VoidedTicket != null && values[i]?.Contains(" -> ") == true)
                    {
                        cell.BackgroundColor = Color.Yellow;
                    }
                    else
                    {
                        cell.BackgroundColor = context.DefaultColor;
                    }
                }
                cell.IncludeSpaceForValue = !isTitle;
                cell.IncludeSpaceForTitle = isTitle;
            }

            return cells.ToArray();
        }

        /// <summary>
        /// Adds one open or close row of tank readings under the gauged labels, using the same
        /// widths. Heights are split by Measurement into feet, inches and a fraction shown as
        /// "numerator/denominator". Each ticket uses its own tank's denominator.
        /// </summary>
        private static void AddMeasurementRow(decimal? currentHeight, decimal? previousHeight,
        decimal? currentTemperature, decimal? previousTemperature, PrintingContext context,
        string dateTimeString, string openOrClose, IFinder finder)
        {
            string currentFeet = "";
            string previousFeet = "";
            string currentInches = "";
            string previousInches = "";
            string currentFraction = "";
            string previousFraction = "";

            if (currentHeight != null)
            {
                var measurement = new Measurement(currentHeight.Value, GetTankDenominator(context.CurrentTicket, finder));
                currentFeet = measurement.Feet.ToString();
                currentInches = measurement.Inches.ToString();
                currentFraction = $"{measurement.FractionNumerator}/{measurement.FractionDenominator}";
            }

            if (previousHeight != null)
            {
                var measurement = new Measurement(previousHeight.Value, GetTankDenominator(context.VoidedTicket, finder));
                previousFeet = measurement.Feet.ToString();
                previousInches = measurement.Inches.ToString();
                previousFraction = $"{measurement.FractionNumerator}/{measurement.FractionDenominator}";
            }

            var openCell = currentTable.Add(null, openOrClose, 0.15M);
            openCell.IncludeSpaceForTitle = false;
            openCell.BackgroundColor = context.DefaultColor;
            // Without a voided ticket the current text is shown. Otherwise, unequal texts print as
            // "previous -> current", e.g. 4 feet before and 5 now gives "4 -> 5". A missing
            // previous height compares as "" and prints " -> 5".
            string GetDisplayString(string current, string previous)
            {
                if (context.VoidedTicket == null)
                {
                    return current;
                }

                if (current != previous)
                {
                    return previous + " -> " + current;
                }

                return current;
            }
            string feetString()
            {
                return GetDisplayString(currentFeet, previousFeet);
            }

            string inchesString()
            {
                return GetDisplayString(currentInches, previousInches);
            }
            string fractionString()
            {
                return GetDisplayString(currentFraction, previousFraction);
            }
            string temperatureString()
            {
                return GetDisplayString(currentTemperature?.ToString(), previousTemperature?.ToString());
            }
            string dateTimeDisplay()
            {
                return dateTimeString;
            }

            var openFeetCell = currentTable.Add(null, feetString, .13M);
            openFeetCell.IncludeSpaceForTitle = false;
            // Yellow marks a cell whose value text contains the arrow; the date/time cell is never
            // compared.
            if (openFeetCell.ValueText?.Contains(" -> ") == true)
            {
                openFeetCell.BackgroundColor = Color.Yellow;
            }
            else
            {
                openFeetCell.BackgroundColor = context.DefaultColor;
            }
            openFeetCell.AutomationId = context.AutomationIdPrefix + openOrClose + "Feet";
            var openInchesCell = currentTable.Add(null, inchesString, .12M);
            openInchesCell.IncludeSpaceForTitle = false;
            if (openInchesCell.ValueText?.Contains(" -> ") == true)
            {
                openInchesCell.BackgroundColor = Color.Yellow;
            }
            else
            {
                openInchesCell.BackgroundColor = context.DefaultColor;
            }
            openInchesCell.AutomationId = context.AutomationIdPrefix + openOrClose + "Inches";
            var openFractionCell = currentTable.Add(null, fractionString, .14M);
            openFractionCell.IncludeSpaceForTitle = false;
            if (openFractionCell.ValueText?.Contains(" -> ") == true)
            {
                openFractionCell.BackgroundColor = Color.Yellow;
            }
            else
            {
                openFractionCell.BackgroundColor = context.DefaultColor;
            }
            openFractionCell.AutomationId = context.AutomationIdPrefix + openOrClose + "Fraction";
            var openTemperatureCell = currentTable.Add(null, temperatureString, .13M);
            openTemperatureCell.IncludeSpaceForTitle = false;
            if (openTemperatureCell.ValueText?.Contains(" -> ") == true)
            {
                openTemperatureCell.BackgroundColor = Color.Yellow;
            }
            else
            {
                openTemperatureCell.BackgroundColor = context.DefaultColor;
            }
            openTemperatureCell.AutomationId = context.AutomationIdPrefix + openOrClose + "Temperature";

            var openDateTimeCell = currentTable.Add(null, dateTimeDisplay, .20M);
            openDateTimeCell.IncludeSpaceForTitle = false;
            openDateTimeCell.BackgroundColor = context.DefaultColor;
            openDateTimeCell.AutomationId = context.AutomationIdPrefix + openOrClose + "DateTime";
        }

        /// <summary>
        /// The snapshot driver name wins. With a PIN login manager registered, the name comes from
        /// the creator's server id, the logged-in user when the API key matches, or a PIN user with
        /// that API key. Otherwise the ticket's driver names are used. A missing match yields " ",
        /// not null, because null parts concatenate as empty.
        /// </summary>
        private static string GetDriverName(TicketBase ticket, IFinder finder)
        {
            if (!string.IsNullOrEmpty(ticket.AssetSnapShot?.TruckDriverName))
            {
                return ticket.AssetSnapShot.TruckDriverName;
            }

            if (Container.Has<IPinLoginManager>())
            {
                if (ticket.CreatorUserServerId > 0)
                {
                    PinLoginUserBase match = Container.TryGet<LocalDataTrucker>()?.AllPinLoginUsers.FirstOrDefault(item => item.UserServerId == ticket.CreatorUserServerId);
                    return match?.FirstName + " " + match?.LastName;
                }
                else if (ticket.UserApiKey == Container.Get<IPinLoginManager>().UserApiKey)
                {
                    var logonUser = Container.Get<IPinLoginManager>().User;
                    return logonUser?.FirstName + " " + logonUser?.LastName;
                }
                else
                {
                    PinLoginUserBase match = Container.TryGet<LocalDataTrucker>()?.AllPinLoginUsers.FirstOrDefault(item => item.ApiKey == ticket.UserApiKey);
                    return match?.FirstName + " " + match?.LastName;
                }
            }

            return ticket.DriverFirstName + " " + ticket.DriverLastName;
        }

        /// <summary>
        /// The truck record's number comes first, then the snapshot truck number, then the manual
        /// number. Truck meter tickets append " / " and the meter name, from the snapshot or from
        /// the truck's meter; e.g. truck "T12" and meter "M3" give "T12 / M3".
        /// </summary>
        private static string GetTruckNumberAndMeterName(TicketBase ticket, IFinder finder)
        {
            var truck = finder.GetTruckByKey(ticket.TruckId);
            var truckNumber = truck?.TruckNumber;

            if (truck == null && !String.IsNullOrEmpty(ticket.AssetSnapShot?.TruckingCoTruckNumber))
            {
                truckNumber = ticket.AssetSnapShot?.TruckingCoTruckNumber;
            }
            else if (truck == null && !String.IsNullOrEmpty(ticket.ManualTruckNumber))
            {
                truckNumber = ticket.ManualTruckNumber;
            }

            if (ticket.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.TruckMeter)
            {
                if (!string.IsNullOrWhiteSpace(ticket.AssetSnapShot?.TruckMeterName))
                {
                    truckNumber = truckNumber + " / " + ticket.AssetSnapShot?.TruckMeterName;
                }
                else if (truck != null)
                {
                    var meter = finder.GetMeterByKey(truck?.MeterId);
                    if (meter != null)
                    {
                        truckNumber = truckNumber + " / " + meter?.MeterName;
                    }
                }
            }
            return truckNumber;
        }

        /// <summary>
        /// Takes the first available of: the gauger ticket's gauger name, the snapshot opening
        /// gauger, the manual name, the user with ManualGaugerId, a PIN user whose UserKey equals
        /// the ticket's API key, and, when the ticket has no API key, the logged-in user. It
        /// returns null if none applies.
        /// </summary>
        private static string GetOpeningGauger(TicketBase ticket, IFinder finder)
        {
            var rt = ticket as IxleRiaModel;

            var gaugerTicket = GetGaugerTicket(ticket);

            if (gaugerTicket != null && !String.IsNullOrEmpty(gaugerTicket.GaugerFirstName))
            {
                return gaugerTicket.GaugerFirstName + " " + gaugerTicket.GaugerLastName;
            }
            else if (!string.IsNullOrWhiteSpace(rt.AssetSnapShot?.OpeningGaugerName))
            {
                return rt.AssetSnapShot.OpeningGaugerName;
            }
            else if (!string.IsNullOrWhiteSpace(rt.ManualGaugerName))
            {
                return rt.ManualGaugerName;
            }
            else if (rt.ManualGaugerId != null)
            {
                var gauger = GetGaugerById(rt.ManualGaugerId);
                return gauger?.FirstName + " " + gauger?.LastName;
            }
            else if (Container.Has<LocalDataTrucker>() && ticket.UserApiKey != null)
            {
                var gauger = Container.Get<LocalDataTrucker>().AllPinLoginUsers.FirstOrDefault(item => item.UserKey == ticket.UserApiKey);
                return gauger?.FirstName + " " + gauger?.LastName;
            }
            else if (String.IsNullOrEmpty(ticket.UserApiKey) && Container.Has<IPinLoginManager>())
            {
                var user = Container.Get<IPinLoginManager>().User;
                return user?.FirstName + " " + user?.LastName;
            }
            else
            {
                return null;
            }
        }

        private static UserDownload GetGaugerById(int? id)
        {
            // Scans all users and returns the first whose UserId equals the given id, or null.
            return Container.Get<IFinder>().GetAllUsers().FirstOrDefault(item => item.UserId == id);
        }

        /// <summary>
        /// Returns the gauger ticket's server key as text, or null when there is no gauger ticket
        /// or no key.
        /// </summary>
        private static string GetGaugerTicketNumber(TicketBase ticket, IFinder finder)
        {
            var gaugerTicket = GetGaugerTicket(ticket);

            if (gaugerTicket == null || gaugerTicket.ServerKey == null)
                return null;
            else
                return gaugerTicket.ServerKey.ToString();
        }

        /// <summary>
        /// The cached gauger ticket wins; otherwise the one associated with the cached or looked-up
        /// load request.
        /// </summary>
        private static GaugerTicketModelBase GetGaugerTicket(TicketBase ticket)
        {
            GaugerTicketModelBase gaugerTicket = ticket.CachedGaugerTicket;

            if (gaugerTicket == null)
            {
                IFinder finder = Container.Get<IFinder>();
                LoadRequestModel loadRequest = ticket.CachedLoadRequest ?? finder.GetLoadRequestByServerKey(ticket.ParentLoadRequestId);
                gaugerTicket = finder.GetAssociatedGaugerTicket(loadRequest);
            }

            return gaugerTicket;
        }

        /// <summary>
        /// Purchaser lease is always shown. Purchaser tank is added for IxleRiaModel tickets and
        /// purchaser destination when destinations are included. The cells share the row evenly:
        /// both extras give three thirds, neither gives one full cell.
        /// </summary>
        private static void AddPurchaseAliasRow(IFinder finder, bool includeDestination)
        {
            decimal denominator = 1;

            var ixleRia = DefaultContext.CurrentTicket as IxleRiaModel;

            if (ixleRia != null)
            {
                denominator += 1;
            }

            if (includeDestination)
            {
                denominator += 1;
            }

            var placeholder = string.Empty;

            Add(
                "Purchaser Lease #",
                ticket => GetCompanyWellData(ticket)?.PurchaserLeaseNumber,
                1 / denominator,
                placeholder
            );

            if (ixleRia != null)
            {
                Add(
                    "Purchaser Tank #",
                    ticket => GetCompanyTankData(ticket)?.PurchaserTankNumber,
                    1 / denominator,
                    placeholder
                );
            }

            if (includeDestination)
            {
                Add(
                    "Purchaser Destination #",
                    ticket => GetDeliveryConfiguration(ticket)?.PurchaserDestinationNumber,
                    1 / denominator,
                    placeholder
                );
            }

            // Picks the well's company data row belonging to the ticket's marketing company; null
            // when there is no well or no match.
            CompanyWellData GetCompanyWellData(TicketBase ticket)
            {
                var well = GetWellFor(ticket, finder);

                CompanyWellData row = null;
                if (well != null)
                {
                    row = well.CompanyWellData
                        .FirstOrDefault(item => item.CompanyId == ticket.MarketingCompanyId);
                }

                return row;
            }

            // The tank comes from DefaultContext's IxleRiaModel, captured above, while only the
            // marketing company comes from the ticket passed in.
            CompanyTankData GetCompanyTankData(TicketBase ticket)
            {
                var tank = finder.GetTankByKey(ixleRia.TankId);

                return tank?.CompanyTankData?.FirstOrDefault(item => item.CompanyId == ticket?.MarketingCompanyId);
            }

            // Matches a destination configuration by DeliveryLocationAccountOfId; a ticket without
            // a destination compares a null id.
            DeliveryConfigurationModel GetDeliveryConfiguration(TicketBase ticket)
            {
                return finder.GetAllDestinationConfigurations().FirstOrDefault(item => item.DeliveryLocationAccountOfId == ticket?.Destination?.DeliveryLocationAccountOfId);
            }
        }

        /// <summary>
        /// Destination, facility operator and account, each a third, read from the ticket's
        /// destination.
        /// </summary>
        private static void AddDestinationInformation(IFinder finder)
        {
            Add(Ids.Destination, ticket => ticket.Destination?.DestinationDesc, blocks: 1M / 3M).AutomationId = Ids.Destination;
            Add(Ids.FacilityOperator, ticket => ticket.Destination?.FacilityOperator, blocks: 1M / 3M).AutomationId = Ids.FacilityOperator;
            Add(Ids.ForTheAccountOf, ticket => ticket.Destination?.Account, blocks: 1M / 3M).AutomationId = Ids.ForTheAccountOf;
        }

        /// <summary>
        /// Appends comment rows in order: lease, witness, gauger, every stored comment, delivery
        /// comments and disagreements. In building mode the lease and witness rows appear even when
        /// empty, so they can be tapped.
        /// </summary>
        private static void AddComments(TicketBase ticket, SelveVia.Printing.Table table, IFinder finder, bool includeDestination, GetTableParameters parameters)
        {
            string driverName = GetDriverName(ticket, finder);

            // The creator's server id is used when positive; otherwise the logged-in PIN user's
            // server id, when a PIN login manager is registered.
            int? currentPinLoginUserId = null;
            if (ticket.CreatorUserServerId > 0)
            {
                currentPinLoginUserId = ticket.CreatorUserServerId;
            }

            if (!currentPinLoginUserId.HasValue && Container.Has<IPinLoginManager>())
                currentPinLoginUserId = Container.Get<IPinLoginManager>().User?.UserServerId;

            string leaseComment = ticket.Comment?.Comments;

            if (!string.IsNullOrWhiteSpace(leaseComment) || parameters.DisplayMode == DisplayMode.BuildingFullTicket)
            {
                // The author name falls back to the driver name when the comment's user id
                // resolves to no one.
                string userName = GetUserNameFromId(ticket.Comment?.UserId);
                AddCommentRow(
                    table,
                    ticket,
                    Ids.LeaseComment,
                    leaseComment,
                    ticket.Comment?.CommentTimeUtc,
                    userName ?? driverName,
                    overridingAutomationId: Ids.LeaseComment,
                    instructionalText: Strings.Get("T_TapToEnterComment_TicketDetails"));
            }

            string witnessComment = null;

            // The witness email is added to the witness comment on its own line, or replaces a
            // blank comment.
            witnessComment = ticket.Witness?.Comments;
            if (!String.IsNullOrWhiteSpace(ticket.SendToWitnessEmail))
            {
                if (String.IsNullOrWhiteSpace(witnessComment))
                {
                    witnessComment = ticket.SendToWitnessEmail;
                }
                else
                {
                    witnessComment += Environment.NewLine + ticket.SendToWitnessEmail;
                }
            }

            if (!string.IsNullOrEmpty(witnessComment) || parameters.DisplayMode == DisplayMode.BuildingFullTicket)
            {
                string userName = GetUserNameFromId(ticket.Witness?.UserId);
                AddCommentRow(
                    table,
                    ticket,
                    Ids.WitnessComment,
                    witnessComment,
                    ticket.Witness?.CommentTimeUtc,
                    userName ?? driverName,
                    overridingAutomationId: Ids.WitnessComment,
                    instructionalText: Strings.Get("T_TapToEnterComment_TicketDetails"));
            }

            var gaugerTicket = GetGaugerTicket(ticket);

            if (gaugerTicket != null)
            {
                if (!string.IsNullOrWhiteSpace(gaugerTicket.Comments))
                {
                    // The timestamp is built from the gauger ticket's stored tick count.
                    DateTime? gaugerCommentTime = new DateTime(gaugerTicket.TicketSaveTimeUtcTicks);

                    AddCommentRow(
                        table,
                        ticket,
                        Ids.GaugerComment,
                        gaugerTicket.Comments,
                        gaugerCommentTime,
                        gaugerTicket.GaugerFirstName + " " + gaugerTicket.GaugerLastName,
                        Ids.GaugerComment);
                }
            }

            for (var i = 0; i < ticket.AllComments.Count; i++)
            {
                CommentModel comment = ticket.AllComments[i];
                // Pumper comments show the pumper's name and the current user's comments show the
                // driver name; others are looked up by user id. Ids are "{title}_{i}", with i
                // counting from 0 over AllComments.
                var title = comment.CommentType.GetFriendlyName();
                string driverString = null;
                if (comment.CommentType == ServerCommentType.Pumper)
                {
                    driverString = $"{ticket.PumperFirstName} {ticket.PumperLastName}";
                }
                else if (comment.UserId == currentPinLoginUserId)
                {
                    driverString = driverName;
                }
                else
                {
                    driverString = GetUserNameFromId(comment.UserId);
                }

                AddCommentRow(
                    table,
                    ticket,
                    title,
                    comment.Comments,
                    comment.CommentTimeUtc,
                    driverString,
                    $"{title}_{i}");
            }

            if (includeDestination)
            {
                if (ticket.DeliveryComments?.Any() == true)
                {
                    // With more than one delivery comment, titles are numbered from 1 ("Delivery
                    // Comment 1", "Delivery Comment 2"); a single one keeps the plain title.
                    bool hasMultipleDeliveryComments = ticket.DeliveryComments?.Count > 1;
                    int j = 1;

                    foreach (DeliveryComment comment in ticket.DeliveryComments)
                    {
                        var title = "Delivery Comment";
                        if (hasMultipleDeliveryComments)
                        {
                            title = title + " " + j.ToString();
                        }

                        AddCommentRow(
                            table,
                            ticket,
                            title,
                            comment.CommentText,
                            comment.CommentTimeUtc,
                            driverName,
                            Ids.DeliveryComment);

                        j++;
                    }
                }
            }



            if (ticket.DisagreementComments?.Any() == true)
            {
                foreach (var disagreementComment in ticket.DisagreementComments)
                {
                    // Delivery location disagreements appear only when destinations are included.
                    // Titles pass through ToWordWrapped(27), and the disagreement type becomes the
                    // automation id.
                    if (includeDestination || disagreementComment.DisagreementType != "DeliveryLocation")
                    {
                        string disagreementTitle = DisagreementLocationsShared.GetFriendlyDisagreementName(disagreementComment.DisagreementType, 0).ToWordWrapped(27);
                        AddCommentRow(
                            table,
                            ticket,
                            disagreementTitle,
                            disagreementComment.Comments,
                            disagreementComment.CommentTimeUtc,
                            driverName,
                            disagreementComment.DisagreementType);
                    }
                }
            }
        }

        /// <summary>
        /// PIN login users are tried first, using their driver names, then downloaded users. Null
        /// when neither matches.
        /// </summary>
        private static string GetUserNameFromId(int? id)
        {
            PinLoginUserBase pinLoginUser = Container.TryGet<LocalDataTrucker>()?.AllPinLoginUsers.FirstOrDefault(item => item.UserServerId == id);

            if (pinLoginUser != null)
            {
                return pinLoginUser?.DriverFirstName + " " + pinLoginUser?.DriverLastName;
            }

            UserDownload user = Container.Get<IFinder>().GetUserByKey(id);

            if (user != null)
            {
                return user?.FirstName + " " + user?.LastName;
            }

            return null;
        }

        /// <summary>
        /// Each comment row is the text (0.5), the local date (0.25) and the author (0.25).
        /// </summary>
        private static void AddCommentRow(SelveVia.Printing.Table table, TicketBase ticket, string title, string commentText,
            DateTime? utcDate, string driverName, string overridingAutomationId = null, string instructionalText = "")
        {
            table.Add(title, commentText, 0.5M, instructionalText).AutomationId = overridingAutomationId ?? title;

            var dateString = "";

            // Dates in year 2000 or earlier print empty, so a default DateTime (year 1) shows
            // nothing. A failing conversion also leaves the date empty.
            if (utcDate != null && utcDate?.Year > 2000)
            {
                try
                {
                    dateString = utcDate.UtcToLocalDisplayString(ticket.TimeZoneId);
                }
                catch { }
            }

            table.Add("", dateString, 0.25M);

            table.Add("", driverName, 0.25M);
        }

        /// <summary>
        /// Prepends the context's prefix (DefaultContext's when none is given) to the cell's
        /// current automation id; a null prefix leaves the id unchanged.
        /// </summary>
        private static void UpdateAutomationId(Cell cell, PrintingContext context = null)
        {
            if (context == null)
            {
                context = DefaultContext;
            }
            cell.AutomationId = context.AutomationIdPrefix + cell.AutomationId;
        }

        /// <summary>
        /// The valid tank's BS&amp;W depth in inches for IxleRiaModel tickets; null for other types
        /// or when no valid tank exists.
        /// </summary>
        static decimal? BswDepth(TicketBase ticket)
        {
            var ixleRia = ticket as IxleRiaModel;

            if (ixleRia != null)
                return ixleRia.ValidTank?.BswDepthInInches;

            return null;
        }
        #endregion

        #region Nested Classes

        /// <summary>
        /// Options for one GetTable call. CurrentTicket is required; the other tickets are optional
        /// and turn on the parent, voided comparison and previous ticket displays.
        /// </summary>
        public class GetTableParameters
        {
            /// <summary>
            /// BuildingFullTicket switches on the prompts and placeholder cells; the other modes
            /// print only what is stored.
            /// </summary>
            public DisplayMode DisplayMode { get; set; } = DisplayMode.NoEdit;

            public TicketBase CurrentTicket;

            public TicketBase CurrentTicketParent;

            public bool IncludeDestination;

            public bool IncludeProducer;

            public bool IncludeSignatureBoxAtBottom;

            public TicketBase VoidedTicket;

            public TicketBase PreviousTicketOnTank;

            public bool ShowSealRecord;

            /// <summary>
            /// Read only when ShowSealRecord is set and SealsRecordState is Expanded; it has to be
            /// non-null then.
            /// </summary>
            public List<SealEventSealModel> SealEvents;

            public PreviousTicketState PreviousTicketState;

            public SealsRecordState SealsRecordState;

            public bool IncludeCopyInfoAtTop;

            // Default is false.  Set this to true to always print something in the field
            public bool AlwaysLeaveRoomForValues;

            /// <summary>
            /// Decides NeedsToPickTruck and the producer flag passed to HasNecessaryAssetsSelected.
            /// </summary>
            public CompanyType CurrentUserCompanyType = CompanyType.Trucking;

            public bool ShouldShowEnterGrindoutCheckbox;

            public bool ShouldShowBarrelsOrGallonsSwitch;

            /// <summary>
            /// True only for a trucking user building a full truck meter ticket that has no TruckId
            /// yet. GetTable then omits the measure/status row, the meter values and the seals.
            /// </summary>
            public bool NeedsToPickTruck
            {
                get
                {
                    bool isTrucker = CurrentUserCompanyType == CompanyType.Trucking;

                    if (isTrucker && DisplayMode == DisplayMode.BuildingFullTicket && CurrentTicket.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.TruckMeter)
                        return CurrentTicket.TruckId == null;

                    return false;
                }
            }
        }

        #region enums

        /// <summary>
        /// HeaderOnly prints just the previous ticket's header cell; Expanded adds its measurements
        /// and seals.
        /// </summary>
        public enum PreviousTicketState
        {
            HeaderOnly,
            Expanded
        }

        /// <summary>
        /// HeaderOnly prints the seal record header and dropdown cell; Expanded adds the event
        /// rows, or a no-record message.
        /// </summary>
        public enum SealsRecordState
        {
            HeaderOnly,
            Expanded
        }
        #endregion

        /// <summary>
        /// Each constant serves as a cell title and as its automation id. The seal constants equal
        /// valve title + seal type, as AddSealRow builds them, and the previous ticket section
        /// prepends "Previous" to the measurement ids.
        /// </summary>
        public class Ids
        {
            public const string MarketingCompany = "MarketingCompany";
            public const string SelveViaTicketNumber = "SelveViaTicketNumber";
            public const string LoadRequestNumber = "LoadRequestNumber";
            public const string OrderNumber = "OrderNumber";
            public const string PaperTicketNumber = "Paper Ticket #";
            public const string ManualBillOfLading = "Bill of Lading #";
            public const string LeasePadName = "Lease/Pad Name";
            public const string FMPNumber = "FMP#";
            public const string SaveDate = "Date";
            public const string Field = "Field";
            public const string Producer = "Field Operator";
            public const string UnitCANumber = "Unit/CA#";
            public const string FederalNumber = "Fed/Tribal#";
            public const string LegalDescription = "Legal Description";
            public const string County = "County";
            public const string State = "State";
            public const string APINumber = "API #";
            public const string TankNumber = "Tank Number";
            public const string TankSize = "Tank Capacity";
            public const string Status = "Status";
            public const string GravityAtSixtyF = "Gravity at 60 F";
            public const string TotalNetBarrels = "Tot. Net Bbls";
            public const string SplitWith = "Split with";
            public const string EnterGrindoutCell = "EnterGrindoutCell";
            public const string GallonsOrBarrelsCell = "GallonsOrBarrelsCell";
            public const string OpenTankFeet = "OpenFeet";
            public const string OpenTankInches = "OpenInches";
            public const string OpenTankFraction = "OpenFraction";
            public const string OpenTankTemperature = "OpenTemperature";
            public const string CloseTankFeet = "CloseFeet";
            public const string CloseTankInches = "CloseInches";
            public const string CloseTankFraction = "CloseFraction";
            public const string CloseTankTemperature = "CloseTemperature";
            public const string OpenStandardBbls = "Open Standard";
            public const string OpenActualBbls = "Open Actual";
            public const string CloseStandardBbls = "Close Standard";
            public const string CloseActualBbls = "Close Actual";
            public const string ObservedTemperatureManualGrindout = "Obs Temp.";
            public const string ObservedGravityManualGrindout = "Obs Grav.";
            public const string BswPercentManualGrindout = "BS&W %";
            public const string BswDepthManualGrindout = "BS&W Depth";
            public const string MeterName = "Meter Name";
            public const string MeterSerialNumber = "Serial #";
            public const string MeterTransactionNumber = "Transaction Number";
            public const string MeasureType = "Measure Type";
            public const string MeterObservedTemperature = "Meter Observed Temp";
            public const string MeterSpecificGravity = "Specific Grav";
            public const string MeterObservedGravity = "Observed Grav";
            public const string MeterCorrectedGravity = "Corrected Grav";
            public const string MeterAverageTemperature = "Average Temp";
            public const string OpenMeter = "Open Meter";
            public const string CloseMeter = "Close Meter";
            public const string MeterGrossVolume = "Gross Volume";
            public const string MeterBswPercentage = "Meter BS&W %";
            public const string MeterBswDepth = "Meter BS&W Depth";
            public const string MeterFactor = "Meter Meter Factor";
            public const string MeterNetVolume = "Net Volume";
            public const string MeterTareWeight = "Meter Tare Weight";
            public const string MeterGrossWeight = "Meter Gross Weight";
            public const string MeterUnloadedWeight = "Meter Unloaded Weight";
            public const string MeterNetWeight = "Meter Net Weight";
            public const string CrudeType = "Crude Type";
            public const string TotalStandardBbls = "Total Standard";
            public const string TotalActualBbls = "Total Actual";
            public const string SalesSealOffTime = "SalesSealOffTime";
            public const string SalesSealOnTime = "SalesSealOnTime";
            public const string SalesClose = "Tank Sales ValveClose";
            public const string SalesOpen = "Tank Sales ValveOpen";
            public const string ProductionExisting = "Production Inlet ValveExisting";
            public const string ProductionClose = "Production Inlet ValveClose";
            public const string ProductionOpen = "Production Inlet ValveOpen";
            public const string LeftEqExisting = "Left Eq./ Overflow ValveExisting";
            public const string LeftEqClose = "Left Eq./ Overflow ValveClose";
            public const string LeftEqOpen = "Left Eq./ Overflow ValveOpen";
            public const string RightEqExisting = "Right Eq./ Overflow ValveExisting";
            public const string RightEqClose = "Right Eq./ Overflow ValveClose";
            public const string RightEqOpen = "Right Eq./ Overflow ValveOpen";
            public const string DrainExisting = "Drain ValveExisting";
            public const string PreviousTicketHeader = "PreviousTicketHeader";
            public const string SealsRecordHeader = "SealsRecordHeader";
            public const string SealsRecordDropdownCell = "SealsRecordDropdownCell";
            public const string SealRecordDate = "SealRecordDate";
            public const string SealRecordEventType = "SealRecordEventType";
            public const string SealRecordOpenSealValue = "SealRecordOpenSealValue";
            public const string SealRecordCloseSealValue = "SealRecordCloseSealValue";
            public const string PrimaryTruckingCompany = "Trucking Company";
            public const string ThirdPartyTruckingCompany = "Hauling Company";
            public const string DriverName = "Driver";
            public const string Cargo = "Cargo";
            public const string HazmatClass = "HAZMAT Class";
            public const string TruckNumber = "Truck #";
            public const string TrailerNumber = "Trailer #";
            public const string OpeningGauger = "Opening Gauger";
            public const string GaugerTicketNumber = "Gauger Ticket #";
            public const string Destination = "Destination";
            public const string FacilityOperator = "Facility Operator";
            public const string ForTheAccountOf = "For the Account of";
            public const string TicketReviewed = "Ticket Reviewed";
            public const string TicketReviewedDateTime = "Date/Time";
            public const string OperatorsRep = "Operator's Rep.";
            public const string SelveViaBillOfLading = "SelveVia Bill of Lading #";
            public const string LeaseComment = "Lease Comment";
            public const string WitnessComment = "Witness Comment";
            public const string GaugerComment = "Gauger Comment";
            public const string DeliveryComment = "Delivery Comment";
            public const string PumperComments = "Pumper Comments";
            public const string TapToAddFreightCharges = "TapToAddFreightCharges";
            public const string AuthorizationNumber = "Authorization Number";
        }
        #endregion
    }
}
