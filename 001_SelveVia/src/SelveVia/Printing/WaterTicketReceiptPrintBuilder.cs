/*
 * Builds a printable water ticket receipt as a flat list of labeled items. Each item pairs a label
 * with a delegate that returns its text, plus an optional formatting option.
 * GetWaterTicketPrintItems is the only public entry point. It adds a fixed header, then one block
 * per loading ticket through AddLinesForWaterTicket, then one block per delivery ticket through
 * AddDeliveryTicketInternal, then an empty comments area. Both block builders share
 * AddHeightsAndColorCuts, AddDestination and PrintSeals, which accept the common
 * WaterTicketModelBase. Most fields prefer the ticket's AssetSnapShot value, fall back to lookups
 * through the IFinder taken from Container, and several end in "Unknown".
 */
using SelveVia.Dto;
using SelveVia.Enums;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Math;
using SelveVia.Models;
using SelveVia.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using WaterTicket.Printing;

namespace SelveVia.Printing
{
	public class WaterTicketReceiptPrintBuilder
	{
		/// <summary>
		/// Items are added in a fixed order: header, loading blocks, delivery blocks, comments
		/// area. Two Newline items follow each block. An empty list of either ticket kind skips
		/// that section. effectiveParent is used only to convert delivery ticket times.
		/// </summary>
		public static ICollection<LabeledListItem> GetWaterTicketPrintItems(WaterTicketModel effectiveParent, List<WaterTicketModel> waterTickets, List<WaterDeliveryTicket> waterDeliveryTickets)
		{
			var finder = Container.Get<IFinder>();
			var toReturn = new List<LabeledListItem>();
			toReturn.Add(string.Empty, () => "SelveVia Water Ticket", FormattingOptions.BoldSingleEntryPrintExclusive);
			toReturn.Add(string.Empty, () => "This is not a complete ticket. The original water ticket can be accessed at ", FormattingOptions.SingleEntryPrintExclusive);
			toReturn.Add(string.Empty, () => "www.ticketportal.example", FormattingOptions.Hyperlink);
			toReturn.Add(string.Empty, () => "or on the driver's phone", FormattingOptions.SingleEntryPrintExclusive);
			toReturn.Newline();
			foreach (var waterTicket in waterTickets)
			{
				AddLinesForWaterTicket(finder, toReturn, waterTicket);
				toReturn.Newline();
				toReturn.Newline();
			}
			foreach (var deliveryTicket in waterDeliveryTickets)
			{
				AddDeliveryTicketInternal(deliveryTicket, effectiveParent, toReturn);
				toReturn.Newline();
				toReturn.Newline();
			}

			// The label has an empty value, and the five Newline items that follow leave blank
			// lines beneath it.
			toReturn.Add("Additional Comments", () => "", FormattingOptions.NewLine);
			toReturn.Newline();
			toReturn.Newline();
			toReturn.Newline();
			toReturn.Newline();
			toReturn.Newline();

			return toReturn;
		}

