// Stand-in for FTD2XX_NET.FTDI, the managed wrapper of the FTDI D2XX USB driver. Opening a serial
// number connects to the device stand-in behind it over TCP on 127.0.0.1: the stand-in's setting,
// the environment variable FTD2XX_NET_DEVICES, lists serial=port pairs separated by ';' (for
// example "JAK00001=10001"). Writes go to that device, reads and the receive queue are what it
// sent back. A serial number not listed answers FT_DEVICE_NOT_FOUND; every call on an unopened
// device answers FT_DEVICE_NOT_OPENED.
using System;
using System.Net.Sockets;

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

        public const string DevicesSetting = "FTD2XX_NET_DEVICES";

        private string serialNumber;
        private uint baudRate;
        private byte dataBits;
        private byte stopBits;
        private byte parity;
        private ushort flowControl;
        private uint readTimeout;
        private uint writeTimeout;
        private TcpClient device;

        public bool IsOpen { get; private set; }

        public FT_STATUS OpenBySerialNumber(string serialNumber)
        {
            this.serialNumber = serialNumber;
            IsOpen = false;
            foreach (string pair in (Environment.GetEnvironmentVariable(DevicesSetting) ?? "").Split(';'))
            {
                string[] kv = pair.Split('=');
                int port;
                if (kv.Length == 2 && kv[0].Trim() == serialNumber && int.TryParse(kv[1], out port))
                {
                    try
                    {
                        device = new TcpClient();
                        device.Connect("127.0.0.1", port);
                        device.NoDelay = true;
                        IsOpen = true;
                        return FT_STATUS.FT_OK;
                    }
                    catch (SocketException)
                    {
                        device.Close();
                        return FT_STATUS.FT_DEVICE_NOT_FOUND;
                    }
                }
            }
            return FT_STATUS.FT_DEVICE_NOT_FOUND;
        }

        public FT_STATUS Close()
        {
            if (!IsOpen) return FT_STATUS.FT_DEVICE_NOT_OPENED;
            IsOpen = false;
            device.Close();
            return FT_STATUS.FT_OK;
        }

        /// <summary>
        /// Baud rate, data characteristics and flow control are only stored here and change nothing
        /// about the TCP transfer, and xon and xoff are ignored, whereas the D2XX driver applies
        /// all of them to the USB device.
        /// </summary>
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
            device.ReceiveTimeout = (int)readTimeout;
            device.SendTimeout = (int)writeTimeout;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS GetRxBytesAvailable(ref uint rxQueue)
        {
            rxQueue = 0;
            if (!IsOpen) return FT_STATUS.FT_DEVICE_NOT_OPENED;
            try
            {
                rxQueue = (uint)device.Available;
                return FT_STATUS.FT_OK;
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                return FT_STATUS.FT_IO_ERROR;
            }
        }

        public FT_STATUS Read(byte[] buffer, uint numBytesToRead, ref uint numBytesRead)
        {
            numBytesRead = 0;
            if (!IsOpen) return FT_STATUS.FT_DEVICE_NOT_OPENED;
            try
            {
                // One Receive call returns whatever the socket has at hand, so fewer bytes than
                // asked may come back before the read timeout passes, while FT_Read waits for the
                // full count until its timeout expires.
                numBytesRead = (uint)device.Client.Receive(buffer, 0, (int)numBytesToRead, SocketFlags.None);
                return FT_STATUS.FT_OK;
            }
            catch (SocketException e) when (e.SocketErrorCode == SocketError.TimedOut || e.SocketErrorCode == SocketError.WouldBlock)
            {
                return FT_STATUS.FT_OK;
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                return FT_STATUS.FT_IO_ERROR;
            }
        }

        public FT_STATUS Write(byte[] buffer, int numBytesToWrite, ref uint numBytesWritten)
        {
            numBytesWritten = 0;
            if (!IsOpen) return FT_STATUS.FT_DEVICE_NOT_OPENED;
            try
            {
                numBytesWritten = (uint)device.Client.Send(buffer, 0, numBytesToWrite, SocketFlags.None);
                return FT_STATUS.FT_OK;
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                return FT_STATUS.FT_IO_ERROR;
            }
        }

        public FT_STATUS Purge(uint purgeMask)
        {
            if (!IsOpen) return FT_STATUS.FT_DEVICE_NOT_OPENED;
            // Only the receive bit has an effect here: FT_PURGE_TX is ignored, while the driver
            // clears its transmit buffer for it.
            if ((purgeMask & FT_PURGE.FT_PURGE_RX) != 0)
            {
                byte[] drop = new byte[1024];
                while (device.Available > 0)
                    device.Client.Receive(drop, 0, Math.Min(drop.Length, device.Available), SocketFlags.None);
            }
            return FT_STATUS.FT_OK;
        }
    }
}
