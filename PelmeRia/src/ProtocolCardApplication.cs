namespace PelmeRia
{
    public enum ProtocolCardApplication
    {
        /// <summary>
        /// The values are fixed identifiers and are not sequential.
        /// </summary>
        Undefined   = 0x00,
        PRO3        = 0x40C,
        OSS         = 0xF561E0,
        /// <summary>
        /// The card's own application is the PRO3 one and the system security application the
        /// OSS one; Init and SetupPlus have identifiers of their own.
        /// </summary>
        FentevoCard     = PRO3,
        SystemSecurity  = OSS,
        Init            = 0x01,
        SetupPlus       = 0x02,
        Unknown         = Undefined
    }
}