		private static void AddLinesForWaterTicket(IFinder finder, List<LabeledListItem> toReturn, WaterTicketModel waterTicket)
		{
			// Entries in waterTickets must not be null, because apart from this step the lines
			// below dereference waterTicket directly. A missing or empty SelveVia number is shown
			// as "Issued after submit".
			var selveviaTicketNumber = waterTicket?.SelveViaTicketNumber;
			if (waterTicket is not null && waterTicket.SelveViaTicketNumber.IsNullOrEmpty())
			{
				selveviaTicketNumber = "Issued after submit";
			}
			toReturn.Add("SelveVia Ticket #", () => selveviaTicketNumber);
			// TimeZoneModel.Offset is added straight onto the UTC tick count, so it must be
			// expressed in ticks. The "g" format prints a short date and short time in the current
			// culture.
			toReturn.Add("Save Date", () => new DateTime(waterTicket.TicketSaveTimeUtcTicks + waterTicket.TimeZoneModel.Offset).ToString("g"));
			// The snapshot description is used first. The material lookup by MaterialId runs only
			// when the snapshot or its description is null.
			toReturn.Add("HAZMAT Class", () => waterTicket.AssetSnapShot?.MaterialDesc ?? finder.GetMaterialByKey(waterTicket.MaterialId)?.MaterialDesc);
			toReturn.Newline();
			toReturn.Add(string.Empty, () => waterTicket.IsRejected ? "Rejected" : "Accepted", FormattingOptions.BoldSingleEntryPrintExclusive);
			toReturn.Newline();
			toReturn.Add("Trucking Company", () => GetTruckingCompanyName(waterTicket, finder));
			// The "Hauling for" line appears only when a primary trucking company id is set. Its
			// name is resolved here, while most of the other lookups run inside the value
			// delegates.
			if (waterTicket.PrimaryTruckingCompanyId != null)
			{
				string primaryTruckingCompanyName = waterTicket.AssetSnapShot?.PrimaryTruckingCompanyName ?? finder.GetCompanyByKey(waterTicket.PrimaryTruckingCompanyId)?.CompanyName;
				toReturn.Add("Hauling for", () => primaryTruckingCompanyName);
			}
			// Company address and emergency number come from GetTruckInfo, which takes no ticket
			// argument, so every ticket block shows whatever it returns.
			var truckInfo = Container.Get<IFinder>().GetTruckInfo();
			toReturn.Add(string.Empty, () => truckInfo.GetFormattedCompanyAddress(), FormattingOptions.SingleEntry);
			PrintSeparator(toReturn);
			toReturn.Add("Emergency Phone #", () => truckInfo.EmergencyNumber, FormattingOptions.NewLine);
			PrintSeparator(toReturn);
			toReturn.Add("Trucker", () => GetTruckerName(waterTicket, finder));
			toReturn.Newline();
			// These lookups fall back from the snapshot, to the finder by id, and finally to
			// "Unknown".
			toReturn.Add("Lease/Pad Name", () => waterTicket.AssetSnapShot?.SourceLeasePadName ?? finder.GetWellByKey(waterTicket.SourceWellId)?.Name ?? "Unknown");
			toReturn.Add("Field", () => GetSourceFieldName(waterTicket, finder));
			toReturn.Add("Tank", () => waterTicket.AssetSnapShot?.SourceTankProducerTankNumber ?? finder.GetTankByKey(waterTicket.SourceTankId)?.ProducerId ?? "Unknown");
			toReturn.Add("Tank Size", () => GetTankSize(waterTicket, finder));
			// Product type is matched by id across all product types. Its text comes from
			// Strings.Get on the type's string id, and with no match the value is null.
			var productType = finder.GetAllProductTypes().FirstOrDefault(item => item.ProductTypeId == waterTicket.ProductTypeId);
			toReturn.Add("Product Type", () => productType != null ? Strings.Get(productType.StringId) : null);
			toReturn.Add("Truck #", () => waterTicket.TruckNumber);
			toReturn.Add("Trailer #", () => waterTicket.TrailerNumber);
			AddHeightsAndColorCuts(waterTicket, toReturn, LoadingOrDelivering.Loading);
			if (waterTicket.TruckMeterVolume.HasValue)
			{
				toReturn.Add("Entered Volume", () => waterTicket.TruckMeterVolume.ToString());
			}
			// Volume Removed needs both heights and a resolved tank type. Opening minus closing
			// gives the inches drawn down, e.g. 120 - 100 = 20 inches, which InchesToBarrels
			// converts for that tank type. Math.Round with no mode rounds to two places, sending
			// midpoints to the even digit.
			if (waterTicket.OpeningTankHeightInches.HasValue && waterTicket.ClosingTankHeightInches.HasValue)
			{
				var amountRemoved = waterTicket.OpeningTankHeightInches - waterTicket.ClosingTankHeightInches;
				// Like GetTankSize, this lookup goes through the source tank's TankTypeId.
				var tankType = finder.GetTankTypeByKey(finder.GetTankByKey(waterTicket.SourceTankId)?.TankTypeId);
				if (amountRemoved is not null && tankType is not null)
				{
					toReturn.Add("Volume Removed", () =>
				    {
					    var amount = MathHelper.InchesToBarrels(amountRemoved.Value, tankType);
					    amount = System.Math.Round(amount, 2);
					    return amount.ToString();
					});
				}
			}
			toReturn.Newline();
			// Readings come only from ValidTank, and each prints only when present. The formats
			// give, e.g., gravity 35.27 as "35.3", temperature 60 as "60", and BS&W 0.25 as
			// "0.25%". The trailing Newline is added only if at least one reading printed.
			if (waterTicket.ValidTank is not null)
			{
				var validTank = waterTicket.ValidTank;
				var hasMetReading = false;
				if (validTank.ObsGravity is not null)
				{
					toReturn.Add("Observed Gravity", () => validTank.ObsGravity.Value.ToString("0.0"));
					hasMetReading = true;
				}
				if (validTank.ObsTemp is not null)
				{
					toReturn.Add("Observed Temperature", () => validTank.ObsTemp.Value.ToString("0.#"));
					hasMetReading = true;
				}
				if (validTank.BswPercentage is not null)
				{
					toReturn.Add("BS&W", () => validTank.BswPercentage.Value.ToString("0.###") + "%");
					hasMetReading = true;
				}

				if (hasMetReading)
				{
					toReturn.Newline();
				}
			}
			// Seals, destination and comments follow the readings. The boolean returned by
			// PrintSeals is not used here, unlike in the delivery block.
			PrintSeals(waterTicket, toReturn);
			AddDestination(toReturn, waterTicket);
			if(!string.IsNullOrEmpty(waterTicket.Comments))
            {
				toReturn.Add("Comments", () => waterTicket.Comments, FormattingOptions.NewLine);
			}
			toReturn.Newline();
		}

