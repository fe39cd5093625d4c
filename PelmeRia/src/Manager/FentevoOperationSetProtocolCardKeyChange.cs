
/*
 * Operation that sets the protocol card key change flag on a controller to the value given at
 * construction and returns a fixed message.
 */
namespace PelmeRia.Manager
{
    public class FentevoOperationSetProtocolCardKeyChange : FentevoOperationBase
    {
        private bool Value;

        public FentevoOperationSetProtocolCardKeyChange(bool value)
        {
            this.Value = value;
        }

        public override object Do(IFentevoController controller)
        {
            controller.SetProtocolCardKeyChange(this.Value);
            return "Protocol card key change set!";
        }
    }
}
