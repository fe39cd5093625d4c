using System;
using Fentevo.FentevoLib.Logger;

namespace PelmeRia.Controllers
{
    /// <summary>
    /// Base abstract calss for all controllers, keeps the common attributes for a controller object
    /// </summary>
    public abstract class CommonControllerBase
    {
        /// <summary>
        /// One logger for the whole class; each message carries DeviceId so that controllers can be
        /// told apart.
        /// </summary>
        private IMessageLog logger = MessageLogFactory.GetMessageLogger(typeof(CommonControllerBase), "");
        private void Log(Message msgLevel, string msg, string function, int dbgLevel, Exception e = null)
        {
            logger.LogMessage(msgLevel, "Device: " + DeviceId + " " + msg, "", function, e, dbgLevel);
        }

        protected int Id;

        /// <summary>
        /// Defaults to 1 until Add_base reads "Address".
        /// </summary>
        protected byte _Address = 1; // Controller Address/Number of IP or IP port
        protected string DeviceId;
        protected string DeviceName;

		protected int WaitTimeBeforeInternalRetry = 50; // ms between last fail and next retry send

        protected int NumInternalRetries = 3; // number of retries for data sends

        protected FentevoData InitSettings;
        protected FentevoData Settings; // Managed by client app, persisted to DB, passed in by Add*() functions

        protected ControllerType controllerType; // Type configured

        protected DeviceDescriptor configuredControllerDescriptor;
        protected ControllerDeviceType configuredDeviceType;

        // Build number of the firmware version of the connected device
        protected int connectedControllerVersion = 0; // Initial val: 0
 
        // identified controller info populated as available from hardware characteristics when connecting
        protected string connectedControllerModel;
        protected DeviceDescriptor connectedControllerDescriptor;
        protected ControllerDeviceType connectedDeviceType;
        protected CommercialNameDescriptor connectedControllerCommercialName;

        // Identified controller hardware info
        protected byte[] connectedControllerCommercialNameData = new byte[10];
        /// <summary>
        /// Stays ctInvalidData until the connected hardware is identified.
        /// </summary>
        protected ControllerType connectedControllerType = ControllerType.ctInvalidData; //Initial val: -127 Reserved unknown + unasigned controllers

        protected int CommunicationTimeout = 100; // Maximum write+ read wait for reply and internal retry wait

        protected int ComDelay = 0; // Initial val: 0, minimum time of each round trip action

        protected DateTime LastSendTime = DateTime.MinValue; // Initial val: DateTime.MinValue

        protected FentevoEvent LastReceivedEvent = new FentevoEvent();

		protected int TimeSetFrequency = 600;

		protected TimeZoneInfo TimeZone = TimeZoneInfo.Local; 
		// TimeZone to get/set clock on connected controller. To support daylight saving times, TimeZone must be set accordingly.
		
        protected string HostName = "127.0.0.1";

        public CommonControllerBase()
        {

        }

        public CommonControllerBase(int id)
        {
            Id = id; 
			// DeviceId is set only by this constructor; with the parameterless one, log lines show
			// an empty device id.
			DeviceId = "c" + Id;
        }

        // Read methods for base class member variables
        public int GetId()
        {
            return Id;
        }

