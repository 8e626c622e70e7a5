/*
 * Builds a collapsible timer panel. Its header row holds a theme-dependent icon, the current time
 * and an "X" marker. Below it are a "newly added" line and a hidden, scrollable list of recorded
 * events. Tapping the panel toggles the list, and Expand and Collapse set it directly. Instead of
 * using bindings, it listens to the TimerViewModel's PropertyChanged and pushes values into its
 * labels. It rebuilds the event list whenever RecordedTimes or CanEditTimes changes. Tapping an
 * event row raises EventClicked with that event when editing is allowed.
 */
namespace SelveVia.Views.TimeRecording
{
    using System;
    using System.ComponentModel;
    using Content;
    using Enums;
    using Forms;
    using Forms.Views;
    using Interfaces;
    using Managers;
    using Models;
    using ViewModels;
    using Xamarin.Forms;
    using Container = SelveVia.Container;

    public class TimeCollapsibleFrame : Frame
    {
        /// <summary>
        /// These fields are created by CreateLayout during construction, so the handlers below can
        /// use them without null checks.
        /// </summary>
        private StyledLabel currentTimeLabel;
        private StyledLabel newlyAddedLabel;
        private StyledLabel xLabel;
        private ScrollView eventScrollView;
        private StackLayout eventStackLayout;

        /// <summary>
        /// Assigned by the host and called with the tapped event.
        /// </summary>
        public Action<RecordedTimedEvent> EventClicked;

        private TimerViewModel ViewModel
        {
            get { return BindingContext as TimerViewModel; }
        }

        public TimeCollapsibleFrame()
        {
            this.CreateLayout();
        }

        private void CreateLayout()
        {
            Frame outerFrame = this.StyleAndCreateFrames();
            StackLayout content = new StackLayout();
            outerFrame.Content = content;
            View timeRow = this.CreateTimeRow();
            content.Children.Add(timeRow);
            View newlyAddedRow = this.CreateNewlyAddedRow();
            content.Children.Add(newlyAddedRow);
            View scrollableStack = this.CreateScrollableStack();
            content.Children.Add(scrollableStack);
        }

        private Frame StyleAndCreateFrames()
        {
            // The outer frame draws the border in the inverted colour. The inner frame's 1-unit
            // margin lets a 1-unit edge of that colour show around it.
            CornerRadius = 8;
            Margin = new Thickness(2, 0, 0, 0);
            Padding = new Thickness(0);
            BackgroundColor = Styling.PageBackgroundColorInverted;
            VerticalOptions = LayoutOptions.End;
            HorizontalOptions = LayoutOptions.Start;
            TapGestureRecognizer tapRecognizer = new TapGestureRecognizer();
            tapRecognizer.Tapped += this.HandleFrameTapped;
            GestureRecognizers.Add(tapRecognizer);
            Frame innerFrame = new Frame();
            innerFrame.BackgroundColor = Styling.PageBackgroundColor;
            innerFrame.VerticalOptions = LayoutOptions.Fill;
            innerFrame.HorizontalOptions = LayoutOptions.Fill;
            innerFrame.Margin = new Thickness(1);
            innerFrame.Padding = 1;
            // Seven is the outer radius of 8 minus the 1-unit margin, which keeps the inner and
            // outer curves parallel.
            innerFrame.CornerRadius = 8 - 1;
            Content = innerFrame;
            return innerFrame;
        }

        private void HandleFrameTapped(object sender, EventArgs e)
        {
            // The tap recognizer sits on the whole panel, so a tap anywhere toggles the list. The
            // X marker follows the list's visibility.
            this.eventScrollView.IsVisible = !this.eventScrollView.IsVisible;
            this.xLabel.IsVisible = eventScrollView.IsVisible;
        }

        private View CreateTimeRow()
        {
            Grid grid = new Grid()
            {
                HorizontalOptions = LayoutOptions.Fill,
            };
            grid.AddColumn(GridLength.Auto);
            grid.AddColumn(GridLength.Star);
            grid.AddColumn(GridLength.Auto);
            Image icon = new Image();
            // The icon follows the current theme. Any theme other than Light or Dark leaves the
            // image source unset.
            if (Container.Get<IAppOptionsManager>().CurrentAppTheme == AppTheme.Light)
            {
                icon.Source = Container.Get<ContentManager>().LoadGlobal("timer.png");
            }
            else if (Container.Get<IAppOptionsManager>().CurrentAppTheme == AppTheme.Dark)
            {
                icon.Source = Container.Get<ContentManager>().LoadGlobal("timer_darktheme.png");
            }

            grid.Children.Add(icon);

            this.currentTimeLabel = new StyledLabel();
            this.currentTimeLabel.VerticalOptions = LayoutOptions.Center;
            grid.Children.Add(this.currentTimeLabel, 1, 0);

            this.xLabel = new StyledLabel();
            this.xLabel.Text = "X";
            this.xLabel.FontSize = 28;
            this.xLabel.IsVisible = false;
            this.xLabel.Margin = new Thickness(0, 0, 8, 0);
            grid.Children.Add(this.xLabel, 2, 0);
            grid.HeightRequest = 38;
            return grid;
        }

