namespace PelmeRia
{
    public enum ProtocolCardApplication
    {
        /// <summary>
        /// The values are fixed identifiers and are not sequential.
        /// </summary>
        Undefined   = 0x00,
        PRO3        = 0x40C,
        OSS         = 0xF561E0
    }
}
