/*
 * Describes where data lives in V7 and V9 controller memory and how each record or packet in it is
 * laid out byte by byte. Static int fields give the base address of each memory region, and some
 * V9 addresses are built by adding section offsets taken from FentevoV9Definitions to
 * V9_ADDRESS_SETTINGS. The constructor fills per-instance FentevoByteTable objects, each mapping a
 * field name to an offset inside one record, a type and width, and for packed flags a binary mask
 * string. Enums and further static constants supply function codes, macro values, calibration
 * strings and table numbers. The static addresses are shared by all instances, while every
 * instance builds its own tables in its constructor.
 */
using System;
using PelmeRia.Controllers.V9;

namespace PelmeRia.Controllers.V7
{
    /// <summary>
    /// Data description for v7 controller
    /// </summary>
    public class FentevoV7Definitions
    {
        /// <summary>
        /// Base of the V7 settings region; the three fields after it add fixed offsets to it. These
        /// are plain public static fields, not const or readonly, and the derived sums are computed
        /// once when the class is first initialised, so assigning a new value to ADDRESS_SETTINGS
        /// at run time leaves ADDRESS_SETTINGS_ADDRESS and the others at their old values, for
        /// example 0x20008.
        /// </summary>
        public static int ADDRESS_SETTINGS = 0x20000;
        /// <summary>
        /// Offset 8 is the byte that DefSettings names "Address", so 0x20000 + 8 = 0x20008 points
        /// straight at that byte; moving the field in one place means moving it in the other too.
        /// </summary>
        public static int ADDRESS_SETTINGS_ADDRESS = ADDRESS_SETTINGS + 8;
        /// <summary>
        /// 181 is 0xB5, the offset DefSettings gives to "ControllerLang", so this address is
        /// 0x200B5 and agrees with that table entry.
        /// </summary>
        public static int ADDRESS_SETTINGS_LANGUAGE = ADDRESS_SETTINGS + 181;
        /// <summary>
        /// 224 is 0xE0, beyond the highest offset named in DefSettings (0xC1); the network fields
        /// have their own table, DefTerminalNetSettings, whose offsets start at zero.
        /// </summary>
        public static int ADDRESS_SETTINGS_NET = ADDRESS_SETTINGS + 224;
        /// <summary>
        /// The display, function and application addresses (0x28050, 0x28040, 0x28010) all fall in
        /// one 0x28000 block, and the V9 list below repeats each of them with the same value.
        /// </summary>
        public static int ADDRESS_DISPLAY = 0x28050;
        public static int ADDRESS_FUNCTION = 0x28040;
        /// <summary>
        /// DefEvent's named fields run from byte 0 to byte 7: DateTime at 0 to 3, the packed key
        /// byte at 4 and Card at 5 to 7.
        /// </summary>
        public static int ADDRESS_EVENTS = 0x50000;
        /// <summary>
        /// DefUser's named fields reach byte 23, the last byte of the 13-byte Name that starts at
        /// 11.
        /// </summary>
        public static int ADDRESS_USERS = 0x80000;
        public static int ADDRESS_TIMES = 0x10008;
        /// <summary>
        /// Structures, event macros and holidays sit at 0x14000, 0x18000 and 0x1C000, 0x4000 apart;
        /// the V9 list keeps the same three values.
        /// </summary>
        public static int ADDRESS_STRUCTURES = 0x14000;
        public static int ADDRESS_HOLIDAYS = 0x1C000;
        public static int ADDRESS_APPLICATION = 0x28010;
        public static int ADDRESS_EVENT_MACROS = 0x18000;
        public static int ADDRESS_MACROS = 0x24000;
        /// <summary>
        /// Key types have a base address only in the V7 list; no V9_ counterpart is declared.
        /// </summary>
        public static int ADDRESS_KEY_TYPES = 0x38000;
        /// <summary>
        /// Two firmware addresses exist side by side, 0x70000 and 0x100000, and the V9 list repeats
        /// both unchanged.
        /// </summary>
        public static int ADDRESS_FIRMWARE = 0x70000;
        public static int ADDRESS_FIRMWARE_BIG = 0x100000;
        public static int ADDRESS_TEXTS = 0x2C000;

        /// <summary>
        /// Memory addresses specific for 9-series controller
        /// </summary>
        public static int V9_ADDRESS_SETTINGS = 0x34000;
        /// <summary>
        /// V9 settings start at 0x34000 instead of V7's 0x20000, and the fields from here to
        /// V9_ADDRESS_SETTINGS_FLAGS add offsets that line up with V9DefSettings: +2 is its
        /// "Address" byte, giving 0x34002.
        /// </summary>
        public static int V9_ADDRESS_SETTINGS_ADDRESS = V9_ADDRESS_SETTINGS + 2;
        /// <summary>
        /// +5 and +6 are the CommParity and CommStop bytes of V9DefSettings, 0x34005 and 0x34006;
        /// changing one layout without the other would make these addresses and the table disagree.
        /// </summary>
        public static int V9_ADDRESS_SETTINGS_COMM_PARITY = V9_ADDRESS_SETTINGS + 5;
        public static int V9_ADDRESS_SETTINGS_COMM_STOP = V9_ADDRESS_SETTINGS + 6;
        /// <summary>
        /// +8 matches the "ControllerLang" entry at 0x8, the V9 counterpart of V7's
        /// ADDRESS_SETTINGS_LANGUAGE at offset 181.
        /// </summary>
        public static int V9_ADDRESS_SETTINGS_LANGUAGE = V9_ADDRESS_SETTINGS + 8;
        /// <summary>
        /// 28 is 0x1C, where V9DefSettings places "CommBaud" as a four-byte "long", so the value
        /// spans 0x3401C to 0x3401F.
        /// </summary>
        public static int V9_ADDRESS_SETTINGS_COMM_BAUD = V9_ADDRESS_SETTINGS + 28;
        /// <summary>
        /// 32 is 0x20, the first flag byte (FlagsCTRBuzzer to FlagsTamper) in V9DefSettings; more
        /// flag bytes follow at 0x21 to 0x24.
        /// </summary>
        public static int V9_ADDRESS_SETTINGS_FLAGS = V9_ADDRESS_SETTINGS + 32;
        /// <summary>
        /// The reader section offset is taken from FentevoV9Definitions, and the constructor also
        /// starts the sixteen 16-byte reader blocks of V9DefSettings at it, so one value places
        /// both the absolute address and the table offsets.
        /// </summary>
        public static int V9_ADDRESS_SETTINGS_READERS_OFFSET = FentevoV9Definitions.OFFSET_SYSTEM_SETUP_READERS;
        /// <summary>
        /// The V9 offsets in these lines come from FentevoV9Definitions. Static fields of this
        /// class are set in declaration order, so each derived address has to stay below its base.
        /// If V9_ADDRESS_SETTINGS_READERS moved above V9_ADDRESS_SETTINGS, it would be computed
        /// from zero.
        /// </summary>
        public static int V9_ADDRESS_SETTINGS_READERS = V9_ADDRESS_SETTINGS + V9_ADDRESS_SETTINGS_READERS_OFFSET;
        /// <summary>
        /// Same pattern for doors: the offset comes from FentevoV9Definitions and the constructor
        /// starts its sixteen 16-byte door blocks there, so this address and the "DoorNNumber"
        /// entries agree.
        /// </summary>
        public static int V9_ADDRESS_SETTINGS_DOORS_OFFSET = FentevoV9Definitions.OFFSET_SYSTEM_SETUP_DOORS;
        public static int V9_ADDRESS_SETTINGS_DOORS = V9_ADDRESS_SETTINGS + V9_ADDRESS_SETTINGS_DOORS_OFFSET;
        
        /// <summary>
        /// Fixed section offsets
        /// </summary>
        public static int V9_ADDRESS_SETTINGS_FIXED_OFFSET = FentevoV9Definitions.OFFSET_SYSTEM_SETUP_FIXED;
        /// <summary>
        /// The fixed section has its own table, V9DefFixed, whose offsets count from zero at this
        /// address; FONTTHICKNESS and COLORS below are built from it with the same offsets that
        /// V9DefFixed uses.
        /// </summary>
        public static int V9_ADDRESS_SETTINGS_FIXED = V9_ADDRESS_SETTINGS + V9_ADDRESS_SETTINGS_FIXED_OFFSET;
        /// <summary>
        /// Unlike the readers, doors and fixed section, the network offset is added inline with no
        /// separate _OFFSET field; V9DefTerminalNetSettings describes offsets 0x00 to 0x2D of that
        /// block.
        /// </summary>
        public static int V9_ADDRESS_SETTINGS_NET = V9_ADDRESS_SETTINGS + FentevoV9Definitions.OFFSET_SYSTEM_SETUP_NETWORK;
        /// <summary>
        /// FIXED + 2 is the byte V9DefFixed calls FTTextbox, and the two-entry V9DefFontThickness
        /// table (FTTextbox at 0, FTButtons at 1) covers the same bytes as V9DefFixed offsets 2 and
        /// 3.
        /// </summary>
        public static int V9_ADDRESS_SETTINGS_FONTTHICKNESS = V9_ADDRESS_SETTINGS_FIXED + 0x2;
        /// <summary>
        /// FIXED + 80 follows SystemSetupChecksum, the word at fixed offsets 78 and 79 (0x4E); the
        /// five four-byte entries of V9DefColors then take fixed offsets 80 to 99.
        /// </summary>
        public static int V9_ADDRESS_SETTINGS_COLORS = V9_ADDRESS_SETTINGS_FIXED + 80;

        /// <summary>
        /// Master data has a base only on the V9 side, 0x30000, below the V9 settings at 0x34000.
        /// </summary>
        public static int V9_ADDRESS_MASTER = 0x30000;
        /// <summary>
        /// From here to V9_ADDRESS_TEXTS every value equals its V7 namesake (display 0x28050,
        /// events 0x50000, users 0x80000 and so on); they are separate fields, so changing one list
        /// does not change the other.
        /// </summary>
        public static int V9_ADDRESS_DISPLAY = 0x28050;
        public static int V9_ADDRESS_FUNCTION = 0x28040;       
        public static int V9_ADDRESS_EVENTS = 0x50000;
        public static int V9_ADDRESS_USERS = 0x80000;
        public static int V9_ADDRESS_TIMES = 0x10008;
        public static int V9_ADDRESS_STRUCTURES = 0x14000;
        public static int V9_ADDRESS_HOLIDAYS = 0x1C000;
        public static int V9_ADDRESS_APPLICATION = 0x28010;
        public static int V9_ADDRESS_EVENT_MACROS = 0x18000;
        public static int V9_ADDRESS_MACROS = 0x24000;
        public static int V9_ADDRESS_FIRMWARE = 0x70000;
        public static int V9_ADDRESS_FIRMWARE_BIG = 0x100000;       
        public static int V9_ADDRESS_TEXTS = 0x2C000;
        /// <summary>
        /// The screen keypad, MAC and records regions sit 0x4000 apart at 0x40000, 0x44000 and
        /// 0x48000, between the V9 settings and the events region.
        /// </summary>
        public static int V9_ADDRESS_SCREEN_KEYPAD = 0x40000;
        public static int V9_ADDRESS_MAC = 0x44000;
        public static int V9_ADDRESS_RECORDS = 0x048000;
        /// <summary>
        /// +000 is a decimal zero written with three digits, so finger status starts at the records
        /// base itself, 0x48000.
        /// </summary>
        public static int V9_ADDRESS_FINGER_STATUS = V9_ADDRESS_RECORDS + 000;
        /// <summary>
        /// Finger template is RECORDS + 0x80 = 0x48080; V9_ADDRESS_RECORDS_CARD_DATA below reaches
        /// the same 0x48080 through RECORDS_CARD + 0x40.
        /// </summary>
        public static int V9_ADDRESS_FINGER_TEMPLATE = V9_ADDRESS_RECORDS + 0x80;
        public static int V9_ADDRESS_FINGER_IMAGE = V9_ADDRESS_RECORDS + 0x28001;
        /// <summary>
        /// The card area is 0x48040, 0x40 after the records base, and its data address adds another
        /// 0x40.
        /// </summary>
        public static int V9_ADDRESS_RECORDS_CARD = V9_ADDRESS_RECORDS + 0x40;
        public static int V9_ADDRESS_RECORDS_CARD_DATA = V9_ADDRESS_RECORDS_CARD + 0x40;
        /// <summary>
        /// Names lie at 0x800000, far above every other address here; V9DefNames describes a
        /// 64-byte NameData block.
        /// </summary>
        public static int V9_ADDRESS_NAMES = 0x800000;

        /// <summary>
        /// 0x2001E is ADDRESS_SETTINGS + 0x1E, the offset DefSettings gives to the two-byte
        /// "FirstLife" word, so this address names the same bytes.
        /// </summary>
        public static int ADDRESS_FACTORY_DEFAULTS = 0x2001E;

        /// <summary>
        /// Offsets for all main elements in controller memory
        /// </summary>
        #region
        public FentevoByteTable DefBaseCommand = new FentevoByteTable(false);
        /// <summary>
        /// The tables are instance fields built when the object is made; the Def* tables pass false
        /// and the V9Def* tables pass true to FentevoByteTable. Each starts empty and gets its
        /// items only in the constructor below.
        /// </summary>
        public FentevoByteTable DefMemoryPacketRead = new FentevoByteTable(false);
        public FentevoByteTable DefSettings = new FentevoByteTable(false);
        public FentevoByteTable DefTerminalNetSettings = new FentevoByteTable(false);
        public FentevoByteTable DefStatus = new FentevoByteTable(false);
        public FentevoByteTable DefApplication = new FentevoByteTable(false);
        public FentevoByteTable DefClearTable = new FentevoByteTable(false);
        public FentevoByteTable DefSetTime = new FentevoByteTable(false);
        public FentevoByteTable DefDisplayMemory = new FentevoByteTable(false);
        public FentevoByteTable DefEvent = new FentevoByteTable(false);
        public FentevoByteTable DefStatusAndEvents = new FentevoByteTable(false);
        public FentevoByteTable DefExecuteFunction = new FentevoByteTable(false);
        public FentevoByteTable DefUser = new FentevoByteTable(false);
        public FentevoByteTable DefInterval = new FentevoByteTable(false);
        public FentevoByteTable DefStructure = new FentevoByteTable(false);
        public FentevoByteTable DefHoliday = new FentevoByteTable(false);
        public FentevoByteTable DefMacro = new FentevoByteTable(false);
        public FentevoByteTable DefEventMacro = new FentevoByteTable(false);
        public FentevoByteTable DefFindCard = new FentevoByteTable(false);
        public FentevoByteTable DefSetPresent = new FentevoByteTable(false);
        public FentevoByteTable DefMemoryCardWrite = new FentevoByteTable(false);
        public FentevoByteTable DefWriteTexts = new FentevoByteTable(false);
        public FentevoByteTable DefKeyTypes = new FentevoByteTable(false);
        /// <summary>
        /// V9 tables begin here, each created with true; only V9DefSettings also gets a record
        /// size, set at the start of its section in the constructor.
        /// </summary>
        public FentevoByteTable V9DefSettings = new FentevoByteTable(true);
        public FentevoByteTable V9DefFixed = new FentevoByteTable(true);
        public FentevoByteTable V9DefMaster = new FentevoByteTable(true);
        public FentevoByteTable V9DefTerminalNetSettings = new FentevoByteTable(true);
        public FentevoByteTable V9DefTerminalMACSettings = new FentevoByteTable(true);
        public FentevoByteTable V9DefFingerprintSettings = new FentevoByteTable(true);
        public FentevoByteTable V9DefScreenKeyboard = new FentevoByteTable(true);
        public FentevoByteTable V9DefProtocolCardStatus = new FentevoByteTable(true);
        public FentevoByteTable V9DefProtocolCardData = new FentevoByteTable(true);
        public FentevoByteTable V9DefRWCardSettings = new FentevoByteTable(true);
        public FentevoByteTable V9DefNames = new FentevoByteTable(true);
        public FentevoByteTable V9DefFontThickness = new FentevoByteTable(true);
        public FentevoByteTable V9DefColors = new FentevoByteTable(true);