		private static void AddHeightsAndColorCuts(WaterTicketModelBase waterTicketBase, List<LabeledListItem> toReturn, LoadingOrDelivering loadingOrDelivery)
		{
			// Loading tickets label the first height "Opening" and delivery tickets label it
			// "Beginning"; the color cut and closing labels are the same for both. Each of the
			// four heights is added only when it has a value, so a ticket with none adds nothing.
			var stringToUse = loadingOrDelivery == LoadingOrDelivering.Loading ? "Opening" : "Beginning";
			if (waterTicketBase.OpeningTankHeightInches.HasValue)
			{
				toReturn.Add($"{stringToUse} Height", () => LoadRequestDetailViewModel.FullInchesToDisplayString(waterTicketBase.OpeningTankHeightInches.Value, 2));
			}
			if (waterTicketBase.OpeningColorCutHeightInches.HasValue)
			{
				toReturn.Add("Color Cut Height", () => LoadRequestDetailViewModel.FullInchesToDisplayString(waterTicketBase.OpeningColorCutHeightInches.Value, 2));
			}
			if (waterTicketBase.ClosingTankHeightInches.HasValue)
			{
				toReturn.Add("Closing Height", () => LoadRequestDetailViewModel.FullInchesToDisplayString(waterTicketBase.ClosingTankHeightInches.Value, 2));
			}
			if (waterTicketBase.ClosingColorCutHeightInches.HasValue)
			{
				toReturn.Add("Closing Color Cut Height", () => LoadRequestDetailViewModel.FullInchesToDisplayString(waterTicketBase.ClosingColorCutHeightInches.Value, 2));
			}
		}