        public byte GetAddress()
        {
            return _Address;
        }

       
        /// <summary>
        /// Initializes common data stored in the "Fentevo" database as key value pairs
        /// Get initialization data from the database (or configuration file), Settings is a dictionay of key/value pairs
        /// </summary>
        /// <param name="settings"></param>
        protected void Add_base(FentevoData settings, TimeZoneInfo timeZone)
        {
            Log(Message.InMethod, "IN ", "Add_base", 10);
            
            InitSettings = settings;
            TimeZone = timeZone;

            // "Address" must be present and fit in a byte (0 to 255), or the conversion throws
            // before any other setting is read.
            _Address = Convert.ToByte(settings.Get("Address"));

            // Host and ControllerName are optional and become empty strings when missing.
            HostName = settings.Get("Host", true);
            if (HostName == null) HostName = string.Empty;

            DeviceName = settings.Get("ControllerName", true); ;
            if (DeviceName == null)
            {
                DeviceName = string.Empty;
            }

            string ControllerTypeStr = settings.Get("ControllerType", true);
            // A missing ControllerType uses the ctNotSetRSerial descriptor but leaves
            // controllerType at its default value.
            if (ControllerTypeStr == null)
            {
                configuredControllerDescriptor = FentevoDevices.GetByControllerType(ControllerType.ctNotSetRSerial);
            }
            else
            {
                // IsDefined matches names case-sensitively, so the case-insensitive Parse only
                // ever sees names already matching exactly; unknown names throw.
                if (Enum.IsDefined(typeof(ControllerType), ControllerTypeStr))
                { 
                    controllerType = (ControllerType)Enum.Parse(typeof(ControllerType), ControllerTypeStr, true);
                    configuredControllerDescriptor = FentevoDevices.GetByControllerType(controllerType);
                }
                else 
                { 
                    throw new FentevoExceptionBadData("Unknown controller type " + ControllerTypeStr + " for controller " + Id);
                }
            }

            // Bad numeric settings are logged and the earlier value kept, so they never stop
            // initialization.
            if (settings.Get("TimeSetFrequency", true) != null)
            {
                try
                {
                    TimeSetFrequency = Convert.ToInt32(settings.Get("TimeSetFrequency", true));
                }
                catch (Exception)
                {
                    Log(Message.InvalidValue, "TimeSetFrequency invalid value", "Add_base", 3);
                }
            }
            
            if (settings.Get("ComDelay", true) != null)
            {
                try
                {
                    ComDelay = Convert.ToInt32(settings.Get("ComDelay", true));
                }
                catch (Exception)
                {
                    Log(Message.InvalidValue, "ComDelay invalid value", "Add_base", 3);
                }
            }

            if (settings.Get("ComCommunicationTimeout", true) != null)
            {
                try
                {
                    CommunicationTimeout = Convert.ToInt32(settings.Get("ComCommunicationTimeout", true));
                }
                catch (Exception)
                {
                    Log(Message.InvalidValue, "ComCommunicationTimeout invalid value", "Add_base", 3);
                }
            }

            Log(Message.InMethod, "OUT ", "Add_base", 10);
        }

        /// <summary>
        /// Get the Address of the protocol reader
        /// </summary>
        /// <param name="ReaderNumber">Reader number</param>
        /// <returns>byte</returns>
        public byte GetProtocolReaderAddress(int ReaderNumber)
        {
            byte readerAddress = 0;
            string ReaderTypeKey = "Reader" + ReaderNumber + "Type";
            string ReaderTagKey = "Reader" + ReaderNumber + "Tag";

            if (InitSettings.ContainsKey(ReaderTypeKey))
            {
                // A reader address is read only when its type is "Protocol" and a tag is set;
                // otherwise 0 is returned.
                if (InitSettings.Get(ReaderTypeKey).Equals("Protocol"))
                {
                    if (InitSettings.ContainsKey(ReaderTagKey)) readerAddress = Convert.ToByte(InitSettings[ReaderTagKey]);
                }
            }

            return readerAddress;
        }

        /// <summary>
        /// Get the UTC Offset in minutes
        /// </summary>
        /// <param name="dateTime">The date time</param>
        /// <returns>The offset in minutes</returns>
        public int GetUTCOffset(DateTime dateTime)
        {
            return GetUTCOffset(TimeZone, dateTime);
        }

        /// <summary>
        /// Gets the UTC Offset in minutes
        /// </summary>
        /// <param name="dateTime">The date time</param>
        /// <returns>The offset in minutes</returns>
        public static int GetUTCOffset(TimeZoneInfo timeZone, DateTime dateTime)
        {
            // Always the zone's standard offset in minutes, whatever the date; daylight time comes
            // from GetDSTDelta, e.g. UTC+02:00 gives 120.
            return (int)timeZone.BaseUtcOffset.TotalMinutes; 
        }
        
        /// <summary>
        /// Get the DST offset in minutes
        /// </summary>
        /// <param name="dateTime">The date time</param>
        /// <returns>The offset in minutes</returns>
        public int GetDSTDelta(DateTime dateTime)
        {
            return GetDSTDelta(TimeZone, dateTime);
        }

        /// <summary>
        /// Get the DST offset in minutes
        /// </summary>
        /// <param name="dateTime">The date time</param>
        /// <returns>The offset in minutes</returns>
        public static int GetDSTDelta(TimeZoneInfo timeZone, DateTime dateTime)
        {
            // Zero when the date is outside daylight time; otherwise the delta of the first
            // adjustment rule, even if a later rule covers the date.
            if (timeZone.IsDaylightSavingTime(dateTime) == false)
                return 0;

            foreach (var rule in timeZone.GetAdjustmentRules())
            {
                return (int)rule.DaylightDelta.TotalMinutes;
            }

            return 0;
        }
    }
}
