/*
 * Holds the fixed text labels and keys for fields on ticket review screens. They are grouped by
 * ticket header, measurements, hauling, comments, delivery tickets and freight charges. Some
 * values are readable captions with spaces and punctuation; others are joined words that read like
 * keys.
 */
namespace SelveVia.FastAppNative
{
	/// <summary>
	/// Every member is a const string, so its value is compiled into each place that uses it.
	/// Changing a value needs those callers rebuilt before it takes effect.
	/// </summary>
	public class TicketReviewScreenFields
	{
		/// <summary>
		/// Header fields for the load request and its lease or pad location.
		/// </summary>
		public const string SelveViaLoadRequestNumber = "SelveVia Load Request #";
		/// <summary>
		/// The value is "MarketingCompany", not "Purchaser", so code matching on the text sees that
		/// string.
		/// </summary>
		public const string Purchaser = "MarketingCompany";
		public const string LoadRequestOrderNumber = "Order #";
		public const string Status = "Status";
		public const string GravityAtSixtyF = "Gravity at 60 F";
		public const string LeaseIdentifier = "Lease/Pad Name";
		public const string FMPNumber = "FMP#";
		public const string LegalDescription = "Legal Description";
		public const string Field = "Field";
		public const string County = "County";
		public const string State = "State";
		public const string APINumber = "API #";
		public const string FieldOperator = "Field Operator";
		public const string UnitCANumber = "Unit/CA#";
		public const string FederalNumber = "Fed/Tribal#";

		/// <summary>
		/// The save date and send status shown for the ticket.
		/// </summary>
		public const string SaveDate = "Date";
		public const string HasBeenSent = "Has Been Sent";


		/// <summary>
		/// Truck and meter measurement fields. Several pairs differ only in wording, such as
		/// ObservedTemp and ObsTemp or ObservedGrav and ObsGrav, and are separate strings.
		/// </summary>
		public const string TruckNumber = "Truck #";
		public const string TrailerNumber = "Trailer #";
		public const string BSWper = "BS&W %";
		public const string MeterBSWPer = "Meter BS&W %";
		public const string BSWdepth = "BS&W Depth";
		public const string MeterBSWDepth = "Meter BS&W Depth";
		public const string MeterName = "Meter Name";
		public const string MeterTransaction = "Transaction Number";
		public const string MeasureType= "Measure Type";
		public const string GrossBarrels = "Gross Barrels";
		public const string GrossVolume= "Gross Volume";
		public const string NetBarrels = "Net Barrels";
		public const string TotalNetBarrels = "Tot. Net Bbls";
		public const string SplitWith = "Split with";
		public const string NetVolume = "Net Volume";
		public const string OpenMeter = "Open Meter";
		public const string CloseMeter = "Close Meter";
		public const string CorrectedGravity = "Corrected Grav";
		public const string ObservedTemp = "Observed Temp";
		public const string ObsTemp = "Obs Temp.";
		public const string ObservedGrav = "Observed Grav";
		public const string ObsGrav = "Obs Grav.";
		public const string SpecificGravity = "Specific Grav";
		public const string AverageTemperature = "Average Temp";
		public const string BSW = "BSW";
		/// <summary>
		/// MeterFactor's text is "Meter Meter Factor", while DeliveryMeterFactor is "Meter Factor",
		/// so the two never compare equal.
		/// </summary>
		public const string MeterFactor = "Meter Meter Factor";
		/// <summary>
		/// The open and close tank gauge entries, seal times and PreviousTicketHeader use joined
		/// words with no spaces, such as "OpenFeet", unlike the spaced captions around them.
		/// </summary>
		public const string OpenTankFeet = "OpenFeet";
		public const string OpenTankInches = "OpenInches";
		public const string OpenTankFraction = "OpenFraction";
		public const string OpenTankTemperature = "OpenTemperature";
		public const string OpenDateTime = "OpenDateTime";
		public const string CloseTankFeet = "CloseFeet";
		public const string CloseTankInches = "CloseInches";
		public const string CloseTankFraction = "CloseFraction";
		public const string CloseTankTemperature = "CloseTemperature";
		public const string CloseDateTime = "CloseDateTime";
		public const string SalesSealOffTime = "SalesSealOffTime";
		public const string SalesSealOnTime = "SalesSealOnTime";
		/// <summary>
		/// Standard and actual figures for opening, closing and totals.
		/// </summary>
		public const string OpenStandard = "Open Standard";
		public const string OpenActual = "Open Actual";
		public const string CloseStandard = "Close Standard";
		public const string CloseActual = "Close Actual";
		public const string CrudeType = "Crude Type";
		public const string TotalStandard = "Total Standard";
		public const string TotalActual = "Total Actual";
		public const string PreviousTicketHeader = "PreviousTicketHeader";

