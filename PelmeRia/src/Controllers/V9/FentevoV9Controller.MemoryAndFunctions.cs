/*
 * Reads and writes the controller's memory tables over _CommunicationLine and sends it functions,
 * time, texts and screen messages. Bulk reads and writes split data into packets no longer than
 * MAX_PACKET_LEN. MemoryPacketRead and MemoryPacketWrite send those packets, calling
 * ReconnectCommLine and pausing between failed attempts and counting outcomes in StatusNumOK and
 * StatusNumError. The offline-command, time-interval and text builders fill a byte buffer (the
 * first two through a _Definitions record cursor), clear the target table and write the buffer
 * from offset 0. SetTime, GetTimeValues and ExecuteFunction(FentevoData) replace the shared
 * _ProtocolReader and _ProtocolReaderAddress fields for the call and restore them in finally.
 * CarbonCopy, and MemoryPacketReWrite when asked, then poll WaitForController until the controller
 * reports its own address.
 */
using System;
using Fentevo.FentevoLib.Logger;
using System.Collections.Generic;
using FentevoSDKV9;
using System.Threading;
using System.Diagnostics;
using Fentevo.FentevoLib.Locale;
using System.Linq;
using System.IO;
using System.Text;

namespace PelmeRia.Controllers.V9
{
    public partial class FentevoV9Controller : FentevoControllerBase
    {
        #region Accessible Only Methods

        /* ------------------------------------------------------------------------- */

        // Carbon copy: Transfer all controllers eprom to spiders ram
        // for fast access of the controllers neighbors
        // When Reset is true we read all cards info
        /* ------------------------------------------------------------------------- */
        public override void CarbonCopy(bool reset)
        {
            // The one-argument override always targets the controller itself, with no protocol
            // reader and address 0.
            CarbonCopy(reset, false, 0x00);
        }
        /// <summary>
        /// Sends a single function to reader 1 and then blocks until the controller answers again.
        /// Function 16 is sent when reset is true and 15 otherwise. WaitForController throws
        /// FentevoExceptionCommunication if the controller does not report its own address within
        /// the budget.
        /// </summary>
        public void CarbonCopy(bool reset, bool protocolReader = false, byte protocolReaderAddress = 0)
        {
            Log(Message.Debug, " FentevoV9Controller CarbonCopy IN  ", "CarbonCopy", DeviceId, 10, null);

            if (reset)
            {
                FentevoData data = new FentevoData();
                data.Add("Reader", "1");
                data.Add("Function", "16");
                ExecuteFunction(data, protocolReader, protocolReaderAddress);
            }
            else
            {
                FentevoData data = new FentevoData();
                data.Add("Reader", "1");
                data.Add("Function", "15");
                ExecuteFunction(data, protocolReader, protocolReaderAddress);
            }

            // Polling starts only after this fixed one-second pause. The 17000 ms budget below is
            // counted from after the pause, so the worst case before giving up is a little over 18
            // seconds.
            Thread.Sleep(1000);

            int timeoutMs = 17000;

            WaitForController(timeoutMs, protocolReader, protocolReaderAddress);

            Log(Message.Debug, " FentevoV9Controller CarbonCopy OUT  ", "CarbonCopy", DeviceId, 10, null);
        }

        
        /// <summary>Retrives the status of the door...</summary>
        /// <param name="door">The door number</param>
        /// <returns>The status of the door</returns>
        public PelmeRiaDoorStatus GetDoorStatus(int door)
        {
            // Doors are numbered from 1: door 1 tests bit 0 (mask 0x01) and door 3 tests bit 2
            // (mask 0x04). The byte cast keeps only doors 1 to 8 meaningful. For door 9, 1 << 8 is
            // 256, which casts to mask 0, so the result is Open.
            byte mask = (byte)(1 << (door - 1));
            // A set bit means Closed and a clear bit means Open. The value comes from whatever was
            // last stored in StatusAllOutput; no controller read happens here.
            if ((this.StatusAllOutput & mask) > 0)
                return PelmeRiaDoorStatus.Closed;
            else
                return PelmeRiaDoorStatus.Open;
        }

        /// <returns>The address of the card</returns>
        public override int FindCard(string code, int retry) //V9, 32 bit
        {
            // Asks the controller to look the card up in its table and returns the line's result,
            // which on success is the card's address. There are up to retry+1 attempts. With retry
            // 2, failures bring retry to 1, then 0, then -1, and at -1 the method throws
            // FentevoExceptionCommunication instead of sleeping.
            Log(Message.Debug, " FentevoV9Controller FindCard IN  ", "FindCard", DeviceId, 10, null);

            // The code must be a decimal number that fits UInt64, otherwise Convert.ToUInt64
            // throws FormatException or OverflowException. The value is masked with CardMask, and
            // the cast then keeps its low 32 bits.
            UInt32 cardNumber = (UInt32)(Convert.ToUInt64(code) & CardMask);
            int rc = SDKV9ErrorsM.UnknownError;

            // The loop ends as soon as a call returns at least SDKV9ErrorsM.Success, and that
            // value is what the method returns.
            while (retry >= 0 && rc < SDKV9ErrorsM.Success)
            {
                rc = _CommunicationLine.FindCardInTable(_Address, cardNumber);
                if (rc < SDKV9ErrorsM.Success)
                {
                    retry--;
                    Log(Message.Error, " FentevoV9Controller FindCard failed with error " + rc + " retry " + retry, "FindCard", DeviceId, 10, null);

                    if (retry >= 0)
                        Thread.Sleep(WaitTimeBeforeInternalRetry);
                    else
                        throw new FentevoExceptionCommunication("Can not read card address.");
                }
            }

            Log(Message.Debug, " FentevoV9Controller FindCard OUT, address: " + rc, "FindCard", DeviceId, 10, null);

            return rc;

        }

