/*
 * Fills a two-line list row from an expense ticket configuration: the title is its name, and the
 * detail is a company name looked up through IFinder.
 */
using SelveVia.Forms.Cells;
using SelveVia.Interfaces;
using SelveVia.Models;

namespace SelveVia.ViewModels
{
	public class ExpenseTicketConfigurationListViewModel : ITwoTextViewModel
	{
		public ExpenseTicketConfiguration BackingData { get; private set; }

		public string Detail { get; set; }

		public string Title { get; set; }

		public void SetFrom(ExpenseTicketConfiguration configuration, bool showTruckingCompanyName)
		{
			var db = Container.Get<IFinder>();

			BackingData = configuration;

			Title = configuration.Name;

			// The producer company wins; the trucking company is used only when the flag is set,
			// otherwise Detail keeps its previous value.
			int? companyId = configuration.ProducerId;
			if (companyId != null)
			{
				Detail = db.GetCompanyByKey(companyId)?.CompanyName;
			}
			else if (showTruckingCompanyName)
			{
				int? amId = configuration.TruckingCompanyId;
				if (amId != null) Detail = db.GetCompanyByKey(amId)?.CompanyName;
			}
		}
	}
}
