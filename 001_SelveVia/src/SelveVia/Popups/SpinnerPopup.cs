/*
 * Shows a non-dismissable popup with a running activity indicator above a caption. It builds the
 * two frames from the base directly instead of a main stack, then sets a two-row grid as the inner
 * frame's content. Text reads and writes the caption label.
 */
using SelveVia.Forms.Views;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using SelveVia.Pages;

namespace SelveVia.Popups
{
    public class SpinnerPopup : SelveViaPopupPageBase
    {
        private StyledLabel label;

        /// <summary>
        /// The label is created in CreateLayout, which the constructor runs, so Text works once the
        /// object is constructed.
        /// </summary>
        public string Text
        {
            get
            { return label.Text; }
            set
            { label.Text = value; }
        }

        public SpinnerPopup()
        {
            CreateLayout();
            // Tapping outside does not dismiss it; the popup stays until code removes it.
            CloseWhenBackgroundIsClicked = false;
        }

        private void CreateLayout()
        {
            CreateFrame(LayoutOptions.CenterAndExpand);

            // Tighter margins than the base defaults of 30 and the frame default padding.
            outerFrame.Margin = new Thickness(20);
            innerFrame.Padding = new Thickness(5);

            // The star row gives the spinner the remaining height, and the auto row sizes to the
            // caption.
            var grid = new Grid
                       {
                           RowDefinitions = new RowDefinitionCollection()
                                            {
                                               new RowDefinition() { Height = GridLength.Star },
                                               new RowDefinition() { Height = GridLength.Auto }
                                            }
                       };

            innerFrame.Content = grid;

            var spinner = new ActivityIndicator();
            spinner.IsRunning = true;

            grid.Children.Add(spinner);
            var secondRow = CreateSecondRow();
            grid.Children.Add(secondRow, 0, 1);

            // Runs last, after CreateFrame has created both frames that SetColors recolours.
            SetColors();
        }

        private View CreateSecondRow()
        {
            label = new StyledLabel();
            label.Text = "Set the Text property...";
            label.Margin = new Thickness(10);
            return label;
        }

        public override string ToString()
        {
            return $"Spinner Popup {Text}";
        }
    }
}
