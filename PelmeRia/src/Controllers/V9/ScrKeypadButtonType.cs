namespace PelmeRia.Controllers.V9.Definitions
{
    /// <summary>
    /// Type byte of a screen keypad button record: a message button shows its own text, a function
    /// button without a mapped text shows text 20 plus its key code.
    /// </summary>
    public enum ScrKeypadButtonType : byte
    {
        Msg = 3,
        Function = 4
    }
}
