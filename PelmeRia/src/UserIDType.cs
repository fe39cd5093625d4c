/*
 * User identifier kinds from -1 to 7. Undefined is -1, and FINGER aliases FingerID.
 */
namespace PelmeRia
{
    public enum UserIDType
    {
        Undefined = -1,

        Any = 0,
        Rf = 1,
        Remo = 4,
        KeypadCode = 5,
        MobileID = 6,
        FingerID = 7,
        CARD2 = 2,
        PROTO = 3,
        FINGER = FingerID,
    }
}
