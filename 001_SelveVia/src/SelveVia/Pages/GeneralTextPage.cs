/*
 * Shows a header, a scrolling list of message lines and one or two buttons, all taken from a
 * GeneralTextViewModel. The layout is built from scratch whenever the binding context changes, and
 * each build replaces the page content. Header and button texts stay bound, while the message
 * lines are copied in once per build. Cancel and accept actions come from the view model as click
 * callbacks.
 */
using System.Linq;
using Xamarin.Forms;

using SelveVia.Forms;
using SelveVia.Forms.Views;
using SelveVia.ViewModels;

namespace SelveVia.Pages
{
    public class GeneralTextPage : SelveViaPageBase
    {
        private Grid pageGrid;
        private StyledLabel header;
        private ScrollView messageScroll;
        private StackLayout messageContent;
        private Grid buttonGrid;
        private StyledButton cancel;
        private StyledButton accept;

        public new GeneralTextViewModel ViewModel
        {
            get { return BindingContext as GeneralTextViewModel; }
            set { BindingContext = value; }
        }

        public GeneralTextPage()
        {
            // Building waits until here because the layout reads the view model, which arrives
            // only through the binding context. Setting ViewModel therefore triggers a fresh
            // rebuild.
            BindingContextChanged += (s, e) =>
            {
                CreateLayout();
            };
        }

        protected void CreateLayout()
        {
            // Leaves the existing content untouched when the context is cleared or is of another
            // type.
            if (this.ViewModel == null)
            {
                return;
            }

            // Rows are a fixed 20-unit top gap, the header sized to fit, the message area taking
            // all remaining height, and the buttons sized to fit.
            this.pageGrid = new Grid
            {
                BackgroundColor = Styling.PageBackgroundColor,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = new GridLength(20, GridUnitType.Absolute)},
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                },
            };

            this.header = new StyledLabel
            {
                FontSize = 22
            };
            this.header.SetBinding(Label.TextProperty, nameof(this.ViewModel.Header));
            this.header.HorizontalOptions = LayoutOptions.Center;
            this.pageGrid.Children.Add(this.header, 0, 1);

            this.messageScroll = new ScrollView();
            this.messageScroll.HorizontalOptions = LayoutOptions.FillAndExpand;
            this.messageScroll.Padding = new Thickness(10, 0, 10, 0);

            this.messageContent = new StackLayout() { Orientation = StackOrientation.Vertical };
            this.messageContent.Spacing = 0;
            // Messages is enumerated once, so later changes to it are not shown until the binding
            // context changes again. With three messages, the labels get the AutomationIds
            // GeneralTextPageMessage_0 through GeneralTextPageMessage_2.
            var msgs = this.ViewModel.Messages.ToArray();
            for (var i = 0; i < msgs.Length; i++)
            {
                var label = new StyledLabel();
                label.Text = msgs[i];
                label.AutomationId = $"{Ids.GeneralTextPageMessage}_{i}";
                this.messageContent.Children.Add(label);
            }
            this.messageScroll.Content = this.messageContent;

            this.pageGrid.Children.Add(this.messageScroll, 0, 2);

            buttonGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                }
            };

            cancel = this.CreateBackButton(ViewModel.CancelClick, nameof(ViewModel.CancelButtonText));
            cancel.SetBinding(Button.TextProperty, nameof(ViewModel.CancelButtonText));

            // With an accept action, the two buttons split the row half and half. Without one,
            // cancel spans both columns (column 0 to 2, row 0 to 1) and fills the width.
            if (this.ViewModel.AcceptClick != null)
            {
                this.buttonGrid.Children.Add(cancel, 0, 0);

                accept = this.CreateNextButton(ViewModel.AcceptClick, nameof(ViewModel.AcceptButtonText));
                accept.SetBinding(Button.TextProperty, nameof(ViewModel.AcceptButtonText));
                this.buttonGrid.Children.Add(accept, 1, 0);
            }
            else
            {
                this.buttonGrid.Children.Add(cancel, 0, 2, 0, 1);
            }

            this.pageGrid.Children.Add(this.buttonGrid, 0, 3);

            this.Content = this.pageGrid;
        }

        public class Ids
        {
            /// <summary>
            /// The field holds its own name, so it serves as the prefix for the message
            /// AutomationIds.
            /// </summary>
            public static string GeneralTextPageMessage = nameof(GeneralTextPageMessage);
        }
    }
}
