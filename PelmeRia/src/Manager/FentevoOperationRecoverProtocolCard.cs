/*
 * Operation that asks a controller to recover protocol card data from the given keys and stores
 * the result in CardData.
 */
using System.Collections.Generic;

namespace PelmeRia.Manager
{
    public class FentevoOperationRecoverProtocolCard : FentevoOperationBase
    {
        private List<byte[]> Keys;
        public PelmeRiaProtocolCardData CardData;

        public FentevoOperationRecoverProtocolCard(List<byte[]> keys)
        {
            // The list is held by reference, so changes made to it before Do runs are what the
            // controller receives.
            this.Keys = keys;
        }

        public override object Do(IFentevoController controller)
        {
            this.CardData = controller.RecoverProtocolCard(this.Keys);
            return "Protocol card recovered!";
        }
    }
}
