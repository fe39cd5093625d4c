// Stand-in for a V9 controller on the RS485 line of the FentevoSDKV9 SDK, simulated in process.
// The device keeps its memory tables by table number (the layouts are the ones the PelmeRia V9
// controller reads and writes: system setup, application record, user records, RAM records, key
// slots, MAC record, clock, events, files) and answers every call from that state:
// - it starts with the identity its settings give it (model, version, memory capacity, MAC, device
//   type) in the application record, the system setup at factory values and its address in it;
// - reading the application record shows its live state (event offsets, outputs, readers, version);
// - the clock runs from the time last written to the calendar table;
// - executing a door or reader function (or a macro) changes the outputs and readers and adds an
//   event record (event = function number), reset and re-initialise put outputs and readers back
//   at rest, factory defaults restore the factory tables at the factory address; a card presented
//   through PresentCard adds an event (3 when the card is in the user table, not lost and valid
//   today, else 16); the events table is read with the attributes the controller sends;
// - writes to the RAM records drive the fingerprint module (finger status at 0, template at 128)
//   and the protocol card reader (card status at 64, card data at 128);
// - Measure fills the measurement tables 30-35 and the table directory;
// - writing the firmware table and then executing it installs a signed image's version.
// Tables past their size answer OffsetOverflow/LenghtOverflow, tables it does not hold or that its
// settings refuse answer ProtectedTable.
using System;
using System.Collections.Generic;
using System.Linq;

namespace FentevoSDKV9
{
    public class SDKV9Device
    {
        public const byte EventGranted = 3;
        public const byte EventRefused = 16;
        private const int UserRecord = 32;
        private const int SensorRecord = 256;
        private const int FingerStatus = 0, CardStatus = 64, RecordData = 128, TemplateLength = 1024;

        public byte Address { get; private set; }
        public string Model { get; private set; }
        public int MemoryCapacity { get; private set; }
        /// <summary>Factory values, written at factory defaults (once by the constructor, again by function 39).</summary>
        public byte[] MacAddress = { 0x0C, 0x04, 0x00, 0x00, 0x00, 0x00 };
        public byte DeviceType = 4;
        public byte FactoryAddress = 255;
        /// <summary>Minutes between two measurement slots of a new measurement record.</summary>
        public int MeasureInterval = 15;
        /// <summary>Tables the device refuses (answers ProtectedTable).</summary>
        public readonly HashSet<SDKV9TableM> Refused = new HashSet<SDKV9TableM>();
        public readonly Dictionary<uint, byte[]> FingerTemplates = new Dictionary<uint, byte[]>();
        public SDKV9ProtocolCard ProtocolCard { get; private set; }

        private byte versionMajor, buildVersion;
        private ushort versionMinor;
        private readonly Dictionary<int, byte[]> tables = new Dictionary<int, byte[]>();
        private readonly Dictionary<int, int> used = new Dictionary<int, int>();
        private readonly List<byte[]> events = new List<byte[]>();
        private int confirmed, sent;
        private bool lastConfirmBit, pushArmed;
        private TimeSpan clock = TimeSpan.Zero;
        private byte outputs, outputsUnlocked, readersBlocked;
        private byte[] finger;

        public SDKV9Device(byte address, string model, byte versionMajor, ushort versionMinor, byte buildVersion, int memoryCapacity)
        {
            Model = model;
            this.versionMajor = versionMajor;
            this.versionMinor = versionMinor;
            this.buildVersion = buildVersion;
            MemoryCapacity = memoryCapacity;
            MacAddress[5] = address;
            Address = address;
            FactoryDefaults(address);
        }

        public DateTime Now
        {
            get { return DateTime.Now + clock; }
        }

        /// <summary>The bytes written to a table so far.</summary>
        public byte[] TableBytes(int table)
        {
            lock (SDKV9Devices.Sync)
            {
                return Bytes(table, 0, Used(table));
            }
        }

