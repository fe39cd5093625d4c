
/*
 * Queued operation that fetches protocol card status and data from a controller for callers to
 * read afterwards.
 */
namespace PelmeRia.Manager
{
    public class FentevoOperationGetProtocolCardData : FentevoOperationBase
    {
        public PelmeRiaProtocolCardStatus Settings;
        public PelmeRiaProtocolCardData CardData;

        public override object Do(IFentevoController controller)
        {
            // The status is the return value, while the card data arrives through the out
            // parameter.
            this.Settings = controller.GetProtocolCardData(0, out this.CardData);
            return "Got protocol card data!";
        }
    }
}
