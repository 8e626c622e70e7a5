/*
 * Lays out one oil-ticket row in a three-column grid across three auto rows. Column 0 stacks a
 * bound status image, a themed document icon and a themed well icon. Column 1 holds three bound
 * text blocks with bottom-aligned separators sharing their cells. Column 2 holds a large bound
 * pumper status image spanning all rows. A thicker separator across all three columns closes the
 * row. Only the two themed icons are loaded directly, from embedded content at construction time;
 * everything else follows the BindingContext.
 */
using SelveVia.Forms;
using SelveVia.Enums;
using SelveVia.Forms.Views;
using SelveVia.Models;
using PumperMobile.ViewModels;
using Xamarin.Forms;

namespace SelveVia.Cells.Tickets
{
    public class PumperOilTicketCell : Grid
    {
        /// <summary>
        /// Used for the document and well icons; the ticket status icon is 50 and the pumper status
        /// icon 70.
        /// </summary>
        private const int smallIconSize = 26;
        private ReviewIxleRiaListViewModel ViewModel => BindingContext as ReviewIxleRiaListViewModel;

        public PumperOilTicketCell()
        {
            CreateLayout();
        }

        private void CreateLayout()
        {
            InitializeGrid();

            View statusIcon = CreateTicketStatusIcon();
            Children.Add(statusIcon, 0, 0);

            View documentIcon = CreateDocumentIcon();
            Children.Add(documentIcon, 0, 1);

            View assetIcon = CreateWellIcon();
            Children.Add(assetIcon, 0, 2);

            View topLabel = CreateTopTicketText();
            Children.Add(topLabel, 1, 0);

            View separator1 = CreateSeparator(1);
            // Aligned to the cell's bottom edge and drawn over the ticket text area; it is a line,
            // not a row of its own.
            Children.Add(separator1, 1, 0);

            View middleLabel = CreateMiddleTicketText();
            Children.Add(middleLabel, 1, 1);

            View separator2 = CreateSeparator(1);
            Children.Add(separator2, 1, 1);

            View bottomLabel = CreateBottomTicketText();
            Children.Add(bottomLabel, 1, 2);

            // Spans rows 0 to 2 in the right-hand column and is centered vertically across the
            // whole row.
            View runStatus = CreatePumperStatusIcon();
            Children.Add(runStatus, 2, 0);
            Grid.SetRowSpan(runStatus, 3);

            // The 3-unit line spans all three columns, so it also passes under the pumper status
            // icon and the left-hand icons.
            View separator3 = CreateSeparator(3);
            Children.Add(separator3, 0, 2);
            Grid.SetColumnSpan(separator3, 3);
        }

        private void InitializeGrid()
        {
            this.AddColumn(GridLength.Auto);
            // After the auto icon column, the rest of the width is split 4:1; for 250 remaining
            // units that is 200 for text and 50 for the pumper icon. A 50-unit column is narrower
            // than the icon's 70-unit request.
            this.AddColumn(new GridLength(4, GridUnitType.Star));
            this.AddColumn(GridLength.Star);
            this.AddRow(GridLength.Auto);
            this.AddRow(GridLength.Auto);
            this.AddRow(GridLength.Auto);
            Margin = new Thickness(0, 10, 0, 0);
        }

        private View CreateTicketStatusIcon()
        {
            Image image = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 50,
                WidthRequest = 50,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            image.SetBinding(Image.SourceProperty, "TicketStatusImage");
            return image;
        }

        private View CreateDocumentIcon()
        {
            Image image = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = smallIconSize,
                WidthRequest = smallIconSize,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 0, 5)
            };
            // The theme is read once per cell; already built cells keep their icon if the theme
            // changes later.
            var fileName = Styling.CurrentAppTheme == AppTheme.Light ? "Document_Light.png" : "Document_Dark.png";
            image.Source = Container.Get<Content.ContentManager>().LoadGlobal(fileName);
            return image;
        }

        private View CreateWellIcon()
        {
            Image image = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = smallIconSize,
                WidthRequest = smallIconSize,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.End
            };
            // The well icon is chosen by theme in the same way, instead of being bound like the
            // status images.
            var fileName = Styling.CurrentAppTheme == AppTheme.Light ? "Well_Light.png" : "Well_Dark.png";
            image.Source = Container.Get<Content.ContentManager>().LoadGlobal(fileName);
            return image;
        }

        private View CreateTopTicketText()
        {
            var mainStack = new StackLayout
            {
                Spacing = 0
            };

            var ticketTypeAndNumberText = new StyledLabel();
            ticketTypeAndNumberText.FontSize = 18;
            ticketTypeAndNumberText.SetBinding(Label.TextProperty, "TicketTypeAndNumberText");
            mainStack.Children.Add(ticketTypeAndNumberText);

            var dateAndTimeText = new StyledLabel();
            dateAndTimeText.SetBinding(Label.TextProperty, "DateAndTimeDisplay");
            mainStack.Children.Add(dateAndTimeText);

            return mainStack;
        }

        private View CreateSeparator(int heightRequest = 1)
        {
            var separator = new BoxView()
            {
                Color = Color.FromRgb(85, 85, 89),
                HeightRequest = heightRequest,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Fill
            };

            return separator;
        }

        private View CreateMiddleTicketText()
        {
            var marketerText = new StyledLabel();
            marketerText.SetBinding(Label.TextProperty, "DocumentMarketerText");
            marketerText.Margin = new Thickness(0, 0, 0, 5);
            return marketerText;
        }

        private View CreateBottomTicketText()
        {
            var volumeText = new StyledLabel();
            volumeText.SetBinding(Label.TextProperty, "AssetAndVolumeText");
            // The 13-unit bottom margin keeps the volume text above the 3-unit closing separator,
            // which shares this row.
            volumeText.Margin = new Thickness(0, 0, 0, 13);
            return volumeText;
        }

        private View CreatePumperStatusIcon()
        {
            Image image = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 70,
                WidthRequest = 70,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            image.SetBinding(Image.SourceProperty, "PumperStatusImage");
            return image;
        }
    }
}
