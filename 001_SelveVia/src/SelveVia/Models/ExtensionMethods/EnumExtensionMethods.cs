/*
 * Finds the enum member whose name equals the value's ToString() and returns its first attribute
 * of type T. If no member or no attribute matches, it returns null.
 */
using System;
using System.Linq;
using System.Reflection;

namespace SelveVia.Models.ExtensionMethods
{
	public static class EnumExtensionMethods
	{
		public static T GetAttributeOfType<T>(this Enum enumVal) where T : Attribute
		{
			var type = enumVal.GetType();
			var memInfo = type.GetTypeInfo().DeclaredMembers.FirstOrDefault(item => item.Name == enumVal.ToString());
			if (memInfo == null)
			{
				return default(T);
			}
			var attributes = memInfo.GetCustomAttributes(typeof(T), false).ToArray();

			if (attributes.Length == 0)
			{ 
				return default(T);
			}

			return (T)attributes[0];
		}
	}
}
