/*
 * Which quantity is entered; Neither is 0, so an unset field reads as Neither.
 */
namespace SelveVia.Models
{
    public enum EnterVolumeOrGaugeHeight
    {
        Neither = 0,
        GaugeHeight = 1,
        EnterVolume = 2
    }
}
