/*
 * Lays out one load-request row as a grid with an auto-sized icon column and a star-sized text
 * column across three auto rows. The left column stacks a bound status image, a themed document
 * icon and a bound oil/water image. The right column holds three bound text blocks. Thin
 * separators share cells with the text and are aligned to the bottom, so each one draws a line
 * along the bottom edge of its row. A thicker separator across both columns closes the row. The
 * text and two of the images come from bindings; the document icon is loaded once from embedded
 * content.
 */
using SelveVia.Forms;
using SelveVia.Enums;
using SelveVia.Forms.Views;
using SelveVia.Managers;
using SelveVia.Models;
using PumperMobile.ViewModels;
using Xamarin.Forms;

namespace SelveVia.Cells.LoadRequests
{
    public class PumperLoadRequestCell : Grid
    {
        /// <summary>
        /// Used for the document and oil/water icons; the status icon is 50, so the auto column is
        /// sized by the status icon.
        /// </summary>
        private const int smallIconSize = 26;

        private LoadRequestListItemViewModelPumper ViewModel => BindingContext as LoadRequestListItemViewModelPumper;

        public PumperLoadRequestCell()
        {
            CreateLayout();
        }

        private void CreateLayout()
        {
            InitializeGrid();

            View statusIcon = CreateLoadRequestStatusIcon();
            Children.Add(statusIcon, 0, 0);

            View documentIcon = CreateDocumentIcon();
            Children.Add(documentIcon, 0, 1);

            View oilIcon = CreateOilWaterIcon();
            Children.Add(oilIcon, 0, 2);

            View topLabel = CreateTopText();
            Children.Add(topLabel, 1, 0);

            // Added after the label in the same cell and aligned to the End, so it lies along the
            // cell's bottom edge on top of the label's area rather than taking its own row.
            View separator1 = CreateSeparator(1);
            Children.Add(separator1, 1, 0);

            View middleLabel = CreateMiddleText();
            Children.Add(middleLabel, 1, 1);

            View separator2 = CreateSeparator(1);
            // The middle label's 5-unit bottom margin leaves room under the text for this 1-unit
            // line.
            Children.Add(separator2, 1, 1);

            View bottomLabel = CreateBottomText();
            Children.Add(bottomLabel, 1, 2);

            // Starts in column 0 and spans both columns, so this 3-unit line runs under the icons
            // as well as the text. The bottom label's 13-unit margin keeps text clear of it.
            View separator3 = CreateSeparator(3);
            Children.Add(separator3, 0, 2);
            Grid.SetColumnSpan(separator3, 2);
        }

        private View CreateLoadRequestStatusIcon()
        {
            Image image = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 50,
                WidthRequest = 50,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            image.SetBinding(Image.SourceProperty, "LoadRequestStatusImage");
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

            // The theme is read once when the cell is built; a later theme change does not swap
            // this image, unlike the bound images.
            var fileName = Styling.CurrentAppTheme == AppTheme.Light ? "Document_Light.png" : "Document_Dark.png";
            // LoadGlobal prefixes the embedded resource path and caches the bytes, and it throws
            // if the file cannot be read.
            image.Source = Container.Get<Content.ContentManager>().LoadGlobal(fileName);
            return image;
        }

        private View CreateOilWaterIcon()
        {
            Image image = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = smallIconSize,
                WidthRequest = smallIconSize,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.End
            };
            image.SetBinding(Image.SourceProperty, "OilWaterImage");
            return image;
        }

        private View CreateTopText()
        {
            var mainStack = new StackLayout
            {
                Spacing = 0
            };

            var mainText = new StyledLabel();
            mainText.FontSize = 18;
            mainText.SetBinding(Label.TextProperty, "TopRowMainText");
            mainStack.Children.Add(mainText);

            var userText = new StyledLabel();
            userText.SetBinding(Label.TextProperty, "CalledInText");
            mainStack.Children.Add(userText);

            return mainStack;
        }

        private View CreateMiddleText()
        {
           var marketerText = new StyledLabel();
           marketerText.SetBinding(Label.TextProperty, "DispatchText");
           marketerText.Margin = new Thickness(0,0,0,5);
           return marketerText;
        }

         private View CreateBottomText()
        {
            var volumeText = new StyledLabel();
            volumeText.SetBinding(Label.TextProperty, "AssetAndVolumeText");
            volumeText.Margin = new Thickness(0,0,0,13);
            return volumeText;
        }

        /// <summary>
        /// Rows are all auto, so each row is as tall as its tallest child; the 50-unit status icon
        /// sets row 0.
        /// </summary>
        private void InitializeGrid()
        {
            this.AddColumn(GridLength.Auto);
            this.AddColumn(GridLength.Star);
            this.AddRow(GridLength.Auto);
            this.AddRow(GridLength.Auto);
            this.AddRow(GridLength.Auto);
            Margin = new Thickness(0, 10, 0, 0);
        }

         private View CreateSeparator(int heightRequest = 1)
        {
            // The color is fixed rather than taken from Styling, so separators look the same in
            // both themes.
            var separator = new BoxView()
            {
                Color = Color.FromRgb(85, 85, 89),
                HeightRequest = heightRequest,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Fill
            };

            return separator;
        }
    }
}
