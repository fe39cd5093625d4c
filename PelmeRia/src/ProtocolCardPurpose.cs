/*
 * Card purpose codes. Configurator is another name for Configuration's value 2.
 */
namespace PelmeRia
{
    public enum ProtocolCardPurpose
    {
        Undefined       = 0,
        User            = 1,
        Configuration   = 2,
        Configurator    = Configuration,
        Service         = 3
    }
}
