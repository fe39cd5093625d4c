namespace PelmeRia
{
    public enum ScreenResoluton
    {
        /// <summary>
        /// None is -1, so the resolutions take 0 to 3 in declaration order. Mobile is fixed at 255.
        /// </summary>
        None = -1,

        R800x480,
        R480x272,
        R1024x600,
        R400x240,


        Mobile = 255,
        /// <summary>
        /// No screen, under the names the keypad code uses; Medium and HighLandscape are the
        /// 800x480 and 1024x600 screens.
        /// </summary>
        Undefined = None,
        undefined = None,
        Medium = R800x480,
        HighLandscape = R1024x600,
    }
}