        public static int CONST_TEXTS_MAX_LENGTH = 4096;
        public static int CONST_FIRST_BUTTON_OFFSET = 21;
        public static int CONST_ZERO_BUTTON_OFFSET = 32;
        public static int CONST_DOORSWITCH_EVENTS_OFFSET = 37;
        public static int CONST_POS_PRINTER_OFFSET = 61;

        /// <summary>
        /// Special macro values
        /// </summary>
        public static int MacroClearTime = 0xffff;

        /// <summary>
        /// Field initializers run before this body, so every table already exists when Add is
        /// called. The body takes no parameters and has no branches outside its loops; it adds
        /// items in a fixed order, partly from loops whose keys are built by concatenation or
        /// String.Format, so renaming a keyword array or loop prefix changes the lookup keys as
        /// well.
        /// </summary>
        public FentevoV7Definitions()
        {
            #region Base definitions
            // V7 Definitions
            DefBaseCommand.Add("Const", new FentevoByteTableItem(0x00));
            // DefBaseCommand has just two bytes, Const and Const2; DefSetTime and DefSetPresent
            // open with the same pair and then add their own fields.
            DefBaseCommand.Add("Const2", new FentevoByteTableItem(0x01));

            // Const at 0, then single bytes A2, A1 and A0 at offsets 1 to 3, in that order.
            DefMemoryPacketRead.Add("Const", new FentevoByteTableItem(0x00));
            DefMemoryPacketRead.Add("A2", new FentevoByteTableItem(0x01));
            DefMemoryPacketRead.Add("A1", new FentevoByteTableItem(0x02));
            DefMemoryPacketRead.Add("A0", new FentevoByteTableItem(0x03));
            // Length is a two-byte word at 4 and 5, and Data starts at 6 with a length of 0, so
            // the data field's size is not fixed by the table.
            DefMemoryPacketRead.Add("Length", new FentevoByteTableItem(0x04, "word", 2, 0xff));
            DefMemoryPacketRead.Add("Data", new FentevoByteTableItem(0x06, "data", 0, 0xff));

            // The write layout repeats bytes 0 to 3 of the read packet but has no Length word;
            // Data follows straight after at offset 4, again with length 0.
            DefMemoryCardWrite.Add("Const", new FentevoByteTableItem(0x00));
            DefMemoryCardWrite.Add("A2", new FentevoByteTableItem(0x01));
            DefMemoryCardWrite.Add("A1", new FentevoByteTableItem(0x02));
            DefMemoryCardWrite.Add("A0", new FentevoByteTableItem(0x03));            
            DefMemoryCardWrite.Add("Data", new FentevoByteTableItem(0x04, "data", 0, 0xff));

            // Two bytes: Const and the Table byte at offset 1; the TABLE_ constants at the end of
            // the class run from 1 to 99, all within one byte.
            DefClearTable.Add("Const", new FentevoByteTableItem(0x00));
            DefClearTable.Add("Table", new FentevoByteTableItem(0x01));

            // After Const and Const2, one byte each for year, month, day, hour, minute, second and
            // day of week at offsets 2 to 8.
            DefSetTime.Add("Const", new FentevoByteTableItem(0x00));
            DefSetTime.Add("Const2", new FentevoByteTableItem(0x01));
            DefSetTime.Add("Year", new FentevoByteTableItem(0x02));
            DefSetTime.Add("Month", new FentevoByteTableItem(0x03));
            DefSetTime.Add("Day", new FentevoByteTableItem(0x04));
            DefSetTime.Add("Hour", new FentevoByteTableItem(0x05));
            DefSetTime.Add("Minute", new FentevoByteTableItem(0x06));
            DefSetTime.Add("Second", new FentevoByteTableItem(0x07));
            DefSetTime.Add("DayOfWeek", new FentevoByteTableItem(0x08));

            // CountH at offset 2 comes before CountL at offset 3, so the high byte is stored
            // first.
            DefSetPresent.Add("Const", new FentevoByteTableItem(0x00));
            DefSetPresent.Add("Const2", new FentevoByteTableItem(0x01));
            DefSetPresent.Add("CountH", new FentevoByteTableItem(0x02));
            DefSetPresent.Add("CountL", new FentevoByteTableItem(0x03));
            DefSetPresent.Add("Unused1", new FentevoByteTableItem(0x04));
            DefSetPresent.Add("Unused2", new FentevoByteTableItem(0x04));
            #endregion

            #region Controller Settings
            // Controller Settings 0-197
            DefSettings.Add("Memory", new FentevoByteTableItem(0));

            // Paths and door switch settings (Addr. 00001)
            DefSettings.Add("PathAfterReader", new FentevoByteTableItem(1, "byte", 1, "00000001"));
            DefSettings.Add("PathAfterDoorSwitch", new FentevoByteTableItem(1, "byte", 1, "00000010"));
            DefSettings.Add("PathResetClear", new FentevoByteTableItem(1, "byte", 1, "00000100"));
            DefSettings.Add("PathClearAt00", new FentevoByteTableItem(1, "byte", 1, "00001000"));
            DefSettings.Add("PathGlobalAPB", new FentevoByteTableItem(1, "byte", 1, "00010000"));
            // PathUnused takes the top three bits, 11100000, so it and the five Path flags above
            // cover all eight bits of byte 1.
            DefSettings.Add("PathUnused", new FentevoByteTableItem(1, "byte", 1, "11100000"));
            // OutHEnabled, OutLEnabled, OutHPolarity and OutLPolarity are whole bytes at 2 to 5;
            // the eight door polarity bits after them split byte 5, the OutLPolarity byte, one bit
            // per door from bit 0.
            DefSettings.Add("OutHEnabled", new FentevoByteTableItem(2));
            DefSettings.Add("OutLEnabled", new FentevoByteTableItem(3));
            DefSettings.Add("OutHPolarity", new FentevoByteTableItem(4));
            DefSettings.Add("OutLPolarity", new FentevoByteTableItem(5));
            DefSettings.Add("OutPolarityDoor1", new FentevoByteTableItem(5, "byte", 1, "00000001"));
            DefSettings.Add("OutPolarityDoor2", new FentevoByteTableItem(5, "byte", 1, "00000010"));
            DefSettings.Add("OutPolarityDoor3", new FentevoByteTableItem(5, "byte", 1, "00000100"));
            DefSettings.Add("OutPolarityDoor4", new FentevoByteTableItem(5, "byte", 1, "00001000"));
            DefSettings.Add("OutPolarityDoor5", new FentevoByteTableItem(5, "byte", 1, "00010000"));
            DefSettings.Add("OutPolarityDoor6", new FentevoByteTableItem(5, "byte", 1, "00100000"));
            DefSettings.Add("OutPolarityDoor7", new FentevoByteTableItem(5, "byte", 1, "01000000"));
            DefSettings.Add("OutPolarityDoor8", new FentevoByteTableItem(5, "byte", 1, "10000000"));

            // Flags 1 (Addr. 00007)
            DefSettings.Add("FlagsCTRBuzzer", new FentevoByteTableItem(6, "byte", 1, "00000001"));
            DefSettings.Add("FlagsFire", new FentevoByteTableItem(6, "byte", 1, "00000010"));
            DefSettings.Add("FlagsSilentPrebreak", new FentevoByteTableItem(6, "byte", 1, "00000100"));
            DefSettings.Add("FlagsButtonEvent", new FentevoByteTableItem(6, "byte", 1, "00001000"));
            DefSettings.Add("FlagsSilentBreak", new FentevoByteTableItem(6, "byte", 1, "00010000"));
            DefSettings.Add("FlagsTACalculation", new FentevoByteTableItem(6, "byte", 1, "00100000"));
            DefSettings.Add("FlagsExitTime", new FentevoByteTableItem(6, "byte", 1, "01000000"));
            DefSettings.Add("FlagsTamper", new FentevoByteTableItem(6, "byte", 1, "10000000"));
            // Flags 2 (Addr. 00008)
            DefSettings.Add("Flags1Free1", new FentevoByteTableItem(7, "byte", 1, "00000001"));
            DefSettings.Add("Flags1Free2", new FentevoByteTableItem(7, "byte", 1, "00000010"));
            // Flags1Free1 and Flags1Free2 hold bits 0 and 1 of byte 7, and bits 2 to 7 carry named
            // flags, so every bit of the byte has a name.
            DefSettings.Add("FlagsDoubleRead", new FentevoByteTableItem(7, "byte", 1, "00000100"));
            DefSettings.Add("FlagsCurrentSensorOff", new FentevoByteTableItem(7, "byte", 1, "00001000"));
            DefSettings.Add("FlagsNoLCDDisplay", new FentevoByteTableItem(7, "byte", 1, "00010000"));
            DefSettings.Add("FlagsPCOpensDoor", new FentevoByteTableItem(7, "byte", 1, "00100000"));
            DefSettings.Add("FlagsRollCodeCheck", new FentevoByteTableItem(7, "byte", 1, "01000000"));
            DefSettings.Add("FlagsLinkCards", new FentevoByteTableItem(7, "byte", 1, "10000000"));

            // Address at byte 8 is the byte ADDRESS_SETTINGS_ADDRESS points to. Byte 9 follows
            // with one DBDoor bit per door, Door1 at bit 0 through Door8 at bit 7.
            DefSettings.Add("Address", new FentevoByteTableItem(8));
            DefSettings.Add("DBDoor1", new FentevoByteTableItem(9, "byte", 1, "00000001"));
            DefSettings.Add("DBDoor2", new FentevoByteTableItem(9, "byte", 1, "00000010"));
            DefSettings.Add("DBDoor3", new FentevoByteTableItem(9, "byte", 1, "00000100"));
            DefSettings.Add("DBDoor4", new FentevoByteTableItem(9, "byte", 1, "00001000"));
            DefSettings.Add("DBDoor5", new FentevoByteTableItem(9, "byte", 1, "00010000"));
            DefSettings.Add("DBDoor6", new FentevoByteTableItem(9, "byte", 1, "00100000"));
            DefSettings.Add("DBDoor7", new FentevoByteTableItem(9, "byte", 1, "01000000"));
            DefSettings.Add("DBDoor8", new FentevoByteTableItem(9, "byte", 1, "10000000"));
            // BCC7CryptByte takes the whole byte 10 with a numeric 0xff mask rather than a bit
            // string; offset 11 gets no name before CardLng at 0x0C.
            DefSettings.Add("BCC7CryptByte", new FentevoByteTableItem(10, "byte", 1, 0xff));
            DefSettings.Add("CardLng", new FentevoByteTableItem(0x0C));
            DefSettings.Add("TimeRecLng", new FentevoByteTableItem(0x0D));
            DefSettings.Add("Baud", new FentevoByteTableItem(0x0E));
            DefSettings.Add("MobiLife", new FentevoByteTableItem(0x0F));
            DefSettings.Add("StartMacro", new FentevoByteTableItem(0x10));
            DefSettings.Add("Events", new FentevoByteTableItem(0x11));
            // MaxCard is a two-byte word at 0x12 and 0x13, so the next item, Licence, starts at
            // 0x14.
            DefSettings.Add("MaxCard", new FentevoByteTableItem(0x12, "word", 2, 0xff));
            DefSettings.Add("Licence", new FentevoByteTableItem(0x14));
            DefSettings.Add("AlarmInp", new FentevoByteTableItem(0x15));
            DefSettings.Add("InpHEnabled", new FentevoByteTableItem(0x16));
            DefSettings.Add("InpLEnabled", new FentevoByteTableItem(0x17));
            // The eight Input*Enabled bits split byte 0x17, the same byte InpLEnabled reads whole;
            // Input0 is bit 0 and Input7 bit 7.
            DefSettings.Add("Input0Enabled", new FentevoByteTableItem(0x17, "byte", 1, "00000001"));
            DefSettings.Add("Input1Enabled", new FentevoByteTableItem(0x17, "byte", 1, "00000010"));
            DefSettings.Add("Input2Enabled", new FentevoByteTableItem(0x17, "byte", 1, "00000100"));
            DefSettings.Add("Input3Enabled", new FentevoByteTableItem(0x17, "byte", 1, "00001000"));
            DefSettings.Add("Input4Enabled", new FentevoByteTableItem(0x17, "byte", 1, "00010000"));
            DefSettings.Add("Input5Enabled", new FentevoByteTableItem(0x17, "byte", 1, "00100000"));
            DefSettings.Add("Input6Enabled", new FentevoByteTableItem(0x17, "byte", 1, "01000000"));
            DefSettings.Add("Input7Enabled", new FentevoByteTableItem(0x17, "byte", 1, "10000000"));
            DefSettings.Add("InpHPolarity", new FentevoByteTableItem(0x18));
            DefSettings.Add("InptLPolarity", new FentevoByteTableItem(0x19));
            // Door1 to Door4 each take two adjacent bits of byte 0x19, sensor then switch, so
            // DoorN uses bits 2(N-1) and 2(N-1)+1: Door3 has 00010000 and 00100000.
            DefSettings.Add("Door1NegSensor", new FentevoByteTableItem(0x19, "byte", 1, "00000001"));
            DefSettings.Add("Door1NegSwitch", new FentevoByteTableItem(0x19, "byte", 1, "00000010"));
            DefSettings.Add("Door2NegSensor", new FentevoByteTableItem(0x19, "byte", 1, "00000100"));
            DefSettings.Add("Door2NegSwitch", new FentevoByteTableItem(0x19, "byte", 1, "00001000"));
            DefSettings.Add("Door3NegSensor", new FentevoByteTableItem(0x19, "byte", 1, "00010000"));
            DefSettings.Add("Door3NegSwitch", new FentevoByteTableItem(0x19, "byte", 1, "00100000"));
            DefSettings.Add("Door4NegSensor", new FentevoByteTableItem(0x19, "byte", 1, "01000000"));
            DefSettings.Add("Door4NegSwitch", new FentevoByteTableItem(0x19, "byte", 1, "10000000"));
            DefSettings.Add("SummerDLS", new FentevoByteTableItem(0x1A));
            DefSettings.Add("AttumDLS", new FentevoByteTableItem(0x1B));
            DefSettings.Add("ComDelay", new FentevoByteTableItem(0x1C));
            DefSettings.Add("DxbBaud", new FentevoByteTableItem(0x1D));
            // FirstLife is the word at 0x1E and 0x1F, the bytes ADDRESS_FACTORY_DEFAULTS points
            // to.
            DefSettings.Add("FirstLife", new FentevoByteTableItem(0x1E, "word", 2, 0xff));
            DefSettings.Add("EvnRecLevel", new FentevoByteTableItem(0x20));
            DefSettings.Add("RdrStopFor", new FentevoByteTableItem(0x21));
            DefSettings.Add("CntVal", new FentevoByteTableItem(0x22, "word", 2, 0xff));
            DefSettings.Add("LEqMacro", new FentevoByteTableItem(0x24));
            DefSettings.Add("GtMacro", new FentevoByteTableItem(0x25));

            // Eighteen names; each becomes a key with a "Time" prefix, so T11 turns into "TimeT11"
            // and KeyManagerOpenFor into "TimeKeyManagerOpenFor".
            string[] TimeKeywords = { "EnergyFor", "OpenIn", "OpenFor", "AlarmIn", "UnblockFor", "AlarmDelayLine", "LCDTime", "LastCard", "AlarmPulse", "InputDelay", "T11", "T12", "T13", "T14", "T15", "T16", "KeyManagerOpenIn", "KeyManagerOpenFor" };
            // i runs from 1 to 23. The word for slot i sits at 0x30 + (i - 1) * 2, so i = 1 is at
            // 0x30 and i = 3 ("TimeOpenFor") at 0x34. The name comes from the array while i is
            // within its length (18), so slots 1 to 18 get names and slots 19 to 23 get "Time19" to
            // "Time23".
            for (int i = 1; i < 24; i++)
            {
                string key;
                if (i <= TimeKeywords.Length)
                    key = TimeKeywords[i - 1];
                else
                    key = i.ToString();
                DefSettings.Add(String.Format("Time{0}", key), new FentevoByteTableItem(0x30 + (i - 1) * 2, "word", 2, 0xff));
            }
            // 0x46 is slot 12 of the loop above (0x30 + 11 * 2), so TimeExitTime and TimeT12 name
            // the same word.
            DefSettings.Add("TimeExitTime", new FentevoByteTableItem(0x46, "word", 2, 0xff));
            // EnableUnicode uses an all-ones bit string, so it covers the whole byte at 0x5C.
            DefSettings.Add("EnableUnicode", new FentevoByteTableItem(0x5C, "byte", 1, "11111111"));

            // reader setup
            int offset = 0x60;
            // Ten readers, six bytes each, from 0x60: reader i starts at 0x60 + (i - 1) * 6, so
            // Reader3 is at 0x6C and Reader10 runs from 0x96 to 0x9B.
            for (int i = 1; i <= 10; i++)
            {
                string readerId = "Reader" + i;
                // CardType and Parameter split the first reader byte into low and high nibbles;
                // Parameter's trailing 4 is the lowest set bit of its mask, 11110000.
                DefSettings.Add(readerId + "CardType", new FentevoByteTableItem(offset, "byte", 1, "00001111"));
                DefSettings.Add(readerId + "Parameter", new FentevoByteTableItem(offset, "byte", 1, "11110000", 4));
                DefSettings.Add(readerId + "Tag", new FentevoByteTableItem(offset + 1));
                DefSettings.Add(readerId + "Invert", new FentevoByteTableItem(offset + 2, "byte", 1, "00000001"));
                DefSettings.Add(readerId + "2LED", new FentevoByteTableItem(offset + 2, "byte", 1, "00000010"));
                DefSettings.Add(readerId + "CounterMode", new FentevoByteTableItem(offset + 2, "byte", 1, "00000100"));
                DefSettings.Add(readerId + "Blocked", new FentevoByteTableItem(offset + 2, "byte", 1, "00001000"));
                // Direction is the two-bit field in bits 4 and 5, again tagged with 4, its lowest
                // bit; the other six bits of this byte are single flags.
                DefSettings.Add(readerId + "Direction", new FentevoByteTableItem(offset + 2, "byte", 1, "00110000", 4));
                DefSettings.Add(readerId + "KeyFunctions", new FentevoByteTableItem(offset + 2, "byte", 1, "01000000"));
                DefSettings.Add(readerId + "LastCard", new FentevoByteTableItem(offset + 2, "byte", 1, "10000000"));
                // UnblockSource reads byte +3 whole while UnblockSourceI0 to I7 give each of its
                // bits a name, I0 at bit 0.
                DefSettings.Add(readerId + "UnblockSource", new FentevoByteTableItem(offset + 3));
                DefSettings.Add(readerId + "UnblockSourceI0", new FentevoByteTableItem(offset + 3, "byte", 1, "00000001"));
                DefSettings.Add(readerId + "UnblockSourceI1", new FentevoByteTableItem(offset + 3, "byte", 1, "00000010"));
                DefSettings.Add(readerId + "UnblockSourceI2", new FentevoByteTableItem(offset + 3, "byte", 1, "00000100"));
                DefSettings.Add(readerId + "UnblockSourceI3", new FentevoByteTableItem(offset + 3, "byte", 1, "00001000"));
                DefSettings.Add(readerId + "UnblockSourceI4", new FentevoByteTableItem(offset + 3, "byte", 1, "00010000"));
                DefSettings.Add(readerId + "UnblockSourceI5", new FentevoByteTableItem(offset + 3, "byte", 1, "00100000"));
                DefSettings.Add(readerId + "UnblockSourceI6", new FentevoByteTableItem(offset + 3, "byte", 1, "01000000"));
                DefSettings.Add(readerId + "UnblockSourceI7", new FentevoByteTableItem(offset + 3, "byte", 1, "10000000"));
                // Output reads byte +4 whole and Door1 to Door8 name its bits; for Reader3 that
                // byte is 0x70.
                DefSettings.Add(readerId + "Output", new FentevoByteTableItem(offset + 4));
                DefSettings.Add(readerId + "Door1", new FentevoByteTableItem(offset + 4, "byte", 1, "00000001"));
                DefSettings.Add(readerId + "Door2", new FentevoByteTableItem(offset + 4, "byte", 1, "00000010"));
                DefSettings.Add(readerId + "Door3", new FentevoByteTableItem(offset + 4, "byte", 1, "00000100"));
                DefSettings.Add(readerId + "Door4", new FentevoByteTableItem(offset + 4, "byte", 1, "00001000"));
                DefSettings.Add(readerId + "Door5", new FentevoByteTableItem(offset + 4, "byte", 1, "00010000"));
                DefSettings.Add(readerId + "Door6", new FentevoByteTableItem(offset + 4, "byte", 1, "00100000"));
                DefSettings.Add(readerId + "Door7", new FentevoByteTableItem(offset + 4, "byte", 1, "01000000"));
                DefSettings.Add(readerId + "Door8", new FentevoByteTableItem(offset + 4, "byte", 1, "10000000"));
                // Only bits 0 and 1 of byte +5 are named, so the rest of the sixth byte of each
                // reader has no entry in the table.
                DefSettings.Add(readerId + "UserPlusPIN", new FentevoByteTableItem(offset + 5, "byte", 1, "00000001"));
                DefSettings.Add(readerId + "NotEndPulseOnOutput", new FentevoByteTableItem(offset + 5, "byte", 1, "00000010"));
                // The step of six is the per-reader block size; changing the block means changing
                // this step and the offsets inside the loop together, or blocks would overlap or
                // leave gaps.
                offset = offset + 6;
            }
            // 0xB5 is decimal 181, the offset ADDRESS_SETTINGS_LANGUAGE adds to ADDRESS_SETTINGS.
            DefSettings.Add("ControllerLang", new FentevoByteTableItem(0xB5));
            DefSettings.Add("RTCCalibrationDirection", new FentevoByteTableItem(0xC0, "byte", 1, "11111111"));
            DefSettings.Add("RTCCalibrationDiff"     , new FentevoByteTableItem(0xC1, "word", 16, 0xff));
            #endregion

            #region V9Settings
            // Controller Settings
            V9DefSettings.SetRecordSize(624);
            // Bytes 0x0 to 0xC are single-byte fields; those at 0x2, 0x5, 0x6 and 0x8 are also
            // reached by the V9_ADDRESS_SETTINGS_* static addresses.
            V9DefSettings.Add("DeviceType", new FentevoByteTableItem(0x0));
            V9DefSettings.Add("DeviceSubtype", new FentevoByteTableItem(0x1));
            V9DefSettings.Add("Address", new FentevoByteTableItem(0x2));
            V9DefSettings.Add("SummerDLS", new FentevoByteTableItem(0x3));
            V9DefSettings.Add("AutumnDLS", new FentevoByteTableItem(0x4));
            V9DefSettings.Add("CommParity", new FentevoByteTableItem(0x5));
            V9DefSettings.Add("CommStop", new FentevoByteTableItem(0x6));
            V9DefSettings.Add("ComDelay", new FentevoByteTableItem(0x7));
            V9DefSettings.Add("ControllerLang", new FentevoByteTableItem(0x8));
            V9DefSettings.Add("StartMacro", new FentevoByteTableItem(0x9));
            V9DefSettings.Add("LEqMacro", new FentevoByteTableItem(0xA));
            V9DefSettings.Add("GtMacro", new FentevoByteTableItem(0xB));
            V9DefSettings.Add("UserType", new FentevoByteTableItem(0xC));
            // 0x0D01 - 0x0D08 Door Motors mask (un)locked
            V9DefSettings.Add("DBDoor1", new FentevoByteTableItem(0x0D, "byte", 1, "00000001"));
            V9DefSettings.Add("DBDoor2", new FentevoByteTableItem(0x0D, "byte", 1, "00000010"));
            V9DefSettings.Add("DBDoor3", new FentevoByteTableItem(0x0D, "byte", 1, "00000100"));
            V9DefSettings.Add("DBDoor4", new FentevoByteTableItem(0x0D, "byte", 1, "00001000"));
            V9DefSettings.Add("DBDoor5", new FentevoByteTableItem(0x0D, "byte", 1, "00010000"));
            V9DefSettings.Add("DBDoor6", new FentevoByteTableItem(0x0D, "byte", 1, "00100000"));
            V9DefSettings.Add("DBDoor7", new FentevoByteTableItem(0x0D, "byte", 1, "01000000"));
            V9DefSettings.Add("DBDoor8", new FentevoByteTableItem(0x0D, "byte", 1, "10000000"));
            // 0x0E01 - 0x0E08 Wake-up settings
            V9DefSettings.Add("WakeUpNet", new FentevoByteTableItem(0x0E, "byte", 1, "00000001"));
            V9DefSettings.Add("WakeUpIO", new FentevoByteTableItem(0x0E, "byte", 1, "00000010"));
            V9DefSettings.Add("WakeUpFree1", new FentevoByteTableItem(0x0E, "byte", 1, "00000100"));
            V9DefSettings.Add("WakeUpFree2", new FentevoByteTableItem(0x0E, "byte", 1, "00001000"));
            V9DefSettings.Add("WakeUpFree3", new FentevoByteTableItem(0x0E, "byte", 1, "00010000"));
            V9DefSettings.Add("WakeUpFree4", new FentevoByteTableItem(0x0E, "byte", 1, "00100000"));
            V9DefSettings.Add("WakeUpFree5", new FentevoByteTableItem(0x0E, "byte", 1, "01000000"));
            V9DefSettings.Add("WakeUpFree6", new FentevoByteTableItem(0x0E, "byte", 1, "10000000"));
            // KeypadModel at 0x0F is followed by Dimmer at 0x11, so 0x10 has no name; 0x18 to 0x1B
            // are also skipped before CommBaud.
            V9DefSettings.Add("KeypadModel", new FentevoByteTableItem(0x0F));
            V9DefSettings.Add("Dimmer", new FentevoByteTableItem(0x11));
            V9DefSettings.Add("CardLng", new FentevoByteTableItem(0x12));
            V9DefSettings.Add("TimeRecLng", new FentevoByteTableItem(0x13));
            V9DefSettings.Add("IdLng", new FentevoByteTableItem(0x14));
            V9DefSettings.Add("BCC7CryptByte", new FentevoByteTableItem(0x15));
            V9DefSettings.Add("DimmerEco", new FentevoByteTableItem(0x16));
            V9DefSettings.Add("IOResetMacro", new FentevoByteTableItem(0x17));
            // CommBaud is a four-byte long at 0x1C to 0x1F, the address
            // V9_ADDRESS_SETTINGS_COMM_BAUD computes.
            V9DefSettings.Add("CommBaud", new FentevoByteTableItem(0x1C, "long", 4, 0xff));
            
            // Byte 0x20 keeps the bit order of V7 Flags 1, which sits at byte 6 there:
            // FlagsCTRBuzzer at bit 0 through FlagsTamper at bit 7, so these names map to the same
            // bits on both series.
            V9DefSettings.Add("FlagsCTRBuzzer", new FentevoByteTableItem(0x20, "byte", 1, "00000001"));
            V9DefSettings.Add("FlagsFire", new FentevoByteTableItem(0x20, "byte", 1, "00000010"));
            V9DefSettings.Add("FlagsSilentPrebreak", new FentevoByteTableItem(0x20, "byte", 1, "00000100"));
            V9DefSettings.Add("FlagsButtonEvent", new FentevoByteTableItem(0x20, "byte", 1, "00001000"));
            V9DefSettings.Add("FlagsSilentBreak", new FentevoByteTableItem(0x20, "byte", 1, "00010000"));
            V9DefSettings.Add("FlagsTACalculation", new FentevoByteTableItem(0x20, "byte", 1, "00100000"));
            V9DefSettings.Add("FlagsExitTime", new FentevoByteTableItem(0x20, "byte", 1, "01000000"));
            V9DefSettings.Add("FlagsTamper", new FentevoByteTableItem(0x20, "byte", 1, "10000000"));
            // Byte 0x21 keeps five V7 Flags 2 names at their V7 bit positions (FlagsDoubleRead bit
            // 2, FlagsCurrentSensorOff bit 3, FlagsPCOpensDoor bit 5, FlagsRollCodeCheck bit 6,
            // FlagsLinkCards bit 7) and puts three V9 flags in bits 0, 1 and 4.
            V9DefSettings.Add("FlagsDoorSwitchEvent", new FentevoByteTableItem(0x21, "byte", 1, "00000001"));
            V9DefSettings.Add("FlagsTimesInMinutes", new FentevoByteTableItem(0x21, "byte", 1, "00000010"));
            V9DefSettings.Add("FlagsDoubleRead", new FentevoByteTableItem(0x21, "byte", 1, "00000100"));
            V9DefSettings.Add("FlagsCurrentSensorOff", new FentevoByteTableItem(0x21, "byte", 1, "00001000"));
            V9DefSettings.Add("FlagsOfflineMasterMode", new FentevoByteTableItem(0x21, "byte", 1, "00010000"));
            V9DefSettings.Add("FlagsPCOpensDoor", new FentevoByteTableItem(0x21, "byte", 1, "00100000"));
            V9DefSettings.Add("FlagsRollCodeCheck", new FentevoByteTableItem(0x21, "byte", 1, "01000000"));
            V9DefSettings.Add("FlagsLinkCards", new FentevoByteTableItem(0x21, "byte", 1, "10000000"));

            // The five Path flags keep their V7 bit positions, moved to byte 0x22; the upper three
            // bits, which V7 calls PathUnused, carry three more flags here.
            V9DefSettings.Add("PathAfterReader", new FentevoByteTableItem(0x22, "byte", 1, "00000001"));
            V9DefSettings.Add("PathAfterDoorSwitch", new FentevoByteTableItem(0x22, "byte", 1, "00000010"));
            V9DefSettings.Add("PathResetClear", new FentevoByteTableItem(0x22, "byte", 1, "00000100"));
            V9DefSettings.Add("PathClearAt00", new FentevoByteTableItem(0x22, "byte", 1, "00001000"));
            V9DefSettings.Add("PathGlobalAPB", new FentevoByteTableItem(0x22, "byte", 1, "00010000"));
            V9DefSettings.Add("FlagsSpiderMode", new FentevoByteTableItem(0x22, "byte", 1, "00100000"));
            V9DefSettings.Add("Flags3PProtectionMode", new FentevoByteTableItem(0x22, "byte", 1, "01000000"));
            V9DefSettings.Add("FlagsInvertKeypad", new FentevoByteTableItem(0x22, "byte", 1, "10000000"));
            // Bytes 0x23 and 0x24 hold flags with no V7 counterpart; only bits 0 and 1 of 0x24 are
            // named.
            V9DefSettings.Add("FlagsTransparentDisplay", new FentevoByteTableItem(0x23, "byte", 1, "00000001"));
            V9DefSettings.Add("FlagsTemperatureEvent", new FentevoByteTableItem(0x23, "byte", 1, "00000010"));
            V9DefSettings.Add("FlagsVoltageValue", new FentevoByteTableItem(0x23, "byte", 1, "00000100"));
            V9DefSettings.Add("FlagsCurrentValue", new FentevoByteTableItem(0x23, "byte", 1, "00001000"));
            V9DefSettings.Add("FlagsAutoFunctionEvent", new FentevoByteTableItem(0x23, "byte", 1, "00010000"));
            V9DefSettings.Add("FlagsBorderOnButtons", new FentevoByteTableItem(0x23, "byte", 1, "00100000"));
            V9DefSettings.Add("FlagsTAKeyBeforeCard", new FentevoByteTableItem(0x23, "byte", 1, "01000000"));
            V9DefSettings.Add("FlagsProtocolReaders", new FentevoByteTableItem(0x23, "byte", 1, "10000000"));
            V9DefSettings.Add("FlagsChange3ProKeyOnCard", new FentevoByteTableItem(0x24, "byte", 1, "00000001"));
            V9DefSettings.Add("FlagsCardDetectedSound", new FentevoByteTableItem(0x24, "byte", 1, "00000010"));
            // On V9 the Door1 to Door4 sensor and switch bits live in InpHPolarity at 0x2C and
            // Door5 to Door8 in InptLPolarity at 0x2D, with the same two-bits-per-door pattern V7
            // uses in its InptLPolarity byte.
            V9DefSettings.Add("InpHPolarity", new FentevoByteTableItem(0x2C));
            V9DefSettings.Add("InptLPolarity", new FentevoByteTableItem(0x2D));
            V9DefSettings.Add("Door1NegSensor", new FentevoByteTableItem(0x2C, "byte", 1, "00000001"));
            V9DefSettings.Add("Door1NegSwitch", new FentevoByteTableItem(0x2C, "byte", 1, "00000010"));
            V9DefSettings.Add("Door2NegSensor", new FentevoByteTableItem(0x2C, "byte", 1, "00000100"));
            V9DefSettings.Add("Door2NegSwitch", new FentevoByteTableItem(0x2C, "byte", 1, "00001000"));
            V9DefSettings.Add("Door3NegSensor", new FentevoByteTableItem(0x2C, "byte", 1, "00010000"));
            V9DefSettings.Add("Door3NegSwitch", new FentevoByteTableItem(0x2C, "byte", 1, "00100000"));
            V9DefSettings.Add("Door4NegSensor", new FentevoByteTableItem(0x2C, "byte", 1, "01000000"));
            V9DefSettings.Add("Door4NegSwitch", new FentevoByteTableItem(0x2C, "byte", 1, "10000000"));
            V9DefSettings.Add("Door5NegSensor", new FentevoByteTableItem(0x2D, "byte", 1, "00000001"));
            V9DefSettings.Add("Door5NegSwitch", new FentevoByteTableItem(0x2D, "byte", 1, "00000010"));
            V9DefSettings.Add("Door6NegSensor", new FentevoByteTableItem(0x2D, "byte", 1, "00000100"));
            V9DefSettings.Add("Door6NegSwitch", new FentevoByteTableItem(0x2D, "byte", 1, "00001000"));
            V9DefSettings.Add("Door7NegSensor", new FentevoByteTableItem(0x2D, "byte", 1, "00010000"));
            V9DefSettings.Add("Door7NegSwitch", new FentevoByteTableItem(0x2D, "byte", 1, "00100000"));
            V9DefSettings.Add("Door8NegSensor", new FentevoByteTableItem(0x2D, "byte", 1, "01000000"));
            V9DefSettings.Add("Door8NegSwitch", new FentevoByteTableItem(0x2D, "byte", 1, "10000000"));

            // Door1 to Door8 output polarity bits are in the OutHPolarity byte 0x2E and Door9 to
            // Door16 in OutLPolarity at 0x2F, while V7 keeps its eight door bits in its
            // OutLPolarity byte, so the same key name sits in a differently named byte on the two
            // series.
            V9DefSettings.Add("OutHPolarity", new FentevoByteTableItem(0x2E));
            V9DefSettings.Add("OutLPolarity", new FentevoByteTableItem(0x2F));
            V9DefSettings.Add("OutPolarityDoor1", new FentevoByteTableItem(0x2E, "byte", 1, "00000001"));
            V9DefSettings.Add("OutPolarityDoor2", new FentevoByteTableItem(0x2E, "byte", 1, "00000010"));
            V9DefSettings.Add("OutPolarityDoor3", new FentevoByteTableItem(0x2E, "byte", 1, "00000100"));
            V9DefSettings.Add("OutPolarityDoor4", new FentevoByteTableItem(0x2E, "byte", 1, "00001000"));
            V9DefSettings.Add("OutPolarityDoor5", new FentevoByteTableItem(0x2E, "byte", 1, "00010000"));
            V9DefSettings.Add("OutPolarityDoor6", new FentevoByteTableItem(0x2E, "byte", 1, "00100000"));
            V9DefSettings.Add("OutPolarityDoor7", new FentevoByteTableItem(0x2E, "byte", 1, "01000000"));
            V9DefSettings.Add("OutPolarityDoor8", new FentevoByteTableItem(0x2E, "byte", 1, "10000000"));
            V9DefSettings.Add("OutPolarityDoor9", new FentevoByteTableItem(0x2F, "byte", 1, "00000001"));
            V9DefSettings.Add("OutPolarityDoor10", new FentevoByteTableItem(0x2F, "byte", 1, "00000010"));
            V9DefSettings.Add("OutPolarityDoor11", new FentevoByteTableItem(0x2F, "byte", 1, "00000100"));
            V9DefSettings.Add("OutPolarityDoor12", new FentevoByteTableItem(0x2F, "byte", 1, "00001000"));
            V9DefSettings.Add("OutPolarityDoor13", new FentevoByteTableItem(0x2F, "byte", 1, "00010000"));
            V9DefSettings.Add("OutPolarityDoor14", new FentevoByteTableItem(0x2F, "byte", 1, "00100000"));
            V9DefSettings.Add("OutPolarityDoor15", new FentevoByteTableItem(0x2F, "byte", 1, "01000000"));
            V9DefSettings.Add("OutPolarityDoor16", new FentevoByteTableItem(0x2F, "byte", 1, "10000000"));

            // Outputs digital and PWM timing system
            string[] OutTimesKeywords = { "EnergyFor", "OpenIn", "OpenFor", "PreAlarmFor", "InputDelay", "LCDTime", "ReaderUnblockTime", "LastCard", "EcoMode", "AlarmPulse", "ExitTime", "MagnetTime", "KeyboardLevelTIme" };
            // Sixteen words from 0x30: slot i is at 0x30 + (i - 1) * 2, so slot 11, "ExitTime",
            // becomes "TimeExitTime" at 0x44, and slots 14 to 16 have no keyword and become
            // "Time14" to "Time16", ending at 0x4F. The test i > Length is the reverse of the V7
            // loop's i <= Length and picks names the same way.
            for (int i = 1; i < 17; i++)
            {
                string key;
                if (i > OutTimesKeywords.Length)
                    key = i.ToString();
                else
                    key = OutTimesKeywords[i - 1];
                V9DefSettings.Add(String.Format("Time{0}", key), new FentevoByteTableItem(0x30 + (i - 1) * 2, "word", 2, 0xff));
            }
            // CntVal and CntValResetTime follow directly after the last time word, at 0x50 and
            // 0x52.
            V9DefSettings.Add("CntVal", new FentevoByteTableItem(0x50, "word", 2, 0xff));
            V9DefSettings.Add("CntValResetTime", new FentevoByteTableItem(0x52, "word", 2, 0xff));
           
            //Readers setting
            offset = V9_ADDRESS_SETTINGS_READERS_OFFSET;
            // Sixteen readers, sixteen bytes each, from the reader offset: reader i starts at that
            // offset + (i - 1) * 16, so Reader2 begins 16 bytes in and its Door9 bit sits at
            // offset + 21.
            for (int i = 1; i <= 16; i++)
            {
                string readerId = "Reader" + i;
                // Unlike V7, CardType, Tag and Parameter each get a whole byte (+0, +1, +2)
                // instead of sharing one byte as nibbles.
                V9DefSettings.Add(readerId + "CardType", new FentevoByteTableItem(offset));
                V9DefSettings.Add(readerId + "Tag", new FentevoByteTableItem(offset + 1));
                V9DefSettings.Add(readerId + "Parameter", new FentevoByteTableItem(offset + 2));
                V9DefSettings.Add(readerId + "UnblockSource", new FentevoByteTableItem(offset + 3));
                V9DefSettings.Add(readerId + "UnblockSourceI0", new FentevoByteTableItem(offset + 3, "byte", 1, "00000001"));
                V9DefSettings.Add(readerId + "UnblockSourceI1", new FentevoByteTableItem(offset + 3, "byte", 1, "00000010"));
                V9DefSettings.Add(readerId + "UnblockSourceI2", new FentevoByteTableItem(offset + 3, "byte", 1, "00000100"));
                V9DefSettings.Add(readerId + "UnblockSourceI3", new FentevoByteTableItem(offset + 3, "byte", 1, "00001000"));
                V9DefSettings.Add(readerId + "UnblockSourceI4", new FentevoByteTableItem(offset + 3, "byte", 1, "00010000"));
                V9DefSettings.Add(readerId + "UnblockSourceI5", new FentevoByteTableItem(offset + 3, "byte", 1, "00100000"));
                V9DefSettings.Add(readerId + "UnblockSourceI6", new FentevoByteTableItem(offset + 3, "byte", 1, "01000000"));
                V9DefSettings.Add(readerId + "UnblockSourceI7", new FentevoByteTableItem(offset + 3, "byte", 1, "10000000"));
                // Output is a two-byte word at +4 and +5; Door1 to Door8 name the bits of byte +4
                // and Door9 to Door16 those of byte +5.
                V9DefSettings.Add(readerId + "Output", new FentevoByteTableItem(offset + 4, "word", 2, 0xff));
                V9DefSettings.Add(readerId + "Door1", new FentevoByteTableItem(offset + 4, "byte", 1, "00000001"));
                V9DefSettings.Add(readerId + "Door2", new FentevoByteTableItem(offset + 4, "byte", 1, "00000010"));
                V9DefSettings.Add(readerId + "Door3", new FentevoByteTableItem(offset + 4, "byte", 1, "00000100"));
                V9DefSettings.Add(readerId + "Door4", new FentevoByteTableItem(offset + 4, "byte", 1, "00001000"));
                V9DefSettings.Add(readerId + "Door5", new FentevoByteTableItem(offset + 4, "byte", 1, "00010000"));
                V9DefSettings.Add(readerId + "Door6", new FentevoByteTableItem(offset + 4, "byte", 1, "00100000"));
                V9DefSettings.Add(readerId + "Door7", new FentevoByteTableItem(offset + 4, "byte", 1, "01000000"));
                V9DefSettings.Add(readerId + "Door8", new FentevoByteTableItem(offset + 4, "byte", 1, "10000000"));
                V9DefSettings.Add(readerId + "Door9", new FentevoByteTableItem(offset + 5, "byte", 1, "00000001"));
                V9DefSettings.Add(readerId + "Door10", new FentevoByteTableItem(offset + 5, "byte", 1, "00000010"));
                V9DefSettings.Add(readerId + "Door11", new FentevoByteTableItem(offset + 5, "byte", 1, "00000100"));
                V9DefSettings.Add(readerId + "Door12", new FentevoByteTableItem(offset + 5, "byte", 1, "00001000"));
                V9DefSettings.Add(readerId + "Door13", new FentevoByteTableItem(offset + 5, "byte", 1, "00010000"));
                V9DefSettings.Add(readerId + "Door14", new FentevoByteTableItem(offset + 5, "byte", 1, "00100000"));
                V9DefSettings.Add(readerId + "Door15", new FentevoByteTableItem(offset + 5, "byte", 1, "01000000"));
                V9DefSettings.Add(readerId + "Door16", new FentevoByteTableItem(offset + 5, "byte", 1, "10000000"));
                // Byte +6 keeps the V7 layout of reader byte +2 except bit 1, which is
                // BlockKbdWithReader here and 2LED on V7; Direction is still bits 4 and 5.
                V9DefSettings.Add(readerId + "Invert", new FentevoByteTableItem(offset + 6, "byte", 1, "00000001"));
                V9DefSettings.Add(readerId + "BlockKbdWithReader", new FentevoByteTableItem(offset + 6, "byte", 1, "00000010"));
                V9DefSettings.Add(readerId + "CounterMode", new FentevoByteTableItem(offset + 6, "byte", 1, "00000100"));
                V9DefSettings.Add(readerId + "Blocked", new FentevoByteTableItem(offset + 6, "byte", 1, "00001000"));
                V9DefSettings.Add(readerId + "Direction", new FentevoByteTableItem(offset + 6, "byte", 1, "00110000", 4));
                V9DefSettings.Add(readerId + "KeyFunctions", new FentevoByteTableItem(offset + 6, "byte", 1, "01000000"));
                V9DefSettings.Add(readerId + "LastCard", new FentevoByteTableItem(offset + 6, "byte", 1, "10000000"));
                // Byte +7 starts with the V7 bits UserPlusPIN and NotEndPulseOnOutput, then two V9
                // flags and four spare bits named Free1B12 to Free1B15.
                V9DefSettings.Add(readerId + "UserPlusPIN", new FentevoByteTableItem(offset + 7, "byte", 1, "00000001"));
                V9DefSettings.Add(readerId + "NotEndPulseOnOutput", new FentevoByteTableItem(offset + 7, "byte", 1, "00000010"));
                V9DefSettings.Add(readerId + "TemplateSearch", new FentevoByteTableItem(offset + 7, "byte", 1, "00000100"));
                V9DefSettings.Add(readerId + "NoBlockStatusResetAtIOReset", new FentevoByteTableItem(offset + 7, "byte", 1, "00001000"));
                V9DefSettings.Add(readerId + "Free1B12", new FentevoByteTableItem(offset + 7, "byte", 1, "00010000"));
                V9DefSettings.Add(readerId + "Free1B13", new FentevoByteTableItem(offset + 7, "byte", 1, "00100000"));
                V9DefSettings.Add(readerId + "Free1B14", new FentevoByteTableItem(offset + 7, "byte", 1, "01000000"));
                V9DefSettings.Add(readerId + "Free1B15", new FentevoByteTableItem(offset + 7, "byte", 1, "10000000"));
                // Byte +8 has three named flags in bits 0 to 2 and five spare bits, Free2B03 to
                // Free2B07.
                V9DefSettings.Add(readerId + "ReaderSound", new FentevoByteTableItem(offset + 8, "byte", 1, "00000001"));
                V9DefSettings.Add(readerId + "3ProMode", new FentevoByteTableItem(offset + 8, "byte", 1, "00000010"));
                V9DefSettings.Add(readerId + "UseSerialIf3ProFails", new FentevoByteTableItem(offset + 8, "byte", 1, "00000100"));
                V9DefSettings.Add(readerId + "Free2B03", new FentevoByteTableItem(offset + 8, "byte", 1, "00001000"));
                V9DefSettings.Add(readerId + "Free2B04", new FentevoByteTableItem(offset + 8, "byte", 1, "00010000"));
                V9DefSettings.Add(readerId + "Free2B05", new FentevoByteTableItem(offset + 8, "byte", 1, "00100000"));
                V9DefSettings.Add(readerId + "Free2B06", new FentevoByteTableItem(offset + 8, "byte", 1, "01000000"));
                V9DefSettings.Add(readerId + "Free2B07", new FentevoByteTableItem(offset + 8, "byte", 1, "10000000"));
                // Bytes +9 and +10 give each reader its own device type and subtype, laid out like
                // the controller's own at 0x0 and 0x1.
                V9DefSettings.Add(readerId + "DeviceType", new FentevoByteTableItem(offset + 9));
                V9DefSettings.Add(readerId + "DeviceSubtype", new FentevoByteTableItem(offset + 10));
                // TimeEnergyFor is a word at +12 and +13; bytes +11, +14 and +15 of each block get
                // no name.
                V9DefSettings.Add(readerId + "TimeEnergyFor", new FentevoByteTableItem(offset + 12, "word", 2, 0xff));
                // The step of 16 must equal the block size; V7 uses 6. Sixteen blocks take 16 * 16
                // = 256 bytes from the reader offset.
                offset = offset + 16;
            }

            // The same offset variable is reused for the door blocks; it is reset to the door
            // section offset rather than continued from the readers.
            offset = V9_ADDRESS_SETTINGS_DOORS_OFFSET;
            // The counter is a byte running 0 to 15 and key names use i + 1, so entries come out
            // as "Door1Number", "Door1Output", "Door1Door1" and so on up to "Door16".
            for (byte i = 0; i < 16; i++)
            {
                string id = "Door" + (i + 1);
                V9DefSettings.Add(id + "Number", new FentevoByteTableItem(offset, "byte", 1, 0xff));
                // Output is the word at +4 and +5. Door1 to Door8 name bits of byte +5 and Door9
                // to Door16 bits of byte +4, the two bytes the Output word covers; bytes +1 to +3
                // and +6 to +15 have no name here.
                V9DefSettings.Add(id + "Output", new FentevoByteTableItem(offset + 4, "word", 2, 0xff));
                V9DefSettings.Add(id + "Door1", new FentevoByteTableItem(offset + 5, "byte", 1, "00000001"));
                V9DefSettings.Add(id + "Door2", new FentevoByteTableItem(offset + 5, "byte", 1, "00000010"));
                V9DefSettings.Add(id + "Door3", new FentevoByteTableItem(offset + 5, "byte", 1, "00000100"));
                V9DefSettings.Add(id + "Door4", new FentevoByteTableItem(offset + 5, "byte", 1, "00001000"));
                V9DefSettings.Add(id + "Door5", new FentevoByteTableItem(offset + 5, "byte", 1, "00010000"));
                V9DefSettings.Add(id + "Door6", new FentevoByteTableItem(offset + 5, "byte", 1, "00100000"));
                V9DefSettings.Add(id + "Door7", new FentevoByteTableItem(offset + 5, "byte", 1, "01000000"));
                V9DefSettings.Add(id + "Door8", new FentevoByteTableItem(offset + 5, "byte", 1, "10000000"));
                V9DefSettings.Add(id + "Door9", new FentevoByteTableItem(offset + 4, "byte", 1, "00000001"));
                V9DefSettings.Add(id + "Door10", new FentevoByteTableItem(offset + 4, "byte", 1, "00000010"));
                V9DefSettings.Add(id + "Door11", new FentevoByteTableItem(offset + 4, "byte", 1, "00000100"));
                V9DefSettings.Add(id + "Door12", new FentevoByteTableItem(offset + 4, "byte", 1, "00001000"));
                V9DefSettings.Add(id + "Door13", new FentevoByteTableItem(offset + 4, "byte", 1, "00010000"));
                V9DefSettings.Add(id + "Door14", new FentevoByteTableItem(offset + 4, "byte", 1, "00100000"));
                V9DefSettings.Add(id + "Door15", new FentevoByteTableItem(offset + 4, "byte", 1, "01000000"));
                V9DefSettings.Add(id + "Door16", new FentevoByteTableItem(offset + 4, "byte", 1, "10000000"));
                // Each door block is 16 bytes, so Door2Number sits at the door offset + 16 and
                // Door16Number at + 240.
                offset = offset + 16;
            }
            #endregion

            #region V9 Fixed
            // Fixed settings            
            V9DefFixed.Add("EncoderLoops", new FentevoByteTableItem(0));
            V9DefFixed.Add("CharPause", new FentevoByteTableItem(1));
            // FTTextbox and FTButtons at 2 and 3 are the bytes V9_ADDRESS_SETTINGS_FONTTHICKNESS
            // and the V9DefFontThickness table also reach.
            V9DefFixed.Add("FTTextbox", new FentevoByteTableItem(2));
            V9DefFixed.Add("FTButtons", new FentevoByteTableItem(3));
            V9DefFixed.Add("KeypadChanged", new FentevoByteTableItem(4));
            V9DefFixed.Add("KeypadLevelOnReset", new FentevoByteTableItem(5));
            // Offset 7 is skipped between LogLevel at 6 and ProtocolRdrCh at 8.
            V9DefFixed.Add("LogLevel", new FentevoByteTableItem(6));
            V9DefFixed.Add("ProtocolRdrCh", new FentevoByteTableItem(8));
            V9DefFixed.Add("SpiderComCh", new FentevoByteTableItem(9));
            // MinTouchLen, TemperatureCalibration and TemperatureLimit are words at 10, 12 and 14;
            // nothing is named after that until offset 64.
            V9DefFixed.Add("MinTouchLen", new FentevoByteTableItem(10, "word", 2, 0xff));
            V9DefFixed.Add("TemperatureCalibration", new FentevoByteTableItem(12, "word", 2, 0xff));
            V9DefFixed.Add("TemperatureLimit", new FentevoByteTableItem(14, "word", 2, 0xff));
            V9DefFixed.Add("RTCCalibrationDiff", new FentevoByteTableItem(64, "long", 4, 0xff));
            V9DefFixed.Add("RTCCalibrationDirection", new FentevoByteTableItem(66, "byte", 1, "00000001"));
            // CurrentLimit is a word at 68 and 69, and the screen and audio values after it are
            // single bytes 70 to 74, with Free6 at 75 just before Life at 0x4C, which is 76.
            V9DefFixed.Add("CurrentLimit", new FentevoByteTableItem(68, "word", 2, 0xff));
            V9DefFixed.Add("ScreenCalibrationX", new FentevoByteTableItem(70, "byte", 1, 0xff));
            V9DefFixed.Add("ScreenCalibrationY", new FentevoByteTableItem(71, "byte", 1, 0xff));
            V9DefFixed.Add("ScreenOffsetX", new FentevoByteTableItem(72, "byte", 1, 0xff));
            V9DefFixed.Add("ScreenOffsetY", new FentevoByteTableItem(73, "byte", 1, 0xff));
            V9DefFixed.Add("AudioVolume", new FentevoByteTableItem(74, "byte", 1, 0xff));
            V9DefFixed.Add("Free6", new FentevoByteTableItem(75));
            
            // Life
            V9DefFixed.Add("Life", new FentevoByteTableItem(0x4C, "word", 2, 0xff));
            // SystemSetupChecksum is the word at 0x4E and 0x4F, 78 and 79;
            // V9_ADDRESS_SETTINGS_COLORS begins right after it, at fixed offset 80.
            V9DefFixed.Add("SystemSetupChecksum", new FentevoByteTableItem(0x4E, "word", 2, 0xff));

            // Card read/write settings
            V9DefFixed.Add("CardRWMode", new FentevoByteTableItem(144, "byte", 1, 0xff));
            V9DefFixed.Add("Free7", new FentevoByteTableItem(145));
            // CardDataAddress is a word at 146 and 147, and ValueForSubtraction a four-byte long
            // at 148 to 151.
            V9DefFixed.Add("CardDataAddress", new FentevoByteTableItem(146, "word", 2, 0xff));
            V9DefFixed.Add("ValueForSubtraction", new FentevoByteTableItem(148, "long", 4, 0xff));
           
            // Wireless proximity settings
            V9DefFixed.Add("WirelessPower", new FentevoByteTableItem(160, "byte", 1, 0xff));
            // WirelessPower and WirelessChannel are the single bytes 160 and 161.
            V9DefFixed.Add("WirelessChannel", new FentevoByteTableItem(161, "byte", 1, 0xff));

            // Fingerprint
            V9DefFixed.Add("FingerSecurityLevel", new FentevoByteTableItem(165, "byte", 1, 0xff));
            // SenseZero and SenseFull are words at 176 and 178; SenseInterval and the three
            // backlight bytes run from 180 to 183, the last fixed offset named.
            V9DefFixed.Add("SenseZero", new FentevoByteTableItem(176, "word", 2, 0xff));
            V9DefFixed.Add("SenseFull", new FentevoByteTableItem(178, "word", 2, 0xff));
            V9DefFixed.Add("SenseInterval", new FentevoByteTableItem(180, "byte", 1, 0xff));
            V9DefFixed.Add("BacklightSensorThreshold", new FentevoByteTableItem(181, "byte", 1, 0xff));
            V9DefFixed.Add("BacklightBrightnessDay", new FentevoByteTableItem(182, "byte", 1, 0xff));
            V9DefFixed.Add("BacklightBrightnessNight", new FentevoByteTableItem(183, "byte", 1, 0xff));
            #endregion

            #region Network settings
            // Network settings
            DefTerminalNetSettings.Add("IPAddress", new FentevoByteTableItem(0x00, "byte", 4, 0xff));
            // The V7 network table has only two four-byte items, IPAddress at 0 and Netmask at 4,
            // typed as "byte" where the V9 table uses "data" for the same kind of field.
            DefTerminalNetSettings.Add("Netmask", new FentevoByteTableItem(0x04, "byte", 4, 0xff));            
            #endregion

            #region System Status
            // System Status 198-202
            // Input, Output, Reader Block, Break-in, Output Unlock
            DefStatus.Add("Input8", new FentevoByteTableItem(0x00, "byte", 1, "00000001"));
            // The trailing number on these items, where given, equals the index of the mask's
            // lowest set bit: 1 for 00000010, 7 for 10000000. In bytes 0 to 5 of DefStatus every
            // bit except bit 0 carries one.
            DefStatus.Add("Input9", new FentevoByteTableItem(0x00, "byte", 1, "00000010", 1));
            DefStatus.Add("Input10", new FentevoByteTableItem(0x00, "byte", 1, "00000100", 2));
            DefStatus.Add("Input11", new FentevoByteTableItem(0x00, "byte", 1, "00001000", 3));
            DefStatus.Add("Input12", new FentevoByteTableItem(0x00, "byte", 1, "00010000", 4));
            DefStatus.Add("Input13", new FentevoByteTableItem(0x00, "byte", 1, "00100000", 5));
            DefStatus.Add("Input14", new FentevoByteTableItem(0x00, "byte", 1, "01000000", 6));
            DefStatus.Add("Input15", new FentevoByteTableItem(0x00, "byte", 1, "10000000", 7));

            // Byte 1 holds inputs 0 to 7 and byte 0 above holds inputs 8 to 15, so the higher
            // input numbers come first in the record.
            DefStatus.Add("Input0", new FentevoByteTableItem(0x01, "byte", 1, "00000001"));
            DefStatus.Add("Input1", new FentevoByteTableItem(0x01, "byte", 1, "00000010", 1));
            DefStatus.Add("Input2", new FentevoByteTableItem(0x01, "byte", 1, "00000100", 2));
            DefStatus.Add("Input3", new FentevoByteTableItem(0x01, "byte", 1, "00001000", 3));
            DefStatus.Add("Input4", new FentevoByteTableItem(0x01, "byte", 1, "00010000", 4));
            DefStatus.Add("Input5", new FentevoByteTableItem(0x01, "byte", 1, "00100000", 5));
            DefStatus.Add("Input6", new FentevoByteTableItem(0x01, "byte", 1, "01000000", 6));
            DefStatus.Add("Input7", new FentevoByteTableItem(0x01, "byte", 1, "10000000", 7));

            // Bytes 2 to 5 each hold eight bits of one kind, active outputs, blocked readers,
            // break-ins and unlocked outputs, numbered 0 at bit 0 to 7 at bit 7.
            DefStatus.Add("OutputActive0", new FentevoByteTableItem(0x02, "byte", 1, "00000001"));
            DefStatus.Add("OutputActive1", new FentevoByteTableItem(0x02, "byte", 1, "00000010", 1));
            DefStatus.Add("OutputActive2", new FentevoByteTableItem(0x02, "byte", 1, "00000100", 2));
            DefStatus.Add("OutputActive3", new FentevoByteTableItem(0x02, "byte", 1, "00001000", 3));
            DefStatus.Add("OutputActive4", new FentevoByteTableItem(0x02, "byte", 1, "00010000", 4));
            DefStatus.Add("OutputActive5", new FentevoByteTableItem(0x02, "byte", 1, "00100000", 5));
            DefStatus.Add("OutputActive6", new FentevoByteTableItem(0x02, "byte", 1, "01000000", 6));
            DefStatus.Add("OutputActive7", new FentevoByteTableItem(0x02, "byte", 1, "10000000", 7));

            DefStatus.Add("ReaderBlocked0", new FentevoByteTableItem(0x03, "byte", 1, "00000001"));
            DefStatus.Add("ReaderBlocked1", new FentevoByteTableItem(0x03, "byte", 1, "00000010", 1));
            DefStatus.Add("ReaderBlocked2", new FentevoByteTableItem(0x03, "byte", 1, "00000100", 2));
            DefStatus.Add("ReaderBlocked3", new FentevoByteTableItem(0x03, "byte", 1, "00001000", 3));
            DefStatus.Add("ReaderBlocked4", new FentevoByteTableItem(0x03, "byte", 1, "00010000", 4));
            DefStatus.Add("ReaderBlocked5", new FentevoByteTableItem(0x03, "byte", 1, "00100000", 5));
            DefStatus.Add("ReaderBlocked6", new FentevoByteTableItem(0x03, "byte", 1, "01000000", 6));
            DefStatus.Add("ReaderBlocked7", new FentevoByteTableItem(0x03, "byte", 1, "10000000", 7));

            DefStatus.Add("BreakIn0", new FentevoByteTableItem(0x04, "byte", 1, "00000001"));
            DefStatus.Add("BreakIn1", new FentevoByteTableItem(0x04, "byte", 1, "00000010", 1));
            DefStatus.Add("BreakIn2", new FentevoByteTableItem(0x04, "byte", 1, "00000100", 2));
            DefStatus.Add("BreakIn3", new FentevoByteTableItem(0x04, "byte", 1, "00001000", 3));
            DefStatus.Add("BreakIn4", new FentevoByteTableItem(0x04, "byte", 1, "00010000", 4));
            DefStatus.Add("BreakIn5", new FentevoByteTableItem(0x04, "byte", 1, "00100000", 5));
            DefStatus.Add("BreakIn6", new FentevoByteTableItem(0x04, "byte", 1, "01000000", 6));
            DefStatus.Add("BreakIn7", new FentevoByteTableItem(0x04, "byte", 1, "10000000", 7));

            DefStatus.Add("OutputUnlocked0", new FentevoByteTableItem(0x05, "byte", 1, "00000001"));
            DefStatus.Add("OutputUnlocked1", new FentevoByteTableItem(0x05, "byte", 1, "00000010", 1));
            DefStatus.Add("OutputUnlocked2", new FentevoByteTableItem(0x05, "byte", 1, "00000100", 2));
            DefStatus.Add("OutputUnlocked3", new FentevoByteTableItem(0x05, "byte", 1, "00001000", 3));
            DefStatus.Add("OutputUnlocked4", new FentevoByteTableItem(0x05, "byte", 1, "00010000", 4));
            DefStatus.Add("OutputUnlocked5", new FentevoByteTableItem(0x05, "byte", 1, "00100000", 5));
            DefStatus.Add("OutputUnlocked6", new FentevoByteTableItem(0x05, "byte", 1, "01000000", 6));
            DefStatus.Add("OutputUnlocked7", new FentevoByteTableItem(0x05, "byte", 1, "10000000", 7));

            // Byte 6 is packed from the top: HasNewEvents bit 7, Service bit 6, KeyRepeat the two
            // bits 4 and 5, and LastKey the low nibble, so LastKey holds 0 to 15 and KeyRepeat 0
            // to 3.
            DefStatus.Add("HasNewEvents", new FentevoByteTableItem(0x06, "byte", 1, "10000000"));
            DefStatus.Add("Service", new FentevoByteTableItem(0x06, "byte", 1, "01000000"));
            DefStatus.Add("KeyRepeat", new FentevoByteTableItem(0x06, "byte", 1, "00110000"));
            DefStatus.Add("LastKey", new FentevoByteTableItem(0x06, "byte", 1, "00001111"));

            // The All* entries read bytes 0, 2, 3, 4 and 5 whole, giving every bit of a group in
            // one value; there is no All entry for byte 1 or byte 6.
            DefStatus.Add("AllInput", new FentevoByteTableItem(0x00));
            DefStatus.Add("AllOutput", new FentevoByteTableItem(0x02));
            DefStatus.Add("AllReaderBlocked", new FentevoByteTableItem(0x03));
            DefStatus.Add("AllBreakIn", new FentevoByteTableItem(0x04));
            DefStatus.Add("AllOutputUnlocked", new FentevoByteTableItem(0x05));

            #endregion

            #region App specific
            // System Status 203-211
            DefApplication.Add("BuildVersion", new FentevoByteTableItem(0x07));
            // DefApplication offsets start at 0x07, right after the last DefStatus byte at 0x06;
            // PresentCounter is the word at 0x08 and 0x09.
            DefApplication.Add("PresentCounter", new FentevoByteTableItem(0x08, "word", 2, 0xff));
            // Time is four raw data bytes, 0x0A to 0x0D, not a numeric word or long.
            DefApplication.Add("Time", new FentevoByteTableItem(0x0A, "data", 4, 0xff));
            DefApplication.Add("LastFunction", new FentevoByteTableItem(0x0E));
            DefApplication.Add("MemoryCapacity", new FentevoByteTableItem(0x0F));
            DefApplication.Add("Model", new FentevoByteTableItem(0x10, "data", 4, 0xff));
            // Version reads the word at 0x14 and 0x15, and VersionMajor and VersionMinor read the
            // same two bytes one at a time.
            DefApplication.Add("Version", new FentevoByteTableItem(0x14, "word", 2, 0xff));
            DefApplication.Add("VersionMajor", new FentevoByteTableItem(0x14));
            DefApplication.Add("VersionMinor", new FentevoByteTableItem(0x15));
            // LastCard is a four-byte long at 0x16 to 0x19, followed by four single bytes from
            // 0x1A to 0x1D.
            DefApplication.Add("LastCard", new FentevoByteTableItem(0x16, "long", 4, 0xff));
            DefApplication.Add("Reader", new FentevoByteTableItem(0x1A));
            DefApplication.Add("UPS", new FentevoByteTableItem(0x1B));
            DefApplication.Add("UDC", new FentevoByteTableItem(0x1C));
            DefApplication.Add("UAK", new FentevoByteTableItem(0x1D));
            DefApplication.Add("SystemCode", new FentevoByteTableItem(0x1E, "word", 2, 0xff));
            DefApplication.Add("ResetCounter", new FentevoByteTableItem(0x20));
            DefApplication.Add("TrapCounter", new FentevoByteTableItem(0x21));
            DefApplication.Add("WatchDogCounter", new FentevoByteTableItem(0x22));
            DefApplication.Add("FactoryDefaultsCounter", new FentevoByteTableItem(0x23));
            // OnSeconds is a long at 0x24 to 0x27 and SwitchOns a word at 0x28 and 0x29; 0x2A and
            // 0x2B get no name before PrinterStatus.
            DefApplication.Add("OnSeconds", new FentevoByteTableItem(0x24, "long", 4, 0xff));
            DefApplication.Add("SwitchOns", new FentevoByteTableItem(0x28, "word", 2, 0xff));
            DefApplication.Add("PrinterStatus", new FentevoByteTableItem(0x2C, "word", 2, 0xff));
            DefApplication.Add("ParkCard", new FentevoByteTableItem(0x2E, "word", 2, 0xff));
            #endregion

            #region Display
            // Display 212-260            
            DefDisplayMemory.Add("Seconds", new FentevoByteTableItem(0));
            // Bytes 0 to 7 are single-byte display and buzzer fields; 8 to 15 are not named, and
            // Text takes the 40 bytes from 16 to 55.
            DefDisplayMemory.Add("Const0", new FentevoByteTableItem(1));
            DefDisplayMemory.Add("PosY", new FentevoByteTableItem(2));
            DefDisplayMemory.Add("PosX", new FentevoByteTableItem(3));
            DefDisplayMemory.Add("Clear", new FentevoByteTableItem(4));
            DefDisplayMemory.Add("BuzzerPulse", new FentevoByteTableItem(5));
            DefDisplayMemory.Add("BuzzerRepeat", new FentevoByteTableItem(6));
            DefDisplayMemory.Add("BuzzerPause", new FentevoByteTableItem(7));
            DefDisplayMemory.Add("Text", new FentevoByteTableItem(16, "data", 40, 0xff));
            #endregion

            #region Texts
            // Texts
            DefWriteTexts.Add("AllTexts", new FentevoByteTableItem(0, "data", 250, 0xff));
            #endregion

            #region Events
            // Events 261-264
            DefEvent.Add("DateTime", new FentevoByteTableItem(0, "data", 4, 0xff));
            // Reader masks the low five bits of byte 3, a byte that DateTime (0 to 3) also spans.
            DefEvent.Add("Reader", new FentevoByteTableItem(3, "byte", 1, "00011111"));
            DefEvent.Add("HasKey", new FentevoByteTableItem(4, "byte", 1, "10000000"));
            // Key (bits 3 to 6) and KeyEvent (bits 0 to 2) together cover the same seven bits as
            // Event (01111111), and HasKey is the remaining bit 7.
            DefEvent.Add("Key", new FentevoByteTableItem(4, "byte", 1, "01111000"));
            DefEvent.Add("KeyEvent", new FentevoByteTableItem(4, "byte", 1, "00000111"));
            DefEvent.Add("Event", new FentevoByteTableItem(4, "byte", 1, "01111111"));
            // Card is three data bytes, 5 to 7, the same three-byte width as the Card fields of
            // DefUser and DefFindCard.
            DefEvent.Add("Card", new FentevoByteTableItem(5, "data", 3, 0xff));
            // DefStatusAndEvents is only two bytes, Const and Flag.
            DefStatusAndEvents.Add("Const", new FentevoByteTableItem(0));
            DefStatusAndEvents.Add("Flag", new FentevoByteTableItem(1));
            #endregion

            #region Functions
            // Functions 265-266
            DefExecuteFunction.Add("Reader", new FentevoByteTableItem(0));
            // Function is the byte after Reader; the FentevoTerminalFunctions values run from 0x01
            // to 0x27, all within one byte.
            DefExecuteFunction.Add("Function", new FentevoByteTableItem(1));
            #endregion

            #region Users
            // Users 267-282
            // 1-2000 (4000 V7)
            DefUser.Add("Card", new FentevoByteTableItem(0, "data", 3, 0xff));
            // Card fills bytes 0 to 2, so Group starts at 3.
            DefUser.Add("Group", new FentevoByteTableItem(3));
            // Status reads byte 4 whole; the seven names after it split that byte, DateValidation
            // at bit 7 down to the two-bit InOut at bits 0 and 1, which holds 0 to 3.
            DefUser.Add("Status", new FentevoByteTableItem(4));
            DefUser.Add("DateValidation", new FentevoByteTableItem(4, "byte", 1, "10000000"));
            DefUser.Add("CounterMode", new FentevoByteTableItem(4, "byte", 1, "01000000"));
            DefUser.Add("Master", new FentevoByteTableItem(4, "byte", 1, "00100000"));
            DefUser.Add("KeypadCard", new FentevoByteTableItem(4, "byte", 1, "00010000"));
            DefUser.Add("ResetStatusAt0", new FentevoByteTableItem(4, "byte", 1, "00001000"));
            DefUser.Add("Lost", new FentevoByteTableItem(4, "byte", 1, "00000100"));
            DefUser.Add("InOut", new FentevoByteTableItem(4, "byte", 1, "00000011"));
            // LinkCode is byte 5 and RollCounter byte 6; bytes 7 and 8 are named only further
            // down, as ValidTillByte1 and ValidTillByte0.
            DefUser.Add("LinkCode", new FentevoByteTableItem(5));
            DefUser.Add("RollCounter", new FentevoByteTableItem(6));
            DefUser.Add("Counter", new FentevoByteTableItem(9, "word", 2, 0xff));
            DefUser.Add("Name", new FentevoByteTableItem(11, "data", 13, 0xff));
            // PINByte0 is byte 10 and PINByte1 byte 9, the two bytes of the Counter word, and
            // PINByte2 is byte 6, the RollCounter byte, so these names and Counter or RollCounter
            // read the same bytes.
            DefUser.Add("PINByte0", new FentevoByteTableItem(10));
            DefUser.Add("PINByte1", new FentevoByteTableItem(9));
            DefUser.Add("PINByte2", new FentevoByteTableItem(6));
            // The two ValidTill bytes are listed from the higher offset: ValidTillByte0 at 8,
            // ValidTillByte1 at 7.
            DefUser.Add("ValidTillByte0", new FentevoByteTableItem(8));
            DefUser.Add("ValidTillByte1", new FentevoByteTableItem(7));

            // Master
            V9DefMaster.Add("Roll", new FentevoByteTableItem(0x00, "word", 2, 0xff));
            // Roll and Group are words at 0 and 2, Card and Pin longs at 4 and 8, and Flags and
            // IdType bytes at 0x0C and 0x0D, the same offsets and widths as RWCDRoll through
            // RWCDIdType in V9DefProtocolCardData.
            V9DefMaster.Add("Group", new FentevoByteTableItem(0x02, "word", 2, 0xff));
            V9DefMaster.Add("Card", new FentevoByteTableItem(0x04, "long", 4, 0xff));
            V9DefMaster.Add("Pin", new FentevoByteTableItem(0x08, "long", 4, 0xff));
            // Flags is the one item in this table with a numeric mask of 0x00 instead of 0xff.
            V9DefMaster.Add("Flags", new FentevoByteTableItem(0x0C, "byte", 1, 0x00));
            V9DefMaster.Add("IdType", new FentevoByteTableItem(0x0D));
            // Free is six data bytes at 0x1A to 0x1F; offsets 0x0E to 0x19 have no name.
            V9DefMaster.Add("Free", new FentevoByteTableItem(0x1A, "data", 6, 0xff));

            // The find packet has Const at 0 and a three-byte Card at 1 to 3.
            DefFindCard.Add("Const", new FentevoByteTableItem(0));
            DefFindCard.Add("Card", new FentevoByteTableItem(1, "data", 3, 0xff));
            #endregion

            #region Time Intervals
            // Time Intervals 283-291
            // 1-2047 (3999 V7)
            DefInterval.Add("From", new FentevoByteTableItem(0, "word", 2, 0xff));
            // From and To are words at 0 to 1 and 2 to 3, then the Function byte at 4.
            DefInterval.Add("To", new FentevoByteTableItem(2, "word", 2, 0xff));
            DefInterval.Add("Function", new FentevoByteTableItem(4));
            DefInterval.Add("Days", new FentevoByteTableItem(5));
            // The weekday bits count down from bit 7: Monday 0x80 to Sunday 0x02, with Holiday at
            // bit 0. Monday to Friday all set gives Days = 11111000 = 0xF8.
            DefInterval.Add("Monday", new FentevoByteTableItem(5, "byte", 1, "10000000"));
            DefInterval.Add("Tuesday", new FentevoByteTableItem(5, "byte", 1, "01000000"));
            DefInterval.Add("Wednesday", new FentevoByteTableItem(5, "byte", 1, "00100000"));
            DefInterval.Add("Thursday", new FentevoByteTableItem(5, "byte", 1, "00010000"));
            DefInterval.Add("Friday", new FentevoByteTableItem(5, "byte", 1, "00001000"));
            DefInterval.Add("Saturday", new FentevoByteTableItem(5, "byte", 1, "00000100"));
            DefInterval.Add("Sunday", new FentevoByteTableItem(5, "byte", 1, "00000010"));
            DefInterval.Add("Holiday", new FentevoByteTableItem(5, "byte", 1, "00000001"));
            // Free is the word at 6 and 7, so the named fields end at byte 7.
            DefInterval.Add("Free", new FentevoByteTableItem(6, "word", 2, 0xff));
            #endregion

            #region Structures
            // Structures 292-294
            // CRC16 - 1 element (80K)
            DefStructure.Add("GroupL", new FentevoByteTableItem(0));
            // Group and Reader are each split into L at the lower offset and H at the higher,
            // bytes 0 and 1 and bytes 2 and 3.
            DefStructure.Add("GroupH", new FentevoByteTableItem(1));
            DefStructure.Add("ReaderL", new FentevoByteTableItem(2));
            DefStructure.Add("ReaderH", new FentevoByteTableItem(3));
            DefStructure.Add("PLC", new FentevoByteTableItem(4));
            DefStructure.Add("Function", new FentevoByteTableItem(5));
            // Intervals starts at 6 with length 0, so its size is not fixed by this table.
            DefStructure.Add("Intervals", new FentevoByteTableItem(6, "data", 0, 0xff));
            #endregion

            #region Holidays
            // Holidays 295-296
            // CRC8 - 1 element (16K)
            DefHoliday.Add("Date", new FentevoByteTableItem(0, "data", 2, 0xff));
            // Date is two data bytes, 0 and 1; Free at 2 is a single byte.
            DefHoliday.Add("Free", new FentevoByteTableItem(2));
            #endregion

            #region Macros
            // Macros 297-301
            // 1-63   (255 V7)
            DefMacro.Add("EventId", new FentevoByteTableItem(0));
            // EventId at 0 and Reader at 1, then four output words from 2 to 9; a word holds up to
            // 0xFFFF, so the MacroOutputAction values 0xFFFB to 0xFFFF fit in one.
            DefMacro.Add("Reader", new FentevoByteTableItem(1));
            DefMacro.Add("Output0", new FentevoByteTableItem(2, "word", 2, 0xff));
            DefMacro.Add("Output1", new FentevoByteTableItem(4, "word", 2, 0xff));
            DefMacro.Add("Output2", new FentevoByteTableItem(6, "word", 2, 0xff));
            DefMacro.Add("Output3", new FentevoByteTableItem(8, "word", 2, 0xff));

            // One byte per input at 0x0A + i: Input0 at 0x0A, Input7 at 0x11. Each byte has Macro
            // in the low five bits (0 to 31) and Condition in the top three.
            for (int i = 0; i < 8; i++)
            {
                DefMacro.Add(String.Format("Input{0}Macro", i), new FentevoByteTableItem(0x0A + i, "byte", 1, "00011111"));
                // Condition's trailing 5 is the lowest set bit of 11100000; a three-bit field
                // holds 0 to 7, room for the MacroInputCondition values 1 to 5.
                DefMacro.Add(String.Format("Input{0}Condition", i), new FentevoByteTableItem(0x0A + i, "byte", 1, "11100000", 5));
            }

            // Four timers, three bytes each: a word at 0x12 + 3i and its macro byte at 0x14 + 3i.
            // Timer 0 uses 0x12 to 0x14 and timer 3 uses 0x1B to 0x1D.
            for (int i = 0; i < 4; i++)
            {
                DefMacro.Add(String.Format("Time{0}Duration", i), new FentevoByteTableItem(0x12 + i * 3, "word", 2, 0xff));
                DefMacro.Add(String.Format("Time{0}Macro", i), new FentevoByteTableItem(0x14 + i * 3, "byte", 1, 0xff));
            }

            // The last two bytes pack one four-bit value per reader, high nibble first: Reader4
            // and Reader3 in 0x1E, Reader2 and Reader1 in 0x1F, so the named fields end at byte
            // 31.
            DefMacro.Add("Reader4", new FentevoByteTableItem(0x1E, "byte", 1, "11110000", 4));
            DefMacro.Add("Reader3", new FentevoByteTableItem(0x1E, "byte", 1, "00001111"));
            DefMacro.Add("Reader2", new FentevoByteTableItem(0x1F, "byte", 1, "11110000", 4));
            DefMacro.Add("Reader1", new FentevoByteTableItem(0x1F, "byte", 1, "00001111"));
            #endregion

            #region Event Macros
            // Event Macros 302-303
            // 1-64
            for (int i = 0; i < 64; i++)
            {
                // Event i uses byte i: record level in the top three bits, macro number in the low
                // five. Event10 is byte 10, and the 64 events fill bytes 0 to 63.
                DefEventMacro.Add(String.Format("Event{0}RecordLevel", i), new FentevoByteTableItem(i, "byte", 1, "11100000", 5));
                DefEventMacro.Add(String.Format("Event{0}Macro", i), new FentevoByteTableItem(i, "byte", 1, "00011111"));
            }
            #endregion

            #region Key Types
            // 304-95(96)
            // 0-7
            DefKeyTypes.Add("KeyType_0", new FentevoByteTableItem(0));
            // Key types are plain one-byte entries, KeyType_n at offset n.
            DefKeyTypes.Add("KeyType_1", new FentevoByteTableItem(1));
            DefKeyTypes.Add("KeyType_2", new FentevoByteTableItem(2));
            DefKeyTypes.Add("KeyType_3", new FentevoByteTableItem(3));
            DefKeyTypes.Add("KeyType_4", new FentevoByteTableItem(4));
            DefKeyTypes.Add("KeyType_5", new FentevoByteTableItem(5));
            DefKeyTypes.Add("KeyType_6", new FentevoByteTableItem(6));
            DefKeyTypes.Add("KeyType_7", new FentevoByteTableItem(7));

            // The second group continues from 8 to 15, sixteen bytes in all.
            DefKeyTypes.Add("KeyType_8", new FentevoByteTableItem(8));
            DefKeyTypes.Add("KeyType_9", new FentevoByteTableItem(9));
            DefKeyTypes.Add("KeyType_10", new FentevoByteTableItem(10));
            DefKeyTypes.Add("KeyType_11", new FentevoByteTableItem(11));
            DefKeyTypes.Add("KeyType_12", new FentevoByteTableItem(12));
            DefKeyTypes.Add("KeyType_13", new FentevoByteTableItem(13));
            DefKeyTypes.Add("KeyType_14", new FentevoByteTableItem(14));
            DefKeyTypes.Add("KeyType_15", new FentevoByteTableItem(15));
            #endregion


            #region V9 Network Settings
            // Address and mask are four data bytes each, then four words at 0x08 to 0x0F, and
            // gateway and two DNS addresses of four bytes from 0x10 to 0x1B.
            V9DefTerminalNetSettings.Add("IPV4Address", new FentevoByteTableItem(0x00, "data", 4, 0xff));
            V9DefTerminalNetSettings.Add("IPV4Netmask", new FentevoByteTableItem(0x04, "data", 4, 0xff));
            V9DefTerminalNetSettings.Add("IPV4NetTimeout", new FentevoByteTableItem(0x08, "word", 2, 0xff));
            V9DefTerminalNetSettings.Add("IPV4NetPort", new FentevoByteTableItem(0x0A, "word", 2, 0xff));
            V9DefTerminalNetSettings.Add("IPV4NetPort2", new FentevoByteTableItem(0x0C, "word", 2, 0xff));
            V9DefTerminalNetSettings.Add("IPV4NetPort3", new FentevoByteTableItem(0x0E, "word", 2, 0xff));
            V9DefTerminalNetSettings.Add("IPV4Gateway", new FentevoByteTableItem(0x10, "data", 4, 0xff));
            V9DefTerminalNetSettings.Add("IPV4DNS1", new FentevoByteTableItem(0x14, "data", 4, 0xff));
            V9DefTerminalNetSettings.Add("IPV4DNS2", new FentevoByteTableItem(0x18, "data", 4, 0xff));
            // Byte 0x1C carries six flags in bits 0 to 5 and byte 0x1D three recording flags in
            // bits 0 to 2; the remaining bits have no name in this table.
            V9DefTerminalNetSettings.Add("FlagsInvertedClock", new FentevoByteTableItem(0x1C, "byte", 1, "00000001"));
            V9DefTerminalNetSettings.Add("FlagsDHCP", new FentevoByteTableItem(0x1C, "byte", 1, "00000010"));
            V9DefTerminalNetSettings.Add("FlagsInvertedPixel", new FentevoByteTableItem(0x1C, "byte", 1, "00000100"));
            V9DefTerminalNetSettings.Add("FlagsCloudMode", new FentevoByteTableItem(0x1C, "byte", 1, "00001000"));
            V9DefTerminalNetSettings.Add("FlagsDisableV7", new FentevoByteTableItem(0x1C, "byte", 1, "00010000"));
            V9DefTerminalNetSettings.Add("FlagsShuffleKeys", new FentevoByteTableItem(0x1C, "byte", 1, "00100000"));
            V9DefTerminalNetSettings.Add("FlagsTemperatureRecording", new FentevoByteTableItem(0x1D, "byte", 1, "00000001"));
            V9DefTerminalNetSettings.Add("FlagsCurrentRecording", new FentevoByteTableItem(0x1D, "byte", 1, "00000010"));
            V9DefTerminalNetSettings.Add("FlagsVoltageRecording", new FentevoByteTableItem(0x1D, "byte", 1, "00000100"));
            V9DefTerminalNetSettings.Add("IPV4Free1", new FentevoByteTableItem(0x1E, "byte", 1, 0xff));
            V9DefTerminalNetSettings.Add("IPV4NetEnable", new FentevoByteTableItem(0x1F, "byte", 1, 0xff));
            // Three four-byte stream addresses at 0x20, 0x24 and 0x28, then a word at 0x2C and
            // 0x2D, the highest offset in the table.
            V9DefTerminalNetSettings.Add("IPV4StreamAddress1", new FentevoByteTableItem(0x20, "data", 4, 0xff));
            V9DefTerminalNetSettings.Add("IPV4StreamAddress2", new FentevoByteTableItem(0x24, "data", 4, 0xff));
            V9DefTerminalNetSettings.Add("IPV4StreamAddress3", new FentevoByteTableItem(0x28, "data", 4, 0xff));
            V9DefTerminalNetSettings.Add("IPV4StreamNetPort", new FentevoByteTableItem(0x2C, "word", 2, 0xff));
            #endregion

            #region MAC Protocol Settings
            // MACAddress is six bytes at 0, then six free bytes, then three version fields at 0x0C
            // to 0x0F.
            V9DefTerminalMACSettings.Add("MACAddress", new FentevoByteTableItem(0x00, "data", 6, 0xff));
            V9DefTerminalMACSettings.Add("MACFree", new FentevoByteTableItem(0x06, "data", 6, 0xff));
            V9DefTerminalMACSettings.Add("MACTblVersionMajor", new FentevoByteTableItem(0x0C, "byte", 1, 0xff));
            V9DefTerminalMACSettings.Add("MACTblBuildVersion", new FentevoByteTableItem(0x0D, "byte", 1, 0xff));
            V9DefTerminalMACSettings.Add("MACTblVersionMinor", new FentevoByteTableItem(0x0E, "word", 2, 0xff));
            // From 0x10 on, the MAC table repeats the IPv4 layout of V9DefTerminalNetSettings
            // shifted by 0x10: the address at 0x00 there is at 0x10 here, the flag bytes 0x1C and
            // 0x1D become 0x2C and 0x2D, and NetEnable moves from 0x1F to 0x2F. The stream fields
            // are not repeated.
            V9DefTerminalMACSettings.Add("MACIPV4Address", new FentevoByteTableItem(0x10, "data", 4, 0xff));
            V9DefTerminalMACSettings.Add("MACIPV4Netmask", new FentevoByteTableItem(0x14, "data", 4, 0xff));
            V9DefTerminalMACSettings.Add("MACIPV4NetTimeout", new FentevoByteTableItem(0x18, "word", 2, 0xff));
            V9DefTerminalMACSettings.Add("MACIPV4NetPort", new FentevoByteTableItem(0x1A, "word", 2, 0xff));
            V9DefTerminalMACSettings.Add("MACIPV4NetPort2", new FentevoByteTableItem(0x1C, "word", 2, 0xff));
            V9DefTerminalMACSettings.Add("MACIPV4NetPort3", new FentevoByteTableItem(0x1E, "word", 2, 0xff));
            V9DefTerminalMACSettings.Add("MACIPV4Gateway", new FentevoByteTableItem(0x20, "data", 4, 0xff));
            V9DefTerminalMACSettings.Add("MACIPV4DNS1", new FentevoByteTableItem(0x24, "data", 4, 0xff));
            V9DefTerminalMACSettings.Add("MACIPV4DNS2", new FentevoByteTableItem(0x28, "data", 4, 0xff));
            V9DefTerminalMACSettings.Add("MACFlagsInvertedClock", new FentevoByteTableItem(0x2C, "byte", 1, "00000001"));
            V9DefTerminalMACSettings.Add("MACFlagsDHCP", new FentevoByteTableItem(0x2C, "byte", 1, "00000010"));
            V9DefTerminalMACSettings.Add("MACFlagsInvertedPixel", new FentevoByteTableItem(0x2C, "byte", 1, "00000100"));
            V9DefTerminalMACSettings.Add("MACFlagsCloudMode", new FentevoByteTableItem(0x2C, "byte", 1, "00001000"));
            V9DefTerminalMACSettings.Add("MACFlagsDisableV7", new FentevoByteTableItem(0x2C, "byte", 1, "00010000"));
            V9DefTerminalMACSettings.Add("MACFlagsShuffleKeys", new FentevoByteTableItem(0x2C, "byte", 1, "00100000"));
            V9DefTerminalMACSettings.Add("MACFlagsTemperatureRecording", new FentevoByteTableItem(0x2D, "byte", 1, "00000001"));
            V9DefTerminalMACSettings.Add("MACFlagsCurrentRecording", new FentevoByteTableItem(0x2D, "byte", 1, "00000010"));
            V9DefTerminalMACSettings.Add("MACFlagsVoltageRecording", new FentevoByteTableItem(0x2D, "byte", 1, "00000100"));
            V9DefTerminalMACSettings.Add("MACFlagsFree", new FentevoByteTableItem(0x2D, "byte", 1, 0xff));
            V9DefTerminalMACSettings.Add("MACIPV4Free1", new FentevoByteTableItem(0x2E, "byte", 1, 0xff));
            V9DefTerminalMACSettings.Add("MACIPV4NetEnable", new FentevoByteTableItem(0x2F, "byte", 1, 0xff));
            #endregion   
         
            #region Fingerprint Settings
            // A settings byte at 0, nothing at 1, an error word at 2 and 3 and a four-byte
            // template count at 4 to 7.
            V9DefFingerprintSettings.Add("FingerSettings", new FentevoByteTableItem(0x00, "byte", 1, 0xff));
            V9DefFingerprintSettings.Add("FingerErrorCode", new FentevoByteTableItem(0x02, "word", 2, 0xff));
            V9DefFingerprintSettings.Add("FingerTemplatesCount", new FentevoByteTableItem(0x04, "long", 4, 0xff));
            #endregion
          
            #region Screen Keyboard
            // Three four-byte colours come first (0x00 to 0x0B), then the button type and flags
            // bytes at 0x0C and 0x0D.
            V9DefScreenKeyboard.Add("SKbdFGColor", new FentevoByteTableItem(0x00, "long", 4, 0xff));
            V9DefScreenKeyboard.Add("SKbdTXTColor", new FentevoByteTableItem(0x04, "long", 4, 0xff));
            V9DefScreenKeyboard.Add("SKbdBrdColor", new FentevoByteTableItem(0x08, "long", 4, 0xff));
            V9DefScreenKeyboard.Add("SKbdButtonType", new FentevoByteTableItem(0x0C, "byte", 1, 0xff));
            V9DefScreenKeyboard.Add("SKbdFlags", new FentevoByteTableItem(0x0D, "byte", 1, 0xff));

            // Position and size are words from 0x0E to 0x15; single bytes follow from 0x16 to
            // 0x29, with two more words at 0x1A and 0x1C.
            V9DefScreenKeyboard.Add("SKbdPosX", new FentevoByteTableItem(0x0E, "word", 2, 0xff));
            V9DefScreenKeyboard.Add("SKbdPosY", new FentevoByteTableItem(0x10, "word", 2, 0xff));
            V9DefScreenKeyboard.Add("SKbdLenX", new FentevoByteTableItem(0x12, "word", 2, 0xff));
            V9DefScreenKeyboard.Add("SKbdLenY", new FentevoByteTableItem(0x14, "word", 2, 0xff));
            V9DefScreenKeyboard.Add("SKbdTextNum", new FentevoByteTableItem(0x16, "byte", 1, 0xff));
            V9DefScreenKeyboard.Add("SKbdCharCode", new FentevoByteTableItem(0x17, "byte", 1, 0xff));
            V9DefScreenKeyboard.Add("SKbdKeyCode", new FentevoByteTableItem(0x18, "byte", 1, 0xff));
            V9DefScreenKeyboard.Add("SKbdBtnFunction", new FentevoByteTableItem(0x19, "byte", 1, 0xff));
            V9DefScreenKeyboard.Add("SKbdTxtOffsetX", new FentevoByteTableItem(0x1A, "word", 2, 0xff));
            V9DefScreenKeyboard.Add("SKbdTxtOffsetY", new FentevoByteTableItem(0x1C, "word", 2, 0xff));
            V9DefScreenKeyboard.Add("SKbdFontPixelsX", new FentevoByteTableItem(0x1E, "byte", 1, 0xff));
            V9DefScreenKeyboard.Add("SKbdFontPixelsY", new FentevoByteTableItem(0x1F, "byte", 1, 0xff));
            V9DefScreenKeyboard.Add("SKbdFontThikness", new FentevoByteTableItem(0x20, "byte", 1, 0xff));
            V9DefScreenKeyboard.Add("SKbdCharSpacingX", new FentevoByteTableItem(0x21, "byte", 1, 0xff));
            V9DefScreenKeyboard.Add("SKbdCharSpacingY", new FentevoByteTableItem(0x22, "byte", 1, 0xff));            
            V9DefScreenKeyboard.Add("SKbdNewKeypadLevel", new FentevoByteTableItem(0x23, "byte", 1, 0xff));
            V9DefScreenKeyboard.Add("SKbdKeypadLevel", new FentevoByteTableItem(0x24, "byte", 1, 0xff));
            V9DefScreenKeyboard.Add("SKbdEventNumber", new FentevoByteTableItem(0x25, "byte", 1, 0xff));
            V9DefScreenKeyboard.Add("SKbdParameter0", new FentevoByteTableItem(0x26, "byte", 1, 0xff));
            V9DefScreenKeyboard.Add("SKbdImageNumber", new FentevoByteTableItem(0x27, "byte", 1, 0xff));
            V9DefScreenKeyboard.Add("SKbdSoundNumber", new FentevoByteTableItem(0x28, "byte", 1, 0xff));
            V9DefScreenKeyboard.Add("SKbdDImageNumber", new FentevoByteTableItem(0x29, "byte", 1, 0xff));
            // SKbdFree's six bytes at 0x2A to 0x2F end the table, 48 bytes in all.
            V9DefScreenKeyboard.Add("SKbdFree", new FentevoByteTableItem(0x2A, "data", 6, 0xff));
            #endregion
          
            #region Protocol RW Stuff
            // Byte 0 packs eight status bits, RWCNewCard at bit 0 up to RWCError at bit 7; byte 1
            // is RWCStatusFree, the whole byte.
            V9DefProtocolCardStatus.Add("RWCNewCard", new FentevoByteTableItem(0x00, "byte", 1, "00000001"));
            V9DefProtocolCardStatus.Add("RWCCardPresent", new FentevoByteTableItem(0x00, "byte", 1, "00000010"));
            V9DefProtocolCardStatus.Add("RWCReadCard", new FentevoByteTableItem(0x00, "byte", 1, "00000100"));
            V9DefProtocolCardStatus.Add("RWCWriteCard", new FentevoByteTableItem(0x00, "byte", 1, "00001000"));
            V9DefProtocolCardStatus.Add("RWCBusy", new FentevoByteTableItem(0x00, "byte", 1, "00010000"));
            V9DefProtocolCardStatus.Add("RWCBccError", new FentevoByteTableItem(0x00, "byte", 1, "00100000"));
            V9DefProtocolCardStatus.Add("RWCChangeKey", new FentevoByteTableItem(0x00, "byte", 1, "01000000"));
            V9DefProtocolCardStatus.Add("RWCError", new FentevoByteTableItem(0x00, "byte", 1, "10000000"));
            V9DefProtocolCardStatus.Add("RWCStatusFree", new FentevoByteTableItem(0x01, "byte", 1, "11111111"));
            // An error word at 2 and 3, then address and length as longs at 4 to 7 and 8 to 11,
            // and four single bytes at 0x0C to 0x0F.
            V9DefProtocolCardStatus.Add("RWCErrorCode", new FentevoByteTableItem(0x02, "word", 2, 0xff));
            V9DefProtocolCardStatus.Add("RWCAddress", new FentevoByteTableItem(0x04, "long", 4, 0xff));
            V9DefProtocolCardStatus.Add("RWCLength", new FentevoByteTableItem(0x08, "long", 4, 0xff));
            V9DefProtocolCardStatus.Add("RWCKeyNr", new FentevoByteTableItem(0x0C, "byte", 1, 0xff));
            V9DefProtocolCardStatus.Add("RWCCardType", new FentevoByteTableItem(0x0D, "byte", 1, 0xff));
            V9DefProtocolCardStatus.Add("RWCCardFile", new FentevoByteTableItem(0x0E, "byte", 1, 0xff));
            V9DefProtocolCardStatus.Add("RWCFree", new FentevoByteTableItem(0x0F, "byte", 1, 0xff));

            // The card number is split into two longs, low half at 0x10 and high half at 0x14,
            // eight bytes together; RWCCommand follows at 0x18.
            V9DefProtocolCardStatus.Add("RWCCardNumLow", new FentevoByteTableItem(0x10, "long", 4, 0xff));
            V9DefProtocolCardStatus.Add("RWCCardNumHi", new FentevoByteTableItem(0x14, "long", 4, 0xff));
            V9DefProtocolCardStatus.Add("RWCCommand", new FentevoByteTableItem(0x18, "byte", 1, 0xff));

            
            // Protocol card Data
            V9DefProtocolCardData.Add("RWCDRoll", new FentevoByteTableItem(0x00, "word", 2, 0xff));
            // The first 14 bytes use the same offsets and widths as V9DefMaster: Roll, Group, Code
            // (Card there) and Pin, then the flag byte and IdType.
            V9DefProtocolCardData.Add("RWCDGroup", new FentevoByteTableItem(0x02, "word", 2, 0xff));
            V9DefProtocolCardData.Add("RWCDCode", new FentevoByteTableItem(0x04, "long", 4, 0xff));
            V9DefProtocolCardData.Add("RWCDPin", new FentevoByteTableItem(0x08, "long", 4, 0xff));
            // Flag byte 0x0C: APB status in bits 0 and 1 (0 to 3), lost card at bit 2, bits 3 and
            // 4 unnamed, then Supervisor, CounterMode and ValueMode in bits 5 to 7. DefUser's
            // status byte has in/out, lost and counter mode at these same positions.
            V9DefProtocolCardData.Add("RWCDFlagsAPBStatus", new FentevoByteTableItem(0x0C, "byte", 1, "00000011"));
            V9DefProtocolCardData.Add("RWCDFlagsLostCard", new FentevoByteTableItem(0x0C, "byte", 1, "00000100"));
            V9DefProtocolCardData.Add("RWCDFlagsSupervisor", new FentevoByteTableItem(0x0C, "byte", 1, "00100000"));
            V9DefProtocolCardData.Add("RWCDFlagsCounterMode", new FentevoByteTableItem(0x0C, "byte", 1, "01000000"));
            V9DefProtocolCardData.Add("RWCDFlagsValueMode", new FentevoByteTableItem(0x0C, "byte", 1, "10000000"));
            
            // IdType uses the low nibble of 0x0D; ValidFrom, ValidTo and Link follow as words at
            // 0x0E, 0x10 and 0x12.
            V9DefProtocolCardData.Add("RWCDIdType", new FentevoByteTableItem(0x0D, "byte", 1, "00001111"));
            V9DefProtocolCardData.Add("RWCDValidFrom", new FentevoByteTableItem(0x0E, "word", 2, 0xff));
            V9DefProtocolCardData.Add("RWCDValidTo", new FentevoByteTableItem(0x10, "word", 2, 0xff));
            V9DefProtocolCardData.Add("RWCDLink", new FentevoByteTableItem(0x12, "word", 2, 0xff));
            V9DefProtocolCardData.Add("RWCDTemplateNrRdr1", new FentevoByteTableItem(0x14, "word", 2, 0xff));
            V9DefProtocolCardData.Add("RWCDTemplateNrRdr2", new FentevoByteTableItem(0x16, "word", 2, 0xff));
            V9DefProtocolCardData.Add("RWCDTemplateNrRdr3", new FentevoByteTableItem(0x18, "word", 2, 0xff));
            V9DefProtocolCardData.Add("RWCDTemplateNrRdr4", new FentevoByteTableItem(0x1A, "word", 2, 0xff));
            // RWCDLastRegTimeHour, RWCDLastRegTimeMinute, RWCDCount and RWCDValue give second
            // names to 0x16 to 0x1B, bytes that RWCDTemplateNrRdr2 to RWCDTemplateNrRdr4 also
            // cover.
            V9DefProtocolCardData.Add("RWCDLastRegTimeHour", new FentevoByteTableItem(0x16, "byte", 1, 0xff));
            V9DefProtocolCardData.Add("RWCDLastRegTimeMinute", new FentevoByteTableItem(0x17, "byte", 1, 0xff));
            V9DefProtocolCardData.Add("RWCDCount", new FentevoByteTableItem(0x18, "word", 2, 0xff));
            V9DefProtocolCardData.Add("RWCDValue", new FentevoByteTableItem(0x1A, "word", 2, 0xff));
            // RWCDUserId is the word at 0x1C and RWCDCompany the byte at 0x1E.
            V9DefProtocolCardData.Add("RWCDUserId", new FentevoByteTableItem(0x1C, "word", 2, 0xff));
            V9DefProtocolCardData.Add("RWCDCompany", new FentevoByteTableItem(0x1E, "byte", 1, 0xff));
            // Byte 0x1F packs two three-bit key numbers (0 to 7 each) and a two-bit checksum in
            // bits 6 and 7.
            V9DefProtocolCardData.Add("RWCDKey0", new FentevoByteTableItem(0x1F, "byte", 1, "00000111"));
            V9DefProtocolCardData.Add("RWCDKey1", new FentevoByteTableItem(0x1F, "byte", 1, "00111000"));
            V9DefProtocolCardData.Add("RWCDChecksum", new FentevoByteTableItem(0x1F, "byte", 1, "11000000"));
            // The name is 30 bytes, 0x20 to 0x3D, and RWCDEndFree's word at 0x3E and 0x3F closes a
            // 64-byte layout.
            V9DefProtocolCardData.Add("RWCDName", new FentevoByteTableItem(0x20, "data", 30, 0xff));
            V9DefProtocolCardData.Add("RWCDEndFree", new FentevoByteTableItem(0x3E, "word", 2, 0xff));
            // These two entries with the RWCC prefix reuse offsets 0x00 and 0x02, the same bytes
            // as RWCDRoll and RWCDGroup, as words of the same width.
            V9DefProtocolCardData.Add("RWCCMifareClassicAddress", new FentevoByteTableItem(0x00, "word", 2, 0xff));
            V9DefProtocolCardData.Add("RWCCValueSubtract", new FentevoByteTableItem(0x02, "word", 2, 0xff));
            #endregion

            #region NameUnicode stuff
            // A single 64-byte data item at offset 0 makes up the whole names layout.
            V9DefNames.Add("NameData", new FentevoByteTableItem(0x00, "data", 64, 0xff));
            
            #endregion

            #region V9 Fonts
            // FTTextbox and FTButtons at 0 and 1 are the names V9DefFixed puts at its offsets 2
            // and 3, which is where V9_ADDRESS_SETTINGS_FONTTHICKNESS (FIXED + 2) points.
            V9DefFontThickness.Add("FTTextbox", new FentevoByteTableItem(0x00));
            V9DefFontThickness.Add("FTButtons", new FentevoByteTableItem(0x01));
            #endregion

            #region V9 Colors
            // Five four-byte colours at 0x00 to 0x13, twenty bytes from V9_ADDRESS_SETTINGS_COLORS
            // at fixed offset 80, so they end at fixed offset 99.
            V9DefColors.Add("ColorsText", new FentevoByteTableItem(0x00, "long", 4, 0xff));
            V9DefColors.Add("ColorsBackground", new FentevoByteTableItem(0x04, "long", 4, 0xff));
            V9DefColors.Add("ColorsHighlight", new FentevoByteTableItem(0x08, "long", 4, 0xff));
            V9DefColors.Add("ColorsStatus", new FentevoByteTableItem(0x0C, "long", 4, 0xff));
            V9DefColors.Add("ColorsPassive", new FentevoByteTableItem(0x10, "long", 4, 0xff));
            #endregion
        }

