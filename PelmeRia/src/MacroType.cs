/*
 * Macro kinds 0 to 4. Macro_Normal is another name for Normal.
 */
namespace PelmeRia
{
    public enum MacroType
    {
        Normal = 0,
        TFStarter = 1,
        Fire = 2,
        TamperA = 3,
        TamperB = 4,
        Macro_Normal = Normal,
    }
}
