/*
 * Shows a prompt, a text entry bound to the view model's Value and to its validation error, and
 * back/next buttons. Once next-button validation passes, it raises NextClicked so whatever hosts
 * the page can move the flow on.
 */
using SelveVia.Forms.Views;
using SelveVia.Managers;
using SelveVia.Pages;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace WaterTicket.Pages
{
    public class AfeLoePage : FlowPageBase
    {
        public event Func<Task> NextClicked;

        public AfeLoePage() : base(true, false, true)
        {
            Title = Strings.Get("T_AfeLoeTitle_AfeLoePage");
            CreateLayout();
        }

        #region Layout

        private void CreateLayout()
        {
            // Top Label
            var label = new StyledLabel { Text = Strings.Get("T_AfeLoeLabel_AfeLoePage") };
            MainStackLayout.Children.Add(label);

            // Entry
            var entry = new ExtendedEntry();
            entry.SetTextAndErrorBinding(nameof(ViewModels.AfeLoeEntryViewModel.Value));
            entry.Placeholder = Strings.Get("T_AfeLoePlaceholder_AfeLoePage");
            entry.AutomationId = Ids.AfeLoeEntry;
            MainStackLayout.Children.Add(entry);

            AddGap();
            // NextClicked runs only from the successful-validation callback, so an invalid value
            // keeps the user on this page.
            AddBackNextButtons(afterSuccessfulNextValidation: () => NextClicked());
        }
        #endregion Layout

        #region Ids
        public class Ids : FlowPageBase.Ids
        {
            /// <summary>
            /// The automation id equals the constant's own name, which lets UI tests find the
            /// entry.
            /// </summary>
            public const string AfeLoeEntry = nameof(AfeLoeEntry);
        }
        #endregion Ids
    }
}
