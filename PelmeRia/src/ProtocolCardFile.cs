namespace PelmeRia
{
    public enum ProtocolCardFile
    {
        /// <summary>
        /// Values 0 to 5 name the files.
        /// </summary>
        Info        = 0,
        Data        = 1,
        Event       = 2,
        Blacklist   = 3,
        Project     = 4,
        RFID        = 5,
        /// <summary>
        /// The files under the names the card code uses; the OSS info record goes to OSSCardData
        /// and the OSS data record to OSSCardType.
        /// </summary>
        OSSCardData         = Info,
        OSSCardType         = Data,
        OSSCardEvent        = Event,
        OSSCardBlacklist    = Blacklist,
        CPBCardProject      = Project,
        CPBCardRFID         = RFID,
        CardData            = Data,
        DefaultApplication  = 6,
        File1               = 7,
        NoFile              = 0xFF,
        Unknown             = NoFile
    }
}