        /// <summary>A card is held to the reader: the device decides on it and logs the event.</summary>
        public void PresentCard(byte reader, uint card, byte key = 0)
        {
            lock (SDKV9Devices.Sync)
            {
                if (Sys()[20] == 3)
                    card &= 0xFFFFFF;
                byte[] user = Bytes((int)SDKV9TableM.Users, FindCard(card), UserRecord);
                bool known = Used((int)SDKV9TableM.Users) > 0 && GetLong(user, 4) == card;
                ushort today = PackDate(Now);
                bool granted = known && (user[12] & 0x04) == 0 && GetWord(user, 14) <= today && today <= GetWord(user, 16);
                AddEvent(granted ? EventGranted : EventRefused, reader, card, key, known ? (byte)(user[13] & 0x0F) : (byte)1);
            }
        }

        /// <summary>A finger is laid on the fingerprint sensor (its template as the sensor reads it).</summary>
        public void PresentFinger(byte[] template)
        {
            lock (SDKV9Devices.Sync)
            {
                finger = new byte[TemplateLength];
                Array.Copy(template, finger, Math.Min(template.Length, TemplateLength));
            }
        }

        /// <summary>A protocol card is put in the card reader; the reader renews an old key when told to.</summary>
        public void PresentProtocolCard(SDKV9ProtocolCard card)
        {
            lock (SDKV9Devices.Sync)
            {
                ProtocolCard = card;
                if ((Sys()[36] & 0x01) != 0 && card.Key.SequenceEqual(Bytes((int)SDKV9TableM.Keys, 32, 32)))
                    card.Key = Bytes((int)SDKV9TableM.Keys, 0, 32);
                byte[] r = Table((int)SDKV9TableM.Record, CardStatus + 64);
                r[CardStatus] = 0x03;
                PutLong(r, CardStatus + 4, (uint)card.Serial);
                PutLong(r, CardStatus + 8, (uint)(card.Serial >> 32));
                r[CardStatus + 29] = card.Type;
                r[CardStatus + 31] = 0;
            }
        }

        public void RemoveProtocolCard()
        {
            lock (SDKV9Devices.Sync)
            {
                ProtocolCard = null;
                Table((int)SDKV9TableM.Record, CardStatus + 64)[CardStatus] = 0;
            }
        }

        /// <summary>The sensor of a measurement table (30-35) reads a value now.</summary>
        public void Measure(int table, ushort value)
        {
            lock (SDKV9Devices.Sync)
            {
                DateTime t = Now;
                byte[] dir = Table((int)SDKV9TableM.TableM_Directory, table * 16 + 16);
                int current = dir.Skip(table * 16).Take(16).All(b => b == 0xFF) ? 0 : (int)GetLong(dir, table * 16 + 8);
                byte[] data = Table(table, current + SensorRecord);
                int at = current - SensorRecord;
                if (at < 0 || GetWord(data, at) != t.Year || data[at + 2] != t.Month || data[at + 3] != t.Day || data[at + 6] != MeasureInterval)
                {
                    at = current;
                    byte[] record = Enumerable.Repeat((byte)0xFF, SensorRecord).ToArray();
                    PutWord(record, 0, (ushort)t.Year);
                    record[2] = (byte)t.Month; record[3] = (byte)t.Day; record[4] = (byte)t.Hour; record[5] = (byte)t.Minute;
                    record[6] = (byte)MeasureInterval;
                    PutWord(record, 8, value);
                    PutWord(record, 10, value);
                    Put(table, (uint)at, record, SensorRecord);
                    Array.Clear(dir, table * 16, 16);
                    PutLong(dir, table * 16 + 8, (uint)(at + SensorRecord));
                    data = Table(table, at + SensorRecord);
                }
                int slot = (int)(t - t.Date).TotalMinutes / MeasureInterval;
                if (slot < (SensorRecord - 16) / 2)
                    PutWord(data, at + 16 + slot * 2, value);
                PutWord(data, at + 8, Math.Min(GetWord(data, at + 8), value));
                PutWord(data, at + 10, Math.Max(GetWord(data, at + 10), value));
                PutWord(Table((int)SDKV9TableM.ApplicationSetup, 256), 128 + (table - 30) * 2, value);
            }
        }

