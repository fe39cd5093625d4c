/*
 * Drives one V9 access controller over an SDK communication line. It keeps a door-to-reader map
 * and several smart-card keys, which Add fills in from configuration before the controller is
 * used. It reads the controller's memory tables into FentevoData settings, finds controllers on a
 * line, and resets, factory-defaults or re-addresses a device. The constructor, then Add, then
 * SetCommunicationLine must run before methods that dereference the line. Most device calls first
 * save the _ProtocolReader and _ProtocolReaderAddress fields, swap in the caller's values, and put
 * the saved values back in a finally block, even when the call throws. GetSettings caches into
 * Settings, which GetSettingValue and GetVersion read lazily.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;

using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using PelmeRia.Manager;
using FentevoSDKV9;


namespace PelmeRia.Controllers.V9
{
    public partial class FentevoV9Controller : FentevoControllerBase, IFentevoController, IDisposable
    {
        #region logging
        /// <summary>
        /// Created in the constructor and again lazily by Log if it is still null, so logging works
        /// even before construction has finished assigning it.
        /// </summary>
        private IMessageLog logger = null;
        /// <summary>
        /// Short form that passes an empty function name, the current DeviceId and debug level 10
        /// to the full overload below.
        /// </summary>
        private void Log(Message msgLevel, string msg)
        {
            Log(msgLevel, msg, "", this.DeviceId, 10);
        }
        /// <summary>
        /// Prefixes every message with the device, so Log(INF, "ok", "F", "") writes "Device:
        /// &lt;DeviceId&gt; ok"; a null, empty or whitespace device falls back to this.DeviceId.
        /// </summary>
        private void Log(Message msgLevel, string msg, string function, string device, int dbgLevel = 10, Exception e = null)
        {
            if (logger == null)
                logger = MessageLogFactory.GetMessageLogger();
            if (string.IsNullOrWhiteSpace(device))
                device = this.DeviceId;
            logger.LogMessage(msgLevel, "Device: " + device + " " + msg, "", function, e, dbgLevel);
        }
        #endregion

        #region private fields

        /// <summary>
        /// Assigned only by SetCommunicationLine. ReconnectCommLine, FindControllers,
        /// SetFactoryDefaults and ChangeControllerAddress call through it, and Check's error
        /// logging calls ToString on it, so it must be set before any of them run.
        /// </summary>
        private FentevoSDKV9.SDKCommunicationLineM _CommunicationLine; /** Communication line object. */

        /// <summary>
        /// Both offsets start at -1 in the constructor and are overwritten from the application
        /// table whenever GetApplicationSettings runs; FindControllers saves and restores both
        /// around its scan.
        /// </summary>
        private int LastEventOffset;
        private int NewEventOffset;

        /// <summary>
        /// Byte-table layouts for the system, fixed, network, application and colors records; every
        /// decode in this file looks fields up by name through these definitions.
        /// </summary>
        private FentevoV9Definitions _Definitions = new FentevoV9Definitions();
        public FentevoV9Definitions Definitions
        {
            get
            {
                return this._Definitions;
            }
        }

        /// <summary>
        /// Set once in the constructor to the ReadTypeB and ResetIndex attributes combined.
        /// </summary>
        private UInt16 getEventsFlags = 0;
        private bool hasWaitingEvents = true;
        private bool isPushCommunication = false;
        private bool isInEventWaitState = false;
        /// <summary>
        /// Default keep-alive period in milliseconds; Add replaces it when ComPushKeepAliveInterval
        /// parses as an integer and keeps this value otherwise.
        /// </summary>
        private int pushKeepAliveIntervalMS = 10000;
        private DateTime pushKeepAliveTimerEnd = DateTime.Now;
        /// <summary>
        /// Derived in Add from pushKeepAliveIntervalMS, so it is only meaningful after Add has run.
        /// </summary>
        private TimeSpan pushKeepAliveInterval;        

        private bool isOfflineMode = false;  // Set if event reading is done in offline mode, meaning that AntiPassback counters are not updated.

        private byte StatusAllInput = 0;
        private byte StatusAllOutput = 0;
        /// <summary>
        /// StatusAllOutput is refreshed from the "AllOutput" application field on every
        /// GetApplicationSettings call.
        /// </summary>
        private byte StatusAllReader = 0;
        private byte StatusAllBreakIn = 0;

        private List<FentevoEvent> SoftwareEvents = new List<FentevoEvent>();
        /// <summary>
        /// Index door-1 holds the reader (channel) number for that door; it starts as the identity
        /// map, so door 1 uses reader 1, and Add overwrites entries for doors that the settings
        /// assign.
        /// </summary>
        private byte[] DoorToReader = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16 };

        private int StatusNumOK = 0;
        private int StatusNumError = 0;

        private const byte PROTOCOL_READER_FLAG = 0x40;
        /// <summary>
        /// Yields PROTOCOL_READER_FLAG while _ProtocolReader is true and zero otherwise; it is the
        /// last argument of both line-level address changes below.
        /// </summary>
        private byte _Param
        {
            get
            {
                return _ProtocolReader ? PROTOCOL_READER_FLAG : (byte)0x00;
            }
        }

        private const string UNICODE_ENABLED = "254";
        private const string UNICODE_DISABLED = "255";

        /*
         * These arrays are used for the smart card keys.
         * */
        private byte[] Key3PROCurrent;
        /// <summary>
        /// The seven key arrays are filled in Add from settings of the same names, falling back to
        /// RWCardKjd for the six 3PRO and OSS keys and to RWCardKtp for KeyThirdParty.
        /// </summary>
        private byte[] Key3PROOld;
        private byte[] Key3PRODefault;
        private byte[] KeyOSSCurrent;
        private byte[] KeyOSSOld;
        private byte[] KeyOSSDefault;
        private byte[] KeyThirdParty;
        /// <summary>
        /// 32-byte fallback used by Add for the 3PRO and OSS keys when their settings are missing.
        /// </summary>
        private readonly byte[] RWCardKjd = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                                                         0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                                                         0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                                                         0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        private readonly byte[] RWCardKnc = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF,
                                                         0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF,
                                                         0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF,
                                                         0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF};
        /// <summary>
        /// 16-byte fallback used by Add for KeyThirdParty.
        /// </summary>
        private readonly byte[] RWCardKtp = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF,
                                                         0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };

        #endregion private fields

        /// <summary>
        /// Both event offsets start at -1 to mark them as not yet read from the device; the event
        /// flags get their initial combination here.
        /// </summary>
        public FentevoV9Controller(int id) : base(id)
        {
            logger = MessageLogFactory.GetMessageLogger();
            NewEventOffset = -1;
            LastEventOffset = -1;
            getEventsFlags = (UInt16)(SDKV9GetEventsTypeBAttribs.ReadTypeB | SDKV9GetEventsTypeBAttribs.ResetIndex);
        }

        /// <summary>
        /// Maps a 1-based door number to its reader through DoorToReader.
        /// </summary>
        public byte GetDoorReader(int door)
        {   // Note: here it should start from 1th door, with reader card usage it does not work.
            // Door must be 1 to 16; 0 or anything above 16 falls outside the 16-entry array and
            // throws IndexOutOfRangeException.
            return DoorToReader[door - 1];
        }

        /// <summary>
        /// Reverse lookup that scans from door 1 upward and returns the first 1-based door whose
        /// reader matches; with the default map, reader 7 gives door 7, and a reader no door uses
        /// gives 0.
        /// </summary>
        public byte GetReaderDoor(int reader)
        {
            for (int i = 0; i < DoorToReader.Length; i++)
            {
                if (reader == DoorToReader[i])
                    return (byte)(i + 1);
            }
            return 0;
        }

        /// <summary>
        /// Same 1-to-16 door range as GetDoorReader; only Add calls it.
        /// </summary>
        private void SetDoorReader(int door, byte reader)
        {
            DoorToReader[door - 1] = reader;
        }

        /** Get the application software version. */
        public int GetVersion()
        {
            try
            {
                // Packs the three version settings into one number, so 9.8 build 3 gives 9*10000 +
                // 8*100 + 3 = 90803; the packing stays unambiguous only while minor and build are
                // below 100. GetSettingValue may read the whole settings block from the device
                // first, and any read or parse failure lands in the catch below.
                return (Convert.ToInt32(GetSettingValue("VersionMajor")) * 10000) +
                       (Convert.ToInt32(GetSettingValue("VersionMinor")) * 100) +
                       Convert.ToInt32(GetSettingValue("BuildVersion"));
            }
            catch (Exception)
            {
                return -1; // A negative number is interpreted as an error.
            }
        }

        public void Add(FentevoData settings)
        {
            // Convenience overload that applies the machine's local time zone.
            this.Add(settings, TimeZoneInfo.Local);
        }

        /** After calling the constructor, the Add method should be called to add all the necessary data
         *  before the controller can be useful.
         *  */
        public void Add(FentevoData settings, System.TimeZoneInfo timeZone)
        {
            // Add_base runs first so that CheckControllerAddress sees the configured descriptor
            // and address as that call leaves them; an invalid address makes Add stop there.
            Log(Message.DBG, "Add IN " + GetId(), "Add", "");
            Add_base(settings, timeZone);
            CheckControllerAddress(configuredControllerDescriptor, _Address);
            
            /** Fill in controller's doors using controller channels. */
            for (int channel = 1; channel <= 16; channel++)
            {
                // For each channel 1 to 16, the first door whose "Reader{channel}Door{door}"
                // setting is "true" gets that channel, and the break stops the channel from
                // claiming more doors. With Reader2Door5 set to "true", DoorToReader[4] becomes 2;
                // if a later channel also names door 5 it overwrites the entry, and doors no
                // channel names keep their previous reader.
                for (int door = 1; door <= 16; door++)
                {
                    // The second argument lets Get tolerate a missing key, and a missing value
                    // never equals "true", so absent keys count as no mapping.
                    bool isChannelForDoor = settings.Get("Reader" + channel + "Door" + door, true) == "true";
                    if (isChannelForDoor)
                    {
                        SetDoorReader(door, (byte)channel);
                        break;
                    }
                }
            }
            // Device type support
            if (settings.Get("DeviceType", true) != null)
            {
                // Enum.Parse accepts either a member name or a numeric string; any other text
                // throws ArgumentException out of Add.
                this.configuredDeviceType = (ControllerDeviceType)Enum.Parse(typeof(ControllerDeviceType), settings.Get("DeviceType"));

            }
            UserLength = 32;
            var idLng = settings.Get("IdLng", true);
            if (idLng != null)
            {
                // Only applied when IdLng exists: empty or "3" selects the 24-bit mask 0xFFFFFF,
                // and any other value, such as "4", selects the full 32-bit mask.
                this.CardMask = (UInt32) ((string.IsNullOrEmpty(idLng) || idLng == "3") ? 0xFFFFFF : 0xFFFFFFFF);
            }


            if (settings.Get("EnablePushEvents", true) != null)
            {
                //INDICATES IF THE CONTROLLER IS OPERATING IN PUSH COMMUNICATION MODE
                isPushCommunication = (settings.Get("EnablePushEvents") == "true");
            }

            if (settings.Get("ComPushKeepAliveInterval", true) != null)
            {
                try
                {
                    // A non-numeric value throws here, is logged as a warning, and leaves the
                    // previous interval (10000 ms unless set earlier) in force.
                    pushKeepAliveIntervalMS = Convert.ToInt32(settings.Get("ComPushKeepAliveInterval"));
                }
                catch (Exception)
                {
                    Log(Message.WRN, "ComPushKeepAliveInterval invalid value for " + GetId(), "Add", "");

                }
            }
            // Milliseconds times TicksPerMillisecond (10,000), so the default 10000 ms becomes
            // 100,000,000 ticks, or 10 seconds; the product is computed as a long, so large
            // settings do not overflow.
            pushKeepAliveInterval = new TimeSpan(pushKeepAliveIntervalMS * TimeSpan.TicksPerMillisecond);

            // Offline mode is forced on for Biostation2 controllers regardless of the OfflineMode
            // setting, and otherwise follows that setting being "true".
            isOfflineMode = (controllerType == ControllerType.Biostation2 || settings.Get("OfflineMode", true) == "true");
            
            // Each key uses the overload of Get that returns the supplied array when the setting
            // is absent.
            Key3PROCurrent =  settings.Get("Key3PROCurrent",  RWCardKjd);
            Key3PROOld =      settings.Get("Key3PROOld",      RWCardKjd);
            Key3PRODefault =  settings.Get("Key3PRODefault",  RWCardKjd);
            KeyOSSCurrent =   settings.Get("KeyOSSCurrent",   RWCardKjd);
            KeyOSSOld =       settings.Get("KeyOSSOld",       RWCardKjd);
            KeyOSSDefault =   settings.Get("KeyOSSDefault",   RWCardKjd);
            KeyThirdParty =   settings.Get("KeyThirdParty",   RWCardKtp);

            Log(Message.INF, "Add controller " + GetId() + " with address " + _Address, "Add", "");
        }

        /** Connects to a network controller. */
        public void Connect()
        {
            // Only logs; FindController and FindControllers still call it and Disconnect around a
            // probe, so it is the place where connection work would sit in that sequence.
            Log(Message.DBG, "IN ", "ConnectNet", this.DeviceId);
        }

        /** Disconnects from a network controller. */
        public void Disconnect()
        {
            Log(Message.DBG, "IN ", "Disconnect", this.DeviceId);
        }

        /// <summary>
        /// Acts only on status codes that IsCommNotConnectedError classifies as a lost link; other
        /// errors leave the line untouched.
        /// </summary>
        private void ReconnectCommLine(int commResultStatus){
            //It might be the comm line that has been disconnected. Try to reconnect.
            if(IsCommNotConnectedError(commResultStatus))
            {
                // The state is captured before Reconnect so that "Successful reconnect" is logged
                // only when the line was down beforehand and Reconnect returned 0.
                bool oldIsConnected = _CommunicationLine.IsConnected();
                Log(Message.INF, "Reconnecting communication line. Current status: " + _CommunicationLine.IsConnected(), "ReconnectCommLine", this.DeviceId);
                int reconnectResult = _CommunicationLine.Reconnect();
                Log(Message.INF, "Reconnect result: " + reconnectResult + ", Current status: " + _CommunicationLine.IsConnected(), "ReconnectCommLine", this.DeviceId);
                if(!oldIsConnected && reconnectResult == 0)
                    Log(Message.INF, "Successful reconnect", "ReconnectCommLine", this.DeviceId);
            }
        }

        /// <summary>
        /// True for the five named disconnect or bad-reply errors, and for any code greater than
        /// SerialPortErrorsOffset and less than or equal to SocketErrorsOffset, which is the band
        /// this test treats as socket errors.
        /// </summary>
        private bool IsCommNotConnectedError(Int32 commResultStatus){
            return ((commResultStatus == (Int32)FentevoSDKV9.SDKV9ErrorsM.SocketNotConnected) ||
                (commResultStatus == (Int32)FentevoSDKV9.SDKV9ErrorsM.NoOrBadReply) ||
                (commResultStatus == (Int32)FentevoSDKV9.SDKV9ErrorsM.ReadTimeout) ||
                (commResultStatus == (Int32)FentevoSDKV9.SDKV9ErrorsM.CommunicationNotConnected) ||
                (commResultStatus == (Int32)FentevoSDKV9.SDKV9ErrorsM.InvalidReadCount) ||
                ((commResultStatus <= (int)FentevoSDKV9.SDKV9ErrorsM.SocketErrorsOffset) && (commResultStatus > (int)FentevoSDKV9.SDKV9ErrorsM.SerialPortErrorsOffset)));
        }

        /** Set the communication line for the controller to communicate through. */
        public void SetCommunicationLine(FentevoSDKV9.SDKCommunicationLineM line)
        {
            Log(Message.DBG, "SetCommunicationLine for " + GetId(), "SetCommunicationLine", "");
            // Only stores the reference; no connection is made here.
            _CommunicationLine = line;
        }

        public FentevoSDKV9.SDKCommunicationLineM GetCommunicationLine()
        {
            return _CommunicationLine;
        }

        public void SetCommunicationStream(IFentevoCommunicationStream stream) {
        }
        /// <summary>
        /// Builds a new socket stream object on every call; nothing is stored on the controller.
        /// </summary>
        public IFentevoCommunicationStream GetCommunicationStream()
        {
            return new FentevoSocketCommunicationStream();
        }

        /** Check that the controller can be connected at this address.
         * @return Return an error code or if greater then 0 then the controller address.
         * */
        public int Check(byte address, bool protocolReader = false, byte protocolReaderAddress = 0x00)
        {
            // Stays -1 on timeout and becomes -2 after communication or other failures; success
            // returns directly from inside the loop.
            int Result = -1;
            // Saved so the finally block can put the caller's protocol-reader state back after the
            // probe swaps in the arguments.
            bool _tmpProtocolReader = _ProtocolReader;
            byte _tmpProtocolReaderAddress = _ProtocolReaderAddress;
            
            try
            {
                _ProtocolReader = protocolReader;
                _ProtocolReaderAddress = protocolReaderAddress;

                // Up to five attempts, but a timeout ends the loop at once.
                int tryCount = 5;
                byte[] ReadBytes;
                while (tryCount > 0)
                {
                    try
                    {
                        // Reads nine bytes of SystemSetup at offset 0 and returns the byte at the
                        // Address field's position, so success yields 0 to 255; callers such as
                        // FindController treat only values above 0 as found.
                        ReadBytes = ((FentevoControllerBase)this).MemoryRead(SDKV9TableM.SystemSetup, 0, 9, 0, null, null);
                        return ReadBytes[_DefinitionsV9.DefSystem.GetAddressOf("Address")];
                    }
                    catch (TimeoutException)
                    {
                        // Zeroing the counter leaves the loop without further attempts, and Result
                        // -1 marks the timeout.
                        tryCount = 0;
                        Result = -1;
                    }
                    catch (FentevoExceptionCommunication communication)
                    {
                        Log(Message.WRN, "Bad communication, can't check controller.\n" + communication.ToString(), "Check", _CommunicationLine.ToString());
                        // Communication errors are retried; after five of them the method returns
                        // -2.
                        tryCount--;
                        Result = -2;
                    }
                    catch (Exception exception)
                    {
                        Log(Message.WRN, "Can't check controller, unexpected exception.\n" + exception.ToString(), "Check", _CommunicationLine.ToString());
                        tryCount--;
                        Result = -2;
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                _ProtocolReader = _tmpProtocolReader;
                _ProtocolReaderAddress = _tmpProtocolReaderAddress;
            }
            // Reached only when every attempt failed: -1 after a timeout, -2 otherwise.
            return Result;
        }

        /** Find the controller address at a specific communication line. Usually this
         * operation will succeed when only one controller is connected to this communication line.
         * This operation (of finding a controller), should be done automatically (not manually) when
         * the number of controllers on a specific communication line might not be one.
         * @param address The address for the controller to search on.
         * @return Return the controller new address if found. Return an error code, if an error occurred.
         */
        public PelmeRiaDiscoveryController FindController(byte address = 0)
        {
            // Probing changes _Address, so the original value is put back in the finally block
            // even when the probe throws.
            byte Address = this._Address; // Save the address, so we can restore it at the end of this function.
            PelmeRiaDiscoveryController Controller = new PelmeRiaDiscoveryController();
            
            try
            {
                Connect();
                SetAddress(address);
                // The probe always runs with protocol-reader mode off, at the address just set.
                int checkResult = Check(address, false, 0);
                if (checkResult > 0)
                {
                    // Reads the application table again; besides returning settings it updates the
                    // event offsets and the connected model, type and descriptor fields, and only
                    // the address is restored in this method.
                    var settings = GetApplicationSettings();
                    string DeviceType = settings.Get("DeviceType");
                    int deviceTypeNum;
                    // A numeric DeviceType that matches a defined ControllerDeviceType is replaced
                    // by the member's name; anything else is reported as it was read.
                    if (int.TryParse(DeviceType, out deviceTypeNum) && Enum.IsDefined(typeof(ControllerDeviceType), deviceTypeNum))
                    {
                        DeviceType = ((ControllerDeviceType)deviceTypeNum).ToString();
                    }

                    Controller.CommLine = null;
                    Controller.Address = checkResult.ToString();
                    Controller.Model = settings.Get("Model");
                    Controller.Version = settings.Get("VersionMajor") + "." + settings.Get("VersionMinor") + "." + settings.Get("BuildVersion");
                    Controller.Mode = DeviceType;
                    Controller.MemoryCapacity = settings.Get("MemoryCapacity");
                }
                // When the check fails the caller receives a new descriptor object with none of
                // its fields filled in.
                return Controller;
            }
            finally
            {
                Disconnect();
                SetAddress(Address); // Restore the controller address.
            }
        }

        /** Finds all controllers that are connected in the communication line.
         * Function returns a list of PelmeRiaDiscoveryController-s.
         * @return A list containing description of controllers found.
         * */
        public List<PelmeRiaDiscoveryController> FindControllers(OperationProgress.OnProgress progressCallback = null, ControllerKind[] controllerKinds = null)
        {
            List<PelmeRiaDiscoveryController> Controllers = new List<PelmeRiaDiscoveryController>();
            bool errorOccurred = false;
            try
            {
                Connect();

                // Snapshot of every field the per-address GetSettings calls overwrite: Settings,
                // both event offsets and the connected and configured descriptor data; the inner
                // finally restores all of them even if the scan throws.
                byte oldAddress = _Address;
                var oldSettings = this.Settings;
                int oldLastEventOffset = LastEventOffset;
                int oldNewEventOffset = NewEventOffset;
                var oldConnectedDescriptor = connectedControllerDescriptor;
                var oldConfiguredDescriptor = configuredControllerDescriptor;
                var oldConnectedType = connectedControllerType;
                var oldConnectedModel = connectedControllerModel;
                var oldConnectedDeviceType = connectedDeviceType;

                try
                {
                    // A positive ping result is passed to GetReplyData, and each byte it returns
                    // is treated as the address of a controller that answered.
                    int pingResult = this._CommunicationLine.Ping();

                    if (pingResult > 0)
                    {
                        foreach (byte discoverdControllerAddress in _CommunicationLine.GetReplyData(pingResult))
                        {
                            Console.WriteLine("Address is " + discoverdControllerAddress.ToString());
                            // The address is switched before the zero test, so even address 0
                            // becomes current until the finally block restores the old one.
                            this.SetAddress(discoverdControllerAddress);
                            if (discoverdControllerAddress > 0)
                            {
                                try
                                {
                                    // A failure for one address sets errorOccurred and moves on to
                                    // the next address instead of ending the scan.
                                    var settings = GetSettings();
                                    string model = settings.Get("Model");
                                    // Entries with no Model are skipped without marking an error.
                                    if (model != null)
                                    {
                                        DeviceDescriptor descriptor = FentevoDevices.GetByControllerModel(model);
                                        // A null controllerKinds accepts every kind; otherwise the
                                        // model's descriptor must have one of the listed kinds.
                                        if (controllerKinds == null || controllerKinds.Any((ControllerKind ck) => ck == descriptor.controllerKind))
                                        {
                                            string DeviceType = settings.Get("DeviceType");
                                            int deviceTypeNum;
                                            if (int.TryParse(DeviceType, out deviceTypeNum) && Enum.IsDefined(typeof(ControllerDeviceType), deviceTypeNum))
                                            {
                                                DeviceType = ((ControllerDeviceType)deviceTypeNum).ToString();
                                            }
                                            PelmeRiaDiscoveryController Controller = new PelmeRiaDiscoveryController();
                                            Controller.CommLine = null;
                                            Controller.Address = discoverdControllerAddress.ToString();
                                            Controller.Model = model;
                                            Controller.Version = settings.Get("VersionMajor") + "." + settings.Get("VersionMinor") + "." + settings.Get("BuildVersion");
                                            Controller.Mode = DeviceType;
                                            Controller.MemoryCapacity = settings.Get("MemoryCapacity");
                                            Controllers.Add(Controller);
                                        }
                                    }
                                }
                                catch(Exception)
                                {
                                    errorOccurred = true;
                                }
                            }
                            else                            
                            {
                                // Address 0 in the ping reply is not probed and counts as an
                                // error.
                                errorOccurred = true;
                            }
                        }
                    }
                }
                finally
                {
                    SetAddress(oldAddress); // Restore the old controller address.
                    this.Settings = oldSettings;
                    LastEventOffset = oldLastEventOffset;
                    NewEventOffset = oldNewEventOffset;
                    connectedControllerDescriptor = oldConnectedDescriptor;
                    configuredControllerDescriptor = oldConfiguredDescriptor;
                    connectedControllerType = oldConnectedType;
                    connectedControllerModel = oldConnectedModel;
                    connectedDeviceType = oldConnectedDeviceType;
                }
            }
            catch
            {
                // Reached when connecting, pinging or restoring state throws; the scan stops and
                // whatever controllers were already collected are still returned.
                errorOccurred = true;
                Console.WriteLine("Bad communication, will not loop through addresses.");
                Log(Message.WRN, "Bad communication, will not loop through addresses.", "FindControllers", _CommunicationLine.ToString());
            }
            finally
            {
                this.Disconnect();
            }
            
            // Called exactly once, after the scan, with Progress 100 and ExitCode -1 if any error
            // occurred, otherwise 0.
            if (progressCallback != null)
            {
                OperationProgress progress = new OperationProgress();
                progress.Progress = 100;
                progress.ExitCode = errorOccurred ? -1 : 0;
                progressCallback(progress);
            }

            return Controllers;
        }

        /** Set the controller address. */
        private void SetAddress(byte a)
        {
            // Changes only the local field; the device itself is re-addressed through the
            // communication line in the address-changing methods.
            _Address = a;
        }

        /** Reset the hardware of a controller.
         * @param maxTimeWait maximum time to wait before success. Set to 0 to disable.
         * */
        public void Reset(int maxTimeWait = 30000, bool protocolReader = false, byte protocolReaderAddress = 0x00)
        {
            // Protocol-reader state is swapped in for the reset sequence and restored in finally,
            // as in Check.
            bool _tmpProtocolReader = _ProtocolReader;
            byte _tmpProtocolReaderAddress = _ProtocolReaderAddress;
            try
            {
                _ProtocolReader = protocolReader;
                _ProtocolReaderAddress = protocolReaderAddress;
                {
                    // The sequence waits at least four seconds in total, two before and two after
                    // the reset command, before any wait for the controller begins.
                    System.Threading.Thread.Sleep(2000);
                    // before resetting, giving controller some time to acknowledge previous requests

                    ExecuteFunction(0x00, SDKV9FunctionsM.Reset);
                    // send reset command

                    System.Threading.Thread.Sleep(2000);
                    // sleep some more, to allow controller to shut down,
                    // and no command to hang on for too long if we try to call one too early...
                }
                // maxTimeWait of 0 or less skips waiting, but GetKeyManagerStatus below still runs
                // right after the reset.
                if (maxTimeWait > 0)
                {
                    WaitForController(maxTimeWait, protocolReader, protocolReaderAddress);
                }
                GetKeyManagerStatus(protocolReader, protocolReaderAddress);
            }
            catch
            {
                throw;
            }
            finally
            {
                _ProtocolReader = _tmpProtocolReader;
                _ProtocolReaderAddress = _tmpProtocolReaderAddress;
            }
        }        

        /// <summary>
        /// Builds a fresh settings object: the application table first, then the system and fixed
        /// records read in one encrypted transfer, then network fields decoded from that same
        /// buffer.
        /// </summary>
        public override FentevoData GetSettings(bool protocolReader = false, byte protocolReaderAddress = 0x00)
        {
            FentevoData Settings = new FentevoData();
            bool _tmpProtocolReader = _ProtocolReader;
            byte _tmpProtocolReaderAddress = _ProtocolReaderAddress;
            try
            {
                _ProtocolReader = protocolReader;
                _ProtocolReaderAddress = protocolReaderAddress;
                Log(Message.DBG, "In GetSettings", "GetSettings", this.DeviceId);

                // Runs first, so the application keys, Time and FentevoCommercialName entries are
                // present, and the connected-controller fields are updated before the system
                // record is decoded.
                GetApplicationSettings(Settings,protocolReader,protocolReaderAddress);

                int RecordSystemSize = _Definitions.DefSystem.GetRecordSize();
                int RecordFixedSize = _Definitions.DefFixed.GetRecordSize();
                int RecordNetworkSize = _Definitions.DefNetwork.GetRecordSize();
                
                // A single read covers system plus fixed size; the network slice copied below must
                // lie inside this buffer, or Buffer.BlockCopy throws ArgumentException.
                byte[] RecordSystemFixed = MemoryRead(SDKV9TableM.SystemSetup, 0, RecordSystemSize + RecordFixedSize, (int)RS485Status.EncryptedPacket);
                byte[] RecordSystem      = new byte[RecordSystemSize];
                byte[] RecordFixed       = new byte[RecordFixedSize];
                byte[] RecordNetwork     = new byte[RecordNetworkSize];

                // The system record is the leading part of the buffer; the fixed and network
                // records are taken from their definition offsets in the same buffer.
                Buffer.BlockCopy(RecordSystemFixed, 0, RecordSystem, 0, RecordSystemSize);
                // do not read reader settings here, reading 108 more bytes could exceed the packet size limit
                Buffer.BlockCopy(RecordSystemFixed, FentevoV9Definitions.OFFSET_SYSTEM_SETUP_FIXED, RecordFixed, 0, RecordFixedSize);

                //get network settings from controller
                Buffer.BlockCopy(RecordSystemFixed, FentevoV9Definitions.OFFSET_SYSTEM_SETUP_NETWORK, RecordNetwork, 0, RecordNetworkSize);

                string tmp;

                foreach (KeyValuePair<string, FentevoByteTableItem> item in _Definitions.DefSystem.GetTableItems())
                {
                    Settings.Set(item.Key, _Definitions.DefSystem.GetValueAsString(RecordSystem, item.Key));
                }
                foreach (KeyValuePair<string, FentevoByteTableItem> item in _Definitions.DefFixed.GetTableItems())
                {
                    Settings.Set(item.Key, _Definitions.DefFixed.GetValueAsString(RecordFixed, item.Key));
                }

                // Network fields get type-specific conversions; keys not listed in the switch hit
                // continue and are never stored.
                foreach (string item in _Definitions.DefNetwork.GetTableItems().Select(i => i.Key))
                {
                    object val = _Definitions.DefNetwork.GetValue(RecordNetwork, item);
                    switch (item)
                    {
                        case "IPV4Address":
                        case "IPV4Netmask":
                        case "IPV4Gateway":
                        case "IPV4DNS1":
                        case "IPV4DNS2":
                        case "IPV4StreamAddress1":
                        case "IPV4StreamAddress2":
                        case "IPV4StreamAddress3":
                            tmp = new IPAddress((byte[])val).ToString();
                            break;
                        case "IPV4NetTimeout":
                            // The raw value is multiplied by 100, so a stored 50 is reported as
                            // "5000"; the result is an int, so even 65535 fits.
                            tmp = ((UInt16)val * 100).ToString();
                            break;
                        case "IPV4NetPort":
                        case "IPV4NetPort2":
                        case "IPV4NetPort3":
                        case "IPV4StreamNetPort":
                            tmp = ((UInt16)val).ToString();
                            break;
                        case "FlagsInvertedClock":
                        case "FlagsDHCP":
                        case "FlagsInvertedPixel":
                        case "FlagsCloudMode":
                        case "FlagsDisableV7":
                        case "FlagsShuffleKeys":
                        case "FlagsTemperatureRecording":
                        case "FlagsCurrentRecording":
                        case "FlagsVoltageRecording":
                            // Any nonzero flag byte reports "true".
                            tmp = ((Byte)val) > 0 ? "true" : "false";
                            break;
                        case "IPV4NetEnable":   // special case, ONLY 0x5A or 0xFF are valid; in other cases it's disabled
                            // 0x5A gives "true"; 0xFF, 0 and every other value give "false".
                            tmp = ((Byte)val) == 0x5A ? "true" : "false";
                            break;
                        default:
                            continue;
                    }
                    Settings.Set(item, tmp);
                }

                // The cache is replaced only after every read and decode succeeded, so a failure
                // leaves the previous Settings in place.
                this.Settings = Settings;
                Log(Message.DBG, "Out GetSettings", "GetSettings", this.DeviceId);
            }
            catch
            {
                throw;
            }
            finally
            {
                _ProtocolReader = _tmpProtocolReader;
                _ProtocolReaderAddress = _tmpProtocolReaderAddress;
            }
            return Settings;
        }

        /// <summary>
        /// Fills the given settings from the ApplicationSetup record and updates controller state
        /// along the way: event offsets, output status, model, device type, version and commercial
        /// name. It then resolves descriptors and adds the controller time. The first loop stores
        /// every field as text; the second loop calls Set again for every key, passing an empty
        /// string for keys whose case leaves val unset, such as the event offsets and
        /// CommercialName parts.
        /// </summary>
        private void GetApplicationSettings(FentevoData settings, bool protocolReader = false, byte protocolReaderAddress = 0x00)
        {
            bool _tmpProtocolReader = _ProtocolReader;
            byte _tmpProtocolReaderAddress = _ProtocolReaderAddress;
            try
            {
                _ProtocolReader = protocolReader;
                _ProtocolReaderAddress = protocolReaderAddress;
                int RecordApplicationSize = _Definitions.DefApplication.GetRecordSize();
                byte[] RecordApplication = MemoryRead(SDKV9TableM.ApplicationSetup, 0, RecordApplicationSize);
                foreach (KeyValuePair<string, FentevoByteTableItem> item in _Definitions.DefApplication.GetTableItems())
                {
                    settings.Set(item.Key, _Definitions.DefApplication.GetValueAsString(RecordApplication, item.Key));
                }

                // Version parts default to 0.0.0 if the table defines no such keys, which also
                // keeps the commercial-name branch below from running.
                byte appVersionMajor = 0;
                UInt16 appVersionMinor = 0;
                byte appBuildVersion = 0;

                byte[] commercialName_Name = new byte[3];
                byte commercialName_Communication = 0;
                byte commercialName_Case = 0;
                byte commercialName_Output = 0;
                byte commercialName_Family = 0;
                byte commercialName_SubType = 0;
                byte commercialName_Card = 0;
                // read the application settings into the FentevoData object

                foreach (KeyValuePair<string, FentevoByteTableItem> item in _Definitions.DefApplication.GetTableItems())
                {
                    string val = String.Empty;
                    switch (item.Key)
                    {
                        case "Model":
                            connectedControllerModel = _Definitions.DefApplication.GetValueAsString(RecordApplication, item.Key);
                            val = connectedControllerModel;
                            break;
                        case "VersionMajor":
                            appVersionMajor = (byte)_Definitions.DefApplication.GetValue(RecordApplication, "VersionMajor");
                            val = appVersionMajor.ToString();
                            break;
                        case "VersionMinor":
                            appVersionMinor = (UInt16)_Definitions.DefApplication.GetValue(RecordApplication, "VersionMinor");
                            val = appVersionMinor.ToString();
                            break;
                        case "BuildVersion":
                            appBuildVersion = (byte)_Definitions.DefApplication.GetValue(RecordApplication, "BuildVersion");
                            val = appBuildVersion.ToString();
                            break;
                        case "LastEventOffset":
                            // The offsets go through Convert.ToInt32 because the table's value
                            // type may be narrower than int.
                            this.LastEventOffset = Convert.ToInt32(_Definitions.DefApplication.GetValue(RecordApplication, "LastEventOffset"));
                            break;
                        case "NewEventOffset":
                            this.NewEventOffset = Convert.ToInt32(_Definitions.DefApplication.GetValue(RecordApplication, "NewEventOffset"));
                            break;
                        case "AllOutput":
                            this.StatusAllOutput = (byte)_Definitions.DefApplication.GetValue(RecordApplication, "AllOutput");
                            val = this.StatusAllOutput.ToString();
                            break;
                        case "DeviceType":
                            val = _Definitions.DefApplication.GetValueAsString(RecordApplication, item.Key);
                            // On an unparsable value TryParse leaves connectedDeviceType at the
                            // enum's default, which then takes part in the comparison below.
                            Enum.TryParse<ControllerDeviceType>(val, out connectedDeviceType);
                            // Only ids from -32767 to -1 qualify; for those, a mismatch writes the
                            // configured type as one byte at SystemSetup offset 0, encrypted, and
                            // then sends Reinitialize.
                            if ((this.connectedDeviceType != this.configuredDeviceType)
                                && (this.Id < 0)
                                && (this.Id > -32768))
                            {
                                this.Log(Message.INF, "Set device type for on the fly controller. connectedDeviceType=" + this.connectedDeviceType + ", set to: " + this.configuredDeviceType, " GetApplicationSettings", this.DeviceId);
                                /* this is an on the fly controller, set its type as configured!
                                   (it has been added to controller's database during event reading) */
                                byte[] deviceType = new byte[1];
                                deviceType[0] = Convert.ToByte(this.configuredDeviceType);
                                this.MemoryPacketWrite(SDKV9TableM.SystemSetup, 0u, deviceType, (int)RS485Status.EncryptedPacket, 0);
                                
                                // controller must be reinitialized after changing device type
                                this.ExecuteFunction(0x00, SDKV9FunctionsM.Reinitialize);
                            }
                            break;
                        case "MACAddress":
                            // The MAC bytes are hex pairs joined by colons instead of
                            // BitConverter's dashes, for example "00:1A:2B:…".
                            val = BitConverter.ToString((byte[])_Definitions.DefApplication.GetValue(RecordApplication, "MACAddress")).Replace('-', ':');
                            break;
                        // we need to read the name in several parts, because this command only returns 32 bytes placed at offset zero,
                        // and the commercial name has the format: Name:
                        // -----------
                        // Communication (1 byte)
                        // Case (1 byte)
                        // Output (1 byte)
                        // Family (1 byte)
                        // Sub model (1 byte)
                        // Card (1 byte)
                        // -----------
                        case "CommercialName_Name":
                            // The seven CommercialName parts are only collected here; they are
                            // used after the loop, and only on firmware 9.8 or later.
                            commercialName_Name = (byte[])_Definitions.DefApplication.GetValue(RecordApplication, "CommercialName_Name");
                            break;
                        case "CommercialName_Communication":
                            commercialName_Communication = (byte)_Definitions.DefApplication.GetValue(RecordApplication, "CommercialName_Communication");
                            break;
                        case "CommercialName_Case":
                            commercialName_Case = (byte)_Definitions.DefApplication.GetValue(RecordApplication, "CommercialName_Case");
                            break;
                        case "CommercialName_Output":
                            commercialName_Output = (byte)_Definitions.DefApplication.GetValue(RecordApplication, "CommercialName_Output");
                            break;
                        case "CommercialName_Family":
                            commercialName_Family = (byte)_Definitions.DefApplication.GetValue(RecordApplication, "CommercialName_Family");
                            break;
                        case "CommercialName_SubType":
                            commercialName_SubType = (byte)_Definitions.DefApplication.GetValue(RecordApplication, "CommercialName_SubType");
                            break;
                        case "CommercialName_Card":
                            commercialName_Card = (byte)_Definitions.DefApplication.GetValue(RecordApplication, "CommercialName_Card");
                            break;
                        default:
                            val = _Definitions.DefApplication.GetValueAsString(RecordApplication, item.Key);
                            break;
                    }
                    settings.Set(item.Key, val);
                } // for

                // will be used downstream
                SetConnectedControllerVersion(appVersionMajor, appVersionMinor, appBuildVersion, "V9");

                // Major above 9, or exactly 9 with minor 8 or more: 9.7 skips this block, while
                // 9.8 and 10.0 enter it.
                if ((appVersionMajor > 9) || ((appVersionMajor == 9) && (appVersionMinor >= 8)))
                {
                    // set the controller's "real" commercial name,
                    // which determines its commercial name
                    SetConnectedControllerCommercialName(commercialName_Name, commercialName_Communication,
                                                         commercialName_Case,
                                                         commercialName_Output,
                                                         commercialName_Family,
                                                         commercialName_SubType,
                                                         commercialName_Card);

                    // and use it to get its descriptor
                    connectedControllerCommercialName = FentevoCommercialNames.GetDescriptorByCommercialNameData(
                        connectedControllerCommercialNameData);
                    
                    // save the "real" commercial name in the settings data
                    if (connectedControllerCommercialName != null)
                    {
                        // Stored only when the commercial-name lookup found a descriptor.
                        settings.Set("FentevoCommercialName", connectedControllerCommercialName.FullCommercialName);
                    }
                }

                // When no type is configured, the model's descriptor becomes both the configured
                // and the connected one. When only the connected type is still Unknown, it is
                // resolved from the model and a mismatch is logged. When both are known, nothing
                // changes.
                if (configuredControllerDescriptor.controllerType == ControllerType.NotSet)
                {
                    /* Configured type is set to NotSet, so it is set as connected with updating descriptor too. */
                    configuredControllerDescriptor = FentevoDevices.GetByControllerModel(connectedControllerModel, configuredControllerDescriptor);
                    connectedControllerDescriptor = configuredControllerDescriptor;
                    connectedControllerType = connectedControllerDescriptor.controllerType;
                }
                else if (connectedControllerType == ControllerType.Unknown)
                {
                    connectedControllerDescriptor = FentevoDevices.GetByControllerModel(connectedControllerModel, configuredControllerDescriptor);
                    connectedControllerType = connectedControllerDescriptor.controllerType;
                    if (configuredControllerDescriptor.controllerType != connectedControllerType)
                    {
                        /* Write error to the log 'cause this problem shouldn't happen. */
                        Log(Message.WRN, "Controller type not matching model: " +
                                         "Connected model: " + connectedControllerModel + " " +
                                         "Type :" + connectedControllerType + " " +
                                         "Configured Type: " + controllerType,
                                         "GetApplicationSettings", this.DeviceId);
                    }
                }

                // The time is read with the same protocol-reader arguments and stored in
                // round-trip "o" format so it can be parsed back without loss.
                DateTime controllerTime = GetTime(protocolReader, protocolReaderAddress);
                settings.Set("Time", controllerTime.ToString("o"));

                Log(Message.DBG, "LastEventOffset = " + LastEventOffset + " NewEventOffset = " + NewEventOffset, " GetApplicationSettings", this.DeviceId);
            }
            catch
            {
                throw;
            }
            finally
            {
                _ProtocolReader = _tmpProtocolReader;
                _ProtocolReaderAddress = _tmpProtocolReaderAddress;
            }
        }

        /// <summary>
        /// Returns a new object and does not touch the Settings cache, although the reads still
        /// update the controller state fields.
        /// </summary>
        public FentevoData GetApplicationSettings(bool protocolReader = false, byte protocolReaderAddress = 0x00)
        {
            FentevoData settings = new FentevoData();
            GetApplicationSettings(settings,protocolReader,protocolReaderAddress);
            return settings;
        }

        /** Get the Colors settings stored in controller. */
        public FentevoData GetColorSettings()
        {
            // Uses whatever protocol-reader state is current, with no override, and reads only the
            // colors slice of SystemSetup at its definition offset.
            FentevoData ColorSettings = new FentevoData();
            byte[] RecordColors = MemoryRead(SDKV9TableM.SystemSetup, FentevoV9Definitions.OFFSET_SYSTEM_SETUP_COLORS, _Definitions.DefColors.GetRecordSize());
            // Each of the five colors is converted to int, passed through Color2BGR, and stored as
            // its decimal text.
            ColorSettings.Add("ColorsText", Color2BGR(Convert.ToInt32(_Definitions.DefColors.GetValue(RecordColors, "ColorsText"))).ToString());
            ColorSettings.Add("ColorsBackground", Color2BGR(Convert.ToInt32(_Definitions.DefColors.GetValue(RecordColors, "ColorsBackground"))).ToString());
            ColorSettings.Add("ColorsHighlight", Color2BGR(Convert.ToInt32(_Definitions.DefColors.GetValue(RecordColors, "ColorsHighlight"))).ToString());
            ColorSettings.Add("ColorsStatus", Color2BGR(Convert.ToInt32(_Definitions.DefColors.GetValue(RecordColors, "ColorsStatus"))).ToString());
            ColorSettings.Add("ColorsPassive", Color2BGR(Convert.ToInt32(_Definitions.DefColors.GetValue(RecordColors, "ColorsPassive"))).ToString());
            return ColorSettings;
        }

        /// <summary>
        /// Loads and caches all settings on first use with the current protocol-reader state; the
        /// second null test turns a still-missing cache into a communication exception.
        /// </summary>
        public String GetSettingValue(String key, bool ignoreMissing)
        {
            if (Settings == null)
                GetSettings(this._ProtocolReader, this._ProtocolReaderAddress);

            if (Settings == null)
                throw new FentevoExceptionCommunication("Can not read controller settings");

            // ignoreMissing is passed straight to Get, which decides how an absent key is
            // reported.
            return Settings.Get(key, ignoreMissing);
        }

        public String GetSettingValue(String key)
        {
            return GetSettingValue(key, false);
        }

        public void SetFactoryDefaults(bool protocolReader = false, byte protocolReaderAddress = 0x00)
        {
            Log(Message.DBG, " FentevoV9Controller SetFactoryDefaults IN ", "SetFactoryDefaults", this.DeviceId);

            bool _tmpProtocolReader = _ProtocolReader;
            byte _tmpProtocolReaderAddress = _ProtocolReaderAddress;
            try
            {
                _ProtocolReader = protocolReader;
                _ProtocolReaderAddress = protocolReaderAddress;

                // After the factory-defaults function, the device is moved to a fixed fallback
                // address: 254 for controller-reader kinds and 255 for everything else.
                ExecuteFunction(0x01, SDKV9FunctionsM.FactoryDefaults);
                
                byte addressFD = 255;
                // Depends on connectedControllerDescriptor already being populated, for example by
                // an earlier GetApplicationSettings.
                if (connectedControllerDescriptor.controllerKind == ControllerKind.ControllerReader)
                    addressFD = 254;
                // The line is told to move the device from the current _Address, so the local
                // address is switched only afterwards.
                _CommunicationLine.ChangeControllerAddress(_Address, addressFD, true, _Param);
                SetAddress(addressFD);

                // Called without protocol-reader arguments; the swapped-in fields are still in
                // force here because the finally block has not run yet.
                WaitForController(10000);

            }
            catch
            {
                throw;
            }
            finally
            {
                _ProtocolReader = _tmpProtocolReader;
                _ProtocolReaderAddress = _tmpProtocolReaderAddress;
            }
            Log(Message.DBG, " FentevoV9Controller SetFactoryDefaults OUT ", "SetFactoryDefaults", this.DeviceId);
        }

        /// <summary>
        /// This method just makes sure we set connectedControllerType
        /// </summary>
        /// <param name="protocolReader"></param>
        /// <param name="protocolReaderAddress"></param>
        private void GetConnectedControlelerType(bool protocolReader = false, byte protocolReaderAddress = 0x00)
        {
            // Only reads the application table while the connected type is Unknown; the returned
            // settings are discarded, and the wanted effect is the updated connected-controller
            // fields.
            if (this.connectedControllerType == ControllerType.Unknown)
            {
                // connected controller type not set, get it...
                // (used below...)
                GetApplicationSettings(protocolReader, protocolReaderAddress);
            }
        }

        public void ChangeControllerAddress(int newAddress, bool protocolReader = false, byte protocolReaderAddress = 0x00)
        {
            Log(Message.DBG, " FentevoV9Controller ChangeControllerAddress IN ", "ChangeControllerAddress", this.DeviceId);

            bool _tmpProtocolReader = _ProtocolReader;
            byte _tmpProtocolReaderAddress = _ProtocolReaderAddress;
            try
            {
                _ProtocolReader = protocolReader;
                _ProtocolReaderAddress = protocolReaderAddress;

                // The address check below needs connectedControllerDescriptor, so the connected
                // type has to be resolved first.
                GetConnectedControlelerType(protocolReader, protocolReaderAddress);   // make sure we have actual controller type

                CheckControllerAddress(connectedControllerDescriptor, newAddress);

                // The move goes from the old _Address to the new one, so SetAddress must follow
                // it; Convert.ToByte throws OverflowException for values outside 0 to 255.
                _CommunicationLine.ChangeControllerAddress(_Address, Convert.ToByte(newAddress), false, _Param);
                SetAddress(Convert.ToByte(newAddress));
                // Waits up to 15000, passing the same protocol-reader arguments, so the next
                // command goes to the device at its new address.
                WaitForController(15000, protocolReader, protocolReaderAddress);
            }
            catch
            {
                throw;
            }
            finally
            {
                _ProtocolReader = _tmpProtocolReader;
                _ProtocolReaderAddress = _tmpProtocolReaderAddress;
            }
            Log(Message.DBG, " FentevoV9Controller ChangeControllerAddress OUT ", "ChangeControllerAddress", this.DeviceId);
        }

    }
}
