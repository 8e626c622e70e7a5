/*
 * Builds a popup that lists caller-supplied options as buttons under a title, with a cancel button
 * below. The base class gets the content and button rows through the two overrides.
 * CreateContentRow recreates the stack and the title label, and AddOption appends each option row
 * to whichever stack is current. Picking an option or cancel removes the popup first and then runs
 * the matching callback.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using SelveVia.Forms;
using SelveVia.Forms.Views;
using SelveVia.Managers;
using Xamarin.Forms;

namespace SelveVia.Popups
{
    public class MultiOptionBox : ContentAndButtonPopupBase
    {
        StyledLabel titleLabel;
        StackLayout contentStack = new StackLayout();
        /// <summary>
        /// Reads and writes the label made in CreateContentRow, so it relies on that override
        /// having run.
        /// </summary>
        public string Title { get => titleLabel.Text; set => titleLabel.Text = value; }
        /// <summary>
        /// Optional; awaited after the cancel button closes the popup, and also invoked on a
        /// background tap.
        /// </summary>
        public Func<Task> CancelClicked;

        public MultiOptionBox()
        {
            BackgroundClicked += HandleBackgroundClicked;
        }

        public void AddOption(string option, Func<Task> whatToDo)
        {
            var grid = new Grid();
            var button = new StyledButton();
            button.BackgroundColor = Color.Transparent;
            button.Text = option;
            // Removal is awaited before whatToDo runs, so the callback starts with this popup
            // already off the stack.
            button.ClickedAsync += async () =>
            {
                await PopupNavigation.Instance.RemovePageAsync(this, true);
                await whatToDo();
            };
            
            button.HorizontalOptions = LayoutOptions.Fill;
            grid.Children.Add(button, 0, 0);
            contentStack.Children.Add(grid);
        }

        protected override View CreateContentRow()
        {
            contentStack = new StackLayout();
            titleLabel = new StyledLabel();
            titleLabel.FontSize = Styling.HeaderFontSize;
            contentStack.Children.Add(titleLabel);
            return contentStack;
        }

        protected override View CreateButtonRow()
        {
            var grid = new Grid();

            var button = new StyledButton
            {
                Text = Strings.Get("T_Cancel"),
                BackgroundColor = Color.Transparent
            };
            button.ClickedAsync += async () =>
            {
                await RemoveSelf();

                if (CancelClicked != null)
                {
                    await CancelClicked();
                }
            };
            button.FontSize = Styling.LargeFontSize;
            button.HorizontalOptions = LayoutOptions.Fill;
            
            // The button goes in column 1, leaving column 0 empty.
            grid.Children.Add(button, 1, 0);

            return grid;
        }

        /// <summary>
        /// Nothing in this handler removes the popup.
        /// </summary>
        private void HandleBackgroundClicked(object sender, EventArgs e)
        {
            CancelClicked?.Invoke();
        }
    }
}
