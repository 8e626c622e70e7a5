/*
 * Gives each delivery ticket quantity a shared instance fixing how many decimals it shows: two for
 * miles and weights, three for billable barrels.
 */
namespace SelveVia.Models
{
    public class DeliveryTicketValue
    {
        public static DeliveryTicketValue Miles = new DeliveryTicketValue() { NumberOfDecimals=2 };
        public static DeliveryTicketValue GrossWeight = new DeliveryTicketValue() { NumberOfDecimals=2 };
        public static DeliveryTicketValue UnloadedWeight = new DeliveryTicketValue() { NumberOfDecimals=2 };
        public static DeliveryTicketValue TareWeight = new DeliveryTicketValue() { NumberOfDecimals=2 };
        public static DeliveryTicketValue NetWeight = new DeliveryTicketValue() { NumberOfDecimals=2 };
        public static DeliveryTicketValue BillableBarrels = new DeliveryTicketValue() { NumberOfDecimals = 3 };

        public int NumberOfDecimals { get; set; }

        /// <summary>
        /// Builds a .NET standard numeric format string such as "n2". With it, 1234.5 formats as
        /// 1,234.50 under a culture that groups with commas.
        /// </summary>
        public string DecimalFormat
        {
            get
            {
                return "n"+NumberOfDecimals;
            }
        }
    }
}
