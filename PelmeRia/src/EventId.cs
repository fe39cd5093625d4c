namespace PelmeRia
{
    /// <summary>
    /// Defines the move type of the access to doors.
    /// </summary>
    public enum EventId
    {
        /// <summary>
        /// Values 1 to 3 match ReaderDirection, so a direction can be cast to an event.
        /// </summary>
        Undefined =  0,

        Entry =  1,
        Exit  =  2,
        Pass  =  3,

        /// <summary>
        /// Values 16 and 17 lie outside the direction range.
        /// </summary>
        CardX = 16,  // Move type when receiving a card_X

        Break = 17,     // Added here for compatibility with JIdentifyProcess
        CARD_ACCESS = 18,
        FINGERPRINT_ACCESS = 19,
    }
}
