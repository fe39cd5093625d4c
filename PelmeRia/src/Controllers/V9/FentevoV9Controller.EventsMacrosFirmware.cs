/*
 * Reads access events from a controller, either by polling the event table or by arming a push
 * read and waiting for a wake-up, and turns each fixed-length record into a FentevoEvent with
 * time, reader and card token. It also encodes holidays, event-to-macro links and macro cells into
 * binary records through the _Definitions record layouts, and writes them to controller tables
 * with ClearTable followed by MemoryWrite. Firmware upload signs the image with a header checksum,
 * MAC-dependent fuse bytes, length fields and a trailing 256-byte row of column sums. It then
 * sends the image with a reduced packet size, triggers execution, and closes the line and waits
 * when the version change calls for it. State such as getEventsFlags, isInEventWaitState,
 * hasWaitingEvents, LastReceivedEvent and the protocol-reader fields carries across calls, so
 * push, pull and upload depend on the order in which they run.
 */
using System;
using System.Collections.Generic;
using PelmeRia.Controllers.V7;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using FentevoSDKV9;
using LogMessageType = Fentevo.FentevoLib.Logger.Message;

namespace PelmeRia.Controllers.V9
{
    public partial class FentevoV9Controller : FentevoControllerBase, IFentevoController, IDisposable
    {
        /// <summary>
        /// Entry point for event collection. In offline mode it returns an empty array without
        /// touching the line; otherwise it refuses firmware below 90512 and then chooses push or
        /// pull. Versions are encoded as 90000 + major*100 + minor, so 9.5.12 is 90512.
        /// </summary>
        public FentevoEvent[] GetNewEvents()
        {
            if (isOfflineMode)
                return new FentevoEvent[0];

            // A version of zero or less means none has been read yet, so application settings are
            // queried before the check below compares against it.
            if (connectedControllerVersion <= 0)
                GetApplicationSettings();

            if (connectedControllerVersion < 90512) //SDK7 communication is supported since 9.5.12
                throw new PelmeRia.FentevoExceptionCommunication($"V9 communication is not supported on devices with firmware older then 9.5.12 ");


            // hasWaitingEvents is set by a pull that returned events. After a non-empty batch,
            // polling therefore continues until a read comes back empty, and only then does push
            // waiting resume.
            if (isPushCommunication && !hasWaitingEvents)
                return GetNewEventsPush();
            else
                return GetNewEventsPull();
        }

        /// <summary>
        /// Two-phase push wait driven by isInEventWaitState. The first call arms a push read and
        /// returns nothing; later calls poll for a wake-up, keep the line alive, and hand over to
        /// GetNewEventsPull once the controller signals. Every path except a wake-up returns an
        /// empty array.
        /// </summary>
        public FentevoEvent[] GetNewEventsPush()
        {
            if (!this.isInEventWaitState)
            {
                byte version = 0;
                // ReadPushType is ORed into the current flags, so bits left over from the last
                // pull, such as the ConfirmRead toggle, go out with the arming read.
                getEventsFlags |= SDKV9GetEventsTypeBAttribs.ReadPushType;

                int errorCode = _CommunicationLine.ReadTable(_Address, SDKV9TableM.TABLE_EVENTS, 0, 256, getEventsFlags, version);

                // The keep-alive deadline starts when waiting is armed and is pushed forward after
                // each successful keep-alive.
                pushKeepAliveTimerEnd = DateTime.Now + pushKeepAliveInterval;
                isInEventWaitState = true;
                Log(LogMessageType.ControllerEventsPushStart, "Started events waiting. ", "GetNewEventsPush", this.DeviceId, LogEventParserLevel.Event, null);
            }
            else
            {
                // A result of 0 means nothing has arrived yet, 1 means the controller signalled,
                // and any other value is handled as an error.
                int errorCode = _CommunicationLine.CheckForWakeUp(_Address);
                switch (errorCode)
                {
                    case 0:

                        if (pushKeepAliveTimerEnd < DateTime.Now) // send keep alive
                        {
                            int resKeep = _CommunicationLine.SendKeepAlive(_Address);

                            if (resKeep == SDKV9ErrorsM.Success)
                                pushKeepAliveTimerEnd = DateTime.Now + pushKeepAliveInterval;
                            else
                            {
                                // Leaving the wait state makes the next call re-arm the push read
                                // from scratch.
                                isInEventWaitState = false;
                                Log(LogMessageType.ControllerCommunicationError,"Unexpected result from SendKeepAlive: " + resKeep,"GetNewEventsPush",DeviceId,LogEventParserLevel.Event);

                                // Only not-connected errors trigger a reconnect; other keep-alive
                                // failures just re-arm on the next call.
                                if (IsCommNotConnectedError(resKeep))
                                {
                                    ReconnectCommLine(resKeep);
                                }
                            }
                        }
                        break;
                    case 1: //got something from controller

                        Log(LogMessageType.ControllerEventsPushStart, "GOT wakeup event. Events waiting. ", "GetNewEventsPush", this.DeviceId, LogEventParserLevel.Event, null);

                        // The flags are replaced rather than ORed, so ReadPushType and any
                        // ConfirmRead bit are dropped and the pull starts from read position 0.
                        getEventsFlags = (ushort)(SDKV9GetEventsTypeBAttribs.ReadTypeB + SDKV9GetEventsTypeBAttribs.ResetIndex); // read TypeB and reset event read position to 0
                        isInEventWaitState = false;
                        return GetNewEventsPull();

                    default:
                        // Any unexpected result abandons waiting, so the next call re-arms; a
                        // reconnect is attempted only for not-connected errors.
                        isInEventWaitState = false;
                        Log(LogMessageType.ControllerCommunicationError, "Unexpected result from CheckForWakeup: " + errorCode, "GetNewEventsPush", this.DeviceId, LogEventParserLevel.Event);

                        if (IsCommNotConnectedError(errorCode))
                        {
                            ReconnectCommLine(errorCode);
                        }
                        break;
                }
            }

            return new FentevoEvent[0];
        }

