/*
 * Operation that sends a communication crypto key to a controller, optionally aimed at a protocol
 * reader at a given address.
 */
using static Fentevo.FentevoLib.Utils.OperationProgress;

namespace PelmeRia.Manager
{
    public class FentevoOperationSetCommCryptoKey : FentevoOperationBase
    {
        private byte[] Key;
        private bool ProtocolReader;
        private byte ProtocolReaderAddress;

        public FentevoOperationSetCommCryptoKey(byte[] key, bool protocolReader = false,  byte protocolReaderAddress = 0, OnProgress onProgress = null)
        {
            this.Key = key;
            this.ProtocolReader = protocolReader;
            this.ProtocolReaderAddress = protocolReaderAddress;
            this.OnProgress = onProgress;
        }

        public override object Do(IFentevoController controller)
        {
            // Unlike the other operations, which return fixed strings, this returns whatever the
            // controller returns and hands the progress callback down instead of invoking it
            // itself.
            return controller.SetCommCryptoKey(this.Key, this.ProtocolReader, this.ProtocolReaderAddress, this.OnProgress);
        }
    }
}
