// Stand-in for FentevoSDKV9.SDKCommunicationLineM, the V9 controller SDK's communication line
// (RS485 over TCP or a serial port). The line is simulated in process: it keeps the addresses
// attached to it, whether it is open, and the data of the last reply. Only controllers simulated
// behind the line answer; until device stand-ins are attached to a line (the V9 controllers'
// issue), no controller answers and every device call reports NoOrBadReply, as the SDK does for an
// address nobody answers on.
using System;
using System.Collections.Generic;

namespace FentevoSDKV9
{
    public class SDKCommunicationLineM : IDisposable
    {
        private readonly int commLineId;
        private readonly string host;
        private readonly ushort port;
        private readonly string comPort;
        private readonly uint baudRate;
        private readonly byte parity;
        private readonly byte stopBits;
        private readonly ushort timeout;
        private readonly bool spider;
        private readonly byte[] commKey;
        private readonly bool serial;

        private readonly HashSet<byte> attached = new HashSet<byte>();
        private byte[] replyData = new byte[0];
        private bool connected;

        public SDKCommunicationLineM(int commLineId, string host, ushort port, ushort timeout, bool spider)
            : this(commLineId, host, port, timeout, spider, null)
        {
        }

        public SDKCommunicationLineM(int commLineId, string host, ushort port, ushort timeout, bool spider, byte[] commKey)
        {
            this.commLineId = commLineId;
            this.host = host;
            this.port = port;
            this.timeout = timeout;
            this.spider = spider;
            this.commKey = commKey;
            connected = true;
        }

        public SDKCommunicationLineM(int commLineId, string comPort, uint baudRate, byte parity, byte stopBits, ushort timeout)
            : this(commLineId, comPort, baudRate, parity, stopBits, timeout, null)
        {
        }

        public SDKCommunicationLineM(int commLineId, string comPort, uint baudRate, byte parity, byte stopBits, ushort timeout, byte[] commKey)
        {
            this.commLineId = commLineId;
            this.comPort = comPort;
            this.baudRate = baudRate;
            this.parity = parity;
            this.stopBits = stopBits;
            this.timeout = timeout;
            this.commKey = commKey;
            serial = true;
            connected = true;
        }

        public bool IsConnected()
        {
            return connected;
        }

        public int Reconnect()
        {
            connected = true;
            return SDKV9ErrorsM.Success;
        }

        public void Close()
        {
            connected = false;
        }

        public void Dispose()
        {
            Close();
            attached.Clear();
        }

        public int AddController(byte address)
        {
            return attached.Add(address) ? SDKV9ErrorsM.Success : SDKV9ErrorsM.ControllerAlreadyAttached;
        }

        public void ChangeControllerAddress(byte address, byte newAddress, bool protocolReader, byte param)
        {
            if (attached.Remove(address))
            {
                attached.Add(newAddress);
            }
        }

        /// <summary>Pings the line; the reply data are the addresses of the controllers that answered.</summary>
        public int Ping()
        {
            if (!connected)
            {
                return SDKV9ErrorsM.CommunicationNotConnected;
            }
            List<byte> answered = new List<byte>();
            replyData = answered.ToArray();
            return replyData.Length;
        }

        public int PingProtocolReaders(byte address)
        {
            return Ping();
        }

        /// <summary>The first length bytes of the last reply.</summary>
        public byte[] GetReplyData(int length)
        {
            byte[] result = new byte[Math.Max(0, Math.Min(length, replyData.Length))];
            Array.Copy(replyData, result, result.Length);
            return result;
        }

        public int ReadTable(byte address, SDKV9TableM table, int offset, int length, int attributes, byte param)
        {
            return ReadTable(address, table, (uint)offset, (uint)length, (ushort)attributes, param, 0);
        }

        public int ReadTable(byte address, SDKV9TableM table, uint offset, uint length, ushort attributes, byte param, uint accessKey)
        {
            return Answer(address);
        }

        public int WriteTable(byte address, SDKV9TableM table, uint offset, uint length, byte[] data, ushort attributes, byte param, uint accessKey)
        {
            return Answer(address);
        }

        public int ReWriteTable(byte address, SDKV9TableM table, uint offset, uint length, byte[] data, ushort attributes, byte param)
        {
            return Answer(address);
        }

        public int ClearTable(byte address, SDKV9TableM table, byte param)
        {
            return Answer(address);
        }

        public int ExecuteFunction(byte address, byte reader, SDKV9FunctionsM function, byte param)
        {
            return Answer(address);
        }

        public int FindCardInTable(byte address, uint cardNumber)
        {
            return Answer(address);
        }

        public int CheckForWakeUp(byte address)
        {
            return Answer(address);
        }

        public int SendKeepAlive(byte address)
        {
            return Answer(address);
        }

        /// <summary>The result of a call to a controller: no controller is simulated behind the line yet.</summary>
        private int Answer(byte address)
        {
            replyData = new byte[0];
            if (!connected)
            {
                return SDKV9ErrorsM.CommunicationNotConnected;
            }
            if (!attached.Contains(address))
            {
                return SDKV9ErrorsM.NoControllerWithAddress;
            }
            return SDKV9ErrorsM.NoOrBadReply;
        }
    }
}