        /// <summary>
        /// Polls the event table once and returns queued software events followed by parsed
        /// controller events. Before reading it may resync the controller clock. After a read that
        /// returns data, it adjusts getEventsFlags for the next request and records whether more
        /// events may be pending.
        /// </summary>
        public FentevoEvent[] GetNewEventsPull()
        {
            var ret = new List<FentevoEvent>();

            // Queued software events are moved into the result and the queue is replaced with an
            // empty list, so each one is returned once.
            if (SoftwareEvents != null)
            {
                ret.AddRange(SoftwareEvents);
                SoftwareEvents = new List<FentevoEvent>();
            }
                
            bool isRTCBattErrorEvent = false;
            // The battery flag is only consulted while either offset is negative; a positive
            // ControllerFlagsRTCBatteryWasEmpty value forces a clock set below.
            if ((LastEventOffset < 0 || NewEventOffset < 0)){
                // get ControllerFlagsRTCBatteryWasEmpty flag, to find out if controller hadd rtc battery failure
                var appSettings = this.GetApplicationSettings();
                if (appSettings == null || appSettings.Count == 0)
                    Log(LogMessageType.ControllerCommunicationError, "Can't get device settings.", "GetNewEventsPull", this.DeviceId, LogEventParserLevel.Event, null);
                else if (int.Parse(appSettings.Get("ControllerFlagsRTCBatteryWasEmpty")) > 0)
                {
                    isRTCBattErrorEvent = true;
                }
            }

            var now = DateTime.Now;
            // The clock is sent when the battery flag was set, when more than TimeSetFrequency
            // seconds have passed, or when local time has gone backwards. With a frequency of
            // 3600, a last send at 10:00 and now at 09:59, the difference is only 60 seconds, but
            // now < LastSendTime still triggers a send.
            if (isRTCBattErrorEvent || Math.Abs((now-LastSendTime).TotalSeconds) > TimeSetFrequency || now < LastSendTime)
            {
                LastSendTime = now;
                SetTime(LastSendTime);
            }

            byte[] data = null;
            byte version = 0;

            // A return of 0 means no event bytes, a positive value is the number of reply bytes to
            // fetch, and a negative value is an error code.
            int errorCode = _CommunicationLine.ReadTable(_Address, SDKV9TableM.TABLE_EVENTS, 0, 256, (ushort)getEventsFlags, version);
            // Nothing to read: the caller gets only the software events, and push waiting may
            // resume on the next call.
            if (errorCode == 0)
            {
                StatusNumOK++;
                hasWaitingEvents = false;
                return ret.ToArray();
            }
            else if (errorCode > 0)
            {
                StatusNumOK++;
                
                Log(LogMessageType.ControllerCommunicationError, "GOT events. Event bytes: " + errorCode, "GetNewEventsPull", this.DeviceId, 6);

                // The positive return value is passed as the length of the reply data to collect.
                data = _CommunicationLine.GetReplyData(errorCode);
            }
            else
            {
                
                //manage communication errors
                if (IsCommNotConnectedError(errorCode))
                {
                    Log(LogMessageType.ControllerCommunicationError, "Communicatino error: " + errorCode, "GetNewEventsPull", this.DeviceId, 6);

                    // Each error branch counts the failure, sleeps for WaitTimeBeforeInternalRetry
                    // and throws FentevoExceptionBadData; only a not-connected error also
                    // reconnects the line first.
                    StatusNumError++;
                    //reconnect communication line
                    ReconnectCommLine(errorCode);
                    System.Threading.Thread.Sleep(WaitTimeBeforeInternalRetry);
                    throw new PelmeRia.FentevoExceptionBadData($"GetNewEvents:  ReadTable returned {errorCode}. Communication line not connected, trying to reconnect.");
                }
                else if (errorCode == SDKV9ErrorsM.SerialPortWriteTimeout)
                {
                    StatusNumError++;
                    System.Threading.Thread.Sleep(WaitTimeBeforeInternalRetry);
                    throw new PelmeRia.FentevoExceptionBadData($"GetNewEvents:  ReadTable returned {errorCode}. Timeout while reading events.");
                }
                else
                {
                    StatusNumError++;
                    System.Threading.Thread.Sleep(WaitTimeBeforeInternalRetry);
                    throw new PelmeRia.FentevoExceptionBadData($"GetNewEvents:  ReadTable returned {errorCode}.");
                }
            }
            // Subtracting ResetIndex from 0xffff gives a mask with that bit cleared when
            // ResetIndex is a single bit, so a reset requested by a wake-up applies to one read
            // only.
            getEventsFlags &= (ushort)(0xffff - SDKV9GetEventsTypeBAttribs.ResetIndex); //clear reset flag
            // ConfirmRead is toggled, not set, so its bit alternates between successive reads that
            // return data, and the next ReadTable carries the flipped value.
            getEventsFlags ^= SDKV9GetEventsTypeBAttribs.ConfirmRead;
            // Integer division drops a trailing partial record: a 100-byte reply with 12-byte
            // records yields 8 records and 4 ignored bytes.
            int eventPacketsNum = data.Length / (int)EVENT_LENGTH;

            // DefEvent keeps a record cursor. FirstRecord rewinds it, GetRecord and GetValue read
            // the current record, and NextRecord must run once per iteration on every path to stay
            // aligned with the loop.
            _Definitions.DefEvent.FirstRecord();
            for (int eventPacketIndex = 0; eventPacketIndex < eventPacketsNum; eventPacketIndex++)
            {
                byte[] eventData = _Definitions.DefEvent.GetRecord(data);
                // A record made entirely of 0xFF bytes counts as empty; it is skipped without
                // being parsed or added to LastEventOffset.
                if (JUtils.CheckAllBytes(eventData, 0xFF))
                {
                    _Definitions.DefEvent.NextRecord();
                    continue;
                }
                try
                {
                    FentevoEvent e = new FentevoEvent();

                    UInt16 p1 = (UInt16)_Definitions.DefEvent.GetValue(data, "Date");
                    // The date field is unpacked first, and the two time fields are then merged
                    // into e.Time by reference.
                    e.Time = UnPackDate(p1);
                    V9UnPackEventTime(ref e.Time, (UInt16)_Definitions.DefEvent.GetValue(data, "TimeUpper"), (byte)_Definitions.DefEvent.GetValue(data, "TimeLower"));
                    e.UTCOffset = this.GetUTCOffset(e.Time);
                    e.DSTDelta = this.GetDSTDelta(e.Time);
                    e.ControllerId = this.Id;
                    e.Reader = (byte)_Definitions.DefEvent.GetValue(data, "Reader");

                    e.UserTokenL = Convert.ToUInt32(_Definitions.DefEvent.GetValue(data, "Card"));
                    e.UserTokenH = Convert.ToUInt32(_Definitions.DefEvent.GetValue(data, "CardExtended"));
                    // The token uses only the low 32 bits when the high word is 0xFFFFFFFF or
                    // CardMask is 0xFFFFFF. Otherwise high and low form one 64-bit number, so H =
                    // 1 and L = 5 give 4294967301.
                    e.UserToken = ((e.UserTokenH == 0xFFFFFFFF || CardMask == 0xFFFFFF) ? e.UserTokenL : (UInt64)((UInt64)(e.UserTokenH) << 32) + e.UserTokenL).ToString();

                    e.EventId = (byte)_Definitions.DefEvent.GetValue(data, "Event");
                    e.Key = (byte)_Definitions.DefEvent.GetValue(data, "TAKey");
                    e.CardIdType = (byte)_Definitions.DefEvent.GetValue(data, "CardIdType");

                    // Only the previous event is compared, on time, key, both token words, event
                    // id, controller and reader, so a repeat of an older event still passes.
                    if (LastReceivedEvent.Time == e.Time && LastReceivedEvent.Key == e.Key && LastReceivedEvent.UserTokenL == e.UserTokenL && LastReceivedEvent.UserTokenH == e.UserTokenH 
                        && LastReceivedEvent.EventId == e.EventId && LastReceivedEvent.ControllerId == e.ControllerId && LastReceivedEvent.Reader == e.Reader)
                    {
                        Log(LogMessageType.ControllerCommunicationError, "DUPLICATE event " + e.ToString(), "GetNewEventsPull", this.DeviceId, LogEventParserLevel.Event);
                    }
                    else
                    {
                        ret.Add(e);
                        LastReceivedEvent = e;
                    }

                    // The offset advances for duplicates too, but not for records that throw while
                    // parsing or for empty 0xFF records.
                    LastEventOffset += Convert.ToInt32(EVENT_LENGTH);
                }
                catch (Exception ex)
                {
                    // A record that fails to parse is logged and skipped, and the loop continues
                    // with the next one.
                    Log(LogMessageType.ControllerCommunicationError, "Error Processing event", "GetNewEventsPull", this.DeviceId, LogEventParserLevel.ErrorWarning,ex);
                }
                _Definitions.DefEvent.NextRecord();
            }
            // Any non-empty result, including software events alone, marks events as waiting, so
            // the next GetNewEvents call pulls again instead of entering push wait.
            if (ret.Count() > 0)
            {
                hasWaitingEvents = true;
                Log(LogMessageType.ControllerCommunicationInfo, "Got V9 Events. LastEventOffset = " + LastEventOffset, "GetNewEventsPull", this.DeviceId, LogEventParserLevel.Event);
            }
            else
                hasWaitingEvents = false;
            return ret.ToArray();
        }

