/*
 * Holds the printer-type name constants and a printer base class that turns labeled list items
 * into one markup string. Each item adds one fragment chosen by its Formatting value. Label and
 * Detail newlines become "</br>" tags, and the fragments are joined in item order.
 */
using System.Collections.Generic;
using SelveVia.ViewModels;
using System.Text;
using SelveVia.Printing;

namespace SelveVia.Printing
{
	/// <summary>
	/// Display names for supported printer kinds. Each constant's value is the name itself, except
	/// GeneralCpcl.
	/// </summary>
	public class PrinterTypes
	{
        public const string Brother = "Brother";
		public const string Citizen = "Citizen";
		public const string Datamax = "Datamax";
		public const string Star = "Star";
		public const string TSC = "TSC";
		public const string Zebra = "Zebra";
		public const string GeneralCpcl = "General CPCL Printer";
	}

    public abstract class SelveViaPrinterBase
    {
		/// <summary>
		/// Walks the items once and appends one fragment per item. Most fragments end in
		/// "&lt;/br&gt;"; Separator, Inline and unlisted options do not.
		/// </summary>
		protected string ConvertToMarkupText(IEnumerable<LabeledListItem> items)
		{
			var text = new StringBuilder();

			//Here is how to use markup/XAML
			//https://developer.xamarin.com/guides/xamarin-forms/user-interface/text/formattedstring/

			foreach (var item in items)
			{
				// Writes the empty string back into the item, so the caller's object is changed as
				// well as the output.
				if (item.Detail == null)
				{
					item.Detail = string.Empty;
				}

				// Only System.Environment.NewLine sequences are replaced; any other line-ending
				// form stays as it is.
				var resolvedLabel = item.Label.Replace(System.Environment.NewLine, "</br>");
				var resolvedDetail = item.Detail.Replace(System.Environment.NewLine, "</br>");
				if (item.Formatting == FormattingOptions.Separator)
				{
					text.Append("<hr width=\"200\" align = \"left\">");
				}
				else
				{
					switch (item.Formatting)
					{
						case FormattingOptions.Separator:
							break;
						case FormattingOptions.Tabbed:
							text.AppendFormat("&emsp;&emsp;{0}...   {1}</br>", resolvedLabel, resolvedDetail);
							break;
						case FormattingOptions.Total:
							text.AppendFormat("--------- {0}...   {1}</br>", resolvedLabel, resolvedDetail);
							break;
						case FormattingOptions.None:
							text.AppendFormat("{0}...   {1}</br>", resolvedLabel, resolvedDetail);
							break;
						case FormattingOptions.NewLine:
							text.AppendFormat("{0}</br>{1}</br>", resolvedLabel, resolvedDetail);
							break;
						case FormattingOptions.SingleEntry:
                        case FormattingOptions.SingleEntryWhenPrinting:
                        case FormattingOptions.SingleEntryPrintExclusive:
							text.AppendFormat("{0}</br>", resolvedDetail);
							break;
						case FormattingOptions.TabbedSingleEntryWhenPrinting:
							text.AppendFormat("&emsp;&emsp;{0}</br>", resolvedDetail);
							break;
						case FormattingOptions.BoldSingleEntryPrintExclusive:
							text.AppendFormat("<b>{0}</b></br>", resolvedDetail);
							break;
						case FormattingOptions.Inline:
							// No line break is added, so the next item's fragment continues on the
							// same line.
							text.AppendFormat("{0}", resolvedDetail);
							break;
						case FormattingOptions.Hyperlink:
							// The detail serves as both the link target and the visible text.
							text.AppendFormat("<a href=\"{0}\">{0}</a></br>", resolvedDetail);
							break;
						case FormattingOptions.SpecialFormatWhenPrinting:
							var deleteAmount = 3;
							// Bolds the tail of the detail, from SpecialFormatIndex + 3 characters
							// before its end. For example, "Amount 100" (length 10) with
							// SpecialFormatIndex 1 gives a split point of 6, producing "Amount<b>
							// 100</b>".
							var indexOfWordBeforeSpecialFormat = resolvedDetail.Length - (item.SpecialFormatIndex + deleteAmount);
							resolvedDetail = resolvedDetail.Substring(0, indexOfWordBeforeSpecialFormat) + "<b>" + resolvedDetail.Substring(indexOfWordBeforeSpecialFormat) + "</b>";
							text.AppendFormat("{0}...   {1}</br>", resolvedLabel, resolvedDetail);
							break;

						default:
							// Any Formatting value without a case stops the whole conversion.
							throw new System.NotSupportedException();
					}
				}
			}

			return text.ToString();
		}
    }
}
