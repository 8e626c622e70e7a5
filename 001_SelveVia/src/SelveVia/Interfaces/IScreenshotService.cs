/*
 * Captures the screen and returns it as a byte array.
 */
namespace SelveVia.Interfaces
{
    public interface IScreenShotService
    {
        byte[] Capture();
    }
}