        /// <summary>
        /// Builds an event stamped with the current time in the controller's TimeZone. The time is
        /// rebuilt from its components, so milliseconds are dropped and the DateTime kind is
        /// Unspecified. UTC offset and DST delta are looked up for that truncated time.
        /// </summary>
        private FentevoEvent GenerateSoftwareEvent(int controller, int reader, int eventId, string token, int key)
        {
            DateTime now = TimeZoneInfo.ConvertTime(DateTime.Now, TimeZone);
            FentevoEvent e = new FentevoEvent();
            e.ControllerId = controller;
            e.Reader = reader;
            e.Time = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
            e.UTCOffset = this.GetUTCOffset(e.Time);
            e.DSTDelta = this.GetDSTDelta(e.Time);
            e.Key = key;
            e.UserToken = token;
            e.EventId = eventId;
            return e;
        }

        /// <summary>
        /// Encodes each holiday as one DefHolidays record and replaces the holiday table with them.
        /// Each record is first filled with 0xFF, so fields not set below keep that value; the
        /// weekday and special-day flags are zeroed and Holiday is set to 1. An empty list gives a
        /// zero-length buffer.
        /// </summary>
        public void SetHolidays(List<PelmeRiaHoliday> holidays)
        {
            // The buffer holds exactly one record per holiday; FillRecord and SetValue write at
            // the record cursor, which NextRecord advances.
            Byte[] data = new byte[_Definitions.DefHolidays.GetRecordSize() * holidays.Count];

            _Definitions.DefHolidays.FirstRecord();
            foreach (PelmeRiaHoliday h in holidays)
            {
                _Definitions.DefHolidays.FillRecord(ref data, 0xFF);
                _Definitions.DefHolidays.SetValue(ref data, "Date", PackDate(h.Date, 0));
                _Definitions.DefHolidays.SetValue(ref data, "Monday", 0x00);
                _Definitions.DefHolidays.SetValue(ref data, "Tuesday", 0x00);
                _Definitions.DefHolidays.SetValue(ref data, "Wednesday", 0x00);
                _Definitions.DefHolidays.SetValue(ref data, "Thursday", 0x00);
                _Definitions.DefHolidays.SetValue(ref data, "Friday", 0x00);
                _Definitions.DefHolidays.SetValue(ref data, "Saturday", 0x00);
                _Definitions.DefHolidays.SetValue(ref data, "Sunday", 0x00);
                _Definitions.DefHolidays.SetValue(ref data, "Holiday", 0x01);
                _Definitions.DefHolidays.SetValue(ref data, "SpecialDays", 0x00);

                _Definitions.DefHolidays.NextRecord();
            }

            this.ClearTable(SDKV9TableM.TABLE_UPGR_HOLIDAYS);
            this.MemoryWrite(SDKV9TableM.TABLE_UPGR_HOLIDAYS, 0, data, _Definitions.DefHolidays.GetRecordSize(), null, null);
        }

