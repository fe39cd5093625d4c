/*
 * Channel combinations a device communicates over, numbered 0 to 11. RS485 is 0, so an unset field
 * reads as RS485.
 */
namespace PelmeRia
{
    public enum CnCommunicationType
    {
        RS485 = 0,
        USB = 1,
        RS485NET = 2,
        RS485BT = 3,
        RS485868 = 4,
        WiFiUSB = 5,
        BTWiFi = 6,
        BTNET = 7,
        RS485NETUSB = 8,
        RS485NETWIFI = 9,
        RS485NETBT = 10,
        RS485NETBTWiFi = 11
    }
}
