/*
 * Adapts a PIN-login user to a three-text list cell, showing the full name top left, the email top
 * right and the company bottom left, while BackingData keeps the user object the row stands for.
 */
using SelveVia.Forms.Cells;
using SelveVia.Models;

namespace SelveVia.ViewModels
{
    public class UserListItemViewModel : IThreeTextViewModel
    {
        public PinLoginUserBase BackingData { get; set; }

        public string FullName { get; set; }
        public string Email { get; set; }
        public string CompanyName { get; set; }

        public string TopLeftText
        {
            get { return FullName; }
        }

        public string TopRightText
        {
            get { return Email; }
        }

        public string BottomLeftText
        {
            get { return CompanyName; }
        }
    }
}