        /// <summary>
        /// Builds one DefEventMacros record in which byte N names the macro linked to event N, then
        /// replaces the event-macro table with it. Entries with an event id of 64 or more, or with
        /// a macro id of 0, are ignored, and unlinked events keep 0xFF.
        /// </summary>
        public void SetEventMacros(List<PelmeRiaEventMacro> eventMacros, OperationProgress.OnProgress callbackOnOperationProgress = null, bool sendTables = false)
        {
            Byte[] data = new byte[_Definitions.DefEventMacros.GetRecordSize()];

            _Definitions.DefEventMacros.FirstRecord();
            _Definitions.DefEventMacros.FillRecord(ref data, 0xFF);

            foreach (PelmeRiaEventMacro e in eventMacros)
            {
                if (e.EventId >= 64 || e.MacroId == 0)
                    continue;
                // The stored value is the macro id offset by 64: event 5 linked to macro 3 gives
                // data[5] = 67. A later entry for the same event overwrites an earlier one, and
                // the record must be at least 64 bytes for every accepted id to fit.
                data[e.EventId] = (byte)(e.MacroId + 64);
            }

            this.ClearTable(SDKV9TableM.TABLE_EVENT_MACROS);
            this.MemoryWrite(SDKV9TableM.TABLE_EVENT_MACROS, 0, data);

            // With sendTables, the callback receives progress 16 and the message key
            // csm_events_macros.
            if (callbackOnOperationProgress != null)
            {
                OperationProgress p = new OperationProgress();
                if (sendTables)
                {
                    p.Progress = 16;
                    p.ProgressMessages = new List<string>();
                    p.ProgressMessages.Add("csm_events_macros");
                    callbackOnOperationProgress(p);
                }
                else
                {
                    p.Progress = 100;
                    p.ExitCode = 0;
                }
            }
        }

        /// <summary>
        /// Throws if the property does not exist, so the prefixed names built by the callers must
        /// match PelmeRiaMacro members exactly.
        /// </summary>
        public static object ReflectPropertyValue(object source, string property)
        {
            return source.GetType().GetProperty(property).GetValue(source, null);
        }

        /// <summary>
        /// Builds the input cell for input inputIndex of macro m from Input{N}Macro and
        /// Input{N}Condition, both read by reflection as int-compatible values. It returns false,
        /// meaning no cell, when the macro reference is 0 or the condition is 5. The reference is
        /// 1-based into macros: if that entry is not null its MacroHwName is used, otherwise the
        /// number plus 64.
        /// </summary>
        private bool MacroCellInput(PelmeRiaMacro m, int inputIndex, ref byte[] macroCellData, List<PelmeRiaMacro> macros)
        {
            macroCellData = new byte[_Definitions.DefMacros.GetRecordSize()];

            string prefix = $"Input{inputIndex}";

            int macro = (int)ReflectPropertyValue(m, prefix + "Macro");
            if (macro == 0)
                return false;

            PelmeRiaMacro userMacro = macros[macro - 1];
            if (userMacro != null)
                macro = userMacro.MacroHwName;
            else
                macro += 64;

            byte condition = Convert.ToByte(ReflectPropertyValue(m, prefix + "Condition"));
            byte function = 0x00;
            // Index is a bit mask of the input, so input 3 gives 8.
            int i = 1 << inputIndex;
            // Conditions 1 to 4 map to the letters A, R, F and S. A value outside 1 to 5 leaves
            // function at 0 and still produces a cell.
            switch (condition)
            {
                case 0x01:
                    function = (byte)'A';
                    break;
                case 0x02:
                    function = (byte)'R';
                    break;
                case 0x03:
                    function = (byte)'F';
                    break;
                case 0x04:
                    function = (byte)'S';
                    break;
                case 0x05:
                    return false;
            }

            // The buffer is freshly allocated and not pre-filled, so fields not set here stay 0.
            _Definitions.DefMacros.SetValue(ref macroCellData, "Name", m.MacroHwName);
            _Definitions.DefMacros.SetValue(ref macroCellData, "Macro", macro);
            _Definitions.DefMacros.SetValue(ref macroCellData, "Type", (byte)'I');
            _Definitions.DefMacros.SetValue(ref macroCellData, "Index", i);
            _Definitions.DefMacros.SetValue(ref macroCellData, "Function", (byte)function);
            _Definitions.DefMacros.SetValue(ref macroCellData, "Time", 0);
            _Definitions.DefMacros.SetValue(ref macroCellData, "Event", m.EventId);
            _Definitions.DefMacros.SetValue(ref macroCellData, "EventReader", m.EventReader);

            return true;
        }

