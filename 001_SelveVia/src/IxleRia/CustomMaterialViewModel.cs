/*
 * Keeps one text value for a custom material and validates it after the base checks: the text must
 * be non-empty and no longer than maxTextLength characters.
 */
using SelveVia;
using SelveVia.ErrorHandling;
using SelveVia.ViewModels;
using System;

namespace IxleRia
{
    public class CustomMaterialViewModel : ViewModel
    {
        public const int maxTextLength = 50;

        private string text;
        public string Text
        {
            get { return text; }
            set { SetProperty(ref text, value); }
        }

        public override GeneralResponse Validate()
        {
            var baseResult = base.Validate();

            if (String.IsNullOrEmpty(Text))
            {
                baseResult.Succeeded = false;
                baseResult.Message = "HAZMAT class description required";
            }

            // The length rule runs only while nothing has failed, which keeps a null Text from
            // being dereferenced; with the limit of 50, 51 characters fail and 50 pass.
            if (baseResult.Succeeded)
            {
                if (Text.Length > maxTextLength)
                {
                    baseResult.Succeeded = false;
                    baseResult.Message = $"HAZMAT class must be fewer than {maxTextLength} characters";
                }
            }

            return baseResult;
        }

        protected override void AddValidationRules()
        {
        }
    }
}
