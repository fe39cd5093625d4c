namespace PelmeRia
{
    // EVENT SOURCE
    /// <summary>
    /// Defines the origin of the current move which provoked an Event.
    /// </summary>
    public enum EventSource
    {
        /// <summary>
        /// Value 2 is unused, so a raw 2 has no name.
        /// </summary>
        Hardware =0 ,   // Access event on a reader or other element, including terminals and spiders
        Web      =1,     // Manual or scheduled definitions done in the web application.
        Mobile   =3 ,
        Manual          = 4,    // Manual initiated actions
        LocationTag     = 5,    // Generated using a location card/controller
        MobileNFC       = 6,    // Generated on NFC reader
    }
}
