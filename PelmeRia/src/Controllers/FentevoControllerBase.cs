/*
 * Shared base for controller drivers. It turns web-style key/value setup data into binary V9
 * settings images, reads and edits user, fingerprint, network and MAC records, and derives feature
 * flags from the firmware version. Every read and write of controller memory goes through the
 * abstract MemoryRead, MemoryWrite, MemoryPacketReWrite, MemoryCardWrite, FindCard and CarbonCopy
 * members at the end, which each derived driver implements. SetConnectedControllerVersion sets the
 * stored version and the write-back, carbon-copy and direct-write flags. SetUser uses those flags
 * to choose how user records are written and committed, and PrepareV9Settings uses the version for
 * keypad translation; until it runs, all three flags stay true. Fingerprint work is a handshake on
 * one status record: the driver writes request bits, then polls every 100 ms until the controller
 * clears them, raises the error bit, or 25 seconds pass.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Ports;
using System.Threading;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;


using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Locale;
using Fentevo.FentevoLib.Utils;
using PelmeRia.Controllers.V7;
using PelmeRia.Controllers.V9;
using System.Net;

namespace PelmeRia.Controllers
{
    public abstract class FentevoControllerBase : CommonControllerBase
    {
        protected FentevoData LastSetupSettings;

        /// <summary>
        /// Size of the template area. ReadFingerTemplate reads exactly this many bytes once the
        /// controller finishes a ReadTemplate request, and returns them Base64-encoded.
        /// </summary>
        private const int RexF_TemplateLength = 1024;
        /// <summary>
        /// Fallback raw image geometry that EnrollFinger uses when the controller reports template
        /// type None. 152 * 200 = 30400 pixels at four 2-bit pixels per byte needs 7600 bytes,
        /// which is the 760 * 10 length below. The image starts one byte into the finger image
        /// table.
        /// </summary>
        private const int RexF_ImageWidth = 152;
        private const int RexF_ImageHeight = 200;
        private const int RexF_ImageOffset = 1;
        private const int RexF_ImageLength = 760 * 10;
        /// <summary>
        /// Pause in milliseconds between polls of the finger status record, used by every
        /// fingerprint wait loop.
        /// </summary>
        private const int RexF_waitTime = 100;
        /// <summary>
        /// Limit in milliseconds for each separate wait phase. EnrollFinger starts a fresh
        /// stopwatch for each of its three phases, so a full enrollment can wait up to three times
        /// 25 seconds.
        /// </summary>
        private const int RexF_EndOperationTime = 1000 * 25;

        /// <summary>
        /// Bits of the 32-bit FingerStatus field. The driver sets request bits (ReadTemplate,
        /// WriteTemplate, EnrollFinger, DeleteFinger, GetNewImage, VerifyFinger), and the
        /// controller clears each one when that step ends. In this class FingerPresent and
        /// FingerError are only read, never set by the driver.
        /// </summary>
        private enum RexF_SettingFlags : ushort {
            ReadTemplate = 0x0001,
            WriteTemplate = 0x0002,
            EnrollFinger = 0x0004,
            FingerPresent = 0x0008,
            DeleteFinger = 0x0010,
            GetNewImage = 0x0020,
            GetLastImage = 0x0040,
            VerifyFinger = 0x0080,
            FingerError = 0x8000
        }

        /// <summary>
        /// Created on first use by Log rather than at construction, so a driver that never logs
        /// never asks the factory for a logger.
        /// </summary>
        private Fentevo.FentevoLib.Logger.IMessageLog logger = null;
        /// <summary>
        /// Prefixes each message with "Device: " and the device id. dbgLevel defaults to 10; the
        /// fingerprint paths pass 8, and the enrollment image failure passes 3.
        /// </summary>
        private void Log(Message msgLevel, string msg, string function, string device, int dbgLevel = 10, Exception e = null)
        {
            if (logger == null)
                logger = MessageLogFactory.GetMessageLogger();
            logger.LogMessage(msgLevel, "Device: " + device + " " + msg, "", function, e, dbgLevel);
        }
        

        /// <summary>
        /// Record layouts for users, master cards, network and MAC data. The V9 user layout also
        /// serves v7Legacy devices, and the V7 user layout serves all other devices in GetUser and
        /// SetUser.
        /// </summary>
        protected FentevoV7Definitions _DefinitionsV7 = new FentevoV7Definitions();
        protected FentevoV9Definitions _DefinitionsV9 = new FentevoV9Definitions();

        /// <summary>
        /// Protocol reader target. The network and MAC methods swap it in for their table access
        /// and restore the previous values in finally, even when a read or write throws.
        /// </summary>
        protected bool _ProtocolReader = false;
        protected byte _ProtocolReaderAddress = 0;
        /// <summary>
        /// Firmware feature flags. They start true and are overwritten as a set by
        /// SetConnectedControllerVersion. SetUser reads all three to pick between card write and
        /// table write, and to decide whether a carbon copy follows.
        /// </summary>
        protected bool connectedControllerWriteBack = true;
        protected bool connectedControllerCarbonCopy = true;
        protected bool connectedControllerDirectWriteCard = true;

        /// <summary>
        /// Packed dates that SetUser passes to PackDate as defaults, so a valid-from or valid-to
        /// that is DateTime.MinValue or before 2001 is stored as these bounds instead.
        /// </summary>
        protected UInt16 fentevoNotUsedMinDate = 33;
        protected UInt16 fentevoNotUsedMaxDate = 51233;
        /// <summary>
        /// Byte length of a V7 user record as read by GetUser. CopyUserAccess throws at once when
        /// it is below 11.
        /// </summary>
        protected byte UserLength = 11; //Def.RecordSizeUser

        /// <summary>
        /// GetUser ANDs the parsed card number with this mask before comparing it with the stored
        /// value. With 0xffffff, card 16777217 (0x1000001) is compared as 1, so only the low 24
        /// bits count.
        /// </summary>
        protected UInt32 CardMask = 0xffffff; //xffffff for Protocol 7, 0xffffffff for Protocol V9

        /// <summary>
        /// Layout of the finger status record shared by all fingerprint methods. Its fields are
        /// registered in the constructor.
        /// </summary>
        private FentevoByteTable DefFingerStatus = new FentevoByteTable(true);

        /// <summary>
        /// Registers the finger status layout. FingerStatus and FingerRecordNumber are 4-byte
        /// values at offsets 0 and 4, then come 2-byte error, firmware and image fields, single
        /// bytes for color depth, quality and template type, a 2-byte image length at 24, and 38
        /// spare bytes from 26, so the fields span bytes 0 to 63. The 8-byte request buffers in the
        /// fingerprint methods reach only status and record number; the 10-byte clear in
        /// EnrollFinger also covers FingerErrorCode.
        /// </summary>
        public FentevoControllerBase(int id) : base(id)
        {
            DefFingerStatus.Add("FingerStatus", new FentevoByteTableItem(0, "long", 4));
            DefFingerStatus.Add("FingerRecordNumber", new FentevoByteTableItem(4, "long", 4));
            DefFingerStatus.Add("FingerErrorCode", new FentevoByteTableItem(8, "word", 2));
            DefFingerStatus.Add("FingerFW", new FentevoByteTableItem(10, "word", 2));
            DefFingerStatus.Add("FingerFA", new FentevoByteTableItem(12, "word", 2));
            DefFingerStatus.Add("FingerFS", new FentevoByteTableItem(14, "word", 2));
            DefFingerStatus.Add("FingerImageWidth", new FentevoByteTableItem(16, "word", 2));
            DefFingerStatus.Add("FingerImageHeight", new FentevoByteTableItem(18, "word", 2));
            DefFingerStatus.Add("FingerImageColorDepth", new FentevoByteTableItem(20, "byte", 1));
            DefFingerStatus.Add("FingerEnrollQuality", new FentevoByteTableItem(21, "byte", 1));
            DefFingerStatus.Add("FingerTemplateType", new FentevoByteTableItem(22, "byte", 1));
            DefFingerStatus.Add("FingerFree1", new FentevoByteTableItem(23, "byte", 1));
            DefFingerStatus.Add("FingerImageLength", new FentevoByteTableItem(24, "word", 2));
            DefFingerStatus.Add("FingerFree2", new FentevoByteTableItem(26, "byte", 38));
        }

        protected void SetConnectedControllerVersion(int major, int minor, int build, string protocol)
        {
            var method = "SetConnectedControllerVersion";

            // Encodes the version as major*10000 + minor*100 + build, so 9.6.13 becomes 90613 and
            // 7.1.0 becomes 70100. Comparisons stay in version order only while minor and build
            // are below 100.
            this.connectedControllerVersion = major * 10000 + minor * 100 + build;
            // The version bands below are disjoint and together cover every integer, so exactly
            // one block sets the three flags. Below 61300, and from 70000 to 70099, the controller
            // gets neither carbon copy nor direct card write.
            if ( (connectedControllerVersion < 61300)
                  || (connectedControllerVersion >= 70000 && connectedControllerVersion < 70100))
            {
                Log(Message.NFO3, "Controller Version = " + connectedControllerVersion + " no CARBON COPY, no direct WRITE CARD", method, DeviceId);
                this.connectedControllerWriteBack = false;
                this.connectedControllerCarbonCopy = false;
                this.connectedControllerDirectWriteCard = false;
            }
            // 61300-61399 and 70100-70199: carbon copy, but user records still go through a table
            // write.
            if ((connectedControllerVersion >= 61300 && connectedControllerVersion < 61400)
                  || (connectedControllerVersion >= 70100 && connectedControllerVersion < 70200))
            {
                Log(Message.NFO3, "Controller Version = " + connectedControllerVersion + " with CARBON COPY, no direct WRITE CARD", method, DeviceId);
                this.connectedControllerWriteBack = false;
                this.connectedControllerCarbonCopy = true;
                this.connectedControllerDirectWriteCard = false;
            }
            // 61400-69999 and 70200-90399: carbon copy and direct card write, still without
            // write-back.
            if ((connectedControllerVersion >= 61400 && connectedControllerVersion < 70000)
                  || (connectedControllerVersion >= 70200 && connectedControllerVersion < 90400))
            {
                Log(Message.NFO3, "Controller Version = " + connectedControllerVersion + " with CARBON COPY, with direct WRITE CARD", method, DeviceId);
                this.connectedControllerWriteBack = false;
                this.connectedControllerCarbonCopy = true;
                this.connectedControllerDirectWriteCard = true;
            }
            // 90400-90499 keeps direct card write but turns carbon copy off for every protocol.
            if(connectedControllerVersion >= 90400 && connectedControllerVersion < 90500)
            {
                Log(Message.NFO3, "Controller Version = " + connectedControllerVersion + " no CARBON COPY, with direct WRITE CARD", method, DeviceId);
                this.connectedControllerWriteBack = false;
                this.connectedControllerCarbonCopy = false;
                this.connectedControllerDirectWriteCard = true;
            }
            // From 90500, carbon copy depends on the protocol string. Only the exact text "V9"
            // keeps it; any other value, including null or "v9", takes the else branch.
            if (connectedControllerVersion >= 90500 && connectedControllerVersion < 90613)
            {
                if(protocol == "V9")
                {
                    Log(Message.NFO3, "Controller Version = " + connectedControllerVersion + " with CARBON COPY, with direct WRITE CARD", method, DeviceId);
                    this.connectedControllerWriteBack = false;
                    this.connectedControllerCarbonCopy = true;
                    this.connectedControllerDirectWriteCard = true;
                }
                else
                {
                    Log(Message.NFO3, "Controller Version = " + connectedControllerVersion + " no CARBON COPY, with direct WRITE CARD", method, DeviceId);
                    this.connectedControllerWriteBack = false;
                    this.connectedControllerCarbonCopy = false;
                    this.connectedControllerDirectWriteCard = true;
                }
            }
            // 90613-90726 is the first band with write-back on. Carbon copy again follows the
            // exact "V9" check.
            if (connectedControllerVersion >= 90613 && connectedControllerVersion < 90727)
            {
                if (protocol == "V9")
                {
                    Log(Message.NFO3, "Controller Version = " + connectedControllerVersion + " with CARBON COPY, with direct WRITE CARD", method, DeviceId);
                    this.connectedControllerWriteBack = true;
                    this.connectedControllerCarbonCopy = true;
                    this.connectedControllerDirectWriteCard = true;
                }
                else
                {
                    Log(Message.NFO3, "Controller Version = " + connectedControllerVersion + " no CARBON COPY, with direct WRITE CARD", method, DeviceId);
                    this.connectedControllerWriteBack = true;
                    this.connectedControllerCarbonCopy = false;
                    this.connectedControllerDirectWriteCard = true;
                }
            }
            // From 90727 up the protocol no longer matters: write-back and direct card write on,
            // carbon copy off.
            if (connectedControllerVersion >= 90727)
            {
                Log(Message.NFO3, "Controller Version = " + connectedControllerVersion + " no CARBON COPY, with direct WRITE CARD", method, DeviceId);
                this.connectedControllerWriteBack = true;
                this.connectedControllerCarbonCopy = false;
                this.connectedControllerDirectWriteCard = true;
            }
        }

        /// <summary>
        /// Fills the first ten bytes of the inherited name buffer. Three bytes come from cn_name,
        /// then the six single-byte attributes in argument order, and a fixed 0x20 goes in the last
        /// slot. cn_name needs at least three bytes, or indexing throws IndexOutOfRangeException.
        /// </summary>
        protected void SetConnectedControllerCommercialName(byte[] cn_name, byte cn_communication, byte cn_case, byte cn_outputs, byte cn_family, byte cn_subtype, byte cn_card)
        {
            this.connectedControllerCommercialNameData[0] = cn_name[0];
            this.connectedControllerCommercialNameData[1] = cn_name[1];
            this.connectedControllerCommercialNameData[2] = cn_name[2];
            this.connectedControllerCommercialNameData[3] = cn_communication;
            this.connectedControllerCommercialNameData[4] = cn_case;
            this.connectedControllerCommercialNameData[5] = cn_outputs;
            this.connectedControllerCommercialNameData[6] = cn_family;
            this.connectedControllerCommercialNameData[7] = cn_subtype;
            this.connectedControllerCommercialNameData[8] = cn_card;
            this.connectedControllerCommercialNameData[9] = 0x20;
        }

        /// <summary>
        /// Maps a V9 table identifier to the V7 address constant for the same data. Tables without
        /// a case here, such as Keys, yield 0.
        /// </summary>
        public int TranslateV9TableToV7Address(FentevoSDKV9.SDKV9TableM table)
        {
            switch(table)
            {
                case FentevoSDKV9.SDKV9TableM.Users:
                    return FentevoV7Definitions.ADDRESS_USERS;
                case FentevoSDKV9.SDKV9TableM.ApplicationData:
                    return FentevoV7Definitions.ADDRESS_APPLICATION;
                case FentevoSDKV9.SDKV9TableM.Record:
                    return FentevoV7Definitions.V9_ADDRESS_RECORDS;
                case FentevoSDKV9.SDKV9TableM.EventMacros:
                    return FentevoV7Definitions.V9_ADDRESS_EVENT_MACROS;
                case FentevoSDKV9.SDKV9TableM.Macros:
                    return FentevoV7Definitions.V9_ADDRESS_MACROS;
                case FentevoSDKV9.SDKV9TableM.Holidays:
                    return FentevoV7Definitions.V9_ADDRESS_HOLIDAYS;
                case FentevoSDKV9.SDKV9TableM.KeyTypes:
                    return FentevoV7Definitions.TABLE_KEY_TYPES;
                case FentevoSDKV9.SDKV9TableM.Names:
                    return FentevoV7Definitions.V9_ADDRESS_NAMES;
                case FentevoSDKV9.SDKV9TableM.ScreenKeypad:
                    return FentevoV7Definitions.V9_ADDRESS_SCREEN_KEYPAD;
                case FentevoSDKV9.SDKV9TableM.Display:
                    return FentevoV7Definitions.V9_ADDRESS_DISPLAY;
                case FentevoSDKV9.SDKV9TableM.Settings:
                    return FentevoV7Definitions.V9_ADDRESS_SETTINGS;
                case FentevoSDKV9.SDKV9TableM.FingerImage:
                    return FentevoV7Definitions.V9_ADDRESS_FINGER_IMAGE;
                case FentevoSDKV9.SDKV9TableM.MAC:
                    return FentevoV7Definitions.V9_ADDRESS_MAC;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Checks a requested bus address. Bootloaders return at once without any check. Values
        /// outside 1-255 are logged and then thrown. The kind-specific ranges (250-254 for Spider;
        /// 1-249 and 255 for Controller) only log a warning and let the address through.
        /// </summary>
        protected void CheckControllerAddress(DeviceDescriptor device, int checkAddress)
        {
            // Skip bootloaders
            if (device.controllerType == ControllerType.Bootloader)
                return;
            
            if (checkAddress < 1 || checkAddress > 255)
            {
                Log(Message.WRN1, "Wrong address for device, allowed range: 1-255.", "ChangeControllerAddress", DeviceId);
                throw new Exception("Wrong address , allowed range: 1-255.");
            }

            // Controller kinds other than Spider and Controller get no check beyond 1-255.
            switch (device.controllerKind)
            {
                case ControllerKind.Spider: 
                    if (checkAddress < 250 || checkAddress == 255)
                    {
                        Log(Message.WRN1, "Wrong address for spider, allowed range: 250-254.", "ChangeControllerAddress", DeviceId);
                    }
                    break;
                case ControllerKind.Controller:
                    if (checkAddress == 0 || (checkAddress >= 250 && checkAddress <= 254))
                    {
                        Log(Message.WRN1, "Wrong address for controller, allowed range: 1-249 and 255.", "ChangeControllerAddress", DeviceId);
                    }
                    break;
            }
        }

        /// <summary>
        /// Packs a date into 16 bits: two-digit year in bits 9-15, month in bits 5-8, day in bits
        /// 0-4. 2024-03-15 gives (24 &lt;&lt; 9) | (3 &lt;&lt; 5) | 15 = 12288 + 96 + 15 = 12399.
        /// DateTime.MinValue and years before 2001 return defaultDate. The century is dropped, so
        /// 2124-03-15 packs the same as 2024-03-15.
        /// </summary>
        protected UInt16 PackDate(DateTime date, UInt16 defaultDate = 0)
        {
            if (date == DateTime.MinValue || date.Year < 2001)
                return defaultDate;
            return (UInt16)((date.Year % 100) << 9 | date.Month << 5 | date.Day);
        }

        /// <summary>
        /// Reverses PackDate, taking the century from today's year. With today in 2000-2099, 12399
        /// starts at 2000-01-01, adds 24 years, AddMonths(2) for March and AddDays(14) for the
        /// 15th, giving 2024-03-15. A month field of 0 or above 12 is not rejected; AddMonths and
        /// AddDays roll the date into a neighbouring month or year.
        /// </summary>
        protected DateTime UnPackDate(UInt16 date)
        {
            DateTime unpackedDate = new DateTime(DateTime.Today.Year / 100 * 100, 1, 1);
            unpackedDate = unpackedDate.AddYears((date & 0xFE00) >> 9);
            unpackedDate = unpackedDate.AddMonths(((date & 0x01E0) >> 5) - 1);
            unpackedDate = unpackedDate.AddDays((date & 0x001F) - 1);
            return unpackedDate;
        }

        // Ustawia kodowanie polskich znaków w celu prawidłowej obsługi
        protected byte[] PackUserNameUnicode(string UserName)
        {
            // Keeps at most 31 characters and appends a NUL terminator, so at most 32 characters
            // reach FentevoUnicodeEncoding, which decides the byte count. A null name throws
            // NullReferenceException at the Length check.
            byte[] packedName;
            var UserNameToPack = UserName;
            if (UserName.Length > 31)
            {
                UserNameToPack = UserNameToPack.Substring(0, 31);
            }
            UserNameToPack += '\0';
            var unicode = new FentevoUnicodeEncoding();
            packedName = unicode.GetBytes(UserNameToPack);

            return packedName;
        }
        /// <summary>
        /// Reads the buffer as 16-bit units in host byte order and cuts it at the first zero unit,
        /// so on a little-endian host the bytes 41 00 42 00 00 00 keep only their first four bytes.
        /// Without any zero unit the whole buffer is decoded.
        /// </summary>
        protected string UnPackUserNameUnicode(byte[] data)
        {
            UInt16[] data16 = new UInt16[data.Length / 2 + data.Length % 2];
            Buffer.BlockCopy(data, 0, data16, 0, data.Length);

            byte[] data1 = data;

            int zeroPosition = Array.IndexOf(data16, (UInt16)0);
            if (zeroPosition >= 0)
            {
                int length = zeroPosition * 2;
                data1 = new byte[length];
                Buffer.BlockCopy(data, 0, data1, 0, length);
            }
            

            var unicode = new FentevoUnicodeEncoding();

            string user = unicode.GetString(data1);
            return user;
        }

        /// <summary>
        /// Seeds a V9 system settings buffer with fixed defaults through the DefSystem layout. It
        /// then sets every field of all 16 reader slots and the number and output of all 16 door
        /// slots. PrepareV9Settings can later overwrite any of these fields from setup data.
        /// </summary>
        protected void SetV9SystemTableDefaults(ref FentevoByteTable DefSystem, ref byte[] settingsData)
        {
            DefSystem.SetValue(ref settingsData, "DeviceType", "4");
            DefSystem.SetValue(ref settingsData, "DeviceSubtype", 0);
            DefSystem.SetValue(ref settingsData, "SummerDLS", "3");
            DefSystem.SetValue(ref settingsData, "AutumnDLS", "10");
            DefSystem.SetValue(ref settingsData, "ComDelay", "2");
            DefSystem.SetValue(ref settingsData, "ControllerLang", "0");
            DefSystem.SetValue(ref settingsData, "StartMacro", "0");
            DefSystem.SetValue(ref settingsData, "IOResetMacro", "0");
            DefSystem.SetValue(ref settingsData, "LEqMacro", "0");
            DefSystem.SetValue(ref settingsData, "GtMacro", "0");
            DefSystem.SetValue(ref settingsData, "UserType", 50);
            DefSystem.SetValue(ref settingsData, "KeypadModel", "1");
            DefSystem.SetValue(ref settingsData, "Dimmer", "9");
            DefSystem.SetValue(ref settingsData, "IdLng", "3");
            DefSystem.SetValue(ref settingsData, "BCC7CryptByte", "0");
            DefSystem.SetValue(ref settingsData, "FlagsCTRBuzzer", "255");
            DefSystem.SetValue(ref settingsData, "FlagsFire", "0");
            DefSystem.SetValue(ref settingsData, "FlagsDoubleRead", "255");
            DefSystem.SetValue(ref settingsData, "FlagsCurrentSensorOff", "255");
            DefSystem.SetValue(ref settingsData, "FlagsPCOpensDoor", "0");
            DefSystem.SetValue(ref settingsData, "FlagsTAKeyBeforeCard", "0");
            // Readers setup
            for (int i = 1; i <= 16; i++)
            {
                // Each reader starts with the same baseline: CardType, Tag, Parameter, Invert and
                // UnblockSource at 255, and the remaining reader fields at 0.
                DefSystem.SetValue(ref settingsData, "Reader" + i + "CardType", "255");
                DefSystem.SetValue(ref settingsData, "Reader" + i + "Tag", "255");
                DefSystem.SetValue(ref settingsData, "Reader" + i + "Parameter", "255");
                DefSystem.SetValue(ref settingsData, "Reader" + i + "Invert", "255");
                DefSystem.SetValue(ref settingsData, "Reader" + i + "KeyFunctions", "0");
                DefSystem.SetValue(ref settingsData, "Reader" + i + "CounterMode", "0");
                DefSystem.SetValue(ref settingsData, "Reader" + i + "Output", "0");
                DefSystem.SetValue(ref settingsData, "Reader" + i + "UnblockSource", "255");
                DefSystem.SetValue(ref settingsData, "Reader" + i + "TemplateSearch", "0");
                DefSystem.SetValue(ref settingsData, "Reader" + i + "Free1B12", "0");
                DefSystem.SetValue(ref settingsData, "Reader" + i + "Free1B13", "0");
                DefSystem.SetValue(ref settingsData, "Reader" + i + "Free1B14", "0");
                DefSystem.SetValue(ref settingsData, "Reader" + i + "Free1B15", "0");
                DefSystem.SetValue(ref settingsData, "Reader" + i + "DeviceType", "0");
                DefSystem.SetValue(ref settingsData, "Reader" + i + "DeviceSubtype", "0");
                DefSystem.SetValue(ref settingsData, "Reader" + i + "TimeEnergyFor", "0");
            }
            // Door settings
            for (int i = 1; i <= 16; i++)
            {
                // Door numbers are zero-based while slot names start at 1: Door1 gets number 0 and
                // Door16 gets number 15.
                DefSystem.SetValue(ref settingsData, "Door" + i + "Number", (i-1).ToString());
                DefSystem.SetValue(ref settingsData, "Door" + i + "Output", "0");        // Set door output = 0!
            }
        }

        /// <summary>
        /// Copies web setup values into the V9 settings buffer in two passes over setupData. The
        /// first pass writes each key the layout knows, except CommBaud, after normalising and
        /// scaling its value. It also turns reader keys unknown to the layout into layout fields.
        /// The second pass handles the unblock inputs for the second door and the eco-mode dimmer
        /// limit. It runs after the first, so its writes override any earlier value for the same
        /// field. Each PassThroughSecureControl61 reader is appended to protocolReaders as a
        /// (reader index, address) pair.
        /// </summary>
        protected void PrepareV9Settings(ref FentevoByteTable definitions, FentevoData setupData, ref byte[] settings, ref List<Tuple<int, int>> protocolReaders)
        {
            foreach (KeyValuePair<string, string> setting in setupData)
            {
                // CommBaud is never copied by this method, even when the layout defines it.
                if (setting.Key == "CommBaud")
                    continue;

                if (definitions.ContainsKey(setting.Key))
                {
                    Console.WriteLine("Update settingsData - " + setting.Key + " = " + setting.Value);

                    // Normalises the value before any conversion: "false" and "" become "0", and
                    // "true" becomes "255". The comparisons are case-sensitive, so "True" or
                    // "FALSE" pass through unchanged.
                    String value = setting.Value;
                    if (value == "false")
                        value = "0";
                    if (value == "true")
                        value = "255";
                    if (value == "")
                        value = "0";

                    //parse timing values (they are double, because we can configure them in ms)
                    Match timeOffsetSettingMatch = Regex.Match(setting.Key, "^Time", RegexOptions.IgnoreCase);
                    // Keys starting with Time, in any case, hold decimal seconds and are stored as
                    // tenths: "1.5" becomes 15. TimeEcoMode is in minutes, so "2" becomes 2 * 10 *
                    // 60 = 1200. AllowDecimalPoint alone rejects a sign or thousands separator, so
                    // "-1" or "1,000" is stored as 0.
                    if (timeOffsetSettingMatch.Success)
                    {
                        double doubleValue;
                        if (Double.TryParse(value, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out doubleValue))
                        {
                            // Special case for EcoMode since it's in minutes
                            if (setting.Key == "TimeEcoMode")
                            {
                                var ushortValue = (ushort)(doubleValue * 10 * 60);
                                value = ushortValue.ToString();
                            }
                            else
                            {
                                var ushortValue = (ushort)(doubleValue * 10);
                                value = ushortValue.ToString();
                            }
                        }
                        else
                        {
                            value = "0";
                        }
                    }

                    // Per-reader time keys (Reader followed by digits and Time) are scaled to
                    // tenths the same way, without the eco-mode case. No key can start with both
                    // Time and Reader, so each value is scaled at most once.
                    Match readerTimeOffsetSettingMatch = Regex.Match(setting.Key, "^Reader[0-9]*Time", RegexOptions.IgnoreCase);
                    if (readerTimeOffsetSettingMatch.Success)
                    {
                        double doubleValue;
                        if (Double.TryParse(value, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out doubleValue))
                        {
                            var ushortValue = (ushort)(doubleValue * 10);
                            value = ushortValue.ToString();
                        }
                        else
                        {
                            value = "0";
                        }
                    }

                    // Keypad model values are rewritten only for firmware below 90800, according
                    // to the controller type and the KeypadLevelOnReset setup value.
                    if(setting.Key == "KeypadModel" && connectedControllerVersion < 90800)
                    {
                        var keypadLevelOnReset = setupData.Get("KeypadLevelOnReset", true);

                        switch(connectedControllerType)
                        {
                            case ControllerType.ProPlusAPB:
                                // If keypad is set to control, and level is on, change level to on.
                                // If keypad is set to control, and level is off,
                                // or keypad is set to off leave keypad as is for backwards compat.
                                if(value == "0" && keypadLevelOnReset == "1")
                                {
                                    // Keypad is in control mode, and keypad level on keyup should be turned on.
                                    value = "4";
                                }

                                // If keypad is set to level on, and level on is OFF
                                if(value == "1" && keypadLevelOnReset == "0")
                                {
                                    // Keypad is in LEVEL ON mode, level ON on key up is set to 0.  This is an
                                    // invalid setup so choose level on control to get around this issue.
                                    value = "3";
                                }
                                break;

                            case ControllerType.ProPlusAPBFP:
                            case ControllerType.ProPlusAPBUniFP:
                            case ControllerType.ProPlusAPBZK:
                                // Keypad in LEVEL ON mode with level on reset turned on is switched to control mode.
                                if(value == "1" && keypadLevelOnReset == "1")
                                {
                                    value = "0";
                                }
                                break;
                        }
                    }

                    if (setting.Key == "CntValResetTime")
                    {
                        // special case, since web provides us with minutes,
                        // we have to code it as 256*minutes + seconds, seconds are always 0

                        UInt16 shortValue = Convert.ToUInt16(value);
                        // Splits the number into value / 60 in the high byte and value % 60 in the
                        // low byte: 90 gives (1 << 8) + 30 = 286, and 45 gives 45.
                        // Convert.ToUInt16 throws on text that is not a whole number from 0 to
                        // 65535, which aborts the whole preparation.
                        int intValue = (shortValue / 60 << 8) + shortValue % 60;
                        value = intValue.ToString();
                    }

                    // Handle macro numbers for setup differently.  The macro editor has a new 'non macro' entry of
                    // 0 in the table.  The connected controller still uses 64 as 'non macro', and the macro number itself
                    // as the value.  Web will interpret 0 as 'non macro', and 1 as macro 0.  So this needs some translation.
                    if(SetupMacroKeys.Contains(setting.Key))
                    {
                        // Convert.ToUInt16 throws on non-numeric text, so a bad macro value stops
                        // the preparation with the buffer partly updated.
                        int intValue = Convert.ToUInt16(value);

                        // Shifts the web numbering onto the controller numbering: 0 becomes 64,
                        // the "non macro" value, and 1 becomes macro 0.
                        intValue = intValue == 0 ? 64 : intValue - 1;

                        value = intValue.ToString();
                    }

                    // Each layout-known key except CommBaud reaches the buffer here, after every
                    // conversion above has run.
                    definitions.SetValue(ref settings, setting.Key, value);

                    //set virtualised doors
                    Match match = Regex.Match(setting.Key, "^Reader([0-9]*)(.*)$", RegexOptions.IgnoreCase);
                    // Reader keys whose suffix starts with Door are also written under the door
                    // slot with the same number: Reader2DoorOutput also writes Door2DoorOutput
                    // with the same value.
                    if (match.Success && match.Groups[2].Value.StartsWith("Door"))
                    {
                        definitions.SetValue(ref settings, "Door" + match.Groups[1].Value + match.Groups[2].Value, value);
                    }

                    // Address values are range-checked against the connected descriptor. A value
                    // outside 1-255 or one that cannot be parsed throws and stops the preparation,
                    // leaving the keys handled before it already in the buffer.
                    if (setting.Key == "Address")
                    {
                        int actualAddrress = 0;
                        if (int.TryParse(value, out actualAddrress))
                        {
                            CheckControllerAddress(this.connectedControllerDescriptor, actualAddrress);
                        }
                        else
                        {
                            throw new Exception("Invalid address for controller, can't parse it.");
                        }
                    }
                } 
                else
                {
                    // NegateExternal1 and NegateExternal2 are read through setupData.Get by the
                    // unblock-source handling, so their own entries are skipped here.
                    if (setting.Key == "NegateExternal1" || setting.Key == "NegateExternal2")
                        continue;

                    // Reader keys unknown to the layout are split into a reader number and a
                    // suffix: Reader3Type gives "3" and "Type".
                    Match match = Regex.Match(setting.Key, "^Reader([0-9]*)(.*)$", RegexOptions.IgnoreCase);
                    if (match.Success)
                    {
                        // prevent reader settings for V2 cards
                        if (controllerType == ControllerType.ProPlusTauV2)
                        {
                            continue;
                        }
                        // Readers above 16 are ignored, matching the 16 reader slots seeded by
                        // SetV9SystemTableDefaults.
                        var readerIndex = Convert.ToInt32(match.Groups[1].Value);
                        if (readerIndex > 16)
                            continue;

                        var readerSettingKeyBase = "Reader" + match.Groups[1].Value;
                        var readerSettingKeySuffix = match.Groups[2].Value;
                        switch (readerSettingKeySuffix)
                        {
                            // Enum.IsDefined matches the name case-sensitively while Enum.Parse
                            // ignores case, so only exact enum names are parsed. Any other text
                            // keeps the Card default.
                            case "Type":
                                ReaderType readerType = ReaderType.Card;
                                if (Enum.IsDefined(typeof(ReaderType), setting.Value))
                                {
                                    readerType = (ReaderType)Enum.Parse(typeof(ReaderType), setting.Value, true);
                                }
                                // Each reader type sets CardType, and usually Parameter and Tag,
                                // to fixed codes. KeypadCard and the two CSN26 types also set
                                // TemplateSearch to 255.
                                switch (readerType)
                                {
                                    case ReaderType.PP:
                                    case ReaderType.UID:
                                        definitions.SetValue(ref settings, readerSettingKeyBase + "CardType", "7");
                                        definitions.SetValue(ref settings, readerSettingKeyBase + "Parameter", "0");
                                        definitions.SetValue(ref settings, readerSettingKeyBase + "Tag", "0");
                                        break;

                                    case ReaderType.Card:
                                    case ReaderType.Proximity:
                                        definitions.SetValue(ref settings, readerSettingKeyBase + "CardType", "6");
                                        definitions.SetValue(ref settings, readerSettingKeyBase + "Parameter", "0");
                                        definitions.SetValue(ref settings, readerSettingKeyBase + "Tag", "26");
                                        break;

                                    case ReaderType.KeypadCard:
                                        definitions.SetValue(ref settings, readerSettingKeyBase + "CardType", "7");
                                        definitions.SetValue(ref settings, readerSettingKeyBase + "Parameter", "0");
                                        definitions.SetValue(ref settings, readerSettingKeyBase + "Tag", "0");
                                        definitions.SetValue(ref settings, readerSettingKeyBase + "TemplateSearch", "255");
                                        break;

                                    case ReaderType.CardPIN:
                                        definitions.SetValue(ref settings, readerSettingKeyBase + "CardType", "4");
                                        definitions.SetValue(ref settings, readerSettingKeyBase + "Parameter", "0");
                                        definitions.SetValue(ref settings, readerSettingKeyBase + "Tag", "0");
                                        break;

                                    // A pass-through reader turns on FlagsProtocolReaders and
                                    // takes its address from the reader's Tag setup value. A
                                    // non-numeric tag gives address 0, because int.TryParse sets
                                    // its out value to 0 when it fails.
                                    case ReaderType.PassThroughSecureControl61:
                                        definitions.SetValue(ref settings, readerSettingKeyBase + "CardType", "9");
                                        definitions.SetValue(ref settings, readerSettingKeyBase + "Parameter", "0");
                                        definitions.SetValue(ref settings, "FlagsProtocolReaders", "255");
                                        definitions.SetValue(ref settings, readerSettingKeyBase + "DeviceType", "9");

                                        var readerAddressString = setupData.Get(readerSettingKeyBase + "Tag");
                                        int.TryParse(readerAddressString, out var readerAddress);
                                        
                                        protocolReaders.Add(new Tuple<int, int>(readerIndex, readerAddress));
                                        break;

                                    case ReaderType.WeigandCSN26:
                                    case ReaderType.RS232CSN26:
                                        definitions.SetValue(ref settings, readerSettingKeyBase + "CardType", "6");
                                        definitions.SetValue(ref settings, readerSettingKeyBase + "Parameter", "0");
                                        definitions.SetValue(ref settings, readerSettingKeyBase + "Tag", "26");
                                        definitions.SetValue(ref settings, readerSettingKeyBase + "TemplateSearch", "255");
                                        break;
                                    case ReaderType.UID34:
                                        definitions.SetValue(ref settings, readerSettingKeyBase + "CardType", "13");
                                        definitions.SetValue(ref settings, readerSettingKeyBase + "Parameter", "0");
                                        definitions.SetValue(ref settings, readerSettingKeyBase + "Tag", "0");
                                        break;

                                    // Finger and Wiegand50K readers leave the reader fields as the
                                    // defaults or earlier keys set them.
                                    case ReaderType.Finger:
                                    case ReaderType.Wiegand50K:
                                        break;

                                    default:
                                        definitions.SetValue(ref settings, readerSettingKeyBase + "CardType", "6");
                                        break;

                                }
                                // Apply template search mode for the first reader only
                                if (readerIndex == 1)
                                {
                                    // Runs only while Reader1Type is being processed.
                                    // CardReadingMode "1" or "2" replaces the CardType just chosen
                                    // with 16 or 17; any other value keeps it.
                                    var readerTemplateSearchMode = setupData.Get("CardReadingMode", true);
                                    switch (readerTemplateSearchMode)
                                    {
                                        case "1": //Fast
                                            definitions.SetValue(ref settings, readerSettingKeyBase + "CardType", "16");
                                            break;
                                        case "2": //SuperFast
                                            definitions.SetValue(ref settings, readerSettingKeyBase + "CardType", "17");
                                            break;
                                    }
                                }
                                break;

                            // For reader keys, an UnblockSourceI2 of exactly "true" disables input
                            // 1 and sets Door1NegSwitch to 255 when NegateExternal1 is "true",
                            // else to 0. The raw setting value is compared, so "True" does
                            // nothing.
                            case "UnblockSourceI2":
                                if (setting.Value == "true")
                                { 
                                    definitions.SetValue(ref settings, "Input1Enabled", 0);
                                    if (setupData.Get("NegateExternal1", true) == "true")
                                    {
                                        definitions.SetValue(ref settings, "Door1NegSwitch", 255);
                                    }
                                    else
                                    {
                                        definitions.SetValue(ref settings, "Door1NegSwitch", 0);
                                    }
                                }
                                break;
                        }
                    }
                }

            }

            // Second pass. It runs after every first-pass write, so the fields it sets win over
            // values written earlier.
            foreach (KeyValuePair<string, string> setting in setupData)
            {
                if (!definitions.ContainsKey(setting.Key))
                {
                    Match match = Regex.Match(setting.Key, "^Reader([0-9]*)(.*)$", RegexOptions.IgnoreCase);
                    if (match.Success)
                    {
                        // prevent reader settings for V2 cards
                        if (controllerType == ControllerType.ProPlusTauV2)
                        {
                            continue;
                        }
                        var readerIndex = Convert.ToInt32(match.Groups[1].Value);
                        if (readerIndex > 16)
                            continue;

                        var readerSettingKeySuffix = match.Groups[2].Value;
                        switch (readerSettingKeySuffix)
                        {
                            // The same UnblockSourceI2 key also disables input 2 here and sets
                            // Door2NegSensor from NegateExternal1, so one "true" value changes
                            // inputs 1 and 2.
                            case "UnblockSourceI2":
                                if (setting.Value == "true")
                                {
                                    definitions.SetValue(ref settings, "Input2Enabled", 0);
                                    if (setupData.Get("NegateExternal1", true) == "true")
                                    {
                                        definitions.SetValue(ref settings, "Door2NegSensor", 255);
                                    }
                                    else
                                    {
                                        definitions.SetValue(ref settings, "Door2NegSensor", 0);
                                    }
                                }
                                break;
                            // UnblockSourceI3 disables input 3 and sets Door2NegSwitch to 255 or 0
                            // from NegateExternal2.
                            case "UnblockSourceI3":
                                if (setting.Value == "true")
                                {
                                    definitions.SetValue(ref settings, "Input3Enabled", 0);
                                    if (setupData.Get("NegateExternal2", true) == "true")
                                    {
                                        definitions.SetValue(ref settings, "Door2NegSwitch", 255);
                                    }
                                    else
                                    {
                                        definitions.SetValue(ref settings, "Door2NegSwitch", 0);
                                    }
                                }
                                break;
                        }
                    }
                }
                // Checked for each key, whether or not the layout knows it. On AR33 and AR67 with
                // TimeEcoMode exactly "0", a Dimmer above 7 is lowered to 7, overriding the
                // first-pass value. A Dimmer that is not an integer leaves the buffer unchanged.
                if (setting.Key.Equals("TimeEcoMode"))
                {
                    if(((controllerType == ControllerType.AR33 || controllerType == ControllerType.AR67) && (setting.Value.Equals("0"))))
                    {
                        if (int.TryParse(setupData.Get("Dimmer"), out int dimmer) && dimmer > 7)
                        {
                            definitions.SetValue(ref settings, "Dimmer", "7");
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Builds the settings of a protocol reader. Values get the same boolean and Time-prefix
        /// normalisation as PrepareV9Settings, then only the keys listed in the switch are written,
        /// several under another layout name: ReaderSound goes to FlagsCTRBuzzer and Pro3Mode to
        /// Flags3PProtectionMode. Type always writes DeviceType 9 whatever its value. All other
        /// keys are ignored.
        /// </summary>
        protected void PrepareV9ProtocolReaderSettings(ref FentevoByteTable definitions, FentevoData setupData, ref byte[] settings)
        {
            // copy values of settings to settings buffer
            foreach (KeyValuePair<string, string> setting in setupData)
            {
                var value = setting.Value;
                if (value == "false")
                    value = "0";
                if (value == "true")
                    value = "255";
                if (value == "")
                    value = "0";

                //parse timing values (they are double, because we can configure them in ms)
                Match timeOffsetSettingMatch = Regex.Match(setting.Key, "^Time", RegexOptions.IgnoreCase);
                if (timeOffsetSettingMatch.Success)
                {
                    double doubleValue;
                    if (Double.TryParse(value, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out doubleValue))
                    {
                        // Special case for EcoMode since it's in minutes
                        if (setting.Key == "TimeEcoMode")
                        {
                            var ushortValue = (ushort)(doubleValue * 10 * 60);
                            value = ushortValue.ToString();
                        }
                        else
                        {
                            var ushortValue = (ushort)(doubleValue * 10);
                            value = ushortValue.ToString();
                        }
                    }
                    else
                    {
                        value = "0";
                    }
                }


                switch (setting.Key)
                {
                    case "TimeEnergyFor":
                        definitions.SetValue(ref settings, "TimeEnergyFor", value);
                        break;

                    case "Type":
                        definitions.SetValue(ref settings, "DeviceType", "9");
                        break;
                    case "ReaderSound":
                        definitions.SetValue(ref settings, "FlagsCTRBuzzer", value);
                        break;
                    case "CardDetectedSound":
                        definitions.SetValue(ref settings, "FlagsCardDetectedSound", value);
                        break;
                    case "Pro3Mode":
                        definitions.SetValue(ref settings, "Flags3PProtectionMode", value);
                        break;
                    case "UseSerialIfPro3Fails":
                        definitions.SetValue(ref settings, "FlagsUseSerialNoIf3ProFails", value);
                        break;
                    case "Change3ProKeyOnCard":
                        definitions.SetValue(ref settings, "FlagsChange3ProKeyOnCard", value);
                        break;

                    case "DeviceSubtype":
                        definitions.SetValue(ref settings, setting.Key, value);
                        break;
                }
            }

        }

        /// <summary>
        /// Writes a fixed set of basic settings straight to controller memory, each only when its
        /// key is present. All present values are validated before the first write, so a bad value
        /// throws ApplicationException and the controller is left unchanged. Flag bits are updated
        /// read-modify-write on single bytes; if that one-byte read returns null or another length,
        /// the flag is left alone without an error.
        /// </summary>
        public void UpdateBasicV9Settings(FentevoData data)
        {
            // we will update only basic fields

            bool deviceTypeFound = data.TryGetValue("DeviceType", out var deviceTypeS);
            bool subtypeFound = data.TryGetValue("DeviceSubtype", out var subtypeS);
            bool langFound  = data.TryGetValue("ControllerLang", out var langS);

            bool baudFound = data.TryGetValue("CommBaud", out var baudS);
            bool parityFound = data.TryGetValue("CommParity", out var parityS);
            bool stoptFound = data.TryGetValue("CommStop", out var stopS);

            bool spidermodeFound = data.TryGetValue("FlagsSpiderMode", out var spidermodeS);
            bool buzzerFound = data.TryGetValue("FlagsCTRBuzzer", out var buzzerS);
            bool idlenFound = data.TryGetValue("IdLng", out var idlenS);
            bool invertReader1Found = data.TryGetValue("Reader1Invert", out var invertReader1S);
            bool fpsecLevelFound = data.TryGetValue("FingerSecurityLevel", out var fpsecLevelS);
            bool pro3ModeFound = data.TryGetValue("Flags3PProtectionMode", out var pro3ModeS);
            bool useIf3ProFailsFound = data.TryGetValue("FlagsUseSerialNoIf3ProFails", out var useIf3ProFailsS);
            bool energyForFound = data.TryGetValue("TimeEnergyFor", out var energyForS);
            
            bool disableV7Found = data.TryGetValue("FlagsDisableV7", out var disableV7S);
            bool backlightSensorThresholdFound = data.TryGetValue("BacklightSensorThreshold", out var backlightSensorThresholdS);
            bool backlightBrightnessDayFound = data.TryGetValue("BacklightBrightnessDay", out var backlightBrightnessDayS);
            bool backlightBrightnessNightFound = data.TryGetValue("BacklightBrightnessNight", out var backlightBrightnessNightS);


            byte deviceType = 0;
            byte subtype = 0;
            byte lang = 0;
            uint baud = 19200;
            byte parity = 0;
            byte stop = 1;
            bool spiderModeEnabled = false;
            bool buzzer = false;
            byte idlen = 4;
            bool invertReader1 = false;
            byte fpsecLevel = 5;
            bool pro3protmode = false;
            bool pro3protSerial = false;
            bool disableV7 = false;
            UInt16 energyFor = 32;
            byte backlightSensorThreshold = 150;
            byte backlightBrightnessDay = 100;
            byte backlightBrightnessNight = 10;

            //sanity check
            if (deviceTypeFound && !byte.TryParse(deviceTypeS, out deviceType))
                throw new ApplicationException("DeviceType not in range: " + deviceTypeS);
            if (subtypeFound && !byte.TryParse(subtypeS, out subtype))
                throw new ApplicationException("CommType not in range: " + subtypeS);
            if (langFound && !byte.TryParse(langS, out lang))
                throw new ApplicationException("ControllerLang not in range: " + langS);
            // Accepted ranges: baud from a list of nine rates (1200 to 230400), parity 0-2, stop
            // bits 1-2, IdLng 3 or 4, finger security level 4-6, brightness 0-100. Booleans use
            // bool.TryParse, so "true" or "False" pass but "1" or "255" throw.
            if ( baudFound && (!uint.TryParse(baudS, out baud) 
                || !(baud == 1200 || baud == 2400 || baud == 4800 || baud == 9600 || baud == 19200 || baud == 38400 || baud == 57600 || baud == 115200 || baud == 230400)))
                throw new ApplicationException("CommBaud not in range: " + baudS);
            if (parityFound && (!byte.TryParse(parityS, out parity) || !(parity >= 0 && parity <= 2)))
                throw new ApplicationException("CommParity not in range: " + parityS);
            if (stoptFound && (!byte.TryParse(stopS, out stop) || !(stop >= 1 && stop <= 2)))
                throw new ApplicationException("CommStop not in range: " + stopS);
            if (spidermodeFound && !bool.TryParse(spidermodeS, out spiderModeEnabled))
                throw new ApplicationException("FlagsSpiderMode not in range: " + spidermodeS);
            if (buzzerFound && !bool.TryParse(buzzerS, out buzzer))
                throw new ApplicationException("FlagsCTRBuzzer not in range: " + buzzerS);
            if (idlenFound && (!byte.TryParse(idlenS, out idlen) || !(idlen == 3 || idlen == 4)))
                throw new ApplicationException("IdLng not in range: " + idlenS);
            if (invertReader1Found && !bool.TryParse(invertReader1S, out invertReader1))
                throw new ApplicationException("Reader1Invert not in range: " + invertReader1S);
            if (fpsecLevelFound && (!byte.TryParse(fpsecLevelS, out fpsecLevel) || !(fpsecLevel == 4 || fpsecLevel == 5 || fpsecLevel == 6)))
                throw new ApplicationException("FingerSecurityLevel not in range: " + fpsecLevelS);
            if (pro3ModeFound && !bool.TryParse(pro3ModeS, out pro3protmode))
                throw new ApplicationException("Flags3PProtectionMode not in range: " + pro3ModeS);
            if (useIf3ProFailsFound && !bool.TryParse(useIf3ProFailsS, out pro3protSerial))
                throw new ApplicationException("FlagsUseUIDif3PROfails not in range: " + useIf3ProFailsS);
            if (disableV7Found && !bool.TryParse(disableV7S, out disableV7))
                throw new ApplicationException("FlagsDisableV7 not in range: " + disableV7S);
            if (energyForFound && !ushort.TryParse(energyForS, out energyFor))
                throw new ApplicationException("TimeEnergyFor not in range: " + energyForS);
            if (backlightSensorThresholdFound && !byte.TryParse(backlightSensorThresholdS, out backlightSensorThreshold))
                throw new ApplicationException($"BacklightSensorThreshold not in range: {backlightSensorThreshold}");
            if (backlightBrightnessDayFound && (!byte.TryParse(backlightBrightnessDayS, out backlightBrightnessDay) || backlightBrightnessDay > 100))
                throw new ApplicationException($"BacklightBrightnessDay not in range: {backlightBrightnessDay}");
            if (backlightBrightnessNightFound && (!byte.TryParse(backlightBrightnessNightS, out backlightBrightnessNight) || backlightBrightnessNight > 100))
                throw new ApplicationException($"BacklightBrightnessNight not in range: {backlightBrightnessNight}");


            // forward settings to controller
            if (deviceTypeFound)
                this.MemoryWrite(FentevoSDKV9.SDKV9TableM.Settings, FentevoV9Definitions.OFFSET_SYSTEM_SETUP_DEVICE_TYPE, new byte[1] { deviceType });
            if (subtypeFound)
                this.MemoryWrite(FentevoSDKV9.SDKV9TableM.Settings, FentevoV9Definitions.OFFSET_SYSTEM_SETUP_DEVICE_SUB_TYPE, new byte[1] { subtype });
            if (langFound)
                this.MemoryWrite(FentevoSDKV9.SDKV9TableM.Settings, FentevoV9Definitions.OFFSET_SYSTEM_SETUP_LANGUAGE, new byte[1] { lang });
            // Baud goes out as four bytes in host byte order from BitConverter. Every other plain
            // field here is written as one byte.
            if (baudFound)
                this.MemoryWrite(FentevoSDKV9.SDKV9TableM.Settings, FentevoV9Definitions.OFFSET_SYSTEM_SETUP_COMM_BAUD, BitConverter.GetBytes(baud));
            if (parityFound)
                this.MemoryWrite(FentevoSDKV9.SDKV9TableM.Settings, FentevoV9Definitions.OFFSET_SYSTEM_SETUP_COMM_PARITY, new byte[1] { parity });
            if (stoptFound)
                this.MemoryWrite(FentevoSDKV9.SDKV9TableM.Settings, FentevoV9Definitions.OFFSET_SYSTEM_SETUP_COMM_STOP, new byte[1] { stop });

            // Spider mode is bit 0x20 of the third flags byte. Setting ORs the bit in and clearing
            // ANDs with its complement, so 0x05 becomes 0x25 when enabled and stays 0x05 when
            // disabled. Reading the byte first keeps its other bits.
            if (spidermodeFound)
            {
                // enable spider mode manually
                int offset = FentevoV9Definitions.OFFSET_SYSTEM_SETUP_FLAGS + 2; // flags saved in 3rd Flags byte
                byte[] flags = this.MemoryRead(FentevoSDKV9.SDKV9TableM.Settings, offset, 1, 5, null);
                if (flags != null && flags.Length == 1)
                {
                    flags[0] = spiderModeEnabled ? (byte)(flags[0] | 0x20) : (byte)(flags[0] & ~0x20);
                    this.MemoryWrite(FentevoSDKV9.SDKV9TableM.Settings, offset, flags);
                }
            }

            // Buzzer is bit 0x01 of the first flags byte.
            if (buzzerFound)
            {
                byte[] flags = this.MemoryRead(FentevoSDKV9.SDKV9TableM.Settings, FentevoV9Definitions.OFFSET_SYSTEM_SETUP_FLAGS, 1, 5, null);
                if (flags != null && flags.Length == 1)
                {
                    flags[0] = buzzer ? (byte)(flags[0] | 0x01) : (byte)(flags[0] & ~0x01);
                    this.MemoryWrite(FentevoSDKV9.SDKV9TableM.Settings, FentevoV9Definitions.OFFSET_SYSTEM_SETUP_FLAGS, flags);
                }
            }

            if (idlenFound)
                this.MemoryWrite(FentevoSDKV9.SDKV9TableM.Settings, FentevoV9Definitions.OFFSET_SYSTEM_SETUP_ID_LNG, new byte[1] { idlen });

            // Reader 1 invert is bit 0 of the byte at offset 6 in the reader block; 0xFE clears
            // only that bit.
            if (invertReader1Found)
            {
                int offset = FentevoV9Definitions.OFFSET_SYSTEM_SETUP_READERS + 6;
                byte[] flags = this.MemoryRead(FentevoSDKV9.SDKV9TableM.Settings, offset, 1, 5, null);
                if (flags != null && flags.Length == 1)
                {
                    flags[0] = (byte)(invertReader1 ? (byte)((byte)(flags[0]) | 0x01) : (byte)((byte)(flags[0]) & 0xFE));
                    this.MemoryWrite(FentevoSDKV9.SDKV9TableM.Settings, offset, flags);
                }
            }

            if (fpsecLevelFound)
                this.MemoryWrite(FentevoSDKV9.SDKV9TableM.Settings, FentevoV9Definitions.OFFSET_SYSTEM_SETUP_FINGER_SECURITY_LEVEL, new byte[1] { fpsecLevel });

            // Pro3 protection is bit 0x40 of the same third flags byte as spider mode. The byte is
            // read again after the spider mode write, so that change is not lost here.
            if (pro3ModeFound)
            {
                int offset = FentevoV9Definitions.OFFSET_SYSTEM_SETUP_FLAGS + 2; // flags saved in 3rd Flags byte
                byte[] flags = this.MemoryRead(FentevoSDKV9.SDKV9TableM.Settings, offset, 1, 5, null);
                if (flags != null && flags.Length == 1)
                {
                    flags[0] = pro3protmode ? (byte)(flags[0] | 0x40) : (byte)(flags[0] & ~0x40);
                    this.MemoryWrite(FentevoSDKV9.SDKV9TableM.Settings, offset, flags);
                }
            }

            // Serial-number fallback is bit 0x02 of the fourth flags byte.
            if (useIf3ProFailsFound)
            {
                int offset = FentevoV9Definitions.OFFSET_SYSTEM_SETUP_FLAGS + 3; // flags saved in 4th Flags byte
                byte[] flags = this.MemoryRead(FentevoSDKV9.SDKV9TableM.Settings, offset, 1, 5, null);
                if (flags != null && flags.Length == 1)
                {
                    flags[0] = pro3protSerial ? (byte)(flags[0] | 0x02) : (byte)(flags[0] & ~0x02);
                    this.MemoryWrite(FentevoSDKV9.SDKV9TableM.Settings, offset, flags);
                }
            }

            // FlagsDisableV7 is bit 0x10 of byte 44 in the fixed block.
            if (disableV7Found)
            {
                int offset = FentevoV9Definitions.OFFSET_SYSTEM_SETUP_FIXED + 44;
                byte[] flags = this.MemoryRead(FentevoSDKV9.SDKV9TableM.Settings, offset, 1, 5, null);
                if (flags != null && flags.Length == 1)
                {
                    flags[0] = disableV7 ? (byte)(flags[0] | (byte)0x10) : (byte)((~(byte)0x10) & flags[0]);
                    this.MemoryWrite(FentevoSDKV9.SDKV9TableM.Settings, offset, flags);
                }
            }

            // TimeEnergyFor is given in seconds and stored as a 2-byte value at the start of the
            // times block: 32 is written as 320.
            if (energyForFound)
            {
                var offset = FentevoV9Definitions.OFFSET_SYSTEM_SETUP_TIMES;

                // Convert the time to tenths of seconds.
                var valueToSet = (UInt16)(energyFor * 10);

                this.MemoryWrite(FentevoSDKV9.SDKV9TableM.Settings, offset, BitConverter.GetBytes(valueToSet));
            }

            if(backlightSensorThresholdFound)
            {
                this.MemoryWrite(FentevoSDKV9.SDKV9TableM.Settings, FentevoV9Definitions.OFFSET_SYSTEM_SETUP_BACKLIGHT_SENSOR_THRESHOLD, new byte[1] { backlightSensorThreshold });
            }

            if(backlightBrightnessDayFound)
            {
                this.MemoryWrite(FentevoSDKV9.SDKV9TableM.Settings, FentevoV9Definitions.OFFSET_SYSTEM_SETUP_BACKLIGHT_BRIGHTNESS_DAY, new byte[1] { backlightBrightnessDay });
            }

            if(backlightBrightnessNightFound)
            {
                this.MemoryWrite(FentevoSDKV9.SDKV9TableM.Settings, FentevoV9Definitions.OFFSET_SYSTEM_SETUP_BACKLIGHT_BRIGHTNESS_NIGHT, new byte[1] { backlightBrightnessNight });
            }
        }

        /// <summary>
        /// Encodes one layout item into a buffer of exactly its length and writes only those bytes,
        /// so neighbouring fields stay untouched. An item at address 4 with tableOffset 100 is
        /// written at 104.
        /// </summary>
        protected void MemoryWriteSingleItem(FentevoSDKV9.SDKV9TableM table, Int32 tableOffset, FentevoByteTableItem tableItem, Object value)
        {
            var buffer = new byte[tableItem.GetLength()];
            tableItem.SetSingleValue(ref buffer, value, 0);
            this.MemoryWrite(table,tableOffset + tableItem.GetAddress(), buffer);
        }

        /// <summary>
        /// Runs a full enrollment in three polled phases: capture an image, wait for enroll, wait
        /// for verify. Each phase polls the status record every 100 ms under its own 25-second
        /// limit and stops early on FingerError. On success the template is read from the
        /// controller. Deletion of the position slot is then requested whether enrollment worked or
        /// not. Returns the Base64 template, or an empty string on failure and on non-fingerprint
        /// controllers.
        /// </summary>
        public String EnrollFinger(ref FingerTemplateType type, ref Bitmap image, uint position, Object args, OperationProgress.OnProgress callbackOnOperationProgress = null)
        {
            Log(Message.NFO3, "EnrollFinger IN, position " + position, "EnrollFinger", DeviceId, 8);
            string template = "";
            OperationProgress progress = new OperationProgress();
            bool operationSuccess = false;
            string exitMessage = "";
            List<string> progressMessages = new List<string>();

            // Only the three listed controller types enroll. Others only get a progress message
            // and go straight to the failure report.
            if (controllerType != ControllerType.ProFPCompactRS232
                && controllerType != ControllerType.ProPlusAPBFP
                && controllerType != ControllerType.ProFPCompactWG50)
            {
                //controller not fp.
                progressMessages.Add("Controller " + DeviceId + "(" + controllerType + ") is not fingerprint device.");
            }
            else
            {
                byte[] fingerStatusRAM = new byte[DefFingerStatus.GetRecordSize()];
                UInt64 fingerStatus = 0;
                // Ten zero bytes reach through FingerErrorCode at offsets 8-9, so a stale error
                // code from an earlier run is cleared along with status and record number.
                byte[] data = new byte[10];
                // Clear finger status before new enrollment.
                MemoryWrite(FentevoSDKV9.SDKV9TableM.Record, FentevoV9Definitions.OFFSET_RECORDS_FINGER_STATUS, data);

                //Waiting for GetNewImage flag.
                setFingerprintSetting(true, RexF_SettingFlags.GetNewImage, ref fingerStatus);
                // The request bits combine to 0x20 | 0x04 | 0x80 = 0xA4. The controller clears
                // each bit as its step ends, and the three wait loops below watch for that.
                setFingerprintSetting(true, RexF_SettingFlags.EnrollFinger, ref fingerStatus);
                setFingerprintSetting(true, RexF_SettingFlags.VerifyFinger, ref fingerStatus);

                // The same 10-byte buffer is reused, so the error-code bytes stay zero in this
                // second write.
                DefFingerStatus.SetValue(ref data, "FingerStatus", fingerStatus);
                DefFingerStatus.SetValue(ref data, "FingerRecordNumber", position);

                MemoryWrite(FentevoSDKV9.SDKV9TableM.Record, FentevoV9Definitions.OFFSET_RECORDS_FINGER_STATUS, data);
                Log(Message.NFO3, "Waiting for GetNewImage flag", "EnrollFinger", DeviceId, 8);
                progress.ProgressMessages = new List<string>();

                if (callbackOnOperationProgress != null)
                {
                    progress.Progress = 0;
                    progress.ProgressMessages.Add("csm_waiting_fingerprint");
                    callbackOnOperationProgress(progress);
                }

                Stopwatch operationStopWatch = new Stopwatch();
                operationStopWatch.Start();
                
                bool fingerPresentSetting = false;
                bool progressFinishedFingerPresentReached = false;
                // getNewImageSetting starts true so the capture loop polls at least once.
                bool getNewImageSetting = true;
                bool timeout = false;
                bool fingerErrorSetting = false;

                ushort fpErrorCode = 0;

                // Phase 1, image capture. It ends when the controller clears GetNewImage, raises
                // FingerError, or 25 seconds pass.
                while(!fingerErrorSetting && getNewImageSetting && !timeout)
                {
                    // Wait a bit so we don't hammer on the controller too hard
                    Thread.Sleep(RexF_waitTime);

                    fingerStatusRAM = MemoryRead(FentevoSDKV9.SDKV9TableM.Record, FentevoV9Definitions.OFFSET_RECORDS_FINGER_STATUS, DefFingerStatus.GetRecordSize(), retry: 3);

                    fingerStatus = Convert.ToUInt32(DefFingerStatus.GetValue(fingerStatusRAM, "FingerStatus"));
                    fingerPresentSetting = getFingerprintSettingValue(RexF_SettingFlags.FingerPresent, fingerStatus);

                    // The FingerPresent step (progress 10) is reported once, on the first poll
                    // that sees the bit.
                    if(fingerPresentSetting && !progressFinishedFingerPresentReached)
                    {
                        progressFinishedFingerPresentReached = true;
                        Log(Message.NFO3, "Got FingerPresent flag", "EnrollFinger", DeviceId, 8);
                        progress.ProgressMessages = new List<string>();
                        if(callbackOnOperationProgress != null)
                        {
                            progress.Progress = 10;
                            progress.ProgressMessages.Add("csm_proc_fg_img");
                            callbackOnOperationProgress(progress);
                        }
                    }
                    getNewImageSetting = getFingerprintSettingValue(RexF_SettingFlags.GetNewImage, fingerStatus);
                    fingerErrorSetting = getFingerprintSettingValue(RexF_SettingFlags.FingerError, fingerStatus);
                    fpErrorCode = (ushort)DefFingerStatus.GetValue(fingerStatusRAM, "FingerErrorCode");

                    timeout = operationStopWatch.ElapsedMilliseconds > RexF_EndOperationTime;
                }
                operationStopWatch.Stop();

                // The error code from the last poll is kept for the log and the final success
                // check.
                fpErrorCode = (ushort)DefFingerStatus.GetValue(fingerStatusRAM, "FingerErrorCode");

                // The image is fetched only when capture ended without error and with GetNewImage
                // cleared. After a timeout the bit is still set, so no image is read.
                if (!fingerErrorSetting && !getNewImageSetting)
                {
                    Log(Message.NFO3, "Transfering finger image", "EnrollFinger", DeviceId, 8);
                    progress.ProgressMessages = new List<string>();
                    if(callbackOnOperationProgress != null)
                    {
                        progress.Progress = 20;
                        progress.ProgressMessages.Clear();
                        progress.ProgressMessages.Add("csm_trnf_fg_img");
                        callbackOnOperationProgress(progress);
                     }
                    // Translate Image.
                    int imageWidth = (ushort)DefFingerStatus.GetValue(fingerStatusRAM, "FingerImageWidth");
                    int imageHeight = (ushort)DefFingerStatus.GetValue(fingerStatusRAM, "FingerImageHeight");
                    int imageColorDeph = (byte)DefFingerStatus.GetValue(fingerStatusRAM, "FingerImageColorDepth");
                    int imageOffset = 0;
                    int imageLength = (ushort)DefFingerStatus.GetValue(fingerStatusRAM, "FingerImageLength");
                    // A template type the enum does not define leaves the caller's type unchanged.
                    int fpTemplateType = (byte)DefFingerStatus.GetValue(fingerStatusRAM, "FingerTemplateType");
                    if(Enum.IsDefined(typeof(FingerTemplateType), fpTemplateType))
                    {
                        type = (FingerTemplateType)fpTemplateType;
                    }

                    // A type of None, whether reported by the controller or passed in, switches to
                    // the fixed raw geometry: 152 x 200 pixels, 7600 bytes from offset 1.
                    if (type == FingerTemplateType.None)
                    {
                        type = FingerTemplateType.Raw;
                        imageWidth = RexF_ImageWidth;
                        imageHeight = RexF_ImageHeight;
                        imageOffset = RexF_ImageOffset;
                        imageLength = RexF_ImageLength;
                    }

                    // The bitmap is handed back through the ref parameter; ReadFingerImage returns
                    // null only for non-fingerprint controllers, which cannot reach this point.
                    image = ReadFingerImage(imageWidth, imageHeight, imageOffset, imageLength);
                }
                else
                {
                    // Logged at debug level 3 with all three loop exit conditions and the last
                    // error code.
                    Log(Message.WRN1, "Error transfering finger image. Error status: " + fingerErrorSetting + " NewImage Status: " + getNewImageSetting + " timeout: " + timeout + " Error code: " + fpErrorCode, "EnrollFinger", DeviceId, 3);
                }

                // Phase 2 also runs after a capture timeout, because only FingerError skips it.
                // The timeout flag is reset and a new stopwatch is started.
                if (!fingerErrorSetting)
                {
                    Log(Message.NFO3, "Waiting on EnrollFinger flag to turn off", "EnrollFinger", DeviceId, 8);

                    progress.ProgressMessages = new List<string>();
                    if (callbackOnOperationProgress != null)
                    {
                        progress.Progress = 40;
                        progress.ProgressMessages.Clear();
                        progress.ProgressMessages.Add("csm_enrolling_fingerprint");
                        callbackOnOperationProgress(progress);
                    }
                    {
                        timeout = false;
                        bool enrollFingerSetting = true;
                        Stopwatch operationStopWatch1 = new Stopwatch();
                        operationStopWatch1.Start();
                        // Waits for the controller to clear EnrollFinger, stopping early on
                        // FingerError or after 25 seconds.
                        while(!fingerErrorSetting && enrollFingerSetting && !timeout)
                        {
                            // Wait a bit so we don't hammer on the controller too hard
                            Thread.Sleep(RexF_waitTime);

                            fingerStatusRAM = MemoryRead(FentevoSDKV9.SDKV9TableM.Record, FentevoV9Definitions.OFFSET_RECORDS_FINGER_STATUS, DefFingerStatus.GetRecordSize(), retry: 3);

                            fingerStatus = Convert.ToUInt32(DefFingerStatus.GetValue(fingerStatusRAM, "FingerStatus"));

                            timeout = operationStopWatch1.ElapsedMilliseconds > RexF_EndOperationTime;
                            enrollFingerSetting = getFingerprintSettingValue(RexF_SettingFlags.EnrollFinger, fingerStatus);
                            fingerErrorSetting = getFingerprintSettingValue(RexF_SettingFlags.FingerError, fingerStatus);
                        }
                        operationStopWatch1.Stop();
                        // The error code is taken from the final poll of this phase and replaces
                        // the one from capture.
                        fpErrorCode = (ushort)DefFingerStatus.GetValue(fingerStatusRAM, "FingerErrorCode");

                        if (fingerErrorSetting)
                            Log(Message.NFO3, "Enroll finished with error flag, ErrorCode = " + fpErrorCode, "EnrollFinger", DeviceId, 8);
                        else
                            Log(Message.NFO3, "Enroll finished, ErrorCode = " + fpErrorCode, "EnrollFinger", DeviceId, 8);
                    }
                }

                // Phase 3 waits for VerifyFinger to clear under the same rules as phase 2, and is
                // likewise skipped only after FingerError.
                if(!fingerErrorSetting)
                {
                    Log(Message.NFO3, "Waiting on Verify flag to turn off", "EnrollFinger", DeviceId, 8);

                    progress.ProgressMessages = new List<string>();
                    if(callbackOnOperationProgress != null)
                    {
                        progress.Progress = 60;
                        progress.ProgressMessages.Clear();
                        progress.ProgressMessages.Add("csm_verify_fingerprint");
                        callbackOnOperationProgress(progress);
                    }
                    {
                        timeout = false;
                        bool verifyFingerSetting = true;
                        Stopwatch operationStopWatchVerify = new Stopwatch();
                        operationStopWatchVerify.Start();
                        while (!fingerErrorSetting && verifyFingerSetting && !timeout)
                        {
                            // Wait a bit so we don't hammer on the controller too hard
                            Thread.Sleep(RexF_waitTime);

                            fingerStatusRAM = MemoryRead(FentevoSDKV9.SDKV9TableM.Record, FentevoV9Definitions.OFFSET_RECORDS_FINGER_STATUS, DefFingerStatus.GetRecordSize(), retry: 3);

                            fingerStatus = Convert.ToUInt32(DefFingerStatus.GetValue(fingerStatusRAM, "FingerStatus"));

                            timeout = operationStopWatchVerify.ElapsedMilliseconds > RexF_EndOperationTime;
                            verifyFingerSetting = getFingerprintSettingValue(RexF_SettingFlags.VerifyFinger, fingerStatus);
                            fingerErrorSetting = getFingerprintSettingValue(RexF_SettingFlags.FingerError, fingerStatus);
                        }
                        operationStopWatchVerify.Stop();

                        fpErrorCode = (ushort)DefFingerStatus.GetValue(fingerStatusRAM, "FingerErrorCode");

                        if (fingerErrorSetting)
                            Log(Message.NFO3, "Verify finger finished with error flag, ErrorCode = " + fpErrorCode, "EnrollFinger", DeviceId, 8);
                        else
                            Log(Message.NFO3, "Verify finger finished, ErrorCode = " + fpErrorCode, "EnrollFinger", DeviceId, 8);
                    }
                }
                progress.ProgressMessages.Clear();
                if(callbackOnOperationProgress != null)
                {
                    progress.Progress = 80;
                    progress.ProgressMessages.Clear();
                    progress.ProgressMessages.Add("csm_finger_enrolled_processing_data");
                    callbackOnOperationProgress(progress);
                }
                // Success needs a finished capture, no timeout and final error code 0. Code 0 reads the template, and any
                // other code adds a message and leaves the template empty.
                if (checkFingerErrorCode(fpErrorCode, ref progressMessages, ref exitMessage) && !timeout && !getNewImageSetting)
                {
                    // ReadFingerTemplate sends its own ReadTemplate request for the same position,
                    // before deletion of the slot is requested below.
                    template = ReadFingerTemplate(position);
                    operationSuccess = true;
                }
                if(callbackOnOperationProgress != null)
                {
                    progress.Progress = 90;
                    progress.ProgressMessages.Clear();
                    progress.ProgressMessages.Add("ac_biometrics_fingerprint_delete");
                    callbackOnOperationProgress(progress);
                }
                // Runs on every path through a fingerprint controller, after any template read, so
                // the slot used for enrollment is always asked to be cleared.
                DeleteFingerTemplate(position);
            }

            // Without a callback, a failure shows only as the empty return value and the final log
            // line.
            if (callbackOnOperationProgress != null)
            {
                progress.Progress = 100;
                if (operationSuccess)
                {
                    progress.ProgressMessages.Clear();
                    progress.ProgressMessages.Add("csm_enroll_fingerprint_finished");
                    progress.ExitCode = 0;
                }
                else
                {
                    // The collected messages replace the progress list, and ExitCode -1 marks the
                    // failure for the caller.
                    progress.ProgressMessages = new List<string>();
                    progress.ProgressMessages = progressMessages;
                    progress.ExitMessage = exitMessage;
                    progress.ExitCode = -1;
                    template = String.Empty;
                }
                callbackOnOperationProgress(progress);
            }
            Log(Message.NFO3, "Enroll operation exit status: " + progress.ExitCode, "EnrollFinger", DeviceId, 8);
            return template;
        }
        /// <summary>
        /// Reads packed 2-bit grayscale pixels from the finger image table and expands them into a
        /// 24-bit RGB bitmap. Each source byte holds four pixels, highest bits first, scaled by 85
        /// to 0, 85, 170 or 255: 0b11100100 gives 255, 170, 85, 0. Returns null for controller
        /// types without a fingerprint reader.
        /// </summary>
        public Bitmap ReadFingerImage(int imageWidth, int imageHeight, int imageOffset, int imageLength)
        {
            // Read image from RAM.
            Bitmap image = null;

            if (controllerType != ControllerType.ProFPCompactRS232
                && controllerType != ControllerType.ProPlusAPBFP
                && controllerType != ControllerType.ProFPCompactWG50)
            {
                ;
            }
            else
            {
                byte[] imageData = new byte[imageLength];
                // A single read attempt, and the preallocated array is replaced by its result.
                imageData = MemoryRead(FentevoSDKV9.SDKV9TableM.FingerImage, imageOffset, imageLength, 1);

                // Twelve output bytes per source byte: four pixels, each written to three equal
                // channels.
                byte[] toRGBmap = new byte[imageLength * 12];

                //ColorGray4bit
                for (int i = 0, c = imageData.Length; i < c; i++)
                {
                    int value = (int)imageData[i];
                    var p0 = (byte)(((value & 0b11000000) >> 6) * 85);           //p0
                    var p1 = (byte)(((value & 0b00110000) >> 4) * 85);           //p1
                    var p2 = (byte)(((value & 0b00001100) >> 2) * 85);           //p2
                    var p3 = (byte)(((value & 0b00000011) >> 0) * 85);           //p3

                    const int bytesPerSourceByte = 12;
                    var outIndex = i * bytesPerSourceByte;
                    toRGBmap[outIndex] = p0;     // R
                    toRGBmap[outIndex + 1] = p0;     // G
                    toRGBmap[outIndex + 2] = p0;     // B
                    toRGBmap[outIndex + 3] = p1;     //R
                    toRGBmap[outIndex + 4] = p1;     //G
                    toRGBmap[outIndex + 5] = p1;     //B

                    toRGBmap[outIndex + 6] = p2;     //R
                    toRGBmap[outIndex + 7] = p2;     //G
                    toRGBmap[outIndex + 8] = p2;     //B
                    toRGBmap[outIndex + 9] = p3;     //R
                    toRGBmap[outIndex + 10] = p3;     //G
                    toRGBmap[outIndex + 11] = p3;     //B
                }


                // The copy assumes rows have no padding. For 152 pixels a row is 456 bytes, a
                // multiple of 4, and 7600 source bytes give 91200 = 152 * 200 * 3 output bytes,
                // exactly the bitmap. Any other geometry the controller reports needs width * 3
                // divisible by 4 and length equal to width * height / 4.
                image = new Bitmap(imageWidth, imageHeight, PixelFormat.Format24bppRgb);
                BitmapData target = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.WriteOnly, image.PixelFormat);
                Marshal.Copy(toRGBmap, 0, target.Scan0, toRGBmap.Length);
                image.UnlockBits(target);

                Log(Message.NFO3, "Image transfered", "ReadFingerImage", DeviceId, 8);
            }
            return image;
        }
        /// <summary>
        /// Sets ReadTemplate (0x01) with the slot number and polls until the controller clears the
        /// bit or 25 seconds pass. It then reads 1024 bytes from the template area and returns them
        /// as Base64. The template area is read even after a timeout, and no error bit is checked.
        /// </summary>
        public string ReadFingerTemplate(uint position)
        {
            // Read template from RAM.
            string template = "";

            if (controllerType != ControllerType.ProFPCompactRS232
                && controllerType != ControllerType.ProPlusAPBFP
                && controllerType != ControllerType.ProFPCompactWG50)
            {
                ;
            }
            else
            {
                // Eight bytes cover only FingerStatus and FingerRecordNumber.
                byte[] data = new byte[8];
                UInt64 fingerStatus = 0;

                setFingerprintSetting(true, RexF_SettingFlags.ReadTemplate, ref fingerStatus);

                DefFingerStatus.SetValue(ref data, "FingerStatus", fingerStatus);
                DefFingerStatus.SetValue(ref data, "FingerRecordNumber", position);
                MemoryWrite(FentevoSDKV9.SDKV9TableM.Record, FentevoV9Definitions.OFFSET_RECORDS_FINGER_STATUS, data);

                Stopwatch operationStopWatch1 = new Stopwatch();
                operationStopWatch1.Start();

                bool readTemplateSetting = true;
                while (readTemplateSetting)
                {
                    // Wait a bit so we don't hammer on the controller too hard
                    Thread.Sleep(RexF_waitTime);

                    var readData = MemoryRead(FentevoSDKV9.SDKV9TableM.Record, FentevoV9Definitions.OFFSET_RECORDS_FINGER_STATUS, DefFingerStatus.GetRecordSize(), 1);
                    fingerStatus = Convert.ToUInt32(DefFingerStatus.GetValue(readData, "FingerStatus"));

                    // The loop stops as soon as either the bit clears or the stopwatch reaches the
                    // limit.
                    readTemplateSetting = getFingerprintSettingValue(RexF_SettingFlags.ReadTemplate, fingerStatus) && operationStopWatch1.ElapsedMilliseconds < RexF_EndOperationTime;
                }
                Log(Message.NFO3, "Reading enrolled template", "EnrollFinger", DeviceId, 8);

                byte[] templateData = MemoryRead(FentevoSDKV9.SDKV9TableM.Record, FentevoV9Definitions.OFFSET_RECORDS_FINGER_TEMPLATE, RexF_TemplateLength, 5);
                // Convert the data to a Base64 string.
                template = System.Convert.ToBase64String(templateData);
                Log(Message.NFO3, "Template read, length: " + templateData.Length, "EnrollFinger", DeviceId, 10);
            }
            return template;
        }

        /// <summary>
        /// Uploads a Base64 template to a slot. First the slot number goes out with a zero status,
        /// then the template bytes, and only then the WriteTemplate bit (0x02), so the request is
        /// raised after the data is in place. Polling then waits up to 25 seconds for the bit to
        /// clear. No error bit is checked and nothing is returned. Invalid Base64 throws
        /// FormatException before any write.
        /// </summary>
        public void SaveFingerTemplate(uint position, string fingerTemplate)
        {
            if (controllerType != ControllerType.ProFPCompactRS232
                && controllerType != ControllerType.ProPlusAPBFP
                && controllerType != ControllerType.ProFPCompactWG50)
            {
                ;
            }
            else
            {
                Log(Message.NFO3, "Saving template " + position, "SaveFingerTemplate", DeviceId, 10);
                byte[] data = new byte[8];
                byte[] fingerStatusRAM = new byte[DefFingerStatus.GetRecordSize()];
                byte[] dataRead = new byte[1];

                // Convert the Base64 string back to the original data.    
                byte[] templateData = Convert.FromBase64String(fingerTemplate);

                UInt64 fingerStatus = 0;
                DefFingerStatus.SetValue(ref data, "FingerStatus", fingerStatus);
                DefFingerStatus.SetValue(ref data, "FingerRecordNumber", position);
                MemoryWrite(FentevoSDKV9.SDKV9TableM.Record, FentevoV9Definitions.OFFSET_RECORDS_FINGER_STATUS, data);

                // The template length is whatever the Base64 text decodes to; it is not checked
                // against the 1024 bytes ReadFingerTemplate reads.
                MemoryWrite(FentevoSDKV9.SDKV9TableM.Record, FentevoV9Definitions.OFFSET_RECORDS_FINGER_TEMPLATE, templateData);

                setFingerprintSetting(true, RexF_SettingFlags.WriteTemplate, ref fingerStatus);
                DefFingerStatus.SetValue(ref data, "FingerStatus", fingerStatus);
                MemoryWrite(FentevoSDKV9.SDKV9TableM.Record, FentevoV9Definitions.OFFSET_RECORDS_FINGER_STATUS, data);

                Stopwatch operationStopWatch1 = new Stopwatch();
                operationStopWatch1.Start();

                bool writeTemplateSetting = true;
                while (writeTemplateSetting)
                {
                    // Wait a bit so we don't hammer on the controller too hard
                    Thread.Sleep(RexF_waitTime);

                    fingerStatusRAM = MemoryRead(FentevoSDKV9.SDKV9TableM.Record, FentevoV9Definitions.OFFSET_RECORDS_FINGER_STATUS, DefFingerStatus.GetRecordSize(), 3);
                    fingerStatus = Convert.ToUInt32(DefFingerStatus.GetValue(fingerStatusRAM, "FingerStatus"));

                    // Stops when the controller clears WriteTemplate or 25 seconds pass.
                    writeTemplateSetting = getFingerprintSettingValue(RexF_SettingFlags.WriteTemplate, fingerStatus) && operationStopWatch1.ElapsedMilliseconds < RexF_EndOperationTime;
                }

                operationStopWatch1.Stop();

                Log(Message.NFO3, "Template " + position + " written.", "SaveFingerTemplate", DeviceId, 10);
            }
        }

        /// <summary>
        /// Deletes the template in a slot. Status and record number are first reset to 0, then
        /// DeleteFinger (0x10) goes out with the slot. The loop waits until the bit clears,
        /// FingerError appears, a read returns nothing, or 25 seconds pass. The outcome is only
        /// logged.
        /// </summary>
        public void DeleteFingerTemplate(uint position)
        {
            Log(Message.NFO3, "Deleting template: " + position, "DeleteFingerTemplate", DeviceId, 8);

            if (controllerType != ControllerType.ProFPCompactRS232
                && controllerType != ControllerType.ProPlusAPBFP
                && controllerType != ControllerType.ProFPCompactWG50)
            {
                ;
            }
            else
            {
                byte[] data = new byte[8];
                byte[] fingerStatusRAM = new byte[DefFingerStatus.GetRecordSize()];
                UInt64 fingerStatus = 0;
                bool fingerErrorSetting = false;
                List<string> progressMessages = new List<string>();
                string exitMessage = string.Empty;

                DefFingerStatus.SetValue(ref data, "FingerStatus", fingerStatus);
                DefFingerStatus.SetValue(ref data, "FingerRecordNumber", 0);
                MemoryWrite(FentevoSDKV9.SDKV9TableM.Record, FentevoV9Definitions.OFFSET_RECORDS_FINGER_STATUS, data);

                setFingerprintSetting(true, RexF_SettingFlags.DeleteFinger, ref fingerStatus);
                DefFingerStatus.SetValue(ref data, "FingerStatus", fingerStatus);
                DefFingerStatus.SetValue(ref data, "FingerRecordNumber", position);
                MemoryWrite(FentevoSDKV9.SDKV9TableM.Record, FentevoV9Definitions.OFFSET_RECORDS_FINGER_STATUS, data);

                bool deleteFingerSetting = true;
                Stopwatch operationStopWatch1 = new Stopwatch();
                operationStopWatch1.Start();

                while (!fingerErrorSetting && deleteFingerSetting && (operationStopWatch1.ElapsedMilliseconds < RexF_EndOperationTime))
                {
                    // Wait a bit so we don't hammer on the controller too hard
                    Thread.Sleep(RexF_waitTime);

                    fingerStatusRAM = MemoryRead(FentevoSDKV9.SDKV9TableM.Record, FentevoV9Definitions.OFFSET_RECORDS_FINGER_STATUS, DefFingerStatus.GetRecordSize(), 3);
                    // An empty or null read ends the wait at once instead of polling on.
                    if(fingerStatusRAM==null || fingerStatusRAM.Length == 0) //Timeout
                    {
                        break;
                    }
                    fingerStatus = Convert.ToUInt32(DefFingerStatus.GetValue(fingerStatusRAM, "FingerStatus"));

                    fingerErrorSetting = getFingerprintSettingValue(RexF_SettingFlags.FingerError, fingerStatus);
                    deleteFingerSetting = getFingerprintSettingValue(RexF_SettingFlags.DeleteFinger, fingerStatus);
                }
                operationStopWatch1.Stop();

                ushort fpErrorCode = (ushort)DefFingerStatus.GetValue(fingerStatusRAM, "FingerErrorCode");

                if (fingerErrorSetting)
                    Log(Message.NFO3, "Deleting finger template finished with error flag, ErrorCode = " + fpErrorCode, "EnrollFinger", DeviceId, 8);
                else
                    Log(Message.NFO3, "Deleting finger template finished, ErrorCode = " + fpErrorCode, "EnrollFinger", DeviceId, 8);

                if (checkFingerErrorCode(fpErrorCode, ref progressMessages, ref exitMessage))
                {
                }
            }
        }

        /// <summary>
        /// Sends one DeleteFinger request for slot 65535 through DeleteFingerTemplate, on
        /// fingerprint controllers only.
        /// </summary>
        public void DeleteAllFingerTemplate()
        {
            if (controllerType != ControllerType.ProFPCompactRS232
                && controllerType != ControllerType.ProPlusAPBFP
                && controllerType != ControllerType.ProFPCompactWG50)
            {
                ;
            }
            else
            {
                DeleteFingerTemplate(65535);
            }
        }

        /// <summary>
        /// Sets or clears one request bit in a local status word. Setting ORs the flag in; clearing
        /// ANDs with 0xFFFFFFFF minus the flag, which also zeroes any bits above bit 31. Setting
        /// DeleteFinger on 0 gives 0x10.
        /// </summary>
        private void setFingerprintSetting(bool value, RexF_SettingFlags setting, ref UInt64 fingerSetting)
        {
            if (value)
                fingerSetting = fingerSetting | (UInt16)setting;
            else
                fingerSetting = fingerSetting & (0xFFFFFFFF - (UInt16)setting);
        }

        /// <summary>
        /// True only when every bit of the flag is set. Each flag here is a single bit, so this is
        /// a plain bit test; FingerError tests 0x8000.
        /// </summary>
        private bool getFingerprintSettingValue(RexF_SettingFlags setting, UInt64 fingerSetting)
        {
            return (fingerSetting & (UInt16)setting) == (UInt16)setting;
        }

        private byte[] getBytes(uint data)
        {
            var buffer = new byte[4];
            var value = data;
            if (BitConverter.IsLittleEndian)
                buffer = BitConverter.GetBytes(value);
            else
            {
                buffer[0] = (byte)value;
                buffer[1] = (byte)((value >> 8) & 0xff);
                buffer[2] = (byte)((value >> 16) & 0xff);
                buffer[3] = (byte)((value >> 24) & 0xff);
            }
            return buffer;
        }

        /// <summary>
        /// Turns a controller error code into progress message keys. Only 0 returns true. Codes 3,
        /// 5, 6 and 7 each add their own message, and 3 also sets an exit message. Any other code
        /// adds a generic failure key and sets the exit message to "Hardware error".
        /// </summary>
        private bool checkFingerErrorCode(ushort errorCode, ref List<string> progressMessages, ref string exitMessage)
        {
            bool result = false;
            switch (errorCode)
            {
                case 0:
                    result = true;
                    break;
                case 3:
                    Log(Message.NFO3, "Template already on controller.", "EnrollFinger", DeviceId, 8);
                    exitMessage = "Template already in controller";
                    progressMessages.Add("csm_enroll_fingerprint_exists");
                    break;
                case 5:
                    progressMessages.Add("csm_no_finger");
                    break;
                case 6:
                    progressMessages.Add("csm_finger_verify_failed");
                    break;
                case 7:
                    progressMessages.Add("deleting ");
                    break;
                default:
                    progressMessages.Add("csm_enroll_fingerprint_failed");
                    exitMessage = "Hardware error";
                    break;
            }
            return result;
        }

        /// <summary>
        /// Looks up a card and returns its raw user record with its group and anti-passback status.
        /// Returns false after logging when the number is not an unsigned integer, FindCard gives a
        /// negative offset, a V7 card field is shorter than three bytes, or the stored card differs
        /// from the masked number. offset may already hold the found position when false is
        /// returned.
        /// </summary>
        protected bool GetUser(string cardNumber, out int offset, out byte[] memory, out UInt16? group, out byte? apbStatus)
        {
            var method = "GetUser";

            offset = -1;
            memory = null;
            group = null;
            apbStatus = null;

            ulong cardNumberUL;
            if (!ulong.TryParse(cardNumber, out cardNumberUL))
            {
                Log(Message.NFO3, "Card " + cardNumber + " cannot be parsed.", method, DeviceId);
                return false;
            }

            offset = FindCard(cardNumber, 1);
            if (offset < 0)
            {
                Log(Message.NFO3, "Card " + cardNumber + " cannot be found.", method, DeviceId);
                return false;
            }

            // read user data from controller
            UInt32 cardValue;

            // v7Legacy devices keep 32-byte user records read through the V9 layout. Other devices
            // use the V7 layout with UserLength bytes.
            if(connectedControllerDescriptor.v7Legacy)
            {
                memory = this.MemoryRead(FentevoSDKV9.SDKV9TableM.Users, offset, 32, NumInternalRetries);
                _DefinitionsV9.DefUsers.FirstRecord();
                cardValue = (UInt32)_DefinitionsV9.DefUsers.GetValue(memory, "Card");
                group = (UInt16)_DefinitionsV9.DefUsers.GetValue(memory, "Group");
                apbStatus = (byte)_DefinitionsV9.DefUsers.GetValue(memory, "FlagsAPBStatus");
            }
            else
            {
                memory = this.MemoryRead(FentevoSDKV9.SDKV9TableM.Users, offset, UserLength, NumInternalRetries); // this is user table v7
                _DefinitionsV7.DefUser.FirstRecord();
                byte[] cardBytes = (byte[])_DefinitionsV7.DefUser.GetValue(memory, "Card");
                if (cardBytes.Length < 3)
                {
                    Log(Message.NFO3, "Card length not correct. Expected: 3 got " + cardBytes.Length, method, DeviceId);
                    return false;
                }
                // V7 cards are three bytes, most significant first: 0x12 0x34 0x56 gives 0x123456.
                cardValue = (UInt32)(cardBytes[0] << 16 | cardBytes[1] << 8 | cardBytes[2]);
                // The V7 group is a single byte, widened to UInt16 so both branches return the
                // same type.
                group = (UInt16)(byte)_DefinitionsV7.DefUser.GetValue(memory, "Group");
                apbStatus = (byte)_DefinitionsV7.DefUser.GetValue(memory, "InOut");
            }
            // With the default 24-bit mask, a longer card number matches on its low 24 bits only.
            if (cardValue != (cardNumberUL & CardMask))
            {
                Log(Message.NFO3, "Cards not equal. Expected: " + cardNumberUL + " got " + cardValue, method, DeviceId);
                return false;
            }

            Log(Message.NFO3, "Card " + cardValue + " is assigned to group " + group + " with anti-passback status " + apbStatus + ".", method, DeviceId);

            return true;
        }

        /// <summary>
        /// Edits a user record in memory and writes it back. resetStatus first zeroes the counter,
        /// anti-passback and link fields, then each non-null argument overwrites its field. The
        /// record goes through MemoryCardWrite when direct card write is supported, else through
        /// MemoryWrite on the user table. A carbon copy follows only when commit is set, carbon
        /// copy is supported, write-back was not in effect, and either direct card write is off or
        /// the device is v7Legacy.
        /// </summary>
        protected void SetUser(int offset, byte[] memory, bool writeBack, bool commit, bool resetStatus,
            UInt16? group = null, byte? apbStatus = null,
            bool? isAlternativeActionActive = null,
            DateTime? validFrom = null, DateTime? validTo = null, bool? isLost = null)
        {
            if (connectedControllerDescriptor.v7Legacy)
            {
                _DefinitionsV9.DefUsers.FirstRecord();

                // reset status
                if (resetStatus)
                {
                    _DefinitionsV9.DefUsers.SetValue(ref memory, "RollCounter", 0);
                    _DefinitionsV9.DefUsers.SetValue(ref memory, "FlagsAPBStatus", 0);
                    _DefinitionsV9.DefUsers.SetValue(ref memory, "Master", 0);
                    _DefinitionsV9.DefUsers.SetValue(ref memory, "FlagsCounterMode", 0);
                    _DefinitionsV9.DefUsers.SetValue(ref memory, "FlagsValueMode", 0);
                    _DefinitionsV9.DefUsers.SetValue(ref memory, "FlagsAltFunInUse", 0);
                    _DefinitionsV9.DefUsers.SetValue(ref memory, "LinkCode", 0);
                    // reset anti-passback
                    _DefinitionsV9.DefUsers.SetValue(ref memory, "UserId", 0);
                }

                // Set values
                if (group != null)
                    _DefinitionsV9.DefUsers.SetValue(ref memory, "Group", group);
                if (apbStatus != null)
                    _DefinitionsV9.DefUsers.SetValue(ref memory, "FlagsAPBStatus", apbStatus.Value);
                if (isAlternativeActionActive != null)
                    _DefinitionsV9.DefUsers.SetValue(ref memory, "FlagsAltFunInUse", isAlternativeActionActive.Value);
                // Missing or pre-2001 dates are stored as fentevoNotUsedMinDate and
                // fentevoNotUsedMaxDate.
                if (validFrom != null)
                    _DefinitionsV9.DefUsers.SetValue(ref memory, "ValidFrom", PackDate(validFrom.Value, fentevoNotUsedMinDate));
                if (validTo != null)
                    _DefinitionsV9.DefUsers.SetValue(ref memory, "ValidTo", PackDate(validTo.Value, fentevoNotUsedMaxDate));
                if (isLost != null)
                    _DefinitionsV9.DefUsers.SetValue(ref memory, "Lost", isLost.Value);
            }
            else
            {
                // The V7 branch has no valid-from or alternative-function field, so those
                // arguments have no effect here.
                _DefinitionsV7.DefUser.FirstRecord();

                // reset status
                if (resetStatus)
                {
                    _DefinitionsV7.DefUser.SetValue(ref memory, "CounterMode", 0);
                    _DefinitionsV7.DefUser.SetValue(ref memory, "Master", 0);
                    _DefinitionsV7.DefUser.SetValue(ref memory, "InOut", 0);
                    _DefinitionsV7.DefUser.SetValue(ref memory, "LinkCode", 0);
                    _DefinitionsV7.DefUser.SetValue(ref memory, "RollCounter", 0);
                }

                // Set values
                if (group != null)
                    _DefinitionsV7.DefUser.SetValue(ref memory, "Group", group);

                if (apbStatus != null)
                    _DefinitionsV7.DefUser.SetValue(ref memory, "InOut", apbStatus.Value);

                // V7 stores validTo plus one day, split into two bytes: 2024-03-15 becomes
                // 2024-03-16, packed as 12400 (0x3070), low byte 0x70 and high byte 0x30.
                // DateTime.MinValue turns date validation off and zeroes both bytes.
                if (validTo != null)
                {
                    if (validTo > DateTime.MinValue)
                    {
                        var validToPlus = validTo.Value.AddDays(1);
                        var packedDate = PackDate(validToPlus, fentevoNotUsedMaxDate);

                        _DefinitionsV7.DefUser.SetValue(ref memory, "DateValidation", true);
                        _DefinitionsV7.DefUser.SetValue(ref memory, "ValidTillByte0", packedDate & 0xFF);
                        _DefinitionsV7.DefUser.SetValue(ref memory, "ValidTillByte1", (packedDate >> 8) & 0xFF);
                    }
                    else
                    {
                        _DefinitionsV7.DefUser.SetValue(ref memory, "DateValidation", false);
                        _DefinitionsV7.DefUser.SetValue(ref memory, "ValidTillByte0", 0);
                        _DefinitionsV7.DefUser.SetValue(ref memory, "ValidTillByte1", 0);
                    }
                }
                if (isLost != null)
                    _DefinitionsV7.DefUser.SetValue(ref memory, "Lost", isLost.Value);
            }

            if (connectedControllerDirectWriteCard)
            {
                MemoryCardWrite(offset, memory, NumInternalRetries, writeBack, false);
            }
            else
            {

                MemoryWrite(FentevoSDKV9.SDKV9TableM.Users, offset, memory);
            }

            // Write-back counts as in effect only when both the caller asks for it and the
            // firmware supports it; otherwise the commit step below may run.
            if ((!writeBack || !connectedControllerWriteBack)
                && (!connectedControllerDirectWriteCard || this.connectedControllerDescriptor.v7Legacy))  // Some configurations don't require a reset to take effect
            {
                if (this.connectedControllerDescriptor.v7Legacy)
                {
                    // BLE device requires a higher delay to update the database
                    Thread.Sleep(1000);
                }
                if (connectedControllerCarbonCopy && commit)
                {
                    CarbonCopy(false);
                }
            }
        }

        /// <summary>
        /// Copies the access group of one card to another. The destination always gets a status
        /// reset and the group from the no-access card if one is given, else from the source. If
        /// neither is given the group is null and stays as stored. With isLost set, the destination
        /// is written without commit and the source is then marked lost with commit, so one carbon
        /// copy covers both. Returns true or throws.
        /// </summary>
        public bool CopyUserAccess(string srcUserCard, string dstUserCard, string noaUserCard,
                DateTime? validFrom = null, DateTime? validTo = null, bool? isLost = null)
        {
            var method = "CopyUserAccess";

            Log(Message.NFO3, "FentevoControllerBase Copy user access start", method, DeviceId);

            // Checked before any card is looked up.
            if (UserLength < 11)
            {
                var message = "User card length too short, minimum: 11, current setting: " + UserLength;
                Log(Message.WRN1, message, method, DeviceId);
                throw new Exception(message);
            }

            var isSrcDefined = !String.IsNullOrWhiteSpace(srcUserCard);
            var isDstDefined = !String.IsNullOrWhiteSpace(dstUserCard);
            var isNoaDefined = !String.IsNullOrWhiteSpace(noaUserCard);

            // A source card is required only when a lost state is to be set.
            if (!isSrcDefined && isLost != null)
            {
                var message = "Source user card must be specified.";
                Log(Message.WRN1, message, method, DeviceId);
                throw new Exception(message);
            }

            if (!isDstDefined)
            {
                var message = "Destination user card must be specified.";
                Log(Message.WRN1, message, method, DeviceId);
                throw new Exception(message);
            }

            // find source card is we have one
            int srcOffset = -1;
            byte[] srcMemory = null;
            UInt16? srcGroup = null;
            byte? srcApbStatus = null;
            // Each lookup throws on a missing card, so nothing is written unless every given card
            // exists.
            if (isSrcDefined && !GetUser(srcUserCard, out srcOffset, out srcMemory, out srcGroup, out srcApbStatus))
            {
                var message = "Source user card " + srcUserCard + " is missing.";
                Log(Message.WRN1, message, method, DeviceId);
                throw new Exception(message);
            }

            // find destination card
            int dstOffset = -1;
            byte[] dstMemory = null;
            UInt16? dstGroup = null;
            byte? dstApbStatus = null;
            if (isDstDefined && !GetUser(dstUserCard, out dstOffset, out dstMemory, out dstGroup, out dstApbStatus))
            {
                var message = "Destination user card " + dstUserCard + " is missing.";
                Log(Message.WRN1, message, method, DeviceId);
                throw new Exception(message);
            }

            // find no access card
            int noaOffset = -1;
            byte[] noaMemory = null;
            UInt16? noaGroup = null;
            byte? noaApbStatus = null;
            if (isNoaDefined && !GetUser(noaUserCard, out noaOffset, out noaMemory, out noaGroup, out noaApbStatus))
            {
                var message = "No access user card " + noaUserCard + " is missing.";
                Log(Message.WRN1, message, method, DeviceId);
                throw new Exception(message);
            }

            // in case of no access card defined, use group from that card
            var dstCopyGroup = isNoaDefined ? noaGroup : srcGroup;

            if (isLost != null)
            {
                // copy access but change destination card state to lost
                SetUser(dstOffset, dstMemory, false, false, true, group: dstCopyGroup, validFrom: validFrom, validTo: validTo);
                SetUser(srcOffset, srcMemory, false, true, false, isLost: isLost);
            }
            else
            {
                // block source and copy access
                // do not touch validFrom, validTo on destination
                SetUser(dstOffset, dstMemory, false, true, true, group: dstCopyGroup, validFrom: validFrom, validTo: validTo);
            }

            Log(Message.NFO3, "FentevoControllerBase Copy user access copied", method, DeviceId);

            return true;
        }

        /// <summary>
        /// Returns the stored anti-passback byte (FlagsAPBStatus on v7Legacy, InOut otherwise) and
        /// throws when the card cannot be found.
        /// </summary>
        public byte GetAntiPassBackDirection(String card)
        {
            var method = "GetAntiPassBackDirection";

            int offset;
            byte[] memory;
            UInt16? group;
            byte? apbStatus;
            if (!GetUser(card, out offset, out memory, out group, out apbStatus))
            {
                var message = "User card " + card + " is missing.";
                Log(Message.WRN1, message, method, DeviceId);
                throw new Exception(message);
            }

            return apbStatus.Value;
        }

        /// <summary>
        /// Writes one anti-passback direction to each listed card, in list order, with write-back
        /// requested. Only the last card commits, so any carbon copy happens once at the end. A
        /// missing card throws mid-list, leaving earlier cards written but not committed.
        /// </summary>
        public void SetGlobalAntiPassBackDirection(List<String> cards, byte direction)
        {
            var method = "SetGlobalAntiPassBackDirection";

            int cardIndex = 0;
            foreach (string card in cards)
            {
                int offset;
                byte[] memory;
                UInt16? group;
                byte? apbStatus;
                if (!GetUser(card, out offset, out memory, out group, out apbStatus))
                {
                    var message = "User card " + card + " is missing.";
                    Log(Message.WRN1, message, method, DeviceId);
                    throw new Exception(message);
                }
                cardIndex++;
                bool commit = cardIndex == cards.Count; // commit only last card

                SetUser(offset, memory, true, commit, false, apbStatus: direction);
            }

            if (cards.Count > 0 && cardIndex == 0)
            {
                var message = "Failed to update anti-passback status.";
                Log(Message.WRN1, message, method, DeviceId);
                throw new FentevoExceptionBadData(message);
            }
        }

        /// <summary>
        /// Sets the alternative-function flag on each listed card. writeBack is the inverse of
        /// commit: every card but the last asks for write-back, and the last one commits. A missing
        /// card throws mid-list like SetGlobalAntiPassBackDirection.
        /// </summary>
        public void SetAlternativeActionState(List<string> cards, bool isAlternativeActionActive)
        {
            var method = "SetAlternativeActionState";

            int cardIndex = 0;
            foreach (var card in cards)
            {
                int offset;
                byte[] memory;
                UInt16? group;
                byte? apbStatus;
                if (!GetUser(card, out offset, out memory, out group, out apbStatus))
                {
                    var message = "User card " + card + " is missing.";
                    Log(Message.WRN1, message, method, DeviceId);
                    throw new Exception(message);
                }
                cardIndex++;
                bool commit = cardIndex == cards.Count; // commit only last card

                SetUser(offset, memory, !commit, commit, false, isAlternativeActionActive: isAlternativeActionActive);
            }

            if (cards.Count > 0 && cardIndex == 0)
            {
                var message = "Failed to update alternative function state.";
                Log(Message.WRN1, message, method, DeviceId);
                throw new FentevoExceptionBadData(message);
            }
        }

        /// <summary>
        /// Builds four zero-filled master records in one buffer sized for exactly four. Card and
        /// Group are 0 in all of them; the third and fourth records get IdType 5.
        /// </summary>
        protected byte[] PrepareMaster()
        {
            var memory = new byte[_DefinitionsV9.DefMaster.GetRecordSize() * 4];
            _DefinitionsV9.DefMaster.FirstRecord();
            for (int i = 0; i < memory.Count(); i++)
                memory[i] = 0;
            _DefinitionsV9.DefMaster.SetValue(ref memory, "Card", 0);
            _DefinitionsV9.DefMaster.SetValue(ref memory, "Group", 0);
            _DefinitionsV9.DefMaster.SetValue(ref memory, "IdType", 0);
            _DefinitionsV9.DefMaster.NextRecord();
            _DefinitionsV9.DefMaster.SetValue(ref memory, "Card", 0);
            _DefinitionsV9.DefMaster.SetValue(ref memory, "Group", 0);
            _DefinitionsV9.DefMaster.SetValue(ref memory, "IdType", 0);
            _DefinitionsV9.DefMaster.NextRecord();
            _DefinitionsV9.DefMaster.SetValue(ref memory, "Card", 0);
            _DefinitionsV9.DefMaster.SetValue(ref memory, "Group", 0);
            _DefinitionsV9.DefMaster.SetValue(ref memory, "IdType", 5);
            _DefinitionsV9.DefMaster.NextRecord();
            _DefinitionsV9.DefMaster.SetValue(ref memory, "Card", 0);
            _DefinitionsV9.DefMaster.SetValue(ref memory, "Group", 0);
            _DefinitionsV9.DefMaster.SetValue(ref memory, "IdType", 5);
            _DefinitionsV9.DefMaster.NextRecord();
            return memory;
        }

        /// <summary>
        /// Reads the network record and converts its known fields to strings: addresses as IPv4
        /// text, NetTimeout times 100 (30 reads as "3000"), ports as numbers, flags as "true" when
        /// non-zero, and NetEnable as "true" only for 0x5A. Fields not listed are left out of the
        /// result.
        /// </summary>
        public FentevoData GetNetSettings(bool protocolReader = false, byte protocolReaderAddress = 0)
        {
            var alreadyProtocolReader = _ProtocolReader;
            var alreadyProtocolReaderAddress = _ProtocolReaderAddress;
            try
            {
                _ProtocolReader = protocolReader;
                _ProtocolReaderAddress = protocolReaderAddress;
                // New table format
                var settings = new FentevoData();

                // V9 settings
                byte[] controllerSettings = MemoryRead(FentevoSDKV9.SDKV9TableM.Settings,
                    FentevoV9Definitions.OFFSET_SYSTEM_SETUP_NETWORK, _DefinitionsV9.DefNetwork.GetRecordSize(), 3);
                foreach (String parameter in _DefinitionsV9.DefNetwork.GetTableItems().Select(i => i.Key))
                {
                    var value = _DefinitionsV9.DefNetwork.GetValue(controllerSettings, parameter);
                    String strValue;

                    switch (parameter)
                    {
                        case "IPV4Address":
                        case "IPV4Netmask":
                        case "IPV4Gateway":
                        case "IPV4DNS1":
                        case "IPV4DNS2":
                        case "IPV4StreamAddress1":
                        case "IPV4StreamAddress2":
                        case "IPV4StreamAddress3":
                            strValue = new IPAddress((byte[])value).ToString();
                            break;
                        case "IPV4NetTimeout":
                            strValue = ((UInt16)value * 100).ToString();
                            break;
                        case "IPV4NetPort":
                        case "IPV4NetPort2":
                        case "IPV4NetPort3":
                        case "IPV4StreamNetPort":
                            strValue = ((UInt16)value).ToString();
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
                            strValue = ((byte)value) > 0 ? "true" : "false";
                            break;
                        case "IPV4NetEnable":
                            strValue = ((byte)value) == 0x5A ? "true" : "false";
                            break;
                        default:
                            continue;
                    }
                    settings.Add(parameter, strValue);
                }
                return settings;
            }
            catch
            {
                throw;
            }
            finally
            {
                _ProtocolReader = alreadyProtocolReader;
                _ProtocolReaderAddress = alreadyProtocolReaderAddress;
            }
        }

        public void UpdateNetSettings(FentevoData newControllerSettings, bool protocolReader = false, byte protocolReaderAddress = 0)
        {
            var alreadyProtocolReader = _ProtocolReader;
            var alreadyProtocolReaderAddress = _ProtocolReaderAddress;
            try
            {
                _ProtocolReader = protocolReader;
                _ProtocolReaderAddress = protocolReaderAddress;

                // V9 settings
                byte[] controllerSettings = MemoryRead(FentevoSDKV9.SDKV9TableM.Settings,
                    FentevoV9Definitions.OFFSET_SYSTEM_SETUP_NETWORK, _DefinitionsV9.DefNetwork.GetRecordSize(), 3);
                // Merges new values into the record just read, so fields not given keep their
                // stored values. Values that do not parse are skipped without an error.
                foreach (FentevoDataItem setting in newControllerSettings.ToDataItemList())
                {
                    object value;
                    switch (setting.Keyword)
                    {
                        case "IPV4Address":
                        case "IPV4Netmask":
                        case "IPV4Gateway":
                        case "IPV4DNS1":
                        case "IPV4DNS2":
                        case "IPV4StreamAddress1":
                        case "IPV4StreamAddress2":
                        case "IPV4StreamAddress3":
                            IPAddress rawV4Address;
                            if (!IPAddress.TryParse(setting.Value, out rawV4Address))
                                continue;
                            value = rawV4Address.GetAddressBytes();
                            break;

                        case "IPV4NetTimeout":
                            uint rawUInt;
                            if (!uint.TryParse(setting.Value, out rawUInt))
                                continue;
                            // Stored in units of 100 with truncation: 3050 becomes 30 and reads
                            // back through GetNetSettings as 3000.
                            value = rawUInt / 100;
                            break;
                        case "IPV4NetPort":
                        case "IPV4NetPort2":
                        case "IPV4NetPort3":
                        case "IPV4StreamNetPort":
                            ushort rawUShort;
                            if (!ushort.TryParse(setting.Value, out rawUShort))
                                continue;
                            value = rawUShort;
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
                            bool rawBool;
                            if (!bool.TryParse(setting.Value, out rawBool))
                                continue;
                            value = rawBool;
                            break;
                        case "IPV4NetEnable":
                            bool rawBool2;
                            if (!bool.TryParse(setting.Value, out rawBool2))
                                continue;
                            // NetEnable true is stored as 0x5A and false as 0xFF, the reverse of
                            // the check in GetNetSettings.
                            value = rawBool2 ? 0x5A : 0xFF;
                            break;
                        default:
                            continue;
                    }
                    _DefinitionsV9.DefNetwork.SetValue(ref controllerSettings, setting.Keyword, value);
                }
                newControllerSettings.TryGetValue("WifiSSID", out var ssid);
                newControllerSettings.TryGetValue("WifiPassword", out var wifiPassword);
                if (!String.IsNullOrEmpty(ssid) || !String.IsNullOrEmpty(wifiPassword))
                {
                    // SSID and password are written only when they are shorter than 16 bytes in UTF-8.
                    // Each goes into its own 16-byte zero-filled slot, so at least one trailing
                    // zero remains. Longer values are skipped without an error.
                    if (!String.IsNullOrEmpty(ssid) && Encoding.UTF8.GetByteCount(ssid) < 16)
                    {
                        byte[] data = Encoding.UTF8.GetBytes(ssid);
                        byte[] padded = new byte[16];
                        for (int i = 0; i < data.Length; ++i)
                        {
                            padded[i] = data[i];
                        }
                        MemoryPacketReWrite(FentevoSDKV9.SDKV9TableM.Keys, (uint)FentevoV9Definitions.OFFSET_KEYS_WIFI_SSID, padded, 1, false, false);
                    }
                    if (!String.IsNullOrEmpty(wifiPassword) && Encoding.UTF8.GetByteCount(wifiPassword) < 16)
                    {
                        byte[] data = Encoding.UTF8.GetBytes(wifiPassword);
                        byte[] padded = new byte[16];
                        for (int i = 0; i < data.Length; ++i)
                        {
                            padded[i] = data[i];
                        }
                        MemoryPacketReWrite(FentevoSDKV9.SDKV9TableM.Keys, (uint)FentevoV9Definitions.OFFSET_KEYS_WIFI_PASSWORD, padded, 1, false, false);
                    }
                }
                // The whole network record is written back in one call, after any Wi-Fi writes to
                // the Keys table.
                MemoryWrite(FentevoSDKV9.SDKV9TableM.Settings,
                    FentevoV9Definitions.OFFSET_SYSTEM_SETUP_NETWORK, controllerSettings);

                Log(Message.NFO3, "UpdateNetSettings completed!", "UpdateNetSettings", DeviceId);

                this.Settings = null; // clear buffered settings to re-read
            }
            catch
            {
                throw;
            }
            finally
            {
                _ProtocolReader = alreadyProtocolReader;
                _ProtocolReaderAddress = alreadyProtocolReaderAddress;
            }
        }

        /// <summary>
        /// MAC-table counterpart of GetNetSettings, reading from offset 0. The MAC address is shown
        /// as colon-separated upper-case hex pairs, from BitConverter.ToString with its dashes
        /// replaced.
        /// </summary>
        public FentevoData GetMACSettings(bool protocolReader = false, byte protocolReaderAddress = 0)
        {

            var alreadyProtocolReader = _ProtocolReader;
            var alreadyProtocolReaderAddress = _ProtocolReaderAddress;
            try
            {
                _ProtocolReader = protocolReader;
                _ProtocolReaderAddress = protocolReaderAddress;
                // New table format
                var settings = new FentevoData();

                // V9 settings
                byte[] controllerSettings = MemoryRead(FentevoSDKV9.SDKV9TableM.MAC,
                    0, _DefinitionsV9.DefMAC.GetRecordSize(), 3);
                foreach (String parameter in _DefinitionsV9.DefMAC.GetTableItems().Select(i => i.Key))
                {
                    var value = _DefinitionsV9.DefMAC.GetValue(controllerSettings, parameter);
                    String strValue;

                    switch (parameter)
                    {
                        case "MACAddress":
                            strValue = BitConverter.ToString((byte[])value).Replace('-', ':');
                            break;
                        case "MACIPV4Address":
                        case "MACIPV4Netmask":
                        case "MACIPV4Gateway":
                        case "MACIPV4DNS1":
                        case "MACIPV4DNS2":
                            strValue = new IPAddress((byte[])value).ToString();
                            break;
                        case "MACIPV4NetTimeout":
                            strValue = ((UInt16)value * 100).ToString();
                            break;
                        case "MACIPV4NetPort":
                        case "MACIPV4NetPort2":
                        case "MACIPV4NetPort3":
                            strValue = ((UInt16)value).ToString();
                            break;
                        case "MACFlagsInvertedClock":
                        case "MACFlagsDHCP":
                        case "MACFlagsInvertedPixel":
                        case "MACFlagsCloudMode":
                        case "MACFlagsDisableV7":
                        case "MACFlagsShuffleKeys":
                        case "MACFlagsTemperatureRecording":
                        case "MACFlagsCurrentRecording":
                        case "MACFlagsVoltageRecording":
                            strValue = ((byte)value) > 0 ? "true" : "false";
                            break;
                        case "MACIPV4NetEnable":
                            strValue = ((byte)value) == 0x5A ? "true" : "false";
                            break;
                        default:
                            continue;
                    }
                    settings.Add(parameter, strValue);
                }
                return settings;
            }
            catch
            {
                throw;
            }
            finally
            {
                _ProtocolReader = alreadyProtocolReader;
                _ProtocolReaderAddress = alreadyProtocolReaderAddress;
            }
        }

        /// <summary>
        /// MAC-table counterpart of UpdateNetSettings, without Wi-Fi. A MACAddress is taken only
        /// when it starts with 0C:04:00, in any case; otherwise it is skipped. Each colon-separated
        /// part is parsed as hex, so a part that is not a one-byte hex value throws and stops the
        /// update before anything is written.
        /// </summary>
        public void UpdateMACSettings(FentevoData newMACSettings, bool protocolReader = false, byte protocolReaderAddress = 0)
        {
            var alreadyProtocolReader = _ProtocolReader;
            var alreadyProtocolReaderAddress = _ProtocolReaderAddress;
            try
            {
                _ProtocolReader = protocolReader;
                _ProtocolReaderAddress = protocolReaderAddress;
                Log(Message.NFO3, "UpdateMACSettings In ", "UpdateMACSettings", DeviceId);


                // V9 settings
                byte[] controllerSettings = MemoryRead(FentevoSDKV9.SDKV9TableM.MAC,
                    0, _DefinitionsV9.DefMAC.GetRecordSize(), 3);
                foreach (FentevoDataItem setting in newMACSettings.ToDataItemList())
                {
                    object value;
                    switch (setting.Keyword)
                    {
                        case "MACAddress":
                            if (!setting.Value.StartsWith("0C:04:00", StringComparison.OrdinalIgnoreCase))
                                continue;
                            value = setting.Value.Split(':').Select(b => Convert.ToByte(b, 16)).ToArray();
                            break;

                        case "MACIPV4Address":
                        case "MACIPV4Netmask":
                        case "MACIPV4Gateway":
                        case "MACIPV4DNS1":
                        case "MACIPV4DNS2":
                            IPAddress rawIPV4Address;
                            if (!IPAddress.TryParse(setting.Value, out rawIPV4Address))
                                continue;
                            value = rawIPV4Address.GetAddressBytes();
                            break;

                        case "MACIPV4NetTimeout":
                            uint rawUInt;
                            if (!uint.TryParse(setting.Value, out rawUInt))
                                continue;
                            value = rawUInt / 100;
                            break;
                        case "MACIPV4NetPort":
                        case "MACIPV4NetPort2":
                        case "MACIPV4NetPort3":
                            ushort rawUShort;
                            if (!ushort.TryParse(setting.Value, out rawUShort))
                                continue;
                            value = rawUShort;
                            break;
                        case "MACFlagsInvertedClock":
                        case "MACFlagsDHCP":
                        case "MACFlagsInvertedPixel":
                        case "MACFlagsCloudMode":
                        case "MACFlagsDisableV7":
                        case "MACFlagsShuffleKeys":
                        case "MACFlagsTemperatureRecording":
                        case "MACFlagsCurrentRecording":
                        case "MACFlagsVoltageRecording":
                            bool rawBool;
                            if (!bool.TryParse(setting.Value, out rawBool))
                                continue;
                            value = rawBool;
                            break;
                        case "MACIPV4NetEnable":
                            bool rawBool2;
                            if (!bool.TryParse(setting.Value, out rawBool2))
                                continue;
                            value = rawBool2 ? 0x5A : 0xFF;
                            break;
                        default:
                            continue;
                    }
                    _DefinitionsV9.DefMAC.SetValue(ref controllerSettings, setting.Keyword, value);
                }
                // The merged MAC record is written back whole from offset 0, and the cached
                // Settings are then cleared.
                MemoryWrite(FentevoSDKV9.SDKV9TableM.MAC,
                    0, controllerSettings);

                Log(Message.NFO3, "UpdateMACSettings completed!", "UpdateMACSettings", DeviceId);

                this.Settings = null; // clear buffered settings to re-read
            }
            catch
            {
                throw;
            }
            finally
            {
                _ProtocolReader = alreadyProtocolReader;
                _ProtocolReaderAddress = alreadyProtocolReaderAddress;
            }
        }


        /// <summary>
        /// Table transport for everything in this class, implemented by each derived driver.
        /// </summary>
        public abstract void MemoryWrite(FentevoSDKV9.SDKV9TableM table, int offset, byte[] memory, int chunkSize = 0, OperationProgress.OnProgress callbackOnOperationProgress = null, OperationProgress progress = null);
        public abstract byte[] MemoryRead(FentevoSDKV9.SDKV9TableM table, int offset, int length, int retry, OperationProgress.OnProgress callbackOnOperationProgress = null, OperationProgress progress = null);
        public abstract void MemoryPacketReWrite(FentevoSDKV9.SDKV9TableM table, UInt32 offset, byte[] memory, Int32 retry, bool writeBack, bool wait);
        /// <summary>
        /// GetUser treats a negative result as not found and otherwise uses it as the user-table
        /// offset.
        /// </summary>
        public abstract int FindCard(string code, int retry);
        public abstract FentevoData GetSettings(bool protocolReader = false, byte protocolReaderAddress = 0);
        public abstract void MemoryCardWrite(int address, byte[] memory, int retry, bool writeBack, bool wait);
        /// <summary>
        /// The only call made here is CarbonCopy(false), from the commit step of SetUser.
        /// </summary>
        public abstract void CarbonCopy(bool reset);

        /// <summary>
        /// Setup keys whose macro numbers PrepareV9Settings moves from web numbering to controller
        /// numbering.
        /// </summary>
        public static String[] SetupMacroKeys = { "StartMacro", "IOResetMacro", "LEqMacro", "GtMacro" };
    }
}
