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
        RFID        = 5
    }
}
