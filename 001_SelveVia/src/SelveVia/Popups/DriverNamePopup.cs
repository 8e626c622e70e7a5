/*
 * Popup collecting a driver's first and last name in a two-row grid of labels and entries. Its OK
 * button validates both names. On success it closes the popup and then raises OkClicked; otherwise
 * it shows the first problem through the IPopup service and stays open. Cancel comes from the
 * shared base row and closes without raising OkClicked.
 */
using System;
using System.Threading.Tasks;
using SelveVia.ErrorHandling;
using SelveVia.Forms.Views;
using SelveVia.Interfaces;
using SelveVia.Managers;
using Xamarin.Forms;

namespace SelveVia.Popups
{
    public class DriverNamePopup : ContentAndButtonPopupBase
    {
        /// <summary>
        /// AutomationId values for the two name entries.
        /// </summary>
        public class Ids
        {
            public const string FirstNameEntry = "FirstNameEntry";
            public const string LastNameEntry = "LastNameEntry";
        }

        ExtendedEntry firstNameEntry;
        ExtendedEntry lastNameEntry;

        public string FirstName
        {
            get { return firstNameEntry.Text; }
            set { firstNameEntry.Text = value; }
        }

        public string LastName
        {
            get { return lastNameEntry.Text; }
            set { lastNameEntry.Text = value; }
        }

        public event Func<Task> OkClicked;

        protected override View CreateContentRow()
        {
            var layout = new StackLayout();

            var label = new StyledLabel();
            label.Text = "Enter Driver Name";
            layout.Children.Add(label);

            var nameGrid = new Grid();
            // Two auto rows hold the first and last name. Column 0 sizes to the labels, and column
            // 1 gives the entries the remaining width.
            nameGrid.AddRow(GridLength.Auto);
            nameGrid.AddRow(GridLength.Auto);
            nameGrid.AddColumn(GridLength.Auto);
            nameGrid.AddColumn(GridLength.Star);
            nameGrid.HorizontalOptions = LayoutOptions.Fill;

            layout.Children.Add(nameGrid);

            var firstLabel = new StyledLabel();
            firstLabel.Text = "First:";
            nameGrid.Children.Add(firstLabel, 0, 0);

            this.firstNameEntry = new ExtendedEntry();
            this.firstNameEntry.AutomationId = Ids.FirstNameEntry;
            nameGrid.Children.Add(firstNameEntry, 1, 0);


            var lastLabel = new StyledLabel();
            lastLabel.Text = "Last:";
            nameGrid.Children.Add(lastLabel, 0, 1);

            this.lastNameEntry = new ExtendedEntry();
            this.lastNameEntry.AutomationId = Ids.LastNameEntry;
            nameGrid.Children.Add(lastNameEntry, 1, 1);

            return layout;
        }
        protected override View CreateButtonRow()
        {
            return AddOkCancelButtons(HandleOkClicked);
        }

        private async Task HandleOkClicked()
        {
            GeneralResponse validation = GeneralResponse.SuccessfulResponse;

            // The first name is checked before the last name, so only one message is shown, and
            // whitespace-only text counts as missing. For example, first "  " and last "Smith"
            // gives "First Name is required".
            if (string.IsNullOrWhiteSpace(FirstName))
            {
                validation.Message = "First Name is required";
                validation.Succeeded = false;
            } else if (string.IsNullOrWhiteSpace(LastName))
            {
                validation.Message = "Last Name is required";
                validation.Succeeded = false;
            }

            if (validation.Succeeded)
            {
                // The popup is removed before OkClicked runs, so the handler runs after this page
                // has left the popup stack.
                await RemoveSelf();

                await OkClicked();
            }
            else
            {
                // The popup stays open so the user can correct the names.
                await Container.Get<IPopup>().ShowMessage(validation.Message);
            }
        }
    }
}
