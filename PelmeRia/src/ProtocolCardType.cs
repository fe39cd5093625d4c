/*
 * Card technology codes 1 to 5. Unknown aliases Undefined at 0xFF.
 */
namespace PelmeRia
{
    public enum ProtocolCardType
    {
        MifareClassic = 0x01,
        Desfire = 0x05,
        Undefined = 0xFF,
        Dallas = 0x02,
        In30 = 0x03,
        OSS = 0x04,
        Unknown = Undefined
    }
}
