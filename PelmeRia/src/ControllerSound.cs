namespace PelmeRia
{
    /// <summary>
    /// Sound that the controller can make
    /// </summary>
    public enum ControllerSound
    {
        // Terminal and Spider Sounds
        None = 0,
        /// <summary>
        /// Values 1 and 2 serve both kinds, 3 to 5 serve terminals only, and 6 to 8 serve Spiders
        /// only.
        /// </summary>
        Error = 1,
        Ok = 2,

        // Terminal Sounds
        Click = 3,
        Ring = 4,
        Warning = 5,

        // Spider Sounds
        Alarm = 6,
        Beep = 7,
        Ok3x = 8,
    }
}
