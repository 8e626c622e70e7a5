/*
 * Collects entries that pair a title with a database value and with the value entered or shown in
 * the app, then asserts each pair matches. Titles that name dates are compared within 60 seconds.
 * Decimals are compared after formatting both sides with the meter-measure format for that title.
 * Anything else is compared as lower-case text with newlines normalised.
 */
using System.Collections.Generic;
using System;
using SelveVia;
using SelveVia.Models;
using FluentAssertions;
using System.Linq;

namespace SelveVia.UITests.TestObjects
{
	public class AssertListBuilder
	{
		/// <summary>
		/// The list is public and is never cleared here, so each assertion run rechecks every entry
		/// added so far.
		/// </summary>
		public List<DetailEntry> DetailEntries = new List<DetailEntry>();

		public class DetailEntry
		{


			public object Title { get; set; }
			public object DBValue { get; set; }
			public object AutomationId { get; set; }
			public object EnteredOrDisplayed { get; set; }

			public DetailEntry (object title, object dbValue, object enteredOrDisplayed = null, object automationId = null)
			{
				Title = title;
				DBValue = dbValue;
				EnteredOrDisplayed = enteredOrDisplayed;
				AutomationId = automationId;
			}

			public override string ToString ()
			{
				return $"Title:{Title}, DB:{DBValue}, Displayed:{EnteredOrDisplayed}";
			}
		}

		public void Add (object title, object dbValue, object enteredOrDisplayed = null, object automationId = null)
		{
			// The entry is kept only when dbValue is a non-empty string or a non-null non-string,
			// so null and "" database values are never asserted.
			if ((dbValue is string && !string.IsNullOrEmpty ((string)dbValue)) || (!(dbValue is string) && dbValue != null))
				DetailEntries.Add (new DetailEntry (title, dbValue, enteredOrDisplayed, automationId));
		}

		public void Compare (object title, object dbValue, object enteredOrDisplayed = null, object automationId = null)
		{
			// After adding, the whole list is asserted, not just this entry.
			Add (title, dbValue, enteredOrDisplayed, automationId);
			AssertListValues ();
		}

		public void AssertListValues ()
		{
			// Every entry is printed before any check runs, so a failure's log still shows the
			// full list.
			System.Console.WriteLine ($"Details Entries Count: {DetailEntries.Count}");
			for (int i = 0; i < DetailEntries.Count; i++) {
				var assert = DetailEntries [i];
				System.Console.WriteLine ($"\r\n {assert.Title?.ToString()}. \r\n db: {assert.DBValue?.ToString()} -- ev: {assert.EnteredOrDisplayed?.ToString()} -- ai: {assert.AutomationId?.ToString ()}");
			}

			for (int i = 0; i < DetailEntries.Count; i++) {
				var assert = DetailEntries [i];
				// Titles containing "Date" go to the time check, except "Strap on Call Date" and
				// "AvailableDateSpecifiesTime", which fall through. "Cancellation Time" goes to
				// the time check too. A database 10:00:00 against a displayed 10:00:45 passes
				// because 45 < 60.
				if ((assert.Title.ToString().Contains ("Date") && assert.Title.ToString() != "Strap on Call Date"  && assert.Title.ToString() != "AvailableDateSpecifiesTime") || assert.Title.ToString() == "Cancellation Time") {
					var serverTime = Convert.ToDateTime (assert.EnteredOrDisplayed.ToString ());
					(System.Math.Abs ((Convert.ToDateTime (assert.DBValue.ToString ()) - serverTime).TotalSeconds) < 60).Should ().BeTrue ($"Incorect : {assert.Title?.ToString ()}. Entered Value: {assert.EnteredOrDisplayed?.ToString ()} -- DB: {assert.DBValue?.ToString ()}");
				} else if (assert.DBValue is decimal || assert.EnteredOrDisplayed is decimal) {
					// Either side being decimal sends the entry here, and both sides must then be
					// present.
					if (assert.DBValue == null || assert.EnteredOrDisplayed == null) {
						throw new Exception ($"Null value on {assert.Title.ToString ()}.  db: {assert.DBValue?.ToString () } -- ev: {assert.EnteredOrDisplayed?.ToString () }");
					}
					// Both sides go through double and the same format string, so 12.341 and
					// 12.338 both read "12.34" under a "0.00" format. An empty format falls back
					// to general formatting.
					string decimalFormat = GetMeterMeasureRoundingDecimal (assert);
					string serverMeasureValue = Convert.ToDouble (assert.DBValue.ToString ()).ToString (decimalFormat);
					string enterdMeasureValue = Convert.ToDouble (assert.EnteredOrDisplayed.ToString ()).ToString (decimalFormat);
					(serverMeasureValue == enterdMeasureValue).Should ().BeTrue ($"Incorrect {assert.Title.ToString ()}.  db: {serverMeasureValue } -- ev: {enterdMeasureValue }");
				} else if (assert.DBValue != null || assert.EnteredOrDisplayed != null) {
					// When the database text has a space, newlines in the displayed text become
					// spaces: "Main\nSt" matches "main st". Otherwise newlines are removed.
					var strDB = assert.DBValue?.ToString ().ToLower ();
					var strEVTemp = assert.EnteredOrDisplayed?.ToString ().ToLower ();
					string strEV;
					if (strDB.Contains (" "))
						strEV = strEVTemp?.Replace ("\n", " ");
					else
						strEV = strEVTemp?.Replace ("\n", "");
					strDB.Should ().Be (strEV, $"because {assert.Title?.ToString ()} should be the same on client and server. \n Incorrect {assert.Title?.ToString ()}.  db: {assert?.DBValue.ToString ()} -- ev: {assert.EnteredOrDisplayed?.ToString ()}");
				}
			}
		}


		/// <summary>
		/// Returns the first match: volume titles match by substring, the rest by exact title. An
		/// unmatched title gives an empty string.
		/// </summary>
		public string GetMeterMeasureRoundingDecimal (DetailEntry de)
		{
			if (de.Title.ToString ().Contains ("Gross Volume"))
				return MeterMeasureValue.GrossVolume.DecimalFormat;
			if (de.Title.ToString ().Contains ("Net Volume"))
				return MeterMeasureValue.NetVolume.DecimalFormat;
			if (de.Title.ToString () == "Open Meter")
				return MeterMeasureValue.OpenReading.DecimalFormat;
			if (de.Title.ToString () == "Close Meter")
				return MeterMeasureValue.CloseReading.DecimalFormat;
			if (de.Title.ToString () == "Meter BS&W %")
				return MeterMeasureValue.BswPercent.DecimalFormat;
			if (de.Title.ToString () == "Meter Meter Factor")
				return MeterMeasureValue.MeterFactor.DecimalFormat;
			if (de.Title.ToString () == "Observed Grav")
				return MeterMeasureValue.ObservedGravity.DecimalFormat;
			if (de.Title.ToString () == "Corrected Grav")
				return MeterMeasureValue.CorrectedGravity.DecimalFormat;
			if (de.Title.ToString () == "Meter Observed Temp")
				return MeterMeasureValue.ObservedTemperature.DecimalFormat;
			if (de.Title.ToString () == "Average Temp")
				return MeterMeasureValue.AverageTemperature.DecimalFormat;
			if (de.Title.ToString () == "Specific Grav")
				return MeterMeasureValue.SpecificGravity.DecimalFormat;

			return string.Empty;
		}
	}
}
