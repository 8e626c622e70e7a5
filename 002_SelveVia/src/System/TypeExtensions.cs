/*
 * Turns integer codes into display text for valves, seal action reasons and seal types, and
 * converts a bool to 1 or 0. Any code without a case returns an empty string.
 */
using System;


namespace System
{
	public static class TypeExtensions
	{
		/// <summary>
		/// true gives 1 and false gives 0.
		/// </summary>
		public static int ToInt (this bool value) => Convert.ToInt32 (value);
		public static string GetValveTypeDesc (this int value)
		{
			switch (value) {
			case 1:
				return "Tank Sales Valve";
			case 2:
				return "Production Inlet Valve";
			case 3:
				return "Equalizing Valve";
			case 4:
				return "Drain Valve";
			case 5:
				return "Drain 2";
			case 6:
				return "Equalizing 2";
			case 7:
				return "Recycle";
			case 8:
				return "Recycle 2";
			case 9:
				return "Other";
			}
			return "";
		}
		/// <summary>
		/// A null reason and a reason outside 1–13 both give an empty string.
		/// </summary>
		public static string GetSealActionReasonDesc (this int? value)
		{
			if (value.HasValue) {
				switch (value.Value) {
				case 1:
					return "Oil Sales";
				case 2:
					return "Skim oil";
				case 3:
					return "Drain Water";
				case 4:
					return "Seal On - Valve sealed incorrectly";
				case 5:
					return "Seal On - Replace damaged seal";
				case 6:
					return "Seal On - Close valve (other)";
				case 7:
					return "Seal On - open valve (other)";
				case 8:
					return "Isolate tank - Seal closed position";
				case 9:
					return "Un-isolate tank - Seal open position";
				case 10:
					return "Seal Off - Close valve (other)";
				case 11:
					return "Seal Off - Open valve (other)";
				case 12:
					return "Seal Off - Remove damaged seal";
				case 13:
					return "Seal Off - Valve sealed incorrectly";
				}
			}
			return "";
		}
		/// <summary>
		/// Codes 1–3 give the same text as GetValveTypeDesc for 1–3. Any other code gives an empty
		/// string.
		/// </summary>
		public static string GetSealTypeDesc (this int value)
		{
			switch (value) {
			case 1:
				return "Tank Sales Valve";
			case 2:
				return "Production Inlet Valve";
			case 3:
				return "Equalizing Valve";
			}
			return "";
		}
	}
}
