/*
 * Describes one well as a list row, showing its name, a count of its meters or tanks, its legal
 * location and its county and state. Lookups use static caches shared by all instances, so
 * RefreshDataCache must run before any row is updated. The count and the county/state text are
 * computed lazily: the first read of ItemCount or BottomRightText after BackingData is set runs
 * UpdateToBackingData once.
 */
using System.Collections.Generic;
using System.Linq;

using SelveVia.Forms.Cells;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;

using Xamarin.Forms;

namespace SelveVia.ViewModels
{
    public class WellListViewModel : ViewModel, IFourTextViewModel
    {
        /// <summary>
        /// These caches are filled only by RefreshDataCache, and UpdateToBackingData reads them.
        /// Until RefreshDataCache has run they are null.
        /// </summary>
        private static IReadOnlyCollection<Meter> meters;
        private static IReadOnlyCollection<Well> wells;
        private static IReadOnlyCollection<Tank> tanks;
        private static IReadOnlyCollection<County> counties;
        private static IReadOnlyCollection<State> states;

        /// <summary>
        /// This method should be called every time you need to update the data cache to get new data
        /// Once the cache is filled, other methods can call UpdateToBackingData to update the
        /// well descriptions with info for wells in the cache
        /// </summary>
        public static void RefreshDataCache()
        {
            var finder = Container.Get<IFinder>();

            meters = finder.GetAllMeters();
            wells = finder.GetAllWells();
            tanks = finder.GetAllTanks();
            counties = finder.GetAllCounties();
            states = finder.GetAllStates();
        }

        private Well backingData;
        public Well BackingData
        {
            get => backingData;
            // Assigning a new well clears the flag, so the next read of ItemCount or
            // BottomRightText recomputes the derived text.
            set
            {
                backingData = value;
                hasUpdatedToBackingData = false;
            }
        }

        private bool hasUpdatedToBackingData;
        public bool IsMeterMode { get; private set; }

        public string Description => TopLeftText;

        /// <summary>
        /// Reads BackingData directly, so it throws when no well has been assigned.
        /// </summary>
        public string TopLeftText => BackingData.Name;

        public string TopRightText
        {
            get
            {
                if(IsMeterMode)
                {
                    // Reading ItemCount here can trigger the lazy update.
                    return Strings.Get("T_MetersPrefix_WellSelectionList") + ItemCount.ToString();
                }
                else
                {
                    return Strings.Get("T_TanksPrefix_WellSelectionList") + ItemCount.ToString();
                }
            }
        }

        private int itemCount;
        public int ItemCount
        {
            get
            {
                if (!hasUpdatedToBackingData)
                    UpdateToBackingData();

                return itemCount;
            }
            set
            {
                itemCount = value;
            }
        }

        /// <summary>
        /// This property has no lazy trigger. It stays empty until UpdateToBackingData has run, for
        /// example through a read of ItemCount or BottomRightText.
        /// </summary>
        public string BottomLeftText { get; set; }

        private string bottomRightText;
        public string BottomRightText
        {
            get
            {
                if (!hasUpdatedToBackingData)
                    UpdateToBackingData();

                return bottomRightText;
            }
            set
            {
                bottomRightText = value;
            }
        }

        public string AutomationId => TopLeftText + BackingData?.WellId;

        public GridLength FirstTextColumnWidth => new GridLength(0.45, GridUnitType.Star);
        public GridLength SecondTextColumnWidth => new GridLength(0.4, GridUnitType.Star);

        public WellListViewModel(bool isMeterMode)
        {
            IsMeterMode = isMeterMode;
        }

        /// <summary>
        /// IsMeterMode stays false, so rows built this way count tanks.
        /// </summary>
        public WellListViewModel()
        {
        }

        public void UpdateToBackingData()
        {
            var itemCount = -1;
            if (backingData == null)
            {
                throw new System.NullReferenceException("Well backingData is null!");
            }
            if (IsMeterMode)
            {
                // Meter mode counts only enabled meters of the well; tank mode counts every tank
                // of the well.
                itemCount = meters.Count(meter => meter.WellId == backingData.WellId && !meter.IsDisabled);
            }
            else
            {
                if(tanks == null)
                {
                    throw new System.NullReferenceException("tanks is null, need to set it by calling RefreshDataCache");
                }
                itemCount = tanks.Count(tank => tank.WellId == backingData.WellId);
            }

            // Writes the well's quadrants, section, township and range, separated by spaces,
            // inside parentheses.
            BottomLeftText = "(" + backingData.Quadrants + " "
                + backingData.Section + " "
                + backingData.Township + " "
                + backingData.Range + ")";

            State state = null;
            var county = counties.FirstOrDefault(item => item.CountyId == backingData.CountyId);
            if (county != null)
            {
                state = states.FirstOrDefault(item => item.StateId == county.StateId);
            }

            // The same localized unknown label is used for either part. A county found without its
            // state gives "CountyName, " followed by that label.
            var countyName = Strings.Get("T_UnknownStateOrCount_WellSelectionList");
            var stateName = Strings.Get("T_UnknownStateOrCount_WellSelectionList");

            if (county != null)
                countyName = county.CountyName;

            if (state != null)
                stateName = state.StateAbbreviation;

            BottomRightText = countyName + ", " + stateName;

            ItemCount = itemCount;

            // The flag is set last, so if an earlier step throws, the next read tries again.
            hasUpdatedToBackingData = true;
        }

        protected override void AddValidationRules()
        {
        }
    }
}
