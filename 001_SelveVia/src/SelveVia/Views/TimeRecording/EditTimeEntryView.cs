/*
 * Builds a vertical form that edits one recorded time entry. It shows a fixed title, a time picker
 * bound to TimeOfDay, a day label that can be hidden, the event text, and Cancel and OK buttons.
 * The bindings expect the BindingContext to be a RecordedTimeEditViewModel. The host supplies
 * OkClicked and CancelClicked as async callbacks. OK first runs the view model's validation and
 * calls OkClicked only when validation succeeds. Otherwise it shows the message in a popup.
 */
namespace SelveVia.Views.TimeRecording
{
    using System;
    using System.Threading.Tasks;
    using Forms;
    using Interfaces;
    using Managers;
    using SelveVia.ErrorHandling;
    using SelveVia.Forms.Views;
    using ViewModels;
    using Xamarin.Forms;

    public class EditTimeEntryView : StackLayout
    {
        /// <summary>
        /// Public delegate fields that the host assigns. If one is null, its button only does the
        /// local work, which for Cancel is nothing at all.
        /// </summary>
        public Func<Task> OkClicked;
        public Func<Task> CancelClicked;
        public RecordedTimeEditViewModel ViewModel
        {
            // This is null when the binding context is unset or of another type. HandleOkClicked
            // dereferences it, so a matching context must be set before OK is tapped.
            get { return BindingContext as RecordedTimeEditViewModel; }
        }

        public EditTimeEntryView()
        {
            this.CreateLayout();
        }

        private void CreateLayout()
        {
            // The order of the Children.Add calls fixes the top-to-bottom order of the rows.
            StyledLabel topLabel = CreateTopLabel();
            Children.Add(topLabel);
            View timeGrid = this.CreateTimeGrid();
            Children.Add(timeGrid);
            View dayLabel = this.CreateDayLabel();
            Children.Add(dayLabel);
            View eventUi = CreateEventUi();
            Children.Add(eventUi);
            View buttonGrid = CreateButtonGrid();
            Children.Add(buttonGrid);
        }

        private View CreateDayLabel()
        {
            StyledLabel dayLabel = new StyledLabel();
            dayLabel.SetBinding(Label.TextProperty, "DayLabelText");
            dayLabel.SetBinding(VisualElement.IsVisibleProperty, "IsDayLabelVisible");
            return dayLabel;
        }

        private static StyledLabel CreateTopLabel()
        {
            return new StyledLabel
            {
                Text = Strings.Get("T_EditTimeEntry_TimedEvent"),
                HorizontalOptions = LayoutOptions.Center,
            };
        }

        private View CreateTimeGrid()
        {
            Grid timeGrid = new Grid();
            // The Auto column fits the label, and the Star column gives the picker the rest of the
            // width.
            timeGrid.AddColumn(GridLength.Auto);
            timeGrid.AddColumn(GridLength.Star);
            StyledLabel timeLabel = new StyledLabel();
            timeLabel.Text = Strings.Get("T_Time_TimedEdit");
            timeLabel.VerticalOptions = LayoutOptions.Center;
            timeGrid.Children.Add(timeLabel);
            ExtendedTimePicker picker = new ExtendedTimePicker();
            picker.SetBinding(TimePicker.TimeProperty, "TimeOfDay");
            timeGrid.Children.Add(picker, 1, 0);
            return timeGrid;
        }

        private View CreateEventUi()
        {
            StyledLabel eventLabel = new StyledLabel();
            eventLabel.SetBinding(Label.TextProperty, "TimedEventString");
            return eventLabel;
        }

        private View CreateButtonGrid()
        {
            Grid grid = new Grid();
            grid.AddColumn(GridLength.Star);
            grid.AddColumn(GridLength.Star);
            StyledButton cancel = new StyledButton();
            cancel.Text = Strings.Get("T_Cancel");
            // ClickedAsync handlers return a Task, which lets the button await the host's async
            // callbacks.
            cancel.ClickedAsync += this.HandleCancelClicked;
            grid.Children.Add(cancel);
            StyledButton ok = new StyledButton();
            ok.Text = Strings.Get("T_OK");
            ok.ClickedAsync += this.HandleOkClicked;
            grid.Children.Add(ok, 1, 0);
            return grid;
        }

        private async Task HandleCancelClicked()
        {
            if (this.CancelClicked != null)
            {
                await this.CancelClicked();
            }
        }

        private async Task HandleOkClicked()
        {
            // Validation runs before the callback, so the host only sees entries that pass.
            GeneralResponse response = this.ViewModel.Validate();
            if (!response.Succeeded)
            {
                // On failure, only the message popup appears and OkClicked is not called.
                await Container.Get<IPopup>().ShowMessage(response.Message, null);
                return;
            }

            if (this.OkClicked != null)
            {
                await this.OkClicked();
            }
        }
    }
}
