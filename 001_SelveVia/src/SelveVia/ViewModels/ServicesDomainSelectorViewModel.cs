/*
 * Lets the user pick which service domain, Beta or Production, is current, by mapping a list index
 * to and from CurrentDomain on the IWebServiceLocations from Container.
 */
using System.Collections.Generic;
using SelveVia.Enums;
using SelveVia.Interfaces;
using SelveVia.Managers;

namespace SelveVia.ViewModels
{
    public class ServicesDomainSelectorViewModel : ViewModel
    {
        private List<DomainNames> domainNames = new List<DomainNames> { SelveVia.Enums.DomainNames.Beta, SelveVia.Enums.DomainNames.Production };
        public List<DomainNames> DomainNames => domainNames;

        public int DomainNamesSelectedIndex
        {
            // Yields -1 when the current domain is not in the list.
            get => DomainNames.FindIndex(x => x == Container.Get<IWebServiceLocations>().CurrentDomain);
            set
            {
                // An index of -1 leaves the domain alone but still raises the change notice, so
                // the view reads the index again.
                if (value != -1)
                {
                    Container.Get<IWebServiceLocations>().CurrentDomain = DomainNames[value];
                }
                NotifyPropertyChanged("DomainNamesSelectedIndex");
            }
        }

        public string DisplayText => Strings.Get("T_ServicesDomain");

        protected override void AddValidationRules()
        {
        }
    }
}
