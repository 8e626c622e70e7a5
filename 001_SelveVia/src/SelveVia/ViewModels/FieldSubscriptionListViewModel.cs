/*
 * Fills a two-line list row with a field's name and a count of its subscribed or unsubscribed
 * wells.
 */
using SelveVia.Forms.Cells;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;

namespace SelveVia.ViewModels
{
	public class FieldSubscriptionListViewModel : ITwoTextViewModel
	{
		public Field BackingData { get; private set; }

		public string Detail { get; set; }

		public string Title { get; set; }

		public void SetUnsubscribedFrom(Field field, int unsubscribedWellCount)
		{
			BackingData = field;
			Title = field.FieldName;
			// Only a count of exactly 1 takes the singular; 0 gives "0 unsubscribed wells".
			if (unsubscribedWellCount == 1)
				Detail = "1 unsubscribed well";
			else
				Detail = $"{unsubscribedWellCount} unsubscribed wells";
		}

		public void SetSubscribedFrom(Field field, int subscribedWellCount)
		{
			BackingData = field;
			Title = field.FieldName;
			if (subscribedWellCount == 1)
				Detail = "1 subscribed well";
			else
				Detail = $"{subscribedWellCount} subscribed wells";
		}
	}
}
