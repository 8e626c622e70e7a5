/*
 * Chooses tank or meter; Tank is 0, so an unset field reads as Tank.
 */
namespace SelveVia.Models
{
    public enum TankOrMeter
    {
        Tank = 0,
        Meter = 1,
    }
}
