namespace PelmeRia
{
    /// <summary>
    /// Defines the Controller Kind of Fentevo Device
    /// </summary>
    public enum ControllerKind
    {
        /// <summary>
        /// Spider is 0, so a default-initialized value reads as Spider, not Terminal.
        /// </summary>
        Spider = 0,
        Terminal = 1,
        Controller = 2,
        ControllerReader = 3,
    }
}