        // ----- calls of the line (under SDKV9Devices.Sync) -----

        internal byte[] CommKey
        {
            get { return Bytes((int)SDKV9TableM.Keys, 192, 32); }
        }

        internal int Read(int table, uint offset, uint length, ushort attributes, out byte[] reply)
        {
            reply = new byte[0];
            int check = Check(table, offset, length);
            if (check < 0)
                return check;
            switch ((SDKV9TableM)table)
            {
                case SDKV9TableM.TABLE_EVENTS:
                    return ReadEvents(attributes, (int)length, out reply);
                case SDKV9TableM.TimeCalendar:
                    DateTime t = Now;
                    byte[] c = Table(table, 8);
                    PutWord(c, 0, (ushort)t.Year);
                    c[2] = (byte)t.Month; c[3] = (byte)t.Day; c[4] = (byte)t.Hour; c[5] = (byte)t.Minute; c[6] = (byte)t.Second;
                    c[7] = (byte)t.DayOfWeek;
                    break;
                case SDKV9TableM.ApplicationSetup:
                    RefreshApplication();
                    break;
            }
            reply = Bytes(table, (int)offset, (int)length);
            return (int)length;
        }

        internal int Write(int table, uint offset, uint length, byte[] data)
        {
            int check = Check(table, offset, length);
            if (check < 0)
                return check;
            if (data == null || data.Length < length)
                return SDKV9ErrorsM.ShortDataArray;
            Put(table, offset, data, (int)length);
            switch ((SDKV9TableM)table)
            {
                case SDKV9TableM.TimeCalendar:
                    byte[] c = Table(table, 8);
                    try
                    {
                        clock = new DateTime(GetWord(c, 0), c[2], c[3], c[4], c[5], c[6]) - DateTime.Now;
                    }
                    catch (ArgumentException)
                    {
                    }
                    break;
                case SDKV9TableM.TABLE_EXECUTE:
                    if (length >= 2 && data[1] == (byte)SDKV9TableM.TABLE_FULL_FIRWARE_UPLOAD && !InstallFirmware())
                        return SDKV9ErrorsM.UnknownError;
                    break;
                case SDKV9TableM.Record:
                    if (offset < CardStatus)
                        FingerModule();
                    if (offset <= CardStatus + 31 && offset + length > CardStatus + 31 && data[CardStatus + 31 - offset] != 0)
                        CardReader();
                    break;
            }
            return (int)length;
        }

        internal int Clear(int table)
        {
            if (Capacity(table) == 0 || Refused.Contains((SDKV9TableM)table))
                return SDKV9ErrorsM.ProtectedTable;
            tables.Remove(table);
            used.Remove(table);
            return SDKV9ErrorsM.Success;
        }

        internal int Execute(byte reader, byte function)
        {
            byte bit = (byte)(reader >= 1 && reader <= 8 ? 1 << (reader - 1) : 0);
            switch (function)
            {
                case (byte)SDKV9FunctionsM.Unlock: outputs |= bit; outputsUnlocked |= bit; break;
                case (byte)SDKV9FunctionsM.Lock: outputs &= (byte)~bit; outputsUnlocked &= (byte)~bit; break;
                case (byte)SDKV9FunctionsM.Toggle: outputs ^= bit; outputsUnlocked ^= bit; break;
                case (byte)SDKV9FunctionsM.Enable:
                case (byte)SDKV9FunctionsM.Unblock: readersBlocked &= (byte)~bit; break;
                case (byte)SDKV9FunctionsM.Disable: readersBlocked |= bit; break;
                case (byte)SDKV9FunctionsM.Reset:
                case (byte)SDKV9FunctionsM.Reinitialize:
                    outputs = outputsUnlocked = readersBlocked = 0;
                    return SDKV9ErrorsM.Success;
                case (byte)SDKV9FunctionsM.FactoryDefaults:
                    FactoryDefaults(FactoryAddress);
                    return SDKV9ErrorsM.Success;
            }
            AddEvent(function, reader, 0, 0, 0);
            return SDKV9ErrorsM.Success;
        }

