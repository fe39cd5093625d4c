/*
 * Card technology codes. Unknown is 0, which is also the value of an unset field.
 */
namespace PelmeRia
{
    public enum CnCardTypes
    {
        Unknown = 0,
        Old = 1,
        Mifare = 3,
        Remo = 4
    }

}