                /// <summary>
        /// ReWrites data to the controller till success or retries exceeded
        /// </summary>
        /// <param name="table">The table to write</param>
        /// <param name="memory">The data to write</param>
        /// <param name="offset">The write address</param>
        /// <param name="retry">The retry count</param>
        public override void MemoryPacketReWrite(SDKV9TableM table, uint offset, byte[] memory, int retry, bool writeBack, bool wait)
        {
            // Attribute 4 goes to ReWriteTable when writeBack is true and 0 otherwise; the SDK
            // defines what the value does.
            ushort writeAtr = 0;
            if (writeBack)
                writeAtr = 4;
            Log(Message.Debug, "ReWriting " + memory.Length + " bytes to table " + table + " offset " + offset + " address:" + _Address, "MemoryPacketReWrite", DeviceId, 10, null);
            
            int rc = SDKV9ErrorsM.UnknownError;

            // Here retry counts total attempts: 3 gives up to three writes, and 0 or 1 gives
            // exactly one. When the last attempt also fails, the method still returns normally;
            // only the log and StatusNumError record the failure.
            do
            {
                rc = _CommunicationLine.ReWriteTable(_Address, table, offset, (uint)memory.Length, memory, writeAtr, _Param);
                if (rc >= FentevoSDKV9.SDKV9ErrorsM.Success)
                {
                    this.StatusNumOK++;
                }
                else
                {
                    Log(Message.Error, "Retry ReWriteTable: Status=" + rc + " retry count " + retry, "MemoryPackeRetWrite", DeviceId, 10, null);
                    // ReconnectCommLine gets the failing code before the pause, and the next
                    // attempt uses whatever line state it leaves.
                    ReconnectCommLine(rc);

                    retry--;
                    this.StatusNumError++;
                    
                    Thread.Sleep(WaitTimeBeforeInternalRetry);
                }
            }
            while (rc < SDKV9ErrorsM.Success && retry > 0);
            
            // With wait set, the method polls for up to 2000 ms and throws
            // FentevoExceptionCommunication if the controller does not answer. This happens
            // whether or not the write succeeded.
            if (wait)
                WaitForController(2000);
        }
        

        /* --------------------------------------------------------------------------*/
        // Add new offine commands (each includes a configured offline expiration to the end of table
        //  After this command is written you must run CarbonCopy to send to the controller 
        /* ------------------------------------------------------------------------- */
        public void SetOfflineCommands(int systemId, List<PelmeRiaOfflineCommand> offlineCommands, Fentevo.FentevoLib.Utils.OperationProgress.OnProgress callbackOnOperationProgress = null, bool sendTables = false)
        {
            // When sendTables is false, nothing is built or sent and the list is not read.
            if(! sendTables)
                return;

            // The buffer holds one header record plus one record per command, so three commands
            // give a four-record buffer. A null list throws NullReferenceException here.
            byte[] rec = new byte[_Definitions.DefOfflineCommands.GetRecordSize() * (offlineCommands.Count + 1)];
            // Record 0 is the header. The cursor is moved to it, the record is filled with 0xFF,
            // and it gets SystemId; command records start at record 1.
            _Definitions.DefOfflineCommands.FirstRecord();
            _Definitions.DefOfflineCommands.FillRecord(ref rec, 0xFF);
            _Definitions.DefOfflineCommands.SetValue(ref rec, "SystemId", systemId);

            foreach (PelmeRiaOfflineCommand tempV9Rec in offlineCommands)
            {
                // The cursor moves before each command, so the first command lands in record 1 and
                // leaves the header intact. SetValue writes into rec at the current cursor
                // position.
                _Definitions.DefOfflineCommands.NextRecord();
                _Definitions.DefOfflineCommands.SetValue(ref rec, "CommandId", tempV9Rec.CommandId);
                _Definitions.DefOfflineCommands.SetValue(ref rec, "CommandType", tempV9Rec.Type);
                _Definitions.DefOfflineCommands.SetValue(ref rec, "StatusPending", tempV9Rec.StatusPending);
                _Definitions.DefOfflineCommands.SetValue(ref rec, "StatusEnqueued", tempV9Rec.StatusEnqueued);
                // The spare status bytes B2 to B6 are written as zero in every command record.
                _Definitions.DefOfflineCommands.SetValue(ref rec, "StatusFreeB2", 0);
                _Definitions.DefOfflineCommands.SetValue(ref rec, "StatusFreeB3", 0);
                _Definitions.DefOfflineCommands.SetValue(ref rec, "StatusFreeB4", 0);
                _Definitions.DefOfflineCommands.SetValue(ref rec, "StatusFreeB5", 0);
                _Definitions.DefOfflineCommands.SetValue(ref rec, "StatusFreeB6", 0);
                _Definitions.DefOfflineCommands.SetValue(ref rec, "StatusError", tempV9Rec.StatusError);
                _Definitions.DefOfflineCommands.SetValue(ref rec, "CommunicationAddress", tempV9Rec.CommunicationAddress);
                _Definitions.DefOfflineCommands.SetValue(ref rec, "ControllerAddress", tempV9Rec.ControllerAddress);

                // Only these types get extra fields: type 1 gets group and card, types 2 and 3 get
                // the card only, type 4 gets the new system id, and type 5 gets the function
                // number. Any other type keeps just the common fields set above. Card numbers are
                // cast to 32 bits before writing.
                switch (tempV9Rec.Type)
                {
                    case 1:
                        _Definitions.DefOfflineCommands.SetValue(ref rec, "GroupNumber", tempV9Rec.GroupNumber);
                        _Definitions.DefOfflineCommands.SetValue(ref rec, "CardNumber", (uint) tempV9Rec.CardNumber);
                        break;

                    case 4:
                        _Definitions.DefOfflineCommands.SetValue(ref rec, "NewSystemId", tempV9Rec.NewSystemId);
                        break;

                    case 2:
                    case 3:
                        _Definitions.DefOfflineCommands.SetValue(ref rec, "CardNumber", (UInt32) tempV9Rec.CardNumber);
                        break;

                    case 5:
                        _Definitions.DefOfflineCommands.SetValue(ref rec, "FunctionNumber", tempV9Rec.FunctionNumber);
                        break;
                }
            }
            // The table is cleared and then the whole buffer is written from offset 0 in one
            // MemoryWrite. MemoryWrite splits the buffer into packets and throws if a packet keeps
            // failing.
            ClearTable(SDKV9TableM.OfflineCommandsList);
            MemoryWrite(SDKV9TableM.OfflineCommandsList, 0, rec);
        }


