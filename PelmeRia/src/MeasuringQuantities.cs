/*
 * Measured quantity codes numbered 30 to 35. Zero has no name.
 */
namespace PelmeRia
{
    public enum MeasuringQuantities
    {
        Temperature = 30,
        Humidity = 31,
        BoxTemperature = 32,
        Current = 33,
        Voltage = 34,
        GasLevel = 35
    }
}
