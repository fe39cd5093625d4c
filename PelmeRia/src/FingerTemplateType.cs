namespace PelmeRia
{
    /// <summary>
    /// Define kind of a finger print template
    /// </summary>
    public enum FingerTemplateType
    {
        /// <summary>
        /// The comments give template sizes in bits: 256, 384 and 1008.
        /// </summary>
        Undefined = 0,

        FingerprintsSweden = 1, // 256 Bit template Type
        Suprema            = 2,  // 384 Bit template Type
        ZKv10              = 3,   // 1008 Bit template Type
        None               = Undefined,
        ISO                = 4,
        JT_TEMPLATE_MORPHO = 5,
        Raw                = 6,
    }
}
