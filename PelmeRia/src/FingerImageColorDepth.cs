namespace PelmeRia
{
    /// <summary>
    /// Define the color depth of a fingerprint image
    /// </summary>
    public enum FingerImageColorDepth
    {
        /// <summary>
        /// Values 1 to 4 give depths of 1, 2, 4 and 8 bits.
        /// </summary>
        Undefined = 0,

        Grayscale1b = 1,
        Grayscale2b = 2,
        Grayscale4b = 3,
        Grayscale8b = 4
    }
}