        /// <summary>The offset of the user record holding the card, or of its nearest neighbour.</summary>
        internal int FindCard(uint card)
        {
            byte[] users = Table((int)SDKV9TableM.Users, 0);
            int n = Used((int)SDKV9TableM.Users) / UserRecord;
            int lo = 0, hi = n - 1;
            while (lo <= hi)
            {
                int mid = (lo + hi) / 2;
                uint c = GetLong(users, mid * UserRecord + 4);
                if (c == card)
                    return mid * UserRecord;
                if (c < card)
                    lo = mid + 1;
                else
                    hi = mid - 1;
            }
            return Math.Max(0, Math.Min(lo, n - 1)) * UserRecord;
        }

        internal int CheckForWakeUp()
        {
            if (pushArmed && events.Count > confirmed)
            {
                pushArmed = false;
                return 1;
            }
            return 0;
        }

        internal void ChangeAddress(byte newAddress)
        {
            SDKV9Devices.Readdress(this, newAddress);
            Address = newAddress;
            Sys()[2] = newAddress;
        }

        // ----- device state -----

        private void FactoryDefaults(byte address)
        {
            tables.Clear();
            used.Clear();
            outputs = outputsUnlocked = readersBlocked = 0;
            ChangeAddress(address);
            byte[] sys = Sys();
            sys[0] = DeviceType;
            sys[20] = 4;
            PutLong(sys, 28, 19200);
            sys[640 + 31] = 0x5A;
            Table((int)SDKV9TableM.Keys, 336);
            Table((int)SDKV9TableM.Record, RecordData + TemplateLength);
            Table((int)SDKV9TableM.ApplicationSetup, 256);
            byte[] mac = Table((int)SDKV9TableM.MAC, 48);
            Array.Copy(MacAddress, mac, 6);
            mac[12] = versionMajor; mac[13] = buildVersion;
            PutWord(mac, 14, versionMinor);
            foreach (int t in new[] { (int)SDKV9TableM.Keys, (int)SDKV9TableM.Record, (int)SDKV9TableM.ApplicationSetup, (int)SDKV9TableM.MAC, (int)SDKV9TableM.SystemSetup })
                used[t] = tables[t].Length;
        }

        private void RefreshApplication()
        {
            byte[] app = Table((int)SDKV9TableM.ApplicationSetup, 256);
            PutLong(app, 0, (uint)(events.Count * 16));
            PutLong(app, 4, (uint)(confirmed * 16));
            app[10] = outputs; app[11] = readersBlocked; app[13] = outputsUnlocked;
            app[28] = versionMajor; app[29] = buildVersion;
            PutWord(app, 30, versionMinor);
            for (int i = 0; i < 4; i++)
                app[32 + i] = i < Model.Length ? (byte)Model[i] : (byte)0;
            Array.Copy(Bytes((int)SDKV9TableM.MAC, 0, 6), 0, app, 48, 6);
            byte[] sys = Sys();
            app[64] = sys[2]; app[66] = sys[0]; app[67] = sys[1];
        }

        private void AddEvent(byte id, byte reader, uint card, byte key, byte idType)
        {
            DateTime t = Now;
            byte[] e = new byte[16];
            PutLong(e, 0, card);
            e[8] = id;
            e[9] = (byte)(idType & 0x0F);
            PutWord(e, 10, PackDate(t));
            PutWord(e, 12, (ushort)(t.Hour << 11 | t.Minute << 5 | t.Second >> 1));
            e[14] = (byte)((t.Second & 1) << 7 | reader & 0x7F);
            e[15] = key;
            events.Add(e);
        }