        private View CreateNewlyAddedRow()
        {
            this.newlyAddedLabel = new StyledLabel();
            return this.newlyAddedLabel;
        }

        private View CreateScrollableStack()
        {
            this.eventScrollView = new ScrollView();
            // The list starts hidden, which matches the X marker starting hidden.
            this.eventScrollView.IsVisible = false;
            this.eventStackLayout = new StackLayout();
            this.eventScrollView.Content = this.eventStackLayout;
            return this.eventScrollView;
        }

        /// <summary>
        /// Expand only changes the panel when it is collapsed, so repeated calls have no further
        /// effect. Collapse works the same way in reverse.
        /// </summary>
        public void Expand()
        {
            if (!eventScrollView.IsVisible)
            {
                eventScrollView.IsVisible = true;
                xLabel.IsVisible = true;
            }
        }

        public void Collapse()
        {
            if (eventScrollView.IsVisible)
            {
                eventScrollView.IsVisible = false;
                xLabel.IsVisible = false;
            }
        }

        protected override void OnBindingContextChanged()
        {
            // The three calls below replay the current values, so the labels and list are filled
            // as soon as a view model arrives. CanEditTimes is not replayed because the list
            // rebuild reads it anyway.
            if (this.ViewModel != null)
            {
                this.ViewModel.PropertyChanged += this.HandlePropertyChanged;
                this.HandlePropertyChanged(nameof(ViewModel.TimeLabelText));
                this.HandlePropertyChanged(nameof(ViewModel.RecentlyUpdatedDisplay));
                this.HandlePropertyChanged(nameof(ViewModel.RecordedTimes));
            }
        }

        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;
            this.HandlePropertyChanged(propertyName);
        }

        /// <summary>
        /// Property names not listed here are ignored.
        /// </summary>
        private void HandlePropertyChanged(string propertyName)
        {
            switch (propertyName)
            {
                case nameof(ViewModel.TimeLabelText):
                    this.currentTimeLabel.Text = ViewModel.TimeLabelText;
                    break;
                case nameof(ViewModel.RecentlyUpdatedDisplay):
                    // The line is hidden when the text is null or empty, so no blank row takes up
                    // space.
                    this.newlyAddedLabel.IsVisible = !ViewModel.RecentlyUpdatedDisplay.IsNullOrEmpty();
                    this.newlyAddedLabel.Text = ViewModel.RecentlyUpdatedDisplay;
                    break;
                case nameof(ViewModel.RecordedTimes):
                // Each row copies CanEditTimes when it is created, so a change to that flag also
                // needs a full rebuild.
                case nameof(ViewModel.CanEditTimes):
                    this.RefreshDisplayedEvents();
                    break;
            }
        }

        private void RefreshDisplayedEvents()
        {
            // Each rebuild discards all rows and creates fresh EventFrames, one per recorded
            // event, in list order.
            this.eventStackLayout.Children.Clear();
            for (int i = 0; i < this.ViewModel.RecordedTimes.Count; i++)
            {
                RecordedTimedEvent recordedEvent = this.ViewModel.RecordedTimes[i];
                EventFrame frame = new EventFrame();
                frame.BackingObject = recordedEvent;
                frame.TimeText = this.ViewModel.GetTimeInfoString(recordedEvent);
                frame.EventText = recordedEvent.EventType.ToFriendlyName();
                frame.Clicked += this.HandleEventClicked;
                frame.CanEditTime = this.ViewModel.CanEditTimes;
                this.eventStackLayout.Children.Add(frame);
            }
        }

        private void HandleEventClicked(object sender, EventArgs e)
        {
            // Clicks are ignored while editing is disabled. The sender is the EventFrame that was
            // tapped, and its BackingObject is the event passed on.
            if (ViewModel.CanEditTimes)
            {
                RecordedTimedEvent recordedEvent = (sender as EventFrame).BackingObject;
                this.EventClicked?.Invoke(recordedEvent);
            }
        }
    }
}
