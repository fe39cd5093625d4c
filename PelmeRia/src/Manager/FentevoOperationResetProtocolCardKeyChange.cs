
/*
 * Operation that tells a controller to reset the protocol card key change setting and returns a
 * fixed message.
 */
namespace PelmeRia.Manager
{
    public class FentevoOperationResetProtocolCardKeyChange : FentevoOperationBase
    {
        public override object Do(IFentevoController controller)
        {
            controller.ResetProtocolCardKeyChange();
            return "Protocol card key change reset!";
        }
    }
}
