namespace PelmeRia
{
    /// <summary>
    /// Selects keys in JZeroCardManager.applicationKeys
    /// </summary>
    public enum ProtocolCardApplicationKey
    {
        /// <summary>
        /// An index into the application key set.
        /// </summary>
        Master = 0x00,
        OSS = 0x01,
        CPB = 0x02,
        ControlA = 0x03
    }
}
