/*
 * System card codes occupy the top of the 16-bit range, 0xFFFC to 0xFFFF, while Standard is 0. The
 * names ending in Card are aliases of these values.
 */
namespace PelmeRia
{
    public enum ProtocolCardSystemCardType
    {
        Standard        = 0x0000,

        Dissassembly    = 0xFFFD,
        BatteryChange   = 0xFFFE,
        Service         = 0xFFFF,
        Invalid         = 0xFFFC,
        None            = Standard,
        ServiceCard     = Service,
        BatteryCard     = BatteryChange,
        ShutdownCard    = Dissassembly
    }
}
