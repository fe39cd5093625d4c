#region Includes
using System;
using System.Collections.Generic;
using System.Linq;

using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;

using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;

#endregion Includes


namespace PelmeRia.Controllers.ZK
{
    /// <summary>
    /// PelmeRia controller implementation for ZKTeco Pro SDK terminals
    /// </summary>
    public partial class ZKProSDK : CommonControllerBase, IFentevoController, IDisposable
    {

        #region members
        /// <summary>
        /// messages logging object
        /// </summary>
        private IMessageLog logger = MessageLogFactory.GetMessageLogger(typeof(ZKProSDK), "");

        /// <summary>
        /// ZK COM component
        /// </summary>
        private zkemkeeper.CZKEMClass axCZKEM1;

        /// <summary>
        /// state of the device on execution level.
        /// </summary>
        private ZKControllerState controllerState;

        /// <summary>
        /// list of events waiting to be fetched from controller
        /// </summary>
        private List<FentevoEvent> unProcessedEventQueue;

        /// <summary>
        /// object used to store state while processing events nad authorisaiton
        /// </summary>
        private FentevoEvent pendingEvent;

        protected uint CardMask = 0xFFFFFFFF;

        /// <summary>
        /// device sync locker
        /// </summary>
        private object deviceLocker;

        /// <summary>
        /// Mapping between PelmeRia User Directions and Wiegand Reader numbers on ZK-s
        /// </summary>
        private byte[] DoorToReader =
        {
            (byte) 1,
            (byte) 2,
            (byte) 3,
            (byte) 4,
            (byte) 5,
            (byte) 6,
            (byte) 7,
            (byte) 8,
            (byte) 9,
            (byte) 10,
            (byte) 11,
            (byte) 12,
            (byte) 13,
            (byte) 14,
            (byte) 15,
            (byte) 16
        };

        /// <summary>
        /// seconds a text stays on the display before the clock is restored
        /// </summary>
        private int LCDTime = 4;
        #endregion members


        /// <summary>
        /// constructor - initializes internal objects
        /// </summary>
        /// <param name="id">controller address</param>
        public ZKProSDK(int id) : base(id)
        {
            deviceLocker = new object();
            pendingEvent = new FentevoEvent();
            unProcessedEventQueue = new List<FentevoEvent>();
            controllerState = new ZKControllerState();
        }

        /// <summary>
        /// log messages using a shorthand method
        /// </summary>
        /// <param name="msgLevel">log level</param>
        /// <param name="msg">log messsae</param>
        /// <param name="function">function calling this</param>
        /// <param name="dbgLevel">debuging level, to be used when deciding what events to be written to log, higher value mean less likely</param>
        /// <param name="e">exception object to bve logged if one is present</param>
        private void Log(Message msgLevel, string msg, string function, int dbgLevel, Exception e = null)
        {
            logger.LogMessage(msgLevel, "Device: " + DeviceId + " " + msg, "", function, e, dbgLevel);
        }

        /// <summary>
        /// Gets the Wiegand Reader (in ZK terms) number for a given direction (in Fentevo terms)
        /// </summary>
        /// <param name="door">direction number (1-16)</param>
        /// <returns>wiegand number for direction</returns>
        public byte GetDoorReader(int door)
        {
            // Directions are 1-based. A value outside 1 to 16 throws IndexOutOfRangeException.
            return DoorToReader[door - 1];
        }

        /// <summary>
        /// Gets the direction by wiegand reader number.
        /// </summary>
        /// <param name="reader">wiegand reader (1-16)</param>
        /// <returns>ordinal number of the direction</returns>
        public byte GetReaderDoor(int reader)
        {
            for (int i = 0; i < DoorToReader.Length; i++)
            {
                // Reverse lookup. The first direction mapped to this reader wins, and 0 means the
                // reader is not mapped.
                if (reader == DoorToReader[i]) return (byte)(i + 1);
            }
            return 0;
        }
        
        /// <summary>
        /// Sets the Wiegand Reader (in ZK terms) number for a given direction (in Fentevo terms)
        /// </summary>
        /// <param name="door">direction number (1-16)</param>
        /// <param name="reader">wiegand number for direction</param>
        private void SetDoorReader(int door, byte reader)
        {
            DoorToReader[door - 1] = reader;
        }

        /// <summary>
        /// Adds the peripheral parameters to the device object
        /// </summary>
        /// <remarks>this function is called before performing an operation on the device, after creating the object</remarks>
        public void Add(FentevoData settings)
        {
            Add(settings, TimeZoneInfo.Local);
        }

        /// <summary>
        /// Adds the peripheral parameters to the device object
        /// </summary>
        /// <param name="settings">FentevoData initalization settings</param>
        /// <param name="timeZone">time zone</param>
        public void Add(FentevoData settings, TimeZoneInfo timeZone)
        {
            Log(Message.INFO, "IN ", "Add", 10);
            Add_base(settings, timeZone);
            Log(Message.INFO, "OUT ", "Add", 10);
        }

        /// <summary>
        /// Test function to set data.
        /// </summary>
        /// <param name="intervals">time intervals.</param>
        /// <param name="users">users</param>
        /// <remarks>Test function, this is the first attempt at setting data.</remarks>
        public void ZKGetTestData(ref Dictionary<Tuple<int, int, int, int, int>, PelmeRiaTimeInterval> intervals, ref List<PelmeRiaUser> users)
        {
            logger.LogMessage(Message.DEBUG5, "IN", "", "ZKGetTestData");

            intervals = new Dictionary<Tuple<int, int, int, int, int>, PelmeRiaTimeInterval>();

            PelmeRiaTimeInterval ti = new PelmeRiaTimeInterval();
            ti.Id = 0;
            ti.Function = 1;
            ti.DoNotSend = false;
            ti.From = new DateTime(2017, 1, 1, 8, 0, 0);
            ti.To = new DateTime(2017, 1, 1, 10, 0, 0);
            ti.Monday = true;
            ti.Tuesday = true;
            ti.Wednesday = true;
            ti.Thursday = true;
            ti.Friday = true;
            ti.Saturday = true;
            ti.Sunday = true;
            ti.Holiday = true;
            intervals.Add(Tuple.Create<int, int, int, int, int>(ti.Id, ti.Function, ti.AlternativeFunction, ti.IntervalFunction, ti.OutputsOverride), ti);

            ti = new PelmeRiaTimeInterval();
            ti.Id = 1;
            ti.Function = 1;
            ti.DoNotSend = false;
            ti.From = new DateTime(2017, 1, 1, 0, 0, 0);
            ti.To = new DateTime(2017, 1, 1, 0, 0, 0);
            ti.Monday = true;
            ti.Tuesday = true;
            ti.Wednesday = true;
            ti.Thursday = true;
            ti.Friday = true;
            ti.Saturday = true;
            ti.Sunday = true;
            ti.Holiday = true;
            intervals.Add(Tuple.Create<int, int, int, int, int>(ti.Id, ti.Function, ti.AlternativeFunction, ti.IntervalFunction, ti.OutputsOverride), ti);

            users = new List<PelmeRiaUser>();
            for (int i = 1; i < 50; i++)
            {
                PelmeRiaUser u = new PelmeRiaUser();
                u.Id = i;
                u.Name = "User " + i;
                u.CardID = (1000 + i).ToString();
                int tiset = i % 2;
                u.Intervals.Add(new PelmeRiaUserTimeInterval(tiset, 1, 1, 0, 0, 0, 0, 0, 0, false));
                users.Add(u);
            }
            logger.LogMessage(Message.DEBUG5, "OUT", "", "ZKGetTestData");
        }

        private void ZKTestSend()
        {
            logger.LogMessage(Message.DEBUG5, "IN", "", "ZKTestSend");
            Dictionary<Tuple<int, int, int, int, int>, PelmeRiaTimeInterval> intervals = new Dictionary<Tuple<int, int, int, int, int>, PelmeRiaTimeInterval>();
            List<PelmeRiaUser> users = new List<PelmeRiaUser>();

            ZKGetTestData(ref intervals, ref users);
            SetData(users, intervals, null, null, null, false);

            logger.LogMessage(Message.DEBUG5, "OUT", "", "ZKTestSend");
        }

        /// <summary>
        /// Set the pre-initialized ZK communication line.
        /// </summary>
        /// <param name="ZKSDKline">ZK communcation line in zkemkeeper.CZKEMClass format.</param>
        public void SetCommunicationLine(zkemkeeper.CZKEMClass ZKSDKline)
        {

        }

        /// <summary>
        /// connects to the device using TCP
        /// </summary>
        public void Connect()
        {
            Log(Message.INFO, "IN ", "Connect", 10);
            // Returns at once while the state says connected. A dropped link is only noticed after
            // Disconnect clears the flag.
            if (controllerState.isConnected == true)
            {
                return;
            }

            if (axCZKEM1 == null)
            {
                axCZKEM1 = new zkemkeeper.CZKEMClass();
            }
            else // if we are not null it means that we tried to create connection
            {   // with the device and the connection failed ( no responde received
                // A COM object already exists, so the last attempt did not leave a live
                // connection. It is disconnected before retrying.
                Disconnect();
            }

            int idwErrorCode = 0;
            // Only "Socket" tries to connect. Any other transport leaves isConnected false and
            // goes to the error branch.
            switch (InitSettings.Get("Transport"))
            {
                
                case "SerialPort":
                    break;

                case "USB":
                    break;
                case "Socket":
                    ConnectNet();
                    break;
            }

           
            if (controllerState.isConnected == true)
            {
                Log(Message.INFO, "Connected successfully ", "Connect", 10);
                RegisterEvents();
                // The terminal address is fixed at 1 for every SDK call after connecting.
                _Address = 1;
                // synch clock
                SetTime(DateTime.Now);

                RestoreDisplay();
                
                controllerState.LastEnrollStatus = ZKControllerState.EnrollmentStatuses.NotEnrolling;
                // Puts the terminal back into identification mode after connecting, so verify and
                // transaction events are raised.
                if (!axCZKEM1.StartIdentify())
                {
                    Log(Message.ERROR, "StartIdentify failed with error: " + ZKGetLastError(), "Connect", 3);
                }
            }
            else
            {
                // get last error
                axCZKEM1.GetLastError(ref idwErrorCode);
                Log(Message.ERROR, "Connection failed with error:" + idwErrorCode, "ConnectNet", 3);
            }
            Log(Message.INFO, "OUT ", "Connect", 10);
        }