        /// <summary>
        /// Builds the output cell for Output{N}, whose value is a time; 0 means no cell. Four
        /// reserved values select set, lock, toggle or unlock with a time of 0, and any other value
        /// is a pulse whose time is divided by 100. The Macro field is never set and stays 0.
        /// </summary>
        private bool MacroCellOutput(PelmeRiaMacro m, int outputIndex, ref byte[] macroCellData)
        {
            macroCellData = new byte[_Definitions.DefMacros.GetRecordSize()];

            string prefix = $"Output{outputIndex}";
            int time = (int)ReflectPropertyValue(m, prefix);
            if (time == 0)
                return false;

            int i = 1 << outputIndex;

            _Definitions.DefMacros.SetValue(ref macroCellData, "Name", m.MacroHwName);
            _Definitions.DefMacros.SetValue(ref macroCellData, "Type", (byte)'O');
            _Definitions.DefMacros.SetValue(ref macroCellData, "Index", i);

            byte function = 0x00;
            int newTime = 0;
            if (time == 65531)            //SET (permanent)
                function = (byte)'S';
            else if (time == 65534)      //LOCK
                function = (byte)'L';
            else if (time == 65535)      //TOGGLE
                function = (byte)'T';
            else if (time == 65533)      //UNLOCK
                function = (byte)'U';
            else 
            {
                function = (byte)'P';
                // Integer division: 2500 becomes 25, and values under 100 become 0.
                newTime = time / 100;
            }

            _Definitions.DefMacros.SetValue(ref macroCellData, "Function", (byte)function);
            _Definitions.DefMacros.SetValue(ref macroCellData, "Time", newTime);
            _Definitions.DefMacros.SetValue(ref macroCellData, "Event", m.EventId);
            _Definitions.DefMacros.SetValue(ref macroCellData, "EventReader", m.EventReader);

            return true;
        }

        /// <summary>
        /// Builds a timer cell from Time{N}Macro and Time{N}Duration. A positive macro number is
        /// resolved through macros like an input reference, and 0 becomes 64. A duration equal to
        /// FentevoV7Definitions.MacroClearTime makes a clear cell with time 0, a zero duration
        /// otherwise means no cell, and any other duration is divided by 100, so 1500 becomes 15.
        /// </summary>
        private bool MacroCellTimer(PelmeRiaMacro m, int timerIndex, ref byte[] macroCellData, List<PelmeRiaMacro> macros)
        {
            macroCellData = new byte[_Definitions.DefMacros.GetRecordSize()];

            string prefix = $"Time{timerIndex}";
            int macro = (int)ReflectPropertyValue(m, prefix + "Macro");

            if (macro > 0)
            {
                PelmeRiaMacro userMacro = macros[macro - 1];
                if (userMacro != null)
                    macro = userMacro.MacroHwName;
                else
                    macro += 64;
            }
            else
                macro += 64;

            int time = (int)ReflectPropertyValue(m, prefix + "Duration");
            byte function = (byte)'S';
            if (time == FentevoV7Definitions.MacroClearTime) //clear (permanent) disable
            {
                function = (byte)'C';
                time = 0;
            }

            // This check runs after the clear case has reset time to 0, which is why clear cells
            // are exempt from it.
            if (time == 0 && function != (byte)'C')
                return false;

            int i = 1 << timerIndex;

                time = time / 100;


            _Definitions.DefMacros.SetValue(ref macroCellData, "Name", m.MacroHwName);
            _Definitions.DefMacros.SetValue(ref macroCellData, "Type", (byte)'T');
            _Definitions.DefMacros.SetValue(ref macroCellData, "Index", i);
            _Definitions.DefMacros.SetValue(ref macroCellData, "Function", (byte)function);
            _Definitions.DefMacros.SetValue(ref macroCellData, "Macro", macro);
            _Definitions.DefMacros.SetValue(ref macroCellData, "Time", time);
            _Definitions.DefMacros.SetValue(ref macroCellData, "Event", m.EventId);
            _Definitions.DefMacros.SetValue(ref macroCellData, "EventReader", m.EventReader);

            return true;
        }

        /// <summary>
        /// Builds a reader cell. Reader indexes are 0-based but the properties are named Reader1 to
        /// Reader4, so readerIndex 0 reads Reader1. A value of 0 means no cell; codes 1 to 6 map to
        /// letters, and any other value leaves function at 0 but still yields a cell.
        /// </summary>
        private bool MacroCellReader(PelmeRiaMacro m, int readerIndex, ref byte[] macroCellData)
        {
            macroCellData = new byte[_Definitions.DefMacros.GetRecordSize()];

            string prefix = $"Reader{(readerIndex + 1)}";

            int function = (int)ReflectPropertyValue(m, prefix);
            byte ifunction = 0x00;
            if (function == 0)
                return false;

            int i = 1 << readerIndex;

            switch (function)
            {
                case 6: // new string at String1 macro field
                    ifunction = (byte)'A';
                    break;
                case 4: // -> acknowledge (bright flicker)
                    ifunction = (byte)'B';
                    break;
                case 1: // acknowledge (Beep+message)
                    ifunction = (byte)'D';
                    break;
                case 2: // error (Long Yiiiiiip + message)
                    ifunction = (byte)'E';
                    break;
                case 3: // -> stop macros
                    ifunction = (byte)'U';
                    break;
                case 5:
                    ifunction = (byte)'W';
                    break;
            }

            _Definitions.DefMacros.SetValue(ref macroCellData, "Name", m.MacroHwName);
            _Definitions.DefMacros.SetValue(ref macroCellData, "Type", (byte)'R');
            _Definitions.DefMacros.SetValue(ref macroCellData, "Index", i);
            _Definitions.DefMacros.SetValue(ref macroCellData, "Function", (byte)ifunction);
            _Definitions.DefMacros.SetValue(ref macroCellData, "Macro", 0);
            _Definitions.DefMacros.SetValue(ref macroCellData, "Time", 0);
            _Definitions.DefMacros.SetValue(ref macroCellData, "Event", m.EventId);
            _Definitions.DefMacros.SetValue(ref macroCellData, "EventReader", m.EventReader);

            return true;
        }

