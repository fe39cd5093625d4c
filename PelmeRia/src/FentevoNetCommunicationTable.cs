using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PelmeRia
{
    /// <summary>
    /// Item of byte table handler.
    /// An item is described by its address, type, length, bit mask and shift.
    /// 
    /// A string is simply seqence of bytes.
    /// </summary>
    public class FentevoByteTableItem
    {
        /// <summary>
        /// One field of a record: its bytes start at _address relative to the table offset, each
        /// byte is ANDed with _mask, and "byte", "word" and "long" values are then shifted right by
        /// _shl when read.
        /// </summary>
        private int _address;
        private int _length;
        private byte _mask;
        private String _type;
        private int _shl=0;

        public FentevoByteTableItem(int pAddress, String pType, int pLength, Byte pMask, int pShl)
        {
            _address = pAddress;
            _length = pLength;
            _mask = pMask;
            _type = pType;
            _shl = pShl;
        }

        public FentevoByteTableItem(int pAddress, String pType, int pLength, Byte pMask) : this(pAddress, pType, pLength, pMask, 0)
        {

        }

        public FentevoByteTableItem(int pAddress, String pType, int pLength, String pMask) : this(pAddress, pType, pLength, Convert.ToByte(pMask, 2))
        {

        }

        public FentevoByteTableItem(int pAddress, String pType, int pLength, String pMask, int pShl) : this(pAddress, pType, pLength, Convert.ToByte(pMask, 2),pShl)
        {
            
        }

        public FentevoByteTableItem(int pAddress) : this(pAddress, "byte", 1, 0xFF)
        {

        }

        public FentevoByteTableItem(int pAddress, String pType, int pLength) : this(pAddress, pType, pLength, 0xFF)
        {

        }

        /// <summary>
        /// Set by FentevoByteTable.Add from the table's own flag, so any value assigned before
        /// adding the item is overwritten.
        /// </summary>
        public bool isLittleEndian=false;

        /// <summary>
        /// Get and extract bits for a singl byte value.
        /// </summary>
        /// <param name="data">the byte buffer.</param>
        /// <returns></returns>
        public object GetValue(byte[] data)
        {
            return GetValue(data, 0, 0);
        }

        public int GetAddress()
        {
            return _address;
        }
        public void SetAddress(int pAddress)
        {
            _address = pAddress;
        }

        public string GetType()
        {
            return this._type;
        }

        public int GetLength()
        {
            return this._length;
        }

        public byte GetMask()
        {
            return this._mask;
        }

        /// <summary>
        /// Get value.
        /// </summary>
        /// <param name="data">the byte buffer.</param>
        /// <param name="offset">offset for table.</param>
        /// <returns></returns>
        public object GetValue(byte[] data, int dataLen, int offset)
        {
            byte[] byteValue = new byte[_length];
            // The item address is relative to the current record, so the table offset selects
            // which record is read.
            int di = _address + offset;
            object valRet = null;

            // Any field that runs past the end of the buffer throws instead of reading a partial
            // value.
            if ((di + _length) > data.Length)
                throw new FentevoExceptionBadData("GetValue index out of range. Buffer too small.");

            for (int i = 0; i < _length; ++i)
            {
                // The mask is applied to every byte of the field, not only the first, so
                // multi-byte fields should normally use 0xFF.
                byteValue[i] = (byte)(data[di] & _mask);
                ++di;
            }
            switch (_type)
            {
                case "byte":
                    {
                        // A negative shift moves bits left instead, e.g. _shl = -2 turns masked
                        // 0x03 into 0x0C.
                        if (_shl >= 0)
                        {
                            valRet = (Byte)(byteValue[0] >> _shl);
                        }
                        else
                        {
                            valRet = (Byte)(byteValue[0] << Math.Abs(_shl));
                        }
                    }
                    break;
                case "word":
                    {
                        ushort s;
                        // A one-byte word is widened without any byte order, so isLittleEndian
                        // only matters when the length is 2.
                        if (_length == 1)
                        {
                            s = byteValue[0];
                        }
                        else
                        {
                            if (isLittleEndian)
                            {
                                // Example: bytes 0x34, 0x12 give 0x1234 in little endian and
                                // 0x3412 in big endian.
                                s = (ushort)(byteValue[1] * 256 + byteValue[0]);
                            }
                            else
                            {
                                s = (ushort)(byteValue[0] * 256 + byteValue[1]);
                            }
                        }
                        s >>= _shl;
                        valRet = s;
                    }
                    break;
                case "long":
                    {
                        uint i;
                        // Always reads four bytes, so a "long" item needs a length of at least 4
                        // or this indexes past byteValue.
                        if (!isLittleEndian)
                        {
                            i = byteValue[3];
                            i += (uint)byteValue[2] << 8;
                            i += (uint)byteValue[1] << 16;
                            i += (uint)byteValue[0] << 24;
                        }
                        else
                        {
                            i = byteValue[0];
                            i += (uint)byteValue[1] << 8;
                            i += (uint)byteValue[2] << 16;
                            i += (uint)byteValue[3] << 24;
                        }
                        i >>= _shl;
                        valRet = i;
                    }
                    break;
                case "string":
                    {
                        string s = "";
                        for (int i = 0; i < _length; i++)
                        {
                            s += (char)byteValue[i];
                        }

                        valRet = s;
                    }
                    break;
                case "data":
                    {
                        // A dataLen of zero means the item's declared length; a larger dataLen
                        // reads beyond the item and is not bounds checked against the buffer.
                        if (dataLen == 0)
                            dataLen = _length;

                        Byte[] dataBytes = new Byte[dataLen];
                        di = _address + offset;
                        for (int i = 0; i < dataLen; ++i)
                        {
                            dataBytes[i] = (byte)(data[di] & _mask);
                            ++di;
                        }
                        valRet = dataBytes;
                    }
                    break;
            }
            return valRet;
        }

        /// <summary>
        /// set value.
        /// </summary>
        /// <param name="data">byte buffer</param>
        /// <param name="value">value to set.</param>
        /// <param name="offset">table offset.</param>
        /// <returns></returns>
        public int SetValue(ref byte[] data, object value, int offset)
        {
            int di = _address + offset;
            if ((di + _length) > data.Length)
                throw new FentevoExceptionBadData("SetValue index out of range. Buffer too small.");

            return SetSingleValue(ref data, value, di);
        }

        public int SetSingleValue(ref byte[] data, object value, int absoluteOffset)
        {
            int retVal=_length;
            byte[] byteValue = new byte[_length];

            int di = absoluteOffset;
            if ((di + _length) > data.Length)
                throw new FentevoExceptionBadData("SetValue index out of range. Buffer too small.");
            for (int i = 0; i < _length; ++i)
            {
                // The current bytes are copied so bits outside the mask are kept when the new
                // value is merged in.
                byteValue[i] = (byte)(data[di] & (~_mask));
                byteValue[i] = data[di];
                ++di;
            }

            try
            {
                // An empty string is turned into "0" so the numeric conversions below accept it.
                if (value.GetType() == typeof(String))
                {
                    if (((String)value) == "" || value == null)
                        value = "0";
                }
                switch (_type)
                {
                    case "byte":
                        {
                            Byte b = 0;
                            b = Convert.ToByte(value);

                            // A true boolean sets every bit, so after masking all bits selected by
                            // the mask become 1.
                            if (value.GetType() == typeof(Boolean))
                            {
                                {
                                    bool B = Convert.ToByte(value) > 0 ? true : false;
                                    if (B)
                                        b = 0xFF;
                                }
                            }

                            // Shifting is the reverse of GetValue: the value is moved left by _shl
                            // before it is masked in, or right when _shl is negative.
                            if (_shl >= 0)
                                b <<= _shl;
                            else
                                b >>= Math.Abs(_shl);
                            byteValue[0] = (byte)((byteValue[0] & ~_mask) | ( b & _mask));
                        }
                        break;
                    case "word":
                        {
                            UInt16 w = 0;
                            w = Convert.ToUInt16(value);
                            w <<= _shl;
                            if (_length == 1)
                            {
                                // Only bits inside the mask change; bits outside it keep what was
                                // already in the buffer.
                                byteValue[0] = (byte)((byteValue[0] & (~_mask)) | ((w % 256) & _mask));
                            }
                            else
                            {
                                if (isLittleEndian)
                                {
                                    byteValue[0] = (byte)((byteValue[0] & (~_mask)) | ((w % 256) & this._mask));
                                    byteValue[1] = (byte)((byteValue[1] & (~_mask)) | ((w / 256) & this._mask));
                                }
                                else
                                {
                                    byteValue[0] = (byte)((byteValue[0] & (~_mask)) | ((w / 256) & this._mask));
                                    byteValue[1] = (byte)((byteValue[1] & (~_mask)) | ((w % 256) & this._mask));
                                }
                            }
                        }
                        break;
                    case "long":
                        {
                            UInt32 l = 0;
                            l = Convert.ToUInt32(value);
                            l <<= _shl;
                            // When the item order matches the machine order the bytes are taken as
                            // is; otherwise they are reversed, e.g. 0x01020304 becomes 01 02 03 04
                            // in big endian.
                            if (isLittleEndian == BitConverter.IsLittleEndian)
                            {
                                byteValue = BitConverter.GetBytes(l);
                            }
                            else
                            {
                                byte[] lb = BitConverter.GetBytes(l);
                                for (int i = 0; i < _length; i++)
                                {
                                    byteValue[i] = lb[3 - i];
                                }
                            }
                        }
                        break;
                    case "string":
                        {
                            String s = value.ToString();
                            ASCIIEncoding e = new ASCIIEncoding();
                            Byte[] bytes = e.GetBytes(s);
                            // Text longer than the field is cut off, and shorter text leaves the
                            // remaining bytes unchanged.
                            for (int i = 0; i < _length; i++)
                            {
                                if (i < bytes.Length)
                                    byteValue[i] = bytes[i];
                            }
                        }
                        break;
                    case "data":
                        {
                            // Raw data replaces the whole field and its own length decides how
                            // many bytes are written, which may be more or fewer than _length.
                            byte[] dataBytes = (byte[])value;
                            byteValue = dataBytes;
                            retVal = byteValue.Length;
                        }
                        break;
                }



                // set data
                di = absoluteOffset;
                // Writing is done only after conversion succeeded, so a failed conversion leaves
                // the buffer untouched.
                for (int i = 0; i < retVal; ++i)
                {
                    data[di] = byteValue[i];
                    ++di;
                }
            }
            catch (System.Exception)
            {
                // A value that cannot be converted, or data that does not fit in the buffer, is
                // refused, so the caller does not take the field as written.
                Console.WriteLine("FentevoByteTable : Error converting data : " + value);
                throw new FentevoExceptionBadData("FentevoByteTable : Error converting data : " + value);
            }
            // Returns the absolute position just after the written field, which the table uses to
            // track how much of its buffer is filled.
            return di;
        }
    }






    /// <summary>
    /// FentevoByteTable.
    /// </summary>
    public class FentevoByteTable
    {
        private Byte[] _Buffer;

        private Dictionary<string, FentevoByteTableItem> _Dict = new Dictionary<string, FentevoByteTableItem>();

        private int _LastAffected = 0;

        private int _RecordSize = 0;
        private int _Offset = 0;

        /// <summary>
        /// Passed to every item on Add, so all items in one table share the same byte order.
        /// </summary>
        private Boolean isLittleEndian = false;

        /// <summary>
        /// The internal buffer is fixed at this size; setting a value past it throws.
        /// </summary>
        public FentevoByteTable(int len, Boolean pIsLittleEndian = false)
        {
            _Buffer = new byte[len];
            isLittleEndian = pIsLittleEndian;
        }

        public FentevoByteTable(Boolean pIsLittleEndian = false) : this(4096, pIsLittleEndian)
        {
         
        }

        public Dictionary<string, FentevoByteTableItem> GetTableItems()
        {
            return _Dict;
        }

        public void SetRecordSize(int s)
        {
            _RecordSize = s;
        }
        public void SetOffset(int o)
        {
            _Offset = o;
        }
        public int GetOffset()
        {
            return _Offset;
        }
        /// <summary>
        /// Moves to the next record; the record size grows automatically to cover the furthest
        /// field added.
        /// </summary>
        public void NextRecord()
        {
            _Offset += _RecordSize;
        }
        public void FirstRecord()
        {
            _Offset = 0;
        }

        public void FillRecord(ref byte[] data, byte fillByte)
        {
            // Fills the current record in the caller's buffer, not in the table's internal buffer.
            for (int i = _Offset; i < _Offset + _RecordSize; i++)
                data[i] = fillByte;
        }



        /// <summary>
        /// Start a new record. The table buffer is invalidated so
        /// the row can be filled from scratch.
        /// </summary>
        public void NewRecord()
        {
            FirstRecord();
            _LastAffected = 0;
        }

        public int GetLastAffected()
        {
            return _LastAffected;
        }

        /// <summary>
        /// Returns the bytes from the start of the internal buffer up to the furthest position
        /// written so far.
        /// </summary>
        public Byte[] GetRecord()
        {
            Byte[] retVal = new Byte[_LastAffected];
            for (int i = 0; i < _LastAffected; ++i)
            {
                retVal[i] = _Buffer[i];
            }
            return retVal;
        }
        public Byte[] GetRecord(Byte[] data)
        {
            Byte[] retVal = new Byte[_RecordSize];
            Array.Copy(data, _Offset, retVal, 0, _RecordSize);
            return retVal;
        }

        public int GetRecordSize()
        {
            return _RecordSize;
        }

        public void Add(string key, FentevoByteTableItem item)
        {
            item.isLittleEndian = isLittleEndian;
            _Dict.Add(key, item);
            // Example: an item at address 10 with length 4 raises the record size to at least 14.
            if ((item.GetAddress() + item.GetLength()) > _RecordSize)
                _RecordSize = item.GetAddress() + item.GetLength();
        }

        public void Add(Dictionary<string, FentevoByteTableItem> pDict)
        {
            foreach (String key in pDict.Keys)
                Add(key, pDict[key]);
        }

        public Dictionary<string, FentevoByteTableItem> GetDictionary()
        {
            return _Dict;
        }

        public object GetValue(byte[] data, string key, int dataLen)
        {
            return _Dict[key].GetValue(data, dataLen, this._Offset);
        }
        public object GetValue(byte[] data, string key)
        {
            return GetValue(data, key, 0);
        }

        public string GetValueAsString(byte[] data, string key)
        {
            object obj = GetValue(data, key);
            if (obj is byte[])
            {
                System.Text.Encoding enc = System.Text.Encoding.ASCII;
                string s = enc.GetString((byte[])obj);
                return s;
            }

            return obj.ToString();
        }

        public string GetValueAsNumberString(byte[] data, string key)
        {
            object obj = GetValue(data, key);
            if (obj is byte[])
            {
                String s = "";

                foreach (byte b in (byte[])obj)
                {
                    s = s + (int)b + ",";
                }
                // Removes the trailing comma, so bytes 1, 2 give "1,2" and an empty array gives
                // "".
                if (s.Length>1)
                    if (s[s.Length - 1] == ',')
                        s = s.Substring(0, s.Length - 1);
                return s;
            }

            return obj.ToString();
        }

        public object GetValue(string key, int dataLen)
        {
            return GetValue(_Buffer, key, dataLen);
        }
        public object GetValue(string key)
        {
            return GetValue(_Buffer, key, 0);
        }
        public void SetValue(ref byte[] data, string key, object value)
        {
            int abs = _Dict[key].SetValue(ref data, value, this._Offset);
            // Tracks the furthest byte written so GetRecord knows how long the built record is.
            if (abs > _LastAffected)
                _LastAffected = abs;
        }
        public void SetValue(string key, object value)
        {
            SetValue(ref _Buffer, key, value);
        }

        public int GetAddressOf(string key)
        {
            return _Dict[key].GetAddress();
        }

        public int GetLengthOf(string key)
        {
            return _Dict[key].GetLength();
        }

        public Boolean ContainsKey(string key)
        {
            return _Dict.ContainsKey(key);
        }

        public FentevoByteTableItem GetItem(string key)
        {
            return _Dict[key];
        }

        public static byte[] GetSubArray(byte[] data, int start, int count)
        {
            byte[] retVal = new byte[count];
            for (int i = 0; i < count; i++)
            {
                retVal[i] = data[i + start];
            }
            return retVal;
        }


        public static uint ExtractBits(byte[] data, int start, int count)
        {
            return 0;
        }
        /// <summary>
        /// Bits are numbered from the most significant bit of the first byte, and the value is
        /// spread over the bytes it crosses.
        /// </summary>
        public static void SetBits(ref byte[] data, int start, int count, int value)
        {
            int f = start / 8;
            int s = start % 8;
            int e = start + count - 1;
            int l = e / 8;
            int readcount = 0;
            int lastBitCount = 0;
            for (int i = f; i <= l; i++)
            {
                int bt = (i - f) * 8;
                int d = 0;
                if (bt < s)
                    d = s;

                int c = count - readcount;
                if ((c + d) >= 8)
                    c = 8 - d;
                // As in GetBits, the first byte takes the high bits of the value, so the value is
                // split from its high end.
                SetBits(ref data[i], d, c, value >> (count - readcount - c));
                lastBitCount = c;
                readcount += c;
            }
        }


        /// <summary>
        /// Extract and return a int value represented by specified bits.
        /// </summary>
        /// <param name="data">byte array where the bits are in.</param>
        /// <param name="start">start of bits</param>
        /// <param name="count">bits count</param>
        public static int GetBits(byte[] data, int start, int count)
        {
            int f = start / 8;
            int s = start % 8;
            int e = start + count - 1;
            int l = e / 8;
            int retVal = 0;
            int readcount = 0;
            int lastBitCount = 0;
            for (int i = f; i <= l; i++)
            {
                int bt = (i - f) * 8;
                int d = 0;
                if (bt < s)
                    d = s;

                int c = count - readcount;
                if ((c + d) >= 8)
                    c = 8 - d;
                retVal = (retVal << c) + GetBits(data[i], d, c);
                lastBitCount = c;
                readcount += c;
            }
            return retVal;
        }
        public static int GetBits(byte data, int start, int count)
        {
            int tn = 7;
            // Converts an index counted from the MSB to a shift from the LSB, e.g. start 1, count
            // 3 gives a shift of 4 and mask 0x70.
            start = tn - start - count + 1;
            int msk = 1 << count;
            msk--;
            msk <<= start;
            msk %= 256;
            int ret = (data & msk) >> start;
            return (byte)ret;
        }

        public static void SetBits(ref byte data, int start, int count, int v)
        {
            int tn = 7; // numerowanie od MSB 
            start = tn - start - count + 1;
            int msk = 1 << count;
            msk--; // maska m³odszych bitów
            msk <<= start;
            msk %= 256;
            v <<= start;
            data = (byte)((data & (~msk)) | (v & msk));
        }
    }
}