        /// <summary>
        /// try to discover and establish the connection with the ZK terminal
        /// </summary>
        /// <returns>connection status</returns>
        /// <remarks>this operation may take several seconds before completion depending
        /// on the network topology</remarks>
        private bool ConnectNet()
        {
            Log(Message.INFO, "IN ", "ConnectNet", 10);
            string host = InitSettings.Get("Host");
            int port = Convert.ToInt32(InitSettings.Get("Port"));
            controllerState.isConnected = axCZKEM1.Connect_Net(host, port);
            Log(Message.INFO, "OUT ", "ConnectNet", 10);
            return controllerState.isConnected;
        }

        /// <summary>
        /// disconnects from the device
        /// </summary>
        public void Disconnect()
        {
            Log(Message.INFO, "IN ", "Disconnect", 10);
            lock (deviceLocker)
            {
                // The SDK disconnect and event unregistering only run when a connection was
                // recorded. The flag is cleared either way.
                if ((axCZKEM1 != null) && (controllerState.isConnected == true))
                {
                    axCZKEM1.Disconnect();
                    Log(Message.INFO, "Disconnected ", "Disconnect", 10);
                    UnRegisterEvents();
                }
                else
                    Log(Message.INFO, "Disconnected ", "Disconnect", 10);

                controllerState.isConnected = false;
            }
            Log(Message.INFO, "OUT ", "Disconnect", 10);
        }

        #region Async events from ZK

        /// <summary>
        /// Process reception of a 125 kHz RFID card
        /// </summary>
        /// <param name="cardNumber">card id</param>
        private void OnHidNum(int cardNumber)
        {
            Log(Message.INFO, "IN card= " + cardNumber, "OnHidNum", 10);
            // Automatically converting an int (or long, in most cases) into a byte 
            // will lead to overflow  problems whenever your number is bigger or smaller than 
            // what the destination type can            hold. 
            if (cardNumber > 0) // it's positive, cast directly
            {
                controllerState.Card = Convert.ToUInt64(cardNumber);
            }
            else //  it's a negative number
            {
                // A negative value is reinterpreted as its 32-bit two's-complement bit pattern, so
                // the card keeps the number the terminal printed on it. For example, -292562805
                // becomes 4002404491. Zero also takes this branch and stays 0.
                controllerState.Card = (UInt32)cardNumber;
                // e.g. -292562805 becomes 4002404491 - which is way out of int's range; so using uint                
                Log(Message.INFO, "Negative card, cast to unsigned= " + controllerState.Card, "OnHidNum", 10);
            }
            controllerState.LastCardTime = DateTime.Now;
            Log(Message.INFO, "OUT ", "OnHidNum", 10);
        }


        /// <summary>
        /// notifies of a verify operation success
        /// </summary>
        /// <param name="userId">user id</param>
        private void OnUserVerify(int userId)
        {
            Log(Message.INFO, "IN ZK userId= " + userId, "OnUserVerify", 10);
            // Only userId -1 creates an event here. Verified users are reported through
            // OnAttTransactionEx instead.
            if (userId == -1)
            {
                //creating pending event
                CreatePendingEvent(0, EventId.FINGERPRINT_ACCESS, DateTime.Now);
            }
            Log(Message.INFO, "OUT ", "OnUserVerify", 10);
        }

        /// <summary>
        /// finger scanned event handler
        /// </summary>
        private void OnFinger()
        {
            Log(Message.INFO, "IN ", "OnFingerEvent", 10);
            controllerState.FingerScanCount += 1;
            Log(Message.INFO, "OUT ", "OnFingerEvent", 10);
        }

        /// <summary>
        /// event triggered on finger feature for user with pin
        /// </summary>
        /// <param name="score">score</param>
        private void OnFingerFeature(int score)
        {
            Log(Message.INFO, "IN score= " + score, "OnFingerFeature", 10);
            if (EnrollProgress != null)
            {
                SetEnrollProgress(EnrollProgress.Progress + 5, "Scanned finger, score: " + score, 1);
                // After exactly the third scan during enrollment, the template is read through
                // OnEnrollFinger. Each scan also moves progress forward by 5.
                if (controllerState.FingerScanCount == 3)
                {
                    OnEnrollFinger(tplInfo.UserReferenceId, (int)tplInfo.Finger, 0, 0);
                }
            }

            Log(Message.INFO, "OUT ", "OnFingerFeature", 10);
        }

        /// <summary>
        /// Finger prints acquisition complete
        /// </summary>
        /// <param name="EnrollNumber">ZK enroll number of user to be enrolled</param>
        /// <param name="FingerIndex">index of teh finger</param>
        /// <param name="ActionResult">action result</param>
        /// <param name="TemplateLength">template length</param>
        private void OnEnrollFinger(int EnrollNumber, int FingerIndex, int ActionResult, int TemplateLength)
        {
            Log(Message.INFO, "IN ", "OnEnrollFinger", 10);

            bool abort = false;
            // This guard keeps a second trigger, for example the SDK's own enroll callback after
            // the third-scan call, from reading the template twice.
            if (!controllerState.isEnrollingFinger)
            {
                Log(Message.WARNING, "OUT - OnEnrollFinger called, but not in enrolling state", "OnEnrollFinger", 10);
                return;
            }

            // These calls dereference EnrollProgress, so they assume EnrollFinger has run first.
            SetEnrollProgress(EnrollProgress.Progress + 10, "Finger enrolled...", 1);

            string template = "";
            int Flag = 0;
            int TemplateLen = 0;

            SetEnrollProgress(EnrollProgress.Progress + 10, "Reading template...", 1);

            if (axCZKEM1.GetUserTmpExStr(_Address, tplInfo.UserReferenceId.ToString(), (int)tplInfo.Finger, out Flag, out template, out TemplateLen))
            {
                Log(Message.INFO, "GetUserTmpEx: Flag: " + Flag + " template len: " + TemplateLen, "OnEnrollFinger", 10);
                tplInfo.Template = template;
                tplInfo.TemplateSize = TemplateLen;
                SetEnrollProgress(100, "Got template...", 0);
                controllerState.LastEnrollStatus = ZKControllerState.EnrollmentStatuses.EnrollSuccessfull;
            }
            else
            {
                Log(Message.ERROR, "GetUserTmpExStr failed with error: " + ZKGetLastError() + " for userId: " +
                    tplInfo.UserId + " ZK userId: " + tplInfo.UserReferenceId + " finger: " +(int)tplInfo.Finger,
                    "OnEnrollFinger", 10);
                SetEnrollProgress(100, "Failed to get template...", -1);
                controllerState.LastEnrollStatus = ZKControllerState.EnrollmentStatuses.EnrollFailed;
                abort = true;
            }



            // Returns the terminal to identification mode whether the template read succeeded or
            // not.
            if (!axCZKEM1.StartIdentify())
            {
                Log(Message.ERROR, "StartIdentify failed with error: " + ZKGetLastError(), "OnEnrollFinger", 10);
            }
            controllerState.isEnrollingFinger = false;
            Log(Message.INFO, "OUT ", "OnEnrollFinger", 10);
        }

        /// <summary>
        /// physically connected to device (IN terminal) event
        /// </summary>
        private void OnConnected()
        {
            Log(Message.INFO, "IN ", "OnConnected", 10);
            Log(Message.INFO, "OUT ", "OnConnected", 10);
        }

        /// <summary>
        /// catch alarm event on device
        /// </summary>
        /// <param name="AlarmType">type of alarm</param>
        /// <param name="EnrollNumber">ZK userid</param>
        /// <param name="Verified">verified or not</param>
        /// <remarks>EnrollNumber and Verified will be 0 during a non-user alarm</remarks>
        private void OnAlarm(int AlarmType, int EnrollNumber, int Verified)
        {
            Log(Message.INFO, "IN AlarmType= " + AlarmType, "OnAlarm", 10);
            Log(Message.INFO, "OUT ", "OnAlarm", 10);
        }

        /// <summary>
        /// handler for event trigger on exiting terminal
        /// </summary>
        /// <param name="EventType">type of event</param>
        private void OnDoor(int EventType)
        {
            Log(Message.INFO, "IN EventType= " + EventType, "OnDoor", 10);
            Log(Message.INFO, "OUT ", "OnDoor", 10);
        }

        /// <summary>
        /// Key press event
        /// </summary>
        /// <param name="key">key value</param>
        private void OnKeyPress(int key)
        {
            Log(Message.INFO, "IN Key= " + key, "OnKeyPress", 10);
            controllerState.PressedKeys.Add(key);
            controllerState.LastKeyTime = DateTime.Now;
            Log(Message.INFO, "OUT ", "OnKeyPress", 10);
        }

        /// <summary>
        /// transaction log event
        /// </summary>
        /// <remarks>Terminal event processing is started from here, all code runs on a seperate thread (not the main one)</remarks>
        private void OnAttTransaction(int EnrollNumber, int IsInValid, int AttState, int VerifyMethod, int Year, int Month, int Day, int Hour, int Minute, int Second)
        {
            Log(Message.INFO, "IN ZK User= " + EnrollNumber, "OnAttTransaction", 10);
            Log(Message.INFO, "OUT ", "OnAttTransaction", 10);
        }
        
