// Stand-in for FentevoSDKV9.SDKCommunicationLineM, the V9 controller SDK's communication line
// (RS485 over TCP or a serial port), simulated in process: no socket or port is opened. The line
// reaches the simulated devices that SDKV9Devices puts on it (by "host:port" or by port name), at
// the addresses attached to it. A call answers from the device's state; the data of the last reply
// is kept for GetReplyData. Packets are keyed: the line uses its own key (32 zero bytes when none
// is given, a key of 1..32 bytes padded with zeros) and a device answers only when that equals the
// communication key in its key table, so a line with a wrong key gets no reply.
using System;
using System.Collections.Generic;
using System.Linq;

namespace FentevoSDKV9
{
    public class SDKCommunicationLineM : IDisposable
    {
        private readonly int commLineId;
        private readonly string line;
        private readonly ushort timeout;
        private readonly byte[] commKey;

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
            line = SDKV9Devices.LineName(host, port);
            this.timeout = timeout;
            this.commKey = Key(commKey);
            connected = true;
        }

        public SDKCommunicationLineM(int commLineId, string comPort, uint baudRate, byte parity, byte stopBits, ushort timeout)
            : this(commLineId, comPort, baudRate, parity, stopBits, timeout, null)
        {
        }

        public SDKCommunicationLineM(int commLineId, string comPort, uint baudRate, byte parity, byte stopBits, ushort timeout, byte[] commKey)
        {
            this.commLineId = commLineId;
            line = comPort;
            this.timeout = timeout;
            this.commKey = Key(commKey);
            connected = true;
        }

        /// <summary>The key the line encrypts with, or null when the key given has a wrong length.</summary>
        private static byte[] Key(byte[] key)
        {
            if (key == null)
                return new byte[32];
            if (key.Length == 0 || key.Length > 32)
                return null;
            byte[] padded = new byte[32];
            Array.Copy(key, padded, key.Length);
            return padded;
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
            lock (SDKV9Devices.Sync)
            {
                return attached.Add(address) ? SDKV9ErrorsM.Success : SDKV9ErrorsM.ControllerAlreadyAttached;
            }
        }

        /// <summary>
        /// Moves the controller to a new address: only on the line when localOnly is set (the device
        /// already took it, as after factory defaults), else the device is told to take it.
        /// </summary>
        public void ChangeControllerAddress(byte address, byte newAddress, bool localOnly, byte param)
        {
            lock (SDKV9Devices.Sync)
            {
                SDKV9Device device;
                if (!localOnly && Answer(address, out device) == SDKV9ErrorsM.Success && SDKV9Devices.Get(line, newAddress) == null)
                {
                    device.ChangeAddress(newAddress);
                }
                if (attached.Remove(address))
                {
                    attached.Add(newAddress);
                }
            }
        }

        /// <summary>Pings the line; the reply data are the addresses of the devices that answered.</summary>
        public int Ping()
        {
            lock (SDKV9Devices.Sync)
            {
                replyData = new byte[0];
                if (!connected)
                    return SDKV9ErrorsM.CommunicationNotConnected;
                if (commKey == null)
                    return SDKV9ErrorsM.WrongCommKeyLenght;
                replyData = SDKV9Devices.Addresses(line).Where(a => SDKV9Devices.Get(line, a).CommKey.SequenceEqual(commKey)).ToArray();
                return replyData.Length;
            }
        }

        public int PingProtocolReaders(byte address)
        {
            return Ping();
        }

        /// <summary>The first length bytes of the last reply.</summary>
        public byte[] GetReplyData(int length)
        {
            lock (SDKV9Devices.Sync)
            {
                byte[] result = new byte[Math.Max(0, Math.Min(length, replyData.Length))];
                Array.Copy(replyData, result, result.Length);
                return result;
            }
        }

        public int ReadTable(byte address, SDKV9TableM table, int offset, int length, int attributes, byte param)
        {
            return ReadTable(address, table, (uint)offset, (uint)length, (ushort)attributes, param, 0);
        }

        public int ReadTable(byte address, SDKV9TableM table, uint offset, uint length, ushort attributes, byte param, uint accessKey)
        {
            lock (SDKV9Devices.Sync)
            {
                SDKV9Device device;
                int result = Answer(address, out device);
                return result < 0 ? result : device.Read((int)table, offset, length, attributes, out replyData);
            }
        }

        public int WriteTable(byte address, SDKV9TableM table, uint offset, uint length, byte[] data, ushort attributes, byte param, uint accessKey)
        {
            lock (SDKV9Devices.Sync)
            {
                SDKV9Device device;
                int result = Answer(address, out device);
                return result < 0 ? result : device.Write((int)table, offset, length, data);
            }
        }

        public int ReWriteTable(byte address, SDKV9TableM table, uint offset, uint length, byte[] data, ushort attributes, byte param)
        {
            return WriteTable(address, table, offset, length, data, attributes, param, 0);
        }

        public int ClearTable(byte address, SDKV9TableM table, byte param)
        {
            lock (SDKV9Devices.Sync)
            {
                SDKV9Device device;
                int result = Answer(address, out device);
                return result < 0 ? result : device.Clear((int)table);
            }
        }

        public int ExecuteFunction(byte address, byte reader, SDKV9FunctionsM function, byte param)
        {
            lock (SDKV9Devices.Sync)
            {
                SDKV9Device device;
                int result = Answer(address, out device);
                return result < 0 ? result : device.Execute(reader, (byte)function);
            }
        }

        public int FindCardInTable(byte address, uint cardNumber)
        {
            lock (SDKV9Devices.Sync)
            {
                SDKV9Device device;
                int result = Answer(address, out device);
                return result < 0 ? result : device.FindCard(cardNumber);
            }
        }

        /// <summary>1 when the device armed by a push read has events waiting, else 0.</summary>
        public int CheckForWakeUp(byte address)
        {
            lock (SDKV9Devices.Sync)
            {
                SDKV9Device device;
                int result = Answer(address, out device);
                return result < 0 ? result : device.CheckForWakeUp();
            }
        }

        public int SendKeepAlive(byte address)
        {
            lock (SDKV9Devices.Sync)
            {
                SDKV9Device device;
                return Answer(address, out device);
            }
        }

        /// <summary>Whether the device at the address gets the packet and replies.</summary>
        private int Answer(byte address, out SDKV9Device device)
        {
            replyData = new byte[0];
            device = null;
            if (!connected)
                return SDKV9ErrorsM.CommunicationNotConnected;
            if (commKey == null)
                return SDKV9ErrorsM.WrongCommKeyLenght;
            if (!attached.Contains(address))
                return SDKV9ErrorsM.NoControllerWithAddress;
            device = SDKV9Devices.Get(line, address);
            if (device == null || !device.CommKey.SequenceEqual(commKey))
                return SDKV9ErrorsM.NoOrBadReply;
            return SDKV9ErrorsM.Success;
        }
    }
}
