/*
 * Styled button that adds two features to the normal button. Clicks can run async ClickedAsync
 * handlers, one run at a time. With SupportsHoldRepeatClick set, holding the button fires
 * RepeatClick repeatedly. The press handler starts a timer and the release handler disposes it, so
 * repeats stop when the finger lifts.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Xamarin.Forms;

namespace SelveVia.Forms.Views
{
    public class StyledButton : Button
    {
        private SemaphoreSlim semaphore = new SemaphoreSlim(1,1);
        public bool DisableAfterOneClick {get;set;}

        public StyledButton()
        {
            BackgroundColor = Styling.ButtonBackground;
            TextColor = Styling.ButtonTextColor;
            HorizontalOptions = LayoutOptions.FillAndExpand;

            Clicked += HandleClickedInternal;
            Pressed += HandlePressed;
            Released += HandleReleased;

            HeightRequest = 40;
        }

        private void HandlePressed(object sender, EventArgs e)
        {
            if (SupportsHoldRepeatClick)
            {
                timer = new System.Timers.Timer();
                timerIntervals = 0; 
                timer.Elapsed += HandleTimerElapsed;
                timer.Interval = 80;
                timer.Enabled = true;

                timer.Start();

                RepeatClick?.Invoke(this, null);
            }
        }

        private void HandleTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // The timer ticks every 80 ms and the first eight ticks are skipped. Repeats therefore
            // begin at the ninth tick, about 720 ms after the first press. Elapsed runs on a
            // thread-pool thread, so RepeatClick handlers may run off the UI thread.
            timerIntervals++; 

            if (timerIntervals > 8)
            {
                RepeatClick?.Invoke(this, null);
            }
        }

        private void HandleReleased(object sender, EventArgs e)
        {
            if (timer != null)
            {
                timer.Dispose();
                timer = null; 
            }
        }


        public event EventHandler RepeatClick;
        public bool SupportsHoldRepeatClick { get; set; }
        public event Func<Task> ClickedAsync;

        private int timerIntervals;  
        private System.Timers.Timer timer;

        private async void HandleClickedInternal(object sender, EventArgs e)
        {
            if(DisableAfterOneClick)
            {
                // Nothing in this class turns the button back on.
                IsEnabled = false; 
            }

            if (ClickedAsync != null)
            {
                // A zero timeout returns false at once if an earlier ClickedAsync run still holds
                // the semaphore. Taps during a running handler are dropped, not queued.
                if(await semaphore.WaitAsync(0))
                {
                    try
                    {                    
                        await ClickedAsync();
                    }
                    finally
                    {
                        semaphore.Release(1);
                    }
                }
            }
        }

        /// <summary>
        /// This raises Clicked the same way a tap does, so it goes through HandleClickedInternal.
        /// </summary>
        public void SendClicked() => ((IButtonController)this).SendClicked();
    }
}
