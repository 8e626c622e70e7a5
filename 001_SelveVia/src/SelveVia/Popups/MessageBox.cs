/*
 * Shows a scrollable message with Cancel and Ok buttons and reports the user's choice through both
 * plain and task-returning events. Each button feeds two handlers: a sync one raising OkClick or
 * CancelClick, and an async one awaiting OkClickAsync or CancelClickAsync. Clicking the background
 * counts as a cancel. One flag makes CancelClick fire at most once and stops OkClick after a
 * cancel, but the async events are not checked against it.
 */
using Rg.Plugins.Popup.Services;
using SelveVia.Forms.Views;
using SelveVia.Managers;
using Xamarin.Forms;
using SelveVia.Content;
using SelveVia.ErrorHandling;
using System;
using System.Threading.Tasks;
using System.Timers;
using SelveVia.Interfaces;

namespace SelveVia.Popups
{
    public class MessageBox : ContentAndButtonPopupBase
    {
        public class Ids
        {
            public const string Message = "Message";
        }

        #region Fields and simple properties

        StyledLabel label;
        StyledButton okButton;
        StyledButton cancelButton;

        /// <summary>
        /// Set only by HandleCancelClicked; an Ok click never sets it, so OkClick can fire
        /// repeatedly until a cancel happens.
        /// </summary>
        bool haveAnyButtonsBeenClicked;

        #endregion

        #region Properties

        public string Text
        {
            get
            {
                return label.Text;
            }
            set
            {
                label.Text = value;
            }
        }

        public string OkButtonText
        {
            get
            {
                return okButton.Text;
            }
            set
            {
                okButton.Text = value;
            }
        }

        /// <summary>
        /// Hiding the cancel button moves Ok into column 0 spanning both columns so it fills the
        /// row; setting true only changes visibility and leaves Ok where it is.
        /// </summary>
        public bool IsCancelButtonVisible
        {
            get
            {
                return this.cancelButton.IsVisible;
            }
            set
            {
                this.cancelButton.IsVisible = value;
                if (!value)
                {
                    this.okButton.SetValue(Grid.ColumnProperty, 0);
                    this.okButton.SetValue(Grid.ColumnSpanProperty, 2);
                }
            }
        }

        public string CancelButtonText
        {
            get
            {
                return cancelButton.Text;
            }
            set
            {
                cancelButton.Text = value;
            }
        }

        #endregion

        #region Events

        public event Action OkClick;
        public event Action CancelClick;
        public event Func<Task> OkClickAsync;
        public event Func<Task> CancelClickAsync;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public MessageBox()
        {
            // Routes background clicks into the same cancel path as the Cancel button.
            this.BackgroundClicked += HandleBackgroundClicked;
        }

        #region Child creation methods

        protected override View CreateContentRow()
        {
            // The label sits in a scroll view so long messages scroll inside the content row
            // instead of pushing the buttons out of the frame.
            var scrollView = new ScrollView();

            label = new StyledLabel();
            label.Text = "Set the Text property...";
            label.Margin = new Thickness(10);
            label.AutomationId = Ids.Message;

            scrollView.Content = label;

            return scrollView;
        }

        protected override View CreateButtonRow()
        {
            Grid buttonsGrid = new Grid();
            buttonsGrid.ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition{ Width = GridLength.Star},
                new ColumnDefinition{ Width = GridLength.Star}
            };

            this.cancelButton = new StyledButton();
            cancelButton.Text = "Cancel";
            cancelButton.BackgroundColor = Color.Transparent;
            cancelButton.Clicked += this.HandleCancelClicked;
            cancelButton.ClickedAsync += async () =>
            {
                // The null check lets the button work when nobody has subscribed to
                // CancelClickAsync.
                if (this.CancelClickAsync != null)
                {
                    await CancelClickAsync();
                }
            };
            cancelButton.FontSize = Forms.Styling.LargeFontSize;

            buttonsGrid.Children.Add(cancelButton, 0, 0);

            // Ok sits in column 1, to the right of Cancel, and each takes half the width.
            this.okButton = new StyledButton();
            okButton.Text = "Ok";
            okButton.BackgroundColor = Color.Transparent;
            okButton.Clicked += this.HandleOkClicked;
            okButton.ClickedAsync += async () =>
            {
                if (this.OkClickAsync != null)
                {
                    await OkClickAsync();
                }
            };
            okButton.FontSize = Forms.Styling.LargeFontSize;

            buttonsGrid.Children.Add(okButton, 1, 0);

            return buttonsGrid;
        }

        #endregion

        /// <summary>
        /// Handles the ok button being clicked. The ok event is only raised if no cancel has been handled yet.
        /// Note that we don't give the ok button the highest priority since someone could click on the box
        /// but outside the button; in this case the cancel event should take priority
        /// </summary>
        private void HandleOkClicked(object sender, EventArgs e)
        {
            if (!this.haveAnyButtonsBeenClicked)
            {
                this.OkClick?.Invoke();
            }
        }

        private void HandleBackgroundClicked(object sender, EventArgs e)
        {
            this.HandleCancelClicked(sender, e);
            // Unlike the button's async handler, this task is started without being awaited, and
            // it starts on every background click, not only the first.
            if (this.CancelClickAsync != null)
            {
                this.CancelClickAsync();
            }
        }

        /// <summary>
        /// Handles a cancel, raising the cancel event only the first time and marking that a button has been clicked.
        /// </summary>
        private void HandleCancelClicked(object sender, EventArgs e)
        {
            // For example, Cancel followed by a background click raises CancelClick once, and a
            // later Ok click raises no OkClick.
            if (!this.haveAnyButtonsBeenClicked)
            {
                this.haveAnyButtonsBeenClicked = true;
                this.CancelClick?.Invoke();
            }
        }
    }
}
