using SelveVia.ErrorHandling;
using Xamarin.Forms;

namespace SelveVia.Interfaces
{
    /// <summary>
    /// Used for playing application sounds in cases where the operating system isn't forcing a notification sound
    /// and a specific sound needs to be played.
    ///
    /// The application must have atleast 1 sound file with the specified name included compiled into it for sound
    /// to be played through this interface.
    /// </summary>
    public interface IAudioPlayer
    {
        /// <summary>
        /// Plays the named sound file bundled with the app; the outcome is reported through the
        /// response rather than an exception.
        /// </summary>
        GeneralResponse PlaySound(string fileName);
    }
}
