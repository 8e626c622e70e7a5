/*
 * Marker attributes: Entity goes on classes and can carry an Alias. PrimaryKey and ExcludeFromSql
 * go on properties.
 */
using System;

namespace SelveVia.UITests.Orm
{
	[AttributeUsage(AttributeTargets.Class)]
	public class EntityAttribute : Attribute
	{
		public string Alias { get; set; }
	}

	[AttributeUsage (AttributeTargets.Property)]
	public class PrimaryKeyAttribute : Attribute
	{
		
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class ExcludeFromSqlAttribute : Attribute
	{
	}
}