        /// <summary>
        /// Serialises every macro into a flat list of DefMacros cells and replaces the macro table
        /// with it. For each macro, cells are emitted in a fixed order: up to 16 outputs, 16
        /// inputs, 4 timers and 4 readers, each only when its builder returns true, so a macro with
        /// nothing set contributes no bytes. The same list resolves the 1-based references in the
        /// input and timer builders, so its order matters.
        /// </summary>
        public void SetMacros(List<PelmeRiaMacro> macros, OperationProgress.OnProgress callbackOnOperationProgress = null, bool sendTables = false)
        {
            List<byte> data = new List<byte>();
            byte[] macroCellData = new byte[_Definitions.DefMacros.GetRecordSize()];

            foreach (PelmeRiaMacro m in macros)
            {
                for (int i = 0; i < 16; i++)
                {
                    // Each builder also reallocates the buffer through ref, so a rejected cell
                    // leaves nothing that gets appended.
                    macroCellData = new byte[_Definitions.DefMacros.GetRecordSize()];
                    if (MacroCellOutput(m, i, ref macroCellData))
                        data.AddRange(macroCellData);
                }

                for (int i = 0; i < 16; i++)
                {
                    macroCellData = new byte[_Definitions.DefMacros.GetRecordSize()];
                    if (MacroCellInput(m, i, ref macroCellData, macros))
                        data.AddRange(macroCellData);
                }

                for (int i = 0; i < 4; i++)
                {
                    macroCellData = new byte[_Definitions.DefMacros.GetRecordSize()];
                    if (MacroCellTimer(m, i, ref macroCellData, macros))
                        data.AddRange(macroCellData);
                }

                for (int i = 0; i < 4; i++)
                {
                    macroCellData = new byte[_Definitions.DefMacros.GetRecordSize()];
                    if (MacroCellReader(m, i, ref macroCellData))
                        data.AddRange(macroCellData);
                }
            }

            var dataArray = data.ToArray();
            this.ClearTable(SDKV9TableM.TABLE_MACROS);
            // The record size is passed along with the concatenated buffer, in which each macro's
            // cells sit next to each other.
            this.MemoryWrite(SDKV9TableM.TABLE_MACROS, 0, dataArray, _Definitions.DefMacros.GetRecordSize());

            if (callbackOnOperationProgress != null)
            {
                OperationProgress p = new OperationProgress();
                if (sendTables)
                {
                    p.Progress = 16;
                    p.ProgressMessages = new List<string>();
                    p.ProgressMessages.Add("mm_macros");
                    callbackOnOperationProgress(p);
                }
                else
                {
                    p.Progress = 100;
                    p.ExitCode = 0;
                }
            }
        }
        /// <summary>
        /// Returns a new empty list without contacting the controller.
        /// </summary>
        public List<FentevoData> GetUsers()
        {
            return new List<FentevoData>();
        }
        /// <summary>
        /// Returns a new empty list without contacting the controller.
        /// </summary>
        public List<FentevoData> GetStructures()
        {
            return new List<FentevoData>();
        }
        /// <summary>
        /// Runs CarbonCopy with the given protocol-reader settings in place, then restores the
        /// previous _ProtocolReader and _ProtocolReaderAddress in finally, including when
        /// CarbonCopy throws. With sendTables, the callback receives progress 16 and the key
        /// csm_commit.
        /// </summary>
        public void Commit(bool reset, bool protocolReader = false, byte protocolReaderAddress = 0, OperationProgress.OnProgress callbackOnOperationProgress = null, bool sendTables = false)
        {
            bool PRLast = _ProtocolReader;
            byte PRALast = _ProtocolReaderAddress;
            try
            {
                _ProtocolReader = protocolReader;
                _ProtocolReaderAddress = protocolReaderAddress;

                CarbonCopy(reset, protocolReader, protocolReaderAddress);
                if (callbackOnOperationProgress != null)
                {
                    OperationProgress p = new OperationProgress();
                    if (sendTables)
                    {
                        p.Progress = 16;
                        p.ProgressMessages = new List<string>();
                        p.ProgressMessages.Add("csm_commit");
                        callbackOnOperationProgress(p);
                    }
                    else
                    {
                        p.Progress = 100;
                        p.ExitCode = 0;
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                _ProtocolReader = PRLast;
                _ProtocolReaderAddress = PRALast;
            }

        }
        /// <summary>
        /// Builds the 8-byte fuse block placed into the signed firmware: two UInt32 values, ret
        /// then rod, each in BitConverter's platform byte order. The values depend on
        /// connectedControllerType and a case-insensitive MAC prefix match, and any other type or
        /// MAC leaves all eight bytes at 0.
        /// </summary>
        private byte[] FirmwareFuses(string macAddress)
        {
            byte[] fuses = new byte[4 * 2];
            UInt32 ret = 0;
            UInt32 rod = 0;

            //enable simulation for certain macs with certain macs with old firmware (9.6.0, 9.8.0, etc)
            switch (this.connectedControllerType)
            {
                case ControllerType.Inbio260:
                    if (macAddress.StartsWith("0C:04:00:00:F", StringComparison.OrdinalIgnoreCase)
                        || macAddress.StartsWith("0C:04:00:01:2", StringComparison.OrdinalIgnoreCase)
                        )
                    {
                        ret |= 0x80000001; //highest bit is set too
                        rod |= (1 + 2);
                    }
                   
                    break;

                case ControllerType.Inbio5:
                    if (macAddress.StartsWith("0C:04:00:01:50:69", StringComparison.OrdinalIgnoreCase))
                    {

                        ret |= 0x80000020; //highest bit is set too
                        rod |= (1 + 2 + 4);
                    }
                    break;
                case ControllerType.InbioARM07:
                    if (macAddress.StartsWith("0C:04:00:01:3", StringComparison.OrdinalIgnoreCase) ||
                        macAddress.StartsWith("0C:04:00:00:10:2D", StringComparison.OrdinalIgnoreCase) ||
                        macAddress.StartsWith("0C:04:00:00:10:2F", StringComparison.OrdinalIgnoreCase)
                        || macAddress.StartsWith("0C:04:00:00:10:30", StringComparison.OrdinalIgnoreCase)


                        )
                    {
                        ret |= 0x80000001; //highest bit is set too
                        rod |= (1 + 2 + 4);
                    }
                    break;
            }
            Buffer.BlockCopy(BitConverter.GetBytes(ret), 0, fuses, 0, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(rod), 0, fuses, 4, 4);
            return fuses;
        }

        /// <summary>
        /// Writes everything the latest firmware requires, sign and simulation bytes
        /// </summary>
        public byte[] FirmwareSign(byte[] newFirmware, string macAddress)
        {
            byte[] newFirmwareSigned = null;

            // The 8192-byte minimum covers every fixed offset written below, the highest being the
            // length field at 4124 to 4127.
            if ((newFirmware == null) || (newFirmware.Length < (4096 + 4096))) //old bootloader check might not be valid
            {
                throw new FentevoExceptionCommunication($"FirmwareSign: New firmware is too small, must be at least {(4096 + 4096)} bytes long.");
            }

            int realDataLength = newFirmware.Length;
            // Padding rounds the image up to a multiple of 256 using 0xFF. A 10000-byte image
            // leaves 16 bytes over, so 240 are added for a total of 10240; an exact multiple gets
            // 256 here, which padLen turns into 0.
            int partialPageLen = 256 - (realDataLength % 256);
            int padLen = (partialPageLen == 256) ? 0 : partialPageLen;
            byte[] paddingArray = Enumerable.Repeat((byte)0xff, padLen).ToArray();
            int realDataPaddedLength = realDataLength + paddingArray.Length;

            // The output is the padded image plus one extra 256-byte row, which receives the
            // column sums at the end.
            newFirmwareSigned = new byte[realDataPaddedLength + 256];

            /*realFirmware including padding*/
            Buffer.BlockCopy(newFirmware, 0, newFirmwareSigned, 0, newFirmware.Length);
            Buffer.BlockCopy(paddingArray, 0, newFirmwareSigned, newFirmware.Length, paddingArray.Length);

            /*Mark magic*/
            uint myChecksum = 0;

            // The seven words at offsets 0 to 24 are summed and the two's-complement negation is
            // stored at 28, so the first eight words add up to 0 modulo 2^32.
            for (int idx = 0; idx < 28; idx += sizeof(uint))
            {
                myChecksum += BitConverter.ToUInt32(newFirmwareSigned, idx);
            }
            myChecksum = (uint)(0 - myChecksum);
            Buffer.BlockCopy(BitConverter.GetBytes(myChecksum), 0, newFirmwareSigned, 28, sizeof(uint));
            // Only for connected firmware below 90600 is the padded length also written at offset
            // 252.
            if (connectedControllerVersion < 90600)
            {
                Buffer.BlockCopy(BitConverter.GetBytes(realDataPaddedLength), 0, newFirmwareSigned, 252, sizeof(int)); //real size after header
            }

            // The fuse block goes to 4100 to 4107 and the padded length to 4124; both lie in the
            // page from 4096 to 4351, which the column sums skip.
            var macFuses = FirmwareFuses(macAddress);
            Buffer.BlockCopy(macFuses, 0, newFirmwareSigned, 4100, macFuses.Length);

            Buffer.BlockCopy(BitConverter.GetBytes(realDataPaddedLength), 0, newFirmwareSigned, 4124, sizeof(int));

            //add rows of 256 bytes to the end of file
            byte[] raw = new byte[256];
            // raw[k] becomes the sum, modulo 256, of every byte whose position mod 256 is k, over
            // 0 to 4095 and from 4352 to the padded end. For example, raw[0] adds bytes 0, 256 and
            // so on up to 3840, then 4352, 4608 and onward. The sums run after the checksum and
            // lengths are written, so the values at 28 and 252 are included.
            for (int x = 0, end = 4096; x < end; x++)
            {
                raw[x % 256] = (byte)(0xFF & (raw[x % 256] + newFirmwareSigned[x]));
            }
            for (int x = 4352, end = newFirmware.Length + paddingArray.Length; x < end; x++)
            {
                raw[x % 256] = (byte)(0xff & (raw[x % 256] + newFirmwareSigned[x]));
            }

            // The sums fill the extra row directly after the padded image.
            Buffer.BlockCopy(raw, 0, newFirmwareSigned, newFirmware.Length + paddingArray.Length, raw.Length);
            return newFirmwareSigned;
        }

        /// <summary>
        /// Uploads a signed firmware image and triggers its execution, with the protocol-reader
        /// settings swapped in for the duration and restored in finally. MAX_PACKET_LEN is forced
        /// to 256 during the transfer and restored in the inner finally, even on failure.
        /// </summary>
        public void FirmwareUpload(byte[] newFirmware, int controllerNumber = -1, bool protocolReader = false, byte protocolReaderAddress = 0, OperationProgress.OnProgress callbackOnOperationProgress = null)
        {
            bool PRLast = _ProtocolReader;
            byte PRALast = _ProtocolReaderAddress;
            try
            {
                _ProtocolReader = protocolReader;
                _ProtocolReaderAddress = protocolReaderAddress;

                float Progress = 0;
                ClearTable(SDKV9TableM.TABLE_FULL_FIRWARE_UPLOAD);

                if (FentevoDevices.V7to9Controllers.Contains(this.controllerType)) // tagjan and tagbio need reboot before server firmware
                {
                    Thread.Sleep(1000);
                }

                // Positive numbers are shifted down by one, while -1 stays -1 and 0 also becomes
                // -1; the value is only used as the first progress message.
                if (controllerNumber > -1) controllerNumber--; //read specific controller
                var ProgressMessages = new List<String>();
                ProgressMessages.Add(controllerNumber.ToString());
                ProgressMessages.Add("FIRMWARE_UPLOAD_INPROGRESS");
                OperationProgress p = new OperationProgress();
                p.ProgressMessages = ProgressMessages;

                var packetLen_last = MAX_PACKET_LEN;
                MAX_PACKET_LEN = 256;

                try
                {

                    // When the type is still unknown, settings are read first, because the fuse
                    // bytes chosen in FirmwareSign depend on connectedControllerType.
                    if (this.connectedControllerType == ControllerType.CONTROLLER_TYPE_UNKNOWN)
                    {
                        GetApplicationSettings(protocolReader, protocolReaderAddress);
                    }
                    var macSettings = GetMACSettings(protocolReader, protocolReaderAddress);
                    var macAddress = macSettings.Get("MACAddress");
                    var newSignedFirmware = FirmwareSign(newFirmware, macAddress);

                    //send firmware
                    MemoryWrite(SDKV9TableM.TABLE_FULL_FIRWARE_UPLOAD, 0, newSignedFirmware, 0, callbackOnOperationProgress, p);

                    //execute
                    MemoryWrite(SDKV9TableM.TABLE_EXECUTE, 0, new byte[] { 0x00, (byte)SDKV9TableM.TABLE_FULL_FIRWARE_UPLOAD }, 0, callbackOnOperationProgress, p);

                    // The new version is read from bytes 4110 and 4111 of the unsigned image in
                    // the same encoding as connectedControllerVersion, so bytes 8 and 3 give
                    // 90803.
                    int controllerFirmwareVersion = 90000 + (newFirmware[4110] * 100) + newFirmware[4111];

                    //Sleep to aliviate the pain which will occure while connecting to device which is rebooting
                    if (
                        !(
                            (controllerFirmwareVersion < 90500 || this.connectedControllerVersion >= 90500) &&
                            (controllerFirmwareVersion < 90800 || this.connectedControllerVersion >= 90800)
                        ) ||
                        (
                            controllerFirmwareVersion >= 90500 && controllerFirmwareVersion < 90800 &&
                            this.connectedControllerVersion >= 90800
                        )
                       )
                    {
                        // The line is closed and the code waits when the upload moves from below
                        // 90500 to 90500 or above, from below 90800 to 90800 or above, or down
                        // from 90800 or above into 90500 to 90799. Traced: connected 90400 with
                        // new 90600 waits, connected 90600 with new 90610 does not, and connected
                        // 90810 with new 90600 waits.
                        this._CommunicationLine.Close();
                        System.Threading.Thread.Sleep(this.CommunicationTimeout);
                        /*
                        LCD fix, after upload scrbasic resets and on default, scrbox resets too, but as we have line lcd present we need to set it back to normal scrbasic elements
                        */
                        this.ResetScrKeypad();
                    }
                    
                    if (callbackOnOperationProgress != null)
                    {
                        // The list is trimmed back to its first entry, the controller number,
                        // before the result key is added; ProgressMessages and p.ProgressMessages
                        // are the same list.
                        if (p.ProgressMessages.Count > 1)
                            p.ProgressMessages.RemoveRange(1, ProgressMessages.Count - 1);
                        p.ProgressMessages.Add("FIRMWAREUPLOAD_OK");
                        p.Progress = 100;
                        p.ExitCode = 0;
                        callbackOnOperationProgress(p);
                    }
                }
                catch (Exception e)
                {
                    // Upload errors are reported through the log and the callback; without a
                    // callback they are rethrown.
                    Log(LogMessageType.ControllerCommunicationError, "Error uploading firmware: " + e.Message + "\n" + e.InnerException, "FirmwareUpload", "", LogEventParserLevel.Event, null);
                    // With a callback, the error is reported with ExitCode -1 and the exception
                    // message; without one, the exception propagates once the finally blocks have
                    // restored the packet length and protocol-reader fields.
                    if (callbackOnOperationProgress != null)
                    {
                        if (p.ProgressMessages.Count > 1)
                            p.ProgressMessages.RemoveRange(1, p.ProgressMessages.Count - 1);
                        p.ProgressMessages.Add("FIRMWAREUPLOAD_ERROR");
                        p.Progress = 100;
                        p.ExitCode = -1;
                        p.SystemMessage = e.Message;
                        callbackOnOperationProgress(p);

                    }
                    else throw;
                }
                finally
                {
                    MAX_PACKET_LEN = packetLen_last;
                }

            }
            catch
            {
                throw;
            }
            finally
            {
                _ProtocolReader = PRLast;
                _ProtocolReaderAddress = PRALast;
            }
        }
    }
}
