/*
 * Backs the settings page. The training mode and show-string-ids switches are stored through Get
 * and Set, the training texts come from Strings, and choosing a language also updates the strings
 * manager.
 */
using SelveVia.Views;
using SelveVia.Managers;
using SelveVia.Interfaces;

namespace SelveVia.ViewModels
{
    public class SettingsPageViewModel : ViewModel
    {
        public bool IsTrainingModeEnabled
        {
            get => Get<bool>();
            set => Set(value);
        }

        [DependsOn(nameof(ShowStringIds))]
        [DependsOn(nameof(SelectedLanguage))]
        public string TrainingModePageTitleText => $"[{Strings.Get("T_Training_Common")}]";

        [DependsOn(nameof(ShowStringIds))]
        [DependsOn(nameof(SelectedLanguage))]
        public string TrainingModePopupText => Strings.Get("T_TrainingModeQuestion_SettingsPage");

        public bool ShowStringIds
        {
            get => Get<bool>();
            set => Set(value);
        }

        public Language SelectedLanguage
        {
            get
            {
                return Get<Language>();
            }
            set
            {
                // Only a changed language is pushed on; its enum value is cast and written as
                // StringsManagerBase.LanguageIndex before being stored.
                if (value != SelectedLanguage)
                {
                    Container.Get<StringsManagerBase>().LanguageIndex = (int)value;
                    Set(value);
                }
            }
        }

        protected override void AddValidationRules()
        {
        }
    }
}
