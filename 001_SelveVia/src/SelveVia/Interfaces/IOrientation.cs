/*
 * Switches the screen orientation to landscape or portrait on request.
 */
namespace SelveVia.Interfaces
{
    public interface IOrientation
    {
        void SetLandscape();
        void SetPortrait();
    }
}