        /// <summary>
        /// received log event information - V10 newer firmware, ethernet terminals
        /// </summary>
        /// <param name="EnrollNumber">ZK userId (not sure)</param>
        /// <param name="IsInValid">valid user</param>
        /// <param name="AttState">attendance state</param>
        /// <param name="VerifyMethod">verification method</param>
        /// <param name="Year">event year</param>
        /// <param name="Month">event month</param>
        /// <param name="Day">event day</param>
        /// <param name="Hour">event hour</param>
        /// <param name="Minute">event minute</param>
        /// <param name="Second">event seconds</param>
        /// <param name="WorkCode">work code</param>
        /// <remarks>Terminal event processing is started from here, all code runs on a seperate thread (not the main one)</remarks>
        private void OnAttTransactionEx(string EnrollNumber, int IsInValid, int AttState, int VerifyMethod, int Year, int Month, int Day, int Hour, int Minute, int Second, int WorkCode)
        {
            Log(Message.INFO, "IN ZK User= " + EnrollNumber + " VerifyMethod: " + VerifyMethod + " AttState: " + AttState, "OnAttTransactionEx", 10);
            int userId = 0;
            // A non-numeric EnrollNumber is recorded as user 0.
            if (!Int32.TryParse(EnrollNumber, out userId)) userId = 0;
            // Every transaction is recorded as CARD_ACCESS. CreatePendingEvent switches the id
            // type to FINGER if a finger was scanned.
            CreatePendingEvent(userId, EventId.CARD_ACCESS, new DateTime(Year, Month, Day, Hour, Minute, Second));
            Log(Message.INFO, "OUT ", "OnAttTransactionEx", 10);
        }

        #endregion Async events from ZK

        /// <summary>
        /// creates a FentevoEvent on the unprocessed queue
        /// </summary>
        /// <param name="userReferenceId">user reference, if any</param>
        /// <param name="eventId">type of event</param>
        /// <param name="eventTime">timestamp</param>
        private void CreatePendingEvent(int userReferenceId, EventId eventId, DateTime eventTime)
        {
			Log(Message.INFO, "IN", "CreatePendingEvent", 10);
			pendingEvent = new FentevoEvent();
			pendingEvent.UserReferenceId = userReferenceId;
            // controller
            pendingEvent.ControllerId = Id;
            // reader
            pendingEvent.Reader = 1;

            // card ID and card ID type
            if(controllerState.FingerScanCount > 0)
            {
                pendingEvent.CardIdType = (int) UserIDType.FINGER;
                // FingerID is delt with at a higher level
                pendingEvent.UserToken = "";
            }
            else
            {
                pendingEvent.CardIdType = (int) UserIDType.CARD2;
                pendingEvent.UserToken = controllerState.Card.ToString();
            }


            // last button pressed
            pendingEvent.Key = GetLastButton();

            // event id
            pendingEvent.EventId = (int)eventId;


            //time and date
            pendingEvent.Time = new DateTime(eventTime.Year, eventTime.Month, eventTime.Day, eventTime.Hour, eventTime.Minute, eventTime.Second);
            // For ZK instruments system time is considered, but still:
            pendingEvent.UTCOffset = GetUTCOffset(pendingEvent.Time);
            pendingEvent.DSTDelta = GetDSTDelta(pendingEvent.Time);

			// push to queue
			lock (unProcessedEventQueue) unProcessedEventQueue.Add(pendingEvent);

            // Card, keys and finger count are reset, so the next event does not take on this
            // event's input.
            ClearStateAfterEvent();
        }

        /// <summary>
        /// clears internal state (card number, keypresses, finger scan count) after an event is triggered
        /// </summary>
        private void ClearStateAfterEvent()
        {
            Log(Message.INFO, "IN", "ClearStateAfterEvent", 10);
            controllerState.Card = 0;
            controllerState.LastCardTime = DateTime.MinValue;
            controllerState.PressedKeys = new List<int>();
            controllerState.LastKeyTime = DateTime.MinValue;
            controllerState.FingerScanCount = 0;

        }

        /// <summary>
        /// gets the last button pressed
        /// </summary>
        /// <returns>button value, if 0, no button was pressed</returns>
        private int GetLastButton()
        {
            if (controllerState.PressedKeys.Count > 0)
                if (controllerState.PressedKeys.Last() > 48) // 48 is the char base for 0, actually this is "0"
                {   // normalize - this will be the button number now - zero being '0'
                    // Key codes are turned into digits by subtracting 48 (the code of '0'). For
                    // example, 53 gives 5. Key 48 itself fails the > 48 test and returns 0, the
                    // same as "no key".
                    return (controllerState.PressedKeys.Last() - 48);
                }

            return 0;
        }

        /// <summary>
        /// gets the device state (internal operation status)
        /// </summary>
        /// <returns>FentevoController operation status</returns>
        public ZKControllerState GetControllerObjectState()
        {
            return controllerState;
        }

        public bool DownloadEnrolledTemplate(ref PelmeRiaFingerTemplate tplInfo)
        {
            string template = "";
            int Flag = 0;
            int TemplateLen = 0;

            Log(Message.INFO, "executing GetUserTmpExStr: _Address: " + _Address + " enroll num: " + tplInfo.UserReferenceId +
                                " finger id: " + (int)tplInfo.Finger, "DownloadEnrolledTemplate", 10);

            if (axCZKEM1.GetUserTmpExStr(_Address, tplInfo.UserReferenceId.ToString(), (int)tplInfo.Finger, out Flag, out template, out TemplateLen))
            {
                Log(Message.INFO, "GetUserTmpExStr: Flag: " + Flag + " template len: " + TemplateLen, "DownloadEnrolledTemplate", 10);
                tplInfo.Template = template;
                tplInfo.TemplateSize = TemplateLen;
                return true;
            }
            else
            {
                Log(Message.ERROR, "GetUserTmpExStr failed with error: " + ZKGetLastError(), "DownloadEnrolledTemplate", 10);
                tplInfo.Template = "";
                tplInfo.TemplateSize = 0;
                return false;
            }
        }

        /// <summary>
        /// Handles SetUserInfo
        /// </summary>
        /// <param name="uid">ZK User Id</param>
        /// <param name="userName">User Name</param>
        /// <param name="userPIN">Assigned PIN</param>
        /// <param name="privilege">User privilege level (normal, enroller, supervisor, admin)</param>
        /// <param name="enable">Enable user</param>
        private bool ZKSetUserInfo(int uid, string userName, string userPIN, int privilege, bool enable)
        {
            int Retry = 1;
            bool success = false;

            // Connect returns at once when already connected, so calling it on every user costs
            // little.
            Connect(); // just in case it was disconnected

            // With Retry starting at 1 and the loop stopping once Retry > 1, the call is tried
            // exactly once. The same pattern is used in the other ZK* helpers.
            while (!success && !(Retry > 1))
            {
                success = axCZKEM1.SetUserInfo(_Address, uid, userName, userPIN, privilege, enable);
                if (success) return true;

                Log(Message.ERROR, "Error " + ZKGetLastError() + " (attempt: "+Retry+") on SetUserInfo for ZK user [" + uid + "] " +
                    userName, "ZKSetUserInfo", 3);
                Retry = Retry + 1;
            }
            return false;
        }

        /// <summary>
        /// Handles SetUserTZStr
        /// </summary>
        /// <param name="uid">ZK User Id</param>
        /// <param name="userTZs">ZK formatted user Time Zones</param>
        private bool ZKSetUserTZStr(int uid, string userTZs)
        {
            int Retry = 1;
            bool success = false;

            Connect(); // just in case it was disconnected

            while (!success && !(Retry > 1))
            {

                success = axCZKEM1.SetUserTZStr(_Address, uid, userTZs);
                if (success) return true;

                Log(Message.ERROR, "Error " + ZKGetLastError() + " (attempt: " + Retry + ") on Setting user Time Zones: " + userTZs, "ZKSetUserTZStr", 3);
                Retry = Retry + 1;
            }
            return false;
        }

        /// <summary>
        /// Handles SetUserInfoEx
        /// </summary>
        /// <param name="uid">ZK User Id</param>
        /// <param name="verifyStyle">verification style - card only; finger only, etc.</param>
        private bool ZKSetUserInfoEx(int uid, int verifyStyle)
        {
            byte isInValid = 0;
            int Retry = 1;
            bool success = false;

            Connect(); // just in case it was disconnected

            while (!success && !(Retry > 1))
            {
                success = axCZKEM1.SetUserInfoEx(_Address, uid, verifyStyle, ref isInValid);
                if (success) return true;

                Log(Message.ERROR, "Error " + ZKGetLastError() + " (attempt: " + Retry + ") on SetUserInfoEx for ZK user " + uid, "ZKSetUserInfoEx", 3);
                Retry = Retry + 1;
            }
            return false;
        }

        /// <summary>
        /// Handles CancelOperation
        /// </summary>
        private bool ZKCancelOperation()
        {
            int Retry = 1;
            bool success = false;

            while (!success && !(Retry > 1))
            {
                success = axCZKEM1.CancelOperation();
                if (success) return true;

                Log(Message.ERROR, "Error " + ZKGetLastError() + " (attempt: " + Retry + ") Canceling operation ", "ZKCancelOperation", 3);
                Retry = Retry+1;
            }
            return false;
        }

        /// <summary>
        /// Handles DelUserTmp
        /// </summary>
        /// <param name="userId">User Id</param>
        /// <param name="fingerId">finger Id</param>
        /// <returns>Status</returns>
        private bool ZKDelUserTmp(int userId, int fingerId)
        {
            int Retry = 1;
            bool success = false;

            while (!success && !(Retry > 1))
            {
                Log(Message.DEBUG5, "Deleting template for ZK userId: " + userId + " finger: " + fingerId, "ZKDelUserTmp", 10);
                success = axCZKEM1.DelUserTmp(_Address, userId, fingerId);
                if (success) return true;

                Log(Message.ERROR, "Error " + ZKGetLastError() + " (attempt: " + Retry + ") on deleting template ", "ZKDelUserTmp", 3);
                Retry = Retry+1;
            }
            return false;
        }

        /// <summary>
        /// checks communication with a controller, auto-detect controller
        /// </summary>
        /// <param name="address">controller address, if 0, will try to detect automatically</param>
        /// <param name="protocolReader">using a protocol reader</param>
        /// <param name="protocolReaderAddress">if protocol reader, reader address in communication wuth it</param>
        /// <returns>controller address on success, or: -1 for communication error, -2 for data error</returns>
        public int Check(byte address, bool protocolReader = false, byte protocolReaderAddress = 0)
        {
            try
            {
                int deviceNumber = 0;

                Connect(); // just in case it was disconnected

                if (!axCZKEM1.GetDeviceInfo(_Address, 2, ref deviceNumber))
                {
                    Log(Message.ERROR, "Error getting device info: " + ZKGetLastError(), "Check", 3);
                    // -2 is used both for a failed GetDeviceInfo and for a communication error,
                    // matching the documented "data error" code.
                    deviceNumber = -2; // error
                }

                return deviceNumber;
            }
            catch (TimeoutException)
            {
                return -1;
            }
            catch (FentevoExceptionCommunication)
            {
                return -2;
            }
            catch (Exception)
            {
                return -2;
            }
        }

