
/*
 * Operation that writes the given protocol card data to a controller and keeps the returned status
 * in Settings.
 */
namespace PelmeRia.Manager
{
    public class FentevoOperationSetProtocolCardData : FentevoOperationBase
    {
        public PelmeRiaProtocolCardStatus Settings;
        public PelmeRiaProtocolCardData CardData;

        public FentevoOperationSetProtocolCardData(PelmeRiaProtocolCardData cardData)
        {
            this.CardData = cardData;
        }

        public override object Do(IFentevoController controller)
        {
            // Settings holds a value from the controller only after Do has run.
            this.Settings = controller.SetProtocolCardData(0, this.CardData);
            return "Protocol card data set!";
        }
    }
}