		/// <summary>
		/// Driver, hauling and destination parties for the load. Destination here and
		/// DeliveryDestination below hold the same text.
		/// </summary>
		public const string DriverName = "Driver";
        public const string TruckingCompany= "Trucking Company";
        public const string HaulingCompany= "Hauling Company";
        public const string Destination = "Destination";
        public const string Operator = "Facility Operator";
        public const string ForTheAccountOf = "For the Account of";
        public const string ManualBillofLading = "Bill of Lading #";
        public const string SelveViaBillofLading = "SelveVia Bill of Lading #";
        public const string Cargo = "Cargo";
        public const string HAZMATClass = "HAZMAT Class";
        public const string StandardGrossBarrels = "Standard Gross Barrels";

		/// <summary>
		/// Comment, witness, review and location fields. CurrentLatLong and TicketLatLong are
		/// separate labels with different text.
		/// </summary>
		public const string Comments = "Lease Comment";
		public const string PumperComments = "Pumper Comments";
		public const string Witness = "Witness Comment";
		public const string WitnessEmail = "Witness Email";
		public const string PaperTicketNumber = "Paper Ticket #";
		public const string TicketReviewed = "Ticket Reviewed";
		public const string DateTime = "Date/Time";
		public const string OperatorsRep = "Operator's Rep.";
		public const string CurrentLatLong = "Current Lat / Long";
		public const string TicketLatLong = "Ticket Lat / Long";

		/// <summary>
		/// Delivery ticket fields. Several share text with earlier members: DeliveryGrossBarrels
		/// with GrossBarrels, DeliveryNetBarrels with NetBarrels and DeliveryBSW with BSW, so a
		/// lookup by text cannot tell them apart. DeliverySent differs from HasBeenSent only in
		/// letter case, so an ordinal comparison treats them as different.
		/// </summary>
		public const string DeliveryComment = "Delivery Comment";
		public const string MeterLaneNumber = "Meter / Lane Number";
		public const string DeliveryTicketNumber = "Delivery ticket number";
		public const string DeliveryTicketDateTime = "Delivery ticket created";
		public const string DeliverySent = "Has been sent";
		public const string DeliverySelveViaTicketNumber = "SelveVia delivery ticket #";
        public const string DeliveryGrossBarrels = "Gross Barrels";
        public const string DeliveryNetBarrels = "Net Barrels";
        public const string DeliveryOpeningMeterReading = "Opening Meter Reading";
		public const string DeliveryClosingMeterReading = "Closing Meter Reading";
		public const string DeliveryObsGravity = "Obs Gravity";
		public const string DeliveryCorrectedGravity = "Corrected Gravity";
		/// <summary>
		/// Unlike SpecificGravity above ("Specific Grav"), this value has no space.
		/// </summary>
		public const string DeliverySpecificGravity = "SpecificGravity";
        public const string DeliveryObsTemperature = "Obs Temperature";
        public const string DeliveryAverageTemperature = "Average Temperature";
        public const string DeliveryBSW = "BSW";
        public const string DeliveryMeterFactor = "Meter Factor";
        public const string DeliveryCompressionFactor = "Compression Factor";
        public const string DeliveryCorrectionFactor = "Correction Factor";
        public const string DeliveryRailCarNumber = "Rail car number(s)";

        /// <summary>
        /// DeliveryForTheAccountOf differs from ForTheAccountOf only in the case of "Of".
        /// </summary>
        public const string DeliveryDestination = "Destination";
        public const string DeliveryOperator = "Operator";
        public const string DeliveryForTheAccountOf = "For the Account Of";

        /// <summary>
        /// Additional freight charge fields: the stages Loading, Unloading and En Route with their
        /// hours, the truck type, and per-load flags such as Chain Up or H2S.
        /// </summary>
        public const string ChargeType = "ChargeType";
        public const string Loading = "Loading";
        public const string Unloading = "Unloading";
        public const string EnRoute = "En Route";
        public const string NumberOfHours = "Number of Hours";
        public const string TruckType = "Truck Type";
        public const string ChainUp = "Chain Up";
        public const string GrindOUt = "Grind Out";
        public const string Split = "Split";
        public const string ShuttleBobTail = "Shuttle / Bob Tail";
        public const string MinLoadCharge = "Minimum Load Charge";
        public const string LeaseLocationIssue = "Lease Location Issue";
        public const string CreateAlert = "Create Alert";
        public const string H2S = "H2S";

        /// <summary>
        /// Per-stage comment labels that go with Loading, Unloading and En Route above.
        /// </summary>
        public const string LoadingComment = "Loading Comment";
        public const string UnloadingComment = "Unloading Comment";
        public const string EnRouteComment = "En Route Comment";
    }
}
