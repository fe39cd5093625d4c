// Stand-in for zkemkeeper.CZKEMClass, the ZK terminal SDK (a COM component on Windows). One object
// is one connection: Connect_Net joins the terminal simulated at that host and port (ZKTerminal's
// registry; an address with no terminal refuses), and every other call reads or changes that
// terminal's users, cards, templates, time-zone slots, logs, clock and display. What happens at the
// terminal comes back through the events below. Errors are kept for GetLastError.
using System;

namespace zkemkeeper
{
    public class CZKEMClass
    {
        /// <summary>Error codes kept for GetLastError.</summary>
        public const int ErrorNone = 0;
        public const int ErrorNotConnected = -1;
        public const int ErrorNoTerminal = -2;
        public const int ErrorNoData = -3;

        private ZKTerminal terminal;
        private int lastError;
        /// <summary>Card number set by SetStrCardNumber for the next SetUserInfo.</summary>
        private string stagedCard = "";

        public event Action<int> OnHIDNum;
        public event Action<int> OnVerify;
        public event Action OnFinger;
        public event Action<int> OnFingerFeature;
        public event Action<int, int, int, int> OnEnrollFinger;
        public event Action OnConnected;
        public event Action<int, int, int> OnAlarm;
        public event Action<int> OnDoor;
        public event Action<int> OnKeyPress;
        public event Action<int, int, int, int, int, int, int, int, int, int> OnAttTransaction;
        public event Action<string, int, int, int, int, int, int, int, int, int, int> OnAttTransactionEx;

        internal void RaiseHIDNum(int card) { OnHIDNum?.Invoke(card); }
        internal void RaiseVerify(int userId) { OnVerify?.Invoke(userId); }
        internal void RaiseKeyPress(int key) { OnKeyPress?.Invoke(key); }
        internal void RaiseAttTransactionEx(string enrollNumber, int isInValid, int attState, int verifyMethod, int year, int month, int day, int hour, int minute, int second, int workCode)
        {
            OnAttTransactionEx?.Invoke(enrollNumber, isInValid, attState, verifyMethod, year, month, day, hour, minute, second, workCode);
        }

        public bool Connect_Net(string ip, int port)
        {
            Disconnect();
            ZKTerminal found = ZKTerminal.Find(ip, port);
            if (found == null)
            {
                lastError = ErrorNoTerminal;
                return false;
            }
            lock (found.Locker) found.Clients.Add(this);
            terminal = found;
            lastError = ErrorNone;
            return true;
        }

        public void Disconnect()
        {
            ZKTerminal t = terminal;
            terminal = null;
            if (t != null)
            {
                lock (t.Locker) t.Clients.Remove(this);
            }
        }

        public bool GetLastError(ref int errorCode)
        {
            errorCode = lastError;
            return true;
        }

        /// <summary>
        /// Runs a call on the connected terminal under its lock; without a connection it fails with
        /// ErrorNotConnected. The call itself sets lastError where it fails.
        /// </summary>
        private bool Call(Func<ZKTerminal, bool> action)
        {
            ZKTerminal t = terminal;
            lastError = t == null ? ErrorNotConnected : ErrorNone;
            if (t == null) return false;
            lock (t.Locker) return action(t);
        }

        private bool Fail(int error)
        {
            lastError = error;
            return false;
        }

        private bool WithUser(int enrollNumber, Action<ZKTerminal.User> action)
        {
            return Call(t =>
            {
                ZKTerminal.User user;
                if (!t.Users.TryGetValue(enrollNumber, out user)) return Fail(ErrorNoData);
                action(user);
                return true;
            });
        }

        public bool StartIdentify()
        {
            return Call(t => { t.EnrollUser = -1; t.EnrollFinger = -1; return true; });
        }

        public bool StartEnroll(int userId, int fingerId)
        {
            return Call(t => { t.EnrollUser = userId; t.EnrollFinger = fingerId; return true; });
        }

        public bool CancelOperation()
        {
            return StartIdentify();
        }

        /// <summary>Flags: 1 attendance log, 2 fingerprint templates, 5 user info.</summary>
        public bool ClearData(int machineNumber, int dataFlag)
        {
            return Call(t =>
            {
                switch (dataFlag)
                {
                    case 1: t.AttendanceLog.Clear(); return true;
                    case 2: t.Templates.Clear(); return true;
                    case 5: t.Users.Clear(); return true;
                    default: return Fail(ErrorNoData);
                }
            });
        }

