/*
 * Shows which well and tank a tank agreement refers to. Assigning BackingTank rejects null. When
 * the base Set reports a change, the tank's well is resolved through IFinder and WellName and
 * TankName are refilled. If no well is found, both read "Invalid data".
 */
using SelveVia.Interfaces;
using SelveVia.Models;
using System;

namespace SelveVia.ViewModels
{
    public class LoadRequestTankAgreementViewModel : ViewModel
    {
        [Obsolete("Use the page's agree/disagree Func<Task> events")]
        public Action DisagreeButtonClicked;
        [Obsolete("Use the page's agree/disagree Func<Task> events")]
        public Action AgreeButtonClicked;

        public string WellName
        {
            get;
            private set;
        }

        public string TankName
        {
            get;
            set;
        }

        public Tank BackingTank
        {
            get
            {
                return Get<Tank>();
            }

            set
            {
                if (value == null)
                {
                    throw new NullReferenceException(nameof(BackingTank) + " cannot be null");
                }

                // Names are recomputed only on a change, so assigning the same tank again keeps
                // the current names.
                bool changed = Set(value);

                if (changed)
                {
                    UpdateValuesAccordingToWell();
                }
            }
        }

        private void UpdateValuesAccordingToWell()
        {
            Interfaces.IFinder instance = Container.Get<Interfaces.IFinder>();
            Well well = instance.GetAssociatedWell(BackingTank);

            if (well == null)
            {
                WellName = "Invalid data";
                TankName = "Invalid data";
                return;
            }

            WellName = GetStringSafe(() => well.Name);
            // The tank's display name is its ProducerId, and a thrown lookup gives "Error getting
            // value".
            TankName = GetStringSafe(() => BackingTank.ProducerId);
        }

        private string GetStringSafe(Func<string> stringFunction, string errorMessage = "Error getting value")
        {
            try
            {
                return stringFunction.Invoke();
            }
            catch
            {
                return errorMessage;
            }
        }

        protected override void AddValidationRules()
        {
        }
    }
}
