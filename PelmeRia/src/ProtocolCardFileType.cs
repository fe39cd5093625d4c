/*
 * Card file kinds. StandardData aliases Standard, and Unknown aliases NoFile at 0xFF.
 */
namespace PelmeRia
{
    public enum ProtocolCardFileType
    {
        Standard    = 0,
        Backup      = 1,
        StandardData = Standard,
        Record      = 2,
        File1Plain  = 3,
        NoFile      = 0xFF,
        Unknown     = NoFile
    }
}
