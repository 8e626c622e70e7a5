/*
 * Prompts for a single line of text. A caption label sits above an entry, and an OK/Cancel row
 * goes beneath them. Message and Value read and write the label and entry directly. OK raises
 * OkClicked for the host, which reads Value.
 */
using System;
using System.Threading.Tasks;
using SelveVia.Forms.Views;
using Xamarin.Forms;

namespace SelveVia.Popups
{
    public class StringEntryPopup : ContentAndButtonPopupBase
    {
        #region Public Properties

        /// <summary>
        /// Usable only after CreateContentRow has created the label.
        /// </summary>
        public string Message
        {
            get
            { return label.Text; }
            set
            { label.Text = value; }
        }

        public string Value
        {
            get
            { return entry.Text; }
            set
            { entry.Text = value; }
        }

        #endregion Public Properties

        #region Public Events

        public event Func<Task> OkClicked;

        #endregion Public Events

        #region Private Fields

        private StyledLabel  label;
        private ExtendedEntry entry;

        #endregion Private Fields

        #region Protected Methods

        protected override View CreateContentRow()
        {
            var stack = new StackLayout();

            label      = new StyledLabel();
            label.Text = "Replace me:";
            stack.Children.Add(label);

            entry = new ExtendedEntry();
            stack.Children.Add(entry);

            return stack;
        }

        protected override View CreateButtonRow()
        {
            // The lambda reads OkClicked when OK is pressed, so handlers added after the row is
            // built still run.
            return AddOkCancelButtons(() => OkClicked());
        }

        #endregion Protected Methods
    }
}
