/*
 * Holds the opening gauger choice and validates a manually typed gauger name. The selected id and
 * the manual name are kept in the base view model's keyed store through Set and Get.
 * ManuallyEnteredOpeningGauger decides whether Validate checks the name at all.
 */
using System;
using SelveVia.Content;
using SelveVia.ErrorHandling;
using SelveVia.ViewModels;

namespace IxleRia.ViewModels
{
    public class OpeningGaugerFlowViewModel : ViewModel
    {
        /// <summary>
        /// Upper bound used by Validate: a name of 50 characters passes and one of 51 fails.
        /// </summary>
        private const int ManualOpeningGaugerNameMaxLength = 50;

        public Action AfterManualOpeningGaugerValidation;

        /// <summary>
        /// Used to keep track of the state of the manual kiosk. When true screen is displayed. When false regular opening gauger flow is used.
        /// </summary>
        public bool ManuallyEnteredOpeningGauger { get; set; }

        /// <summary>
        /// Backed by the base class store under the key "OpeningGaugerId", so the setter goes
        /// through Set rather than a private field.
        /// </summary>
        public int? OpeningGaugerId
        {
            set
            {
                Set(value, "OpeningGaugerId");
            }
            get
            {
                return Get<int?>("OpeningGaugerId");
            }
        }

        public string ManualOpeningGaugerName
        {
            set
            {
                Set(value, "ManualOpeningGaugerName");
            }
            get
            {
                return Get<string>("ManualOpeningGaugerName");
            }
        }

        /// <summary>
        /// Starts from the base result and only adds checks in manual mode. Any failure here
        /// overwrites the base Message. When the flag is false the name is ignored entirely.
        /// </summary>
        public override GeneralResponse Validate()
        {
            var response = base.Validate();

            if (ManuallyEnteredOpeningGauger)
            {
                // The empty check comes first, so a null name never reaches the Length test below.
                if (string.IsNullOrEmpty(ManualOpeningGaugerName))
                {
                    response.Succeeded = false;
                    response.Message = "Please enter a gauger name";
                }
                else if (ManualOpeningGaugerName.Length > ManualOpeningGaugerNameMaxLength)
                {
                    response.Succeeded = false;
                    response.Message = $"Opening gauger name exceeds maximum length of {ManualOpeningGaugerNameMaxLength} characters";
                }
            }
            return response;
        }

        protected override void AddValidationRules()
        {

        }
    }
}
