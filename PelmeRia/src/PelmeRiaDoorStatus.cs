namespace PelmeRia
{
    /// <summary>
    /// Types for door statuss
    /// </summary>
    public enum PelmeRiaDoorStatus
    {
        /// <summary>
        /// OPEN is 0, so a default-initialized status reads as open.
        /// </summary>
        OPEN = 0,
        CLOSED = 1,
        UNKNOWN = 2,
        Open = OPEN,
        OPENED = OPEN,
        Closed = CLOSED,
        JT_UNKNOWN = UNKNOWN,
        STATUS_ERROR = 3
    }
}
