/*
 * Valve and sensor categories numbered 0 to 3; TruckerValves is the default.
 */
namespace SelveVia.Dto
{
    public enum ValveCategory
    {
        TruckerValves = 0,
        ProducerValves = 1,
        NotATankSensor = 2,
        TankSensor = 3
    }
}
