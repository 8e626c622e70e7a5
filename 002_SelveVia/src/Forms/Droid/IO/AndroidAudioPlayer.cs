/*
 * Plays a sound file bundled in the app's assets through Android's MediaPlayer and reports the
 * outcome as a GeneralResponse. The asset is opened as a file descriptor and handed to a new
 * player. The player is prepared asynchronously, so playback starts from the Prepared callback and
 * not on the calling thread.
 */
using System;
using Android.App;
using Android.Content.Res;
using Android.Media;
using SelveVia.ErrorHandling;
using SelveVia.Forms.BackgroundService.Droid;
using SelveVia.Interfaces;

namespace SelveVia.Forms.Droid.IO
{
    public class AndroidAudioPlayer : IAudioPlayer
    {
        private MediaPlayer player = null;

        public GeneralResponse PlaySound(string fileName)
        {
            // Starts as success. Only an exception thrown while opening or setting up the player
            // turns it into a failure carrying the exception message.
            GeneralResponse response = GeneralResponse.SuccessfulResponse;

            try
            {
                #region
                using (AssetFileDescriptor fd = Application.Context.Assets.OpenFd(fileName))
                {
                    // A new player is created for each sound, replacing any earlier one, and is
                    // released and cleared when a sound completes.
                    player?.Release();
                    player = new MediaPlayer();

                    player.Prepared += (s, e) => { player.Start(); };
                    player.Completion += (s, e) => {
                        player?.Release();
                        player = null;
                    };
                    player.SetDataSource(fd.FileDescriptor, fd.StartOffset, fd.Length);
                    // Returns before the sound is ready. Errors raised later, during preparation
                    // or playback, are not reflected in the returned response.
                    player.PrepareAsync();
                }
                #endregion
            }
            catch (Exception e)
            {
                response.Succeeded = false;
                response.Message = e.Message;
            }

            return response;
        }
    }
}