        /// <summary>
        /// A read without ResetIndex whose ConfirmRead bit differs from the last read's confirms the
        /// batch sent last; the reply is the next unconfirmed events, as many as fit.
        /// </summary>
        private int ReadEvents(ushort attributes, int length, out byte[] reply)
        {
            reply = new byte[0];
            if ((attributes & SDKV9GetEventsTypeBAttribs.ReadPushType) != 0)
            {
                pushArmed = true;
                return 0;
            }
            bool bit = (attributes & SDKV9GetEventsTypeBAttribs.ConfirmRead) != 0;
            if ((attributes & SDKV9GetEventsTypeBAttribs.ResetIndex) == 0 && bit != lastConfirmBit)
                confirmed += sent;
            lastConfirmBit = bit;
            sent = Math.Min(events.Count - confirmed, length / 16);
            reply = events.Skip(confirmed).Take(sent).SelectMany(e => e).ToArray();
            return reply.Length;
        }

        /// <summary>Finger status word: 1 read template, 2 write template, 4 enroll, 8 finger present,
        /// 0x10 delete, 0x20 new image, 0x80 verify, 0x8000 error; error codes 3 exists, 5 no finger,
        /// 6 verify failed, 7 no such template.</summary>
        private void FingerModule()
        {
            byte[] r = Table((int)SDKV9TableM.Record, RecordData + TemplateLength);
            uint status = GetLong(r, FingerStatus);
            uint position = GetLong(r, FingerStatus + 4);
            ushort error = 0;
            byte[] template;
            if ((status & 0x01) != 0)
            {
                if (FingerTemplates.TryGetValue(position, out template))
                    Array.Copy(template, 0, r, RecordData, TemplateLength);
                else
                    error = 7;
                status &= ~0x01u;
            }
            if ((status & 0x02) != 0)
            {
                FingerTemplates[position] = r.Skip(RecordData).Take(TemplateLength).ToArray();
                status &= ~0x02u;
            }
            if ((status & 0x10) != 0)
            {
                if (position == 65535)
                    FingerTemplates.Clear();
                else if (!FingerTemplates.Remove(position))
                    error = 7;
                status &= ~0x10u;
            }
            if ((status & 0xA4) != 0)
            {
                if (finger == null)
                {
                    error = 5;
                    status |= 0x8000;
                }
                else
                {
                    byte[] image = Table((int)SDKV9TableM.FingerImage, 1 + 7600);
                    for (int i = 0; i < 7600; i++)
                        image[1 + i] = finger[i % TemplateLength];
                    used[(int)SDKV9TableM.FingerImage] = image.Length;
                    r[FingerStatus + 22] = 0;
                    status = (status | 0x08) & ~0x20u;
                    if ((status & 0x04) != 0 && FingerTemplates.ContainsKey(position))
                    {
                        error = 3;
                        status |= 0x8000;
                    }
                    else if ((status & 0x04) != 0)
                        FingerTemplates[position] = (byte[])finger.Clone();
                    if (error == 0 && (status & 0x80) != 0 && !(FingerTemplates.TryGetValue(position, out template) && template.SequenceEqual(finger)))
                    {
                        error = 6;
                        status |= 0x8000;
                    }
                    status &= ~0x84u;
                }
            }
            PutLong(r, FingerStatus, status);
            PutWord(r, FingerStatus + 8, error);
        }

