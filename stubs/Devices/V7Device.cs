// Stand-in for a V7 access controller on TCP 127.0.0.1. It answers the frames the library's
// FentevoV7Command sends (memory packet read and write, card write, find card, status and events,
// reset, set time, clear table, set present counter) from a memory image laid out as the library's
// FentevoV7Definitions reads it, with the checksum and counter rules of FentevoV7Command. Its
// model and version come from its settings. It logs an event for what happens to it: a function
// written to its function register, a card presented through PresentCard.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Devices
{
    public class V7Device : IDisposable
    {
        // Areas and offsets of the memory image, as the library's V7 definitions address them.
        protected const int SETTINGS = 0x20000, APPLICATION = 0x28010, FUNCTION = 0x28040, DISPLAY = 0x28050, USERS = 0x80000;
        private const int SET_ADDRESS = 8, SET_CRYPT = 10, SET_CARD_LENGTH = 0x0C, SET_OPEN_FOR = 0x34, SET_UNICODE = 0x5C;
        private const int APP_BUILD = 7, APP_PRESENT = 8, APP_TIME = 0x0A, APP_LAST_FUNCTION = 0x0E, APP_MODEL = 0x10,
            APP_VERSION = 0x14, APP_LAST_CARD = 0x16, APP_READER = 0x1A, APP_RESETS = 0x20, APP_ON_SECONDS = 0x24;
        private const int EVENTS_PER_REPLY = 16;

        // Table number of the clear table command and the memory it empties.
        private static readonly Dictionary<int, int[]> Tables = new Dictionary<int, int[]>
        {
            { 1, new[] { USERS, 0x100000 } }, { 2, new[] { 0x10008, 0x14000 } }, { 3, new[] { 0x14000, 0x18000 } },
            { 4, new[] { 0x1C000, 0x20000 } }, { 5, new[] { 0x24000, 0x28000 } }, { 6, new[] { 0x18000, 0x1C000 } },
            { 9, new[] { 0x38000, 0x3C000 } }, { 11, new[] { 0x70000, 0x80000 } }
        };

        protected readonly object sync = new object();
        private readonly Dictionary<int, byte> memory = new Dictionary<int, byte>(); // a byte never written reads 0xFF
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private readonly List<byte[]> unsent = new List<byte[]>();
        private TcpListener listener;
        private readonly int port;
        private readonly Stopwatch onTime = Stopwatch.StartNew();
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private DateTime clockSet = DateTime.Now;
        private readonly List<byte[]> events = new List<byte[]>();
        private int sentEvents;       // events of the last reply, dropped when the next poll acknowledges them
        private int sentToggle;
        private byte unlocked, blocked;
        private readonly DateTime[] openUntil = new DateTime[8];

        /// <summary>Text last written to the display area, decoded as the Unicode setting says.</summary>
        public string DisplayText { get; private set; } = "";

        public V7Device(int port, byte address, string model, string version, byte cardLength = 11)
        {
            this.port = port;
            Write(SETTINGS, new byte[0x100]);
            Write(SETTINGS + SET_ADDRESS, new[] { address });
            Write(SETTINGS + SET_CARD_LENGTH, new[] { cardLength });
            Write(SETTINGS + SET_UNICODE, new byte[] { 255 });
            Write(SETTINGS + SET_OPEN_FOR, new byte[] { 0, 100 }); // 5 s in 1/20 s
            Write(APPLICATION, new byte[0x30]);
            Write(APPLICATION + APP_MODEL, Encoding.ASCII.GetBytes((model ?? "").PadRight(4).Substring(0, 4)));
            int[] v = (version ?? "0.0.0").Split('.').Select(int.Parse).Concat(new[] { 0, 0, 0 }).ToArray();
            Write(APPLICATION + APP_VERSION, new[] { (byte)v[0], (byte)v[1] });
            Write(APPLICATION + APP_BUILD, new[] { (byte)v[2] });
        }

        /// <summary>Settings V7Port, V7Address, V7Model, V7Version, V7CardLength.</summary>
        public static V7Device FromSettings(IDictionary<string, string> s)
        {
            return new V7Device(int.Parse(s["V7Port"]), byte.Parse(s["V7Address"]), s["V7Model"], s["V7Version"], byte.Parse(s["V7CardLength"]));
        }

        public int Port { get { return listener == null ? port : ((IPEndPoint)listener.LocalEndpoint).Port; } }

        /// <summary>The address it answers, from its settings memory.</summary>
        public byte Address { get { return Read(SETTINGS + SET_ADDRESS, 1)[0]; } }

        public V7Device Start()
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
            return this;
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    lock (clients) clients.Add(client);
                    Push(new byte[0]);
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        /// <summary>
        /// A frame is 0xCC, then counter byte, address, checksum, data length (2 bytes) and data,
        /// with every later 0xCC doubled; a lone 0xCC starts a new frame.
        /// </summary>
        private void Serve(TcpClient client)
        {
            List<byte> frame = new List<byte>();
            bool inFrame = false, lastCC = false;
            try
            {
                NetworkStream stream = client.GetStream();
                int b;
                while ((b = stream.ReadByte()) >= 0)
                {
                    if (!inFrame)
                    {
                        inFrame = b == 0xCC;
                        lastCC = false;
                        frame.Clear();
                        continue;
                    }
                    if (lastCC)
                    {
                        lastCC = false;
                        if (b != 0xCC) frame.Clear();
                    }
                    else if (b == 0xCC)
                    {
                        lastCC = true;
                        continue;
                    }
                    frame.Add((byte)b);
                    if (frame.Count >= 5 && frame.Count == 5 + (frame[3] << 8 | frame[4]))
                    {
                        inFrame = false;
                        byte[] reply = Answer(frame.ToArray());
                        if (reply != null) stream.Write(reply, 0, reply.Length);
                    }
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            catch (InvalidOperationException) { }
            finally
            {
                lock (clients) clients.Remove(client);
                client.Close();
            }
        }

        /// <summary>
        /// Answers a frame to its address with a good checksum (sum of all bytes but the checksum,
        /// XOR the crypt byte of its settings): 3 bytes when there is no data, else counter,
        /// address, checksum of length and data (0xFC sent as 0xFD), length and data.
        /// </summary>
        private byte[] Answer(byte[] f)
        {
            lock (sync)
            {
                byte crypt = Read(SETTINGS + SET_CRYPT, 1)[0];
                int sum = 0;
                for (int i = 0; i < f.Length; i++)
                    if (i != 2) sum += f[i];
                if ((byte)(sum ^ crypt) != f[2] || f[1] != Address)
                    return null;

                byte[] data;
                try
                {
                    data = Command(f.Skip(5).ToArray());
                }
                catch (Exception e) when (e is IndexOutOfRangeException || e is ArgumentException)
                {
                    data = null;
                }
                if (data == null || data.Length > 255)
                    return null;

                byte counter = (byte)(0xE0 | (f[0] & 0x0F));
                if (data.Length == 0)
                    return new byte[] { counter, f[1], 0xFC };
                byte check = (byte)((data.Length + data.Sum(x => x)) ^ crypt);
                if (check == 0xFC) check = 0xFD;
                return new byte[] { counter, f[1], check, (byte)data.Length }.Concat(data).ToArray();
            }
        }

        /// <summary>Runs one command; an empty array is a reply without data, null no reply.</summary>
        private byte[] Command(byte[] d)
        {
            byte[] none = new byte[0];
            switch (d[0])
            {
                case 1: // reset
                    Write(APPLICATION + APP_RESETS, new[] { (byte)(Read(APPLICATION + APP_RESETS, 1)[0] + 1) });
                    unlocked = blocked = 0;
                    for (int i = 0; i < openUntil.Length; i++) openUntil[i] = DateTime.MinValue;
                    return none;
                case 3: // clear table
                    int[] range;
                    if (Tables.TryGetValue(d[1], out range))
                        foreach (int a in memory.Keys.Where(k => k >= range[0] && k < range[1]).ToList())
                            memory.Remove(a);
                    return none;
                case 4 when d[1] == 51: // set time
                    clockSet = new DateTime(2000 + d[2], d[3], d[4], d[5], d[6], d[7]);
                    clock.Restart();
                    return none;
                case 5: // memory packet write
                    int length = d[4] << 8 | d[5];
                    Write(PacketAddress(d), d.Skip(6).Take(length).ToArray());
                    Written(PacketAddress(d), length);
                    return none;
                case 6: // memory packet read
                    return Read(PacketAddress(d), d[4] << 8 | d[5]);
                case 7: // status and events
                    return StatusAndEvents(d[1]);
                case 8: // find card
                    int user = FindUser((uint)(d[1] << 16 | d[2] << 8 | d[3]));
                    return user < 0 ? new byte[] { 0xFF, 0xFF, 0xFF } : new[] { (byte)(user >> 16), (byte)(user >> 8), (byte)user };
                case 9: // card write
                    Write(PacketAddress(d), d.Skip(4).ToArray());
                    return none;
                case 18 when d[1] == 68: // set present counter
                    Write(APPLICATION + APP_PRESENT, new[] { d[2], d[3] });
                    return none;
            }
            return null;
        }

        private static int PacketAddress(byte[] d)
        {
            return d[1] << 16 | d[2] << 8 | d[3];
        }

        /// <summary>
        /// Seven status bytes, then up to 16 events of 8 bytes. Bit 4 of the poll flag turning over
        /// (with bit 5 clear) acknowledges the events of the last reply; the same bit again asks
        /// for them once more.
        /// </summary>
        private byte[] StatusAndEvents(byte flag)
        {
            if (sentEvents > 0 && (flag & 0x20) == 0 && (flag & 0x10) != sentToggle)
                events.RemoveRange(0, sentEvents);
            sentEvents = Math.Min(events.Count, EVENTS_PER_REPLY);
            sentToggle = flag & 0x10;
            return Status().Concat(events.Take(sentEvents).SelectMany(e => e)).ToArray();
        }

        private byte[] Status()
        {
            byte outputs = unlocked;
            for (int i = 0; i < openUntil.Length; i++)
                if (Now < openUntil[i]) outputs |= (byte)(1 << i);
            return new byte[] { 0, 0, outputs, blocked, 0, unlocked, (byte)(events.Count > 0 ? 0x80 : 0) };
        }

        private DateTime Now { get { return clockSet + clock.Elapsed; } }

        /// <summary>
        /// Time packed from the top bit down: year parity, month (4 bits), day (5), hour (5),
        /// minute (6), second (6), leaving the low 5 bits.
        /// </summary>
        private static uint PackTime(DateTime t)
        {
            return (uint)(t.Year % 2) << 31 | (uint)t.Month << 27 | (uint)t.Day << 22 | (uint)t.Hour << 17 | (uint)t.Minute << 11 | (uint)t.Second << 5;
        }

        private static byte[] BigEndian(uint v, int length)
        {
            byte[] b = new byte[length];
            for (int i = 0; i < length; i++) b[i] = (byte)(v >> (8 * (length - 1 - i)));
            return b;
        }

        /// <summary>An event: packed time with the reader in its low 5 bits, event, card (3 bytes).</summary>
        protected void Log(int reader, int eventId, uint card)
        {
            byte[] e = BigEndian(PackTime(Now) | (uint)(reader & 0x1F), 4).Concat(new[] { (byte)(eventId & 0x7F) }).Concat(BigEndian(card, 3)).ToArray();
            events.Add(e);
        }

        /// <summary>
        /// A card held to a reader: logged as a passage (3) when it is in the users table, else as
        /// an unknown card (16).
        /// </summary>
        public void PresentCard(int reader, uint card)
        {
            lock (sync)
            {
                Write(APPLICATION + APP_LAST_CARD, BigEndian(card, 4));
                Write(APPLICATION + APP_READER, new[] { (byte)reader });
                Log(reader, FindUser(card) >= 0 ? 3 : 16, card);
            }
        }

        /// <summary>Address of the user record holding the card, -1 when none does.</summary>
        private int FindUser(uint card)
        {
            int length = Read(SETTINGS + SET_CARD_LENGTH, 1)[0];
            if (length < 3) return -1;
            for (int a = USERS; a + length <= 0x100000; a += length)
            {
                byte[] c = Read(a, 3);
                uint found = (uint)(c[0] << 16 | c[1] << 8 | c[2]);
                if (found == 0xFFFFFF) break;
                if (found == card) return a;
            }
            return -1;
        }

        /// <summary>Called after a memory packet write: the function register and display act on it.</summary>
        protected virtual void Written(int address, int length)
        {
            if (address <= FUNCTION + 1 && address + length > FUNCTION)
                Execute(Read(FUNCTION, 1)[0], Read(FUNCTION + 1, 1)[0]);
            if (address < DISPLAY + 256 && address + length > DISPLAY)
                ShowDisplay();
        }

        /// <summary>
        /// Open pulses the reader's output for the open time of its settings; unlock, lock and
        /// toggle hold it; enable, disable and unblock change the reader's block. Each function is
        /// logged with its number as the event.
        /// </summary>
        private void Execute(byte reader, byte function)
        {
            int i = reader >= 1 && reader <= 8 ? reader - 1 : -1;
            byte bit = (byte)(i >= 0 ? 1 << i : 0);
            byte[] openFor = Read(SETTINGS + SET_OPEN_FOR, 2);
            switch (function)
            {
                case 1:
                    if (i >= 0) openUntil[i] = Now.AddMilliseconds((openFor[0] << 8 | openFor[1]) * 50);
                    break;
                case 2: unlocked |= bit; break;
                case 3:
                    unlocked &= (byte)~bit;
                    if (i >= 0) openUntil[i] = DateTime.MinValue;
                    break;
                case 4: unlocked ^= bit; break;
                case 7: case 9: blocked &= (byte)~bit; break;
                case 8: blocked |= bit; break;
            }
            Write(APPLICATION + APP_LAST_FUNCTION, new[] { function });
            Log(reader, function, 0);
        }

        /// <summary>Display text from offset 16 to its terminator: UTF-16 big-endian when the Unicode setting is 254, else ASCII.</summary>
        private void ShowDisplay()
        {
            byte[] text = Read(DISPLAY + 16, 240);
            if (Read(SETTINGS + SET_UNICODE, 1)[0] == 254)
            {
                int n = 0;
                while (n + 1 < text.Length && (text[n] != 0 || text[n + 1] != 0)) n += 2;
                DisplayText = Encoding.BigEndianUnicode.GetString(text, 0, n);
            }
            else
            {
                int n = Array.IndexOf(text, (byte)0);
                DisplayText = Encoding.ASCII.GetString(text, 0, n < 0 ? text.Length : n);
            }
        }

        /// <summary>Memory as a read answers it, with the status, clock and on time of the application area brought up to date.</summary>
        public byte[] Read(int address, int length)
        {
            lock (sync)
            {
                Poke(APPLICATION, Status());
                Poke(APPLICATION + APP_TIME, BigEndian(PackTime(Now), 4));
                Poke(APPLICATION + APP_ON_SECONDS, BigEndian((uint)onTime.Elapsed.TotalSeconds, 4));
                byte[] b = new byte[length];
                for (int i = 0; i < length; i++)
                {
                    byte v;
                    b[i] = memory.TryGetValue(address + i, out v) ? v : (byte)0xFF;
                }
                return b;
            }
        }

        public void Write(int address, byte[] data)
        {
            lock (sync) Poke(address, data);
        }

        private void Poke(int address, byte[] data)
        {
            for (int i = 0; i < data.Length; i++) memory[address + i] = data[i];
        }

        /// <summary>Sends bytes unasked to every connected client; with none they wait for the next one.</summary>
        protected void Push(byte[] data)
        {
            lock (clients)
            {
                unsent.Add(data);
                foreach (TcpClient c in clients)
                    foreach (byte[] d in unsent)
                        c.GetStream().Write(d, 0, d.Length);
                if (clients.Count > 0) unsent.Clear();
            }
        }

        public void Dispose()
        {
            if (listener != null) listener.Stop();
            lock (clients)
                foreach (TcpClient c in clients.ToList()) c.Close();
        }
    }
}
