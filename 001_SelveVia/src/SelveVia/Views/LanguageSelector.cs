/*
 * Lets the user switch the app between English and Spanish with a toggle placed between two flag
 * images, under a caption that spans all three columns. SelectedLanguage is a two-way bindable
 * property. Flipping the switch writes it, and its change callback sets the switch position and
 * re-reads the caption. So a bound value set from outside moves the switch too.
 */
using Xamarin.Forms;


using SelveVia.Content;
using SelveVia.Forms.Views;
using SelveVia.Managers;

namespace SelveVia.Views
{
    public class LanguageSelector : Grid
    {
        /// <summary>
        /// Defaults to English with the switch off. The change callback runs only when the stored
        /// value actually changes, so it doesn't fire for the default. It also stops when the
        /// switch writes back the value it was just set to.
        /// </summary>
        public static readonly BindableProperty SelectedLanguageProperty = BindableProperty.Create(nameof(SelectedLanguage), typeof(Language), typeof(LanguageSelector), Language.English, BindingMode.TwoWay, propertyChanged: HandleSelectedLanguageChanged);

        public Language SelectedLanguage
        {
            get { return (Language)GetValue(SelectedLanguageProperty); }

            set
            {
                SetValue(SelectedLanguageProperty, value);


            }
        }

        private ExtendedToggleSwitch languageSwitch;
        private StyledLabel label;


        /// <summary>
        /// Reads the fields assigned in the constructor, which has finished before any outside code
        /// can set a different value.
        /// </summary>
        private static void HandleSelectedLanguageChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var languageSelector = bindable as LanguageSelector;

            languageSelector.languageSwitch.IsToggled = languageSelector.SelectedLanguage == Language.Spanish;
            languageSelector.ForceRefreshLabelText();
        }

        /// <summary>
        /// Re-reads the caption from Strings. It is called on every language change and can also be
        /// called directly.
        /// </summary>
        public void ForceRefreshLabelText()
        {
            label.Text = Strings.Get("T_SelectLanguage_Common");
        }

        public LanguageSelector()
        {
            RowDefinitions = new RowDefinitionCollection()
            {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto },
            };

            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Auto },
            };

            //Row 1: "Select this app's language:"
            label = new StyledLabel();
            label.Text = Strings.Get("T_SelectLanguage_Common");
            label.HorizontalOptions = LayoutOptions.Center;
            label.HorizontalTextAlignment = TextAlignment.Center;
            Children.Add(label, 0, 0);
            Grid.SetColumnSpan(label, 3);

            //Row 2: Flag, switch and flag
            Image usFlagImage = new Image();
            usFlagImage.Source = Container.Get<ContentManager>().LoadGlobal("Localization.UsaFlagMedium.png");
            Children.Add(usFlagImage, 0, 1);

            languageSwitch = new ExtendedToggleSwitch();
            // On means Spanish and off means English, matching the OnText and OffText set below.
            languageSwitch.Toggled += (sender, e) =>
            {
                if (languageSwitch.IsToggled)
                {
                    SelectedLanguage = Language.Spanish;
                }
                else
                {
                    SelectedLanguage = Language.English;
                }
            };

            languageSwitch.OnText = "Español";
            languageSwitch.OffText = "English";

            Children.Add(languageSwitch, 1, 1);

            Image sapinishFlag = new Image();
            sapinishFlag.Source = Container.Get<ContentManager>().LoadGlobal("Localization.SpanishFlagMedium.png");
            Children.Add(sapinishFlag, 2, 1);
        }
    }
}
