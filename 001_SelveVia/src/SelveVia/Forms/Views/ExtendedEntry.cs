/*
 * Extends the text entry with color states, extra option flags and a helper that writes text back
 * to a bound view-model property. SetTextAndErrorBinding binds Text to a named property and stores
 * that name in textBinding. The stored name has two uses. The color logic looks up validity by
 * that name, and SetTextOnViewModel writes to that property by reflection. HandlePropertyChanged
 * recolors the entry when IsEnabled changes, and also when Text or focus changes once a binding
 * name is stored. UpdateColors picks disabled, error or normal colors.
 */
using SelveVia.Interfaces;
using SelveVia.MetricReporting;
using SelveVia.ViewModels;
using System;
using System.ComponentModel;
using System.Reflection;
using Xamarin.Forms;

namespace SelveVia.Forms.Views
{
    public class ExtendedEntry : Entry
    {
        public static readonly BindableProperty DefaultShowNumberKeyboardModeProperty = BindableProperty.Create(nameof(DefaultShowNumberKeyboardMode), typeof(bool), typeof(ExtendedEntry), false, BindingMode.TwoWay);

        /// <summary>
        /// Name of the view-model property bound to Text. It stays null until
        /// SetTextAndErrorBinding runs, and while it is null no validation coloring happens.
        /// </summary>
        private string textBinding;

        public object NativeControl { get; set; }

        public bool CapitalizeWords
        {
            get { return (bool)GetValue(CapitalizeWordsProperty); }
            set { SetValue(CapitalizeWordsProperty, value); }
        }

        public bool SelectAllOnFocus
        {
            get { return (bool)GetValue(SelectAllOnFocusProperty); }
            set { SetValue(SelectAllOnFocusProperty, value); }
        }

        public bool AllowDecimal
        {
            get { return (bool)GetValue(AllowDecimalProperty); }
            set { SetValue(AllowDecimalProperty, value); }
        }

        public bool AllowNegative
        {
            get { return (bool)GetValue(AllowNegativeProperty); }
            set { SetValue(AllowNegativeProperty, value); }
        }
        public bool DefaultShowNumberKeyboardMode
        {
            get { return (bool)GetValue(DefaultShowNumberKeyboardModeProperty); }
            set { SetValue(DefaultShowNumberKeyboardModeProperty, value); }
        }

        public ExtendedEntry()
        {
            // Subscribing and then calling the handler once with "IsEnabled" applies the starting
            // colors. Those colors are not otherwise set until some property changes.
            Margin = Styling.LabelAndEntryMarginSize;
            PropertyChanged += HandlePropertyChanged;
            HandlePropertyChanged(this, new PropertyChangedEventArgs("IsEnabled"));
        }