        /// <summary>Creates or updates the user; the card set by SetStrCardNumber goes with it.</summary>
        public bool SetUserInfo(int machineNumber, int enrollNumber, string name, string password, int privilege, bool enabled)
        {
            return Call(t =>
            {
                ZKTerminal.User user;
                if (!t.Users.TryGetValue(enrollNumber, out user)) t.Users[enrollNumber] = user = new ZKTerminal.User();
                user.Name = name;
                user.Password = password;
                user.Privilege = privilege;
                user.Enabled = enabled;
                user.Card = stagedCard;
                stagedCard = "";
                return true;
            });
        }

        public bool SetUserInfoEx(int machineNumber, int enrollNumber, int verifyStyle, ref byte reserved)
        {
            return WithUser(enrollNumber, u => u.VerifyStyle = verifyStyle);
        }

        public bool SetUserTZStr(int machineNumber, int enrollNumber, string timeZones)
        {
            return WithUser(enrollNumber, u => u.TimeZones = timeZones);
        }

        public bool SetStrCardNumber(string cardNumber)
        {
            return Call(t => { stagedCard = cardNumber; return true; });
        }

        public bool SetUserTmpExStr(int machineNumber, string enrollNumber, int fingerIndex, int flag, string tmpData)
        {
            return Call(t =>
            {
                int user;
                if (!int.TryParse(enrollNumber, out user) || !t.Users.ContainsKey(user)) return Fail(ErrorNoData);
                t.Templates[user + "/" + fingerIndex] = new ZKTerminal.Template { Flag = flag, Data = tmpData };
                return true;
            });
        }

        public bool GetUserTmpExStr(int machineNumber, string enrollNumber, int fingerIndex, out int flag, out string tmpData, out int tmpLength)
        {
            ZKTerminal.Template template = null;
            bool found = Call(t => t.Templates.TryGetValue(enrollNumber + "/" + fingerIndex, out template) || Fail(ErrorNoData));
            flag = found ? template.Flag : 0;
            tmpData = found ? template.Data : "";
            tmpLength = tmpData.Length;
            return found;
        }

        /// <summary>With no such template there is nothing to do: false, with error 0.</summary>
        public bool DelUserTmp(int machineNumber, int enrollNumber, int fingerIndex)
        {
            return Call(t => t.Templates.Remove(enrollNumber + "/" + fingerIndex));
        }

        public bool SetTZInfo(int machineNumber, int tzIndex, string tz)
        {
            return Call(t => { t.TimeSlots[tzIndex] = tz; return true; });
        }

        public bool SetDeviceTime2(int machineNumber, int year, int month, int day, int hour, int minute, int second)
        {
            return Call(t => { t.SetClock(new DateTime(year, month, day, hour, minute, second)); return true; });
        }

        /// <summary>Info 2 is the terminal's machine number; it holds no other info.</summary>
        public bool GetDeviceInfo(int machineNumber, int info, ref int value)
        {
            int result = 0;
            bool ok = Call(t =>
            {
                // Only info 2 answers in this stub, and every other number fails with ErrorNoData;
                // the SDK's GetDeviceInfo answers many other info numbers as well.
                if (info != 2) return Fail(ErrorNoData);
                result = t.MachineNumber;
                return true;
            });
            if (ok) value = result;
            return ok;
        }

        public bool GetFirmwareVersion(int machineNumber, ref string version)
        {
            string result = null;
            bool ok = Call(t => { result = t.FirmwareVersion; return true; });
            if (ok) version = result;
            return ok;
        }

        public bool GetSDKVersion(ref string version)
        {
            // Gives this stub assembly's version, unlike the SDK, which reports the version of its
            // own library.
            version = typeof(CZKEMClass).Assembly.GetName().Version.ToString();
            return true;
        }

        public bool GetSerialNumber(int machineNumber, out string serialNumber)
        {
            string result = "";
            bool ok = Call(t => { result = t.SerialNumber; return true; });
            serialNumber = result;
            return ok;
        }

        /// <summary>The terminal restarts: every connection to it is dropped.</summary>
        public bool RestartDevice(int machineNumber)
        {
            return Call(t =>
            {
                foreach (CZKEMClass client in t.Clients) client.terminal = null;
                t.Clients.Clear();
                return true;
            });
        }

        public bool ClearLCD()
        {
            return Call(t => { for (int i = 0; i < t.Display.Length; i++) t.Display[i] = ""; return true; });
        }

        public bool WriteLCD(int row, int column, string text)
        {
            return Call(t =>
            {
                if (row < 0 || row >= t.Display.Length) return Fail(ErrorNoData);
                t.Display[row] = t.Display[row].PadRight(column).Substring(0, column) + text;
                return true;
            });
        }

        public bool EnableClock(int enabled)
        {
            return Call(t => { t.ClockShown = enabled != 0; return true; });
        }
    }
}
