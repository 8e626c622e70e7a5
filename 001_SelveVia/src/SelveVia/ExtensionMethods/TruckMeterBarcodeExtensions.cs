/*
 * Copies data read from a truck meter barcode onto a ticket. It first tries to identify the truck
 * by matching the barcode's meter serial number to a known meter, then to the truck fitted with
 * that meter, and may record a differing unit number as the trailer. When the ticket has a truck,
 * it builds a new meter measurement from the barcode, picks gross volume by the meter's unit, and
 * copies start and stop times when both are valid.
 */
using System;
using System.Linq;

using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.Models.External;

using Strings = SelveVia.Managers.Strings;

namespace SelveVia.ExtensionMethods
{
    public static class TruckMeterBarcodeExtensions
    {
        public static void ApplyToTicket(this TruckMeterBarcodeData barcodeData, TicketBase ticket)
        {
            if (barcodeData != null && ticket != null)
            {
                // Assets are looked up through the finder resolved from the container on each
                // call.
                var finder = Container.Get<IFinder>();

                if (!string.IsNullOrWhiteSpace(barcodeData.MeterSerialNo))
                {
                    var serialNoToCompare = barcodeData.MeterSerialNo;
                    // Serial numbers are compared with ==, so matching is exact and
                    // case-sensitive, and the first match wins.
                    var foundMeter = finder.GetAllMeters().FirstOrDefault(m => m.SerialNumber == serialNoToCompare);

                    if (foundMeter != null)
                    {
                        var foundTruck = finder.GetAllTrucks().FirstOrDefault(t => t.MeterId.HasValue &&
                                                                                    t.MeterId.Value == foundMeter.MeterId);

						// If no meter or truck matches, TruckId keeps its earlier value, so a
						// truck already on the ticket is still used below.
						if (foundTruck != null)
						{
							ticket.TruckId = foundTruck.TruckId;

                            // A unit number that differs from the found truck's own number is
                            // taken as the trailer number. A blank unit number leaves
                            // TrailerNumber unchanged.
                            if (!string.IsNullOrWhiteSpace(barcodeData.UnitNumber) &&
                                foundTruck.TruckNumber != barcodeData.UnitNumber)
                            {
                                ticket.TrailerNumber = barcodeData.UnitNumber;
                            }
                        }
                    }
                }

                // With no truck on the ticket nothing below runs, so the measurement, times and
                // transaction number are not applied.
                if (ticket.TruckId != null)
                {
                    var truckInfo = finder.GetTruckByKey(ticket.TruckId);
                    var meterInfo = finder.GetMeterByKey(truckInfo.MeterId);

					// docs said be have GOV OR GOV_Gallons; not both. If we're measuring in barrels, we'll
					// use that field and ignore GOV_Gallons. Or if measuring in gallons, we'll expect GOV_Gallons
					// to contain the value.

					var meterMeasure = new MeterMeasure
                    {
                        Bsw = barcodeData.BSW,
                        MeterFactor = barcodeData.MeterFactor,
                        OpenMeter = barcodeData.TotalizerStart,
                        CloseMeter = barcodeData.TotalizerStop,
                        AverageTemp = barcodeData.AvgTemperature,
                        SerialNumber = barcodeData.MeterSerialNo,
                        ObsGravity = barcodeData.Obs_API ?? barcodeData.AvgAPI,
                        ObsTemperature = barcodeData.Obs_temperature
                    };

                    // Barrels take priority: GOV is used when the meter reports barrels and GOV is
                    // set; otherwise GOV_gallons is used when the meter reports gallons. If
                    // neither applies, or meterInfo is null, GrossVolume stays unset.
                    if (meterInfo?.HasBarrels == true && barcodeData.GOV.HasValue)
                    {
                        meterMeasure.GrossVolume = barcodeData.GOV;
                    }
                    else if (meterInfo?.HasGallons == true && barcodeData.GOV_gallons.HasValue)
                    {
                        meterMeasure.GrossVolume = barcodeData.GOV_gallons;
                    }

					var nullableStartTime = barcodeData.MeterStartTime.FromIso8601Nullable();
                    var nullableStopTime= barcodeData.MeterStopTime.FromIso8601Nullable();

					// Both times must parse and be later than EarliestTicketStartDate, or neither
					// is stored. They are saved as DateTime ticks.
					if (nullableStartTime.HasValue &&
						nullableStopTime.HasValue &&
						nullableStartTime > ValidationConstants.EarliestTicketStartDate &&
                        nullableStopTime > ValidationConstants.EarliestTicketStartDate)
					{
                        ticket.TruckMeterStartTime = nullableStartTime.Value.Ticks;
                        ticket.TruckMeterStopTime = nullableStopTime.Value.Ticks;
                    }

                    // The ticket's measurement is replaced as a whole, not merged with any earlier
                    // values.
                    ticket.MeterMeasure = meterMeasure;
                    ticket.MeterTransactionNumber = barcodeData.Ticket_number;
                }
            }
        }
    }
}
