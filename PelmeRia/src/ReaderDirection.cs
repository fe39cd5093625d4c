/*
 * Direction codes with the same values as EventId's Entry, Exit and Pass.
 */
namespace PelmeRia
{
    public enum ReaderDirection
    {
        Entry = 1,
        Exit  = 2,
        Pass  = 3,
    }
}