        /// <summary>
        /// Runs the command the controller put in the card status record on the card in the reader:
        /// 1 read file, 2 write file, 3 format, 4 create application, 5 create file, 7 change key,
        /// 8/9 delete. Access needs the card's key in the key slot asked for (0xFF: current, then
        /// old); a file reads back only under the content key in the default slot.
        /// </summary>
        private void CardReader()
        {
            byte[] r = Table((int)SDKV9TableM.Record, RecordData + TemplateLength);
            byte command = r[CardStatus + 31];
            SDKV9ProtocolCard card = ProtocolCard;
            ushort error = 0;
            r[CardStatus + 31] = 0;
            if (card == null)
            {
                r[CardStatus] = 0;
                return;
            }
            ulong requested = GetLong(r, CardStatus + 12) | (ulong)GetLong(r, CardStatus + 16) << 32;
            int length = Math.Min((int)GetLong(r, CardStatus + 24), TemplateLength);
            byte keyNr = r[CardStatus + 28];
            int file = r[CardStatus + 30] & 0x7F;
            byte[] keys = Bytes((int)SDKV9TableM.Keys, 0, 192);
            Func<int, byte[]> slot = n => keys.Skip(n * 32).Take(32).ToArray();
            byte[] contents;
            if (requested != 0 && requested != card.Serial)
                error = 0x70;
            else if (!(keyNr <= 5 ? card.Key.SequenceEqual(slot(keyNr)) : card.Key.SequenceEqual(slot(0)) || card.Key.SequenceEqual(slot(1))))
                error = 0x64;
            else
            {
                switch (command)
                {
                    case 1:
                        if (!card.Files.TryGetValue(file, out contents))
                            error = 0x67;
                        else if (!card.ContentKey.SequenceEqual(slot(2)))
                            error = 0x6A;
                        else
                            Array.Copy(contents.Concat(new byte[length]).ToArray(), 0, r, RecordData, length);
                        break;
                    case 2:
                        card.Files[file] = r.Skip(RecordData).Take(length).ToArray();
                        card.ContentKey = slot(2);
                        break;
                    case 3: card.Files.Clear(); break;
                    case 4: break;
                    case 5:
                        if (!card.Files.ContainsKey(file))
                            card.Files[file] = new byte[length];
                        break;
                    case 7: card.Key = slot(0); break;
                    case 8:
                    case 9: card.Files.Remove(file); break;
                    default: error = 0x6B; break;
                }
            }
            r[CardStatus] = 0x02;
            PutWord(r, CardStatus + 2, error);
            PutLong(r, CardStatus + 4, (uint)card.Serial);
            PutLong(r, CardStatus + 8, (uint)(card.Serial >> 32));
            r[CardStatus + 29] = card.Type;
        }

        /// <summary>
        /// Installs the image in the firmware table if it carries the signature the controller puts
        /// on it: whole 256-byte pages, header words summing to 0, a last page of column sums; the
        /// version comes from bytes 4110 (minor) and 4111 (build).
        /// </summary>
        private bool InstallFirmware()
        {
            int length = Used((int)SDKV9TableM.TABLE_FULL_FIRWARE_UPLOAD);
            byte[] image = Bytes((int)SDKV9TableM.TABLE_FULL_FIRWARE_UPLOAD, 0, length);
            if (length < 8192 + 256 || length % 256 != 0)
                return false;
            uint sum = 0;
            for (int i = 0; i < 32; i += 4)
                sum += GetLong(image, i);
            byte[] columns = new byte[256];
            for (int i = 0; i < length - 256; i++)
                if (i < 4096 || i >= 4352)
                    columns[i % 256] += image[i];
            if (sum != 0 || !columns.SequenceEqual(image.Skip(length - 256)))
                return false;
            versionMajor = 9;
            versionMinor = image[4110];
            buildVersion = image[4111];
            return true;
        }

        // ----- tables -----

