/*
 * Abstract list page on a non-scrolling grid base; subclasses must implement clearing the current
 * selection.
 */
namespace SelveVia.Pages
{
	public abstract class ListViewPage : FlowGridPageBase
	{
		public class Ids : FlowPageBase.Ids
		{
			public const string ListSelectionCustomView = "ListSelectionCustomView";
		}

		public abstract void Deselect();

		public ListViewPage() : base(shouldScroll: false)
		{
		}
	}
}
