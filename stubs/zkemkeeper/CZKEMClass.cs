// Stand-in for zkemkeeper.CZKEMClass, the ZK terminal SDK (a COM component on Windows). The
// terminal is simulated in process: what is written to it (users, their time zones and templates,
// time slots, clock, display lines) is kept here and read back from here. Connect_Net connects
// only to a terminal simulated at that address; until terminal stand-ins exist (the ZK terminals'
// issue), none is, so it fails and every other call answers "not connected".
using System;
using System.Collections.Generic;

namespace zkemkeeper
{
    public class CZKEMClass
    {
        /// <summary>Error codes kept for GetLastError.</summary>
        public const int ErrorNone = 0;
        public const int ErrorNotConnected = -1;
        public const int ErrorNoTerminal = -2;
        public const int ErrorNoData = -3;

        private bool connected;
        private int lastError;
        private string host;
        private int port;

        private readonly Dictionary<int, string[]> users = new Dictionary<int, string[]>();
        private readonly Dictionary<int, string> userTimeZones = new Dictionary<int, string>();
        private readonly Dictionary<int, int> verifyStyles = new Dictionary<int, int>();
        private readonly Dictionary<string, string> templates = new Dictionary<string, string>();
        private readonly Dictionary<int, string> timeSlots = new Dictionary<int, string>();
        private readonly List<string> attendanceLogs = new List<string>();
        private readonly string[] lcd = new string[4];
        private string cardNumber = "";
        private bool clockEnabled = true;
        private TimeSpan clockOffset = TimeSpan.Zero;
        private int enrollUser = -1;
        private int enrollFinger = -1;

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

        public bool Connect_Net(string ip, int port)
        {
            host = ip;
            this.port = port;
            // No terminal is simulated at any address yet.
            connected = false;
            lastError = ErrorNoTerminal;
            return connected;
        }

        public void Disconnect()
        {
            connected = false;
        }

        public bool GetLastError(ref int errorCode)
        {
            errorCode = lastError;
            return true;
        }

        private bool Ready()
        {
            lastError = connected ? ErrorNone : ErrorNotConnected;
            return connected;
        }

        public bool StartIdentify()
        {
            if (!Ready()) return false;
            enrollUser = -1;
            enrollFinger = -1;
            return true;
        }

        public bool StartEnroll(int userId, int fingerId)
        {
            if (!Ready()) return false;
            enrollUser = userId;
            enrollFinger = fingerId;
            return true;
        }

        public bool CancelOperation()
        {
            return StartIdentify();
        }

        public bool ClearData(int machineNumber, int dataFlag)
        {
            if (!Ready()) return false;
            switch (dataFlag)
            {
                case 1: attendanceLogs.Clear(); break;
                case 2: templates.Clear(); break;
                case 5: users.Clear(); userTimeZones.Clear(); verifyStyles.Clear(); templates.Clear(); break;
                default: lastError = ErrorNoData; return false;
            }
            return true;
        }

        public bool SetUserInfo(int machineNumber, int enrollNumber, string name, string password, int privilege, bool enabled)
        {
            if (!Ready()) return false;
            users[enrollNumber] = new[] { name, password, privilege.ToString(), enabled.ToString() };
            return true;
        }

        public bool SetUserInfoEx(int machineNumber, int enrollNumber, int verifyStyle, ref byte reserved)
        {
            if (!Ready()) return false;
            verifyStyles[enrollNumber] = verifyStyle;
            return true;
        }

        public bool SetUserTZStr(int machineNumber, int enrollNumber, string timeZones)
        {
            if (!Ready()) return false;
            userTimeZones[enrollNumber] = timeZones;
            return true;
        }

        public bool SetStrCardNumber(string cardNumber)
        {
            if (!Ready()) return false;
            this.cardNumber = cardNumber;
            return true;
        }

        public bool SetUserTmpExStr(int machineNumber, string enrollNumber, int fingerIndex, int flag, string tmpData)
        {
            if (!Ready()) return false;
            templates[enrollNumber + "/" + fingerIndex] = tmpData;
            return true;
        }

        public bool GetUserTmpExStr(int machineNumber, string enrollNumber, int fingerIndex, out int flag, out string tmpData, out int tmpLength)
        {
            flag = 0;
            tmpData = "";
            tmpLength = 0;
            if (!Ready()) return false;
            if (!templates.TryGetValue(enrollNumber + "/" + fingerIndex, out tmpData))
            {
                tmpData = "";
                lastError = ErrorNoData;
                return false;
            }
            flag = 1;
            tmpLength = tmpData.Length;
            return true;
        }

        public bool DelUserTmp(int machineNumber, int enrollNumber, int fingerIndex)
        {
            if (!Ready()) return false;
            if (templates.Remove(enrollNumber + "/" + fingerIndex)) return true;
            lastError = ErrorNoData;
            return false;
        }

        public bool SetTZInfo(int machineNumber, int tzIndex, string tz)
        {
            if (!Ready()) return false;
            timeSlots[tzIndex] = tz;
            return true;
        }

        public bool SetDeviceTime2(int machineNumber, int year, int month, int day, int hour, int minute, int second)
        {
            if (!Ready()) return false;
            clockOffset = new DateTime(year, month, day, hour, minute, second) - DateTime.Now;
            return true;
        }

        public bool GetDeviceInfo(int machineNumber, int info, ref int value)
        {
            if (!Ready()) return false;
            // Info 2: the number of enrolled users.
            if (info != 2)
            {
                lastError = ErrorNoData;
                return false;
            }
            value = users.Count;
            return true;
        }

        public bool GetFirmwareVersion(int machineNumber, ref string version)
        {
            if (!Ready()) return false;
            return true;
        }

        public bool GetSDKVersion(ref string version)
        {
            version = typeof(CZKEMClass).Assembly.GetName().Version.ToString();
            return true;
        }

        public bool GetSerialNumber(int machineNumber, out string serialNumber)
        {
            serialNumber = "";
            if (!Ready()) return false;
            serialNumber = host + ":" + port;
            return true;
        }

        public bool RestartDevice(int machineNumber)
        {
            if (!Ready()) return false;
            connected = false;
            return true;
        }

        public bool ClearLCD()
        {
            if (!Ready()) return false;
            for (int i = 0; i < lcd.Length; i++) lcd[i] = "";
            return true;
        }

        public bool WriteLCD(int row, int column, string text)
        {
            if (!Ready()) return false;
            if (row < 0 || row >= lcd.Length)
            {
                lastError = ErrorNoData;
                return false;
            }
            lcd[row] = (lcd[row] ?? "").PadRight(column).Substring(0, column) + text;
            return true;
        }

        public bool EnableClock(int enabled)
        {
            if (!Ready()) return false;
            clockEnabled = enabled != 0;
            return true;
        }
    }
}
