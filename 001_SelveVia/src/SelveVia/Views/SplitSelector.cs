using System;
using System.Linq;

using SelveVia.Forms.Views;
using SelveVia.Managers;
using Xamarin.Forms;

namespace SelveVia.Views
{
    #region SplitSelector
    /// <summary>
    /// Split selector.
    /// </summary>
    public class SplitSelector : Grid
    {
        #region Events
        /// <summary>
        /// Occurs when the current ticket index changes.
        /// </summary>
        public event EventHandler CurrentIndexChanged;
        #endregion

        #region Fields
        /// <summary>
        /// The left button.
        /// </summary>
        StyledButton leftButton;

        /// <summary>
        /// The right button.
        /// </summary>
        StyledButton rightButton;

        /// <summary>
        /// The label.
        /// </summary>
        StyledLabel label;

		/// <summary>
		/// The number of tickets in split.
		/// </summary>
		int numberOfTicketsInSplit;

		/// <summary>
		/// The index of the current ticket.
		/// </summary>
		int currentTicketIndex;
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the number of tickets in split.
        /// </summary>
        /// <value>The number of tickets in split.</value>
        public int NumberOfTicketsInSplit
        {
			get
			{
				return this.numberOfTicketsInSplit;
			}
			set
			{
                // The buttons and the label are refreshed for the new count. CurrentTicketIndex is
                // left as it is.
                this.numberOfTicketsInSplit = value;
				this.RefreshUi();
			}
        }

        public int CurrentTicketIndex
        {
            get
            {
                return this.currentTicketIndex;
            }
            set
            {
                var oldIndex = this.currentTicketIndex;

                // The value is clamped to be at least 0. Repeated arrow taps at an end therefore
                // stop there instead of going negative.
                var newIndex = System.Math.Min(System.Math.Max(value,0), this.NumberOfTicketsInSplit);
                this.currentTicketIndex = newIndex;

    			// Only a real change triggers a refresh and the event. Setting the same index
    			// again, or an index clamped back to the old one, is silent.
    			if(oldIndex != this.currentTicketIndex)
    			{
                    this.RefreshUi();
                    this.CurrentIndexChanged?.Invoke(this, null);
    			}
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="T:SelveVia.Views.SplitSelector"/> class.
        /// </summary>
        public SplitSelector()
        {
            this.CreateLayout();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Creates the layout.
        /// </summary>
        private void CreateLayout()
        {
            this.AddColumn(GridLength.Auto);
            this.AddColumn(GridLength.Star);
            this.AddColumn(GridLength.Auto);

            this.AddRow(GridLength.Auto);
            this.AddRow(GridLength.Auto);

            this.leftButton = new StyledButton
            {
                Text = "<",
                WidthRequest = 40
            };
            this.leftButton.Clicked += (not, used) => 
            {
                this.CurrentTicketIndex--;
            };
            this.Children.Add(this.leftButton, 0, 0);

            this.label = new StyledLabel
            {
                Text = "1",
                FontSize = 24,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            this.Children.Add(this.label, 1, 0);

            this.rightButton = new StyledButton
            {
                Text = ">",
                WidthRequest = 40
            };
            this.rightButton.Clicked += (not, used) => 
            {
                this.CurrentTicketIndex++;
            };
            this.Children.Add(this.rightButton, 2, 0);

            var l = new StyledLabel
            {
                FontSize = 10,
                Text = Strings.Get("T_TapArrowToViewSplit_SharedTicketDetails"),
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            // The hint sits on the second row and spans all three columns, centred under the
            // arrows and counter.
            this.Children.Add(l, 0, 1);
            Grid.SetColumnSpan(l, 3);

            // This runs once the buttons and label exist, so the initial state (index 0) is drawn
            // before any property is set.
            this.RefreshUi();
        }

        /// <summary>
        /// Refreshs the user interface.
        /// </summary>
        private void RefreshUi()
        {
            // The arrows are enabled from the index and count. For example, index 0 of 3 disables
            // left, enables right, and shows "1/3".
            this.leftButton.IsEnabled = this.CurrentTicketIndex > 0;
            this.rightButton.IsEnabled = this.CurrentTicketIndex < this.NumberOfTicketsInSplit - 1;

            // The index is zero-based, so one is added for display: index 2 of 3 shows "3/3".
            this.label.Text = String.Format("{0}/{1}", this.CurrentTicketIndex + 1, this.NumberOfTicketsInSplit);
        }
        #endregion
    }
    #endregion
}
