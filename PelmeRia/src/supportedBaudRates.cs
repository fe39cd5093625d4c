/// <summary>
/// The baud rate at which the port is operating.
/// </summary>
namespace PelmeRia
{
    /// <summary>
    /// Each value equals its rate in bits per second, so it can be cast straight to an int.
    /// </summary>
    public enum supportedBaudRates
    {
        B1200 = 1200,
        B2400 = 2400,
        B4800 = 4800,
        B9600 = 9600,
        B19200 = 19200,
        B38400 = 38400,
        B57600 = 57600,
        B115200 = 115200,
        B230400 = 230400
    }
}