        public static readonly BindableProperty CapitalizeWordsProperty = BindableProperty.Create(
            propertyName: nameof(CapitalizeWords),
            returnType: typeof(bool),
            declaringType: typeof(ExtendedEntry),
            defaultValue: false,
            defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty AllowDecimalProperty = BindableProperty.Create(
            propertyName: nameof(AllowDecimal),
            returnType: typeof(bool),
            declaringType: typeof(ExtendedEntry),
            defaultValue: false,
            defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty AllowNegativeProperty = BindableProperty.Create(
            propertyName: nameof(AllowNegative),
            returnType: typeof(bool),
            declaringType: typeof(ExtendedEntry),
            defaultValue: false,
            defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty SelectAllOnFocusProperty = BindableProperty.Create(
            propertyName: nameof(SelectAllOnFocus),
            returnType: typeof(bool),
            declaringType: typeof(ExtendedEntry),
            defaultValue: false,
            defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// The property name is stored after binding so that later validity checks and reflective
        /// writes target the same property as the Text binding.
        /// </summary>
        public void SetTextAndErrorBinding(string propertyName, BindingMode bindingMode = BindingMode.TwoWay, IValueConverter converter = null)
        {
            this.SetBinding(Entry.TextProperty, propertyName, bindingMode, converter);
            textBinding = propertyName;
        }

        /// <summary>
        /// Returns true once the named property is found on the binding context and written. It
        /// returns false when there is no binding context or no such property.
        /// </summary>
        public bool SetTextOnViewModel(string textToSet)
        {
            if (BindingContext != null)
            {
                // SetTextAndErrorBinding must have been called first, because the property is
                // looked up by the stored name.
                var dynamicPropertyInfo = BindingContext.GetType().GetProperty(textBinding);
                if (dynamicPropertyInfo != null)
                {
                    if (dynamicPropertyInfo.PropertyType == typeof(string))
                    {
                        dynamicPropertyInfo.SetValue(BindingContext, textToSet);
                    }
                    else if (dynamicPropertyInfo.PropertyType == typeof(int))
                    {
                        // Non-numeric text makes int.Parse throw here instead of returning false.
                        dynamicPropertyInfo.SetValue(BindingContext, int.Parse(textToSet));
                    }
                    else if (dynamicPropertyInfo.PropertyType == typeof(int?))
                    {
                        // For a nullable int, blank text clears the value. For example, "  "
                        // stores null and "42" stores 42.
                        if (textToSet.IsNullOrWhiteSpace())
                        {
                            dynamicPropertyInfo.SetValue(BindingContext, null);
                        }
                        else
                        {
                            dynamicPropertyInfo.SetValue(BindingContext, int.Parse(textToSet));
                        }
                    }
                    else
                    {
                        // Only string, int and int? properties are handled. Any other property
                        // type throws.
                        throw new NotImplementedException($"{dynamicPropertyInfo.PropertyType} is not yet supported in {nameof(ExtendedEntry)}.{nameof(SetTextOnViewModel)}(textToSet)");
                    }
                    return true;
                }
            }
            return false;
        }
        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IsEnabled))
            {
                UpdateColors();
            }
            else if ((e.PropertyName == nameof(Text)) || (e.PropertyName == nameof(IsFocused)))
            {
                // Without a bound property no validity can change, so text and focus changes skip
                // recoloring.
                if (!string.IsNullOrEmpty(textBinding))
                {
                    UpdateColors();
                }
            }
        }
        /// <summary>
        /// Changes the colors based on the standard models.
        /// </summary>
        private void UpdateColors()
        {
            try
            {
                // Starts as null so the error branch can claim the background first. The normal
                // enabled color is used only if no error color was set.
                Color? colorToUse = null;
                if (IsEnabled)
                {
                    if (!string.IsNullOrEmpty(textBinding))
                    {
                        ViewModel viewModel = BindingContext as ViewModel;
                        // The error background shows only when the entry is unfocused, the context
                        // is a ViewModel and IsValidForUi reports the bound property invalid. For
                        // example, an invalid value keeps the normal color while the user is
                        // typing and turns to the error color on leaving the field.
                        if (!IsFocused && viewModel != null && !viewModel.IsValidForUi(textBinding))
                        {
                            colorToUse = Styling.EnabledErrorEntryAndPickerBackgroundColor;
                        }
                    }
                    if (!colorToUse.HasValue)
                    {
                        colorToUse = Styling.EnabledEntryAndPickerBackgroundColor;
                    }
                    TextColor = Styling.EnabledEntryAndPickerTextColor;
                    PlaceholderColor = Styling.EnabledEntryAndPickerPlaceholderColor;
                }
                else
                {
                    colorToUse = Styling.DisabledEntryAndPickerBackgroundColor;
                    TextColor = Styling.DisabledEntryAndPickerTextColor;
                    PlaceholderColor = Styling.DisabledEntryAndPickerPlaceholderColor;
                }
                // Both branches above have assigned colorToUse by now, so Value always has a color
                // here.
                BackgroundColor = colorToUse.Value;
            }
            catch (Exception e)
            {
                // A failure while coloring is reported as a warning and not rethrown, so the
                // property-change handler that called this does not fail.
                Container.Get<IMetricReporting>().Report(e, SelveViaSeverity.Warning);
            }
        }
    }
}