        private int Capacity(int table)
        {
            if (table >= 30 && table <= 35)
                return 16 * SensorRecord;
            if (table >= 128 && table <= 177)
                return 1 << 18;
            switch ((SDKV9TableM)table)
            {
                case SDKV9TableM.SystemSetup: return 1024;
                case SDKV9TableM.ApplicationSetup: return 256;
                case SDKV9TableM.Users: return MemoryCapacity * UserRecord;
                case SDKV9TableM.Names: return MemoryCapacity * 64;
                case SDKV9TableM.Record: return RecordData + TemplateLength;
                case SDKV9TableM.Keys: return 512;
                case SDKV9TableM.MAC: return 64;
                case SDKV9TableM.TimeCalendar: return 8;
                case SDKV9TableM.FingerImage: return 8192;
                case SDKV9TableM.TABLE_EVENTS: return 256;
                case SDKV9TableM.TABLE_EXECUTE: return 2;
                case SDKV9TableM.TABLE_FULL_FIRWARE_UPLOAD: return 1 << 20;
                case SDKV9TableM.TableM_Directory: return 256 * 16;
            }
            return Enum.IsDefined(typeof(SDKV9TableM), table) ? 1 << 16 : 0;
        }

        private int Check(int table, uint offset, uint length)
        {
            int capacity = Capacity(table);
            if (capacity == 0 || Refused.Contains((SDKV9TableM)table))
                return SDKV9ErrorsM.ProtectedTable;
            if (offset > capacity)
                return SDKV9ErrorsM.OffsetOverflow;
            if (offset + length > capacity)
                return SDKV9ErrorsM.LenghtOverflow;
            return SDKV9ErrorsM.Success;
        }

        private int Used(int table)
        {
            int n;
            return used.TryGetValue(table, out n) ? n : 0;
        }

        /// <summary>The table's bytes, grown to at least size; bytes never written read 0xFF.</summary>
        private byte[] Table(int table, int size)
        {
            byte[] data;
            if (!tables.TryGetValue(table, out data))
                data = new byte[0];
            if (data.Length < size)
            {
                byte[] grown = Enumerable.Repeat((byte)0xFF, size).ToArray();
                Array.Copy(data, grown, data.Length);
                if (table == (int)SDKV9TableM.SystemSetup || table == (int)SDKV9TableM.Keys || table == (int)SDKV9TableM.Record
                    || table == (int)SDKV9TableM.ApplicationSetup || table == (int)SDKV9TableM.MAC)
                    Array.Clear(grown, data.Length, size - data.Length);
                data = grown;
            }
            tables[table] = data;
            return data;
        }

        private byte[] Sys()
        {
            return Table((int)SDKV9TableM.SystemSetup, 1024);
        }

        private byte[] Bytes(int table, int offset, int length)
        {
            byte[] data = Table(table, offset + length);
            byte[] result = new byte[length];
            Array.Copy(data, offset, result, 0, length);
            return result;
        }

        private void Put(int table, uint offset, byte[] data, int length)
        {
            byte[] t = Table(table, (int)offset + length);
            Array.Copy(data, 0, t, offset, length);
            used[table] = Math.Max(Used(table), (int)offset + length);
        }

        private static ushort PackDate(DateTime d)
        {
            return (ushort)((d.Year % 100) << 9 | d.Month << 5 | d.Day);
        }

        private static ushort GetWord(byte[] b, int i)
        {
            return (ushort)(b[i] | b[i + 1] << 8);
        }

        private static uint GetLong(byte[] b, int i)
        {
            return (uint)(b[i] | b[i + 1] << 8 | b[i + 2] << 16 | b[i + 3] << 24);
        }

        private static void PutWord(byte[] b, int i, ushort v)
        {
            b[i] = (byte)v;
            b[i + 1] = (byte)(v >> 8);
        }

        private static void PutLong(byte[] b, int i, uint v)
        {
            PutWord(b, i, (ushort)v);
            PutWord(b, i + 2, (ushort)(v >> 16));
        }
    }

    /// <summary>A protocol card for the simulated card reader: its type and serial, the key it opens
    /// with, the key its contents were written under, and its files by number.</summary>
    public class SDKV9ProtocolCard
    {
        public byte Type;
        public ulong Serial;
        public byte[] Key = new byte[32];
        public byte[] ContentKey = new byte[32];
        public Dictionary<int, byte[]> Files = new Dictionary<int, byte[]>();
    }
}
