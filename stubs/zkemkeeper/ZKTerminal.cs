// Stand-in for a ZK terminal on the network, the device behind zkemkeeper.CZKEMClass, simulated in
// process. Its settings are a static registry: Register(host, port) puts a terminal at that address,
// and CZKEMClass.Connect_Net connects only to a registered one (any other address refuses). A
// terminal holds its users (name, PIN, privilege, card, time zones, verify style), fingerprint
// templates, time-zone slots, attendance log, device info, clock and display; connected CZKEMClass
// objects change them. PresentCard and PressKey are what happens at the terminal: they raise the
// events on every connected CZKEMClass. Nothing here opens a socket.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace zkemkeeper
{
    public class ZKTerminal
    {
        /// <summary>Verify method reported for a card (the code's UserVerifyStyle.RF).</summary>
        public const int VerifyCard = 4;

        private static readonly ConcurrentDictionary<string, ZKTerminal> registry = new ConcurrentDictionary<string, ZKTerminal>();

        /// <summary>Puts a new terminal at host:port, replacing one already there.</summary>
        public static ZKTerminal Register(string host, int port)
        {
            ZKTerminal terminal = new ZKTerminal();
            terminal.SerialNumber = "ZK" + port;
            registry[host + ":" + port] = terminal;
            return terminal;
        }

        public static void Unregister(string host, int port)
        {
            ZKTerminal terminal;
            registry.TryRemove(host + ":" + port, out terminal);
        }

        internal static ZKTerminal Find(string host, int port)
        {
            ZKTerminal terminal;
            registry.TryGetValue(host + ":" + port, out terminal);
            return terminal;
        }

        public class User
        {
            public string Name;
            public string Password;
            public int Privilege;
            public bool Enabled;
            public string Card = "";
            public string TimeZones = "";
            public int VerifyStyle;
        }

        public class Template
        {
            public int Flag;
            public string Data;
        }

        public class AttendanceRecord
        {
            public int EnrollNumber;
            public int VerifyMethod;
            public DateTime Time;
        }

        internal readonly object Locker = new object();
        internal readonly List<CZKEMClass> Clients = new List<CZKEMClass>();
        private TimeSpan clockOffset = TimeSpan.Zero;

        public int MachineNumber = 1;
        public string SerialNumber;
        public string FirmwareVersion = "Ver 6.60";

        public readonly Dictionary<int, User> Users = new Dictionary<int, User>();
        /// <summary>Templates by "enroll number/finger index".</summary>
        public readonly Dictionary<string, Template> Templates = new Dictionary<string, Template>();
        /// <summary>Time-zone slots: seven days of HHmmHHmm.</summary>
        public readonly Dictionary<int, string> TimeSlots = new Dictionary<int, string>();
        public readonly List<AttendanceRecord> AttendanceLog = new List<AttendanceRecord>();
        public readonly string[] Display = { "", "", "", "" };
        public bool ClockShown = true;
        /// <summary>User and finger being enrolled; -1 while identifying.</summary>
        public int EnrollUser = -1;
        public int EnrollFinger = -1;

        public int Connections
        {
            get { lock (Locker) return Clients.Count; }
        }

        /// <summary>The terminal's clock.</summary>
        public DateTime Now
        {
            get { return DateTime.Now + clockOffset; }
        }

        internal void SetClock(DateTime time)
        {
            clockOffset = time - DateTime.Now;
        }

        /// <summary>
        /// A card held to the reader. The terminal reports the card number (as the 32-bit value it
        /// reads), then the verification: the enrolled, enabled user holding that card, or -1;
        /// a verified user is logged and reported as an attendance transaction.
        /// </summary>
        public bool PresentCard(uint card)
        {
            string number = card.ToString();
            KeyValuePair<int, User> user;
            DateTime time;
            CZKEMClass[] targets;
            lock (Locker)
            {
                user = Users.FirstOrDefault(u => u.Value.Card == number && u.Value.Enabled);
                time = Now;
                if (user.Value != null)
                {
                    AttendanceLog.Add(new AttendanceRecord { EnrollNumber = user.Key, VerifyMethod = VerifyCard, Time = time });
                }
                targets = Clients.ToArray();
            }
            foreach (CZKEMClass client in targets)
            {
                client.RaiseHIDNum(unchecked((int)card));
                client.RaiseVerify(user.Value != null ? user.Key : -1);
                if (user.Value != null)
                {
                    client.RaiseAttTransactionEx(user.Key.ToString(), 0, 0, VerifyCard, time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second, 0);
                }
            }
            return user.Value != null;
        }

        /// <summary>A key pressed on the keypad, by its key code.</summary>
        public void PressKey(int key)
        {
            CZKEMClass[] targets;
            lock (Locker) targets = Clients.ToArray();
            foreach (CZKEMClass client in targets)
            {
                client.RaiseKeyPress(key);
            }
        }
    }
}
