/*
 * Holds field titles as string constants for building assertion entries. In AssertListBuilder, any
 * title containing "Date" is compared within 60 seconds. "Strap on Call Date" is excluded from
 * that and compared as text. "Cancellation Time" is compared within 60 seconds by name.
 */
using System;

namespace SelveVia.UITests.TestObjects
{
	public class LoadRequestDetails
	{
		public const string SelveViaLoadRequestNumber = "SelveVia Load Request #";
		public const string LoadRequestNumber = "Load Request #";
		public const string OrderNumber = "Order #";
		public const string OilOrWater = "Oil or Water";
		public const string Producer = "Producer";
		public const string FieldOperator = "Field Operator";
		public const string Well = "Well";
		public const string Tank = "Tank";
		public const string WaterTicketConfiguration = "Water Ticket Configuration";
		public const string Meter = "Meter";
		public const string AFELOE = "AFE/LOE";
		public const string CreatedBy = "Created By";
		public const string CreatedByPhone = "Created By Phone";
		/// <summary>
		/// Contains "Date", so AssertListBuilder compares it as a time within 60 seconds. The same
		/// holds for PullDate and DispatchDate.
		/// </summary>
		public const string AvailableDate = "Available Date";
		public const string PullDate = "Pull Date";
		public const string CrudeType = "Crude Type";
		public const string ProductType = "Product Type";
		public const string EstimatedBarrels = "Estimated Barrels";
		public const string InchesPerDay = "Inches per Day";
		public const string BarrelsPerDay = "Barrels per Day";
		public const string Gauger = "Gauger";
		/// <summary>
		/// Although it contains "Date", AssertListBuilder excludes this exact title from the time
		/// check and compares it as lower-case text.
		/// </summary>
		public const string StrapOnCallDate = "Strap on Call Date";
		public const string TruckType = "Truck Type";
		public const string TruckingCompany = "Trucking Company";
		public const string HauledBy = "Hauled By";
		public const string Temperature = "Temperature";
		public const string Marketer = "Marketer";
		public const string DispatchDate = "Dispatch Date";
		public const string WitnessedLoad = "Witnessed Load?";
		public const string WillBeWitnessed = "Will be witnessed";
		public const string Destination = "Destination";
		public const string ForTheAccountOf = "For the Account of";
		public const string FacilityOperator = "Facility Operator";
		public const string LoadRequestComments = "Load Request Comments";
		public const string GaugedTicketComments = "Gauged Ticket Comments";
		public const string CancellationComment = "Cancellation Comment";
		/// <summary>
		/// Has no "Date", but AssertListBuilder names this exact title for the 60-second time
		/// check.
		/// </summary>
		public const string CancellationTime = "Cancellation Time";
	}
}
