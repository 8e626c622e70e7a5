/*
 * Holds how many load requests to create at once and keeps that count between 1 and 60. Typed
 * values are checked by a validation rule registered in the constructor. Stepper changes made
 * through ModifyNumber are clamped into the same range.
 */
using System;

namespace SelveVia.ViewModels
{
    public class NumberOfLoadRequestsPageViewModel : ViewModel
    {
        private const int maxLoadRequests = 60;

        public int NumberOfLoadRequests
        {
            get { return Get<int>(); }
            set { Set(value); }
        }

        public NumberOfLoadRequestsPageViewModel()
        {
            AddValidationRules();
        }
        
        protected override void AddValidationRules()
        {
            AddRule(nameof(NumberOfLoadRequests), () =>
            {
                // The two checks together allow exactly 1 to 60; 0 and negative counts get the
                // second message.
                if (NumberOfLoadRequests > maxLoadRequests)
                {
                    return string.Format("You cannot create more than {0} load requests at once",
                        maxLoadRequests);
                }
                else if (NumberOfLoadRequests < 1)
                {
                    return "You must create at least 1 load request";
                }
                return null;
            });
        }

        internal void ModifyNumber(int v)
        {
            // The delta is added first, then capped at 60, then raised to at least 1: at 59 with v
            // = 5 the sum 64 becomes 60, and at 1 with v = -3 the sum -2 becomes 1.
            int numberLoadRequestsToBe = v + NumberOfLoadRequests;
            numberLoadRequestsToBe = System.Math.Min(numberLoadRequestsToBe, maxLoadRequests);
            NumberOfLoadRequests = System.Math.Max(numberLoadRequestsToBe, 1);
        }
    }
}
