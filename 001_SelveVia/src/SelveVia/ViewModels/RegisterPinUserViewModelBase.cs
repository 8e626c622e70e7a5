/*
 * Collects the registration fields for a PIN user and validates each one through a rule. It turns
 * them into a RegisterDTO for the request and builds a user object from the server's reply. The
 * constructor registers the rules. Subclasses supply CreateNewPinUserInstance, which decides the
 * concrete user type that ToUser fills in.
 */
using System;
using SelveVia.Dto;
using SelveVia.Managers;
using SelveVia.Models;

namespace SelveVia.ViewModels
{
    public abstract class RegisterPinUserViewModelBase : ViewModel
    {
        public string EMail { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string PhoneNumber { get; set; }

        public string AuthCode { get; set; }

        public string Pin { get; set; }

        public string ConfirmPin { get; set; }

        public RegisterPinUserViewModelBase()
        {
            // AddValidationRules is virtual, so a subclass override runs here, before the subclass
            // constructor body.
            AddValidationRules();
        }

        protected override void AddValidationRules()
        {
            AddRule(nameof(EMail), () =>
            {
                if (string.IsNullOrEmpty(EMail) || !EMail.IsValidEmail())
                {
                    return Strings.Get(Strings.KEYS.T_InvalidEmail_RegistrationFlow);
                }
                return null;
            });

            AddRule(nameof(FirstName), () =>
            {
                if (string.IsNullOrWhiteSpace(FirstName))
                {
                    return Strings.Get(Strings.KEYS.T_FirstNameRequired_RegistrationFlow);
                }
                return null;
            });

            AddRule(nameof(LastName), () =>
            {
                if (string.IsNullOrWhiteSpace(LastName))
                {
                    return Strings.Get(Strings.KEYS.T_LastNameRequired_RegistrationFlow);
                }
                return null;
            });

            AddRule(nameof(PhoneNumber), () =>
            {
                // Only the length is checked, not the characters: 10 or 11 pass, 9 is told to add
                // an area code, and 12 is too long.
                if (string.IsNullOrEmpty(PhoneNumber))
                {
                    return Strings.Get(Strings.KEYS.T_PhoneNumberRequired_RegistrationFlow);
                }
                else if (PhoneNumber.Length < 10)
                {
                    return Strings.Get(Strings.KEYS.T_PhoneNumberMustHaveAreaCode_RegistrationFlow);
                }
                else if (PhoneNumber.Length > 11)
                {
                    return Strings.Get(Strings.KEYS.T_PhoneNumberTooLong_RegistrationFlow);
                }
                return null;
            });

            AddRule(nameof(AuthCode), () =>
            {
                if (string.IsNullOrEmpty(AuthCode))
                {
                    return Strings.Get(Strings.KEYS.T_AuthCodeCantBeEmpty_RegistrationFlow);
                }
                else if (AuthCode?.Length < 4)
                {
                    return Strings.Get(Strings.KEYS.T_AuthCodeInvalidLength_RegistrationFlow);
                }
                return null;
            });

            AddRule(nameof(Pin), GetPinValidationMessage);

            AddRule(nameof(ConfirmPin), () =>
            {
                // An empty Pin skips this check; the Pin rule reports that case instead.
                if (!string.IsNullOrEmpty(Pin) && Pin != ConfirmPin)
                {
                    return Strings.Get(Strings.KEYS.T_PinsMustMatch_RegistrationFlow);
                }
                return null;
            });
        }

        string GetPinValidationMessage()
        {
            var intPin = 0;
            // A null Pin fails TryParse, so Pin.Length is never read on null. For example, "1234"
            // and "1111" pass, while "123", "12345", "12a4" and "0000" fail.
            if (!int.TryParse(Pin, out intPin) || // Cannot parse into an int value as a numeric-only string
                    Pin.Length != 4 ||
                    Pin == "0000")
            {
                return Strings.Format(Strings.KEYS.T_PinMustBeUniqueDigits_RegistrationFlow, 4);
            }
            return null;
        }

        public RegisterDTO ToDTO()
        {
            return new RegisterDTO
            {
                Email = EMail,
                AuthCode = AuthCode,
                FirstName = FirstName,
                LastName = LastName,
                Pin = Pin,
                PhoneNumber = PhoneNumber
            };
        }

        protected abstract PinLoginUserBase CreateNewPinUserInstance();

        public PinLoginUserBase ToUser(RegisterUserResponseDto responseDto)
        {
            var result = CreateNewPinUserInstance();
            // The user type is always Production. The PIN, names and email come from the form,
            // while the key, IDs, company and signature flag come from the server reply.
            result.UserType = Models.Enums.UserType.Production;
            result.ApiKey = responseDto.ApiKey;
            result.UserPin = Pin;
            result.CompanyName = responseDto.CompanyName;
            result.DriverFirstName = FirstName;
            result.DriverLastName = LastName;
            result.Email = EMail;
            result.UserServerId = responseDto.UserId;
            result.CompanyId = responseDto.CompanyId;
            result.HasSubmittedSignature = responseDto.HasSignature;
            return result;
        }
    }
}
