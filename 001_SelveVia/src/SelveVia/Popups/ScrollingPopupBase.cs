/*
 * Turns the base popup into one whose content sits in a ScrollView, and lets subclasses add the
 * gauger disagreement comment view to it.
 */
using SelveVia.Forms.Views;
using SelveVia.Pages;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace SelveVia.Popups
{
    public class ScrollingPopupBase : SelveViaPopupPageBase
    {
        #region Constructors

        public ScrollingPopupBase()
        {
            // Runs before any subclass constructor body, so MainStackLayout already exists when a
            // subclass starts adding children.
            CreateLayoutWithStack(true);
        }

        #endregion Constructors

        protected void AddGaugerDisagreementCommentView(
            string     visibilityBinding,
            string     commentBinding,
            string     editorAutomationId,
            StackLayout whatToAddTo = null)
        {
            var commentView = FlowPageBase.CreateCommentView(visibilityBinding, commentBinding, editorAutomationId);
            // A null target falls back to the main stack.
            whatToAddTo = whatToAddTo ?? MainStackLayout;
            whatToAddTo.Children.Add(commentView);
        }
    }
}