        /// <summary>
        /// Set Time intervals
        /// </summary>
        /// <param name="intervals">Interval List</param>
        public void SetTimeIntervals(List<PelmeRiaTimeInterval> intervals)
        {
            // The buffer has count+1 records, and record 0 is reserved. The cursor moves past
            // record 0 before the loop and nothing writes to it, so it keeps the zero bytes of the
            // new array.
            byte[] rec = new byte[_Definitions.DefTimeIntervals.GetRecordSize() * (intervals.Count + 1)];
            _Definitions.DefTimeIntervals.FirstRecord();
            _Definitions.DefTimeIntervals.NextRecord();

            foreach (PelmeRiaTimeInterval interval in intervals)
            {
                UInt16 valFrom, valTo;
                // Validation intervals take their daily start and end times from ValidFrom and
                // ValidTo; the others use From and To. The date range written below always comes
                // from ValidFrom and ValidTo.
                if (interval.isValidationInterval) // validation interval
                {
                    // Times are packed with the hour in the high byte and the minute in the low
                    // byte, so 13:45 becomes 0x0D2D. An end time of exactly midnight (a DateTime
                    // equal to its own Date) is written as 0x1800, hour 24 minute 0, rather than
                    // 0x0000.
                    valFrom = (UInt16)((interval.ValidFrom.Hour << 8) + interval.ValidFrom.Minute);
                    valTo = (UInt16)((interval.ValidTo == interval.ValidTo.Date) ? 0x1800 : (interval.ValidTo.Hour << 8) + interval.ValidTo.Minute);
                }
                else
                {
                    valFrom = (UInt16)((interval.From.Hour << 8) + interval.From.Minute);
                    valTo = (UInt16)((interval.To == interval.To.Date) ? 0x1800 : (interval.To.Hour << 8) + interval.To.Minute);
                }

                // The current record is filled with 0xFF before its fields are set, so any field
                // not set below keeps that fill.
                _Definitions.DefTimeIntervals.FillRecord(ref rec, 0xFF);

                // PackDate receives fentevoNotUsedMinDate for the start and fentevoNotUsedMaxDate
                // for the end as its second argument.
                _Definitions.DefTimeIntervals.SetValue(ref rec, "ValidFrom", PackDate(interval.ValidFrom, fentevoNotUsedMinDate));
                _Definitions.DefTimeIntervals.SetValue(ref rec, "ValidTo", PackDate(interval.ValidTo, fentevoNotUsedMaxDate));
                _Definitions.DefTimeIntervals.SetValue(ref rec, "From", valFrom);
                _Definitions.DefTimeIntervals.SetValue(ref rec, "To", valTo);
                _Definitions.DefTimeIntervals.SetValue(ref rec, "Function", interval.IntervalFunction);
                _Definitions.DefTimeIntervals.SetValue(ref rec, "Monday", interval.Monday);
                _Definitions.DefTimeIntervals.SetValue(ref rec, "Tuesday", interval.Tuesday);
                _Definitions.DefTimeIntervals.SetValue(ref rec, "Wednesday", interval.Wednesday);
                _Definitions.DefTimeIntervals.SetValue(ref rec, "Thursday", interval.Thursday);
                _Definitions.DefTimeIntervals.SetValue(ref rec, "Friday", interval.Friday);
                _Definitions.DefTimeIntervals.SetValue(ref rec, "Saturday", interval.Saturday);
                _Definitions.DefTimeIntervals.SetValue(ref rec, "Sunday", interval.Sunday);
                _Definitions.DefTimeIntervals.SetValue(ref rec, "Holiday", interval.Holiday);
                // SpecialDays and IntervalType are written as zero for every interval.
                _Definitions.DefTimeIntervals.SetValue(ref rec, "SpecialDays", 0);
                _Definitions.DefTimeIntervals.SetValue(ref rec, "IntervalType", 0);
                _Definitions.DefTimeIntervals.SetValue(ref rec, "OutputsOverride", interval.OutputsOverride);
                _Definitions.DefTimeIntervals.SetValue(ref rec, "Button", interval.Button);
                // The cursor advances after each interval so the next one fills the following
                // record.
                _Definitions.DefTimeIntervals.NextRecord();

                // The log always prints From and To, even for validation intervals, whose packed
                // times came from ValidFrom and ValidTo.
                Log(Message.Debug, "Set interval " + interval.Id + " - From: " + interval.From.ToString("HH:mm") + ", To: " + interval.To.ToString("HH:mm") + ", Function: " + interval.Function, "SetTimeIntervals", DeviceId, 10, null);
            }
            // Same clear-then-write order as the offline commands: the table is reset, then the
            // full buffer is written from offset 0.
            ClearTable(SDKV9TableM.TimeZoneData);
            MemoryWrite(SDKV9TableM.TimeZoneData, 0, rec);
        }


        /// <summary>
        /// A Comparison suitable for List.Sort. Null users sort first, then users whose CardID is
        /// empty, then the rest by masked card number. The numeric comparison puts "9" before "10".
        /// A null CardID is not treated as empty: Convert.ToUInt64 turns it into 0. A non-numeric
        /// CardID throws FormatException.
        /// </summary>
        private int CompareUsersByCard(PelmeRiaUser user1, PelmeRiaUser user2)
        {
            if (user1 == null && user2 == null)
                return 0;
            else if(user1 == null)
                return -1;
            else if(user2 == null)
                return 1;
            else if(user1.CardID == "" && user2.CardID == "")
                return 0;                              
            else if(user1.CardID == "") 
                return -1;
            else if(user2.CardID == "")
                return 1;            
            else
            {
                // Both numbers are masked with CardMask before comparing, so two cards that differ
                // only in bits outside the mask compare as equal and return 0.
                UInt64 c1 = Convert.ToUInt64(user1.CardID) & CardMask;
                UInt64 c2 = Convert.ToUInt64(user2.CardID) & CardMask;

               if (c2 > c1)
                {
                    return -1;
                }
                else if(c2 < c1)
                {
                    return 1;
                }
                else
                    return 0;
            }
        }
    