		/// <summary>
		/// Chooses which fields to print by DestinationLocationType. For PredefinedFacility and
		/// Tank, the snapshot is used only when both of its fields are non-blank; otherwise both
		/// lines come from a lookup, so a pair is never mixed from two sources. A location type not
		/// listed adds no destination lines.
		/// </summary>
		private static void AddDestination(List<LabeledListItem> list, WaterTicketModelBase ticketToUse)
		{
			var finder = Container.Get<IFinder>();
			switch (ticketToUse.DestinationLocationType)
			{
				case ExpenseTicketLocationType.Unspecified:
				case ExpenseTicketLocationType.ManuallyEnteredFacility:
					// Unspecified and manually entered facilities read the ticket's own
					// Destination object. A null Destination gives null values on both lines.
					list.Add("Destination", () => ticketToUse.Destination?.DestinationDesc);
					list.Add("Facility Operator", () => ticketToUse.Destination?.FacilityOperator);
					break;

				case ExpenseTicketLocationType.PredefinedFacility:
					if (!string.IsNullOrWhiteSpace(ticketToUse.AssetSnapShot?.DestinationFacilityName) &&
						!string.IsNullOrWhiteSpace(ticketToUse.AssetSnapShot?.DestinationFacilityOperator))
					{
						list.Add("Destination", () => ticketToUse.AssetSnapShot?.DestinationFacilityName);
						list.Add("Facility Operator", () => ticketToUse.AssetSnapShot?.DestinationFacilityOperator);
					}
					else
					{
						var deliveryLocation = Container.Get<IFinder>().GetWaterTicketDeliveryLocation(ticketToUse.DeliveryLocationNumber);
						list.Add("Destination", () => deliveryLocation?.FacilityName);
						list.Add("Facility Operator", () => deliveryLocation?.FacilityOperator);
					}
					break;

				case ExpenseTicketLocationType.Tank:
					if (!string.IsNullOrWhiteSpace(ticketToUse.AssetSnapShot?.DestinationTankProducerTankNumber) &&
						!string.IsNullOrWhiteSpace(ticketToUse.AssetSnapShot?.DestinationLeasePadName))
					{
						list.Add("Destination Well", () => ticketToUse.AssetSnapShot?.DestinationLeasePadName);
						list.Add("Destination Tank", () => ticketToUse.AssetSnapShot?.DestinationTankProducerTankNumber);
					}
					else
					{
						var destinationTank = finder.GetTankByKey(ticketToUse.DestinationTankId);
						var destinationWellName = finder.GetAssociatedWell(destinationTank)?.Name;
						list.Add("Destination Well", () => destinationWellName);
						list.Add("Destination Tank", () => destinationTank?.ProducerId);
					}
					break;

				// Printed as a label with an empty value.
				case ExpenseTicketLocationType.NoDestination:
					list.Add("No Destination Entered", () => "");
					break;

				default:
					return;
			}
		}

