/*
 * Pairs a Filter with a UserFilter. Build takes the Filter first and assigns both as given, with
 * no null checks.
 */
using SelveVia.UITests.Models;

namespace SelveVia.UITests.CombinedModels
{
    public class UserFilterAndFilter
    {
        public Filter Filter { get; set; }
        public UserFilter UserFilter { get; set; }

        public static UserFilterAndFilter Build(Filter filter, UserFilter userFilter)
        {
            return new UserFilterAndFilter
            {
                UserFilter = userFilter,
                Filter = filter
            };
        }
    }
}
