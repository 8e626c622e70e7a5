/*
 * Holds the settings of a signature pad as bindable properties: stroke color and width, signature
 * line color, prompt text and color, caption text and color, and a DefaultPoints string. It
 * contains no drawing or input logic. The four delegate properties at the end are plain CLR
 * properties that stay null until code outside this class assigns them. That code then supplies
 * the point string, point count, clearing and byte export, and callers reach those operations
 * through this view.
 */
using System;

using Xamarin.Forms;

namespace SelveVia.Views
{
    #region SignaturePadView
    /// <summary>
    /// Signature pad view.
    /// </summary>
    public class SignaturePadView : View
    {
        #region Properties

        /// <summary>
        /// Gets or sets the stroke color.
        /// </summary>
        public static readonly BindableProperty StrokeColorProperty =
            BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(SignaturePadView), Color.Black);
        /// <summary>
        /// Defaults to Color.Black through the bindable property's default value.
        /// </summary>
        public Color StrokeColor
        {
            get { return (Color)GetValue(StrokeColorProperty); }
            set { SetValue(StrokeColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the stroke width.
        /// </summary>
        public static readonly BindableProperty StrokeWidthProperty =
            BindableProperty.Create(nameof(StrokeWidth), typeof(float), typeof(SignaturePadView), 1.0f);
        /// <summary>
        /// The property is registered as float with a 1.0f default, so any value set must be a
        /// float; a double would not match the declared type.
        /// </summary>
        public float StrokeWidth
        {
            get { return (float)GetValue(StrokeWidthProperty); }
            set { SetValue(StrokeWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the signature line color.
        /// </summary>
        public static readonly BindableProperty SignatureLineColorProperty =
            BindableProperty.Create(nameof(SignatureLineColor), typeof(Color), typeof(SignaturePadView), Color.Black);
        public Color SignatureLineColor
        {
            get { return (Color)GetValue(SignatureLineColorProperty); }
            set { SetValue(SignatureLineColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the signature prompt.
        /// </summary>
        public static readonly BindableProperty SignaturePromptProperty =
            BindableProperty.Create(nameof(SignaturePrompt), typeof(string), typeof(SignaturePadView), string.Empty);
        /// <summary>
        /// Defaults to string.Empty rather than null, so readers get an empty prompt when none is
        /// set.
        /// </summary>
        public string SignaturePrompt
        {
            get { return (string)GetValue(SignaturePromptProperty); }
            set { SetValue(SignaturePromptProperty, value); }
        }

        /// <summary>
        /// Gets or sets the signature prompt color.
        /// </summary>
        public static readonly BindableProperty SignaturePromptColorProperty =
            BindableProperty.Create(nameof(SignaturePromptColor), typeof(Color), typeof(SignaturePadView), Color.Black);
        public Color SignaturePromptColor
        {
            get { return (Color)GetValue(SignaturePromptColorProperty); }
            set { SetValue(SignaturePromptColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the caption.
        /// </summary>
        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }
        /// <summary>
        /// Declared after its wrapper property; this order is harmless because the static fields do
        /// not depend on one another.
        /// </summary>
        public static readonly BindableProperty CaptionProperty =
            BindableProperty.Create(nameof(Caption), typeof(string), typeof(SignaturePadView), string.Empty);
        
        /// <summary>
        /// Gets or sets the caption color.
        /// </summary>
        public Color CaptionColor
        {
            get { return (Color)GetValue(CaptionColorProperty); }
            set { SetValue(CaptionColorProperty, value); }
        }

        public static readonly BindableProperty CaptionColorProperty =
            BindableProperty.Create(nameof(CaptionColor), typeof(Color), typeof(SignaturePadView), Color.Black);
        
        /// <summary>
        /// Gets or sets the default points.
        /// </summary>
        public string DefaultPoints
        {
            // Kept only as a string; nothing in this class parses or checks its contents.
            get { return (string)GetValue(DefaultPointsProperty); }
            set { SetValue(DefaultPointsProperty, value); }
        }

        public static readonly BindableProperty DefaultPointsProperty =
            BindableProperty.Create(nameof(DefaultPoints), typeof(string), typeof(SignaturePadView), string.Empty);

        /// <summary>
        /// The delegates are ordinary properties, not bindable, so XAML bindings cannot set them
        /// and each is null until assigned directly.
        /// </summary>
        public Func<string> GetPointString { get; set; }

        public Func<int> GetPointCount { get; set; }

        public Action Clear { get; set; }

        /// <summary>
        /// Returns the signature as bytes through whatever function was assigned; this class
        /// defines no format for them.
        /// </summary>
        public Func<byte[]> GetSignatureAsByteArray { get; set; }
        #endregion

        #region Constructors
        public SignaturePadView()
        {
            // White is set in the constructor, so each new pad starts with a white background that
            // styles or callers may later replace.
            this.BackgroundColor = Color.White;
        }
        #endregion
    }
    #endregion
}
