/*
 * Shows a tappable rounded card with a text label above a check box, where a theme-dependent check
 * image is visible while IsChecked is true. The control starts checked, and each tap on the frame
 * flips the state. An outer frame filled with the border colour holds an inner page-coloured frame
 * inset by 1, and a grid inside it holds the label and the box.
 */
using System;
using SelveVia.Forms;
using SelveVia.Forms.Views;
using Xamarin.Forms;

namespace SelveVia.Views
{
    /// <summary>
    /// Creates a checkbox using custom theme images to represent states rather than using a native checkbox.
    /// </summary>
    public class DocumentPrintCheckBox : Frame
    {
        private Image checkImage;
        private bool isChecked;
        private StyledLabel label;

        /// <summary>
        /// Before the visuals exist only the field is stored; after that the check image's
        /// visibility follows the value.
        /// </summary>
        public bool IsChecked
        {
            get
            { 
                return isChecked;
            }
            set 
			{
				isChecked = value;

                // I.e. if visuals created
                if (checkImage != null)
                {
                    checkImage.IsVisible = isChecked;
                }
			}
        }

        /// <summary>
        /// The text of the underlying label
        /// </summary>
        /// <value>The text.</value>
        public String Text
        {
            get
            {
                return label.Text;
            }
            set
            {
                label.Text = value;
            }
        }

        public DocumentPrintCheckBox()
        {
            CreateLayout();

            // Set after CreateLayout so the setter can also update the image.
            IsChecked = true;

            var touchGesture = new TapGestureRecognizer();

            // The label and image are InputTransparent, so taps on them reach this frame's
            // recognizer.
            touchGesture.Tapped += (not, used) =>
            {
                IsChecked = !IsChecked;
            };

            this.GestureRecognizers.Add(touchGesture);
        }

        private void CreateLayout()
        {
            var rootFrame = CreateFrame();

            var rootGrid = new Grid();
            rootFrame.Content = rootGrid;

            var labelElement = CreateLabel();
            rootGrid.AddRow(GridLength.Star, labelElement);

            var checkBoxFrame = CreateCheckBoxFrame();
            rootGrid.AddRow(GridLength.Star, checkBoxFrame);

            var checkImage = CreateCheckBoxImage();
            // Added after the box frame at column 0, row 1, so the image is drawn over whatever
            // shares that cell.
            rootGrid.Children.Add(checkImage, 0, 1);
        }

        private Frame CreateFrame()
        {
            // The outer frame's background is the border colour. The inner frame's 1-unit margin
            // and 17 radius against 18 leave a 1-unit ring visible.
            CornerRadius = 18;
            this.Margin = new Thickness(0);
            this.Padding = new Thickness(0);
            this.BackgroundColor = Styling.GroupBoxBorder;

            this.HorizontalOptions = LayoutOptions.CenterAndExpand;

            var rootFrame = new Frame
            {
                BackgroundColor = Styling.PageBackgroundColor,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(1),
                CornerRadius = 17
            };

            this.Content = rootFrame;

            return rootFrame;
        }

        private View CreateLabel()
        {
            label = new StyledLabel();
            label.InputTransparent = true;
            label.HorizontalOptions = LayoutOptions.Center;
            return label;
        }

        private View CreateCheckBoxFrame()
        {
            var checkBoxFrame = new Frame();
            checkBoxFrame.BackgroundColor = Color.Transparent;
            checkBoxFrame.BorderColor = Styling.GroupBoxBorder;
            return checkBoxFrame;
        }

        private View CreateCheckBoxImage()
        {
            checkImage = new Image();
            checkImage.InputTransparent = true;

            // The dark theme gets the black image, while the light theme or any other value gets
            // the white one.
            switch(Container.Get<Interfaces.IAppOptionsManager>().CurrentAppTheme)
            {
                case Enums.AppTheme.Dark:
                    checkImage.Source = Container.Get<SelveVia.Content.ContentManager>().LoadGlobal("CheckBoxBlack.png");
                    break;
                case Enums.AppTheme.Light:
                default:
                    checkImage.Source = Container.Get<SelveVia.Content.ContentManager>().LoadGlobal("CheckBoxWhite.png");
                    break;
            }

            var baseSize = 1.0f;
            var vDensity = 0.75f;

            // The image is requested at 55 × 1 × 0.75 = 41.25 wide and 44 × 0.75 = 33 high.
            checkImage.WidthRequest = ((float)55 * baseSize * vDensity);
            checkImage.HeightRequest = ((float)44 * baseSize * vDensity);
            return checkImage;
        }
    }
}
