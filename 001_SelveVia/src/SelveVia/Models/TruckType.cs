/*
 * Models five standard truck types as shared instances in a static list, with static methods that
 * return fixed subsets of them. A type's description is its custom value when one is set,
 * otherwise a per-id key passed to Strings.Get, optionally with a forced language. Equality and
 * hashing use only TruckTypeId, so instances with the same id match in sets and lookups.
 */
using SelveVia.Managers;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace SelveVia.Models {
	public class TruckType : IEquatable<TruckType> {
		/// <summary>
		/// Every getter hands out these same instances, so setting TruckTypeDesc on one changes it
		/// for all callers.
		/// </summary>
		static List<TruckType> truckTypes = new List<TruckType>() {
			new TruckType(){ TruckTypeId = 1 },
			new TruckType(){ TruckTypeId = 2 },
			new TruckType(){ TruckTypeId = 3 },
			new TruckType(){ TruckTypeId = 4 },
			new TruckType(){ TruckTypeId = 5 },
		};

		public static IReadOnlyCollection<TruckType> GetStandardTruckTypes() {
			return truckTypes;
		}
		/// <summary>
		/// A lazy iterator: each enumeration repeats the lookups and yields ids 1, 2, 4 and 5,
		/// skipping 3.
		/// </summary>
		public static IEnumerable<TruckType> GetPumperLoadRequestTruckTypes() {
			yield return truckTypes.First(item => item.TruckTypeId == 1);
			yield return truckTypes.First(item => item.TruckTypeId == 2);
			yield return truckTypes.First(item => item.TruckTypeId == 4);
			yield return truckTypes.First(item => item.TruckTypeId == 5);
		}
		public static IEnumerable<TruckType> GetIxleRiaTruckTypes() {
			yield return truckTypes.First(item => item.TruckTypeId == 1);
			yield return truckTypes.First(item => item.TruckTypeId == 2);
			yield return truckTypes.First(item => item.TruckTypeId == 4);
			yield return truckTypes.First(item => item.TruckTypeId == 5);
		}
		public static IEnumerable<TruckType> GetWaterTicketTruckTypes() {
			yield return truckTypes.First(item => item.TruckTypeId == 2);
			yield return truckTypes.First(item => item.TruckTypeId == 4);
			yield return truckTypes.First(item => item.TruckTypeId == 5);
		}
		string customTruckType;
		public int TruckTypeId { get; set; }
		/// <summary>
		/// A null or empty custom value falls back to the id-based description, so assigning an
		/// empty string restores the default.
		/// </summary>
		public string TruckTypeDesc { get => string.IsNullOrEmpty(customTruckType) ? GetTruckDescriptionById(TruckTypeId) : customTruckType; set => customTruckType = value; }
		public static string GetTruckDescriptionById(int truckTypeId, int? forcedLanguage = null) {
			switch(truckTypeId) {
				case 1:
					return Strings.Get("T_SuperLoad_TruckType", forcedLanguage);
				case 2:
					return Strings.Get("T_SemiTruckTransport_TruckType", forcedLanguage);
				case 3:
					return Strings.Get("T_Transport_TruckType", forcedLanguage);
				case 4:
					return Strings.Get("T_Bobtail_TruckType", forcedLanguage);
				case 5:
					return Strings.Get("T_BobtailWithPup_TruckType", forcedLanguage);
			}
			// Ids outside 1 to 5 get an empty description.
			return "";
		}
		public override string ToString() {
			return TruckTypeDesc;
		}

		/// <summary>
		/// Custom descriptions are ignored, so an id-3 type with its own description still equals
		/// the shared id-3 instance.
		/// </summary>
		public bool Equals(TruckType other) {
			if (other == null) return false;
			return TruckTypeId == other.TruckTypeId;
		}

		public override bool Equals(object obj) {
			return Equals(obj as TruckType);
		}

		public override int GetHashCode() {
			return TruckTypeId.GetHashCode();
		}
	}
}
