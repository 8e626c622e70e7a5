/*
 * Immutable value pairing a name with a decimal temperature. A default instance has a null name
 * and zero temperature.
 */
namespace IxleRia.ViewModels
{
    public struct TemperatureMeasurement
    {
        public TemperatureMeasurement(string name, decimal temperature)
        {
            Name = name;
            Temperature = temperature;
        }

        public string Name { get; private set; }
        public decimal Temperature { get; private set; }
    }
}
