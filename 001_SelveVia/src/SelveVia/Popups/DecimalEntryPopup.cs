/*
 * Popup asking for a signed decimal number, with a label, a numeric entry and the shared Cancel
 * and OK row. Value parses the entry text on each read, and OK raises OkClicked without closing
 * the popup.
 */
using System;
using System.Threading.Tasks;
using SelveVia.Forms.Views;
using SelveVia.Managers;
using Xamarin.Forms;

namespace SelveVia.Popups
{
    public class DecimalEntryPopup : ContentAndButtonPopupBase
    {
        StyledLabel label;
        ExtendedEntry entry;

        public string Message
        {
            get { return label.Text; }
            set { label.Text = value; }
        }

        public decimal? Value
        {
            get
            {
                decimal d = 0;

                // Parsed with the current culture on every read; "-12.5" gives -12.5 where the
                // culture uses a dot, while empty or non-numeric text gives null.
                if (decimal.TryParse(entry.Text, out d))
                {
                    return d;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // A null value writes an empty string, because a nullable with no value formats as
                // "" through ToString.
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
            this.entry.AllowDecimal = true;
            this.entry.AllowNegative = true;

            layout.Children.Add(this.entry);

            return layout;
        }
       
        protected override View CreateButtonRow()
        {
            return AddOkCancelButtons(() =>
            {
                // The event is read when OK is clicked; handlers must be attached before the user
                // presses it.
                return this.OkClicked();
            });
        }
    }
}
