
/*
 * Operation that resets the screen keypad on a controller and returns a fixed message.
 */
namespace PelmeRia.Manager
{
    public class FentevoOperationResetScrKeypad : FentevoOperationBase
    {
        public override object Do(IFentevoController controller)
        {
            controller.ResetScrKeypad();
            return "Screen keypad reset!";
        }
    }
}