        /// <summary>Set Max Interval</summary>
        /// <param name="max">intervals cound</param>
        private void SetMaxIntervals(int max)
        {
            // Stored value is max+6 in one byte, so max is limited to 249.
            if (max > 249)
            {
                throw new FentevoExceptionBadData("Too many intervals - max is 249, has " + max);
            }

            // Zero is raised to 1 before the offset is added, so 0 and 1 both store 7, while 249
            // stores 255.
            if(max == 0) 
            	max = 1;

            byte[] buf = new byte[1];
            max += 6;    
            buf[0] = (byte) max;
            // The count is written as a single byte into the System table at the TimeRecLng field
            // position.
            MemoryWrite(SDKV9TableM.System, _Definitions.DefSystem.GetAddressOf("TimeRecLng"), buf);
        }

        /// <summary>
        /// Polls until the controller answers with its own address or maxTime milliseconds pass.
        /// Each round reads 9 bytes from offset 0 of the System table. A shorter reply, or a reply
        /// whose address byte differs from _Address, just leads to another round after 100 ms.
        /// </summary>
        private void WaitForController(int maxTime, bool protocolReader = false, byte protocolReaderAddress = 0)
        {
            Log(Message.Debug, "IN ", "WaitForController", DeviceId, 10, null);
            DateTime timoutStart = DateTime.Now;

            while (true)
            {
                int read = _CommunicationLine.ReadTable(_Address, SDKV9TableM.System, 0, 9, 0, _Param);
                if (read == 9)
                {
                    byte[] controllerParameters = _CommunicationLine.GetReplyData(read);

                    // The Address field position must fall within the 9 bytes read above, because
                    // only those are in the reply.
                    int systemNumber = controllerParameters[_DefinitionsV9.DefSystem.GetAddressOf("Address")];
                    if (systemNumber == _Address)
                    {
                        Log(Message.Debug, "Is back after " + DateTime.Now.Subtract(timoutStart).TotalMilliseconds + "ms", "WaitForController", DeviceId, 6, null);
                        return;
                    }
                    else
                        Log(Message.Warning, "Reply from unexpected address: " + systemNumber + ", expected: " + _Address, "WaitForController", DeviceId, 10, null);
                }

                // The timeout is checked only after the pause, so the final round can run past
                // maxTime by one read plus 100 ms before the method throws
                // FentevoExceptionCommunication.
                Thread.Sleep(100);

                if (DateTime.Now.Subtract(timoutStart).TotalMilliseconds > maxTime)
                {
                    Log(Message.Warning, "Gave up after " + (maxTime) + "ms", "WaitForController", DeviceId, 10, null);
                    throw new FentevoExceptionCommunication("WaitForController gave up on controller " + DeviceId + " after " + maxTime + "ms");
                }
            }
        }

        public void ClearTable(SDKV9TableM table)
        {
            // Issues one clear request for the whole table on the controller, with no retry loop.
            _CommunicationLine.ClearTable(_Address, table, _Param);
        }

        public void SetPresentCounter(int count)
        {
            // BitConverter turns the int into four bytes in the machine's byte order, which are
            // written at the PresentCounter field of ApplicationData.
            MemoryWrite(SDKV9TableM.ApplicationData, this._Definitions.DefApplication.GetAddressOf("PresentCounter"), BitConverter.GetBytes(count));
        }
        #endregion

        #region Accessible Methods

        #region Time & Date Methods

        /// <summary>Sets the time on the controller</summary>
        /// <param name="time">The time to set</param>
        public void SetTime(DateTime time, bool protocolReader = false, byte protocolReaderAddress = 0x00)
        {
            // In offline mode the method returns at once, without converting the time or
            // contacting the controller.
            if (this.isOfflineMode)
                return;

            // The shared protocol-reader fields are saved, overridden for this call and restored
            // in finally even when the write throws. Code called from here, such as
            // MemoryPacketRead's error text, sees the override only while this method runs. The
            // catch only rethrows.
            bool _protocolReader_SetTime = _ProtocolReader;
            byte _protocolReaderAddress_SetTime = _ProtocolReaderAddress;
            try
            {
                _ProtocolReader = protocolReader;
                _ProtocolReaderAddress = protocolReaderAddress;

                // TimeZoneInfo.ConvertTime converts from the kind carried by time into the
                // controller's TimeZone; an Unspecified kind is treated as local. The converted
                // fields fill a fresh DefDateTime record.
                DateTime convertedTime = TimeZoneInfo.ConvertTime(time, TimeZone);
                this._Definitions.DefDateTime.NewRecord();
                this._Definitions.DefDateTime.SetValue("Year", convertedTime.Year);
                this._Definitions.DefDateTime.SetValue("Month", convertedTime.Month);
                this._Definitions.DefDateTime.SetValue("Day", convertedTime.Day);
                this._Definitions.DefDateTime.SetValue("Hour", convertedTime.Hour);
                this._Definitions.DefDateTime.SetValue("Minute", convertedTime.Minute);
                this._Definitions.DefDateTime.SetValue("Second", convertedTime.Second);
                // DayOfWeek is passed as the .NET enum, where Sunday is 0 and Saturday is 6.
                this._Definitions.DefDateTime.SetValue("DayOfWeek", convertedTime.DayOfWeek);

                // The whole record is written at offset 0 of TimeCalendar through the chunked,
                // retrying MemoryWrite.
                MemoryWrite(SDKV9TableM.TimeCalendar, 0, this._Definitions.DefDateTime.GetRecord());
            }
            catch
            {
                throw;
            }
            finally
            {
                _ProtocolReader = _protocolReader_SetTime;
                _ProtocolReaderAddress = _protocolReaderAddress_SetTime;
            }
        }

        /// <summary>Gets the time from the controller</summary>
        /// <returns>The controller time</returns>
        public DateTime GetTime(bool protocolReader = false, byte protocolReaderAddress = 0x00)
        {
            FentevoData time = GetTimeValues(protocolReader, protocolReaderAddress);

            // These conversions sit outside the try below, so a non-numeric field throws
            // FormatException to the caller.
            int year = Convert.ToInt32(time.Get("Year"));
            int month = Convert.ToInt32(time.Get("Month"));
            int day = Convert.ToInt32(time.Get("Day"));
            int hour = Convert.ToInt32(time.Get("Hour"));
            int minute = Convert.ToInt32(time.Get("Minute"));
            int second = Convert.ToInt32(time.Get("Second"));

            DateTime newTime;
            // Only an impossible combination, such as month 0 or day 31 in a 30-day month, reaches
            // the catch. It yields a fixed fallback value instead of an exception.
            try { newTime = new DateTime(year, month, day, hour, minute, second); }
            catch { newTime = new DateTime(2000, 1, 1); }

            return newTime;
        }

