namespace PelmeRia
{
    /// <summary>
    /// Type of data that the readers sends. Not relevant for the access decision.
    /// </summary>
    public enum ReaderType
    {
        /// <summary>
        /// The values are stored codes. Entries marked "not for sale" keep their slots.
        /// </summary>
        R1D         = 0,     // 1 door / 2 readers
        wiegand     = 1,     // wiegand protocol
        R4D         = 2,     // 4-door version - not for sale
        R1W         = 3,     // 1 wiegand reader
        R1W_K       = 4,     // 1 wiegand reader with keyboard
        R4W         = 5,     // 2-door version - not for sale
        R4W_26bit   = 6,     // special model for specific customer - not for sale
        R1M60       = 7,     // special model for specific customer - not for sale
        Magnetic_stripe = 8, // Old card reader
        Keyboard        = 9, // Old keypad reader
        R5W             = 10,// 2-door version - not for sale
        Wiegand_26bit   = 11,
        IO_module       = 12,// old IO module
        Key        = 13,     //  Key reader or Bethlehem Generation
        wiegand_custom = 14, //  Wiegand vendor dependent, after reader identification by id
        FS_300 = 15,         //  Special specific Finger Print Reader  - Substituted by Finger type with JCode="FingerE"
        /// <summary>
        /// Finger is virtual, and the real reader type is found from the controller.
        /// </summary>
        Finger      =16,     // Finger print reader - Virtual type - Found real type on populusfinger controller
        /// <summary>
        /// Direct_C4 adds a reader id that can be set per door.
        /// </summary>
        Direct      = 17,   // Comunication is direct trough the direct connection V7 or event V9 configurations
        Direct_C4   = 18,   // Comunication is direct trough the direct connection V7 or event V9 configurations - Each door has the ability of defining the specifict id of each reader
        Protocol    = 19,    // Comunication is done trough the Vendor Protocol Cards
        /// <summary>
        /// For RexF, the real type depends on the PIN 9 configuration option.
        /// </summary>
        RexF_reader = 20,   // Finger print reader - Virtual type - To controller RexF it deppends on option Fingerprint or Cut contact on configuration PIN 9
        Hid         = 21,   // Finger print reader - Virtual type - To compatibility with reader mode hid for controller populus_A3
        Relay       = 22,
        Lockart       = 23,
        /// <summary>
        /// Finger_Zk is used by the ZK row in the device catalogue.
        /// </summary>
        Finger_Zk = 24,
        PopulusF_reader = 25,// Reader FPF
        /// <summary>
        /// The same types as the parameter templates spell them.
        /// </summary>
        Wiegand_custom = wiegand_custom,
        RexF_Reader = RexF_reader,
        Card = 26,
        CardPIN = 27,
        DiscoveryLine = 28,
        Fentevo = 29,
        FingerRfidHidprox = 30,
        FingerRfidIclass = 31,
        FingerRfidMifare = 32,
        Finger_ZK9 = 33,
        IP_Reader = 34,
        KeypadCard = 35,
        PP = 36,
        PassThroughSecureControl61 = 37,
        Proximity = 38,
        RS232CSN26 = 39,
        Rex_F = 40,
        UID = 41,
        UID34 = 42,
        WeigandCSN26 = 43,
        Wiegand50K = 44
    }
}