        /// <summary>
        /// Function codes run from 0x01 to 0x17 with 0x11 missing, then jump to 0x27 for factory
        /// defaults; every value fits in one byte.
        /// </summary>
        public enum FentevoTerminalFunctions
        {
            FUNCTION_OPEN = 0x01,
            FUNCTION_UNLOCK = 0x02,
            FUNCTION_LOCK = 0x03,
            FUNCTION_TOGGLE = 0x04,
            FUNCTION_ENABLE_SENSOR = 0x05,
            FUNCTION_DISABLE_SENSOR = 0x06,
            FUNCTION_ENABLE_READER = 0x07,
            FUNCTION_DISABLE_READER = 0x08,
            FUNCTION_UNBLOCK_READER = 0x09,
            FUNCTION_ARM_ON = 0x0A,
            FUNCTION_ARM_OFF = 0x0B,
            FUNCTION_ARM_TOGGLE = 0x0C,
            FUNCTION_TIME_SYNC = 0x0D,
            FUNCTION_SERVIS = 0x0E,
            FUNCTION_RESET = 0x0F,
            FUNCTION_RESET_DEV_IO = 0x10,
            FUNCTION_DISABLE_PIN = 0x12,
            FUNCTION_ENABLE_PIN = 0x13,
            FUNCTION_START_DXB_ADDRESSING = 0x14,
            FUNCTION_STOP_DXB_ADDRESSING = 0x15,
            FUNCTION_DXB_KEY_MANAGER_STATUS = 0x16,
            FUNCTION_CHANGE_ACCESS = 0x17,
            FUNCTION_SET_FACTORY_DEFAULTS = 0x27
        }
        /// <summary>
        /// Values 1 to 5, inside the 0 to 7 range of the three-bit Condition fields of DefMacro.
        /// </summary>
        public enum MacroInputCondition
        {
            Active = 0x01,
            Rising = 0x02,
            Falling = 0x03,
            System = 0x04,
            Print = 0x05
        }
        /// <summary>
        /// Values at the top of the 16-bit range, 0xFFFB to 0xFFFF; Toggle has the same value,
        /// 0xFFFF, as MacroClearTime.
        /// </summary>
        public enum MacroOutputAction
        {
            Toggle = 0xFFFF,
            Unlock = 0xFFFD,
            Lock = 0xFFFE,
            Pulse = 0xFFFC,
            System = 0xFFFB
        }
        /// <summary>
        /// Values 1 to 6, small enough for the four-bit reader fields at the end of a DefMacro
        /// record, which hold 0 to 15.
        /// </summary>
        public enum MacroReaderAction
        {
            Disable = 1,
            Enable = 2,
            Unblock = 3,
            Bell = 4,
            Warning = 5,
            Alarm = 6
        }

        /// <summary>
        /// These three are decimal strings, not ints, so a numeric value has to be converted before
        /// comparing with them; "255" is the largest value a single byte can hold.
        /// </summary>
        public static string SETTINGS_CONTROLLER_RTC_LAGS = "0";
        public static string SETTINGS_CONTROLLER_RTC_OVERTAKES = "2";
        public static string SETTINGS_CONTROLLER_RTC_ACCURATE = "255";

        /// <summary>
        /// Table numbers run 1 to 9, then 11 and 99; 10 is not assigned here.
        /// </summary>
        public static int TABLE_USERS = 1;
        public static int TABLE_TIMES = 2;
        public static int TABLE_STRUCTURES = 3;
        public static int TABLE_HOLIDAYS = 4;
        public static int TABLE_MACROS = 5;
        public static int TABLE_EVENT_MACROS = 6;
        public static int TABLE_GROUP_CALENDARS = 7;
        public static int TABLE_CALENDARS = 8;
        public static int TABLE_KEY_TYPES = 9;
        public static int TABLE_FIRMWARE = 11;
        public static int TABLE_ACTIVATE_FIRMWARE = 99;
        #endregion
    }
}