        /// <summary>
        /// Returns every DefDateTime item as a string keyed by the item's name, read from one
        /// record at offset 0 of TimeCalendar. The protocol-reader override is saved and restored
        /// as in SetTime.
        /// </summary>
        public FentevoData GetTimeValues(bool protocolReader = false, byte protocolReaderAddress = 0)
        {
            FentevoData time = new FentevoData();

            bool _protocolReader_GetTime = _ProtocolReader;
            byte _protocolReaderAddress_GetTime = _ProtocolReaderAddress;
            try
            {
                _ProtocolReader = protocolReader;
                _ProtocolReaderAddress = protocolReaderAddress;

                // Reading uses the default NumInternalRetries, so a packet that keeps failing
                // throws out of this method.
                byte[] rec = MemoryRead(SDKV9TableM.TimeCalendar, 0, _Definitions.DefDateTime.GetRecordSize());

                foreach (KeyValuePair<String, FentevoByteTableItem> tableItem in _Definitions.DefDateTime.GetTableItems())
                {
                    time.Set(tableItem.Key, _Definitions.DefDateTime.GetValueAsString(rec, tableItem.Key));
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                _ProtocolReader = _protocolReader_GetTime;
                _ProtocolReaderAddress = _protocolReaderAddress_GetTime;
            }

            return time;
        }

        #endregion

        #region Memory Methods

        /// <summary>Reads the specified table from the controller</summary>
        /// <param name="table">The table to read</param>
        /// <param name="offset">The read address</param>
        /// <param name="length">The length to read</param>
        /// <param name="callbackOnOperationProgress">callback Function for async operation</param>
        /// <returns>A byte array with the read bytes</returns>
        public byte[] MemoryRead(SDKV9TableM table, int offset, int length, Fentevo.FentevoLib.Utils.OperationProgress.OnProgress callbackOnOperationProgress = null, Fentevo.FentevoLib.Utils.OperationProgress progress = null)
        {
            // Uses NumInternalRetries as the retry count.
            return MemoryRead(table, offset, length, NumInternalRetries, null, null);
        }

        public override byte[] MemoryRead(SDKV9TableM table, int offset, int length, int retry,
                                      Fentevo.FentevoLib.Utils.OperationProgress.OnProgress callbackOnOperationProgress = null, Fentevo.FentevoLib.Utils.OperationProgress progress = null)
        {
            // Uses CommunicationTimeout as the timeout.
            return MemoryRead(table, offset, length, retry, CommunicationTimeout, null, null);
        }

        public byte[] MemoryRead(SDKV9TableM table, int offset, int length, int retry, int timeout,
                                      Fentevo.FentevoLib.Utils.OperationProgress.OnProgress callbackOnOperationProgress = null, Fentevo.FentevoLib.Utils.OperationProgress progress = null)
        {
            Log(Message.Debug, "MemoryRead IN table:" + table + " offset:" + offset + " length:" + length, "MemoryRead", DeviceId, 10, null);

            MemoryStream stream = new MemoryStream();
            byte[] chunkBytes;
            // The chunk size is the smaller of length and MAX_PACKET_LEN. With a limit of 100 and
            // length 250, two 100-byte chunks are read at offset and offset+100, then the
            // remaining 50 at offset+200. A length of 0 makes the chunk size 0, and the division
            // throws DivideByZeroException.
            int chunkBytesCount = length > MAX_PACKET_LEN ? MAX_PACKET_LEN : length;
            int chunksToRead = (length / chunkBytesCount);

            if (progress == null) progress = new Fentevo.FentevoLib.Utils.OperationProgress();
            for (int chunk = 0; chunk < chunksToRead; chunk++)
            {
                chunkBytes = MemoryPacketRead(table, offset + (chunk * chunkBytesCount), chunkBytesCount, retry, CommunicationTimeout, 0);
                stream.Write(chunkBytes, 0, chunkBytes.Length);
                if (callbackOnOperationProgress != null)
                {
                    // Progress comes from the chunk index before it is incremented. With four full
                    // chunks the callback sees 0, 25, 50 and 75, and 100 is reported only after
                    // the remainder is read.
                    progress.Progress = (int)((float)chunk / (float)chunksToRead * 100.0f);
                    callbackOnOperationProgress(progress);
                }
            }

            if (length % chunkBytesCount > 0)
            {
                chunkBytes = MemoryPacketRead(table, offset + (chunksToRead * chunkBytesCount), length % chunkBytesCount, retry, CommunicationTimeout, 0);
                stream.Write(chunkBytes, 0, chunkBytes.Length);
            }
            progress.Progress = 100;
            // ExitCode is 0 when the collected bytes equal length and -1 otherwise.
            progress.ExitCode = (stream.Length == length) ? 0 : -1;
            if (callbackOnOperationProgress != null)
                callbackOnOperationProgress(progress);

            return stream.ToArray();

        }

        /// <summary>
        /// Mandaged read table
        /// </summary>
        /// <param name="table">The table we want to read</param>
        /// <param name="offset">The address inside the table</param>
        /// <param name="length">The length to read</param>
        /// <param name="retry">The number of retrys</param>
        public byte[] MemoryPacketRead(SDKV9TableM table, int offset, int length, int retry, int timeout, ushort atr = 0)
        {
            // Reads one packet with up to retry+1 attempts, since the loop runs from 0 to retry
            // inclusive; retry 2 makes three reads. An attempt counts only if the line returns
            // exactly length bytes, so a short reply is handled like an error. rep stays null
            // until an attempt succeeds, and that decides whether the method throws below.
            byte[] rep = null;
            // Lengths above MAX_PACKET_LEN are rejected before any I/O; MemoryRead splits larger
            // requests into packets first.
            if (length > MAX_PACKET_LEN)
                throw new FentevoExceptionCommunication("MemoryPacketRead:  Requested length > MAX_PACKET_LEN");
            int rc = SDKV9ErrorsM.UnknownError;
            for (int loop = 0; loop <= retry; loop++)
            {

                // The access key is recalculated on every attempt from the current clock. It is
                // nonzero only for CardsData and SpecialPrivileges.
                rc = _CommunicationLine.ReadTable(_Address, table, (uint)offset, (uint)length, atr, _Param, CalcTableAccessKey(table));

                if ((rc >= SDKV9ErrorsM.Success) && (rc == length))
                {
                    rep = _CommunicationLine.GetReplyData(rc);
                    StatusNumOK++;

                    break;
                }
                else
                {
                    StatusNumError++;
                    Log(Message.Warning, "Read error: expected " + length + " got " + rc + " retry count " + (retry - loop) + " address:" + _Address, "MemoryPacketRead", DeviceId, 10, null);


                    ReconnectCommLine(rc);

                    Thread.Sleep(WaitTimeBeforeInternalRetry);
                }
            }

            if (rep == null)
            {
                // The error text names the protocol reader when _ProtocolReader is set, which the
                // methods that override it arrange for the duration of their call.
                if (_ProtocolReader)
                {
                    throw new FentevoExceptionCommunication("Could not communicate with protocol reader on address: " + _Address);
                }
                else
                    throw new FentevoExceptionCommunication("MemoryPacketRead: ReadTable returned " + rc);
            }
            else
                return rep;
        }

        /// <summary>Writes to the specified controller's table</summary>
        /// <param name="table">The table to write</param>
        /// <param name="memory">The data to write</param>
        /// <param name="offset">The write address</param>
        public override void MemoryWrite(SDKV9TableM table, int offset, byte[] memory, int chunkSize = 0, Fentevo.FentevoLib.Utils.OperationProgress.OnProgress callbackOnOperationProgress = null, Fentevo.FentevoLib.Utils.OperationProgress progress = null)
        {
            Log(Message.Debug, "MemoryWrite IN table:" + table + " offset:" + offset + " length:" + memory.Length, "MemoryRead", DeviceId, 10, null);

            byte[] memoryPack;

            // When chunkSize is positive, the packet length becomes the largest multiple of
            // chunkSize not above MAX_PACKET_LEN, so records of chunkSize bytes never straddle two
            // packets. With a limit of 100 and chunkSize 12, packets are 96 bytes. A chunkSize
            // above the limit throws a plain Exception.
            int chuckLen = MAX_PACKET_LEN;
            if (chunkSize > 0)
            {
                if (chunkSize > MAX_PACKET_LEN)
                {
                    Log(Message.Error, "MemoryWrite failed, chunkSize > MAX_PACKET_LEN");
                    throw new Exception("MemoryWrite failed, chunkSize > MAX_PACKET_LEN");
                }
                chuckLen = MAX_PACKET_LEN / chunkSize * chunkSize;
            }

            if (progress == null) progress = new Fentevo.FentevoLib.Utils.OperationProgress();

            // The first character of the Model setting, upper-cased, decides whether to pause: '2'
            // or '4' adds 50 ms after each full packet.
            char controllerType = GetSettingValue("Model").ToUpper()[0];
            bool isMuliBuffers = (controllerType == '2' || controllerType == '4') ? true : false;

            // memory.Length divided by the packet length gives the number of full packets, and the
            // remainder goes out last. Empty input writes nothing, yet a supplied callback still
            // receives 100 with ExitCode 0.
            int chucks = (memory.Length / chuckLen);
            uint realAddress = 0;
            realAddress = Convert.ToUInt32(offset);

            for (int chuck = 0; chuck < chucks; chuck++)
            {
                memoryPack = FentevoByteTable.GetSubArray(memory, (chuck * chuckLen), chuckLen);

                // Each packet gets 5 tries; when they run out MemoryPacketWrite throws.
                MemoryPacketWrite(table, Convert.ToUInt32(offset + (chuck * chuckLen)), memoryPack, 5, 0);

                if (callbackOnOperationProgress != null)
                {
                    // Progress is computed from the packet index before increment, so with four
                    // packets the callback sees 0, 25, 50 and 75.
                    progress.Progress = (int)((float)chuck / (float)chucks * 100.0f);
                    callbackOnOperationProgress(progress);
                }

                if (isMuliBuffers)
                    System.Threading.Thread.Sleep(50);   //NOTICE: workaround for controllers with multiple read buffers
            }

            if (memory.Length % chuckLen > 0)
            {
                memoryPack = FentevoByteTable.GetSubArray(memory, (chucks * chuckLen), memory.Length % chuckLen);

                // The final partial packet gets the same five tries, but no progress update and no
                // pause.
                MemoryPacketWrite(table, Convert.ToUInt32(offset + (chucks * chuckLen)), memoryPack, 5, 0);
            }

            // ExitCode is always 0 here, because any packet that keeps failing has already thrown
            // from MemoryPacketWrite.
            if (callbackOnOperationProgress != null)
            {
                progress.Progress = 100;
                progress.ExitCode = 0;
                callbackOnOperationProgress(progress);
            }
        }

        /// <summary>
        /// Write Table w/ retry
        /// </summary> 
        /// <param name="table">The table to write</param>
        /// <param name="memory">The data to write</param>
        /// <param name="offset">The write address</param>
        /// <param name="retry">The retry count</param>
        public void MemoryPacketWrite(SDKV9TableM table, uint offset, byte[] memory, int retry, ushort atr = 0)
        {
            // retry counts total attempts: 5 allows up to five writes, and 0 or 1 allows exactly
            // one. Unlike MemoryPacketReWrite, a failure on the last attempt throws
            // FentevoExceptionCommunication.
            int rc = SDKV9ErrorsM.UnknownError;
            do
            {
                // The table access key is recomputed on every attempt, because it depends on the
                // current time.
                rc = _CommunicationLine.WriteTable(_Address, table, offset, (uint)memory.Length, memory, atr, _Param, CalcTableAccessKey(table));

                if (rc < SDKV9ErrorsM.Success)
                {
                    Log(Message.Debug, "Retry WriteTable: Status=" + rc + " retry count " + retry + " address:" + _Address, "MemoryPacketWrite", DeviceId, 10, null);
                    ReconnectCommLine(rc);

                    retry--;
                    this.StatusNumError++;

                    Thread.Sleep(WaitTimeBeforeInternalRetry);
                }
                else
                {
                    this.StatusNumOK++;
                }
            }
            while (rc < SDKV9ErrorsM.Success && retry > 0);

            if (rc < SDKV9ErrorsM.Success)
                throw new FentevoExceptionCommunication("MemoryPacketWrite: WriteTable returned " + rc);
        }

        // calculate special access key, needed when writing to cards and spd tables
        private uint CalcTableAccessKey(SDKV9TableM table)
        {
            // Tables other than CardsData and SpecialPrivileges get key 0. For those two, the key
            // comes from the local clock: the high 16 bits are the table value times the current
            // second plus the year. Then minute times day times the table value is added to the
            // whole key. Because the inputs change every second, two calls a moment apart can give
            // different keys.
            uint key = 0;

            if (table == SDKV9TableM.CardsData || table == SDKV9TableM.SpecialPrivileges)
            {
                key = 0xFFFFFFFE;
                DateTime date = DateTime.Now;
                key = (uint)(  ((int)table * date.Second + date.Year)   );
                // The shift keeps only the low 16 bits of the first term in the upper half of the
                // key. The added product can carry into that upper half when it exceeds 65535.
                key <<= 16;
                key += (uint)(date.Minute * date.Day * (int)table);
            }
            return key;
        }

        /// <summary>
        /// WriteTable texts 
        /// </summary>
        /// <param name="texts">The texts to write</param>
        public void WriteTexts(List<string> texts, Fentevo.FentevoLib.Utils.OperationProgress.OnProgress callbackOnOperationProgress = null, bool sendTables = false)
        {
            // Each text is encoded with FentevoUnicodeEncoding with a NUL terminator appended, and
            // the results are joined in list order. There is no padding, so each text starts right
            // after the previous terminator.
            FentevoUnicodeEncoding unicode = new FentevoUnicodeEncoding();

            byte[] memory = texts.SelectMany(t => unicode.GetBytes(t + "\0")).ToArray();

            // The table is cleared first, then the joined bytes are written from offset 0.
            ClearTable(SDKV9TableM.TextTable);
            MemoryWrite(SDKV9TableM.TextTable, 0, memory);

            if (callbackOnOperationProgress != null)
            {
                Fentevo.FentevoLib.Utils.OperationProgress progress = new Fentevo.FentevoLib.Utils.OperationProgress();
                if (sendTables)
                {
                    // In sendTables mode the callback receives 16 (1000 / 62 in integer division)
                    // together with the message key, after the write has finished.
                    progress.Progress = 1000 / 62;
                    progress.ProgressMessages = new List<string>();
                    progress.ProgressMessages.Add("csm_writte_text_on_controller");
                    callbackOnOperationProgress(progress);
                }
                else
                {
                    progress.Progress = 100;
                    progress.ExitCode = 0;
                }
            }
        }
        #endregion

        #region Display Methods

        /// <summary>
        /// Display a text message on controller screen
        /// </summary>
        /// <param name="displayData"></param>
        public void DisplayText(FentevoDisplayText displayData)
        {
            // Builds one screen-text record: written to the screen at position 0,0 with clearing
            // on, shown for Duration seconds, in colour 0, with buzzer timing. Casting Duration
            // and the buzzer values to byte keeps only their low 8 bits.
            _Definitions.DefScreenText.NewRecord();
            _Definitions.DefScreenText.SetValue("Seconds", (byte)displayData.Duration);
            _Definitions.DefScreenText.SetValue("WriteToScreen", 1);
            _Definitions.DefScreenText.SetValue("PosX", 0);
            _Definitions.DefScreenText.SetValue("PosY", 0);
            _Definitions.DefScreenText.SetValue("Clear", 1);
            _Definitions.DefScreenText.SetValue("BuzzerPulse", (byte)displayData.BuzzerPulse);
            _Definitions.DefScreenText.SetValue("BuzzerPause", (byte)displayData.BuzzerPause);
            _Definitions.DefScreenText.SetValue("BuzzerRepeat", (byte)displayData.BuzzerRepeat);
            _Definitions.DefScreenText.SetValue("Color", 0x00);
            // Unicode text is used only when the setting comes back as exactly the lowercase
            // string "true"; the comparison is case-sensitive.
            bool useUnicode = InitSettings.Get("EnableUnicode", true) == "true";
            byte[] data = displayData.GetBytes(connectedControllerDescriptor, useUnicode, CommunicationProtocol.V9);
            _Definitions.DefScreenText.SetValue("Text", data);

            byte[] dis = _Definitions.DefScreenText.GetRecord();

            // A record longer than one packet is sent in two writes. The bytes past MAX_PACKET_LEN
            // go first, at that offset, and the first MAX_PACKET_LEN bytes go last, at offset 0.
            // With a limit of 100 and a 130-byte record, bytes 100 to 129 are written before bytes
            // 0 to 99.
            if (dis.Length > MAX_PACKET_LEN)
            {
                byte[] tableB = new byte[dis.Length - MAX_PACKET_LEN];
                Array.Copy(dis, MAX_PACKET_LEN, tableB, 0, dis.Length - MAX_PACKET_LEN);
                MemoryWrite(SDKV9TableM.ScreenText2, MAX_PACKET_LEN, tableB);

                tableB = new byte[MAX_PACKET_LEN];
                Array.Copy(dis, 0, tableB, 0, MAX_PACKET_LEN);
                MemoryWrite(SDKV9TableM.ScreenText2, 0, tableB);
            }
            else
                MemoryWrite(SDKV9TableM.ScreenText2, 0, dis);
        }

        #endregion

        #region Functions Methods

        /// <summary>
        /// Executes a function...
        /// </summary>
        /// <param name="reader">The reader to execute the function to</param>
        /// <param name="function">The function</param>
        public void ExecuteFunction(byte reader, SDKV9FunctionsM function)
        {
            Log(Message.Debug, " FentevoV9Controller ExecuteFunction " + function + " IN  ", "ExecuteFunction", DeviceId, 10, null);

            // Sends the function straight to the line: no retry loop, no protocol-reader override
            // and no software event.
            _CommunicationLine.ExecuteFunction(_Address, reader, function, _Param);

            Log(Message.Debug, " FentevoV9Controller ExecuteFunction " + function + " OUT  ", "ExecuteFunction", DeviceId, 10, null);

        }

        /// <summary>
        /// Reader is required. When Macro is present it takes precedence over Function, and the
        /// macro number is shifted by 64, so macro 3 sends function 67. After the send, manual door
        /// functions are recorded as software events.
        /// </summary>
        public void ExecuteFunction(FentevoData functionData, bool protocolReader = false, byte protocolReaderAddress = 0)
        {
            bool _protocolReader_ExecuteFunction = _ProtocolReader;
            byte _protocolReaderAddress_ExecuteFunction = _ProtocolReaderAddress;
            try
            {
                _ProtocolReader = protocolReader;
                _ProtocolReaderAddress = protocolReaderAddress;

                byte function = 0;
                byte reader = Convert.ToByte(functionData.Get("Reader"));

                if (functionData.ContainsKey("Macro"))
                {
                    // The sum is cast back to a byte, so a Macro value above 191 wraps around: 200
                    // becomes 8.
                    function = (byte)(Convert.ToByte(functionData.Get("Macro")) + 64);
                    ExecuteFunction(reader, (SDKV9FunctionsM)function);
                }
                else
                {
                    function = Convert.ToByte(functionData.Get("Function"));
                    ExecuteFunction(reader, (SDKV9FunctionsM)function);
                }

                byte eventCode = 0;

                // Only these seven functions give an event code. Any other function leaves it at
                // 0, and no software event is added. A macro whose shifted code equals one of
                // these values also produces the event.
                switch (function)
                {
                    case (byte)SDKV9FunctionsM.Open:
                        eventCode = SW_EVENT_MANUAL_OPEN;
                        break;
                    case (byte)SDKV9FunctionsM.Unlock:
                        eventCode = SW_EVENT_MANUAL_UNLOCK;
                        break;
                    case (byte)SDKV9FunctionsM.Lock:
                        eventCode = SW_EVENT_MANUAL_LOCK;
                        break;
                    case (byte)SDKV9FunctionsM.Toggle:
                        eventCode = SW_EVENT_MANUAL_TOGGLE;
                        break;
                    case (byte)SDKV9FunctionsM.Enable:
                        eventCode = SW_EVENT_MANUAL_ENABLE;
                        break;
                    case (byte)SDKV9FunctionsM.Disable:
                        eventCode = SW_EVENT_MANUAL_DISABLE;
                        break;
                    case (byte)SDKV9FunctionsM.Unblock:
                        eventCode = SW_EVENT_MANUAL_UNBLOCK;
                        break;
                }

                if (eventCode != 0)
                    this.SoftwareEvents.Add(GenerateSoftwareEvent(Id, Convert.ToByte(functionData.Get("Reader")), eventCode, "0", 0));
            }
            catch
            {
                throw;
            }
            finally
            {
                _ProtocolReader = _protocolReader_ExecuteFunction;
                _ProtocolReaderAddress = _protocolReaderAddress_ExecuteFunction;
            }
        }

        #endregion

        #region GroupsAndCards Methods

        #region Cards Methods

        /// <summary> Writes data to the controller till success or retries exceeded </summary>
        /// <param name="address">The write address</param>
        /// <param name="memory">The data to write</param>
        /// <param name="retry">The retry count</param>
        public override void MemoryCardWrite(int address, byte[] memory, int retry, bool writeBack, bool wait)
        {
            // Card records go to the CardList table, with address used as the table offset,
            // through the rewrite path. Failures there are retried and counted but not thrown.
            MemoryPacketReWrite(SDKV9TableM.CardList, Convert.ToUInt32(address), memory, retry, writeBack, wait);
        }

        public void SetCardValidDate(string card, DateTime date)
        {
            int offset;
            byte[] memory;
            UInt16? group;
            byte? apbStatus;
            // GetUser finds the user record for the card. When the card is absent, a warning is
            // logged and a plain Exception is thrown.
            if (!GetUser(card, out offset, out memory, out group, out apbStatus))
            {
                var message = "User card " + card + " is missing.";
                Log(Message.WRN1, message, "SetCardValidDate", DeviceId);
                throw new Exception(message);
            }
            // The found record is written back at the same offset with only validTo changed by
            // this call.
            SetUser(offset, memory, true, true, false, validTo: date);
        }

        #endregion


        #endregion

        #endregion

        /// <summary>
        /// Adds a packed event time to whatever date holds. Bits 15 to 11 of timeUpper hold the
        /// hour, bits 10 to 5 the minute, and bits 4 to 0 the seconds halved. The top bit of
        /// secondLower supplies the lowest second bit.
        /// </summary>
        public void V9UnPackEventTime(ref System.DateTime date, UInt16 timeUpper, Byte secondLower)
        {
            int hour = (timeUpper & 0xF800) >> 0x0B;
            int minute = (timeUpper & 0x07E0) >> 0x05;
            // Worked example: timeUpper 0x6A36 with secondLower 0x80. The hour is 0x6800 >> 11 =
            // 13 and the minute is 0x220 >> 5 = 17. The second is 0x16 << 1 = 44, plus 1 from the
            // top bit of secondLower, giving 13:17:45.
            int second = ((timeUpper & 0x0001F) << 0x01) + (secondLower >> 0x07);
            try
            {
                date = date.AddHours(hour);
                date = date.AddMinutes(minute);
                date = date.AddSeconds(second);
                // Only month, day, minute and second are tested. Any hour on the first of January
                // at minute 0 and second 0 is replaced by the host's current local time.
                if ((((date.Month == 1) && (date.Day == 1)) && (date.Minute == 0)) && (date.Second == 0))
                {
                    Log(Message.Info, "Setting time on SpiderV9 event  ", "V9UnPackEventTime", DeviceId, 10, null);
                    date = System.DateTime.Now;
                }
            }
            catch (Exception err)
            {
                Log(Message.Error, "Event unpack time exception: " + err.Message+ " Time " + date.Year + " " + date.Month + " " + date.Day + " " + hour + " " + minute + " " + second, "V9UnPackEventTime", DeviceId, 10, null);
                // An addition that would leave DateTime's range throws
                // ArgumentOutOfRangeException. The raw fields are then logged and date becomes
                // DateTime.MinValue.
                date = DateTime.MinValue;
            }
        }
        

    }

}