		/// <summary>
		/// Builds one delivery block. Its times are converted through
		/// currentTicket.ToNullableLocal, not through the delivery ticket itself.
		/// </summary>
		private static void AddDeliveryTicketInternal(WaterDeliveryTicket deliveryTicket, WaterTicketModel currentTicket, List<LabeledListItem> labeledListItems)
		{
			// The heading is "Delivery Ticket", followed by the SelveVia number when one exists,
			// e.g. "Delivery Ticket 1234".
			string text = "Delivery Ticket";
			if (!deliveryTicket.SelveViaTicketNumber.IsNullOrEmpty())
			{
				text += " " + deliveryTicket.SelveViaTicketNumber;
			}

			labeledListItems.Add(null, () => text, FormattingOptions.SingleEntry);
			// Date and time are joined with Environment.NewLine so they print on two lines. A null
			// converted save time yields a null value.
			labeledListItems.Add("Date", () =>
		    {
			    DateTime? saveTimeUtc = currentTicket.ToNullableLocal(deliveryTicket.SaveTimeUtc);
			    if (saveTimeUtc.HasValue)
			    {
				    string fileDateString = saveTimeUtc.Value.ToString("d");
				    string fileTimeString = saveTimeUtc.Value.ToString("h:mm:ss tt");
				    return fileDateString + Environment.NewLine + fileTimeString;
				}

			    return null;
			});
			AddDestination(labeledListItems, deliveryTicket);
			labeledListItems.Newline();
			AddHeightsAndColorCuts(deliveryTicket, labeledListItems, LoadingOrDelivering.Delivering);
			labeledListItems.Newline();

			var tankFinder = Container.Get<IFinder>();

			TankType GetTankType()
			{
				var destinationTank = tankFinder.GetTankByKey(deliveryTicket.DestinationTankId);
				return tankFinder.GetTankTypeByKey(destinationTank?.TankTypeId);
			}

			// The entered TruckMeterVolume is used first. Otherwise the amount is closing minus
			// opening height, the reverse of the loading calculation, so a rising level counts as
			// positive: e.g. 50 - 30 = 20 inches, converted with the destination tank's type.
			// Returns null when neither path yields a value, and otherwise formats with two
			// decimals.
			string GetBleedBarrels()
			{
				var tankType = GetTankType();
				decimal? enteredVolume = null;
				enteredVolume = deliveryTicket.TruckMeterVolume;
				if (enteredVolume == null)
				{
					if (deliveryTicket.OpeningTankHeightInches.HasValue && deliveryTicket.ClosingTankHeightInches.HasValue)
					{
						var amountRemoved = deliveryTicket.ClosingTankHeightInches - deliveryTicket.OpeningTankHeightInches;
						
						if (amountRemoved is not null && tankType is not null)
						{
							enteredVolume = MathHelper.InchesToBarrels(amountRemoved.Value, tankType);
						}
					}
				}

				return enteredVolume?.ToString("0.00");
			}

			// GetBleedBarrels runs once here to decide whether to add the line, and again through
			// the method group whenever the item's value is read. The line is also added when
			// VolumeOrHeightEntered is EnterVolume, in which case its value can be null.
			if (!GetBleedBarrels().IsNullOrEmpty() || deliveryTicket.VolumeOrHeightEntered == EnterVolumeOrGaugeHeight.EnterVolume)
			{
				labeledListItems.Add("Gross Barrels", GetBleedBarrels);
			}

			// Unloading times print only as a pair. If either time is missing, neither line nor
			// the following Newline is added.
			if (deliveryTicket.StartUnloadingTimeUtc.HasValue && deliveryTicket.StopUnloadingTimeUtc.HasValue)
			{
				labeledListItems.Add("Start Unloading",
					() => currentTicket.ToNullableLocal(deliveryTicket.StartUnloadingTimeUtc)?.ToString("g"));
				labeledListItems.Add("Stop Unloading",
					() => currentTicket.ToNullableLocal(deliveryTicket.StopUnloadingTimeUtc)?.ToString("g"));
				labeledListItems.Newline();
			}

			// The Newline is added only when at least one seal was printed.
			if (PrintSeals(deliveryTicket, labeledListItems))
			{
				labeledListItems.Newline();
			}

			if (!string.IsNullOrEmpty(deliveryTicket.Comments))
			{
				labeledListItems.Add("Comments", () => deliveryTicket.Comments);
			}
		}

		private static void PrintSeparator(List<LabeledListItem> toReturn) => toReturn.Add(string.Empty, () => string.Empty, FormattingOptions.Separator);

		/// <summary>
		/// Uses the snapshot field name first. Otherwise it finds the field through the source
		/// well's FieldId, and "Unknown" remains if the well or field is missing.
		/// </summary>
		private static string GetSourceFieldName(WaterTicketModel waterTicket, IFinder finder)
		{
			string toReturn = "Unknown";
			if (!string.IsNullOrWhiteSpace(waterTicket.AssetSnapShot?.SourceFieldName))
			{
				toReturn = waterTicket.AssetSnapShot?.SourceFieldName;
			}
			else
			{
				var well = finder.GetWellByKey(waterTicket.SourceWellId);
				if (well != null)
				{
					var field = finder.GetFieldByKey(well?.FieldId);
					if (field != null)
					{
						toReturn = field.FieldName;
					}
				}
			}

			return toReturn;
		}

