/*
 * Editor whose colors follow an IsEnabledFix flag and, once SetTextAndErrorBinding records a bound
 * property name, whether that property is valid on a ViewModel binding context. A PropertyChanged
 * handler calls UpdateColors when the flag or IsEnabled changes. It also recolors on Text or focus
 * changes, but only after a binding name has been recorded. The error background appears only
 * while the editor is unfocused and the property is reported invalid.
 */
using System;
using Xamarin.Forms;
using SelveVia.ViewModels;

namespace SelveVia.Forms.Views
{
    public class ExtendedEditor : Editor
    {
        public ExtendedEditor()
        {
            FontSize = 20;
            // This is set before the handler is attached at the end of the constructor, so the
            // enabled colors are assigned directly below rather than through UpdateColors.
            IsEnabledFix = true;
            HeightRequest = 90;
            BackgroundColor = Styling.EnabledEntryAndPickerBackgroundColor;
            TextColor = Styling.EnabledEntryAndPickerTextColor;

            this.PropertyChanged += HandlePropertyChanged;
        }

		/// <summary>
		/// Defaults to false and binds two-way unless told otherwise; the constructor switches it
		/// to true.
		/// </summary>
		public static readonly BindableProperty IsEnabledFixProperty = BindableProperty.Create("IsEnabledFix", typeof(bool), typeof(ExtendedEditor), false, BindingMode.TwoWay);

        public bool IsEnabledFix
		{
			get { return (bool)GetValue(IsEnabledFixProperty); }
			set
			{
				SetValue(IsEnabledFixProperty, value);
			}
		}

        void HandlePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsEnabledFix":
                case "IsEnabled":
                    UpdateColors();
                    break;

                case "Text":
                case "IsFocused":
		            if (!String.IsNullOrEmpty(textBinding))
		            {
			            UpdateColors();
		            }
		            break;

	            default:
		            break;
	        }
        }

        void UpdateColors()
        {
            if (IsEnabledFix)
            {
                Color? backgroundColor = null;
                if (!String.IsNullOrEmpty(textBinding))
				{
                    var ctx = this.BindingContext as ViewModel;
                    // Focus holds back the error color, so it appears once the user leaves the
                    // field. A binding context that is not a ViewModel never gets the error color.
                    if (ctx != null && !IsFocused && !ctx.IsValidForUi(textBinding))
                    {
                        backgroundColor = Styling.EnabledErrorEntryAndPickerBackgroundColor;
                    }
	            }

                if (backgroundColor == null)
                    backgroundColor = Styling.EnabledEntryAndPickerBackgroundColor;

                BackgroundColor = backgroundColor.Value;
                TextColor = Styling.EnabledEntryAndPickerTextColor;
            }
            else
            {
                BackgroundColor = Styling.DisabledEntryAndPickerBackgroundColor;
                TextColor = Styling.DisabledEntryAndPickerTextColor;
            }
        }

        /// <summary>
        /// Name of the property bound to Text. While it is null or empty, no validity coloring is
        /// applied.
        /// </summary>
        string textBinding;

		public void SetTextAndErrorBinding(string propertyName, BindingMode bindingMode = BindingMode.TwoWay, IValueConverter converter = null)
		{
			this.SetBinding(Entry.TextProperty, propertyName, bindingMode, converter);
			// Recorded after binding so that later Text and focus changes trigger a validity
			// check.
			textBinding = propertyName;
		}
    }
}
