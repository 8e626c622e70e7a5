/*
 * Builds a popup that shows a message above a pair of agree and disagree image buttons, with a
 * transparent Cancel button in the row below. The base constructor calls CreateContentRow and
 * CreateButtonRow, and CreateContentRow fills the label and both button fields, so the text
 * properties work only on an instance that has finished construction. Clicking agree or disagree
 * raises AgreeClicked or DisagreeClicked, and Cancel removes the popup through RemoveSelf.
 * Subclasses can also use the static button factories to build the same styled buttons elsewhere.
 */
using System;
using System.Threading.Tasks;
using SelveVia.Content;
using SelveVia.Forms.Views;
using SelveVia.Managers;
using Xamarin.Forms;
using ImageButton = SelveVia.Forms.Views.ImageButton;

namespace SelveVia.Popups
{
    public class AcceptRejectCancelView : ContentAndButtonPopupBase
    {
        /// <summary>
        /// AutomationId values given to the buttons when the factory callers pass none, so UI
        /// automation can find them.
        /// </summary>
        public class Ids
        {
            public const string IAgreeButton = "IAgreeButton";
            public const string IDisagreeButton = "IDisagreeButton";
        }

        /// <summary>
        /// Set in CreateContentRow; MessageText reads and writes it.
        /// </summary>
        StyledLabel label;
        /// <summary>
        /// Both button fields are assigned inside CreateAgreeDisagreeGrid as a side effect, not
        /// through its return value.
        /// </summary>
        ImageButton disagreeButton;
        ImageButton agreeButton;

        /// <summary>
        /// Replaces the "Replace Me" placeholder that CreateContentRow puts in the label.
        /// </summary>
        public string MessageText
        {
            get { return label.Text; }
            set { label.Text = value; }
        }

        public string DisagreeText
        {
            get { return disagreeButton.Text; }
            set { disagreeButton.Text = value; }
        }

        public string AgreeText
        {
            get { return agreeButton.Text; }
            set { agreeButton.Text = value; }
        }

        /// <summary>
        /// Raised by the button lambdas when a click happens; subscribers must be attached before
        /// the user clicks, since the lambdas call the event directly.
        /// </summary>
        public event Func<Task> AgreeClicked;
        public event Func<Task> DisagreeClicked;

        protected override View CreateContentRow()
        {
            var ret = new Grid();

            this.label = new StyledLabel();
            label.Text = "Replace Me";
            label.HorizontalOptions = LayoutOptions.Start;

            // The label takes the first auto-height row and the button pair the second, so the
            // content grid grows to fit both.
            ret.AddRow(GridLength.Auto, label);

            // The lambdas read the events at click time, not now, so handlers added after the
            // popup is built are still called. No binding path is passed, so the pair stays
            // visible.
            var agreeDisagree = CreateAgreeDisagreeGrid(
                agreeClicked: () => this.AgreeClicked(),
                disagreeClicked: () => this.DisagreeClicked(),
                visibilityBinding: null);

            ret.AddRow(GridLength.Auto, agreeDisagree);

            return ret;
        }

        Grid CreateAgreeDisagreeGrid(Func<Task> agreeClicked, Func<Task> disagreeClicked, string visibilityBinding)
        {
            // Two equal star columns split the width evenly: disagree on the left in column 0,
            // agree on the right in column 1.
            var agreeDisagree = new Grid()
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star) }
                    },
                RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition {Height = new GridLength(1, GridUnitType.Star) }
                    }
            };

            this.disagreeButton = CreateAsyncDisagreeButton(disagreeClicked);
            agreeDisagree.Children.Add(disagreeButton, 0, 0);

            this.agreeButton = CreateAsyncAgreeButton(agreeClicked);
            agreeDisagree.Children.Add(agreeButton, 1, 0);

            // Requests 400 units of width for the pair; the layout may still give it a different
            // size.
            agreeDisagree.WidthRequest = 400;

            // With a non-empty path, IsVisible follows that property of the binding context; null
            // or empty leaves the grid visible.
            if (!string.IsNullOrEmpty(visibilityBinding))
            {
                agreeDisagree.SetBinding(
                    Xamarin.Forms.View.IsVisibleProperty,
                    visibilityBinding);
            }

            return agreeDisagree;
        }

        protected override View CreateButtonRow()
        {
            var grid = new Grid();

            var cancelButton = new StyledButton();
            // The text comes from the string table; clicking only closes the popup and raises
            // neither AgreeClicked nor DisagreeClicked.
            cancelButton.Text = Strings.Get(StringIds.T_Cancel);
            cancelButton.BackgroundColor = Xamarin.Forms.Color.Transparent;
            cancelButton.ClickedAsync += async () =>
            {
                await this.RemoveSelf();
            };
            cancelButton.FontSize = Forms.Styling.LargeFontSize;
            cancelButton.HorizontalOptions = LayoutOptions.Fill;

            grid.Children.Add(cancelButton, 1, 0);

            return grid;
        }

        /// <summary>
        /// Static, so it takes the icon from the ContentManager registered in Container rather than
        /// from instance state; a null handler yields a button that does nothing when clicked.
        /// </summary>
        protected static ImageButton CreateAsyncAgreeButton(
            Func<Task> clicked,
            string automationId = null)
        {
            ImageButton agreeButton = new ImageButton()
            {
                Text = " " + Strings.Get(StringIds.T_IAgree_AgreeDisagree) + "  ",
                ImageSource = Container.Get<ContentManager>()
                    .LoadGlobal("icon_success.png"),
                ImageHorizontalOptions = LayoutOptions.Start,
                ImageHeight = 20,
                ImageWidth = 20
            };

            if (clicked != null)
            {
                agreeButton.ClickedAsync += clicked;
            }

            // A null automationId falls back to Ids.IAgreeButton; any other value, even an empty
            // one, is used as given.
            if (automationId == null)
            {
                agreeButton.AutomationId = Ids.IAgreeButton;
            }
            else
            {
                agreeButton.AutomationId = automationId;
            }

            return agreeButton;
        }

        protected static ImageButton CreateAsyncDisagreeButton(
            Func<Task> clicked,
            string automationId = null)
        {
            ImageButton disagreeButton = new ImageButton()
            {
                Text = "  " + Strings.Get(StringIds.T_IDisagree_AgreeDisagree) + "  ",
                ImageSource = Container.Get<ContentManager>()
                    .LoadGlobal("icon_reject.png"),
                ImageHorizontalOptions = LayoutOptions.Start,
                ImageHeight = 20,
                ImageWidth = 20
            };

            if (clicked != null)
            {
                disagreeButton.ClickedAsync += clicked;
            }

            if (automationId == null)
            {
                disagreeButton.AutomationId = Ids.IDisagreeButton;
            }
            else
            {
                disagreeButton.AutomationId = automationId;
            }

            return disagreeButton;
        }
    }
}
