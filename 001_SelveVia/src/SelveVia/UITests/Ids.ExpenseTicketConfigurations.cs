/*
 * Holds two shared expense ticket configurations, ids 101 and 102. Both are tied to producer 1202,
 * which is written as a literal equal to MobileServiceIntegrationProducer1.
 */
namespace SelveVia.UITests
{
    using Models;

    public partial class Ids
    {
        public static ExpenseTicketConfiguration AllAvailNoMandaMsip = new ExpenseTicketConfiguration
        {
            ExpenseTicketConfigurationId=101,
            Name = "AllAvailNoMandaMsip", ProducerId = 1202
        };

        public static ExpenseTicketConfiguration AllMandatMsip = new ExpenseTicketConfiguration
        {
            ExpenseTicketConfigurationId=102,
            Name = "AllMandatMsip", ProducerId = 1202
        };
    }
}
