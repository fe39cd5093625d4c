/*
 * Supporting types for a ZK device controller: a user record, constants and enums whose values
 * pass to and from the device, and a class holding the controller's live state. UserInfo derives
 * its text card id from the numeric card; ZKControllerState groups connection details, pending
 * event and key-press data, fingerprint enrollment progress, last card read and text display
 * timing.
 */
using System;
using System.Collections.Generic;

namespace PelmeRia.Controllers.ZK
{
    internal class UserInfo
    {
        public int Id;
        public string Name;
        public int Card;
        public string CardID;
        public string PIN;

        /// <summary>
        /// CardID is the decimal form of pcard, so 1234 gives "1234"; PIN starts empty.
        /// </summary>
        public UserInfo(int pid, string pname, int pcard)
        {
            Id = pid;
            Name = pname;
            Card = pcard;
            CardID = pcard.ToString();
            PIN = "";
        }
    }

    class ZKProSDKDefinitions
    {
        internal const int MAX_FUNCTION_RETRIES = 1;
        internal const int INVALID_USER = -1;

        internal enum ClearDataFlags
        {
            AttendanceData = 1,
            FingerPrintTemplates = 2,
            OperationRecords = 4,
            UserInfo = 5
        }

        internal enum Buttons
        {
            Menu = 10,
            Ok = 11,
            Esc = 12,
            Up = 13,
            Down = 14,
            /// <summary>
            /// Digit buttons use the character codes of '0' to '9'.
            /// </summary>
            Btn0 = 48,
            Btn1 = 49,
            Btn2 = 50,
            Btn3 = 51,
            Btn4 = 52,
            Btn5 = 53,
            Btn6 = 54,
            Btn7 = 55,
            Btn8 = 56,
            Btn9 = 57
        }

        internal enum DoorStatus
        {
            Closed = 0,
            Open = 1
        }

        internal enum DeviceInfoType
        {
            MaxAdmins = 1,
            DaviceNum = 2,
            Language = 3,
            Idelduration = 4
        }

        internal enum UserPrivileges
        {
            CommonUser = 0,
            Enroller = 1,
            Admin = 2,
            SuperAdmin = 3
        }

        internal enum UserVerifyStyle
        {
            FP_OR_PW_OR_RF = 0,
            FP = 1,
            PIN = 2,
            PW = 3,
            RF = 4,
            FP_OR_PW = 5,
            FP_OR_RF = 6,
            PW_OR_RF = 7,
            PIN_AND_FP = 8,
            FP_AND_PW = 9,
            FP_AND_RF = 10,
            PW_AND_RF = 11,
            FP_AND_PW_AND_RF = 12,
            PIN_AND_FP_AND_PW = 13,
            FP_AND_RF_OR_PIN = 14
        }
    }

    public class ZKControllerState
    {
        public string serialNumber = "";
        public string sdkVersion = "";
        public string firmwareVersion = "";
        public bool isConnected;

        public enum EnrollmentStatuses
        {
            NotEnrolling,
            Enrolling,
            EnrollFailed,
            EnrollSuccessfull
        }

        private enum OperationStates
        {
            Unoperational,
            Connecting,
            Disconnectiong,
            Ready,
            EnrollingFinger,
            SendingData
        }

        public bool hasEventWaiting;
        public DateTime WaitingEventTime;
        public List<int> PressedKeys;
        public DateTime LastKeyTime;

        public bool isEnrollingFinger;
        public DateTime EnrollStart;
        public EnrollmentStatuses LastEnrollStatus;
        public int FingerScanCount;

        public ulong Card;
        public DateTime LastCardTime;

        public bool DisplayingText;
        public DateTime DisplayingTextStart;

        /// <summary>
        /// Only PressedKeys is created here; the other fields keep their default values until set
        /// elsewhere.
        /// </summary>
        public ZKControllerState()
        {
            PressedKeys = new List<int>();
        }
    }
}
