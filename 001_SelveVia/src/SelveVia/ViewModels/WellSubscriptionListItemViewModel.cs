/*
 * A selectable list item for a well subscription, titled with the well name and detailed with its
 * route description. The constructor resolves the state through the well's county; StateId is null
 * when either the county or the state is missing.
 */
using SelveVia.Forms.Cells;
using SelveVia.Interfaces;
using SelveVia.Models;
using SelveVia.Forms;

namespace SelveVia.ViewModels
{
    public class WellSubscriptionListItemViewModel : MultiSelectViewModel, ITwoTextViewModel, IListItemViewModel
    {
        /// <summary>
        /// Joins quadrants, section, township and range with spaces, and returns null when no well
        /// is given.
        /// </summary>
        public static string GetLegalDescription(Well well)
        {
            if (well != null)
            {
                return $"{well.Quadrants} {well.Section} {well.Township} {well.Range}";
            }
            return null;
        }

        public int WellID { get; internal set; }
        /// <summary>
        /// Mirrors WellID to serve as the identifier this list item exposes.
        /// </summary>
        public int ID => WellID;
        public int? StateId { get; set; }

        public string Title
        {
            get => Get<string>();
            private set => Set(value);
        }
        public string Detail { get; private set; }

        public WellSubscriptionListItemViewModel(Well well)
        {
            WellID = well.WellId;
            Title = well.Name;

            var finder = Container.Get<IFinder>();

            var county = finder.GetCountyByKey(well.CountyId);
            var route = finder.GetRouteByKey(well.RouteId);

            Detail = route?.Description;

            State state = null;
            if (county != null)
            {
                state = finder.GetStateByKey(county.StateId);
            }

            StateId = state?.StateId;
        }

        public override string ToString() => Title;
    }
}
