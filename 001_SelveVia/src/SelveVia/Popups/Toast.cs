/*
 * Shows a short message near the bottom of the screen that can optionally block input and can
 * remove itself after a set time. SetTimeToRemove starts a stopwatch and a 300 ms polling timer.
 * Each tick compares the elapsed time with the duration and removes the toast once it has passed.
 * A static lock guards creating and disposing timers.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Timers;
using SelveVia.Forms;
using SelveVia.Forms.Views;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace SelveVia.Popups
{
    public class Toast : SelveViaPopupPageBase
    {
        #region Private Fields

        /// <summary>
        /// Static, so timer creation and disposal are serialized across every Toast instance.
        /// </summary>
        private static object timerLockObject = new object();

        private StyledLabel label;
        private Timer       timer;
        private Stopwatch   stopWatch;
        private TimeSpan    durationTimeSpan;
        private bool        blockUi;

        #endregion Private Fields

        #region Public Properties

        public string Text
        {
            get
            { return label.Text; }
            set
            { label.Text = value; }
        }


        /// <summary>
        /// When blocking, the page takes touches and dims the screen with 50% black. Otherwise it
        /// is input-transparent, so touches reach the page beneath, and the background is clear.
        /// </summary>
        public bool BlockUi
        {
            get
            { return blockUi; }
            set
            {
                blockUi = value;
                InputTransparent = !blockUi;
                if (!blockUi)
                {
                    BackgroundColor = Color.Transparent;
                }
                else
                {
                    BackgroundColor = new Color(0, 0, 0, .5);
                }
            }
        }

        #endregion Public Properties

        #region Constructors

        public Toast()
        {
            CreateLayout();
            // With MaxValue, the elapsed check never passes, so nothing is removed until
            // SetTimeToRemove is called.
            durationTimeSpan = TimeSpan.MaxValue;
            stopWatch        = new Stopwatch();
        }

        #endregion Constructors

        #region Private and Internal and Protected Methods

        private void CreateLayout()
        {
            // EndAndExpand places the frame toward the bottom of the screen.
            CreateFrame(LayoutOptions.EndAndExpand);

            label                        = new StyledLabel();
            label.Text                   = "Set the Text property...";
            label.HorizontalOptions      = LayoutOptions.CenterAndExpand;
            label.HorizontalTextAlignment = TextAlignment.Center;

            innerFrame.Content = label;

            SetColors();
            CloseWhenBackgroundIsClicked = false;
        }

        public override void SetColors()
        {
            base.SetColors();
            label.TextColor = Forms.Styling.LabelTextColor;
        }

        private void CreateTimer()
        {
            lock (timerLockObject)
            {
                timer          = new Timer();
                // Removal is checked every 300 ms, so it can lag the duration by up to one
                // interval. For example, a 2 s duration is first exceeded at the tick near 2.1 s.
                timer.Interval = 300;
                timer.Elapsed += HandleTimer;
                timer.Start();
            }
        }

        public void SetTimeToRemove(TimeSpan timeSpan)
        {
            CreateTimer();

            stopWatch?.Reset();
            stopWatch?.Start();

            durationTimeSpan = timeSpan;
        }

        private void HandleTimer(object sender, ElapsedEventArgs e)
        {
            // Runs on the timer's thread; when stopWatch is null, the lifted comparison is false.
            if (stopWatch?.Elapsed > durationTimeSpan)
            { RemoveSelf(); }
        }

        private async void RemoveSelf()
        {
            // Stops the timer first so later ticks do not try another removal.
            StopRemovalTimer();

            var popupNavigation = PopupNavigation.Instance;
            // The membership check skips removal when the toast has already left the popup stack.
            if (popupNavigation.PopupStack.Contains(this))
            {
                await popupNavigation.RemovePageAsync(this);
            }
        }

        public void StopRemovalTimer()
        {
            lock (timerLockObject)
            {
                if (timer != null)
                {
                    try
                    {
                        // Exceptions from stopping or disposing are swallowed, and the field is
                        // cleared either way, so a later call does nothing.
                        timer?.Stop();
                        timer?.Dispose();
                    }
                    catch (Exception)
                    {
                    }

                    timer = null;
                }
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true always consumes the back press. The toast closes itself only when it
            // is not blocking input.
            if (InputTransparent)
            {
                RemoveSelf();
            }

            return true;
        }

        #endregion Private and Internal and Protected Methods
    }
}
