/*
 * Read-only display model for additional freight charges. SetFrom copies an
 * AdditionalFreightChargesModel into text properties for the view, turning flags into Yes or No
 * and the hours into a string.
 */
using System;
using SelveVia.Dto.Enums;
using SelveVia.Models;

namespace SelveVia.ViewModels
{
    public class AdditionalFreightChargesDetailsViewModel : ViewModel
    {
        public string Type { get; set; }
        public string NumberOfHours { get; set; }
        public string ChainUp { get; set; }
        public string GrindOut { get; set; }
        public string Split { get; set; }
        public string H2S { get; set; }
        public string ShuttleBobTail { get; set; }
        public string MinimumLoadCharge { get; set; }
        public string LeaseLocationIssue { get; set; }
        public string CreateAlert { get; set; }
        public string PumpRequired { get; set; }
        public string AuthorizationNumber { get; set; }
        public string Comments { get; set; }
        /// <summary>
        /// True only for Loading charges, and set by SetFrom.
        /// </summary>
        public bool ShowOneTimeCharges { get; set; }

        /// <summary>
        /// Always false; no path here makes the details editable.
        /// </summary>
        public bool CanEdit => false;

        public void SetFrom(AdditionalFreightChargesModel model)
        {
            // Type uses the enum's friendly string rather than its raw name, and NumberOfHours
            // uses the default ToString formatting of the model value.
            Type = model.Type.GetFriendlyString();
            NumberOfHours = model.NumberOfHours.ToString();
            ShowOneTimeCharges = model.Type == AdditionalFreightChargesType.Loading;

            ChainUp = ConvertBoolToYesNo(model.ChainUp);
            GrindOut = ConvertBoolToYesNo(model.GrindOut);
            Split = ConvertBoolToYesNo(model.Split);
            H2S = ConvertBoolToYesNo(model.H2S);
            ShuttleBobTail = ConvertBoolToYesNo(model.ShuttleBobTail);
            MinimumLoadCharge = ConvertBoolToYesNo(model.MinimumLoadCharge);
            LeaseLocationIssue = ConvertBoolToYesNo(model.LeaseLocationIssue);
            CreateAlert = ConvertBoolToYesNo(model.CreateAlert);
            PumpRequired = ConvertBoolToYesNo(model.PumpRequired);
            AuthorizationNumber = model.AuthorizationNumber;
            Comments = model.Comments;
        }

        /// <summary>
        /// The words are fixed English text and are not looked up through Strings.
        /// </summary>
        private string ConvertBoolToYesNo(bool value)
        {
            return value ? "Yes" : "No";
        }

        /// <summary>
        /// No rules are added, so validation has nothing to check for this display-only model.
        /// </summary>
        protected override void AddValidationRules()
        {
            
        }
    }
}
