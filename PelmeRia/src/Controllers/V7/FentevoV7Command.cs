/*
 * Frames, sends and parses messages in a byte-level serial protocol, keeping one command buffer
 * and one reply buffer that every method shares. A caller runs Build, then SendAndReceive, which
 * writes the command with 0xCC bytes doubled and reads until IsReplyComplete accepts the reply;
 * GetReplyData then checks the reply checksum and returns its payload. On the device side,
 * ReceiveCommand fills the command buffer and BuildReply or BuildShortReply prepare an answer for
 * SendReply. Field positions come from four FentevoByteTable layouts set up in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Fentevo.FentevoLib.Logger;

namespace PelmeRia.Controllers.V7
{
    public class FentevoV7Command : IDisposable
    {
        /// <summary>
        /// Warning sink for slow stream reads in SendAndReceive.
        /// </summary>
        IMessageLog logger = null;

        /// <summary>
        /// Command layout: byte 0 sync, byte 1 holds Cmd and Counter split by the two bit masks,
        /// byte 2 address, byte 3 checksum, bytes 4-5 data length, data from byte 6.
        /// </summary>
        private FentevoByteTable _DefCommand = new FentevoByteTable();
        private FentevoByteTable _DefReply = new FentevoByteTable();
        private FentevoByteTable _DefShortReply = new FentevoByteTable();
        private FentevoByteTable _DefFastStatusReply = new FentevoByteTable();

        public enum ReplyMode
        {
            Normal,
            FastStatus
        }

        /// <summary>
        /// Running totals of SendAndReceive calls that completed or threw; ClearStatus resets both.
        /// </summary>
        public int StatusNumOK = 0;
        public int StatusNumError = 0;

        private static int MAX_BUFFER_LEN = 4096;
        private static int MAX_REPLY_LEN = 4096;

        private byte[] _Buffer = new byte[MAX_BUFFER_LEN];
        private byte[] _Reply = new byte[MAX_REPLY_LEN];

        /// <summary>
        /// Sequence value sent with each command and checked against the reply; it stays in 0..15.
        /// </summary>
        private byte _Counter = 1;

        /// <summary>
        /// Valid byte counts in _Buffer and _Reply; the arrays themselves are always MAX_BUFFER_LEN
        /// or MAX_REPLY_LEN long.
        /// </summary>
        private int _CmdLen = 0;
        private int _ReplyLen = 0;
        public int CommunicationTimeout = 100;

        /// <summary>
        /// Set by IsReplyComplete when the reply is the 0xFC-marked short form, so GetReplyData
        /// returns no data.
        /// </summary>
        private bool _EmptyReply = false;

        private ReplyMode _ReplyMode = ReplyMode.Normal;

        /// <summary>
        /// Milliseconds to pause after each successful SendAndReceive.
        /// </summary>
        public int ComDelay = 0;


        /// <summary>
        /// XORed into every checksum from CalculateCheckSum, so both sides must use the same value.
        /// </summary>
        public byte CryptByte = 0;

        /// <summary>
        /// Reply layouts have no sync byte, so each field sits one byte earlier than in the
        /// command.
        /// </summary>
        public FentevoV7Command()
        {
            logger = MessageLogFactory.GetMessageLogger();
            //Command Definition
            _DefCommand.Add("SyncByte", new FentevoByteTableItem(0));
            _DefCommand.Add("Cmd", new FentevoByteTableItem(1, "byte", 1, "11110000"));
            _DefCommand.Add("Counter", new FentevoByteTableItem(1, "byte", 1, "00001111"));
            _DefCommand.Add("Address", new FentevoByteTableItem(2));
            _DefCommand.Add("CheckSum", new FentevoByteTableItem(3));
            _DefCommand.Add("DataLen", new FentevoByteTableItem(4, "word", 2, (byte)0xFF));
            _DefCommand.Add("Data", new FentevoByteTableItem(6, "data", 0, (byte)0xFF));

            //Reply Definition
            _DefReply.Add("Cmd", new FentevoByteTableItem(0, "byte", 1, "11110000"));
            _DefReply.Add("Counter", new FentevoByteTableItem(0, "byte", 1, "00001111"));
            _DefReply.Add("Address", new FentevoByteTableItem(1));
            _DefReply.Add("CheckSum", new FentevoByteTableItem(2));
            _DefReply.Add("DataLen", new FentevoByteTableItem(3));
            _DefReply.Add("Data", new FentevoByteTableItem(4, "data", 0, (byte)0xFF));

            //Short Reply Definition
            _DefShortReply.Add("Cmd", new FentevoByteTableItem(0, "byte", 1, "11110000"));
            _DefShortReply.Add("Counter", new FentevoByteTableItem(0, "byte", 1, "00001111"));
            _DefShortReply.Add("Address", new FentevoByteTableItem(1));
            _DefShortReply.Add("Const", new FentevoByteTableItem(2));

            _DefFastStatusReply.Add("CheckSum", new FentevoByteTableItem(0));
            _DefFastStatusReply.Add("DataLen", new FentevoByteTableItem(1));
            _DefFastStatusReply.Add("Data", new FentevoByteTableItem(2, "data", 0, (byte)0xFF));

        }

        /// <summary>
        /// Wraps with a 4-bit mask: 14 becomes 15, then 15 becomes 16 &amp; 0x0F = 0.
        /// </summary>
        private void IncSecureCounter()
        {
            _Counter++;
            _Counter &= 0x0F;
        }

        /// <summary>
        /// The counter is advanced first, so each built command carries a fresh value for
        /// IsReplyComplete to compare against.
        /// </summary>
        public void Build(byte address, byte[] data)
        {
            IncSecureCounter();

            _DefCommand.SetValue(ref _Buffer, "SyncByte", 0xCC);
            _DefCommand.SetValue(ref _Buffer, "Cmd", 0xEF);
            _DefCommand.SetValue(ref _Buffer, "Counter", _Counter);
            _DefCommand.SetValue(ref _Buffer, "Address", address);
            // The checksum slot is zeroed before the checksum is computed over the filled buffer.
            _DefCommand.SetValue(ref _Buffer, "CheckSum", 0);
            _DefCommand.SetValue(ref _Buffer, "DataLen", data.Length);
            _DefCommand.SetValue(ref _Buffer, "Data", data);

            // Six header bytes plus data: a 5-byte payload gives _CmdLen 11.
            _CmdLen = 6 + data.Length;

            // Sums bytes 1.._CmdLen-1 except index 3, so the sync byte and the checksum slot are
            // left out.
            _DefCommand.SetValue(ref _Buffer, "CheckSum", CalculateCheckSum(_Buffer, 1, _DefCommand.GetAddressOf("CheckSum"), _CmdLen));

            _ReplyLen = 0;
            _ReplyMode = ReplyMode.Normal;
        }

        /// <summary>
        /// Adds bytes from start up to len exclusive, skipping index skip (-1 skips none), then
        /// keeps the low byte and XORs CryptByte.
        /// </summary>
        private byte CalculateCheckSum(byte[] data, int start, int skip, int len)
        {
            int sum = 0;
            for (int i = start; i < len; i++)
            {
                if (i != skip)
                    sum += data[i];
            }
            return (byte)((sum & 0xff) ^ CryptByte);
        }

        public void SetReplyMode(ReplyMode mode)
        {
            _ReplyMode = mode;
        }

        /// <summary>
        /// Copies Cmd, Counter and Address from the command in _Buffer, so it must follow
        /// ReceiveCommand.
        /// </summary>
        public void BuildReply(byte address, byte[] data)
        {
            _DefReply.SetValue(ref _Reply, "Cmd", _DefCommand.GetValue(_Buffer, "Cmd"));
            _DefReply.SetValue(ref _Reply, "Counter", _DefCommand.GetValue(_Buffer, "Counter"));
            _DefReply.SetValue(ref _Reply, "Address", _DefCommand.GetValue(_Buffer, "Address"));
            _DefReply.SetValue(ref _Reply, "CheckSum", 0);
            _DefReply.SetValue(ref _Reply, "DataLen", data.Length);
            _DefReply.SetValue(ref _Reply, "Data", data);

            // Four header bytes plus data.
            _ReplyLen = 4 + data.Length;

            // Unlike CalculateCheckSum, this sum covers the whole reply from byte 0, with the
            // checksum slot still zero, and does not apply CryptByte.
            uint sum = 0;

            // [sum: 0 - 255]
            for (int i = 0; i < _ReplyLen; i++)
                sum += _Reply[i];

            _DefReply.SetValue(ref _Reply, "CheckSum", (byte)(sum & 0xff));
        }

        /// <summary>
        /// The 0xFC at index 2 is the marker IsReplyComplete looks for to recognise this 3-byte
        /// form.
        /// </summary>
        public void BuildShortReply(byte address)
        {
            _DefShortReply.SetValue(ref _Reply, "Cmd", _DefCommand.GetValue(_Buffer, "Cmd"));
            _DefShortReply.SetValue(ref _Reply, "Counter", _DefCommand.GetValue(_Buffer, "Counter"));
            _DefShortReply.SetValue(ref _Reply, "Address", _DefCommand.GetValue(_Buffer, "Address"));
            _DefShortReply.SetValue(ref _Reply, "Const", 0xFC);
            _ReplyLen = 3;
        }

        /// <summary>
        /// Returns the internal array itself; SendAndReceive swaps in a new array, so a reference
        /// taken earlier then points at the old data.
        /// </summary>
        public byte[] GetReply()
        {
            return _Reply;
        }

        /// <summary>
        /// The FastStatus layout is chosen when SetReplyMode was called after Build, since Build
        /// resets the mode to Normal.
        /// </summary>
        public byte[] GetReplyData()
        {
            int dataLen;
            FentevoByteTable def;

            if (_ReplyMode == ReplyMode.Normal)
                def = _DefReply;
            else
                def = _DefFastStatusReply;

            if (!_EmptyReply)
                dataLen = (byte)def.GetValue(_Reply, "DataLen");
            else
            {
                dataLen = 0;
                return new byte[0];
            }

            // The checked range covers the DataLen byte and the data bytes: in Normal mode the
            // checksum is at 2, so bytes 3 through 3+dataLen are summed.
            int addrStart = def.GetAddressOf("CheckSum") + 1;

            byte replyBCC = CalculateCheckSum(_Reply, addrStart, -1, addrStart + dataLen + 1);

            byte recBCC = Convert.ToByte(def.GetValue(_Reply, "CheckSum"));

            // A computed 0xFC is replaced by 0xFD before comparison.
            if (replyBCC == 0xFC)
                replyBCC = 0xFD;

            // A received checksum matches if it equals the computed value or its bitwise
            // complement; the pair 0xFD and 0x03 is also accepted in either direction.
            bool isBadCheckSum = recBCC != replyBCC && !((replyBCC ^ 0xFF) == recBCC);
            if (isBadCheckSum && replyBCC == 0xFD && recBCC == 0x03 || replyBCC == 0x03 && recBCC == 0xFD)
                isBadCheckSum = false;

            if (isBadCheckSum)
            {
                Console.WriteLine("BAD BCC calc = " + replyBCC + ", got " + recBCC);
                throw new FentevoExceptionBadData("BAD BCC calc = " + replyBCC + ", got " + recBCC);
            }

            byte[] replyData = (byte[])def.GetValue(_Reply, "Data", dataLen);

            if (replyData.Length < dataLen)
            {
                throw new FentevoExceptionBadData("Reply is too short. Got " + replyData.Length + " bytes instead of " + dataLen);
            }

            return replyData;
        }

        /// <summary>
        /// Reads the DataLen field of the received command and returns that many data bytes.
        /// </summary>
        public byte[] GetBufferData()
        {
            int dataLen = Convert.ToInt32(_DefCommand.GetValue(_Buffer, "DataLen"));
            return (byte[])_DefCommand.GetValue(_Buffer, "Data", dataLen);
        }

        /// <summary>
        /// The caller's array must hold at least _CmdLen bytes.
        /// </summary>
        public int CopyBufferTo(ref byte[] desc)
        {
            for (int i = 0; i < _CmdLen; i++)
                desc[i] = _Buffer[i];
            return _CmdLen;
        }

        /// <summary>
        /// Writes the reply at the given offset, so desc needs offset + _ReplyLen bytes.
        /// </summary>
        public int CopyReplyTo(ref byte[] desc, int offset)
        {

            for (int i = 0; i < _ReplyLen; i++)
                desc[i + offset] = _Reply[i];
            return _ReplyLen;
        }

        public long GetReplyLength()
        {
            return _ReplyLen;
        }

        /// <summary>
        /// Appends after the current reply bytes; going past MAX_REPLY_LEN makes Array.CopyTo
        /// throw.
        /// </summary>
        public void AddDataToReply(byte[] data)
        {
            data.CopyTo(_Reply, _ReplyLen);
            _ReplyLen += data.Length;
        }

        /// <summary>
        /// Called after each read; returns false to request more bytes, and throws when the reply
        /// answers a different command.
        /// </summary>
        public bool IsReplyComplete(IFentevoCommunicationStream stream)
        {
            _EmptyReply = false;
            if (_ReplyMode == ReplyMode.Normal)
            {
                if (_ReplyLen < 3)
                    return false;

                // 0xFC in the third byte means a 3-byte short reply with no data.
                if (_ReplyLen >= 3 && _Reply[2] == 0xFC)
                {
                    _EmptyReply = true;
                    return true;
                }


                if (_ReplyLen < 4)
                    return false;

                // The counter is the low nibble of the first reply byte, matching Counter in
                // _DefReply.
                byte counter = (byte)(_Reply[0] & 0x0F);
                if (counter != _Counter)
                {
                    // Waits and drops pending input before throwing so stale bytes do not reach
                    // the next exchange.
                    System.Threading.Thread.Sleep(200);
                    stream.Clear();
                    throw new FentevoExceptionCommunication("BAD Reply counter. Got " + counter + " instead of " + _Counter);
                }

                byte lowDataLen = _Reply[3];
                byte highDataLen;
                int len = 0;

                // The swap leaves the expected total at 4 plus the single byte at index 3: a value
                // of 5 there means the reply is complete at 9 bytes.
                highDataLen = lowDataLen;
                lowDataLen = 0;
                len = 4;
                len += (lowDataLen * 256 + highDataLen);

                if (len > _ReplyLen)
                    return false;

                return true;
            }
            else if (_ReplyMode == ReplyMode.FastStatus)
            {
                // In FastStatus mode 0xFC as the first byte marks an empty reply.
                if (_ReplyLen >= 1 && _Reply[0] == 0xFC)
                {

                    _EmptyReply = true;
                    return true;
                }
                if (_ReplyLen >= 2)
                {
                    // Byte 1 gives the data length after a 2-byte header: a value of 3 needs 5
                    // bytes.
                    if (_Reply[1] + 2 <= _ReplyLen)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Needs the 6 header bytes before DataLen can be read, then 6 plus DataLen bytes in total.
        /// </summary>
        public bool IsCommandComplete()
        {

            int dataLen = _DefCommand.GetAddressOf("Data");
            if (_CmdLen < dataLen)
                return false;
            UInt16 len = (UInt16)_DefCommand.GetValue(_Buffer, "DataLen");
            if (_CmdLen < dataLen + len)
                return false;

            return true;
        }

        /// <summary>
        /// Doubles every 0xCC after the first byte, so the leading sync byte stays single: CC 01 CC
        /// 02 is sent as CC 01 CC CC 02.
        /// </summary>
        private void EncodeCCAndWrite(IFentevoCommunicationStream stream, byte[] data, int len)
        {
            byte[] outData;
            int ccCount = 0;

            for (int i = 0; i < len; i++)
            {
                if (i > 0 && data[i] == 0xCC)
                    ccCount++;
            }

            if (ccCount == 0)
                outData = data;
            else
            {
                outData = new byte[len + ccCount];
                int ind = 0;
                for (int i = 0; i < len; i++)
                {
                    outData[ind] = data[i];
                    if (i > 0 && data[i] == 0xCC)
                    {
                        ind++;
                        outData[ind] = 0xCC;
                    }
                    ind++;
                }
                len += ccCount;
            }

            stream.Write(outData, len);
        }

        /// <summary>
        /// Uses CommunicationTimeout as the read timeout.
        /// </summary>
        public void SendAndReceive(IFentevoCommunicationStream stream)
        {
            SendAndReceive(stream, CommunicationTimeout);
        }

        public void SendAndReceive(IFentevoCommunicationStream stream, int timeout)
        {
            int oldTimeout = 0;

            // A timeout of 0 or less keeps the stream's current read timeout and skips the restore
            // in finally.
            if (timeout > 0)
            {
                oldTimeout = stream.GetReadTimeout();
                stream.SetReadTimeout(timeout);
            }
            try
            {

                _ReplyLen = 0;
                // A fresh reply array drops any bytes from the previous exchange.
                _Reply = new byte[MAX_REPLY_LEN];
                stream.Clear();
                EncodeCCAndWrite(stream, _Buffer, _CmdLen);

                while (!IsReplyComplete(stream))
                {
                    Int64 beforeTicks = DateTime.Now.Ticks;
                    _ReplyLen += stream.Read(ref _Reply, _ReplyLen);
                    Int64 afterTicks = DateTime.Now.Ticks - beforeTicks;
                    // Ticks are 100 ns each, so 2,000,000 ticks is 200 ms; dividing by 10,000
                    // gives milliseconds.
                    if (afterTicks > 200000 * 10)
                    {
                        int MiliSecs = (int)(afterTicks / 10000);
                        logger.LogMessage(DeviceServerMessages.FENTEVODEVICEMSG_WARNING_STREAM_READ, "Stream read took more than 200ms on " + stream.ToString() + ". Time=" + MiliSecs + "ms");
                    }
                }
                StatusNumOK++;
            }
            catch
            {
                StatusNumError++;
                throw;
            }
            finally
            {
                if (timeout > 0)
                {
                    stream.SetReadTimeout(oldTimeout);
                }
            }
            // Runs only after success, because an exception is rethrown before reaching this
            // point.
            if (ComDelay > 0)
            {
                Thread.Sleep(ComDelay);
            }
        }

        public void ClearStatus()
        {
            StatusNumError = 0;
            StatusNumOK = 0;
        }

        /// <summary>
        /// Keeps reading into the raw array and re-decoding it from the start until the command
        /// holds its full declared data length, then discards any remaining input.
        /// </summary>
        public void ReceiveCommand(IFentevoCommunicationStream stream)
        {

            byte[] raw = new byte[MAX_BUFFER_LEN];
            int rawLen = stream.Read(ref raw, 0);
            _CmdLen = DecodeCC(raw, rawLen);

            while (!IsCommandComplete())
            {

                rawLen += stream.Read(ref raw, rawLen);
                _CmdLen = DecodeCC(raw, rawLen);
            }
            stream.Clear();
        }

        /// <summary>
        /// Reverses EncodeCCAndWrite by writing into _Buffer from index 0: raw CC 01 CC CC 02
        /// becomes CC 01 CC 02 with length 4.
        /// </summary>
        private int DecodeCC(byte[] raw, int rawLen)
        {
            int len = 0;
            for (int i = 0; i < rawLen; i++)
            {
                _Buffer[len++] = raw[i];
                if (i > 0 && raw[i] == 0xCC && i + 1 < rawLen && raw[i + 1] == 0xCC)
                    i++;
            }
            return len;
        }

        public void SendReply(IFentevoCommunicationStream stream)
        {
            stream.Write(_Reply, _ReplyLen);
        }


        #region Find
        #region Sending
        public void SendFindRequest(IFentevoCommunicationStream stream)
        {
            EncodeCCAndWrite(stream, _Buffer, _CmdLen);
        }
        #endregion

        #region Receiving
        /// <summary>
        /// Scans for 13-byte records whose first byte has high nibble 0xE and whose byte at offset
        /// 3 is 0x09, and collects the byte at offset 1 of each.
        /// </summary>
        public byte[] ReceiveFindResponses(IFentevoCommunicationStream stream)
        {
            List<byte> list = new List<byte>();

            int recLen = stream.Read(ref _Reply, _ReplyLen);
            for (int i = 0; i < recLen; i += 13)
            {
                // Moves forward one byte at a time to resynchronise on the next record start; the
                // check on recLen - 13 stops before an incomplete record.
                while (i <= recLen - 13 && ((_Reply[i] & 0xF0) != 0xE0 || _Reply[i + 3] != 0x09))
                {
                    i++;
                }

                if (i <= recLen - 13)
                {
                    list.Add(_Reply[i + 1]);
                }
            }

            return list.ToArray();
        }
        #endregion
        #endregion

        public void Dispose()
        {
        }
    }
}
