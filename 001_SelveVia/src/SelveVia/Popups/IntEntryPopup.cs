/*
 * Popup asking for a signed whole number, built like the decimal popup but with decimals turned
 * off in the entry. Value parses the text on each read, and OK raises OkClicked without closing
 * the popup.
 */
using System;
using System.Threading.Tasks;
using SelveVia.Forms.Views;
using SelveVia.Managers;
using Xamarin.Forms;

namespace SelveVia.Popups
{
    public class IntEntryPopup : ContentAndButtonPopupBase
    {
        StyledLabel label;
        ExtendedEntry entry;

        public string Message
        {
            get { return label.Text; }
            set { label.Text = value; }
        }

        public int? Value
        {
            get
            {
                int i = 0;
                // Any text that is not a whole number in range gives null. For example, "-7" gives
                // -7, while "12.5" and "3000000000" (above int.MaxValue) both give null.
                if (int.TryParse(entry.Text, out i))
                {
                    return i;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // Assigning null clears the entry, since an empty nullable formats as "".
                entry.Text = value.ToString();
            }
        }

        public event Func<Task> OkClicked;

        protected override View CreateContentRow()
        {
            var layout = new StackLayout();

            this.label = new StyledLabel();
            this.label.Text = "Replace me:";

            layout.Children.Add(this.label);

            this.entry = new ExtendedEntry();
            this.entry.Keyboard = Keyboard.Numeric;
            // Only the decimal point is blocked; negative values are still allowed.
            this.entry.AllowDecimal = false;
            this.entry.AllowNegative = true;

            layout.Children.Add(this.entry);

            return layout;
        }

        protected override View CreateButtonRow()
        {
            return AddOkCancelButtons(() => 
            {
                return this.OkClicked();
            });
        }
    }
}