        /// <summary>
        /// Set the controller address
        /// </summary>
        /// <param name="a">Controller address.</param>
        /// <remarks>Internal function, only sets the peripheral address in the local state variable.</remarks>
        private void SetAddress(byte a)
        {
            _Address = a;
        }

        /// <summary>
        /// restarts the controller
        /// </summary>
        /// <param name="maxTimeWait">max milliseconds to wait for restart to complete, if not specified,
        /// 10 seconds will be waited</param>
        /// <param name="protocolReader">using a protocol reader</param>
        /// <param name="protocolReaderAddress">if protocol reader, reader address in communication wuth it</param>
        public void Reset(int maxTimeWait = 10000, bool protocolReader = false, byte protocolReaderAddress = 0)
        {
            axCZKEM1.RestartDevice(_Address);
        }

        /// <summary>
        /// gets all the device settings
        /// </summary>
        /// <param name="protocolReader">using a protocol reader</param>
        /// <param name="protocolReaderAddress">if protocol reader, reader address in communication wuth it</param>
        /// <returns>Parameter list</returns>
        public FentevoData GetSettings(bool protocolReader = false, byte protocolReaderAddress = 0)
        {

            FentevoData jdat = new FentevoData();
            return jdat;
        }

        /// <summary>
        /// gets only the "simple" device settings
        /// </summary>
        /// <param name="protocolReader">using a protocol reader</param>
        /// <param name="protocolReaderAddress">if protocol reader, reader address in communication wuth it</param>
        /// <returns> Parameter list</returns>
        public FentevoData GetApplicationSettings(bool protocolReader = false, byte protocolReaderAddress = 0)
        {
            FentevoData jdat = new FentevoData();
            return jdat;
        }

        /// <summary>
        /// gets only the network device settings
        /// </summary>
        /// <param name="protocolReader">using a protocol reader</param>
        /// <param name="protocolReaderAddress">if protocol reader, reader address in communication wuth it</param>
        /// <returns>Parameter list</returns>
        public FentevoData GetNetSettings(bool protocolReader = false, byte protocolReaderAddress = 0)
        {
            return null;
        }

        /// <summary>
        /// Set factory defaults for this peripheral
        /// </summary>
        /// <param name="protocolReader">using a protocol reader</param>
        /// <param name="protocolReaderAddress">if protocol reader, reader address in communication wuth it</param>
        public void SetFactoryDefaults(bool protocolReader = false, byte protocolReaderAddress = 0)
        {
        }

        /// <summary>
        /// Change device address for this peripheral
        /// </summary>
        /// <param name="newAddress">new address</param>
        /// <param name="protocolReader">using a protocol reader</param>
        /// <param name="protocolReaderAddress">if protocol reader, reader address in communication wuth it</param>
        public void ChangeControllerAddress(int newAddress, bool protocolReader = false, byte protocolReaderAddress = 0)
        {
        }

        /// <summary>
        /// Sends peripheral parameters to the device
        /// </summary>
        public void UpdateSettings(FentevoData data, bool change3ProKeyOnCard)
        {
            Log(Message.INFO, "IN", "UpdateSettings", 10);

            // Wait for 15 seconds
            Thread.Sleep(15000);
            Log(Message.INFO, "OUT", "UpdateSettings", 10);
        }

        /// <summary>
        /// Updates peripheral's basic settings. Used at the first startup and when adding new peripherals
        /// </summary>
        /// <param name="data">settings</param>
        /// <param name="protocolReader">using a protocol reader</param>
        /// <param name="protocolReaderAddress">if protocol reader, reader address in communication wuth it</param>
        public void UpdateBasicSettings(FentevoData data, bool protocolReader = false, byte protocolReaderAddress = 0)
        {
        }

        /// <summary>
        /// Update network settings for this peripheral
        /// </summary>
        /// <param name="data">network data</param>
        /// <param name="protocolReader">using a protocol reader</param>
        /// <param name="protocolReaderAddress">if protocol reader, reader address in communication wuth it</param>
        public void UpdateNetSettings(FentevoData data, bool protocolReader = false, byte protocolReaderAddress = 0)
        {
        }

        /// <summary>
        /// Update display RGB settings for this peripheral
        /// </summary>
        /// <param name="data">Color data</param>
        public void UpdateColorSettings(FentevoData data)
        {
        }

        /// <summary>
        /// gets only the MAC address, if this is written on hardware (ethernet terminals)
        /// </summary>
        /// <param name="protocolReader">using a protocol reader</param>
        /// <param name="protocolReaderAddress">if protocol reader, reader address in communication wuth it</param>
        /// <returns>Parameter list with one entry: JT_MAC_ADDRESS</returns>
        public FentevoData GetMACSettings(bool protocolReader = false, byte protocolReaderAddress = 0)
        {
            FentevoData jdat = new FentevoData();
            return jdat;
        }

        /// <summary>
        /// Set the MAC address   (ethernet terminals)
        /// </summary>
        /// <param name="data">FentevoData object with the MAC address</param>
        /// <param name="protocolReader">using a protocol reader</param>
        /// <param name="protocolReaderAddress">if protocol reader, reader address in communication wuth it</param>
        public void UpdateMACSettings(FentevoData data, bool protocolReader = false, byte protocolReaderAddress = 0)
        {
        }

        #region ZK specific code
        /// <summary>
        /// gets last error on last operation for the connected terminal
        /// </summary>
        /// <returns>error number</returns>
        private int ZKGetLastError()
        {
            int errorCode = 0;
            axCZKEM1.GetLastError(ref errorCode);
            return errorCode;
        }

        /// <summary>
        /// clears different types of terminal data
        /// </summary>
        /// <param name="clearType">type of data to be cleared</param>
        /// <returns>success of opearation</returns>
        private bool ZKClearData(ZKProSDKDefinitions.ClearDataFlags clearType)
        {
            // Codes sent to ClearData: 1 attendance, 2 templates, 4 operation records, 5 user
            // info. Any other flag is not sent and returns false.
            Log(Message.ERROR, "Clear type: " + clearType, "ZKClearData", 3);
            Connect();
            bool success = false;

            switch (clearType)
            {
                case ZKProSDKDefinitions.ClearDataFlags.AttendanceData:
                    success = axCZKEM1.ClearData(_Address, (int)ZKProSDKDefinitions.ClearDataFlags.AttendanceData);
                    break;

                case ZKProSDKDefinitions.ClearDataFlags.FingerPrintTemplates:
                    success = axCZKEM1.ClearData(_Address, (int)ZKProSDKDefinitions.ClearDataFlags.FingerPrintTemplates);
                    break;

                case ZKProSDKDefinitions.ClearDataFlags.OperationRecords:
                    success = axCZKEM1.ClearData(_Address, (int)ZKProSDKDefinitions.ClearDataFlags.OperationRecords);
                    break;

                case ZKProSDKDefinitions.ClearDataFlags.UserInfo:
                    success = axCZKEM1.ClearData(_Address, (int)ZKProSDKDefinitions.ClearDataFlags.UserInfo);
                    break;

            }

            if (!success)
            {
                Log(Message.ERROR, "ClearData failed with error: " + ZKGetLastError(), "SetData", 3);
            }
            
            return success;
        }
        #endregion ZK specific code

        /// <summary>
        /// Gets the ZK sdk version
        /// </summary>
        public string GetSdkVersion()
        {
            axCZKEM1.GetSDKVersion(ref controllerState.sdkVersion);
            return controllerState.sdkVersion;
        }


        /// <summary>
        /// Gets the serial of the periperal.
        /// </summary>
        public string GetMachineSerial()
        {
            axCZKEM1.GetSerialNumber(_Address, out controllerState.serialNumber);
            return controllerState.serialNumber;
        }

        /// <summary>
        /// Gets the firmware version of the peripheral.
        /// </summary>
        public string GetFirmwareVersion()
        {
            axCZKEM1.GetFirmwareVersion(_Address, ref controllerState.firmwareVersion);
            return controllerState.firmwareVersion;
        }