		/// <summary>
		/// Uses the snapshot capacity description first, then the description of the source tank's
		/// type, else "Unknown".
		/// </summary>
		private static string GetTankSize(WaterTicketModel waterTicket, IFinder finder)
		{
			string toReturn = "Unknown";
			if (!string.IsNullOrWhiteSpace(waterTicket.AssetSnapShot?.SourceTankCapacityDescription))
			{
				toReturn = waterTicket.AssetSnapShot?.SourceTankCapacityDescription;
			}
			else
			{
				var tank = finder.GetTankByKey(waterTicket.SourceTankId);
				var tankType = finder.GetTankTypeByKey(tank?.TankTypeId);
				if (tankType != null)
				{
					toReturn = tankType.TankDescription;
				}
			}

			return toReturn;
		}
		
		/// <summary>
		/// Seals with an empty value are skipped, and the rest are ordered by their Gauger sort
		/// index. Returns true when any seal was added and false when none was.
		/// </summary>
		private static bool PrintSeals(WaterTicketModelBase waterTicket, List<LabeledListItem> list)
		{
			bool toReturn = false;
			foreach (var seal in waterTicket.AllSeals.Where(item => !string.IsNullOrEmpty(item.SealValue)).OrderBy(item => item.SealToSortIndex(UserRole.Gauger)).ToArray())
			{
				PrintSeal(seal, list);
				toReturn = true;
			}

			return toReturn;
		}

		private static void PrintSeal(Seal seal, List<LabeledListItem> list)
		{
			if (seal == null)
			{
				throw new ArgumentNullException("Seal cannot be null in PrintSeal");
			}

			// The label joins the valve's friendly name for the WaterTrucker role and the seal
			// type's friendly name with a space. "\n" is appended to the seal value.
			var valveName = seal.ValveType.GetFriendlyName(UserRole.WaterTrucker);
			var sealName = seal.SealType.GetFriendlyName();
			list.Add($"{valveName} {sealName}", () => seal.SealValue + "\n");
		}

		/// <summary>
		/// Uses the snapshot driver name first. Otherwise, and only when an IPinLoginManager is
		/// registered, it uses the first and last name, joined by a space, of the user whose
		/// UserServerId string equals CreatorUserId. SingleOrDefault throws if more than one user
		/// matches.
		/// </summary>
		private static string GetTruckerName(WaterTicketModel waterTicket, IFinder finder)
		{
			string toReturn = "Unknown";
			if (!string.IsNullOrWhiteSpace(waterTicket.AssetSnapShot?.TruckDriverName))
			{
				toReturn = waterTicket.AssetSnapShot?.TruckDriverName;
			}
			else if (Container.Has<IPinLoginManager>())
			{
				var user = Container.Get<IPinLoginManager>().GetAllUsers()?.Where(u => u.UserServerId.ToString() == waterTicket.CreatorUserId).SingleOrDefault();
				if (user != null)
				{
					toReturn = user.DriverFirstName + " " + user.DriverLastName;
				}
			}

			return toReturn;
		}

		/// <summary>
		/// Falls back in order: the snapshot PrimaryTruckingCompanyName, then the company found by
		/// CreatorCompanyId, then the logged-in PIN user's CompanyName when that user's CompanyId
		/// equals CreatorCompanyId, and finally "Unknown".
		/// </summary>
		private static string GetTruckingCompanyName(WaterTicketModel waterTicket, IFinder finder)
		{
			string toReturn = waterTicket.AssetSnapShot?.PrimaryTruckingCompanyName ?? finder.GetCompanyByKey(waterTicket.CreatorCompanyId)?.CompanyName;
			if (toReturn == null && Container.Has<IPinLoginManager>() && Container.Get<IPinLoginManager>().User != null)
			{
				var user = Container.Get<IPinLoginManager>().User;
				if (waterTicket.CreatorCompanyId == user.CompanyId)
				{
					toReturn = user.CompanyName;
				}
			}

			return toReturn ?? "Unknown";
		}

    }
}
