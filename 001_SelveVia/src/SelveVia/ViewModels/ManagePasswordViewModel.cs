/*
 * Holds the email and password fields for a password change screen and checks them in one pass
 * through Validate, which reports the first failed rule as a GeneralResponse message. Each
 * property is stored through the base Get and Set under its own name as a string, so that string
 * must match the property name exactly.
 */
using Xamarin.Forms;
using SelveVia;
using SelveVia.ErrorHandling;
namespace SelveVia.ViewModels
{
    public class ManagePasswordViewModel : ViewModel
    {
        public bool ShowEmailEntry
        {
            get
            {
                return Get<bool>("ShowEmailEntry");
            }
            set
            {
                Set(value, "ShowEmailEntry");
            }
        }

        public string UserEmail
        {
            get
            {
                return Get<string>("UserEmail");
            }
            set
            {
                Set(value, "UserEmail");
            }
        }
        public string CurrentPassword
        {
            get
            {
                return Get<string>("CurrentPassword");
            }
            set
            {
                Set(value, "CurrentPassword");
            }
        }
        public string NewPassword
        {
            get
            {
                return Get<string>("NewPassword");
            }
            set
            {
                Set(value, "NewPassword");
            }
        }
        public string RepeatNewPassword
        {
            get
            {
                return Get<string>("RepeatNewPassword");
            }
            set
            {
                Set(value, "RepeatNewPassword");
            }
        }



        /// <summary>
        /// The checks run in a fixed order, and each later check runs only while Succeeded is still
        /// true, so only the first problem is reported. For example, a blank email together with
        /// mismatched new passwords yields just "Email is required". CurrentPassword is tested with
        /// IsNullOrEmpty, so a current password of only spaces passes, while the email and the new
        /// password reject whitespace.
        /// </summary>
        public override GeneralResponse Validate()
        {
            GeneralResponse generalResponse = GeneralResponse.SuccessfulResponse;
            if (string.IsNullOrWhiteSpace(UserEmail))
            {
                generalResponse.Succeeded = false;
                generalResponse.Message = "Email is required";
            }

            if (generalResponse.Succeeded && string.IsNullOrEmpty(CurrentPassword))
            {
                generalResponse.Succeeded = false;
                generalResponse.Message = "Current Password Required";
            }
            if (generalResponse.Succeeded && string.IsNullOrWhiteSpace(NewPassword))
            {
                generalResponse.Succeeded = false;
                generalResponse.Message = "New Password is required";
            }
            // This is a plain string equality test. By this point NewPassword is known to be
            // non-blank, so a null RepeatNewPassword fails here.
            if (generalResponse.Succeeded && NewPassword != RepeatNewPassword)
            {
                generalResponse.Succeeded = false;
                generalResponse.Message = "New passwords must be the same";
            }
            return generalResponse;
        }

        protected override void AddValidationRules()
        {
            
        }
    }
}
