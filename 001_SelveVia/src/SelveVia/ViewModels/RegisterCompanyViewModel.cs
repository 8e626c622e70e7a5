/*
 * Validates a device name and a numeric company code entered for company registration. Each check
 * runs only while response.Succeeded is still true, so only the first failure's message is
 * returned.
 */
using SelveVia.Dto;
using SelveVia.ErrorHandling;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.Models.Enums;
using System;
using Xamarin.Forms;

namespace SelveVia.ViewModels
{
    public class RegisterCompanyViewModel : ViewModel
    {
        public string DeviceName { get; set; }
        public string CompanyCode { get; set; }
        public Action AfterSuccessfulRegistration;
        protected override void AddValidationRules()
        {
        }

        public override GeneralResponse Validate()
        {
            var response = new GeneralResponse();
            response.Succeeded = true;
            if (string.IsNullOrWhiteSpace(DeviceName))
            {
                response.Message = "Enter a device name.";
                response.Succeeded = false;
            }
            // The limit is exclusive: 49 characters pass and 50 are rejected.
            if (response.Succeeded && DeviceName.Length >= 50)
            {
                response.Message = "Device name is too long, can only submit under 50 characters.";
                response.Succeeded = false;
            }
            if (response.Succeeded)
            {
                // The code must be 4 to 6 characters, including any spaces, before the numeric
                // check.
                if (string.IsNullOrWhiteSpace(CompanyCode) || CompanyCode.Length < 4 || CompanyCode.Length > 6)
                {
                    response.Message = "Company Auth Code is invalid.";
                    response.Succeeded = false;
                }
            }
            int i;
            // For example, "12a4" passes the length check but fails here, while "0042" passes both
            // checks.
            if (response.Succeeded && !int.TryParse(CompanyCode, out i))
            {
                response.Message = "Company Auth Code is invalid";
                response.Succeeded = false;
            }
            return response;
        }
    }
}