        /// <summary>
        /// Write in controller the users and time intervals.
        /// </summary>
        /// <param name="users">Users.</param>
        /// <param name="intervals">Time intervals.</param>
        /// <param name="automaticFunctions">Automatic functions.</param>
        /// <param name="holidays">Holidays.</param>
        /// <param name="reset">Restart after writing.</param>
        /// <param name="sendTables">if true sends all tables (overrides sendTables from the interval and users)</param>
        /// <remarks>this function was called SendTables in older versions.</remarks>
        public void SetData(List<PelmeRiaUser> users, Dictionary<Tuple<int, int, int, int, int>, PelmeRiaTimeInterval> intervals, List<PelmeRiaAutomaticFunction> automaticFunctions, List<PelmeRiaHoliday> holidays, List<PelmeRiaOfflineCommand> offlineCommands, bool reset, OperationProgress.OnProgress callbackOnOperationProgress = null, bool sendTables = true)
        {
            Log(Message.INFO, "IN ", "SetData", 10);
            Connect();
            if (!controllerState.isConnected)
            {
                Log(Message.ERROR, "Can't set data, not connected", "SetData", 3);
                return;
            }

            // The terminal's user table is wiped before every upload, so any user skipped below
            // ends up absent from the terminal. A failed clear is only logged, and sending
            // continues on top of the old data.
            if (!ZKClearData(ZKProSDKDefinitions.ClearDataFlags.UserInfo))
            {
                Log(Message.ERROR, "Failed to clear user info", "SetData", 3);
            }

            List<PelmeRiaTimeInterval> toSend = new List<PelmeRiaTimeInterval>(intervals.Values);
            // Keeps only sendable intervals and keeps one per (Id, Function, OutputsOverride). The
            // first one after ordering by Id, then Function, then OutputsOverride wins.
            // AlternativeFunction and IntervalFunction do not count toward uniqueness, so
            // intervals that differ only in those fields collapse into one.
            toSend = toSend
                                .Where(i => i.DoNotSend == false)
                                .OrderBy(i => i.Id)
                                .ThenBy(i => i.Function)
                                .ThenBy(i => i.OutputsOverride)
                                .GroupBy(i => Tuple.Create(i.Id, i.Function, i.OutputsOverride))
                                .Select(g => g.First()).ToList();

            // en id numbering from 1
            for (int i = 1; i <= toSend.Count; i++)
            {
                // Terminal time-zone slots are numbered from 1 in the order of the filtered list.
                // For example, three intervals become slots 1, 2 and 3. Users refer to these
                // ReferenceIds, not to Id, so this numbering has to run before users are sent.
                toSend[i - 1].ReferenceId = i;
            }

            // The slots must be written before the users, because each user's time-zone string
            // points at these ReferenceIds.
            SetTimeIntervals(toSend);

            int zk_id = 1;
            foreach (PelmeRiaUser u in users)
            {
                long cardNumber = 0;
                List<PelmeRiaUserTimeInterval> userIntervalsToSend;
               
                // If parsing fails, cardNumber stays 0. The card step is then skipped, but the
                // user is still sent with a name and PIN.
                if (!Int64.TryParse(u.CardID, out cardNumber))
                    Log(Message.WARNING, "Invalid cardNumber, failed to convert to int.", "SetData", 3);

                // Skip protocol cards sent using regular command
                if (u.IDType == UserIDType.PROTO) continue;
                
                // converting long to uint, keep in mind that uint supports only [0, 0xFFFFFFFF], signed 32-bit ints are [-0x80000000, 0x7FFFFFFF].
                // CardNumber is interpreted by ZK terminal as an unsigned integer so cast from int to uint might sign fail
                if (cardNumber < 0) cardNumber = (UInt32)cardNumber; // <-- the 32-bit two's-complement pattern, as OnHidNum reads it
                // e.g. -292562805 becomes 4002404491, the value the terminal reports for that card

                userIntervalsToSend = u.Intervals.Where(ui => ui.DoNotSend == false && ui.TimeInterval > 0).ToList();

                // Users without a usable interval (one that is not DoNotSend and has TimeInterval
                // > 0) are never sent. Because the table was just cleared, such a user loses
                // access on the terminal.
                if (userIntervalsToSend.Count == 0) // no point in sending the user if he didn't have intervals assigned
                {
                    Log(Message.DEBUG5, "Skip user - has no intervals. id: [" + u.Id + "] ZK id: [" + zk_id + "] card: " + u.CardID + " " + u.Name, "SetData", 6);
                    continue;
                }
                else
                {
                    // The terminal id comes from the user's ReferenceId. The zk_id++ at the end of
                    // the loop only affects the id shown in the "Skip user" log line.
                    zk_id = u.ReferenceId;
                    Log(Message.DEBUG5, "Sending user id: [" + u.Id + "] ZK id: [" + zk_id + "] card: " + u.CardID + " " + u.Name, "SetData", 6);
                }

                // SetStrCardNumber stages the card number for the next SetUserInfo call, so it has
                // to come before ZKSetUserInfo. A user with no card (0) is sent without calling
                // it.
                if (cardNumber > 0)
                {
                    // RS485 && TCP/IP - all good
                    if (!axCZKEM1.SetStrCardNumber(cardNumber.ToString()))
                    {
                        Log(Message.ERROR, "Error " + ZKGetLastError() + " on SetStrCardNumber for user [" + u.Id + "], skipping user" +
                            u.Name, "SetData", 3);
                        // If the card cannot be staged, the whole user is skipped so they are not
                        // stored without their card.
                        continue; // dont set anything about the user if we can't set the card
                    }

                }

                // at this stage userId is to be considered correct
                if (string.IsNullOrWhiteSpace(u.PIN)) u.PIN = ""; // it might be ' ' or be empty

                int privilege = 0;
                // Master users get privilege 2, everyone else gets 0.
                if (u.Master) privilege = 2;

                if (!ZKSetUserInfo(zk_id, u.Name, u.PIN, privilege, true))
                {
                    Log(Message.ERROR, "SetUserInfo failed with error " + ZKGetLastError() + " for user [" +
                        u.Id + "] " + u.Name, "SetData", 3);
                }

                // Builds the "a:b:c:0" string from up to three of the user's intervals, in list
                // order. A missing or unmatched interval gives 0. For example, intervals mapped to
                // slots 2 and 5 give "2:5:0:0". Any intervals beyond the third are ignored.
                string tzData = "0:0:0:0";
                if (userIntervalsToSend.Count >= 1)
                {
                    // The lookup matches the user interval's TimeInterval against the interval Id.
                    // With the de-duplication above, the first matching entry wins.
                    PelmeRiaTimeInterval ti = toSend.Find(jhi => jhi.Id == userIntervalsToSend[0].TimeInterval);

                    if (ti != null)
                    {
                        tzData = ti.ReferenceId.ToString() + ":";
                    }
                    else tzData = "0:";
                }
                else tzData = "0:";


                if (userIntervalsToSend.Count >= 2)
                {
                    PelmeRiaTimeInterval ti = toSend.Find(jhi => jhi.Id == userIntervalsToSend[1].TimeInterval);

                    if (ti != null)
                    {
                        tzData += ti.ReferenceId.ToString() + ":";
                    }
                    else tzData += "0:";
                }
                else tzData += "0:";


                if (userIntervalsToSend.Count >= 3)
                {
                    PelmeRiaTimeInterval ti = toSend.Find(jhi => jhi.Id == userIntervalsToSend[2].TimeInterval);

                    if (ti != null)
                    {
                        tzData += ti.ReferenceId.ToString() + ":0";
                    }
                    else tzData += "0:0";
                }
                else tzData += "0:0";

                Log(Message.DEBUG5, "Setting user Time Zones: " + tzData, "SetData", 10);

                if (!ZKSetUserTZStr(zk_id, tzData))
                {
                    Log(Message.ERROR, "Setting user Time Zones failed with error " + ZKGetLastError(), "SetData", 10);
                }

                // Verify style 0 is written for every user.
                if (!ZKSetUserInfoEx(zk_id, 0))
                {
                    Log(Message.ERROR, "SetUserInfoEx failed with error " + ZKGetLastError() + " for user [" +
                        u.Id + "] " + u.Name, "SetData", 3);
                }

                if (!String.IsNullOrWhiteSpace(u.Template))
                {
                    Log(Message.DEBUG5, "Setting user template " + u.Finger, "SetData", 10);
                    // The template is stored under the user's ReferenceId, with flag 1, for the
                    // finger given on the user.
                    if (!axCZKEM1.SetUserTmpExStr(_Address, u.ReferenceId.ToString(), (int)u.Finger, 1, u.Template))
                    {
                        int ZK_error = 0;
                        axCZKEM1.GetLastError(ref ZK_error);

                        Log(Message.ERROR, "SetUserTmpExStr failed with error " + ZKGetLastError() + " for user [" +
                        u.Id + "] " + u.Name, "SetData", 3);
                    }
                }

                // This counter only feeds the skip log message. The id actually sent is reassigned
                // from ReferenceId on each user that is sent.
                zk_id++;
            }
            Log(Message.INFO, "OUT ", "SetData", 10);
        }

        /// <summary>
        /// Set the offline commands for the controller.
        /// </summary>
        /// <param name="systemId">System Id. (directions offset)</param>
        /// <param name="offlineCommands">Offline commands.</param>
        /// <param name="sendTables">if true sends all tables (overrides sendTables from the interval and users)</param>
        public void SetOfflineCommands(int systemId, List<PelmeRiaOfflineCommand> offlineCommands, OperationProgress.OnProgress callbackOnOperationProgress = null, bool sendTables = false)
        {
        }


        /// <summary>
        /// Set the values of the time intervals.
        /// </summary>
        /// <param name="intervals">Time intervals.</param>
        /// <remarks>max. 50 intervals, but because users can get assigned 3
        /// intervals, only 50/3 ~ 16 different intrvals will ever get assigned.
        /// </remarks>
        /// <example>Mon-Fri 09:00-17:00 8h break
        ///  1	 2 1359 09001259 00000000 00000000 00000000 00000000 00000000
        /// </example>
        /// <remarks>ZK Due to PC software was Written by Vb means must Authorized,Conserve Start Time,But 
        /// 23:59 No Error .If User Time End at 23:59 ,Authorized must not the start time. Command must be : [Example]
        /// 08180023<=== This means Can Grand Authorize
        /// 08180000<=== This means Can't Grand Authorize
        /// Ver 6.60: 2011年5月24日 重新修改创建(28/6/16 7:10:57)</remarks>
        public void SetTimeIntervals(List<PelmeRiaTimeInterval> intervals)
        {
            Log(Message.INFO, "IN ", "SetTimeIntervals", 10);
            Connect();
            // All slots are cleared first, so slots that are no longer in the list do not keep old
            // windows.
            ClearIntervalsTable();

            string tzData = "";
            string[] prefixData = new string[7];

            // There is no upper bound here. The clear step only reset slots 0 to 49, so a list
            // longer than 49 writes slot numbers above 49.
            for(int i = 1; i <= intervals.Count; i++)
            {
                for (int j = 0; j < 7; j++)
                {
                    // Each day starts at "00000000", so a day the interval is not marked for has
                    // no access window.
                    prefixData[j] = "00000000";
                }

                PelmeRiaTimeInterval ti = intervals[i - 1];

                // if time interval ends at mideggt (00:00), make it 23:59
                if (ti.To.TimeOfDay == new TimeSpan(0, 0, 0)) ti.To = new DateTime(ti.To.Year, ti.To.Month, ti.To.Day, 23, 59, 59);

                if (ti.Monday)
                {
                    // Each day is written as HHmm start followed by HHmm end. For example,
                    // 08:00-10:00 gives "08001000". Seven days make a 56-character string, Monday
                    // first. The Holiday flag is not sent.
                    prefixData[0] = ti.From.ToString("HHmm") + ti.To.ToString("HHmm"); 
                }
                if (ti.Tuesday)
                {
                    prefixData[1] = ti.From.ToString("HHmm") + ti.To.ToString("HHmm");
                }
                if (ti.Wednesday)
                {
                    prefixData[2] = ti.From.ToString("HHmm") + ti.To.ToString("HHmm");
                }
                if (ti.Thursday)
                {
                    prefixData[3] = ti.From.ToString("HHmm") + ti.To.ToString("HHmm");
                }
                if (ti.Friday)
                {
                    prefixData[4] = ti.From.ToString("HHmm") + ti.To.ToString("HHmm");
                }
                if (ti.Saturday)
                {
                    prefixData[5] = ti.From.ToString("HHmm") + ti.To.ToString("HHmm");
                }
                if (ti.Sunday)
                {
                    prefixData[6] = ti.From.ToString("HHmm") + ti.To.ToString("HHmm");
                }

                // each day is 8 characters HHmmHHmm (start and end), all 7 days are sent
                tzData = "";
                for (int t = 0; t < 7; t++)
                {
                    tzData += prefixData[t];
                }

                if (!axCZKEM1.SetTZInfo(_Address, ti.ReferenceId, tzData))
                    Log(Message.ERROR, "Error " + ZKGetLastError() + " setting time slot for interval " + ti.ReferenceId, "SetTimeIntervals", 3);
                else
                    Log(Message.INFO, "Set time slot [" + ti.ReferenceId + "] " + tzData, "SetTimeIntervals", 3);
            }
            Log(Message.INFO, "OUT ", "SetTimeIntervals", 10);
        }

