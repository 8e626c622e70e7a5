/*
 * Checks a new PIN typed twice. Validate runs its checks in a fixed order and stops at the first
 * failure: first entry present, confirmation present, first entry four characters long, first
 * entry parses as an integer, and both entries equal. The returned response carries a single
 * message describing that first failure. No validation rules are registered, so all the checking
 * lives in Validate, which reads the backing fields directly.
 */
using System;
using SelveVia.ErrorHandling;

namespace SelveVia.ViewModels
{
	public class PinCreationViewModel : ViewModel
	{
        private string firstPinEntry;
        private string secondPinEntry;
        /// <summary>
        /// Starting prompt shown before the user changes it.
        /// </summary>
        private string message = "Please create a 4-digit PIN. Your PIN will be used whenever you enter the app for added security";

        public string Message 
        {
            get { return message; }
            set { SetProperty(ref message, value); }
        }

        public string FirstPinEntry
        {
            get { return firstPinEntry; }
            set { SetProperty(ref firstPinEntry, value); }
        }

        public string SecondPinEntry
        {
            get { return secondPinEntry; }
            set { SetProperty(ref secondPinEntry, value); }
        }

        protected override void AddValidationRules()
        {
        }

        public override GeneralResponse Validate()
        {
            string firstPin = firstPinEntry;
            string secondPin = secondPinEntry;
            
            GeneralResponse response = new GeneralResponse();
            response.Succeeded = true;

            if (String.IsNullOrEmpty(firstPin))
            {
                response.Succeeded = false;
                response.Message = "PIN is required";
            }

            if (response.Succeeded == true)
            {
                if (String.IsNullOrEmpty(secondPin))
                {
                    response.Succeeded = false;
                    response.Message = "Confirm PIN is required";
                }
            }

            if (response.Succeeded == true)
            {
                // Only the first entry's length is checked; a confirmation of a different length
                // is caught by the equality check.
                if (firstPin.Length != 4)
                {
                    response.Succeeded = false;
                    response.Message = "PIN must be 4 numbers";
                }
            }

            if (response.Succeeded == true)
            {
                int parsedResult;
                // Parsing is the only digit check, so "0042" passes with its leading zeros.
                if (int.TryParse(firstPin, out parsedResult) == false)
                {
                    response.Succeeded = false;
                    response.Message = "PIN must be numbers only";
                }
            }

            if (response.Succeeded == true)
            {
                // Ordinal string equality, so "0042" and "42" do not match.
                if (firstPin != secondPin)
                {
                    response.Succeeded = false;
                    response.Message = "PIN values must be the same";
                }
            }

            return response;
        }
    }
}
