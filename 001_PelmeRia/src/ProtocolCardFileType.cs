namespace PelmeRia
{
    public enum ProtocolCardFileType
    {
        /// <summary>
        /// Standard is 0 and is the default.
        /// </summary>
        Standard    = 0,
        Backup      = 1
    }
}
