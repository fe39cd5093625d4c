namespace PelmeRia
{
    /// <summary>
    /// Reader layout / display from II
    /// </summary>
    public enum ScreenKeypadModels
    {
        /// <summary>
        /// The value 9 means Custom. Values 5 to 8 are unused.
        /// </summary>
        Horizontal_TA   = 0,
        Numeric         = 1,
        Vertical        = 2,
        Vertical_TA     = 3,
        Horizontal      = 4,
        Custom          = 9,
    }
}
