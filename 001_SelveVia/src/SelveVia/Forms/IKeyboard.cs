/*
 * Hides the on-screen keyboard through one parameterless call.
 */
namespace SelveVia.Forms
{
    public interface IKeyboard
    {
        void HideKeyboard();
    }
}
