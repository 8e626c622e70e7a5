/*
 * Runs SQL through Dapper and builds WHERE-clause text from a list of values.
 */
using System;
using NUnit.Framework;
using SelveVia.UITests.Orm;
using FluentAssertions;
using System.Data.SqlClient;
using Dapper;

namespace SelveVia.UITests.TestObjects
{
	public static class SQLHelper
	{

		/// <summary>
		/// The model's properties become the query parameters. The scalar result is unboxed to
		/// TKey, so its runtime type must be exactly TKey.
		/// </summary>
		public static TKey Insert<TModel, TKey>(TModel model,string sql, SqlConnection connection)
		{
			return (TKey)connection.ExecuteScalar(sql,model);
		}

		/// <summary>
		/// Each non-null item adds "col = value or". With isEqual false it adds "col != value and".
		/// The trailing joiner is then cut off and ")" appended. A start "… where (" with items 1
		/// and 2 gives "… where ( Id = 1 or  Id = 2)".
		/// </summary>
		public static string CreateSelectCommand<T>(string startOfCmd, T[] list, string equalCollumnName, bool isEqual = true)
		{
			var cmd = "";
			var EqualString = isEqual ? "=" : "!=";
			var OrAndString = isEqual ? "or" : "and";
			bool atLeastOneAdded = false;
			foreach (var item in list)
			{
				// Boxing makes null-valued nullable items null, so they are skipped.
				var nullableItem = item as object;
				if (nullableItem != null)
				{
					cmd += " " + equalCollumnName + " " + EqualString + " " + nullableItem.ToString() + " " + OrAndString + " ";
					atLeastOneAdded = true;
				}
			}
			// If nothing was added, a trailing " and (" or " where (" is removed from the start
			// text. Any other start text gives an empty string.
			if (atLeastOneAdded)
			{
				cmd = cmd.Substring(0, cmd.Length - 4);
				cmd = startOfCmd + cmd + ")";
			}
			else if(startOfCmd.EndsWith(" and (") || startOfCmd.EndsWith(" And ("))
				cmd = startOfCmd.Substring(0, startOfCmd.Length - " and (".Length);
			else if (startOfCmd.EndsWith(" where (") || startOfCmd.EndsWith(" Where ("))
				cmd = startOfCmd.Substring(0, startOfCmd.Length - " where (".Length);
			return cmd;
		}
	}
}
