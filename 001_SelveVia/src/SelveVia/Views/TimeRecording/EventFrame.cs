/*
 * Builds a tappable rounded card that stacks a time label above an event-name label and can carry
 * a RecordedTimedEvent for callers. The constructor builds the layout once: it styles the frame
 * itself, attaches a tap recognizer and adds the labels. CanEditTime controls both whether taps
 * raise Clicked and which editable or disabled colors are applied. UpdateColors writes to
 * timeLabel, so it must only run after the labels have been created.
 */
using System;

using SelveVia.Forms;
using SelveVia.Forms.Views;
using SelveVia.Models;

using Xamarin.Forms;

namespace SelveVia.Views.TimeRecording
{
    public class EventFrame : Frame
    {
        private StyledLabel timeLabel;
        private StyledLabel eventNameLabel;

        private bool canEditTime;

        public string TimeText
        {
            get => timeLabel.Text;
            set => timeLabel.Text = value;
        }

        public string EventText
        {
            get => eventNameLabel.Text;
            set => eventNameLabel.Text = value;
        }

        public RecordedTimedEvent BackingObject { get; set; }

        public bool CanEditTime
        {
            get => canEditTime;
            set
            {
                // Recolors only when the value actually changes, so assigning the same value does
                // nothing.
                if (canEditTime != value)
                {
                    canEditTime = value;
                    UpdateColors();
                }
            }
        }

        public event EventHandler Clicked;

        public EventFrame()
        {
            CreateLayout();
        }

        private void CreateLayout()
        {
            // StyleAndCreateFrames returns this, so outerFrame is this EventFrame and the stack
            // becomes its own Content.
            var outerFrame = StyleAndCreateFrames();

            var sl = new StackLayout
            {
                Spacing = 0
            };
            outerFrame.Content = sl;

            var time = CreateTimeLabel();
            sl.Children.Add(time);

            var eventName = CreateEventNameLabel();
            sl.Children.Add(eventName);

            // Called last because it sets timeLabel.TextColor. With CanEditTime still false, the
            // card starts in the disabled colors.
            UpdateColors();
        }

        private View CreateTimeLabel()
        {
            timeLabel = new StyledLabel
            {
                Text = "Time"
            };
            return timeLabel;
        }

        private View CreateEventNameLabel()
        {
            eventNameLabel = new StyledLabel
            {
                Text = "Event Name"
            };
            return eventNameLabel;
        }

        private Frame StyleAndCreateFrames()
        {
            CornerRadius = 8;
            Margin = new Thickness(0, 0, 2, 0);
            Padding = new Thickness(0);
            VerticalOptions = LayoutOptions.End;
            HorizontalOptions = LayoutOptions.Fill;

            var frameTapped = new TapGestureRecognizer();
            // Taps are ignored while CanEditTime is false. Clicked is raised with null event args.
            frameTapped.Tapped += (not, used) =>
            {
                if (CanEditTime)
                    Clicked?.Invoke(this, null);
            };
            GestureRecognizers.Add(frameTapped);

            return this;
        }

        /// <summary>
        /// Only the frame background and the time label change color; the event-name label keeps
        /// its styled default.
        /// </summary>
        private void UpdateColors()
        {
            if (CanEditTime)
            {
                BackgroundColor = Styling.EditableFieldLinkBackgroundColor;
                timeLabel.TextColor = Styling.EnabledEntryAndPickerTextColor;
            }
            else
            {
                BackgroundColor = Styling.DisabledEntryAndPickerBackgroundColor;
                timeLabel.TextColor = Styling.DisabledEntryAndPickerTextColor;
            }
        }
    }
}