        /// <summary>
        /// Handles Clear intervals table.
        /// </summary>
        private void ClearIntervalsTable()
        {
            Log(Message.INFO, "IN ", "ClearIntervalsTable", 10);
            Connect();
            // Clears slots 0 to 49 with 56 zeros, which is seven zeroed days.
            int clearCnt = 50;
            for (int tzId = 0; tzId < clearCnt; tzId++)
                if(!axCZKEM1.SetTZInfo(_Address, tzId, "00000000000000000000000000000000000000000000000000000000"))
                {
                    Log(Message.ERROR, "Error " + ZKGetLastError() + " clearing time slot " + tzId, "ClearIntervalsTable", 3);
                }
                else
                    Log(Message.INFO, "Cleared time slot " + tzId, "ClearIntervalsTable", 3);
            Log(Message.INFO, "OUT ", "ClearIntervalsTable", 10);
        }

        /// <summary>
        /// clears tables from teh device
        /// </summary>
        /// <param name="table">Table to be cleared.</param>
        public void ClearTable(int table)
        {
            switch (table)
            {
                case 1:
                        if (!ZKClearData(ZKProSDKDefinitions.ClearDataFlags.UserInfo))
                        {
                            Log(Message.ERROR, "Failed to clear user info", "ClearTable", 3);
                        }
                    break;

                case 2:
                    ClearIntervalsTable();
                    break;
            }
        }

        /// <summary>
        /// Sets the time for the peripheral
        /// </summary>
        /// <param name="time">Time to be set in Controller.</param>
        /// <param name="protocolReader">using a protocol reader</param>
        /// <param name="protocolReaderAddress">if protocol reader, reader address in communication wuth it</param>
        public void SetTime(DateTime time, bool protocolReader = false, byte protocolReaderAddress = 0)
        {
            Log(Message.INFO, "IN ", "SetTime", 10);
            // The host time is converted to the configured TimeZone before it is written, so the
            // terminal shows local time for that zone.
            DateTime adjustedTime = TimeZoneInfo.ConvertTime(time, TimeZone);
            if (!axCZKEM1.SetDeviceTime2(_Address, adjustedTime.Year, adjustedTime.Month, adjustedTime.Day, adjustedTime.Hour, adjustedTime.Minute, adjustedTime.Second))
            {
                Log(Message.ERROR, "Error " + ZKGetLastError() + " setting device time", "SetTime", 3);
            }
        }

        /// <summary>
        /// Reads peripheral memory, not supported by ZK
        /// </summary>
        /// <param name="address">Start address.</param>
        /// <param name="length">Size to be read.</param>
        public byte[] MemoryRead(int address, int length)
        {
            return null;
        }

        /// <summary>
        /// Reads peripheral memory, not supported by ZK
        /// </summary>
        /// <param name="address">Start address.</param>
        /// <param name="length">Size to be read.</param>
        public byte[] MemoryRead(int address, int length, int retry)
        {
            return null;
        }

        /// <summary>
        /// Sets peripheral memory not supported by ZK
        /// </summary>
        /// <param name="address">Start address.</param>
        /// <param name="memory">Content.</param>
        public void MemoryWrite(int address, byte[] memory)
        {
        }

        private byte[] MemoryPacketRead(int address, int length)
        {
            return null;
        }

        private byte[] MemoryPacketRead(int address, int length, int retry)
        {
            return null;
        }

        #region MemoryPacket write methods
        private void MemoryPacketWrite(int address, byte[] memory)
        {
            MemoryPacketWrite(address, memory, 3);
        }

        private void MemoryPacketWrite(int address, byte[] memory, int retry)
        {
        }
        #endregion MemoryPacket write methods

        /// <summary>
        /// Write digital display texts
        /// </summary>
        /// <param name="texts">Texts list</param>
        /// <param name="sendTables">if true sends all tables (overrides sendTables from the interval and users)</param>
        public void WriteTexts(List<string> texts, OperationProgress.OnProgress callbackOnOperationProgress = null, bool sendTables = false)
        {
        }

        /// <summary>
        /// Restores the device's original time-only display.
        /// </summary>
        private void RestoreDisplay()
        {
            Log(Message.INFO, "IN ", "RestoreDisplay", 10);
            axCZKEM1.ClearLCD();
            axCZKEM1.EnableClock(1);
            controllerState.DisplayingText = false;
            controllerState.DisplayingTextStart = DateTime.MinValue;
        }

        /// <summary>
        /// Displays a text message on the device display
        /// </summary>
        /// <param name="displayData">Display data object</param>
        public void DisplayText(FentevoDisplayText displayData)
        {
            Log(Message.INFO, "IN ", "DisplayText", 10);
            // The clock is turned off so it does not overwrite the text. GetNewEvents restores it
            // after LCDTime seconds.
            axCZKEM1.EnableClock(0);
            axCZKEM1.ClearLCD();
            List<string> texts = displayData.GetLines();
            for(int i = 0; i < texts.Count; i++)
            {
                // One line per row, starting at row 0 and column 0.
                axCZKEM1.WriteLCD(i, 0, texts[i]);
            }
            controllerState.DisplayingText = true;
            controllerState.DisplayingTextStart = DateTime.Now;
        }

        /// <summary>
        /// execute a direct function on the controller. Doesn't modify settings. Used for open door, close door, etc... (in english)
        /// </summary>
        /// <param name="functionData">FentevoData object containing the settings</param>
        /// <param name="protocolReader">using a protocol reader</param>
        /// <param name="protocolReaderAddress">if protocol reader, reader address in communication wuth it</param>
        public void ExecuteFunction(FentevoData functionData, bool protocolReader = false, byte protocolReaderAddress = 0)
        {
        }

        /// <summary>
        /// Not supported
        /// </summary>
        /// <param name="reset">reset after upload</param>
        public void CarbonCopy(bool reset)
        {
        }

        /// <summary>
        /// Return the door status. Locked or unlocked.
        /// </summary>
        /// <param name="door"></param>
        /// <returns>Status.</returns>
        public PelmeRiaDoorStatus GetDoorStatus(int door)
        {
            PelmeRiaDoorStatus ret = PelmeRiaDoorStatus.JT_UNKNOWN;
            //RS485 -- cant find function in SDK
            //TCP/IP -- cant find function in SDK
            return ret;
        }

        /// <summary>
        /// Searches a card among the ones stored in the controller and returns
        /// its position
        /// </summary>
        /// <param name="code">Card to search.</param>
        /// <param name="retry">Retries in case of exception.</param>
        /// <returns>Card position or -1 if not found..</returns>
        public int FindCard(string code, int retry)
        {
            return -1;
        }

        /// <summary>
        /// Set the card direction.
        /// </summary>
        /// <param name="card">Card IDs.</param>
        /// <param name="direction">Input, output, both or none.</param>
        public void SetGlobalAntiPassBackDirection(List<string> card, byte direction)
        {
        }

        /// <summary>
        /// Get the card direction.
        /// </summary>
        /// <param name="card">Card ID.</param>
        /// <returns>Direction or 0 if not found in controller.</returns>
        public byte GetAntiPassBackDirection(string card)
        {
            return 0;//Not in ZK
        }

        /// <summary>
        /// Set the card direction.
        /// </summary>
        /// <param name="cards">Cards ID.</param>
        /// <param name="isAlternativeActionActive">true - active; false - inactive.</param>
        public void SetAlternativeActionState(List<string> cards, bool isAlternativeActionActive)
        {
        }

        /// <summary>
        /// Sets valid date for card.
        /// </summary>
        /// <param name="card">Card ID.</param>
        /// <param name="date">Date.</param>
        public void SetCardValidDate(string card, DateTime date)
        {
        }

        /// <summary>
        /// Gets new events.
        /// </summary>
        /// <returns>Events.</returns>
        /// <remarks>event handling is done asynchronously in the ZK sdk</remarks>
        public FentevoEvent[] GetNewEvents()
        {
            if (!controllerState.isConnected) Connect();

            if (controllerState.isConnected)
            {
                // A message written by DisplayText is replaced by the clock once it is older than
                // LCDTime seconds (4 by default). This is only checked when events are polled, so
                // the real display time depends on the polling interval.
                if(controllerState.DisplayingText && controllerState.DisplayingTextStart < DateTime.Now.AddSeconds(LCDTime * -1)) RestoreDisplay();
            }

            // Takes a snapshot of the queue and then empties it, so each event is returned only
            // once. The SDK event callbacks fill the queue under the same lock.
            FentevoEvent[] evts;
            lock (unProcessedEventQueue)
            {
                evts = unProcessedEventQueue.ToArray();

                unProcessedEventQueue.Clear();
            }
            return evts;
        }        

