/*
 * Builds a button that shows an image on top of a styled button, with optional text. A Grid holds
 * the inner StyledButton first and an Image second, so the image draws above the button. The image
 * ignores input, so taps reach the button. Bindable properties and the image-size properties
 * forward their values to these two children. The inner button's click events are raised again
 * from this control.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SelveVia.Forms.Views
{
    public class ImageButton : Grid, IButtonController
    {
        /// <summary>
        /// Created in the constructor after the button, so the handlers and properties that touch
        /// it only work once construction is done.
        /// </summary>
        private Image image;
        private StyledButton button;

        // Fires when the button is clicked
        public event EventHandler Clicked;
        /// <summary>
        /// The inner button's async click runs this; with several handlers attached, only the Task
        /// returned by the last one is awaited.
        /// </summary>
        public event Func<Task> ClickedAsync;

        #region Xamarin ImageButton Image Source Bindable Property

        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
		}

		public static BindableProperty ImageSourceProperty = BindableProperty.Create(
			propertyName: "ImageSource",
			returnType: typeof(ImageSource),
			declaringType: typeof(ImageButton),
			defaultValue: null,
			propertyChanged: HandleImageSourcePropertyChanged);

		private static void HandleImageSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ImageButton ibutton = (ImageButton)bindable;
            ImageSource imageSource = (ImageSource)newValue;

            // No null check on the image is needed here: the default is null, so this handler
            // never runs before the constructor has created the image.
            ibutton.image.Source = imageSource;
        }

        #endregion Xamarin ImageButton Image Source Bindable Property

        #region Xamarin ImageButton Background Color Bindable Property

        /// <summary>
        /// Hides Grid's BackgroundColor. Reads come from the inner button, and writes go straight
        /// to UpdateColorInternally without setting BackgroundColorProperty.
        /// </summary>
        public new Color BackgroundColor
        {
            get { return button.BackgroundColor; }
            set { UpdateColorInternally(value); }
        }

        public static BindableProperty BackgroundColorProperty = BindableProperty.Create(
            propertyName: "BackgroundColor",
            returnType: typeof(Color),
            declaringType: typeof(ImageButton),
            defaultValue: Styling.ButtonBackground,
            propertyChanged: HandleBackgroundColorChanged);

        /// <summary>
        /// Runs only when BackgroundColorProperty itself is set, for example through SetValue or a
        /// binding. It then applies the same colour logic as the CLR setter.
        /// </summary>
        private static void HandleBackgroundColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ImageButton ibutton = (ImageButton)bindable;
            Color color = (Color)newValue;

            ibutton.UpdateColorInternally(color);
        }

        #endregion Xamarin ImageButton Background Color Bindable Property

        #region Xamarin ImageButton Text Bindable Property

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static BindableProperty TextProperty = BindableProperty.Create(
            propertyName: "Text",
            returnType: typeof(string),
            declaringType: typeof(ImageButton),
            defaultValue: null,
            propertyChanged: HandleTextPropertyChanged);

        private static void HandleTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ImageButton ibutton = (ImageButton)bindable;

            string text = (string)newValue;
            ibutton.button.Text = text;
        }

        #endregion Xamarin ImageButton Text Bindable Property

        #region Xamarin ImageButton TextColor Bindable Property

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public static BindableProperty TextColorProperty = BindableProperty.Create(
            propertyName: "TextColor",
            returnType: typeof(Color),
            declaringType: typeof(ImageButton),
            defaultValue: Color.Black,
            propertyChanged: HandleTextColorPropertyChanged);

        private static void HandleTextColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ImageButton ibutton = (ImageButton)bindable;
            Color color = (Color)newValue;

            ibutton.button.TextColor = color;
        }

        #endregion Xamarin ImageButton TextColor Bindable Property

        #region Image Properties

        public LayoutOptions ImageHorizontalOptions
        {
            get { return image.HorizontalOptions; }

            set { image.HorizontalOptions = value;  }
        }

        public double ImageHeight
        { 
            get { return image.HeightRequest;  }
            
            set { image.HeightRequest = value;  }
        }

        public double ImageWidth
        { 
            get { return image.WidthRequest;  }
            
            set { image.WidthRequest = value;  }
        }

        #endregion Image Properties

        private void UpdateColorInternally(Color color)
        {
            // The Grid is kept transparent so the only colour seen is the inner button's, which
            // fills the cell.
            base.BackgroundColor = Color.Transparent; // Grid (see this control)
            button.BackgroundColor = color;
        }

        /// <summary>
        /// These three forward programmatic clicks, presses and releases to the inner button, whose
        /// own Clicked handlers then raise this control's events.
        /// </summary>
        public void SendClicked() => ((IButtonController)button).SendClicked();

        public void SendPressed() => ((IButtonController)button).SendPressed();

        public void SendReleased() => ((IButtonController)button).SendReleased();

        public ImageButton()
        {
            WidthRequest = 48;
            // The button is created and added before the image, so the image sits above it in the
            // Grid's drawing order.
            CreateButton();

            Children.Add(button);

            ColumnSpacing = 0;
            RowSpacing = 0;
            Margin = new Thickness(0);

            image = new Image();
            // Without this, taps on the image would stop at the image and never reach the button
            // underneath.
            image.InputTransparent = true;
            // The 10-unit margin insets the image so the button's edges stay visible around it.
            image.Margin = new Thickness(10);
            Children.Add(image);
		}

        private void CreateButton()
        {
            button = new StyledButton();

            button.Clicked += (not, used) =>
            {
                // Subscribers get this control as sender and null event args.
                Clicked?.Invoke(this, null);
            };

            button.ClickedAsync += async () =>
            {
                if (ClickedAsync != null) { await ClickedAsync(); }
            };

            button.VerticalOptions = LayoutOptions.FillAndExpand;
            button.HorizontalOptions = LayoutOptions.FillAndExpand;

            button.Text = ""; // EMPTY because we show only an image by default.
            // Runs after the button is assigned, so the TextColor change handler can write to it.
            // If the button's colour equals the Black default, SetValue sees no change and the
            // handler is skipped.
            TextColor = button.TextColor;
            // Goes through the hiding setter, which makes the Grid transparent and reapplies the
            // button's own colour.
            BackgroundColor = button.BackgroundColor;
        }
    }
}
