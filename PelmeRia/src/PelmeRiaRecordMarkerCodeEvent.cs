namespace PelmeRia
{
    /// <summary>
    /// Event codes of an event record. A granted access is a passage, the same code as
    /// EventId.Pass.
    /// </summary>
    public enum PelmeRiaRecordMarkerCodeEvent
    {
        EventOnGranted = (int)EventId.Pass
    }
}
