/*
 * Kind of host link. Serial is 0, so an unset field reads as Serial.
 */
namespace PelmeRia
{
    public enum CommType
    {
        Serial = 0,
        TcpIp = 1,
        USB = 2,
    }
}
