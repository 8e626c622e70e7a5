/*
 * Exposes localized texts for the settings page and the language choice. Each text property
 * declares dependencies on SelectedLanguage and ShowStringIds. This makes it change with the
 * strings output even though it reads neither value. The SelectedLanguage setter pushes the
 * language index to the strings manager before storing the value.
 */
using System.ComponentModel;
using SelveVia;
using Container = SelveVia.Container;
using SelveVia.Managers;
using SelveVia.ViewModels;
using SelveVia.Views;

namespace WaterTicket.ViewModels
{
	public class SettingsPageViewModelWater : ViewModel
	{
		/// <summary>
		/// Inserted into the privacy policy label through Strings.Format.
		/// </summary>
		public const string PrivacyPolicuUri = "https://www.fieldtickets.example/privacy";

		[DependsOn(nameof(SelectedLanguage))]
		[DependsOn(nameof(ShowStringIds))]
		public string LanguageSettingsLabel { get { return Strings.Get("T_SelectLanguage_SettingsPage"); } }

		[DependsOn(nameof(SelectedLanguage))]
		[DependsOn(nameof(ShowStringIds))]
		public string EulaButtonText { get { return Strings.Get("T_Eula_SettingsPage"); } }

		[DependsOn(nameof(SelectedLanguage))]
		[DependsOn(nameof(ShowStringIds))]
		public string TextConnectionButtonText { get { return Strings.Get("T_TestConnection_SettingsPage"); } }

		[DependsOn(nameof(SelectedLanguage))]
		[DependsOn(nameof(ShowStringIds))]
		public string ContactUsButtonText { get { return Strings.Get("T_ContactUs_SettingsPage"); } }

		[DependsOn(nameof(SelectedLanguage))]
		[DependsOn(nameof(ShowStringIds))]
		public string PrivacyPolicyLabelText { get { return Strings.Format("T_PrivacyPolicyWithUrl_SettingsPage", PrivacyPolicuUri); } }

		[DependsOn(nameof(SelectedLanguage))]
		[DependsOn(nameof(ShowStringIds))]
		public string ViewPrivacyPolicyButtonText { get { return Strings.Get("T_ViewPrivacy_SettingsPage"); } }

		[DependsOn(nameof(SelectedLanguage))]
		[DependsOn(nameof(ShowStringIds))]
		public string BackButtonText { get { return Strings.Get("T_Back"); } }

		public Language SelectedLanguage
		{
			get { return Get<Language>(); }
			set
			{
				// Skipping an unchanged value avoids resetting the language index and raising a
				// needless change.
				if (value == SelectedLanguage)
					return;

				// The enum is cast to the manager's index. The manager is updated before Set, so
				// any dependents refreshed by Set already see the new language.
				Container.Get<StringsManagerBase>().LanguageIndex = (int)value;
				Set(value);
			}
		}

		public bool ShowStringIds { get { return Get<bool>(); } set { Set(value); } }

		protected override void AddValidationRules()
		{
		}
	}
}
