/*
 * Holds a configuration id and shows the name of the matching expense ticket configuration, looked
 * up through the container's finder. The name is null when no configuration matches.
 */
using SelveVia;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.ViewModels;

namespace WaterTicket.ViewModels
{
	public class ConfigurationAgreeDisagreeViewModel : ViewModel
	{
		public int ConfigurationId
		{
			get { return Get<int>(); }
			set { Set(value); }
		}

		[DependsOn ("ConfigurationId")]
		public string ConfigurationDisplay
		{
			get { return  Container.Get<IFinder>().GetExpenseTicketConfigurationByid (ConfigurationId)?.Name; }
		}

		protected override void AddValidationRules ()
		{
			// nothing for now
		}
	}
}
