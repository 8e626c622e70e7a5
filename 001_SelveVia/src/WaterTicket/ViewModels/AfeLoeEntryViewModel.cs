/*
 * Holds one free-text value and a flag saying whether it is required, and checks it with a single
 * validation rule.
 */
using SelveVia.Managers;
using SelveVia.ViewModels;

namespace WaterTicket.ViewModels
{
    public class AfeLoeEntryViewModel : ViewModel
    {
        public string Value
        {
            get => Get<string>();
            set => Set(value);
        }

        public bool IsValueRequired
        {
            get => Get<bool>();
            set => Set(value);
        }

        public AfeLoeEntryViewModel()
        {
            this.AddValidationRules();
        }

        protected override void AddValidationRules()
        {
            AddRule(nameof(Value), () =>
            {
                // The length check runs first, so a value over 50 characters reports too long even
                // when it is required. A null Value makes the lifted comparison false and passes
                // this check.
                if (Value?.Length > 50)
                {
                    // Return invalid because too long.
                    return Strings.Format("T_AfeLoeTooLong_AfeLoePage", 50);
                }

                // Whitespace-only text counts as empty, but only when IsValueRequired is set.
                if (IsValueRequired && string.IsNullOrWhiteSpace(Value))
                {
                    // Return invalid because required but empty.
                    return Strings.Get("T_AfeLoeRequired_AfeLoePage");
                }

                // Otherwise, validation pass!
                return null;
            });
        }

    }
}
