/*
 * Base for popups made of a content area over an optional button row. Its constructor builds the
 * frame and a two-row grid by calling the subclass's CreateContentRow and CreateButtonRow. Because
 * of this, those overrides run before the subclass constructor body and must create any fields
 * they use themselves. AddOkCancelButtons gives subclasses a ready Cancel and OK row, and
 * RemoveSelf closes the popup through the popup navigation service.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using SelveVia.Forms.Views;
using SelveVia.Managers;
using Xamarin.Forms;

namespace SelveVia.Popups
{
    public abstract class ContentAndButtonPopupBase : SelveViaPopupPageBase
    {
        protected abstract View CreateContentRow();
        protected abstract View CreateButtonRow();

        public ContentAndButtonPopupBase()
        {
            CreateLayout();
            CloseWhenBackgroundIsClicked = true;
        }

        private void CreateLayout()
        {
            // The frame must exist first, because the next lines set margins on outerFrame and
            // innerFrame and the grid is placed in innerFrame.
            CreateFrame(LayoutOptions.CenterAndExpand);

            this.outerFrame.Margin = 20;
            this.innerFrame.Padding = 5;

            var grid = new Grid();
            // The star row gives the content all the height left after the auto-sized button row.
            grid.RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition{Height = GridLength.Star},
                new RowDefinition{Height = GridLength.Auto}
            };

            var content = CreateContentRow();
            grid.Children.Add(content);

            var buttonPart = CreateButtonRow();

            // A subclass may return null to have no button row; the content then fills the grid
            // alone.
            if (buttonPart != null)
            {
                grid.Children.Add(buttonPart, 0, 1);
            }

            this.innerFrame.Content = grid;

            // Runs last, after the frame and grid exist.
            SetColors();
        }

        public async Task RemoveSelf()
        {
            await PopupNavigation.Instance.RemovePageAsync(this);
        }

        /// <summary>
        /// Cancel closes the popup, but OK only awaits okClicked and leaves the popup open, so the
        /// callback must close it if needed.
        /// </summary>
        protected View AddOkCancelButtons(Func<Task> okClicked)
        {
            StackLayout buttonGrid = new StackLayout();
            buttonGrid.Orientation = StackOrientation.Horizontal;

            StyledButton cancelButton = new StyledButton();
            cancelButton.Text = Strings.Get(StringIds.T_Cancel);
            cancelButton.ClickedAsync += async () =>
            {
                await PopupNavigation.Instance.RemovePageAsync(this);
            };
            cancelButton.WidthRequest = 100;

            buttonGrid.Children.Add(cancelButton);

            StyledButton okButton = new StyledButton();
            okButton.Text = Strings.Get(StringIds.T_OK);
            okButton.ClickedAsync += () =>
            {
                return okClicked();
            };
            okButton.WidthRequest = 100;
            buttonGrid.Children.Add(okButton);

            // Aligns the row to the end so both 100-wide buttons sit at the right edge.
            buttonGrid.HorizontalOptions = LayoutOptions.End;

            return buttonGrid;
        }
    }
}
