/*
 * A filterable list page of two-text horizontal cells, titled from a localized string and given a
 * back button.
 */
using SelveVia.Enums;
using SelveVia.Forms.Cells;
using SelveVia.Managers;
using Xamarin.Forms;

namespace SelveVia.Pages
{
    public class ConfigurationListPage : FilterableListViewPage<TwoTextCellHorizontalTall>
    {
        public ConfigurationListPage() : base(true)
        {
            Title = Strings.Get("T_SelectConfiguration_ConfigurationListPage");
            AddBackButton();
        }
    }
}
