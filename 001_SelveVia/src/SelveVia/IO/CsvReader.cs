using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SelveVia.IO
{
	/// <summary>
	/// Reads CSV records (RFC 4180) one at a time: fields are split at the delimiter, a quoted field
	/// may hold delimiters, line breaks and doubled quotes, and empty lines are skipped. With headers
	/// the first record gives the field names.
	/// </summary>
	public class CsvReader : IDisposable
	{
		private readonly TextReader reader;
		private readonly bool hasHeaders;
		private readonly char delimiter;
		private string[] headers;
		private string[] record;

		public CsvReader(TextReader reader, bool hasHeaders, char delimiter)
		{
			this.reader = reader;
			this.hasHeaders = hasHeaders;
			this.delimiter = delimiter;
		}

		/// <summary>
		/// Throws ArgumentOutOfRangeException when the current record has no such field.
		/// </summary>
		public string this[int field]
		{
			get
			{
				if (record == null)
					throw new InvalidOperationException("No current record; call ReadNextRecord first.");
				if (field < 0 || field >= record.Length)
					throw new ArgumentOutOfRangeException(nameof(field), field, "The record has " + record.Length + " fields.");
				return record[field];
			}
		}

		public string[] GetFieldHeaders()
		{
			if (headers == null)
				headers = hasHeaders ? ReadRecord() ?? new string[0] : new string[0];
			return headers;
		}

		public bool ReadNextRecord()
		{
			GetFieldHeaders();
			record = ReadRecord();
			return record != null;
		}

		/// <summary>
		/// Returns null at the end of the text.
		/// </summary>
		private string[] ReadRecord()
		{
			var fields = new List<string>();
			var field = new StringBuilder();
			bool quoted = false;
			bool inQuotes = false;
			int c;
			while ((c = reader.Read()) != -1)
			{
				char ch = (char)c;
				if (inQuotes)
				{
					if (ch != '"')
						field.Append(ch);
					else if (reader.Peek() == '"')
						field.Append((char)reader.Read());
					else
						inQuotes = false;
				}
				else if (ch == '"' && field.Length == 0 && !quoted)
				{
					inQuotes = quoted = true;
				}
				else if (ch == delimiter)
				{
					fields.Add(field.ToString());
					field.Clear();
					quoted = false;
				}
				else if (ch == '\r' || ch == '\n')
				{
					if (ch == '\r' && reader.Peek() == '\n')
						reader.Read();
					// An empty line is no record.
					if (fields.Count > 0 || field.Length > 0 || quoted)
					{
						fields.Add(field.ToString());
						return fields.ToArray();
					}
				}
				else
				{
					field.Append(ch);
				}
			}

			if (fields.Count == 0 && field.Length == 0 && !quoted)
				return null;
			fields.Add(field.ToString());
			return fields.ToArray();
		}

		public void Dispose()
		{
			reader.Dispose();
		}
	}
}
