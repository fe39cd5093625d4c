namespace PelmeRia
{
    /// <summary>
    /// Defines the Device Type of Fentevo Controller
    /// </summary>
    public enum ControllerDeviceType
    {
        /// <summary>
        /// The comment on each value says whether the controller or the host makes the access
        /// decision. Values run 0 to 13 with no gaps.
        /// </summary>
        StandAlone = 0,              // [The access decision is made by the controller • W/ or w/o connection with the host.
        WiegandSingleKey = 1,        // [The access decision is made by the controller.] + [A - Wiegand·SINGLE KEY - The reader sends the code (of 1 byte) of the key to the controller, which returns it to the host.
        WiegandKeysAfterEnter = 2,   // [The access decision is made by the controller.] + [B - Wiegand·SINGLE KEY - The reader sends the code (of 1 byte) of the key to the controller, which returns it to the host.
        /// <summary>
        /// W72 collects 72 timestamped events from an external reader and passes them on to an
        /// external controller.
        /// </summary>
        W72 = 3,                     // W72 - [The access decision is made by the controller.] + [Receive 72 events with timestamp from external Fentevo Reader and comunnicate it to external Fentevo controller]
        OnlineController = 4,        // Online controller. - [The access decision is made by the host]
        /// <summary>
        /// The host decides access, and KeyManager handles only the key code.
        /// </summary>
        KeyManager = 5,              // [The access decision is made by the host.] + [KM can only process the key code]
        ElectronicPurse = 6,         // [The access decision is made by the controller.] + [Electronic purse (function C, consumption Points)
        ElectronicPurseSetValue = 7, // [The access decision is made by the controller.] + [Electronic purse (function C, consumption Points)]
        TableReader = 8,             // [The access decision is made by the host.] + [Management of cards and fingerprints data-bases] 
        /// <summary>
        /// The host decides access, as it does for TableReader and CloudReader.
        /// </summary>
        ProtocolReader = 9,          // [The access decision is made by the host.] + [Specially developed for very stringent specific security applications]
        Trap1 = 10,                  // [The access decision is made by the controller.] + [Specific product to validate ID cards and MIFARE cards. Extreme security applications]
        Trap2 = 11,                  // [The access decision is made by the controller.] + [Bilaterally specific product to validate ID cards and MIFARE cards. Extreme security applications, especially custody changes]
        CloudReader = 12,            // [The access decision is done by the host]
        /// <summary>
        /// Switch drives switches in the door module. The door module then messages the lock reader
        /// based on what it receives from external switches.
        /// </summary>
        Switch = 13,                 // In this case we control switches in the door module and the door module sends messages to the lock reader based in information receive from external switches
    }
}