        /// <summary>
        /// Set the holidays table. The unused positions aren't modified.
        /// </summary>
        /// <param name="holidays">Holidays list.</param>
        public void SetHolidays(List<PelmeRiaHoliday> holidays)
        {
        }

        /// <summary>
        /// Read users, cards and verification method from the controller.
        /// </summary>
        /// <returns>List of values.</returns>
        public List<FentevoData> GetUsers()
        {
            List<FentevoData> users = new List<FentevoData>();
            return users;
        }

        /// <summary>
        /// Read time intervals from the controller.
        /// </summary>
        /// <returns>List of values.</returns>
        public List<FentevoData> GetStructures()
        {
            List<FentevoData> structures = new List<FentevoData>();
            return structures;
        }

        /// <summary>
        /// Finish operation, restarting device or sending tables
        /// </summary>
        /// <param name="reset">if true, a restart will be issued.</param>
        /// <param name="sendTables">if true sends all tables (overrides sendTables from the interval and users)</param>
        public void Commit(bool reset, bool protocolReader = false, byte protocolReaderAddress = 0, OperationProgress.OnProgress callbackOnOperationProgress = null, bool sendTables = false)
        {
        }

        /// <summary>
        /// Not supported
        /// </summary>
        /// <param name="count"></param>
        public void SetPresentCounter(int count)
        {
        }

        /// <summary>
        /// Upload a new firmware to the device as received from Fentevo.
        /// </summary>
        /// <param name="newFirmware">firmware image</param>
        /// <param name="controllerNumber">controller number, if -1, the controller number will be set from the specified address</param>
        /// <param name="protocolReader">use protocol reader</param>
        /// <param name="protocolReaderAddress">protocol reader address</param>
        /// <param name="callbackOnOperationProgress">progress data object</param>
        public void FirmwareUpload(byte[] newFirmware, int controllerNumber = -1, bool protocolReader = false, byte protocolReaderAddress = 0, OperationProgress.OnProgress callbackOnOperationProgress = null)
        {
        }

        /// <summary>
        /// Upload file to device
        /// </summary>
        /// <param name="data">file data</param>
        /// <param name="table">memory table number (programming manual)</param>
        /// <param name="protocolReader">use protocol reader</param>
        /// <param name="protocolReaderAddress">protocol reader address</param>
        /// <param name="callbackOnOperationProgress">progress data object</param>
        public void UploadFile(byte[] data, byte table, bool protocolReader = false, byte protocolReaderAddress = 0, OperationProgress.OnProgress callbackOnOperationProgress = null)
        {
        }

        /// <summary>
        /// Writes data to device display. Used at bootup.
        /// </summary>
        /// <param name="data">data</param>
        /// <param name="address">mem address</param>
        /// <param name="protocolReader">use protocol reader</param>
        /// <param name="protocolReaderAddress">protocol reader address</param>
        /// <param name="callbackOnOperationProgress">progress data object</param>
        public void WriteData(byte[] data, int address, bool protocolReader = false, byte protocolReaderAddress = 0, OperationProgress.OnProgress callbackOnOperationProgress = null)
        {
            MemoryWrite(address, data);
        }

        /// <summary>
        /// Returns number of cards written OK.
        /// </summary>
        public int GetStatusNumOK()
        {
            return 0; // ZK has no counting mechanism
        }

        /// <summary>
        /// Returns number of cards written with error.
        /// </summary>
        public int GetStatusNumError()
        {
            return 0; // ZK has no counting mechanism
        }

        /// <summary>
        /// Clears the number of cards written.
        /// </summary>
        public void ClearStatus()
        {
        }

        /// <summary>
        /// Copies one user to another.
        /// </summary>
        /// <param name="srcUserCard">Source user card number (8 decimal digits or 4 pairs of hex digits).</param>
        /// <param name="dstUserCard">Destination user card number (8 decimal digits or 4 pairs of hex digits).</param>
        /// <param name="noaUserCard">Card number that can't be anti-passed. Set to 16F
        /// FFFFF (long card not supported by the terminal) to no set any card.</param>
        /// <param name="validFrom">User validation from.</param>
        /// <param name="validTo">User validation to.</param>
        /// <param name="isLost">User lost.</param>
        /// <returns>success status</returns>
        public bool CopyUserAccess(string srcUserCard, string dstUserCard, string noaUserCard, DateTime? validFrom = null, DateTime? validTo = null, bool? isLost = null)
        {
            return false;
        }

        /// <summary>
        /// Gets the status of the key manager scan.
        /// </summary>
        /// <param name="protocolReader">using a protocol reader</param>
        /// <param name="protocolReaderAddress">if protocol reader, reader address in communication wuth it</param>
        public void GetKeyManagerStatus(bool protocolReader = false, byte protocolReaderAddress = 0)
        {
        }



        #region Finger enroll

        /// <summary>
        /// updates progress object and calls event handler if defined
        /// </summary>
        /// <param name="position">new progress</param>
        /// <param name="message">progress message</param>
        /// <param name="exitCode">exit code</param>
        private void SetEnrollProgress(int position, string message, int exitCode)
        {
            // With no callback set, progress is not recorded at all, so EnrollProgress.Progress
            // stays at its initial value.
            if (onEnrollProgress == null) return;

            EnrollProgress.Progress = position;
            EnrollProgress.ProgressMessages = new List<string>();
            EnrollProgress.ProgressMessages.Add(message);
            EnrollProgress.ExitCode = exitCode;
            onEnrollProgress(EnrollProgress);
        }

        /// <summary>
        /// Callback for notifying finger enroll progress.
        /// </summary>
        private Fentevo.FentevoLib.Utils.OperationProgress EnrollProgress;

        /// <summary>
        /// Event handler for finger enroll progress.
        /// </summary>
        private Fentevo.FentevoLib.Utils.OperationProgress.OnProgress onEnrollProgress;

        /// <summary>
        /// Enrolls a finger.
        /// </summary>
        /// <param name="type">Type of template (in this case you always get 3 - JT_TEMPLATE_MORPHO for ZK)</param>
        /// <param name="image">Finger image, currently no images are returned for ZK terminals</param>
        /// <param name="position">In this case the id to be enrolled on the device</param>
        /// <param name="args">In this case we have tplInfo as explained below</param>
        /// <param name="callbackOnOperationProgress">Progress object</param>
        /// <returns>Status of finger install   - if any errors found</returns>
        /// <remarks>ZK small enroll terminals can only handle 1000 users with PIN. Other users can only have cards. Finger enroll is not
        /// free of errors, so when assigning fingers, users will be duplicated after they are enrolled with the finger
        /// as the firsst operation will reset. (it's an sdk/ts bug)
        /// </remarks>
        public string EnrollFinger(ref FingerTemplateType type, ref Bitmap image, uint position, object args, OperationProgress.OnProgress callbackOnOperationProgress = null)
        {
            // The result is always an empty string. Progress and LastEnrollStatus carry the
            // outcome, and the template arrives asynchronously through tplInfo.
            string ret = "";
            type = FingerTemplateType.JT_TEMPLATE_MORPHO;
            EnrollProgress = new OperationProgress();
            onEnrollProgress = callbackOnOperationProgress;

            bool abort = false;
            string errorMsg = "";
            List<string> errorList = new List<string>();

            tplInfo = (PelmeRiaFingerTemplate)args;
            Log(Message.INFO, "IN, for userId: " + tplInfo.UserId + " ZK userId: " + 
                tplInfo.UserReferenceId + " finger: " + tplInfo.Finger,
                    "EnrollFinger", 10);

            // Only CONTROLLER_40_ZKPRO devices enroll. For any other type the error is collected,
            // but the method still returns an empty string.
            if (controllerType == ControllerType.CONTROLLER_40_ZKPRO)
            {

                
                bool abortThis = false;
                controllerState.LastEnrollStatus = ZKControllerState.EnrollmentStatuses.NotEnrolling;

                Log(Message.INFO, "Canceling previous operations ", "EnrollFinger", 10);
                SetEnrollProgress(10, "Canceling previous operations...", 1);
                // If the cancel fails, enrollment is not started and the final status is set to
                // failed.
                if (!ZKCancelOperation())
                {
                    Log(Message.ERROR, "CancelOperation failed with error: " + ZKGetLastError(), "EnrollFinger", 6);
                    abortThis = true;
                    SetEnrollProgress(15, "Failed to Canceling previous operations. ZK terminal reported error: "
                        + ZKGetLastError(), 1);
                    controllerState.LastEnrollStatus = ZKControllerState.EnrollmentStatuses.EnrollFailed;
                }

                if (!abortThis)
                {
                    Log(Message.INFO, "deleting user template", "EnrollFinger", 10);
                    SetEnrollProgress(20, "Deleting user template...", 1);
                    if (!ZKDelUserTmp(tplInfo.UserReferenceId, (int)tplInfo.Finger))
                    {
                        Log(Message.ERROR, "ZKDelUserTmp failed with error: " + ZKGetLastError() +
                            " for userId: " + tplInfo.UserId + " ZK userId: " + tplInfo.UserReferenceId +
                            " finger: " + tplInfo.Finger, "EnrollFinger", 6);
                        // The SDK reports error 0 when there was no template to delete, so that
                        // case is not shown as a failure.
                        if (ZKGetLastError() != 0) // ZK will return erro 0 if there is
                        // nothing to do
                        {
                            SetEnrollProgress(25, "Failed to delete user template. ZK terminal reported error: "
                                + ZKGetLastError(), 1);
                        }
                    }
                    
                }
                if (!abortThis)
                {
                    SetEnrollProgress(30, "Starting Finger enroll on device", 1);
                    if (axCZKEM1.StartEnroll(tplInfo.UserReferenceId, (int)tplInfo.Finger))
                    {
                        Log(Message.ERROR, "StartEnroll ", "EnrollFinger", 10);

                        controllerState.isEnrollingFinger = true;
                        // The finger scan count is reset here, so OnFingerFeature's third-scan
                        // check counts only scans from this enrollment.
                        controllerState.FingerScanCount = 0;
                        controllerState.EnrollStart = DateTime.Now;
                        SetEnrollProgress(40, "Enroll started. Place first finger.", 1);
                    }
                    else
                    {
                        Log(Message.ERROR, "StartEnroll failed with error: " + ZKGetLastError(), "EnrollFinger", 6);
                        abortThis = true;
                        SetEnrollProgress(100, "Failed to start finger enroll. ZK terminal reported error: "
                            + ZKGetLastError(), -1);
                    }
                }
                else
                {
                    SetEnrollProgress(100, "Failed to start finger enroll.", -1);
                    controllerState.LastEnrollStatus = ZKControllerState.EnrollmentStatuses.EnrollFailed;
                }
                
            }
            else
            {
                errorList.Add("Controller " + DeviceId + "(" + controllerType + ") is not fingerprint device.");
            }
            Log(Message.INFO, "OUT", "EnrollFinger", 10);
            return ret;
        }

