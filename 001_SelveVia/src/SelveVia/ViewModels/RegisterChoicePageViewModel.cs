/*
 * Holds the language chosen on a registration choice page and exposes the welcome and user-type
 * texts. Setting SelectedLanguage writes the enum's integer value to the strings manager's
 * LanguageIndex and then stores it. Each text property is marked DependsOn SelectedLanguage and is
 * fetched from Strings on every read.
 */
using SelveVia.Managers;
using SelveVia.Views;

namespace SelveVia.ViewModels
{
    public class RegisterChoicePageViewModel : ViewModel
    {
        public Language SelectedLanguage
        {
            get { return Get<Language>(nameof(SelectedLanguage)); }
            set
            {
                // The index is written before Set, and even when the value is unchanged, so texts
                // read after the change come from the new language.
                Container.Get<StringsManagerBase>().LanguageIndex = (int)value;
                Set(value, nameof(SelectedLanguage));
            }
        }

        [DependsOn(nameof(SelectedLanguage))]
        public string WelcomeText => Strings.Get(Strings.KEYS.T_Welcome_Registration);

        [DependsOn(nameof(SelectedLanguage))]
        public string HowWillBeUsed => Strings.Get(Strings.KEYS.T_HowUsed_Registration);

        [DependsOn(nameof(SelectedLanguage))]
        public string IndividualUserHeader => Strings.Get(Strings.KEYS.T_IndividualUserHeader_Registration);

        [DependsOn(nameof(SelectedLanguage))]
        public string IndividualUserDetails => Strings.Get(Strings.KEYS.T_IndividualUserDetails_Registration);

        [DependsOn(nameof(SelectedLanguage))]
        public string MultiUserHeader => Strings.Get(Strings.KEYS.T_MultiUserHeader_Registration);

        [DependsOn(nameof(SelectedLanguage))]
        public string MultiUserDetails => Strings.Get(Strings.KEYS.T_MultiUserDetails_Registration);

        protected override void AddValidationRules()
        {
        }
    }
}
