/*
 * Drives a standalone card reader through the controller interface: card numbers arrive unprompted
 * on the communication stream, and fingerprint work goes through the reader's memory. Add must run
 * before Connect and GetNewEvents, because it stores the settings that choose the transport, the
 * reader address, the controller type and the time zone used for event stamps. GetNewEvents reads
 * one 14-byte or 19-byte text message, turns its hex card number into a decimal user token and
 * returns it as a single granted event. The fingerprint methods write a control byte and a slot
 * number into reader memory and poll the control byte until the reader clears the requested bit.
 * They move 1024-byte templates through MemoryRead and MemoryWrite, which split data into 128-byte
 * packets that SendPacket sends with retries.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;

using System.Drawing;


using PelmeRia.Manager;
using PelmeRia.Controllers.V7;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using System.Xml.Serialization;

namespace PelmeRia.Controllers.StandaloneReader
{
    /// <summary>
    /// Driver for a reader that pushes card numbers on its own link. Only connection handling,
    /// event reading, memory packets and fingerprint template calls do any work; the other interface
    /// members return fixed values or do nothing.
    /// </summary>
    public class FentevoStandaloneReaderController : IFentevoController, IDisposable
    {
        

        /// <summary>
        /// Holds the settings passed to Add. Connect reads "Transport" from them and passes them
        /// whole to the stream's Open, so Add has to run before Connect.
        /// </summary>
        private FentevoData InitSettings;
        private FentevoData Settings;
        /// <summary>
        /// Set only by Add; the one-argument overload uses the local zone. GetNewEvents converts
        /// the PC clock into this zone, so it must be set before any events are read.
        /// </summary>
        private TimeZoneInfo TimeZone;
        /// <summary>
        /// Created by Connect or injected through SetCommunicationStream. Every memory packet and
        /// every event read goes through this one stream.
        /// </summary>
        private IFentevoCommunicationStream _CommunicationStream = null;
        /// <summary>
        /// Stays -1 only until the constructor stores the caller's id; both GetId and the
        /// ControllerId of each event report it.
        /// </summary>
        private int Id = -1;
        private string DeviceId = null;
        /// <summary>
        /// Parsed from the optional "ControllerType" setting in Add. Fingerprint methods act only
        /// when it is RexF60, RFinger or RFinger50E; for any other value they return "" or do
        /// nothing.
        /// </summary>
        public ControllerType ControllerType;
        /// <summary>
        /// Size in bytes of one fingerprint template at reader address 0x48080. At MAX_PACKET_LEN
        /// 128 it takes 8 packets in each direction.
        /// </summary>
        private const int RexF_TemplateLength = 1024;
        /// <summary>
        /// Milliseconds slept before each poll of the fingerprint control byte in the enroll, read,
        /// save and delete loops.
        /// </summary>
        private const int RexF_waitTime = 100;
        /// <summary>
        /// Number of bytes read from 0x48000 on each poll; only the first byte, the control byte,
        /// is inspected.
        /// </summary>
        private const int RexF_fpDefSize = 8;
        public const int RexF_MaxFingerTemplates = 500;

        /// <summary>
        /// These values are indexes, not bit masks: setFingerprintSetting and
        /// getFingerprintSettingValue map them to bits 0x01, 0x02, 0x04, 0x08, 0x10 and 0x80, so
        /// FingerError (5) sits on bit 7.
        /// </summary>
        enum RexF_SettingFlags
        {
            ReadTemplate  = 0,
            WriteTemplate = 1,
            GetNewFinger  = 2,
            GetImage      = 3,
    		DeleteFinger  = 4,
            FingerError   = 5
        }

        /// <summary>
        /// Used in Add only, to log a ComDelay or ComCommunicationTimeout value that cannot be
        /// converted.
        /// </summary>
        Fentevo.FentevoLib.Logger.IMessageLog logger = null;

        /// <summary>
        /// Milliseconds SendPacket sleeps after a failed attempt before it rebuilds and resends the
        /// packet.
        /// </summary>
        private int WaitTimeBeforeInternalRetry = 20;

        /// <summary>
        /// Incremented once for each event GetNewEvents returns; ClearStatus sets both counters
        /// back to zero.
        /// </summary>
        public int StatusNumOK = 0;
        public int StatusNumError = 0;

        /// <summary>
        /// Defaults to 1 until Add replaces it from the "Address" setting. SendPacket puts it into
        /// every packet it builds.
        /// </summary>
        private byte _Address = 1;
        /// <summary>
        /// Stays 0 unless Add reads a "ComDelay" setting that converts to an int.
        /// </summary>
        private int ComDelay = 0;
        /// <summary>
        /// Passed to SendAndReceive on every attempt of every packet; it keeps 60 unless Add parses
        /// "ComCommunicationTimeout".
        /// </summary>
        private int CommunicationTimeout = 60;

        /// <summary>
        /// Memory and fingerprint calls go to the reader in V7 memory packets.
        /// </summary>
        private FentevoV7Command _Command = new FentevoV7Command();
        /// <summary>
        /// Holds the memory packet record layout. Reads and writes both fill this single instance,
        /// and SendPacket shares _Command, so packets on one controller have to be built and sent
        /// one at a time.
        /// </summary>
        private FentevoV7Definitions _Definitions = new FentevoV7Definitions();
        /// <summary>
        /// Largest number of data bytes in one memory packet. MemoryRead and MemoryWrite split
        /// longer requests at this size.
        /// </summary>
        private static int MAX_PACKET_LEN = 128;



        public FentevoStandaloneReaderController(int id)
        {
            Id = id;
            // Builds the device id as "c" followed by the numeric id, for example "c7" for id 7.
            DeviceId = "c" + Id;
            logger = MessageLogFactory.GetMessageLogger();
        }

        public byte GetDoorReader(int door)
        {

            return 0; ;
        }

        public byte GetReaderDoor(int reader)
        {
            return 0;
        }
        public int GetId()
        {

            return Id;
        }

        // This needs to be implemented in all controllers like this
        public byte GetAddress()
        {

            return _Address;
        }

        public void Add(FentevoData settings)
        {
            // Uses the machine's local time zone for event timestamps.
            Add(settings, TimeZoneInfo.Local);
        }

        public void Add(FentevoData settings, TimeZoneInfo timeZone)
        {
            InitSettings = settings;
            TimeZone = timeZone;

            // Convert.ToByte accepts only text for 0 through 255; other text throws. InitSettings
            // and TimeZone have already been stored by then, but the controller type and timeouts
            // have not been read.
            _Address = Convert.ToByte(settings.Get("Address"));

            ///	Handle optional controller type 
            if (settings.Get("ControllerType", true) != null)
            {

                string controllerType = settings.Get("ControllerType", true);
                // Enum.IsDefined with a string matches exact, case-sensitive member names. So a
                // numeric string such as "3", or a name in different case, goes to the throw
                // branch.
                if (Enum.IsDefined(typeof(PelmeRia.ControllerType), controllerType))
                {
                    // The ignoreCase flag accepts nothing more, because IsDefined has already
                    // required an exact name match.
                    ControllerType = (PelmeRia.ControllerType)Enum.Parse(typeof(PelmeRia.ControllerType), controllerType, true);
                }
                else
                {
                    throw new FentevoExceptionBadData("Unknown controller type " + controllerType + " for controller " + GetId());
                }

            }

            // optional communication delay (windows COM port)
            if (settings.Get("ComDelay", true) != null)
            {

                // A value that is not an integer, or that overflows Int32, is logged and skipped,
                // so ComDelay keeps its earlier value (0 on the first Add).
                try
                {
                    ComDelay = Convert.ToInt32(settings.Get("ComDelay", true));
                }
                catch (Exception ex)
                {
                    logger.LogMessage(LogMessages.BAD_CONTROLLER_PARAMETER_INT, "ComDelay invalid value for " + GetId(), "", "Add");
                }

            }


            // Handled like ComDelay: a bad value is logged and CommunicationTimeout stays at its
            // current value, 60 by default.
            if (settings.Get("ComCommunicationTimeout", true) != null)
            {

                try
                {
                    // The reply wait of each memory packet.
                    CommunicationTimeout = Convert.ToInt32(settings.Get("ComCommunicationTimeout", true));
                }
                catch (Exception ex)
                {
                    logger.LogMessage(LogMessages.BAD_CONTROLLER_PARAMETER_INT, "ComCommunicationTimeout invalid value for " + GetId(), "", "Add");
                }

            }



        }

        public void Connect()
        {
            // A stream is built and opened only when none exists yet. A stream injected through
            // SetCommunicationStream is used as it is, without Open being called here.
            if (_CommunicationStream == null)
            {               
                // The transport names must match "SerialPort", "USB" or "Socket" exactly, case
                // included.
                switch (InitSettings.Get("Transport"))
                {
                    case "SerialPort":
                        _CommunicationStream = new FentevoSerialPortCommunicationStream();
                        break;

                    case "USB":
                        _CommunicationStream = new FentevoUSBCommunicationStream();
                        break;

                    case "Socket":
                        _CommunicationStream = new FentevoSocketCommunicationStream();
                        break;
                }

                _CommunicationStream.Open(InitSettings);
            }
        }

        public void Disconnect()
        {
            // Closes the stream but leaves the field set, so GetCommunicationStream still returns
            // the closed instance.
            if (_CommunicationStream != null)
            {
                _CommunicationStream.Close();
            }
        }

        public void SetCommunicationLine(FentevoSDKV9.SDKCommunicationLineM line)
        {
        }

        /// <summary>
        /// Replaces the stream that every later packet and event read uses.
        /// </summary>
        public void SetCommunicationStream(IFentevoCommunicationStream stream)
        {
            _CommunicationStream = stream;
        }

        public IFentevoCommunicationStream GetCommunicationStream()
        {
            return _CommunicationStream;
        }

        /// <summary>
        /// Returns -2 on every call; it sends nothing to the reader at the given address.
        /// </summary>
        public int Check(byte address, bool protocolReader = false, byte protocolReaderAddress = 0)
        {
            try
            {

                return -2;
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
                return -2; ;
            }
        }

        public PelmeRiaDiscoveryController FindController()
        {
            PelmeRiaDiscoveryController result = new PelmeRiaDiscoveryController();

            return result;
        }

        public List<PelmeRiaDiscoveryController> FindControllers()
        {
            List<PelmeRiaDiscoveryController> result = new List<PelmeRiaDiscoveryController>();

            return result;
        }

        private void SetAddress(byte a)
        {
            _Address = a;
        }

        public void Reset(int maxTimeWait = 10000, bool protocolReader = false, byte protocolReaderAddress = 0)
        {

        }

        public FentevoData GetSettings(bool protocolReader = false, byte protocolReaderAddress = 0)
        {
            FentevoData result = new FentevoData();

            return result;
        }

        public FentevoData GetApplicationSettings(bool protocolReader = false, byte protocolReaderAddress = 0)
        {
            FentevoData result = new FentevoData();

            return result;
        }

        public FentevoData GetNetSettings(bool protocolReader = false, byte protocolReaderAddress = 0)
        {

            return null;
        }

        public FentevoData GetColorSettings()
        {

            return null;
        }

        public void SetFactoryDefaults(bool protocolReader = false, byte protocolReaderAddress = 0)
        {

        }

        public void ChangeControllerAddress(int newAddress, bool protocolReader = false, byte protocolReaderAddress = 0)
        {

        }

        public void UpdateSettings(FentevoData data, bool change3ProKeyOnCard)
        {

        }

        public void UpdateBasicSettings(FentevoData data, bool protocolReader = false, byte protocolReaderAddress = 0)
        {

        }

        public void UpdateNetSettings(FentevoData data, bool protocolReader = false, byte protocolReaderAddress = 0)
        {

        }

        public void UpdateColorSettings(FentevoData data)
        {


        }

        public FentevoData GetMACSettings(bool protocolReader = false, byte protocolReaderAddress = 0)
        {
            FentevoData result = new FentevoData();

            return result;
        }

        public void UpdateMACSettings(FentevoData data, bool protocolReader = false, byte protocolReaderAddress = 0)
        {

        }

        public void SetData(List<PelmeRiaUser> users, Dictionary<Tuple<int, int, int, int, int>, PelmeRiaTimeInterval> intervals, List<PelmeRiaAutomaticFunction> automaticFunctions, List<PelmeRiaHoliday> holidays,  List<PelmeRiaOfflineCommand> offlineCommands, bool reset, OperationProgress.OnProgress callbackOnOperationProgress = null, bool sendTables = true)
        {

        }

        public void SetOfflineCommands(int systemId, List<PelmeRiaOfflineCommand> offlineCommands, OperationProgress.OnProgress callbackOnOperationProgress = null, bool sendTables = false)
        {

        }

        public void SetTimeIntervals(List<PelmeRiaTimeInterval> intervals)
        {

        }

        public void ClearTable(int table)
        {

        }

        public void SetTime(DateTime time, bool protocolReader = false, byte protocolReaderAddress = 0)
        {

        }

        public byte[] MemoryRead(int address, int length)
        {
            // Allows 3 retries per packet, so SendPacket tries each 128-byte packet up to 4 times.
            return MemoryRead(address, length, 3);
        }

        /// <summary>
        /// Reads in packets of at most MAX_PACKET_LEN bytes, as the V7 controller does: 1024
        /// bytes take 8 packets.
        /// </summary>
        public byte[] MemoryRead(int address, int length, int retry)
        {
            // Example: a length of 300 gives packets of 128, 128 and 44 bytes at address,
            // address+128 and address+256. A length of 0 sends no packet and returns an empty
            // array.
            List<byte> data = new List<byte>();
            for (int i = 0; i < length; i += MAX_PACKET_LEN)
                data.AddRange(MemoryPacketRead(address + i, Math.Min(MAX_PACKET_LEN, length - i), retry));
            return data.ToArray();
        }

        public void MemoryWrite(int address, byte[] memory)
        {
            // Splits the data the same way as MemoryRead. A 1-byte control write makes one packet;
            // a 1024-byte template makes 8 packets.
            for (int i = 0; i < memory.Length; i += MAX_PACKET_LEN)
                MemoryPacketWrite(address + i, FentevoByteTable.GetSubArray(memory, i, Math.Min(MAX_PACKET_LEN, memory.Length - i)));
        }

        private byte[] MemoryPacketRead(int address, int length)
        {
            return MemoryPacketRead(address, length, 3);
        }
        private byte[] MemoryPacketRead(int address, int length, int retry)
        {
            _Definitions.DefMemoryPacketRead.NewRecord();
            _Definitions.DefMemoryPacketRead.SetValue("Const", 6);
            // Splits the address into three bytes, high to low. Example: 0x48080 gives A2 = 4, A1
            // = 0x80 (128) and A0 = 0x80 (128).
            _Definitions.DefMemoryPacketRead.SetValue("A2", address / 65536);
            _Definitions.DefMemoryPacketRead.SetValue("A1", (address % 65536) / 256);
            _Definitions.DefMemoryPacketRead.SetValue("A0", address % 256);
            _Definitions.DefMemoryPacketRead.SetValue("Length", length);

            // Returns whatever reply data the command yields; MemoryRead joins these replies in
            // request order.
            return SendPacket(_Definitions.DefMemoryPacketRead.GetRecord(), retry);
        }

        private void MemoryPacketWrite(int address, byte[] memory)
        {
            MemoryPacketWrite(address, memory, 3);
        }

        private void MemoryPacketWrite(int address, byte[] memory, int retry)
        {
            // A write fills the same record as a read but with Const 5 and a Data field. Length
            // comes from the chunk, so it is at most MAX_PACKET_LEN.
            _Definitions.DefMemoryPacketRead.NewRecord();
            _Definitions.DefMemoryPacketRead.SetValue("Const", 5);
            _Definitions.DefMemoryPacketRead.SetValue("A2", address / 65536);
            _Definitions.DefMemoryPacketRead.SetValue("A1", (address % 65536) / 256);
            _Definitions.DefMemoryPacketRead.SetValue("A0", address % 256);
            _Definitions.DefMemoryPacketRead.SetValue("Length", memory.Length);
            _Definitions.DefMemoryPacketRead.SetValue("Data", memory);

            SendPacket(_Definitions.DefMemoryPacketRead.GetRecord(), retry);
        }

        /// <summary>
        /// Sends one V7 packet to the reader's address and returns the reply data; retry counts the
        /// extra attempts, and the last failure is thrown.
        /// </summary>
        private byte[] SendPacket(byte[] packet, int retry)
        {
            // retry counts extra attempts. With retry 3, four failures in a row raise the fourth
            // exception after three 20 ms pauses; with retry 0, the first failure is raised.
            while (true)
            {
                try
                {
                    // The command is rebuilt on every attempt from the current _Address and the
                    // same packet bytes, so a retry resends identical data.
                    _Command.Build(_Address, packet);
                    _Command.SendAndReceive(_CommunicationStream, CommunicationTimeout);
                    return _Command.GetReplyData();
                }
                catch (Exception)
                {
                    // The bare throw rethrows the last exception with its original stack trace.
                    if (--retry < 0) throw;
                    System.Threading.Thread.Sleep(WaitTimeBeforeInternalRetry);
                }
            }
        }

        public void WriteTexts(List<string> texts, OperationProgress.OnProgress callbackOnOperationProgress = null, bool sendTables = false)
        {

        }

        public void DisplayText(FentevoDisplayText displayData)
        {

        }

        public void ExecuteFunction(FentevoData functionData, bool protocolReader = false, byte protocolReaderAddress = 0)
        {

        }


        public void CarbonCopy(bool reset)
        {

        }

        public PelmeRiaDoorStatus GetDoorStatus(int door)
        {
            return PelmeRiaDoorStatus.Open;
        }

        public int FindCard(string code, int retry)
        {
            return -1;
        }

        public void SetGlobalAntiPassBackDirection(List<string> card, byte direction)
        {

        }

        public byte GetAntiPassBackDirection(string card)
        {

            return 0;
        }

        public void SetAlternativeActionState(List<string> card, bool isAlternativeActionActive)
        {

        }

        public void SetCardValidDate(string card, DateTime date)
        {

        }

        private int ReadBytesFromStream(ref byte[] data, int packetLen)
        {

            // retryCount counts consecutive attempts that returned nothing or threw; any read that
            // returns bytes resets it to 0.
            int retryCount = 0;
            int readBytes = 0;
            // The stream's read timeout is set to 10 on every call, before the loop starts.
            _CommunicationStream.SetReadTimeout(10);

            // Stops once packetLen bytes have arrived or after four empty or failed attempts in a
            // row. Exceptions from Read are swallowed, so the method only ever reports a count.
            while (retryCount < 4 && readBytes < packetLen)
            {
                retryCount++;
                int fromStream = 0; //cleare each loop
                try
                {
                    fromStream = _CommunicationStream.Read(ref data, readBytes);
                    readBytes += fromStream;
                    if (fromStream > 0)
                        retryCount = 0;
                }
                catch (Exception)
                {
                    //reade nothing at this moment

                }
            }

            // Can be below packetLen when the reader stops sending; GetNewEvents then sees a
            // length it rejects.
            return readBytes;
        }

        /// <summary>
        /// Called after every event read, so that trailing or partial bytes do not end up at the
        /// start of the next message.
        /// </summary>
        private void ClearStream()
        {
            //Make sure there is nothing left in stream at this POINTER
            _CommunicationStream.Clear();

        }

        /// <summary>
        /// Reverses the bit order of the low byte of ib by shifting its bits out from the right,
        /// one per pass, into o from the left. Example: 0x0B (00001011) becomes 0xD0 (11010000),
        /// and 0x80 becomes 0x01.
        /// </summary>
        private byte ReverseBits(int ib)
        {
            byte b =(byte)ib;
            byte o = 0;
            for (int n = 0; n < 8; n++) 
            { 
                o = (byte)((byte)(o << 1) + (byte)(b & 0x01));
                b = (byte) (b >> 1); 
            }
            return o;
        }

        public FentevoEvent[] GetNewEvents()
        {
            // The buffer is larger than any accepted message; only the first 19 bytes are ever
            // inspected.
            byte[] receivedUIDnum = new byte[1024];
            // Asks for 19 bytes, the longer of the two accepted formats. Any count other than 14
            // or 19, including 0, produces no event.
            int readBytes = ReadBytesFromStream(ref receivedUIDnum, 19);
            // Whatever follows the message is discarded, so each call starts on a fresh message.
            ClearStream();
            string uidNum = "";
            if (readBytes == 14)//UIDstatus + UID + CR + LF
            {
                // Reads the six hex characters at indexes 5 to 10 as a 24-bit number. A character
                // that is not hex makes Int32.Parse throw, and the exception leaves GetNewEvents.
                int decUID = Int32.Parse(Convert.ToChar(receivedUIDnum[5]).ToString() + Convert.ToChar(receivedUIDnum[6]).ToString() + Convert.ToChar(receivedUIDnum[7]).ToString() + Convert.ToChar(receivedUIDnum[8]).ToString() + Convert.ToChar(receivedUIDnum[9]).ToString() + Convert.ToChar(receivedUIDnum[10]).ToString(), System.Globalization.NumberStyles.AllowHexSpecifier);
                // Reverses the bits inside each of the three bytes but keeps the byte order.
                // Example: hex "800000" becomes bytes 0x80, 0x00, 0x00, which become 0x01, 0x00,
                // 0x00, so the token is "65536".
                decUID = ((ReverseBits((decUID & 0xFF0000)>>16)<<16) + (ReverseBits((decUID & 0x00FF00)>>8)<<8) + (ReverseBits(decUID & 0x0000FF)));
                uidNum = decUID.ToString();
            }
            else if(readBytes == 19)
            {
                // The 19-byte format carries a checksum: the XOR of the hex byte pairs must equal
                // the pair at indexes 16 and 17. Index 18 is not read.
                int cksum = 0;
                int n = 0;
                // n runs 0, 2, …, 14, so eight hex pairs covering indexes 0 to 15 are XORed
                // together.
                while (n < readBytes-3)
                {
                   cksum = cksum ^ Int32.Parse(Convert.ToChar(receivedUIDnum[n]).ToString() + Convert.ToChar (receivedUIDnum[n+1]).ToString(), System.Globalization.NumberStyles.AllowHexSpecifier);
                    n+=2;
                }
                // When the checksum does not match, the call returns an empty event array instead
                // of an event with an empty token.
                if((cksum & 0xFF) == Int32.Parse(Convert.ToChar(receivedUIDnum[16]).ToString() + Convert.ToChar (receivedUIDnum[17]).ToString(), System.Globalization.NumberStyles.AllowHexSpecifier))
                {
                    // In this format the card number is the six hex characters at indexes 6 to 11,
                    // taken without bit reversal. Example: "00FF10" becomes the token "65296".
                    uidNum = Int32.Parse(Convert.ToChar(receivedUIDnum[6]).ToString() + Convert.ToChar(receivedUIDnum[7]).ToString() + Convert.ToChar(receivedUIDnum[8]).ToString() + Convert.ToChar(receivedUIDnum[9]).ToString() + Convert.ToChar(receivedUIDnum[10]).ToString() + Convert.ToChar(receivedUIDnum[11]).ToString(), System.Globalization.NumberStyles.AllowHexSpecifier).ToString();
                }
                else
                {
                    return new FentevoEvent[0];
                }
            }
            else
            return new FentevoEvent[0];

            // Stamps the event with the PC clock converted into the zone given to Add. The reader
            // supplies no time of its own.
            DateTime defPcTime = TimeZoneInfo.ConvertTime(DateTime.Now, TimeZone);
            FentevoEvent jevent = new FentevoEvent();
            // Rebuilding the DateTime from its parts drops the milliseconds, so the stamp is cut
            // to whole seconds.
            jevent.Time = new DateTime(defPcTime.Year, defPcTime.Month, defPcTime.Day, defPcTime.Hour, defPcTime.Minute, defPcTime.Second);
            // The UTC offset and DST delta are worked out for that same local stamp, so all three
            // fields agree.
            jevent.UTCOffset = CommonControllerBase.GetUTCOffset(TimeZone, jevent.Time);
            jevent.DSTDelta = CommonControllerBase.GetDSTDelta(TimeZone, jevent.Time);
            jevent.ControllerId = Id;
            // Every card read is reported as reader 1, key 0 and an on-granted event; this code
            // makes no access decision of its own.
            jevent.Reader = 1;
            jevent.UserToken = uidNum;
            jevent.Key = 0;
            jevent.EventId = (int)PelmeRiaRecordMarkerCodeEvent.EventOnGranted;

            StatusNumOK++;

            FentevoEvent[] events = new FentevoEvent[1];
            events[0] = jevent;

            return events;
        }

        public void SetHolidays(List<PelmeRiaHoliday> holidays)
        {

        }

        public void SetEventMacros(List<PelmeRiaEventMacro> eventMacros, OperationProgress.OnProgress callbackOnOperationProgress = null, bool sendTables = false)
        {

        }

        public void SetMacros(List<PelmeRiaMacro> macros, OperationProgress.OnProgress callbackOnOperationProgress = null, bool sendTables = false)
        {

        }

        public List<FentevoData> GetUsers()
        {
            List<FentevoData> result = new List<FentevoData>();
            return result;
        }


        public List<FentevoData> GetStructures()
        {
            List<FentevoData> result = new List<FentevoData>();
            return result;
        }

        public void Commit(bool reset, bool protocolReader = false, byte protocolReaderAddress = 0, OperationProgress.OnProgress callbackOnOperationProgress = null, bool sendTables = false)
        {

        }

        public void SetPresentCounter(int count)
        {

        }

        public void FirmwareUpload(byte[] newFirmware, int controllerNumber = -1, bool protocolReader = false, byte protocolReaderAddress = 0, OperationProgress.OnProgress callbackOnOperationProgress = null)
        {

        }

        public void UploadFile(byte[] data, byte table, bool protocolReader = false, byte protocolReaderAddress = 0, OperationProgress.OnProgress callbackOnOperationProgress = null)
        {

        }

        /// <summary>
        /// Writes straight to reader memory through MemoryWrite; the protocol reader arguments and
        /// the progress callback are ignored.
        /// </summary>
        public void WriteData(byte[] data, int address, bool protocolReader = false, byte protocolReaderAddress = 0, OperationProgress.OnProgress callbackOnOperationProgress = null)
        {
            MemoryWrite(address, data);
        }

        public int GetStatusNumOK()
        {

            return StatusNumOK;
        }

        public int GetStatusNumError()
        {

            return StatusNumError;
        }

        public void ClearStatus()
        {
            StatusNumOK = 0;
            StatusNumError = 0;
        }

        public bool CopyUserAccess(string srcUserCard, string dstUserCard, string noaUserCard, DateTime? validFrom = null, DateTime? validTo = null, bool? isLost = null)
        {
            return false;
        }

        public void GetKeyManagerStatus(bool protocolReader = false, byte protocolReaderAddress = 0)
        {

        }


        /// <summary>
        /// Enrolls a finger into the given slot, reads the new template back, deletes the slot, and
        /// returns the template as Base64. It returns "" for other controller types or when the
        /// reader reports an error.
        /// </summary>
        public string EnrollFinger(ref FingerTemplateType type, ref System.Drawing.Bitmap image, uint position, object args, OperationProgress.OnProgress callbackOnOperationProgress = null)
        {
            string fpTemplate = "";
            if (this.ControllerType == ControllerType.RexF60 || this.ControllerType == ControllerType.RFinger || this.ControllerType == ControllerType.RFinger50E) 
            {
                byte[] fpSetting = new byte[1];
                byte[] fpResult = new byte[RexF_fpDefSize];

                //StartAddress = 0x48000;
                fpSetting[0] = 0;
                // Clears the control byte first, so that no earlier request bit is still set while
                // the slot number is being written.
                MemoryWrite(0x48000, fpSetting);

                // The slot number goes to 0x48004 as four little-endian bytes; slot 3 is written
                // as 03 00 00 00.
                byte[] append = getBytes(position);
                MemoryWrite(0x48004, append);
                
                fpSetting[0] = 0;
                // Sets only the GetNewFinger bit, so the control byte written is 0x04.
                fpSetting[0] = setFingerprintSetting(true, RexF_SettingFlags.GetNewFinger, fpSetting[0]);
                MemoryWrite(0x48000, fpSetting);

                OperationProgress opProgress = new OperationProgress();
                opProgress.ProgressMessages = new List<string>();
                // All progress messages go into one list on one OperationProgress object, so each
                // callback sees every message added so far.
                if (callbackOnOperationProgress != null)
                {
                    opProgress.Progress = 0;
                    opProgress.ProgressMessages.Add("csm_enrolling_fingerprint");
                    callbackOnOperationProgress(opProgress);
                }
                // Polls every 100 ms until the reader clears bit 0x04. A read that still fails
                // after its retries ends the call with that exception.
                do
                {
                    System.Threading.Thread.Sleep(RexF_waitTime);
                    fpResult = MemoryRead(0x48000, RexF_fpDefSize);
                } while (getFingerprintSettingValue(RexF_SettingFlags.GetNewFinger, fpResult[0]));

                if (callbackOnOperationProgress != null)
                {
                    opProgress.Progress = 0;
                    opProgress.ProgressMessages.Add("csm_finger_enrolled_processing_data");
                    callbackOnOperationProgress(opProgress);
                }

                // extMode picks the branch of the switch; with 0, the template is read back from
                // the reader.
                ushort extMode = 0;

                // Bit 0x80 of the last polled control byte reports a failed capture. In that case
                // no template is read and the callback gets exit code -1.
                if (!getFingerprintSettingValue(RexF_SettingFlags.FingerError, fpResult[0]))
                {
                    switch (extMode)
                    {
                        case 0:  // normal mode
                            // Writes the slot again before the read request, so the read-back
                            // targets the slot that was just enrolled.
                            MemoryWrite(0x48004, append);
                            fpSetting[0] = 0;
                            fpSetting[0] = setFingerprintSetting(true, RexF_SettingFlags.ReadTemplate, fpSetting[0]);

                            MemoryWrite(0x48000, fpSetting);
                            do
                            {
                                System.Threading.Thread.Sleep(RexF_waitTime);
                                fpResult = MemoryRead(0x48000, RexF_fpDefSize);
                            } while (getFingerprintSettingValue(RexF_SettingFlags.ReadTemplate, fpResult[0]));
                            // Reads 1024 bytes from 0x48080 in 8 packets. Base64 turns them into a
                            // 1368-character string.
                            byte[] fpData = MemoryRead(0x48080, (UInt16)RexF_TemplateLength);
                            fpTemplate = Convert.ToBase64String(fpData);
                            if (callbackOnOperationProgress != null)
                            {
                                opProgress.Progress = 100;
                                opProgress.ExitCode = 0;
                                callbackOnOperationProgress(opProgress);
                            }
                            break;
                        case 3:  // Check in controller memory
                            if (callbackOnOperationProgress != null)
                            {
                                opProgress.Progress = 100;
                                opProgress.ExitCode = -1;
                                opProgress.ExitMessage = "Template already in controller";
                                callbackOnOperationProgress(opProgress);
                            }
                            break;

                        default:
                            if (callbackOnOperationProgress != null)
                            {
                                opProgress.Progress = 100;
                                opProgress.ExitCode = -1;
                                opProgress.ExitMessage = "Hardware error";
                                callbackOnOperationProgress(opProgress);
                            }
                            break;
                    }
                }
                else
                {
                    if (callbackOnOperationProgress != null)
                    {
                        opProgress.Progress = 100;
                        opProgress.ExitCode = -1;
                        opProgress.ExitMessage = "Hardware error";
                        callbackOnOperationProgress(opProgress);
                    }
                }
                // Deletes the slot on success and on error alike, so after enrollment the template
                // exists only in the returned string.
                DeleteFingerTemplate(position);
            }
            return fpTemplate;
        }
        public string ReadFingerTemplate(uint position)
        {
            string fpTemplate = "";
            // Runs the same clear, slot and request sequence as enrollment, but sets only the
            // ReadTemplate bit (0x01).
            if (this.ControllerType == ControllerType.RexF60 || this.ControllerType == ControllerType.RFinger || this.ControllerType == ControllerType.RFinger50E) 
            {
                byte[] fpSetting = new byte[1];
                byte[] fpResult = new byte[RexF_fpDefSize];

                fpSetting[0] = 0;
                MemoryWrite(0x48000, fpSetting);
                MemoryWrite(0x48004, getBytes(position));
                fpSetting[0] = 0;
                fpSetting[0] = setFingerprintSetting(true, RexF_SettingFlags.ReadTemplate, fpSetting[0]);

                MemoryWrite(0x48000, fpSetting);
                do
                {
                    System.Threading.Thread.Sleep(RexF_waitTime);
                    fpResult = MemoryRead(0x48000, RexF_fpDefSize);
                } while (getFingerprintSettingValue(RexF_SettingFlags.ReadTemplate, fpResult[0]));
                byte[] fpData = new byte[0];
                // When the error bit is set, fpData stays empty and the Base64 result is "", the
                // same value returned for unsupported controller types.
                if (!getFingerprintSettingValue(RexF_SettingFlags.FingerError, fpResult[0]))
                {
                    fpData = MemoryRead(0x48080, (UInt16)RexF_TemplateLength);
                }
                fpTemplate = Convert.ToBase64String(fpData);
            }
            return fpTemplate;
        }
        public void SaveFingerTemplate(uint position, string fingerTemplate)
        {
            if (this.ControllerType == ControllerType.RexF60 || this.ControllerType == ControllerType.RFinger || this.ControllerType == ControllerType.RFinger50E) 
            {
                byte[] fpResult = new byte[RexF_fpDefSize];
                byte[] fpSetting = new byte[1];
                // Decodes the Base64 text before anything is written, so malformed input throws
                // FormatException while reader memory is still untouched.
                byte[] append = Convert.FromBase64String(fingerTemplate);

                fpSetting[0] = 0;
                MemoryWrite(0x48000, fpSetting);
                MemoryWrite(0x48004, getBytes(position));
                // The template bytes are placed at 0x48080 before the WriteTemplate bit (0x02) is
                // set, so they are already in place when the reader acts on the request.
                MemoryWrite(0x48080, append);

                fpSetting[0] = 0;
                fpSetting[0] = setFingerprintSetting(true, RexF_SettingFlags.WriteTemplate, fpSetting[0]);

                MemoryWrite(0x48000, fpSetting);
                // Returns as soon as the reader clears bit 0x02; the FingerError bit is not
                // checked afterwards.
                do
                {
                    System.Threading.Thread.Sleep(RexF_waitTime);
                    fpResult = MemoryRead(0x48000, RexF_fpDefSize);
                } while (getFingerprintSettingValue(RexF_SettingFlags.WriteTemplate, fpResult[0]));
            }
        }
        public void DeleteFingerTemplate(uint position)
        {
            // Clears the control byte, writes the slot, sets the DeleteFinger bit (0x10), then
            // polls until the reader clears it.
            if (this.ControllerType == ControllerType.RexF60 || this.ControllerType == ControllerType.RFinger || this.ControllerType == ControllerType.RFinger50E) 
            {
                byte[] fpResult = new byte[RexF_fpDefSize];
                byte[] fpSetting = new byte[1];

                fpSetting[0] = 0;
                MemoryWrite(0x48000, fpSetting);
                MemoryWrite(0x48004, getBytes(position));
                fpSetting[0] = 0;
                fpSetting[0] = setFingerprintSetting(true, RexF_SettingFlags.DeleteFinger, fpSetting[0]);

                MemoryWrite(0x48000, fpSetting);
                do
                {
                    System.Threading.Thread.Sleep(RexF_waitTime);
                    fpResult = MemoryRead(0x48000, RexF_fpDefSize);
                    // Stops polling when a read returns no bytes, since fpResult[0] would
                    // otherwise index an empty array.
                    if (fpResult == null || fpResult.Length == 0) break;

                } while (getFingerprintSettingValue(RexF_SettingFlags.DeleteFinger, fpResult[0]));
            }
        }

        public void DeleteAllFingerTemplate()
        {
            if (this.ControllerType == ControllerType.RexF60 || this.ControllerType == ControllerType.RFinger || this.ControllerType == ControllerType.RFinger50E) 
            {
                // Sends the delete request for slot 0xFFFF, written as FF FF 00 00, to delete all
                // templates.
                DeleteFingerTemplate(0xFFFF);
            }
        }
        /// <summary>
        /// Sets (value true) or clears (value false) one request bit in fingerSetting and returns
        /// the new byte. Example: setting WriteTemplate on 0x01 gives 0x03, and clearing
        /// ReadTemplate on 0x03 gives 0x02.
        /// </summary>
        private byte setFingerprintSetting(bool value, RexF_SettingFlags setting, byte fingerSetting)
        {
            switch (setting)
            {
                case RexF_SettingFlags.ReadTemplate:
                    if (value) fingerSetting |= 0x01;
                    else fingerSetting &= 0xFE;
                    break;
                case RexF_SettingFlags.WriteTemplate:
                    if (value) fingerSetting |= 0x02;
                    else fingerSetting &= 0xFD;
                    break;
                case RexF_SettingFlags.GetNewFinger:
                    if (value) fingerSetting |= 0x04;
                    else fingerSetting &= 0xFB;
                    break;
                case RexF_SettingFlags.GetImage:
                    if (value) fingerSetting |= 0x08;
                    else fingerSetting &= 0xF7;
                    break;
                case RexF_SettingFlags.DeleteFinger:
                    if (value) fingerSetting |= 0x10;
                    else fingerSetting &= 0xEF;
                    break;
                // FingerError maps to bit 0x80 although its enum value is 5, so the bit cannot be
                // worked out from the enum number.
                case RexF_SettingFlags.FingerError:
                    if (value) fingerSetting |= 0x80;
                    else fingerSetting &= 0x7F;
                    break;
                // An undefined enum value leaves the byte unchanged.
                default:
                    break;
            }
            return fingerSetting;
        }
        /// <summary>
        /// Returns true when the flag's bit is set in fingerSetting. The polling loops keep waiting
        /// while this is true.
        /// </summary>
        private bool getFingerprintSettingValue(RexF_SettingFlags setting, byte fingerSetting)
        {
            bool value = true;
            switch (setting)
            {
                case RexF_SettingFlags.ReadTemplate:
                    if ((fingerSetting & 0x01) == 0) value = false;
                    break;
                case RexF_SettingFlags.WriteTemplate:
                    if ((fingerSetting & 0x02) == 0) value = false;
                    break;
                case RexF_SettingFlags.GetNewFinger:
                    if ((fingerSetting & 0x04) == 0) value = false;
                    break;
                case RexF_SettingFlags.GetImage:
                    if ((fingerSetting & 0x08) == 0) value = false;
                    break;
                case RexF_SettingFlags.DeleteFinger:
                    if ((fingerSetting & 0x10) == 0) value = false;
                    break;
                case RexF_SettingFlags.FingerError:
                    if ((fingerSetting & 0x80) == 0) value = false;
                    break;
                // An undefined enum value reports false, so a poll loop given one would stop after
                // its first read.
                default:
                    value = false;
                    break;
            }
            return value;
        }
        /// <summary>
        /// Always produces the four bytes of data in little-endian order: 3 becomes 03 00 00 00 and
        /// 0xFFFF becomes FF FF 00 00.
        /// </summary>
        private byte[] getBytes(UInt32 data)
        {
            byte[] samples = new byte[4];
            UInt32 sampleNo = data;
            // On little-endian hosts BitConverter already gives this order; the manual shifts
            // produce the same order on big-endian hosts.
            if (BitConverter.IsLittleEndian) samples = BitConverter.GetBytes(sampleNo);
            else
            {
                samples[0] = (byte)sampleNo;
                samples[1] = (byte)((sampleNo >> 8) & 0xFF);
                samples[2] = (byte)((sampleNo >> 16) & 0xFF);
                samples[3] = (byte)((sampleNo >> 24) & 0xFF);
            }
            return samples;
        }

        public void SetKeyTypes()
        {
        }

        public void ResetScrKeypad()
        {
        }
        public void SetScrKeypad(ScreenResoluton keypadResolution, List<PelmeRiaScrKeypadButton> kaypadButtons, Dictionary<int, int> kaypadTextMap, List<byte[]> imageFiles, List<byte[]> soundFiles, List<string> streamIPAddresses, int streamPortNumber, int highlightColor, int statusColor, int passiveColor, bool transparent, OperationProgress.OnProgress callbackOnOperationProgress = null, bool sendTables = false)
        {
        }

        /// <summary>
        /// Protocol cards are not supported: every protocol-card call throws FentevoException.
        /// </summary>
        public PelmeRiaProtocolCardStatus GetProtocolCardData(ulong cardSerial, out PelmeRiaProtocolCardData cardData)
        {
            throw new FentevoException("Protocol cards are not supported on standalone reader controller.");
        }

        public PelmeRiaProtocolCardStatus SetProtocolCardData(ulong cardSerial, PelmeRiaProtocolCardData cardData)
        {
            throw new FentevoException("Protocol cards are not supported on standalone reader controller.");
        }

        public void ResetProtocolCardKeyChange()
        {
            throw new FentevoException("Protocol cards are not supported on standalone reader controller.");
        }

        public void SetProtocolCardKeyChange(bool value)
        {
            throw new FentevoException("Protocol cards are not supported on standalone reader controller.");
        }

        public PelmeRiaProtocolCardData RecoverProtocolCard(List<byte[]> keys)
        {
            throw new FentevoException("Protocol cards are not supported on standalone reader controller.");
        }

        /// <summary>
        /// Returns a new, empty sensor record whatever table and offset are asked for.
        /// </summary>
        public PelmeRiaSensorData GetSensorData(MeasuringQuantities table, int recOffset)
        {
            return new PelmeRiaSensorData();
        }
        public FentevoData GetSensorCurrentData()
        {
            return new FentevoData();
        }
        /// <summary>
        /// Returns an empty discovery result whatever address is passed; nothing is sent to the
        /// reader.
        /// </summary>
        public PelmeRiaDiscoveryController FindController(byte address = 0)
        {
            return new PelmeRiaDiscoveryController();
        }
        /// <summary>
        /// Reports false; no key is sent to the reader.
        /// </summary>
        public bool SetCommCryptoKey(byte[] key, bool protocolReader = false, byte protocolReaderAddress = 0, OperationProgress.OnProgress callbackOnOperationProgress = null)
        {
            return false;
        }

        public byte GetProtocolReaderAddress(int ReaderNumber)
        {
            return 0;
        }

        /// <summary>
        /// Disposes the stream whether it was created by Connect or injected, but leaves the field
        /// set to the disposed instance.
        /// </summary>
        public void Dispose()
        {
            if (_CommunicationStream != null)
                _CommunicationStream.Dispose();
        }
    }

    

}