        /// <summary>
        /// Template info required by some methods
        /// </summary>
        private PelmeRiaFingerTemplate tplInfo;

        /// <summary>
        /// Gets info of the template read from the unit
        /// </summary>
        /// <returns>A PelmeRiaFingerTemplate object with the template information</returns>
        /// <remarks>This is usefull to add the template to the database.</remarks>
        public PelmeRiaFingerTemplate GetEnrolledTemplate()
        {
            return tplInfo;
        }

        /// <summary>
        /// Read finger template from device.
        /// </summary>
        /// <param name="position">Position of the template in the device memory.</param>
        /// <returns>Template or empty if not readed.</returns>
        public string ReadFingerTemplate(uint position)
        {
            string fingerTemplate = "";
            return fingerTemplate;
        }

        /// <summary>
        /// Save finger template to device.
        /// </summary>
        /// <param name="position">Position of the template in the device memory.</param>
        /// <param name="fingerTemplate">Template encripted.</param>
        public void SaveFingerTemplate(uint position, string fingerTemplate)
        {
        }
 
        /// <summary>
        /// Deletes a finger template from the unit
        /// </summary>
        /// <param name="position">finger identifier</param>
        public void DeleteFingerTemplate(uint position)
        {
        }

        /// <summary>
        /// Deletes a finger template from the unit
        /// </summary>
        /// <param name="userId">ZK user id</param>
        /// <param name="fingerId">ZK finger id</param>
        public void DeleteFingerTemplate(int userId, int fingerId)
        {
            ZKDelUserTmp(userId, fingerId);
        }

        /// <summary>
        /// Deletes all finger template from the unit
        /// </summary>
        public void DeleteAllFingerTemplate()
        {
        }

        /// <summary>
        /// Set the keyboard type for all indentifications and verifications using fingerprint.
        /// </summary>
        public void SetKeyTypes()
        {
        }

        /// <summary>
        /// Restores original configuration for screen keypad.
        /// </summary>
        public void ResetScrKeypad()
        {
        }

        /// <summary>
        /// Sets the configuration of the screen keypad.
        /// </summary>
        /// <param name="keypadResolution">Two digits number indicating the resolution.</param>
        /// <param name="kaypadButtons">JT_SCR_KEY information of all the buttons.</param>
        /// <param name="kaypadTextMap">JT_TEXT_MAP that map the buttons neighbors.</param>
        /// <param name="imageFiles">Image files.</param>
        /// <param name="soundFiles">Sound files.</param>
        /// <param name="streamIPAddresses">Stream IP addresses.</param>
        /// <param name="streamPortNumber">Stream port number.</param>
        /// <param name="highlightColor">Color used when the button is touched.</param>
        /// <param name="statusColor">Color status.</param>
        /// <param name="passiveColor">Color passive.</param>
        /// <param name="transparent">Transparent color used for the buttons containing texts.</param>
        public void SetScrKeypad(ScreenResoluton keypadResolution, List<PelmeRiaScrKeypadButton> kaypadButtons, Dictionary<int, int> kaypadTextMap, List<byte[]> imageFiles, List<byte[]> soundFiles, List<string> streamIPAddresses, int streamPortNumber, int highlightColor, int statusColor, int passiveColor, bool transparent, OperationProgress.OnProgress callbackOnOperationProgress = null, bool sendTables = false)
        {
        }
        #endregion Finger Enroll
        #region Protocol support

        /// <summary>
        /// Reads Protocol card data (MIFARE and DesfIre)
        /// </summary>
        /// <param name="cardSerial">card uid</param>
        /// <returns>operation result obj</returns>
        public PelmeRiaProtocolCardStatus GetProtocolCardData(ulong cardSerial, out PelmeRiaProtocolCardData cardData)
        {
            throw new FentevoException("Protocol cards are not supported on ZK reader controller.");
        }

        /// <summary>
        /// Writes Protocol card data (MIFARE and DesfIre)
        /// </summary>
        /// <param name="cardSerial">card uid</param>
        /// <returns>operation result obj</returns>
        public PelmeRiaProtocolCardStatus SetProtocolCardData(ulong cardSerial, PelmeRiaProtocolCardData cardData)
        {
            throw new FentevoException("Protocol cards are not supported on ZK reader controller.");
        }

        /// <summary>
        /// Resets the protocol with keychange mode
        /// </summary>
        public void ResetProtocolCardKeyChange()
        {
            throw new FentevoException("Protocol cards are not supported on ZK reader controller.");
        }

        /// <summary>
        /// Sets the protocol with keychange mode
        /// </summary>
        public void SetProtocolCardKeyChange(bool value)
        {
            throw new FentevoException("Protocol cards are not supported on ZK reader controller.");
        }

        /// <summary>
        /// Tries to recover a protocol card using a list of keys
        /// </summary>
        /// <param name="keys">a list of key arrays</param>
        /// <returns>security object associated with the CSN</returns>
        public PelmeRiaProtocolCardData RecoverProtocolCard(List<byte[]> keys)
        {
            throw new FentevoException("Protocol cards are not supported on ZK reader controller.");
        }
        #endregion Protocol support


        /// <summary>
        /// Set the communication line.
        /// </summary>
        /// <remarks>this function is deprecated, will be removed in future versions</remarks>
        public void SetCommunicationLine(FentevoSDKV9.SDKCommunicationLineM line)
        {
        }

        /// <summary>
        /// Set the communication stream.
        /// </summary>
        /// <param name="stream">IFentevoCommunicationStream implementation</param>
        public void SetCommunicationStream(IFentevoCommunicationStream stream)
        {
        }

        /// <summary>
        /// Gets the communication stream.
        /// </summary>
        /// <returns>The communication stream set.</returns>
        public IFentevoCommunicationStream GetCommunicationStream()
        {
            return null;
        }

        /// <summary>
        /// Read sensors data
        /// </summary>
        /// <param name="table">sensor table id</param>
        /// <param name="recOffset">record index</param>
        /// <returns>max average min value</returns>
        public PelmeRiaSensorData GetSensorData(MeasuringQuantities table, int recOffset)
        {
            // not supported
            return new PelmeRiaSensorData();
        }

        /// <summary>
        /// Read all temperature and CO2 records present on controller - not supported for ZK in general so return empty object
        /// </summary>
        /// <returns>data object</returns>
        public FentevoData GetSensorCurrentData()
        {
            return new FentevoData();
        }

        /// <summary>
        /// Find one controller in the net
        /// </summary>
        /// <returns>Controller found. Address 254 if not found.</returns>
        /// <remarks>not supported for ZK</remarks>
        public PelmeRia.Manager.PelmeRiaDiscoveryController FindController(byte address = 0)
        {
            return new PelmeRia.Manager.PelmeRiaDiscoveryController();
        }

        /// <summary>
        /// Set a communication crypto key
        /// </summary>
        /// <param name="key">key content</param>
        /// <param name="protocolReader">using a protocol reader</param>
        /// <param name="protocolReaderAddress">if protocol reader, reader address in communication wuth it</param>
        /// <returns>ok/not ok</returns>
        public bool SetCommCryptoKey(byte[] key, bool protocolReader = false, byte protocolReaderAddress = 0, OperationProgress.OnProgress callbackOnOperationProgress = null)
        {
            return false;
        }

        /// <summary>
        /// Sets event macros on the remote controller
        /// </summary>
        /// <param name="eventMacros">event macro objects</param>
        /// <param name="sendTables">if true sends all tables (overrides sendTables from the event macro)</param>
        public void SetEventMacros(List<PelmeRiaEventMacro> eventMacros, OperationProgress.OnProgress callbackOnOperationProgress = null, bool sendTables = false)
        {
        }

        /// <summary>
        /// Sets macros on the remote controller
        /// </summary>
        /// <param name="macros">macro objects</param>
        /// <param name="sendTables">if true sends all tables (overrides sendTables from macro)</param>
        public void SetMacros(List<PelmeRiaMacro> macros, OperationProgress.OnProgress callbackOnOperationProgress = null, bool sendTables = false)
        {
        }

        /// <summary>
        /// Find one controller in the net
        /// </summary>
        /// <returns>Controller found. Address 254 if not found.</returns>
        public PelmeRia.Manager.PelmeRiaDiscoveryController FindController()
        {
            return null;
        }

        /// <summary>
        /// Find all controllers in the net
        /// </summary>
        /// <returns>List of PelmeRia.Manager.PelmeRiaDiscoveryController.</returns>
        public List<PelmeRia.Manager.PelmeRiaDiscoveryController> FindControllers()
        {
            List<PelmeRia.Manager.PelmeRiaDiscoveryController> controllers = new List<PelmeRia.Manager.PelmeRiaDiscoveryController>(); 
            return controllers;
        }

        /// <summary>
        /// Gets colors of the display.
        /// </summary>
        /// <returns>Colors settings.</returns>
        public FentevoData GetColorSettings()
        {
            return null;
        }

        /// <summary>
        /// dispose of this object and all its resources
        /// </summary>
        public void Dispose()
        {
            Log(Message.INFO, "IN ", "Dispose", 10);
            // Dispose only disconnects and does not release the COM object.
            Disconnect();
        }
    }
}
