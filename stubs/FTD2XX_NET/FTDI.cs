// Stand-in for FTD2XX_NET.FTDI, the managed wrapper of the FTDI D2XX USB driver. A device is
// opened by its serial number; reads and writes go to the device behind it. No device stand-in
// is attached to any serial number yet (the V7 controllers' issue connects an opened serial
// number to the V7 device stand-in on 127.0.0.1), so opening answers FT_DEVICE_NOT_FOUND and
// every call on an unopened device answers FT_DEVICE_NOT_OPENED.
namespace FTD2XX_NET
{
    public class FTDI
    {
        public enum FT_STATUS
        {
            FT_OK = 0,
            FT_INVALID_HANDLE,
            FT_DEVICE_NOT_FOUND,
            FT_DEVICE_NOT_OPENED,
            FT_IO_ERROR,
            FT_INVALID_PARAMETER
        }

        public static class FT_PURGE
        {
            public const uint FT_PURGE_RX = 0x01;
            public const uint FT_PURGE_TX = 0x02;
        }

        private string serialNumber;
        private uint baudRate;
        private byte dataBits;
        private byte stopBits;
        private byte parity;
        private ushort flowControl;
        private uint readTimeout;
        private uint writeTimeout;

        public bool IsOpen { get; private set; }

        public FT_STATUS OpenBySerialNumber(string serialNumber)
        {
            this.serialNumber = serialNumber;
            // No device is attached to any serial number yet.
            IsOpen = false;
            return FT_STATUS.FT_DEVICE_NOT_FOUND;
        }

        public FT_STATUS Close()
        {
            if (!IsOpen) return FT_STATUS.FT_DEVICE_NOT_OPENED;
            IsOpen = false;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS SetBaudRate(uint baudRate)
        {
            if (!IsOpen) return FT_STATUS.FT_DEVICE_NOT_OPENED;
            this.baudRate = baudRate;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS SetDataCharacteristics(byte dataBits, byte stopBits, byte parity)
        {
            if (!IsOpen) return FT_STATUS.FT_DEVICE_NOT_OPENED;
            this.dataBits = dataBits;
            this.stopBits = stopBits;
            this.parity = parity;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS SetFlowControl(ushort flowControl, byte xon, byte xoff)
        {
            if (!IsOpen) return FT_STATUS.FT_DEVICE_NOT_OPENED;
            this.flowControl = flowControl;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS SetTimeouts(uint readTimeout, uint writeTimeout)
        {
            if (!IsOpen) return FT_STATUS.FT_DEVICE_NOT_OPENED;
            this.readTimeout = readTimeout;
            this.writeTimeout = writeTimeout;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS GetRxBytesAvailable(ref uint rxQueue)
        {
            rxQueue = 0;
            if (!IsOpen) return FT_STATUS.FT_DEVICE_NOT_OPENED;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS Read(byte[] buffer, uint numBytesToRead, ref uint numBytesRead)
        {
            numBytesRead = 0;
            if (!IsOpen) return FT_STATUS.FT_DEVICE_NOT_OPENED;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS Write(byte[] buffer, int numBytesToWrite, ref uint numBytesWritten)
        {
            numBytesWritten = 0;
            if (!IsOpen) return FT_STATUS.FT_DEVICE_NOT_OPENED;
            return FT_STATUS.FT_IO_ERROR;
        }

        public FT_STATUS Purge(uint purgeMask)
        {
            if (!IsOpen) return FT_STATUS.FT_DEVICE_NOT_OPENED;
            return FT_STATUS.FT_OK;
        }
    }
}
