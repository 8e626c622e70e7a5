/*
 * Wraps a delivery location for text-only list display: the facility name, followed by the owner
 * company's name in parentheses when one is found.
 */
using SelveVia;
using SelveVia.Forms.Cells;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;

namespace WaterTicket.ViewModels
{
	public class WaterTicketDeliveryLocationListViewModel : IBasicTextViewModel
	{

        public WaterTicketDeliveryLocation BackingData { get; set; }

        public string Description
        {
            get
            {
                // The company lookup runs through the container on every read of Description.
                var company = BackingData?.OwnerCompanyId != null ? Container.Get<IFinder>().GetCompanyByKey(BackingData.OwnerCompanyId) : null;

                if (!string.IsNullOrWhiteSpace(company?.CompanyName))
                {
                    // For example, facility F owned by company C gives "F (C)".
                    return BackingData?.FacilityName + " (" + (company?.CompanyName) + ")";
                }

                // A null BackingData or facility name gives an empty string.
                return BackingData?.FacilityName ?? "";
            }
        }

        /// <summary>
        /// Lists that show ToString display the same text as Description.
        /// </summary>
        public override string ToString()
		{
			return Description;
		}

	}
}
