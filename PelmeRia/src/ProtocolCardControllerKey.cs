/*
 * Key slot numbers: current, old and default slots for PRO3 (0 to 2) and for OSS (3 to 5), plus
 * 0xFF for Unknown.
 */
namespace PelmeRia
{
    /// <summary>
    /// Selects keys in JZeroCardManager.controllerKeys
    /// </summary>
    public enum ProtocolCardControllerKey
    {
        PRO3Current     = 0x00,
        PRO3Old         = 0x01,
        PRO3Default     = 0x02,
        OSSCurrent      = 0x03,
        OSSOld          = 0x04,
        OSSDefault      = 0x05,
        /// <summary>
        /// These are aliases, not new slots: they index the same PRO3 entries.
        /// </summary>
        Key3PROCurrent  = PRO3Current,
        Key3PRODefault  = PRO3Default,
        Unknown         = 0xFF
    }
}
