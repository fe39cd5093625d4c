/*
 * Builds named byte layouts: each table maps a field name to an offset, a type tag ("byte",
 * "word", "long" or "data"), a length in bytes and, for bit fields, an eight-character binary
 * mask, sometimes followed by a bit index. Static integers give the table indexes for sounds and
 * images and the absolute offsets of blocks inside the system setup, keys, records and application
 * areas. Several of these statics are derived from the ones declared above them. The constructor
 * fills every instance table in one pass. Some tables are assembled from others, such as
 * DefApplication from DefStatus and DefSensorStatus and DefAutoFunctions from DefStructures, so
 * the source tables are filled first. Nested enums hold byte codes for macro conditions and
 * actions, and the numbers of terminal functions.
 */
namespace PelmeRia.Controllers.V9
{
    /// <summary>
    /// The static offsets are shared by the whole program, while each instance gets its own freshly
    /// filled set of tables. Code that edits a table through one instance therefore leaves the
    /// tables of any other instance untouched.
    /// </summary>
    public class FentevoV9Definitions
    {
        /// <summary>
        /// Sound table indexes fall in the range 128..159. Named sounds use 128..133, and the
        /// custom sounds use 140..159.
        /// </summary>
        public static int TABLE_SOUND_ERROR = 128;
        public static int TABLE_SOUND_OK = 129;
        public static int TABLE_SOUND_CLICK = 130;
        public static int TABLE_SOUND_RING = 131;
        public static int TABLE_SOUND_WARNING = 132;
        public static int TABLE_SOUND_ALARM = 133;
        public static int TABLE_SOUND_CUSTOM_MIN = 140;
        public static int TABLE_SOUND_CUSTOM_MAX = 159;
        /// <summary>
        /// Evaluates to 140 - 128 = 12. That counts indexes 128..139, including 134..139, which
        /// have no name here.
        /// </summary>
        public static int TABLE_SOUND_COUNT = TABLE_SOUND_CUSTOM_MIN - TABLE_SOUND_ERROR;
        /// <summary>
        /// Evaluates to 159 - 140 + 1 = 20. The + 1 is needed because both ends of the custom range
        /// are inclusive.
        /// </summary>
        public static int TABLE_SOUND_CUSTOM_COUNT = TABLE_SOUND_CUSTOM_MAX - TABLE_SOUND_CUSTOM_MIN + 1;
        /// <summary>
        /// Image indexes start at 160, directly after the last custom sound index, 159.
        /// </summary>
        public static int TABLE_IMAGE_HORIZONTAL_BACKGROUND = 160;
        public static int TABLE_IMAGE_VERTICAL_BACKGROUND = 161;
        public static int TABLE_IMAGE_CUSTOM_MIN = 162;
        public static int TABLE_IMAGE_CUSTOM_MAX = 177;
        /// <summary>
        /// Evaluates to 177 - 160 + 1 = 18: the two backgrounds at 160 and 161 plus sixteen custom
        /// images at 162..177.
        /// </summary>
        public static int TABLE_IMAGE_COUNT = TABLE_IMAGE_CUSTOM_MAX - TABLE_IMAGE_HORIZONTAL_BACKGROUND + 1;

        /// <summary>
        /// These are byte positions inside the system setup record. The constructor passes several
        /// of them straight into DefSystem items, so changing a value here moves the matching item
        /// as well.
        /// </summary>
        public static int OFFSET_SYSTEM_SETUP_DEVICE_TYPE = 0;
        public static int OFFSET_SYSTEM_SETUP_DEVICE_SUB_TYPE = 1;
        public static int OFFSET_SYSTEM_SETUP_ADDRESS = 2;
        public static int OFFSET_SYSTEM_SETUP_COMM_PARITY = 5;
        public static int OFFSET_SYSTEM_SETUP_COMM_STOP = 6;
        public static int OFFSET_SYSTEM_SETUP_LANGUAGE = 8;
        public static int OFFSET_SYSTEM_SETUP_ID_LNG = 20;
        /// <summary>
        /// CommBaud is a four-byte "long" at this offset, so it covers bytes 28..31 and ends just
        /// where the flag bytes begin at 32.
        /// </summary>
        public static int OFFSET_SYSTEM_SETUP_COMM_BAUD = 28;
        public static int OFFSET_SYSTEM_SETUP_FLAGS = 32;
        /// <summary>
        /// The sixteen two-byte time slots built by the first constructor loop start here and
        /// occupy 48..79.
        /// </summary>
        public static int OFFSET_SYSTEM_SETUP_TIMES = 48;
        public static int OFFSET_SYSTEM_SETUP_READERS = 112;
        /// <summary>
        /// The chain runs 112 + 256 = 368 for the door block (16 readers of 16 bytes each), then
        /// 368 + 256 = 624 for the fixed block (16 doors of 16 bytes each). 624 is also the record
        /// size given to DefSystem. C# runs static initializers in textual order, and these fields
        /// are writable statics, so reordering them, or assigning READERS later, will not recompute
        /// the derived values.
        /// </summary>
        public static int OFFSET_SYSTEM_SETUP_DOORS = OFFSET_SYSTEM_SETUP_READERS + 256;
        public static int OFFSET_SYSTEM_SETUP_FIXED = OFFSET_SYSTEM_SETUP_DOORS + 256;
        /// <summary>
        /// These evaluate to NETWORK = 640 and COLORS = 704. DefFixed names nothing at its own
        /// offsets 16..63 or 80..99, which are the ranges these two constants point at.
        /// DefNetwork's last field ends at 46 (that is, 640 + 46), and DefColors' fields end at 20
        /// (that is, 704 + 20).
        /// </summary>
        public static int OFFSET_SYSTEM_SETUP_NETWORK = OFFSET_SYSTEM_SETUP_FIXED + 16;
        public static int OFFSET_SYSTEM_SETUP_COLORS = OFFSET_SYSTEM_SETUP_FIXED + 80;
        /// <summary>
        /// These evaluate to 789, 805, 806 and 807. Minus 624 they give 165, 181, 182 and 183, the
        /// same offsets DefFixed uses for FingerSecurityLevel and the three backlight bytes.
        /// </summary>
        public static int OFFSET_SYSTEM_SETUP_FINGER_SECURITY_LEVEL = OFFSET_SYSTEM_SETUP_FIXED + 165;
        public static int OFFSET_SYSTEM_SETUP_BACKLIGHT_SENSOR_THRESHOLD = OFFSET_SYSTEM_SETUP_FIXED + 181;
        public static int OFFSET_SYSTEM_SETUP_BACKLIGHT_BRIGHTNESS_DAY = OFFSET_SYSTEM_SETUP_FIXED + 182;
        public static int OFFSET_SYSTEM_SETUP_BACKLIGHT_BRIGHTNESS_NIGHT = OFFSET_SYSTEM_SETUP_FIXED + 183;

        /// <summary>
        /// These equal the offsets of WifiSSID (288) and WifiPassword (304) in DefKeys. Those items
        /// are written with literal numbers, so a change here must be repeated there by hand.
        /// </summary>
        public static int OFFSET_KEYS_WIFI_SSID = 288;
        public static int OFFSET_KEYS_WIFI_PASSWORD = 304;

        /// <summary>
        /// The finger status block starts at 0 and the card status block at 64. Both derived
        /// offsets below evaluate to 64 + 64 = 128, the same value as
        /// OFFSET_RECORDS_FINGER_TEMPLATE.
        /// </summary>
        public static int OFFSET_RECORDS_FINGER_STATUS = 0;
        public static int OFFSET_RECORDS_CARD_STATUS = 64;
        public static int OFFSET_RECORDS_FINGER_TEMPLATE = 128;
        public static int OFFSET_RECORDS_CARD_SETTINGS = OFFSET_RECORDS_CARD_STATUS + 64;
        public static int OFFSET_RECORDS_CARD_DATA = OFFSET_RECORDS_CARD_STATUS + 64;

        /// <summary>
        /// These RTC settings are stored as strings, so any comparison with them is a text
        /// comparison, not a numeric one.
        /// </summary>
        public static string SETTINGS_CONTROLLER_RTC_LAGS = "0";
        public static string SETTINGS_CONTROLLER_RTC_OVERTAKES = "2";
        public static string SETTINGS_CONTROLLER_RTC_ACCURATE = "255";

        /// <summary>
        /// In DefApplication the sensor words fill 128..139 and the sixteen IR sensor words fill
        /// 144..175. The constructor loops add these base offsets to each item's own offset.
        /// </summary>
        public static int OFFSET_APPLICATION_SENSORS = 128;
        public static int OFFSET_APPLICATION_IR_SENSORS = 144;

        /// <summary>
        /// Every table is an instance field, created when the object is constructed and populated
        /// in the constructor. All tables are built with true except the seven OSS and CPB
        /// card-data tables below.
        /// </summary>
        public FentevoByteTable DefUsers = new FentevoByteTable(true);
        public FentevoByteTable DefTimeIntervals = new FentevoByteTable(true);
        public FentevoByteTable DefStructures = new FentevoByteTable(true);
        public FentevoByteTable DefAutoFunctions = new FentevoByteTable(true);
        public FentevoByteTable DefTimeRecords = new FentevoByteTable(true);
        public FentevoByteTable DefHolidays = new FentevoByteTable(true);
        public FentevoByteTable DefMacros = new FentevoByteTable(true);
        public FentevoByteTable DefMaster = new FentevoByteTable(true);
        public FentevoByteTable DefSystem = new FentevoByteTable(true);
        public FentevoByteTable DefFixed = new FentevoByteTable(true);
        public FentevoByteTable DefNetwork = new FentevoByteTable(true);
        public FentevoByteTable DefColors = new FentevoByteTable(true);
        public FentevoByteTable DefEventMacros = new FentevoByteTable(true);
        public FentevoByteTable DefKeyTypes = new FentevoByteTable(true);
        public FentevoByteTable DefScreenKeypad = new FentevoByteTable(true);
        public FentevoByteTable DefApplication = new FentevoByteTable(true);
        public FentevoByteTable DefStatus = new FentevoByteTable(true);
        public FentevoByteTable DefSensorStatus = new FentevoByteTable(true);
        public FentevoByteTable DefIRSensorMatrix = new FentevoByteTable(true);
        public FentevoByteTable DefScreenText = new FentevoByteTable(true);
        public FentevoByteTable DefDateTime = new FentevoByteTable(true);
        public FentevoByteTable DefExecute = new FentevoByteTable(true);
        public FentevoByteTable DefEvent = new FentevoByteTable(true);
        public FentevoByteTable DefNames = new FentevoByteTable(true);
        public FentevoByteTable DefKeys = new FentevoByteTable(true);
        public FentevoByteTable DefMAC = new FentevoByteTable(true);
        public FentevoByteTable DefRecords = new FentevoByteTable(true);
        public FentevoByteTable DefFingerStatus = new FentevoByteTable(true);
        public FentevoByteTable DefFingerData = new FentevoByteTable(true);
        public FentevoByteTable DefCardStatus = new FentevoByteTable(true);
        public FentevoByteTable DefCardSettings = new FentevoByteTable(true);
        public FentevoByteTable DefCardData = new FentevoByteTable(true);
        /// <summary>
        /// These seven card-data layouts are the only tables built with false.
        /// </summary>
        public FentevoByteTable DefCardDataOSSInfo = new FentevoByteTable(false);
        public FentevoByteTable DefCardDataOSSData = new FentevoByteTable(false);
        public FentevoByteTable DefCardDataOSSEvent = new FentevoByteTable(false);
        public FentevoByteTable DefCardDataOSSBlacklist = new FentevoByteTable(false);
        public FentevoByteTable DefCardDataCPBProject = new FentevoByteTable(false);
        public FentevoByteTable DefCardDataCPBProjectHoliday = new FentevoByteTable(false);
        public FentevoByteTable DefCardDataCPBRFID = new FentevoByteTable(false);
        public FentevoByteTable DefFormatTextBox = new FentevoByteTable(true);
        public FentevoByteTable DefFingerImage = new FentevoByteTable(true);
        public FentevoByteTable DefOfflineCommands = new FentevoByteTable(true);
        public FentevoByteTable DefFirmware = new FentevoByteTable(true);

        /// <summary>
        /// These two tables are populated at the very end of the constructor.
        /// </summary>
        public FentevoByteTable DefSensorRecord = new FentevoByteTable(true);
        public FentevoByteTable DefDirectory = new FentevoByteTable(true);

        /// <summary>
        /// Statics are read at construction time. If code reassigns an OFFSET_ value before an
        /// instance is created, the items in that instance shift to match.
        /// </summary>
        public FentevoV9Definitions()
        {

            // DefUsers describes a 32-byte record whose highest named byte is 31. Each item gives
            // an offset, a type tag and a length; bit fields add a mask written most significant
            // bit first.
            DefUsers.Add("RollCounter", new FentevoByteTableItem(0, "word", 2));
            DefUsers.Add("Group", new FentevoByteTableItem(2, "word", 2));
            DefUsers.Add("Card", new FentevoByteTableItem(4, "long", 4));
            DefUsers.Add("Pin", new FentevoByteTableItem(8, "long", 4));
            // Byte 12 holds several flags. FlagsAPBStatus is a two-bit field with raw values 0..3,
            // and bit 4 (00010000) has no name.
            DefUsers.Add("FlagsAPBStatus", new FentevoByteTableItem(12, "byte", 1, "00000011"));
            DefUsers.Add("Lost", new FentevoByteTableItem(12, "byte", 1, "00000100"));
            DefUsers.Add("Validation", new FentevoByteTableItem(12, "byte", 1, "00001000"));
            DefUsers.Add("Master", new FentevoByteTableItem(12, "byte", 1, "00100000"));
            DefUsers.Add("FlagsCounterMode", new FentevoByteTableItem(12, "byte", 1, "01000000"));
            DefUsers.Add("FlagsValueMode", new FentevoByteTableItem(12, "byte", 1, "10000000"));
            // Byte 13 packs IdType into its low nibble, with two single-bit flags above it in bits
            // 4 and 5.
            DefUsers.Add("IdType", new FentevoByteTableItem(13, "byte", 1, "00001111"));
            DefUsers.Add("IdKeyManagerTag", new FentevoByteTableItem(13, "byte", 1, "00010000"));
            DefUsers.Add("FlagsAltFunInUse", new FentevoByteTableItem(13, "byte", 1, "00100000"));
            DefUsers.Add("ValidFrom", new FentevoByteTableItem(14, "word", 2));
            DefUsers.Add("ValidTo", new FentevoByteTableItem(16, "word", 2));
            DefUsers.Add("LinkCode", new FentevoByteTableItem(18, "word", 2));
            // The four template numbers are consecutive words from 20 to 27.
            DefUsers.Add("TemplateNrRdr1", new FentevoByteTableItem(20, "word", 2));
            DefUsers.Add("TemplateNrRdr2", new FentevoByteTableItem(22, "word", 2));
            DefUsers.Add("TemplateNrRdr3", new FentevoByteTableItem(24, "word", 2));
            DefUsers.Add("TemplateNrRdr4", new FentevoByteTableItem(26, "word", 2));
            // LastRegTime, Value and Counter reuse offsets 22, 24 and 26, the same bytes as
            // TemplateNrRdr2..4. Writing either name of a pair overwrites the other.
            DefUsers.Add("LastRegTime", new FentevoByteTableItem(22, "word", 2));
            DefUsers.Add("Value", new FentevoByteTableItem(24, "word", 2));
            DefUsers.Add("Counter", new FentevoByteTableItem(26, "word", 2));
            DefUsers.Add("UserId", new FentevoByteTableItem(28, "word", 2));
            // Only the offset is given here, so the type and length come from the constructor's
            // defaults.
            DefUsers.Add("Company", new FentevoByteTableItem(30));
            // Byte 31 is split into three fields: Key0 in bits 0..2, Key1 in bits 3..5 and
            // Checksum in bits 6..7. For example, the byte 11010001 masked with 00111000 leaves
            // 00010000.
            DefUsers.Add("Key0", new FentevoByteTableItem(31, "byte", 1, "00000111"));
            DefUsers.Add("Key1", new FentevoByteTableItem(31, "byte", 1, "00111000"));
            DefUsers.Add("Checksum", new FentevoByteTableItem(31, "byte", 1, "11000000"));

            // DefTimeIntervals describes a 16-byte record, 0..15, ending with Free at 15.
            DefTimeIntervals.Add("ValidFrom", new FentevoByteTableItem(0, "word", 2));
            DefTimeIntervals.Add("ValidTo", new FentevoByteTableItem(2, "word", 2));
            DefTimeIntervals.Add("From", new FentevoByteTableItem(4, "word", 2));
            DefTimeIntervals.Add("To", new FentevoByteTableItem(6, "word", 2));
            // Day bits run from Monday at the most significant bit down to Holiday at the least
            // significant bit. For example, 10000010 selects Monday and Sunday.
            DefTimeIntervals.Add("Monday", new FentevoByteTableItem(8, "byte", 1, "10000000"));
            DefTimeIntervals.Add("Tuesday", new FentevoByteTableItem(8, "byte", 1, "01000000"));
            DefTimeIntervals.Add("Wednesday", new FentevoByteTableItem(8, "byte", 1, "00100000"));
            DefTimeIntervals.Add("Thursday", new FentevoByteTableItem(8, "byte", 1, "00010000"));
            DefTimeIntervals.Add("Friday", new FentevoByteTableItem(8, "byte", 1, "00001000"));
            DefTimeIntervals.Add("Saturday", new FentevoByteTableItem(8, "byte", 1, "00000100"));
            DefTimeIntervals.Add("Sunday", new FentevoByteTableItem(8, "byte", 1, "00000010"));
            DefTimeIntervals.Add("Holiday", new FentevoByteTableItem(8, "byte", 1, "00000001"));
            // Only offsets are given for SpecialDays and Function, so the remaining properties
            // fall back to the constructor's defaults.
            DefTimeIntervals.Add("SpecialDays", new FentevoByteTableItem(9));
            DefTimeIntervals.Add("Function", new FentevoByteTableItem(10));
            DefTimeIntervals.Add("IntervalType", new FentevoByteTableItem(11, "byte", 1));
            // The OutputsOverride word takes bytes 12..13, which leaves Button at 14 and Free at
            // 15 to complete the 16 bytes.
            DefTimeIntervals.Add("OutputsOverride", new FentevoByteTableItem(12, "word", 2));
            DefTimeIntervals.Add("Button", new FentevoByteTableItem(14, "byte", 1));
            DefTimeIntervals.Add("Free", new FentevoByteTableItem(15, "byte", 1));

            // DefStructures describes a 16-byte record. The group bounds are words at 0 and 2, and
            // the reader bounds are single bytes at 4 and 5.
            DefStructures.Add("GroupL", new FentevoByteTableItem(0, "word", 2));
            DefStructures.Add("GroupH", new FentevoByteTableItem(2, "word", 2));
            DefStructures.Add("ReaderL", new FentevoByteTableItem(4));
            DefStructures.Add("ReaderH", new FentevoByteTableItem(5));
            DefStructures.Add("Function", new FentevoByteTableItem(6));
            DefStructures.Add("TimeRecordLength", new FentevoByteTableItem(7));
            // TimeRecordLength at byte 7 is paired with a two-byte TimeRecordOffset at 8..9.
            DefStructures.Add("TimeRecordOffset", new FentevoByteTableItem(8, "word", 2));
            DefStructures.Add("DeviceAddress", new FentevoByteTableItem(10));
            // Flags covers the whole of byte 11, while FlagsAutostarted is bit 0 of that same
            // byte. The two names are alternative views of one byte.
            DefStructures.Add("Flags", new FentevoByteTableItem(11));
            DefStructures.Add("FlagsAutostarted", new FentevoByteTableItem(11, "byte", 1, "00000001"));
            DefStructures.Add("AlternativeFunction", new FentevoByteTableItem(12));
            // Free pads bytes 13..15 so the record reaches 16 bytes. DefAutoFunctions later
            // receives this table's entries.
            DefStructures.Add("Free", new FentevoByteTableItem(13, "data", 3));

            // A time record holds a single word, the IntervalId, at offset 0.
            DefTimeRecords.Add("IntervalId", new FentevoByteTableItem(0, "word", 2));

            // DefHolidays describes an 8-byte record. Its day bits sit in byte 2, in the same
            // order as byte 8 of DefTimeIntervals.
            DefHolidays.Add("Date", new FentevoByteTableItem(0, "word", 2));
            DefHolidays.Add("Monday", new FentevoByteTableItem(2, "byte", 1, "10000000"));
            DefHolidays.Add("Tuesday", new FentevoByteTableItem(2, "byte", 1, "01000000"));
            DefHolidays.Add("Wednesday", new FentevoByteTableItem(2, "byte", 1, "00100000"));
            DefHolidays.Add("Thursday", new FentevoByteTableItem(2, "byte", 1, "00010000"));
            DefHolidays.Add("Friday", new FentevoByteTableItem(2, "byte", 1, "00001000"));
            DefHolidays.Add("Saturday", new FentevoByteTableItem(2, "byte", 1, "00000100"));
            DefHolidays.Add("Sunday", new FentevoByteTableItem(2, "byte", 1, "00000010"));
            DefHolidays.Add("Holiday", new FentevoByteTableItem(2, "byte", 1, "00000001"));
            DefHolidays.Add("SpecialDays", new FentevoByteTableItem(3));
            // Free covers bytes 4..7.
            DefHolidays.Add("Free", new FentevoByteTableItem(4, "data", 4));

            // The record size is set explicitly to 16. The last named field is the byte at 11, so
            // bytes 12..15 have no name.
            DefMacros.SetRecordSize(16);
            DefMacros.Add("Name", new FentevoByteTableItem(0));
            DefMacros.Add("Type", new FentevoByteTableItem(1));
            DefMacros.Add("Index", new FentevoByteTableItem(2, "word", 2));
            DefMacros.Add("Time", new FentevoByteTableItem(4, "word", 2));
            DefMacros.Add("Function", new FentevoByteTableItem(6));
            DefMacros.Add("Macro", new FentevoByteTableItem(7));
            DefMacros.Add("Event", new FentevoByteTableItem(8));
            DefMacros.Add("EventReader", new FentevoByteTableItem(9));
            DefMacros.Add("Parameter1", new FentevoByteTableItem(10));
            DefMacros.Add("Parameter2", new FentevoByteTableItem(11));


            // DefMaster repeats the DefUsers offsets up to LinkCode at 18. It then has Counter at
            // 20, where DefUsers has template numbers. Bit 3 of byte 12 has no name here, and
            // IdType takes the whole of byte 13. Free pads the record to 32 bytes.
            DefMaster.Add("Roll", new FentevoByteTableItem(0, "word", 2));
            DefMaster.Add("Group", new FentevoByteTableItem(2, "word", 2));
            DefMaster.Add("Card", new FentevoByteTableItem(4, "long", 4));
            DefMaster.Add("Pin", new FentevoByteTableItem(8, "long", 4));
            DefMaster.Add("FlagsAPBStatus", new FentevoByteTableItem(12, "byte", 1, "00000011"));
            DefMaster.Add("Lost", new FentevoByteTableItem(12, "byte", 1, "00000100"));
            DefMaster.Add("Master", new FentevoByteTableItem(12, "byte", 1, "00100000"));
            DefMaster.Add("CounterMode", new FentevoByteTableItem(12, "byte", 1, "01000000"));
            DefMaster.Add("FlagsValueMode", new FentevoByteTableItem(12, "byte", 1, "10000000"));
            DefMaster.Add("IdType", new FentevoByteTableItem(13));
            DefMaster.Add("ValidFrom", new FentevoByteTableItem(14, "word", 2));
            DefMaster.Add("ValidTo", new FentevoByteTableItem(16, "word", 2));
            DefMaster.Add("LinkCode", new FentevoByteTableItem(18, "word", 2));
            DefMaster.Add("Counter", new FentevoByteTableItem(20, "word", 2));
            DefMaster.Add("LastRegTime", new FentevoByteTableItem(22, "word", 2));
            DefMaster.Add("Value", new FentevoByteTableItem(24, "word", 2));
            DefMaster.Add("Free", new FentevoByteTableItem(26, "data", 6));

            // 624 equals OFFSET_SYSTEM_SETUP_FIXED. The reader and door loops below fill the
            // record up to byte 623.
            DefSystem.SetRecordSize(624);
            DefSystem.Add("DeviceType", new FentevoByteTableItem(OFFSET_SYSTEM_SETUP_DEVICE_TYPE));
            DefSystem.Add("DeviceSubtype", new FentevoByteTableItem(OFFSET_SYSTEM_SETUP_DEVICE_SUB_TYPE));
            DefSystem.Add("Address", new FentevoByteTableItem(OFFSET_SYSTEM_SETUP_ADDRESS));
            // The daylight-saving bytes fill offsets 3 and 4, between Address at 2 and CommParity
            // at 5.
            DefSystem.Add("SummerDLS", new FentevoByteTableItem(3));
            DefSystem.Add("AutumnDLS", new FentevoByteTableItem(4));
            DefSystem.Add("CommParity", new FentevoByteTableItem(OFFSET_SYSTEM_SETUP_COMM_PARITY));
            DefSystem.Add("CommStop", new FentevoByteTableItem(OFFSET_SYSTEM_SETUP_COMM_STOP));
            DefSystem.Add("ComDelay", new FentevoByteTableItem(7));
            DefSystem.Add("ControllerLang", new FentevoByteTableItem(OFFSET_SYSTEM_SETUP_LANGUAGE));
            DefSystem.Add("StartMacro", new FentevoByteTableItem(9));
            DefSystem.Add("LEqMacro", new FentevoByteTableItem(10));
            DefSystem.Add("GtMacro", new FentevoByteTableItem(11));
            DefSystem.Add("UserType", new FentevoByteTableItem(12));
            // Door bits run least significant bit first: DBDoor1 is 00000001 and DBDoor8 is
            // 10000000. This is the opposite order to the day bits in the time interval table.
            DefSystem.Add("DBDoor1", new FentevoByteTableItem(13, "byte", 1, "00000001"));
            DefSystem.Add("DBDoor2", new FentevoByteTableItem(13, "byte", 1, "00000010"));
            DefSystem.Add("DBDoor3", new FentevoByteTableItem(13, "byte", 1, "00000100"));
            DefSystem.Add("DBDoor4", new FentevoByteTableItem(13, "byte", 1, "00001000"));
            DefSystem.Add("DBDoor5", new FentevoByteTableItem(13, "byte", 1, "00010000"));
            DefSystem.Add("DBDoor6", new FentevoByteTableItem(13, "byte", 1, "00100000"));
            DefSystem.Add("DBDoor7", new FentevoByteTableItem(13, "byte", 1, "01000000"));
            DefSystem.Add("DBDoor8", new FentevoByteTableItem(13, "byte", 1, "10000000"));
            // Byte 14 carries eight wake-up bits. Two have purpose names and six are free.
            DefSystem.Add("WakeUpNet", new FentevoByteTableItem(14, "byte", 1, "00000001"));
            DefSystem.Add("WakeUpIO", new FentevoByteTableItem(14, "byte", 1, "00000010"));
            DefSystem.Add("WakeUpFree1", new FentevoByteTableItem(14, "byte", 1, "00000100"));
            DefSystem.Add("WakeUpFree2", new FentevoByteTableItem(14, "byte", 1, "00001000"));
            DefSystem.Add("WakeUpFree3", new FentevoByteTableItem(14, "byte", 1, "00010000"));
            DefSystem.Add("WakeUpFree4", new FentevoByteTableItem(14, "byte", 1, "00100000"));
            DefSystem.Add("WakeUpFree5", new FentevoByteTableItem(14, "byte", 1, "01000000"));
            DefSystem.Add("WakeUpFree6", new FentevoByteTableItem(14, "byte", 1, "10000000"));
            // KeypadModel sits at 15 and Dimmer at 17, so byte 16 has no name.
            DefSystem.Add("KeypadModel", new FentevoByteTableItem(15));
            DefSystem.Add("Dimmer", new FentevoByteTableItem(17));
            DefSystem.Add("CardLng", new FentevoByteTableItem(18));
            DefSystem.Add("TimeRecLng", new FentevoByteTableItem(19));
            DefSystem.Add("IdLng", new FentevoByteTableItem(OFFSET_SYSTEM_SETUP_ID_LNG));
            DefSystem.Add("BCC7CryptByte", new FentevoByteTableItem(21));
            DefSystem.Add("DimmerEco", new FentevoByteTableItem(22));
            DefSystem.Add("IOResetMacro", new FentevoByteTableItem(23));
            DefSystem.Add("CommBaud", new FentevoByteTableItem(OFFSET_SYSTEM_SETUP_COMM_BAUD, "long", 4));
            // Bytes 32 through 36 are flag bytes. Each name here selects one bit of one byte.
            DefSystem.Add("FlagsCTRBuzzer", new FentevoByteTableItem(32, "byte", 1, "00000001"));
            DefSystem.Add("FlagsFire", new FentevoByteTableItem(32, "byte", 1, "00000010"));
            DefSystem.Add("FlagsSilentPrebreak", new FentevoByteTableItem(32, "byte", 1, "00000100"));
            DefSystem.Add("FlagsButtonEvent", new FentevoByteTableItem(32, "byte", 1, "00001000"));
            DefSystem.Add("FlagsSilentBreak", new FentevoByteTableItem(32, "byte", 1, "00010000"));
            DefSystem.Add("FlagsTACalculation", new FentevoByteTableItem(32, "byte", 1, "00100000"));
            DefSystem.Add("FlagsExitTime", new FentevoByteTableItem(32, "byte", 1, "01000000"));
            DefSystem.Add("FlagsTamper", new FentevoByteTableItem(32, "byte", 1, "10000000"));
            DefSystem.Add("FlagsDoorSwitchEvent", new FentevoByteTableItem(33, "byte", 1, "00000001"));
            DefSystem.Add("FlagsTimesInMinutes", new FentevoByteTableItem(33, "byte", 1, "00000010"));
            DefSystem.Add("FlagsDoubleRead", new FentevoByteTableItem(33, "byte", 1, "00000100"));
            DefSystem.Add("FlagsCurrentSensorOff", new FentevoByteTableItem(33, "byte", 1, "00001000"));
            DefSystem.Add("FlagsUnused0B4", new FentevoByteTableItem(33, "byte", 1, "00010000"));
            DefSystem.Add("FlagsPCOpensDoor", new FentevoByteTableItem(33, "byte", 1, "00100000"));
            DefSystem.Add("FlagsRollCodeCheck", new FentevoByteTableItem(33, "byte", 1, "01000000"));
            DefSystem.Add("FlagsLinkCards", new FentevoByteTableItem(33, "byte", 1, "10000000"));
            DefSystem.Add("PathAfterReader", new FentevoByteTableItem(34, "byte", 1, "00000001"));
            DefSystem.Add("PathAfterDoorSwitch", new FentevoByteTableItem(34, "byte", 1, "00000010"));
            DefSystem.Add("PathResetClear", new FentevoByteTableItem(34, "byte", 1, "00000100"));
            DefSystem.Add("PathClearAt00", new FentevoByteTableItem(34, "byte", 1, "00001000"));
            DefSystem.Add("PathGlobalAPB", new FentevoByteTableItem(34, "byte", 1, "00010000"));
            DefSystem.Add("FlagsSpiderMode", new FentevoByteTableItem(34, "byte", 1, "00100000"));
            DefSystem.Add("Flags3PProtectionMode", new FentevoByteTableItem(34, "byte", 1, "01000000"));
            DefSystem.Add("FlagsInvertKeypad", new FentevoByteTableItem(34, "byte", 1, "10000000"));
            DefSystem.Add("FlagsTransparentDisplay", new FentevoByteTableItem(35, "byte", 1, "00000001"));
            DefSystem.Add("FlagsUseSerialNoIf3ProFails", new FentevoByteTableItem(35, "byte", 1, "00000010"));
            DefSystem.Add("FlagsOfflineMasterMode", new FentevoByteTableItem(35, "byte", 1, "00000100"));
            DefSystem.Add("FlagsUnused1B3", new FentevoByteTableItem(33, "byte", 1, "00010000"));
            DefSystem.Add("FlagsAutoFunctionEvent", new FentevoByteTableItem(35, "byte", 1, "00010000"));
            DefSystem.Add("FlagsBorderOnButtons", new FentevoByteTableItem(35, "byte", 1, "00100000"));
            DefSystem.Add("FlagsTAKeyBeforeCard", new FentevoByteTableItem(35, "byte", 1, "01000000"));
            DefSystem.Add("FlagsProtocolReaders", new FentevoByteTableItem(35, "byte", 1, "10000000"));
            DefSystem.Add("FlagsChange3ProKeyOnCard", new FentevoByteTableItem(36, "byte", 1, "00000001"));
            DefSystem.Add("FlagsCardDetectedSound", new FentevoByteTableItem(36, "byte", 1, "00000010"));
            // InpHPolarity and InptLPolarity read bytes 44 and 45 whole, while the door entries
            // below read single bits of the same bytes. Doors 1..4 use byte 44 and doors 5..8 use
            // byte 45. Each door gets two adjacent bits, with the sensor on the lower bit and the
            // switch on the higher one. For example, Door3 uses bits 4 and 5 of byte 44.
            DefSystem.Add("InpHPolarity", new FentevoByteTableItem(44));
            DefSystem.Add("InptLPolarity", new FentevoByteTableItem(45));
            DefSystem.Add("Door1NegSensor", new FentevoByteTableItem(44, "byte", 1, "00000001"));
            DefSystem.Add("Door1NegSwitch", new FentevoByteTableItem(44, "byte", 1, "00000010"));
            DefSystem.Add("Door2NegSensor", new FentevoByteTableItem(44, "byte", 1, "00000100"));
            DefSystem.Add("Door2NegSwitch", new FentevoByteTableItem(44, "byte", 1, "00001000"));
            DefSystem.Add("Door3NegSensor", new FentevoByteTableItem(44, "byte", 1, "00010000"));
            DefSystem.Add("Door3NegSwitch", new FentevoByteTableItem(44, "byte", 1, "00100000"));
            DefSystem.Add("Door4NegSensor", new FentevoByteTableItem(44, "byte", 1, "01000000"));
            DefSystem.Add("Door4NegSwitch", new FentevoByteTableItem(44, "byte", 1, "10000000"));
            DefSystem.Add("Door5NegSensor", new FentevoByteTableItem(45, "byte", 1, "00000001"));
            DefSystem.Add("Door5NegSwitch", new FentevoByteTableItem(45, "byte", 1, "00000010"));
            DefSystem.Add("Door6NegSensor", new FentevoByteTableItem(45, "byte", 1, "00000100"));
            DefSystem.Add("Door6NegSwitch", new FentevoByteTableItem(45, "byte", 1, "00001000"));
            DefSystem.Add("Door7NegSensor", new FentevoByteTableItem(45, "byte", 1, "00010000"));
            DefSystem.Add("Door7NegSwitch", new FentevoByteTableItem(45, "byte", 1, "00100000"));
            DefSystem.Add("Door8NegSensor", new FentevoByteTableItem(45, "byte", 1, "01000000"));
            DefSystem.Add("Door8NegSwitch", new FentevoByteTableItem(45, "byte", 1, "10000000"));
            // Output polarity for door n sits in byte 46 + (n - 1) / 8, at bit (n - 1) % 8. For
            // example, door 10 gives byte 47 and bit 1, which is mask 00000010.
            DefSystem.Add("OutHPolarity", new FentevoByteTableItem(46));
            DefSystem.Add("OutLPolarity", new FentevoByteTableItem(47));
            DefSystem.Add("OutPolarityDoor1", new FentevoByteTableItem(46, "byte", 1, "00000001"));
            DefSystem.Add("OutPolarityDoor2", new FentevoByteTableItem(46, "byte", 1, "00000010"));
            DefSystem.Add("OutPolarityDoor3", new FentevoByteTableItem(46, "byte", 1, "00000100"));
            DefSystem.Add("OutPolarityDoor4", new FentevoByteTableItem(46, "byte", 1, "00001000"));
            DefSystem.Add("OutPolarityDoor5", new FentevoByteTableItem(46, "byte", 1, "00010000"));
            DefSystem.Add("OutPolarityDoor6", new FentevoByteTableItem(46, "byte", 1, "00100000"));
            DefSystem.Add("OutPolarityDoor7", new FentevoByteTableItem(46, "byte", 1, "01000000"));
            DefSystem.Add("OutPolarityDoor8", new FentevoByteTableItem(46, "byte", 1, "10000000"));
            DefSystem.Add("OutPolarityDoor9", new FentevoByteTableItem(47, "byte", 1, "00000001"));
            DefSystem.Add("OutPolarityDoor10", new FentevoByteTableItem(47, "byte", 1, "00000010"));
            DefSystem.Add("OutPolarityDoor11", new FentevoByteTableItem(47, "byte", 1, "00000100"));
            DefSystem.Add("OutPolarityDoor12", new FentevoByteTableItem(47, "byte", 1, "00001000"));
            DefSystem.Add("OutPolarityDoor13", new FentevoByteTableItem(47, "byte", 1, "00010000"));
            DefSystem.Add("OutPolarityDoor14", new FentevoByteTableItem(47, "byte", 1, "00100000"));
            DefSystem.Add("OutPolarityDoor15", new FentevoByteTableItem(47, "byte", 1, "01000000"));
            DefSystem.Add("OutPolarityDoor16", new FentevoByteTableItem(47, "byte", 1, "10000000"));

            // These thirteen names label the first thirteen time slots in order. Slots 14..16 get
            // numeric names instead.
            string[] NAMES = {
            "EnergyFor",
            "OpenIn",
            "OpenFor",
            "PreAlarmFor",
            "InputDelay",
            "LCDTime",
            "ReaderUnblockTime",
            "LastCard",
            "EcoMode",
            "AlarmPulse",
            "ExitTime",
            "MagnetTime",
            "KeyboardLevelTime"
         };
            // name and offset are reused by the loops that follow. offset is reassigned before
            // each loop that depends on it.
            string name;
            int offset;

            // The loop adds 16 word slots at 48 + (n - 1) * 2, covering bytes 48..79. For n = 13
            // this gives TimeKeyboardLevelTime at 72, and for n = 14 it gives "Time14" at 74.
            for (int doorNumber = 1; doorNumber <= 16; doorNumber++)
            {
                // Past the end of NAMES, the number's text becomes the name, so each of the 16
                // slots still gets a distinct key.
                if (doorNumber > NAMES.Length)
                {
                    name = doorNumber.ToString();
                }
                else
                {
                    // The index is shifted by one because the loop counts from 1 while the array
                    // starts at 0.
                    name = NAMES[doorNumber - 1];
                }

                DefSystem.Add("Time" + name, new FentevoByteTableItem(OFFSET_SYSTEM_SETUP_TIMES + (doorNumber - 1) * 2, "word", 2));
            }

            // CntVal starts at 80, directly after the last time slot, which ends at byte 79.
            DefSystem.Add("CntVal", new FentevoByteTableItem(80, "word", 2));
            DefSystem.Add("CntValResetTime", new FentevoByteTableItem(82, "word", 2));

            offset = OFFSET_SYSTEM_SETUP_READERS;

            // Reader n starts at 112 + (n - 1) * 16. Reader1 is at 112, Reader3 at 144 and
            // Reader16 at 352..367, just before the door block at 368.
            for (int readerNumber = 1; readerNumber <= 16; readerNumber++)
            {
                // Each key gets the prefix "Reader" plus the number, so for example reader 3's
                // first item is "Reader3CardType".
                string readerName = "Reader" + readerNumber;

                DefSystem.Add(readerName + "CardType", new FentevoByteTableItem(offset));
                DefSystem.Add(readerName + "Tag", new FentevoByteTableItem(offset + 1));
                DefSystem.Add(readerName + "Parameter", new FentevoByteTableItem(offset + 2));
                // UnblockSource reads byte +3 whole, and I0..I7 are its single bits, with I0 being
                // the least significant.
                DefSystem.Add(readerName + "UnblockSource", new FentevoByteTableItem(offset + 3));
                DefSystem.Add(readerName + "UnblockSourceI0", new FentevoByteTableItem(offset + 3, "byte", 1, "00000001"));
                DefSystem.Add(readerName + "UnblockSourceI1", new FentevoByteTableItem(offset + 3, "byte", 1, "00000010"));
                DefSystem.Add(readerName + "UnblockSourceI2", new FentevoByteTableItem(offset + 3, "byte", 1, "00000100"));
                DefSystem.Add(readerName + "UnblockSourceI3", new FentevoByteTableItem(offset + 3, "byte", 1, "00001000"));
                DefSystem.Add(readerName + "UnblockSourceI4", new FentevoByteTableItem(offset + 3, "byte", 1, "00010000"));
                DefSystem.Add(readerName + "UnblockSourceI5", new FentevoByteTableItem(offset + 3, "byte", 1, "00100000"));
                DefSystem.Add(readerName + "UnblockSourceI6", new FentevoByteTableItem(offset + 3, "byte", 1, "01000000"));
                DefSystem.Add(readerName + "UnblockSourceI7", new FentevoByteTableItem(offset + 3, "byte", 1, "10000000"));
                // Output is a word at +4..+5, and Door1..Door16 are its bits. Door n sits in byte
                // +4 + (n - 1) / 8.
                DefSystem.Add(readerName + "Output", new FentevoByteTableItem(offset + 4, "word", 2));
                DefSystem.Add(readerName + "Door1", new FentevoByteTableItem(offset + 4, "byte", 1, "00000001"));
                DefSystem.Add(readerName + "Door2", new FentevoByteTableItem(offset + 4, "byte", 1, "00000010"));
                DefSystem.Add(readerName + "Door3", new FentevoByteTableItem(offset + 4, "byte", 1, "00000100"));
                DefSystem.Add(readerName + "Door4", new FentevoByteTableItem(offset + 4, "byte", 1, "00001000"));
                DefSystem.Add(readerName + "Door5", new FentevoByteTableItem(offset + 4, "byte", 1, "00010000"));
                DefSystem.Add(readerName + "Door6", new FentevoByteTableItem(offset + 4, "byte", 1, "00100000"));
                DefSystem.Add(readerName + "Door7", new FentevoByteTableItem(offset + 4, "byte", 1, "01000000"));
                DefSystem.Add(readerName + "Door8", new FentevoByteTableItem(offset + 4, "byte", 1, "10000000"));
                DefSystem.Add(readerName + "Door9", new FentevoByteTableItem(offset + 5, "byte", 1, "00000001"));
                DefSystem.Add(readerName + "Door10", new FentevoByteTableItem(offset + 5, "byte", 1, "00000010"));
                DefSystem.Add(readerName + "Door11", new FentevoByteTableItem(offset + 5, "byte", 1, "00000100"));
                DefSystem.Add(readerName + "Door12", new FentevoByteTableItem(offset + 5, "byte", 1, "00001000"));
                DefSystem.Add(readerName + "Door13", new FentevoByteTableItem(offset + 5, "byte", 1, "00010000"));
                DefSystem.Add(readerName + "Door14", new FentevoByteTableItem(offset + 5, "byte", 1, "00100000"));
                DefSystem.Add(readerName + "Door15", new FentevoByteTableItem(offset + 5, "byte", 1, "01000000"));
                DefSystem.Add(readerName + "Door16", new FentevoByteTableItem(offset + 5, "byte", 1, "10000000"));
                DefSystem.Add(readerName + "Invert", new FentevoByteTableItem(offset + 6, "byte", 1, "00000001"));
                DefSystem.Add(readerName + "BlockKbdWithReader", new FentevoByteTableItem(offset + 6, "byte", 1, "00000010"));
                DefSystem.Add(readerName + "CounterMode", new FentevoByteTableItem(offset + 6, "byte", 1, "00000100"));
                DefSystem.Add(readerName + "Blocked", new FentevoByteTableItem(offset + 6, "byte", 1, "00001000"));
                // Direction is a two-bit field in bits 4..5. Wherever a fifth argument is given in
                // this file, it equals the index of the mask's lowest set bit, here 4.
                DefSystem.Add(readerName + "Direction", new FentevoByteTableItem(offset + 6, "byte", 1, "00110000", 4));
                DefSystem.Add(readerName + "KeyFunctions", new FentevoByteTableItem(offset + 6, "byte", 1, "01000000"));
                DefSystem.Add(readerName + "LastCard", new FentevoByteTableItem(offset + 6, "byte", 1, "10000000"));
                DefSystem.Add(readerName + "UserPlusPIN", new FentevoByteTableItem(offset + 7, "byte", 1, "00000001"));
                DefSystem.Add(readerName + "NotEndPulseOnOutput", new FentevoByteTableItem(offset + 7, "byte", 1, "00000010"));
                DefSystem.Add(readerName + "TemplateSearch", new FentevoByteTableItem(offset + 7, "byte", 1, "00000100"));
                DefSystem.Add(readerName + "NoBlockStatusResetAtIOReset", new FentevoByteTableItem(offset + 7, "byte", 1, "00001000"));
                DefSystem.Add(readerName + "Free1B12", new FentevoByteTableItem(offset + 7, "byte", 1, "00010000"));
                DefSystem.Add(readerName + "Free1B13", new FentevoByteTableItem(offset + 7, "byte", 1, "00100000"));
                DefSystem.Add(readerName + "Free1B14", new FentevoByteTableItem(offset + 7, "byte", 1, "01000000"));
                DefSystem.Add(readerName + "Free1B15", new FentevoByteTableItem(offset + 7, "byte", 1, "10000000"));
                DefSystem.Add(readerName + "ReaderSound", new FentevoByteTableItem(offset + 8, "byte", 1, "00000001"));
                DefSystem.Add(readerName + "Pro3Mode", new FentevoByteTableItem(offset + 8, "byte", 1, "00000010"));
                DefSystem.Add(readerName + "UseSerialIfPro3Fails", new FentevoByteTableItem(offset + 8, "byte", 1, "00000100"));
                DefSystem.Add(readerName + "Free2B03", new FentevoByteTableItem(offset + 8, "byte", 1, "00001000"));
                DefSystem.Add(readerName + "Free2B04", new FentevoByteTableItem(offset + 8, "byte", 1, "00010000"));
                DefSystem.Add(readerName + "Free2B05", new FentevoByteTableItem(offset + 8, "byte", 1, "00100000"));
                DefSystem.Add(readerName + "Free2B06", new FentevoByteTableItem(offset + 8, "byte", 1, "01000000"));
                DefSystem.Add(readerName + "Free2B07", new FentevoByteTableItem(offset + 8, "byte", 1, "10000000"));
                // Bytes +9 and +10 hold the device type and subtype, byte +11 has no name, and
                // TimeEnergyFor takes +12..+13. Bytes +14..+15 stay unnamed.
                DefSystem.Add(readerName + "DeviceType", new FentevoByteTableItem(offset + 9));
                DefSystem.Add(readerName + "DeviceSubtype", new FentevoByteTableItem(offset + 10));
                DefSystem.Add(readerName + "TimeEnergyFor", new FentevoByteTableItem(offset + 12, "word", 2));

                // A fixed stride of 16 packs the 16 readers into 256 bytes, which is exactly the
                // gap between OFFSET_SYSTEM_SETUP_READERS and OFFSET_SYSTEM_SETUP_DOORS.
                offset += 16;
            }

            // The door block starts at 368, right after Reader16.
            offset = OFFSET_SYSTEM_SETUP_DOORS;

            // doorNumber is a byte counting 0..15. In the name, doorNumber + 1 is computed as an
            // int, so the keys run from "Door1" to "Door16".
            for (byte doorNumber = 0; doorNumber < 16; doorNumber++)
            {
                string doorName = "Door" + (doorNumber + 1);

                // The door number sits at +0, and bytes +1..+3 have no name.
                DefSystem.Add(doorName + "Number", new FentevoByteTableItem(offset, "byte", 1));
                // The output word and its sixteen bits sit at +4..+5, using the same layout as the
                // reader entries. For example, Door2Door9 is at 368 + 16 + 5 = 389, bit 0.
                DefSystem.Add(doorName + "Output", new FentevoByteTableItem(offset + 4, "word", 2));
                DefSystem.Add(doorName + "Door1", new FentevoByteTableItem(offset + 4, "byte", 1, "00000001"));
                DefSystem.Add(doorName + "Door2", new FentevoByteTableItem(offset + 4, "byte", 1, "00000010"));
                DefSystem.Add(doorName + "Door3", new FentevoByteTableItem(offset + 4, "byte", 1, "00000100"));
                DefSystem.Add(doorName + "Door4", new FentevoByteTableItem(offset + 4, "byte", 1, "00001000"));
                DefSystem.Add(doorName + "Door5", new FentevoByteTableItem(offset + 4, "byte", 1, "00010000"));
                DefSystem.Add(doorName + "Door6", new FentevoByteTableItem(offset + 4, "byte", 1, "00100000"));
                DefSystem.Add(doorName + "Door7", new FentevoByteTableItem(offset + 4, "byte", 1, "01000000"));
                DefSystem.Add(doorName + "Door8", new FentevoByteTableItem(offset + 4, "byte", 1, "10000000"));
                DefSystem.Add(doorName + "Door9", new FentevoByteTableItem(offset + 5, "byte", 1, "00000001"));
                DefSystem.Add(doorName + "Door10", new FentevoByteTableItem(offset + 5, "byte", 1, "00000010"));
                DefSystem.Add(doorName + "Door11", new FentevoByteTableItem(offset + 5, "byte", 1, "00000100"));
                DefSystem.Add(doorName + "Door12", new FentevoByteTableItem(offset + 5, "byte", 1, "00001000"));
                DefSystem.Add(doorName + "Door13", new FentevoByteTableItem(offset + 5, "byte", 1, "00010000"));
                DefSystem.Add(doorName + "Door14", new FentevoByteTableItem(offset + 5, "byte", 1, "00100000"));
                DefSystem.Add(doorName + "Door15", new FentevoByteTableItem(offset + 5, "byte", 1, "01000000"));
                DefSystem.Add(doorName + "Door16", new FentevoByteTableItem(offset + 5, "byte", 1, "10000000"));

                // Door16 lands at 608..623, so the block ends at 624, which is the DefSystem
                // record size.
                offset += 16;
            }

            // DefFixed offsets are relative to OFFSET_SYSTEM_SETUP_FIXED. Named bytes fall in
            // 0..15, 64..79 and 144 upward.
            DefFixed.Add("EncoderLoops", new FentevoByteTableItem(0));
            DefFixed.Add("CharPause", new FentevoByteTableItem(1));
            DefFixed.Add("FTTextbox", new FentevoByteTableItem(2));
            DefFixed.Add("FTButtons", new FentevoByteTableItem(3));
            DefFixed.Add("KeypadChanged", new FentevoByteTableItem(4));
            DefFixed.Add("KeypadLevelOnReset", new FentevoByteTableItem(5));
            DefFixed.Add("LogLevel", new FentevoByteTableItem(6));
            DefFixed.Add("ProtocolRdrCh", new FentevoByteTableItem(8));
            DefFixed.Add("SpiderComCh", new FentevoByteTableItem(9));
            DefFixed.Add("MinTouchLen", new FentevoByteTableItem(10, "word", 2));
            DefFixed.Add("TemperatureCalibration", new FentevoByteTableItem(12, "word", 2));
            DefFixed.Add("TemperatureLimit", new FentevoByteTableItem(14, "word", 2));
            DefFixed.Add("RTCCalibrationDiff", new FentevoByteTableItem(64, "long", 4));
            DefFixed.Add("RTCCalibrationDirection", new FentevoByteTableItem(66, "byte", 1, "00000001"));
            DefFixed.Add("CurrentLimit", new FentevoByteTableItem(68, "word", 2));
            DefFixed.Add("ScreenCalibrationX", new FentevoByteTableItem(70, "byte", 1));
            DefFixed.Add("ScreenCalibrationY", new FentevoByteTableItem(71, "byte", 1));
            DefFixed.Add("ScreenOffsetX", new FentevoByteTableItem(72, "byte", 1));
            DefFixed.Add("ScreenOffsetY", new FentevoByteTableItem(73, "byte", 1));
            DefFixed.Add("AudioVolume", new FentevoByteTableItem(74, "byte", 1));
            DefFixed.Add("Free6", new FentevoByteTableItem(75));
            DefFixed.Add("Life", new FentevoByteTableItem(76, "word", 2));
            // The checksum word sits at 78..79, closing the 64..79 range.
            DefFixed.Add("SystemSetupChecksum", new FentevoByteTableItem(78, "word", 2));
            DefFixed.Add("CardRWMode", new FentevoByteTableItem(144, "byte", 1));
            DefFixed.Add("Free7", new FentevoByteTableItem(145));
            DefFixed.Add("CardDataAddress", new FentevoByteTableItem(146, "word", 2));
            DefFixed.Add("ValueForSubtraction", new FentevoByteTableItem(148, "long", 4));
            DefFixed.Add("WirelessPower", new FentevoByteTableItem(160, "byte", 1));
            DefFixed.Add("WirelessChannel", new FentevoByteTableItem(161, "byte", 1));
            // FingerSecurityLevel at 165 and the backlight bytes at 181..183 correspond to the
            // absolute static offsets 789 and 805..807.
            DefFixed.Add("FingerSecurityLevel", new FentevoByteTableItem(165, "byte", 1));
            // The two sense calibration words take 176..179, and SenseInterval follows at 180.
            DefFixed.Add("SenseZero", new FentevoByteTableItem(176, "word", 2));
            DefFixed.Add("SenseFull", new FentevoByteTableItem(178, "word", 2));
            DefFixed.Add("SenseInterval", new FentevoByteTableItem(180, "byte", 1));
            DefFixed.Add("BacklightSensorThreshold", new FentevoByteTableItem(181, "byte", 1));
            DefFixed.Add("BacklightBrightnessDay", new FentevoByteTableItem(182, "byte", 1));
            DefFixed.Add("BacklightBrightnessNight", new FentevoByteTableItem(183, "byte", 1));

            // Addresses and masks are four-byte "data" items rather than numeric types.
            DefNetwork.Add("IPV4Address", new FentevoByteTableItem(0, "data", 4));
            DefNetwork.Add("IPV4Netmask", new FentevoByteTableItem(4, "data", 4));
            // The timeout and three port words take 8..15, and the gateway and DNS addresses
            // follow at 16..27.
            DefNetwork.Add("IPV4NetTimeout", new FentevoByteTableItem(8, "word", 2));
            DefNetwork.Add("IPV4NetPort", new FentevoByteTableItem(10, "word", 2));
            DefNetwork.Add("IPV4NetPort2", new FentevoByteTableItem(12, "word", 2));
            DefNetwork.Add("IPV4NetPort3", new FentevoByteTableItem(14, "word", 2));
            DefNetwork.Add("IPV4Gateway", new FentevoByteTableItem(16, "data", 4));
            DefNetwork.Add("IPV4DNS1", new FentevoByteTableItem(20, "data", 4));
            DefNetwork.Add("IPV4DNS2", new FentevoByteTableItem(24, "data", 4));
            // Byte 28 holds six flags in bits 0..5, and byte 29 holds three recording flags in
            // bits 0..2.
            DefNetwork.Add("FlagsInvertedClock", new FentevoByteTableItem(28, "byte", 1, "00000001"));
            DefNetwork.Add("FlagsDHCP", new FentevoByteTableItem(28, "byte", 1, "00000010"));
            DefNetwork.Add("FlagsInvertedPixel", new FentevoByteTableItem(28, "byte", 1, "00000100"));
            DefNetwork.Add("FlagsCloudMode", new FentevoByteTableItem(28, "byte", 1, "00001000"));
            DefNetwork.Add("FlagsDisableV7", new FentevoByteTableItem(28, "byte", 1, "00010000"));
            DefNetwork.Add("FlagsShuffleKeys", new FentevoByteTableItem(28, "byte", 1, "00100000"));
            DefNetwork.Add("FlagsTemperatureRecording", new FentevoByteTableItem(29, "byte", 1, "00000001"));
            DefNetwork.Add("FlagsCurrentRecording", new FentevoByteTableItem(29, "byte", 1, "00000010"));
            DefNetwork.Add("FlagsVoltageRecording", new FentevoByteTableItem(29, "byte", 1, "00000100"));
            DefNetwork.Add("IPV4Free1", new FentevoByteTableItem(30, "byte", 1));
            DefNetwork.Add("IPV4NetEnable", new FentevoByteTableItem(31, "byte", 1));
            // Three stream addresses take 32..43, and their shared port word is at 44..45.
            DefNetwork.Add("IPV4StreamAddress1", new FentevoByteTableItem(32, "data", 4));
            DefNetwork.Add("IPV4StreamAddress2", new FentevoByteTableItem(36, "data", 4));
            DefNetwork.Add("IPV4StreamAddress3", new FentevoByteTableItem(40, "data", 4));
            DefNetwork.Add("IPV4StreamNetPort", new FentevoByteTableItem(44, "word", 2));

            // DefColors is five consecutive longs covering bytes 0..19.
            DefColors.Add("ColorsText", new FentevoByteTableItem(0, "long", 4));
            DefColors.Add("ColorsBackground", new FentevoByteTableItem(4, "long", 4));
            DefColors.Add("ColorsHighlight", new FentevoByteTableItem(8, "long", 4));
            DefColors.Add("ColorsStatus", new FentevoByteTableItem(12, "long", 4));
            DefColors.Add("ColorsPassive", new FentevoByteTableItem(16, "long", 4));

            // 0x100 means a single 256-byte data item.
            DefEventMacros.Add("EventMacro", new FentevoByteTableItem(0, "data", 0x100));

            // 128 key types use two bytes each, 256 in all. The Enabled bit is at 2i and the
            // Function byte at 2i + 1, so key type 5 uses 10 and 11 and key type 127 uses 254 and
            // 255.
            for (int i = 0; i < 128; i++)
            {
                DefKeyTypes.Add("KeyType" + i + "Enabled", new FentevoByteTableItem(i * 2, "byte", 1, "00000001"));
                DefKeyTypes.Add("KeyType" + i + "Function", new FentevoByteTableItem(i * 2 + 1, "byte", 1));
            }

            // DefScreenKeypad describes a 48-byte record whose Free area ends it at 42..47.
            DefScreenKeypad.Add("SKbdFGColor", new FentevoByteTableItem(0, "long", 4));
            DefScreenKeypad.Add("SKbdTXTColor", new FentevoByteTableItem(4, "long", 4));
            DefScreenKeypad.Add("SKbdBrdColor", new FentevoByteTableItem(8, "long", 4));
            DefScreenKeypad.Add("SKbdButtonType", new FentevoByteTableItem(12, "byte", 1));
            DefScreenKeypad.Add("SKbdFlags", new FentevoByteTableItem(13, "byte", 1));
            // Position and size are four words at 14..21.
            DefScreenKeypad.Add("SKbdPosX", new FentevoByteTableItem(14, "word", 2));
            DefScreenKeypad.Add("SKbdPosY", new FentevoByteTableItem(16, "word", 2));
            DefScreenKeypad.Add("SKbdLenX", new FentevoByteTableItem(18, "word", 2));
            DefScreenKeypad.Add("SKbdLenY", new FentevoByteTableItem(20, "word", 2));
            DefScreenKeypad.Add("SKbdTextNum", new FentevoByteTableItem(22, "byte", 1));
            DefScreenKeypad.Add("SKbdCharCode", new FentevoByteTableItem(23, "byte", 1));
            DefScreenKeypad.Add("SKbdKeyCode", new FentevoByteTableItem(24, "byte", 1));
            DefScreenKeypad.Add("SKbdBtnFunction", new FentevoByteTableItem(25, "byte", 1));
            DefScreenKeypad.Add("SKbdTxtOffsetX", new FentevoByteTableItem(26, "word", 2));
            DefScreenKeypad.Add("SKbdTxtOffsetY", new FentevoByteTableItem(28, "word", 2));
            DefScreenKeypad.Add("SKbdFontPixelsX", new FentevoByteTableItem(30, "byte", 1));
            DefScreenKeypad.Add("SKbdFontPixelsY", new FentevoByteTableItem(31, "byte", 1));
            DefScreenKeypad.Add("SKbdFontThikness", new FentevoByteTableItem(32, "byte", 1));
            DefScreenKeypad.Add("SKbdCharSpacingX", new FentevoByteTableItem(33, "byte", 1));
            DefScreenKeypad.Add("SKbdCharSpacingY", new FentevoByteTableItem(34, "byte", 1));
            DefScreenKeypad.Add("SKbdNewKeypadLevel", new FentevoByteTableItem(35, "byte", 1));
            DefScreenKeypad.Add("SKbdKeypadLevel", new FentevoByteTableItem(36, "byte", 1));
            DefScreenKeypad.Add("SKbdEventNumber", new FentevoByteTableItem(37, "byte", 1));
            DefScreenKeypad.Add("SKbdParameter0", new FentevoByteTableItem(38, "byte", 1));
            DefScreenKeypad.Add("SKbdImageNumber", new FentevoByteTableItem(39, "byte", 1));
            DefScreenKeypad.Add("SKbdSoundNumber", new FentevoByteTableItem(40, "byte", 1));
            DefScreenKeypad.Add("SKbdDImageNumber", new FentevoByteTableItem(41, "byte", 1));
            DefScreenKeypad.Add("SKbdFree", new FentevoByteTableItem(42, "data", 6));

            // The two event offsets are longs at 0..3 and 4..7.
            DefStatus.Add("NewEventOffset", new FentevoByteTableItem(0, "long", 4));
            DefStatus.Add("LastEventOffset", new FentevoByteTableItem(4, "long", 4));
            // AllInput is a word spanning bytes 8..9. Input n is bit n % 8 of byte 8 + n / 8. For
            // example, Input10 is byte 9 with mask 00000100 and bit index 2.
            DefStatus.Add("AllInput", new FentevoByteTableItem(8, "word", 2));
            DefStatus.Add("Input0", new FentevoByteTableItem(8, "byte", 1, "00000001"));
            // The trailing integer is the bit index. Input0 and Input8 omit it, since their mask
            // is bit 0.
            DefStatus.Add("Input1", new FentevoByteTableItem(8, "byte", 1, "00000010", 1));
            DefStatus.Add("Input2", new FentevoByteTableItem(8, "byte", 1, "00000100", 2));
            DefStatus.Add("Input3", new FentevoByteTableItem(8, "byte", 1, "00001000", 3));
            DefStatus.Add("Input4", new FentevoByteTableItem(8, "byte", 1, "00010000", 4));
            DefStatus.Add("Input5", new FentevoByteTableItem(8, "byte", 1, "00100000", 5));
            DefStatus.Add("Input6", new FentevoByteTableItem(8, "byte", 1, "01000000", 6));
            DefStatus.Add("Input7", new FentevoByteTableItem(8, "byte", 1, "10000000", 7));
            DefStatus.Add("Input8", new FentevoByteTableItem(9, "byte", 1, "00000001"));
            DefStatus.Add("Input9", new FentevoByteTableItem(9, "byte", 1, "00000010", 1));
            DefStatus.Add("Input10", new FentevoByteTableItem(9, "byte", 1, "00000100", 2));
            DefStatus.Add("Input11", new FentevoByteTableItem(9, "byte", 1, "00001000", 3));
            DefStatus.Add("Input12", new FentevoByteTableItem(9, "byte", 1, "00010000", 4));
            DefStatus.Add("Input13", new FentevoByteTableItem(9, "byte", 1, "00100000", 5));
            DefStatus.Add("Input14", new FentevoByteTableItem(9, "byte", 1, "01000000", 6));
            DefStatus.Add("Input15", new FentevoByteTableItem(9, "byte", 1, "10000000", 7));
            // Output, reader-blocked, break-in and unlocked states repeat the same eight-bit
            // pattern in bytes 10, 11, 12 and 13. Each of these has a whole-byte All entry.
            DefStatus.Add("AllOutput", new FentevoByteTableItem(10));
            DefStatus.Add("OutputActive0", new FentevoByteTableItem(10, "byte", 1, "00000001"));
            DefStatus.Add("OutputActive1", new FentevoByteTableItem(10, "byte", 1, "00000010", 1));
            DefStatus.Add("OutputActive2", new FentevoByteTableItem(10, "byte", 1, "00000100", 2));
            DefStatus.Add("OutputActive3", new FentevoByteTableItem(10, "byte", 1, "00001000", 3));
            DefStatus.Add("OutputActive4", new FentevoByteTableItem(10, "byte", 1, "00010000", 4));
            DefStatus.Add("OutputActive5", new FentevoByteTableItem(10, "byte", 1, "00100000", 5));
            DefStatus.Add("OutputActive6", new FentevoByteTableItem(10, "byte", 1, "01000000", 6));
            DefStatus.Add("OutputActive7", new FentevoByteTableItem(10, "byte", 1, "10000000", 7));
            DefStatus.Add("AllReaderBlocked", new FentevoByteTableItem(11));
            DefStatus.Add("ReaderBlocked0", new FentevoByteTableItem(11, "byte", 1, "00000001"));
            DefStatus.Add("ReaderBlocked1", new FentevoByteTableItem(11, "byte", 1, "00000010", 1));
            DefStatus.Add("ReaderBlocked2", new FentevoByteTableItem(11, "byte", 1, "00000100", 2));
            DefStatus.Add("ReaderBlocked3", new FentevoByteTableItem(11, "byte", 1, "00001000", 3));
            DefStatus.Add("ReaderBlocked4", new FentevoByteTableItem(11, "byte", 1, "00010000", 4));
            DefStatus.Add("ReaderBlocked5", new FentevoByteTableItem(11, "byte", 1, "00100000", 5));
            DefStatus.Add("ReaderBlocked6", new FentevoByteTableItem(11, "byte", 1, "01000000", 6));
            DefStatus.Add("ReaderBlocked7", new FentevoByteTableItem(11, "byte", 1, "10000000", 7));
            DefStatus.Add("AllBreakIn", new FentevoByteTableItem(12));
            DefStatus.Add("BreakIn0", new FentevoByteTableItem(12, "byte", 1, "00000001"));
            DefStatus.Add("BreakIn1", new FentevoByteTableItem(12, "byte", 1, "00000010", 1));
            DefStatus.Add("BreakIn2", new FentevoByteTableItem(12, "byte", 1, "00000100", 2));
            DefStatus.Add("BreakIn3", new FentevoByteTableItem(12, "byte", 1, "00001000", 3));
            DefStatus.Add("BreakIn4", new FentevoByteTableItem(12, "byte", 1, "00010000", 4));
            DefStatus.Add("BreakIn5", new FentevoByteTableItem(12, "byte", 1, "00100000", 5));
            DefStatus.Add("BreakIn6", new FentevoByteTableItem(12, "byte", 1, "01000000", 6));
            DefStatus.Add("BreakIn7", new FentevoByteTableItem(12, "byte", 1, "10000000", 7));
            DefStatus.Add("AllOutputUnlocked", new FentevoByteTableItem(13));
            DefStatus.Add("OutputUnlocked0", new FentevoByteTableItem(13, "byte", 1, "00000001"));
            DefStatus.Add("OutputUnlocked1", new FentevoByteTableItem(13, "byte", 1, "00000010", 1));
            DefStatus.Add("OutputUnlocked2", new FentevoByteTableItem(13, "byte", 1, "00000100", 2));
            DefStatus.Add("OutputUnlocked3", new FentevoByteTableItem(13, "byte", 1, "00001000", 3));
            DefStatus.Add("OutputUnlocked4", new FentevoByteTableItem(13, "byte", 1, "00010000", 4));
            DefStatus.Add("OutputUnlocked5", new FentevoByteTableItem(13, "byte", 1, "00100000", 5));
            DefStatus.Add("OutputUnlocked6", new FentevoByteTableItem(13, "byte", 1, "01000000", 6));
            DefStatus.Add("OutputUnlocked7", new FentevoByteTableItem(13, "byte", 1, "10000000", 7));
            DefStatus.Add("AllEventStatus", new FentevoByteTableItem(14));
            DefStatus.Add("EventStatus0", new FentevoByteTableItem(14, "byte", 1, "00000001"));
            DefStatus.Add("EventStatus1", new FentevoByteTableItem(14, "byte", 1, "00000010"));
            DefStatus.Add("EventStatus2", new FentevoByteTableItem(14, "byte", 1, "00000100"));
            DefStatus.Add("EventStatus3", new FentevoByteTableItem(14, "byte", 1, "00001000"));
            DefStatus.Add("EventStatus4", new FentevoByteTableItem(14, "byte", 1, "00010000"));
            DefStatus.Add("EventStatus5", new FentevoByteTableItem(14, "byte", 1, "00100000"));
            DefStatus.Add("EventStatus6", new FentevoByteTableItem(14, "byte", 1, "01000000"));
            DefStatus.Add("EventStatus7", new FentevoByteTableItem(14, "byte", 1, "10000000"));

            // DefApplication starts with DefStatus's entries at the same offsets, 0..14, so it
            // continues from byte 15. DefStatus is filled above, so all of its entries are present
            // when passed here.
            DefApplication.Add(DefStatus.GetDictionary());
            DefApplication.Add("UserFlagsWakeUp", new FentevoByteTableItem(15, "byte", 1, "00000001"));
            // Voltage, current and box temperature are longs at 16..27.
            DefApplication.Add("PowerSupplyVoltage", new FentevoByteTableItem(16, "long", 4));
            DefApplication.Add("PowerSupplyCurrent", new FentevoByteTableItem(20, "long", 4));
            DefApplication.Add("InsideBoxTemperature", new FentevoByteTableItem(24, "long", 4));
            // VersionMajor sits at 28 and BuildVersion at 29, with the VersionMinor word at
            // 30..31.
            DefApplication.Add("VersionMajor", new FentevoByteTableItem(28));
            DefApplication.Add("BuildVersion", new FentevoByteTableItem(29));
            DefApplication.Add("VersionMinor", new FentevoByteTableItem(30, "word", 2));
            DefApplication.Add("Model", new FentevoByteTableItem(32, "data", 4));
            // Byte 36 holds the fuse bits. Six have names and two are free.
            DefApplication.Add("FuseSpider", new FentevoByteTableItem(36, "byte", 1, "00000001"));
            DefApplication.Add("FuseWireless", new FentevoByteTableItem(36, "byte", 1, "00000010"));
            DefApplication.Add("FuseNFC", new FentevoByteTableItem(36, "byte", 1, "00000100"));
            DefApplication.Add("Fuse3PRO", new FentevoByteTableItem(36, "byte", 1, "00001000"));
            DefApplication.Add("FuseAudio", new FentevoByteTableItem(36, "byte", 1, "00010000"));
            DefApplication.Add("FuseShuffle", new FentevoByteTableItem(36, "byte", 1, "00100000"));
            DefApplication.Add("FuseFree1B6", new FentevoByteTableItem(36, "byte", 1, "01000000"));
            DefApplication.Add("FuseFree1B7", new FentevoByteTableItem(36, "byte", 1, "10000000"));
            DefApplication.Add("FuseFree2", new FentevoByteTableItem(37, "byte", 1));
            DefApplication.Add("FuseFree3", new FentevoByteTableItem(37, "byte", 1));
            DefApplication.Add("FuseFree4", new FentevoByteTableItem(37, "byte", 1));
            DefApplication.Add("FuseNET", new FentevoByteTableItem(40, "byte", 1, "00000001"));
            DefApplication.Add("FuseTemperature", new FentevoByteTableItem(40, "byte", 1, "00000010"));
            DefApplication.Add("FuseTamper", new FentevoByteTableItem(40, "byte", 1, "00000100"));
            DefApplication.Add("FuseFree5B3", new FentevoByteTableItem(40, "byte", 1, "00001000"));
            DefApplication.Add("FuseFree5B4", new FentevoByteTableItem(40, "byte", 1, "00010000"));
            DefApplication.Add("FuseFree5B5", new FentevoByteTableItem(40, "byte", 1, "00100000"));
            DefApplication.Add("FuseFree5B6", new FentevoByteTableItem(40, "byte", 1, "01000000"));
            DefApplication.Add("FuseFree5B7", new FentevoByteTableItem(40, "byte", 1, "10000000"));
            DefApplication.Add("FuseFree6", new FentevoByteTableItem(40, "byte", 1));
            DefApplication.Add("FuseFree7", new FentevoByteTableItem(40, "byte", 1));
            DefApplication.Add("FuseFree8", new FentevoByteTableItem(40, "byte", 1));
            // MACAddress takes six bytes at 48..53, followed by the Company word at 56..57.
            DefApplication.Add("MACAddress", new FentevoByteTableItem(48, "data", 6));
            DefApplication.Add("Company", new FentevoByteTableItem(56, "word", 2));
            // Address sits at 64, the type at 66 and the subtype at 67, so byte 65 has no name.
            DefApplication.Add("Address", new FentevoByteTableItem(64));
            DefApplication.Add("DeviceType", new FentevoByteTableItem(66));
            DefApplication.Add("DeviceSubtype", new FentevoByteTableItem(67));
            // The last card number is two longs, with the H part at 68..71 and the L part at
            // 72..75.
            DefApplication.Add("LastCardH", new FentevoByteTableItem(68, "long", 4));
            DefApplication.Add("LastCardL", new FentevoByteTableItem(72, "long", 4));
            DefApplication.Add("Reader", new FentevoByteTableItem(76));
            DefApplication.Add("AccelerometerX", new FentevoByteTableItem(77));
            DefApplication.Add("AccelerometerY", new FentevoByteTableItem(78));
            DefApplication.Add("AccelerometerZ", new FentevoByteTableItem(79));
            // Four counter longs fill 96..111.
            DefApplication.Add("PresentCounter", new FentevoByteTableItem(96, "long", 4));
            DefApplication.Add("Counter1", new FentevoByteTableItem(100, "long", 4));
            DefApplication.Add("Counter2", new FentevoByteTableItem(104, "long", 4));
            DefApplication.Add("Counter3", new FentevoByteTableItem(108, "long", 4));
            // Byte 112 holds two controller bits, and bytes 113 and 114 are whole-byte entries.
            DefApplication.Add("ControllerFlagsRTCBatteryWasEmpty", new FentevoByteTableItem(112, "byte", 1, "00000001"));
            DefApplication.Add("ControllerFlagsFirmwareError", new FentevoByteTableItem(112, "byte", 1, "00000010"));
            DefApplication.Add("ControllerFlagsFree", new FentevoByteTableItem(113));
            DefApplication.Add("LastSystemError", new FentevoByteTableItem(114));

            // DefSensorStatus has six words at 0..11. The loop below copies them into
            // DefApplication, so they are filled first.
            DefSensorStatus.Add("Temperature", new FentevoByteTableItem(0, "word", 2));
            DefSensorStatus.Add("Humidity", new FentevoByteTableItem(2, "word", 2));
            DefSensorStatus.Add("BoxTemperature", new FentevoByteTableItem(4, "word", 2));
            DefSensorStatus.Add("Current", new FentevoByteTableItem(6, "word", 2));
            DefSensorStatus.Add("Voltage", new FentevoByteTableItem(8, "word", 2));
            DefSensorStatus.Add("GasLevel", new FentevoByteTableItem(10, "word", 2));

            // Each sensor entry gets a new item built from the original's address, type, length
            // and mask. Its address is then moved, and it is added to DefApplication. Because the
            // item is a new object, the entries in DefSensorStatus keep their own addresses. For
            // example, Humidity goes from 2 to 130 and GasLevel from 10 to 138.
            foreach (System.Collections.Generic.KeyValuePair<string, FentevoByteTableItem> kvp in DefSensorStatus.GetDictionary())
            {
                System.Collections.Generic.KeyValuePair<string, FentevoByteTableItem> item = new System.Collections.Generic.KeyValuePair<string, FentevoByteTableItem>(kvp.Key, new FentevoByteTableItem(kvp.Value.GetAddress(), kvp.Value.GetType(), kvp.Value.GetLength(), kvp.Value.GetMask()));

                // The new address is computed from the original item's address, kvp.Value, not
                // from the copy.
                item.Value.SetAddress(OFFSET_APPLICATION_SENSORS + kvp.Value.GetAddress());

                DefApplication.Add(item.Key, item.Value);
            }

            // Sixteen IR sensor words are added to both tables. The matrix gets them at 2i,
            // covering 0..31, and DefApplication at 144 + 2i, covering 144..175. For example, i =
            // 15 gives 30 and 174.
            for (int i = 0; i < 16; i++)
            {
                DefIRSensorMatrix.Add("IRSensor" + i, new FentevoByteTableItem(i * 2, "word", 2));
                DefApplication.Add("IRSensor" + i, new FentevoByteTableItem(OFFSET_APPLICATION_IR_SENSORS + i * 2, "word", 2));
            }

            // The commercial name fields take bytes 208..217: three data bytes followed by seven
            // single bytes.
            DefApplication.Add("CommercialName_Name", new FentevoByteTableItem(208, "data", 3));
            DefApplication.Add("CommercialName_Communication", new FentevoByteTableItem(211, "byte", 1));
            DefApplication.Add("CommercialName_Case", new FentevoByteTableItem(212, "byte", 1));
            DefApplication.Add("CommercialName_Output", new FentevoByteTableItem(213, "byte", 1));
            DefApplication.Add("CommercialName_Family", new FentevoByteTableItem(214, "byte", 1));
            DefApplication.Add("CommercialName_SubType", new FentevoByteTableItem(215, "byte", 1));
            DefApplication.Add("CommercialName_Card", new FentevoByteTableItem(216, "byte", 1));
            DefApplication.Add("CommercialName_Free", new FentevoByteTableItem(217, "byte", 1));

            // DefScreenText has a 16-byte header followed by a 240-byte Text area at 16..255, 256
            // bytes in all.
            DefScreenText.Add("Seconds", new FentevoByteTableItem(0));
            DefScreenText.Add("WriteToScreen", new FentevoByteTableItem(1));
            DefScreenText.Add("PosX", new FentevoByteTableItem(2));
            DefScreenText.Add("PosY", new FentevoByteTableItem(3));
            DefScreenText.Add("Clear", new FentevoByteTableItem(4));
            DefScreenText.Add("BuzzerPulse", new FentevoByteTableItem(5));
            DefScreenText.Add("BuzzerPause", new FentevoByteTableItem(6));
            DefScreenText.Add("BuzzerRepeat", new FentevoByteTableItem(7));
            DefScreenText.Add("Color", new FentevoByteTableItem(8));
            // Free pads the header over bytes 9..15.
            DefScreenText.Add("Free", new FentevoByteTableItem(9, "data", 7));
            DefScreenText.Add("Text", new FentevoByteTableItem(16, "data", 240));

            // DefDateTime has an eight-byte layout: the year word at 0..1, then one byte each for
            // month through day of week.
            DefDateTime.Add("Year", new FentevoByteTableItem(0, "word", 2));
            DefDateTime.Add("Month", new FentevoByteTableItem(2));
            DefDateTime.Add("Day", new FentevoByteTableItem(3));
            DefDateTime.Add("Hour", new FentevoByteTableItem(4));
            DefDateTime.Add("Minute", new FentevoByteTableItem(5));
            DefDateTime.Add("Second", new FentevoByteTableItem(6));
            DefDateTime.Add("DayOfWeek", new FentevoByteTableItem(7));

            // An execute record has two bytes, the reader at 0 and the function at 1.
            DefExecute.Add("Reader", new FentevoByteTableItem(0));
            DefExecute.Add("Function", new FentevoByteTableItem(1));

            // DefEvent describes a 16-byte record. The two card longs take 0..7, and the event
            // code is at 8.
            DefEvent.Add("Card", new FentevoByteTableItem(0, "long", 4));
            DefEvent.Add("CardExtended", new FentevoByteTableItem(4, "long", 4));
            DefEvent.Add("Event", new FentevoByteTableItem(8));
            // Byte 9 is split: ReadByPC is bit 7 and CardIdType is the low nibble, leaving bits
            // 4..6 unnamed.
            DefEvent.Add("ReadByPC", new FentevoByteTableItem(9, "byte", 1, "10000000"));
            DefEvent.Add("CardIdType", new FentevoByteTableItem(9, "byte", 1, "00001111"));
            DefEvent.Add("Date", new FentevoByteTableItem(10, "word", 2));
            // Time is spread over the word at 12..13 and bit 7 of byte 14. The low seven bits of
            // byte 14 hold Reader, giving values 0..127.
            DefEvent.Add("TimeUpper", new FentevoByteTableItem(12, "word", 2));
            DefEvent.Add("TimeLower", new FentevoByteTableItem(14, "byte", 1, "10000000"));
            DefEvent.Add("Reader", new FentevoByteTableItem(14, "byte", 1, "01111111"));
            DefEvent.Add("TAKey", new FentevoByteTableItem(15, "byte", 1));

            // A names record is one 64-byte data block.
            DefNames.Add("NameData", new FentevoByteTableItem(0, "data", 64));

            // Nine 32-byte key blocks fill 0..287, three each for current, old and default. The
            // WiFi fields at 288 and 304 match the static key offsets, and KeyThirdParty takes
            // 320..335.
            DefKeys.Add("Key3PROCurrent", new FentevoByteTableItem(0, "data", 32));
            DefKeys.Add("Key3PROOld", new FentevoByteTableItem(32, "data", 32));
            DefKeys.Add("Key3PRODefault", new FentevoByteTableItem(64, "data", 32));
            DefKeys.Add("KeyOSSCurrent", new FentevoByteTableItem(96, "data", 32));
            DefKeys.Add("KeyOSSOld", new FentevoByteTableItem(128, "data", 32));
            DefKeys.Add("KeyOSSDefault", new FentevoByteTableItem(160, "data", 32));
            DefKeys.Add("KeyV9Current", new FentevoByteTableItem(192, "data", 32));
            DefKeys.Add("KeyV9Old", new FentevoByteTableItem(224, "data", 32));
            DefKeys.Add("KeyV9Default", new FentevoByteTableItem(256, "data", 32));
            DefKeys.Add("WifiSSID", new FentevoByteTableItem(288, "data", 16));
            DefKeys.Add("WifiPassword", new FentevoByteTableItem(304, "data", 16));
            DefKeys.Add("KeyThirdParty", new FentevoByteTableItem(320, "data", 16));

            // DefMAC describes a 48-byte record. Bytes 0..11 hold the MAC address and a free area,
            // and bytes 12..15 hold the version fields.
            DefMAC.Add("MACAddress", new FentevoByteTableItem(0, "data", 6));
            DefMAC.Add("MACFree", new FentevoByteTableItem(6, "data", 6));
            DefMAC.Add("MACTblVersionMajor", new FentevoByteTableItem(12, "byte", 1));
            DefMAC.Add("MACTblBuildVersion", new FentevoByteTableItem(13, "byte", 1));
            DefMAC.Add("MACTblVersionMinor", new FentevoByteTableItem(14, "word", 2));
            // From offset 16 onward, the entries match DefNetwork's fields shifted by 16. For
            // example, IPV4Gateway at 16 becomes MACIPV4Gateway at 32, and IPV4NetEnable at 31
            // becomes 47. The stream address fields have no counterpart here.
            DefMAC.Add("MACIPV4Address", new FentevoByteTableItem(16, "data", 4));
            DefMAC.Add("MACIPV4Netmask", new FentevoByteTableItem(20, "data", 4));
            DefMAC.Add("MACIPV4NetTimeout", new FentevoByteTableItem(24, "word", 2));
            DefMAC.Add("MACIPV4NetPort", new FentevoByteTableItem(26, "word", 2));
            DefMAC.Add("MACIPV4NetPort2", new FentevoByteTableItem(28, "word", 2));
            DefMAC.Add("MACIPV4NetPort3", new FentevoByteTableItem(30, "word", 2));
            DefMAC.Add("MACIPV4Gateway", new FentevoByteTableItem(32, "data", 4));
            DefMAC.Add("MACIPV4DNS1", new FentevoByteTableItem(36, "data", 4));
            DefMAC.Add("MACIPV4DNS2", new FentevoByteTableItem(40, "data", 4));
            DefMAC.Add("MACFlagsInvertedClock", new FentevoByteTableItem(44, "byte", 1, "00000001"));
            DefMAC.Add("MACFlagsDHCP", new FentevoByteTableItem(44, "byte", 1, "00000010"));
            DefMAC.Add("MACFlagsInvertedPixel", new FentevoByteTableItem(44, "byte", 1, "00000100"));
            DefMAC.Add("MACFlagsCloudMode", new FentevoByteTableItem(44, "byte", 1, "00001000"));
            DefMAC.Add("MACFlagsDisableV7", new FentevoByteTableItem(44, "byte", 1, "00010000"));
            DefMAC.Add("MACFlagsShuffleKeys", new FentevoByteTableItem(44, "byte", 1, "00100000"));
            DefMAC.Add("MACFlagsTemperatureRecording", new FentevoByteTableItem(45, "byte", 1, "00000001"));
            DefMAC.Add("MACFlagsCurrentRecording", new FentevoByteTableItem(45, "byte", 1, "00000010"));
            DefMAC.Add("MACFlagsVoltageRecording", new FentevoByteTableItem(45, "byte", 1, "00000100"));
            // MACFlagsFree reads byte 45 whole, overlapping the three recording bits defined just
            // above it.
            DefMAC.Add("MACFlagsFree", new FentevoByteTableItem(45, "byte", 1));
            DefMAC.Add("MACIPV4Free1", new FentevoByteTableItem(46, "byte", 1));
            DefMAC.Add("MACIPV4NetEnable", new FentevoByteTableItem(47, "byte", 1));

            // The records table places its blocks at the static offsets. RecordData is a 1024-byte
            // block starting at 128.
            DefRecords.Add("FingerStatus", new FentevoByteTableItem(OFFSET_RECORDS_FINGER_STATUS, "data", 64));
            DefRecords.Add("CardStatus", new FentevoByteTableItem(OFFSET_RECORDS_CARD_STATUS, "data", 128));
            DefRecords.Add("RecordData", new FentevoByteTableItem(128, "data", 1024));

            // Finger record data is a single 1024-byte block.
            DefFingerData.Add("FingerRecordData", new FentevoByteTableItem(0, "data", 1024));

            // DefCardStatus describes a 64-byte record. Byte 0 holds eight command and status
            // bits, with RWCNewCard at bit 0 and RWCError at bit 7.
            DefCardStatus.Add("RWCNewCard", new FentevoByteTableItem(0, "byte", 1, "00000001"));
            DefCardStatus.Add("RWCCardPresent", new FentevoByteTableItem(0, "byte", 1, "00000010"));
            DefCardStatus.Add("RWCReadCard", new FentevoByteTableItem(0, "byte", 1, "00000100"));
            DefCardStatus.Add("RWCWriteCard", new FentevoByteTableItem(0, "byte", 1, "00001000"));
            DefCardStatus.Add("RWCBusy", new FentevoByteTableItem(0, "byte", 1, "00010000"));
            DefCardStatus.Add("RWCBccError", new FentevoByteTableItem(0, "byte", 1, "00100000"));
            DefCardStatus.Add("RWCChangeKey", new FentevoByteTableItem(0, "byte", 1, "01000000"));
            DefCardStatus.Add("RWCError", new FentevoByteTableItem(0, "byte", 1, "10000000"));
            DefCardStatus.Add("RWCStatusFree", new FentevoByteTableItem(1, "byte", 1, "11111111"));
            // The error code word takes 2..3. The card number and the requested card number are
            // each a low/high pair of longs, covering 4..19.
            DefCardStatus.Add("RWCErrorCode", new FentevoByteTableItem(2, "word", 2));
            DefCardStatus.Add("RWCCardNumLow", new FentevoByteTableItem(4, "long", 4));
            DefCardStatus.Add("RWCCardNumHi", new FentevoByteTableItem(8, "long", 4));
            DefCardStatus.Add("RWCReqCardNumLow", new FentevoByteTableItem(12, "long", 4));
            DefCardStatus.Add("RWCReqCardNumHi", new FentevoByteTableItem(16, "long", 4));
            // Address and length are longs at 20..27. The key number and card type follow at 28
            // and 29.
            DefCardStatus.Add("RWCAddress", new FentevoByteTableItem(20, "long", 4));
            DefCardStatus.Add("RWCLength", new FentevoByteTableItem(24, "long", 4));
            DefCardStatus.Add("RWCKeyNr", new FentevoByteTableItem(28, "byte", 1));
            DefCardStatus.Add("RWCCardType", new FentevoByteTableItem(29, "byte", 1));
            // Byte 30 holds the card file number in its low seven bits (0..127) and the file type
            // in bit 7, shown by bit index 7.
            DefCardStatus.Add("RWCCardFile", new FentevoByteTableItem(30, "byte", 1, "01111111"));
            DefCardStatus.Add("RWCCardFileType", new FentevoByteTableItem(30, "byte", 1, "10000000", 7));
            DefCardStatus.Add("RWCCommand", new FentevoByteTableItem(31, "byte", 1));
            // RWCFree pads bytes 32..63.
            DefCardStatus.Add("RWCFree", new FentevoByteTableItem(32, "data", 32));

            // The card settings record is two words covering 0..3.
            DefCardSettings.Add("RWCCMifareClassicAddress", new FentevoByteTableItem(0, "word", 2));
            DefCardSettings.Add("RWCCValueSubtract", new FentevoByteTableItem(2, "word", 2));

            // DefCardData's first 32 bytes use the same offsets as DefUsers, and the name and a
            // free word extend it to 64 bytes.
            DefCardData.Add("RWCDRoll", new FentevoByteTableItem(0, "word", 2));
            DefCardData.Add("RWCDGroup", new FentevoByteTableItem(2, "word", 2));
            DefCardData.Add("RWCDCode", new FentevoByteTableItem(4, "long", 4));
            DefCardData.Add("RWCDPin", new FentevoByteTableItem(8, "long", 4));
            DefCardData.Add("RWCDFlagsAPBStatus", new FentevoByteTableItem(12, "byte", 1, "00000011"));
            DefCardData.Add("RWCDFlagsLostCard", new FentevoByteTableItem(12, "byte", 1, "00000100"));
            DefCardData.Add("RWCDFlagsSupervisor", new FentevoByteTableItem(12, "byte", 1, "00100000"));
            DefCardData.Add("RWCDFlagsCounterMode", new FentevoByteTableItem(12, "byte", 1, "01000000"));
            DefCardData.Add("RWCDFlagsValueMode", new FentevoByteTableItem(12, "byte", 1, "10000000"));
            DefCardData.Add("RWCDIdType", new FentevoByteTableItem(13, "byte", 1, "00001111"));
            DefCardData.Add("RWCDValidFrom", new FentevoByteTableItem(14, "word", 2));
            DefCardData.Add("RWCDValidTo", new FentevoByteTableItem(16, "word", 2));
            DefCardData.Add("RWCDLink", new FentevoByteTableItem(18, "word", 2));
            DefCardData.Add("RWCDTemplateNrRdr1", new FentevoByteTableItem(20, "word", 2));
            DefCardData.Add("RWCDTemplateNrRdr2", new FentevoByteTableItem(22, "word", 2));
            DefCardData.Add("RWCDTemplateNrRdr3", new FentevoByteTableItem(24, "word", 2));
            DefCardData.Add("RWCDTemplateNrRdr4", new FentevoByteTableItem(26, "word", 2));
            // The hour and minute bytes at 22 and 23 overlap TemplateNrRdr2, and Count and Value
            // at 24 and 26 overlap TemplateNrRdr3 and TemplateNrRdr4.
            DefCardData.Add("RWCDLastRegTimeHour", new FentevoByteTableItem(22, "byte", 1));
            DefCardData.Add("RWCDLastRegTimeMinute", new FentevoByteTableItem(23, "byte", 1));
            DefCardData.Add("RWCDCount", new FentevoByteTableItem(24, "word", 2));
            DefCardData.Add("RWCDValue", new FentevoByteTableItem(26, "word", 2));
            DefCardData.Add("RWCDUserId", new FentevoByteTableItem(28, "word", 2));
            DefCardData.Add("RWCDCompany", new FentevoByteTableItem(30, "byte", 1));
            DefCardData.Add("RWCDKey0", new FentevoByteTableItem(31, "byte", 1, "00000111"));
            DefCardData.Add("RWCDKey1", new FentevoByteTableItem(31, "byte", 1, "00111000"));
            DefCardData.Add("RWCDChecksum", new FentevoByteTableItem(31, "byte", 1, "11000000"));
            // The name takes 30 bytes at 32..61, and RWCDEndFree fills 62..63.
            DefCardData.Add("RWCDName", new FentevoByteTableItem(32, "data", 30));
            DefCardData.Add("RWCDEndFree", new FentevoByteTableItem(62, "word", 2));

            // The OSS info record is 32 bytes in all, ending with a 17-byte reserved area at
            // 15..31.
            DefCardDataOSSInfo.Add("RWCDOSSInfoVersionMajor", new FentevoByteTableItem(0, "byte", 1));
            DefCardDataOSSInfo.Add("RWCDOSSInfoVersionMinor", new FentevoByteTableItem(1, "byte", 1));
            // Byte 2 splits into a seven-bit manufacturer code and a one-bit proprietary flag at
            // bit 7.
            DefCardDataOSSInfo.Add("RWCDOSSInfoCardTypeMfgCode", new FentevoByteTableItem(2, "byte", 1, "01111111"));
            DefCardDataOSSInfo.Add("RWCDOSSInfoCardTypeProprietary", new FentevoByteTableItem(2, "byte", 1, "10000000"));
            DefCardDataOSSInfo.Add("RWCDOSSInfoCardID", new FentevoByteTableItem(3, "data", 10));
            DefCardDataOSSInfo.Add("RWCDOSSInfoMaxEventEntries", new FentevoByteTableItem(13, "byte", 1));
            DefCardDataOSSInfo.Add("RWCDOSSInfoMaxBlacklistEntries", new FentevoByteTableItem(14, "byte", 1));
            DefCardDataOSSInfo.Add("RWCDOSSInfoReserved", new FentevoByteTableItem(15, "data", 17));

            // The OSS data record spans 288 bytes: validity at 0..5, site ID at 6..7, an
            // eight-byte header at 8..15 and the 272-byte NOC block at 16..287.
            DefCardDataOSSData.Add("RWCDOSSDataValidity", new FentevoByteTableItem(0, "data", 6));
            DefCardDataOSSData.Add("RWCDOSSDataSiteID", new FentevoByteTableItem(6, "word", 2));
            // The header is described both as one eight-byte block and as finer fields inside it.
            DefCardDataOSSData.Add("RWCDOSSDataNOCHeader", new FentevoByteTableItem(8, "data", 8));
            DefCardDataOSSData.Add("RWCDOSSDataNOCHeaderReserved1", new FentevoByteTableItem(8, "byte", 1));
            // Byte 9 splits into widths 2, 2 and 4. The high nibble carries bit index 4.
            DefCardDataOSSData.Add("RWCDOSSDataNOCHeaderTimePeriodsPerDayID", new FentevoByteTableItem(9, "byte", 1, "00000011"));
            DefCardDataOSSData.Add("RWCDOSSDataNOCHeaderDayIDsPerDTSchedule", new FentevoByteTableItem(9, "byte", 1, "00001100"));
            DefCardDataOSSData.Add("RWCDOSSDataNOCHeaderDTScheduleEntries", new FentevoByteTableItem(9, "byte", 1, "11110000", 4));
            DefCardDataOSSData.Add("RWCDOSSDataNOCHeaderDoorInfoEntries", new FentevoByteTableItem(10, "byte", 1));
            DefCardDataOSSData.Add("RWCDOSSDataNOCHeaderReserved2", new FentevoByteTableItem(11, "data", 5));
            DefCardDataOSSData.Add("RWCDOSSDataNOC", new FentevoByteTableItem(16, "data", 272));
            // The system card type is the first word inside the NOC block.
            DefCardDataOSSData.Add("RWCDOSSDataNOCSystemCardType", new FentevoByteTableItem(16, "word", 2));

            // The OSS event record is 192 bytes. Its first four bytes hold event configuration
            // bits.
            DefCardDataOSSEvent.Add("RWCDOSSEventEventConfigReserved1", new FentevoByteTableItem(0, "byte", 1, "11111111"));
            DefCardDataOSSEvent.Add("RWCDOSSEventEventConfigReserved2", new FentevoByteTableItem(1, "byte", 1, "11111111"));
            DefCardDataOSSEvent.Add("RWCDOSSEventEventConfigBlacklistFull", new FentevoByteTableItem(2, "byte", 1, "00000001"));
            DefCardDataOSSEvent.Add("RWCDOSSEventEventConfigAccessGranted", new FentevoByteTableItem(2, "byte", 1, "00000010"));
            DefCardDataOSSEvent.Add("RWCDOSSEventEventConfigAccessDenied", new FentevoByteTableItem(2, "byte", 1, "00000100"));
            DefCardDataOSSEvent.Add("RWCDOSSEventEventConfigReserved3", new FentevoByteTableItem(2, "byte", 1, "11111000"));
            DefCardDataOSSEvent.Add("RWCDOSSEventEventConfigBatteryLow", new FentevoByteTableItem(3, "byte", 1, "00000001"));
            DefCardDataOSSEvent.Add("RWCDOSSEventEventConfigBatteryReplaced", new FentevoByteTableItem(3, "byte", 1, "00000010"));
            DefCardDataOSSEvent.Add("RWCDOSSEventEventConfigLockJammed", new FentevoByteTableItem(3, "byte", 1, "00000100"));
            DefCardDataOSSEvent.Add("RWCDOSSEventEventConfigSystemEvent", new FentevoByteTableItem(3, "byte", 1, "00001000"));
            DefCardDataOSSEvent.Add("RWCDOSSEventEventConfigInternalError", new FentevoByteTableItem(3, "byte", 1, "00010000"));
            DefCardDataOSSEvent.Add("RWCDOSSEventEventConfigFailedToUnlock", new FentevoByteTableItem(3, "byte", 1, "00100000"));
            DefCardDataOSSEvent.Add("RWCDOSSEventEventConfigTamperingDetected", new FentevoByteTableItem(3, "byte", 1, "01000000"));
            DefCardDataOSSEvent.Add("RWCDOSSEventEventConfigBlacklistedCardDetected", new FentevoByteTableItem(3, "byte", 1, "10000000"));
            // The entry count sits at 4, the entries take 5..184 and the extra bytes fill
            // 185..191.
            DefCardDataOSSEvent.Add("RWCDOSSEventNoofEntries", new FentevoByteTableItem(4, "byte", 1));
            DefCardDataOSSEvent.Add("RWCDOSSEventEntries", new FentevoByteTableItem(5, "data", 180));
            DefCardDataOSSEvent.Add("RWCDOSSEventExtraBytes", new FentevoByteTableItem(185, "data", 7));

            // The blacklist count is at byte 0, and the entries start at 16, so bytes 1..15 have
            // no name.
            DefCardDataOSSBlacklist.Add("RWCDOSSBlacklistNoofEntries", new FentevoByteTableItem(0, "byte", 1));
            DefCardDataOSSBlacklist.Add("RWCDOSSBlacklistEntries", new FentevoByteTableItem(16, "data", 48));

            // DefCardDataCPBProject describes a 352-byte record whose final field, extra groups,
            // ends at 351.
            DefCardDataCPBProject.Add("RWCDCPBProjectHeader0", new FentevoByteTableItem(0, "byte", 1));
            DefCardDataCPBProject.Add("RWCDCPBProjectReserved0", new FentevoByteTableItem(1, "byte", 1));
            DefCardDataCPBProject.Add("RWCDCPBProjectHeader1", new FentevoByteTableItem(2, "byte", 1));
            DefCardDataCPBProject.Add("RWCDCPBProjectReserved1", new FentevoByteTableItem(3, "byte", 1));
            DefCardDataCPBProject.Add("RWCDCPBProjectDoorID", new FentevoByteTableItem(4, "word", 2));
            DefCardDataCPBProject.Add("RWCDCPBProjectCode", new FentevoByteTableItem(6, "word", 2));
            DefCardDataCPBProject.Add("RWCDCPBProjectDateTime", new FentevoByteTableItem(8, "long", 4));
            DefCardDataCPBProject.Add("RWCDCPBProjectReserved2", new FentevoByteTableItem(12, "byte", 1));
            DefCardDataCPBProject.Add("RWCDCPBProjectCouplePeriod", new FentevoByteTableItem(13, "byte", 1));
            DefCardDataCPBProject.Add("RWCDCPBProjectExtendedCouplePeriod", new FentevoByteTableItem(14, "byte", 1));
            // Byte 15 holds five flags in bits 0..4 and a three-bit reserved field in bits 5..7.
            DefCardDataCPBProject.Add("RWCDCPBProjectFlagsFeedbackIgnore", new FentevoByteTableItem(15, "byte", 1, "00000001"));
            DefCardDataCPBProject.Add("RWCDCPBProjectFlagsMailboxMode", new FentevoByteTableItem(15, "byte", 1, "00000010"));
            DefCardDataCPBProject.Add("RWCDCPBProjectFlagsToggleAlways", new FentevoByteTableItem(15, "byte", 1, "00000100"));
            DefCardDataCPBProject.Add("RWCDCPBProjectFlagsToggleIgnore", new FentevoByteTableItem(15, "byte", 1, "00001000"));
            DefCardDataCPBProject.Add("RWCDCPBProjectFlagsUserEventsIgnore", new FentevoByteTableItem(15, "byte", 1, "00010000"));
            DefCardDataCPBProject.Add("RWCDCPBProjectFlagsReserved", new FentevoByteTableItem(15, "byte", 1, "11100000"));
            // Two five-byte time switches fill 16..25, followed by three key-reference words at
            // 26..31.
            DefCardDataCPBProject.Add("RWCDCPBProjectTimeSwitch0", new FentevoByteTableItem(16, "data", 5));
            DefCardDataCPBProject.Add("RWCDCPBProjectTimeSwitch1", new FentevoByteTableItem(21, "data", 5));
            DefCardDataCPBProject.Add("RWCDCPBProjectServiceKeyReference", new FentevoByteTableItem(26, "word", 2));
            DefCardDataCPBProject.Add("RWCDCPBProjectBatteryChangeKeyReference", new FentevoByteTableItem(28, "word", 2));
            DefCardDataCPBProject.Add("RWCDCPBProjectDisassemblyKeyReference", new FentevoByteTableItem(30, "word", 2));
            DefCardDataCPBProject.Add("RWCDCPBProjectSerialNumber", new FentevoByteTableItem(32, "long", 4));
            DefCardDataCPBProject.Add("RWCDCPBProjectReserved3", new FentevoByteTableItem(36, "data", 10));
            DefCardDataCPBProject.Add("RWCDCPBProjectExtraGroupElements", new FentevoByteTableItem(46, "byte", 1));
            DefCardDataCPBProject.Add("RWCDCPBProjectHolidayElements", new FentevoByteTableItem(47, "byte", 1));
            // The holiday list takes 48..95, the groups 96..223 and the extra groups 224..351.
            DefCardDataCPBProject.Add("RWCDCPBProjectHolidayList", new FentevoByteTableItem(48, "data", 48));
            DefCardDataCPBProject.Add("RWCDCPBProjectGroups", new FentevoByteTableItem(96, "data", 128));
            DefCardDataCPBProject.Add("RWCDCPBProjectExtraGroups", new FentevoByteTableItem(224, "data", 128));

            // A holiday is two bytes, with two views of them. RWCDCPBProjectHolidayAbsolute reads
            // both bytes as one word. The other view splits byte 0 into bits: bit 7 is the
            // relative flag, bit 6 the base, bits 1..5 the duration (0..31, bit index 1) and bit 0
            // the offset sign, with byte 1 holding the offset.
            DefCardDataCPBProjectHoliday.Add("RWCDCPBProjectHolidayAbsolute", new FentevoByteTableItem(0, "word", 2));
            DefCardDataCPBProjectHoliday.Add("RWCDCPBProjectHolidayRelativeOffsetSign", new FentevoByteTableItem(0, "byte", 1, "00000001"));
            DefCardDataCPBProjectHoliday.Add("RWCDCPBProjectHolidayRelativeDuration", new FentevoByteTableItem(0, "byte", 1, "00111110", 1));
            DefCardDataCPBProjectHoliday.Add("RWCDCPBProjectHolidayRelativeBase", new FentevoByteTableItem(0, "byte", 1, "01000000"));
            DefCardDataCPBProjectHoliday.Add("RWCDCPBProjectHolidayRelative", new FentevoByteTableItem(0, "byte", 1, "10000000"));
            DefCardDataCPBProjectHoliday.Add("RWCDCPBProjectHolidayRelativeOffset", new FentevoByteTableItem(1, "byte", 1));

            // DefCardDataCPBRFID describes a 62-byte record whose last field is at byte 61.
            DefCardDataCPBRFID.Add("RWCDCPBRFIDHeader0", new FentevoByteTableItem(0, "byte", 1));
            DefCardDataCPBRFID.Add("RWCDCPBRFIDHeader1", new FentevoByteTableItem(1, "byte", 1));
            DefCardDataCPBRFID.Add("RWCDCPBRFIDReserved0", new FentevoByteTableItem(2, "data", 4));
            DefCardDataCPBRFID.Add("RWCDCPBRFIDProjectCode", new FentevoByteTableItem(6, "word", 2));
            DefCardDataCPBRFID.Add("RWCDCPBRFIDApplicationID", new FentevoByteTableItem(8, "data", 3));
            // Byte 11 splits into nibbles. The key number is the high one, with bit index 4 and
            // range 0..15.
            DefCardDataCPBRFID.Add("RWCDCPBRFIDReserved1", new FentevoByteTableItem(11, "byte", 1, "00001111"));
            DefCardDataCPBRFID.Add("RWCDCPBRFIDKeyNumber", new FentevoByteTableItem(11, "byte", 1, "11110000", 4));
            DefCardDataCPBRFID.Add("RWCDCPBRFIDReserved2", new FentevoByteTableItem(12, "data", 4));
            DefCardDataCPBRFID.Add("RWCDCPBRFIDKey", new FentevoByteTableItem(16, "data", 16));
            DefCardDataCPBRFID.Add("RWCDCPBRFIDReserved3", new FentevoByteTableItem(32, "data", 16));
            // The Legic stamp takes 48..59, followed by its length byte at 60 and a launch byte at
            // 61.
            DefCardDataCPBRFID.Add("RWCDCPBRFIDLegicStamp", new FentevoByteTableItem(48, "data", 12));
            DefCardDataCPBRFID.Add("RWCDCPBRFIDLegicStampLength", new FentevoByteTableItem(60, "byte", 1));
            DefCardDataCPBRFID.Add("RWCDCPBRFIDLegicLockLaunch", new FentevoByteTableItem(61, "byte", 1));

            // DefFormatTextBox describes a 16-byte record. The Delimiter word takes 8..9, and
            // Free2 fills 10..15.
            DefFormatTextBox.Add("Type", new FentevoByteTableItem(0));
            DefFormatTextBox.Add("Parameter0", new FentevoByteTableItem(1));
            DefFormatTextBox.Add("Parameter1", new FentevoByteTableItem(2));
            DefFormatTextBox.Add("PosX", new FentevoByteTableItem(3));
            DefFormatTextBox.Add("PosY", new FentevoByteTableItem(4));
            DefFormatTextBox.Add("ColorActive", new FentevoByteTableItem(5));
            DefFormatTextBox.Add("ColorPassive", new FentevoByteTableItem(6));
            DefFormatTextBox.Add("Free1", new FentevoByteTableItem(7));
            DefFormatTextBox.Add("Delimiter", new FentevoByteTableItem(8, "word", 2));
            DefFormatTextBox.Add("Free2", new FentevoByteTableItem(10, "data", 6));

            // DefStructures is filled above, so DefAutoFunctions receives the complete set of
            // structure fields at the same offsets.
            DefAutoFunctions.Add(DefStructures.GetDictionary());

            // DefOfflineCommands describes a 16-byte record. Several of its names share bytes.
            DefOfflineCommands.SetRecordSize(16);
            // SystemId and CommandId both read the long at 0..3, so writing either one changes the
            // other.
            DefOfflineCommands.Add("SystemId", new FentevoByteTableItem(0, "long", 4));
            DefOfflineCommands.Add("CommandId", new FentevoByteTableItem(0, "long", 4));
            DefOfflineCommands.Add("CommandType", new FentevoByteTableItem(4, "byte", 1));
            // Byte 5 is a status bitfield: Pending is bit 0, Enqueued bit 1 and Error bit 7, with
            // bits 2..6 free.
            DefOfflineCommands.Add("StatusPending", new FentevoByteTableItem(5, "byte", 1, "00000001"));
            DefOfflineCommands.Add("StatusEnqueued", new FentevoByteTableItem(5, "byte", 1, "00000010"));
            DefOfflineCommands.Add("StatusFreeB2", new FentevoByteTableItem(5, "byte", 1, "00000100"));
            DefOfflineCommands.Add("StatusFreeB3", new FentevoByteTableItem(5, "byte", 1, "00001000"));
            DefOfflineCommands.Add("StatusFreeB4", new FentevoByteTableItem(5, "byte", 1, "00010000"));
            DefOfflineCommands.Add("StatusFreeB5", new FentevoByteTableItem(5, "byte", 1, "00100000"));
            DefOfflineCommands.Add("StatusFreeB6", new FentevoByteTableItem(5, "byte", 1, "01000000"));
            DefOfflineCommands.Add("StatusError", new FentevoByteTableItem(5, "byte", 1, "10000000"));
            DefOfflineCommands.Add("CommunicationAddress", new FentevoByteTableItem(6, "byte", 1));
            DefOfflineCommands.Add("ControllerAddress", new FentevoByteTableItem(7, "byte", 1));
            // Three views start at byte 8: a long over 8..11, a word over 8..9 and a byte at 8.
            // Writing a shorter one overwrites the leading bytes of the longer ones.
            DefOfflineCommands.Add("NewSystemId", new FentevoByteTableItem(8, "long", 4));
            DefOfflineCommands.Add("GroupNumber", new FentevoByteTableItem(8, "word", 2));
            DefOfflineCommands.Add("FunctionNumber", new FentevoByteTableItem(8, "byte", 1));
            // The card number long takes the last four bytes, 12..15.
            DefOfflineCommands.Add("CardNumber", new FentevoByteTableItem(12, "long", 4));

            // DefSensorRecord describes a 256-byte record. Time stamp bytes take 0..6, the minimum
            // and maximum words 8..11, and the measurements 16..255. Bytes 7 and 12..15 have no
            // name.
            DefSensorRecord.Add("Year", new FentevoByteTableItem(0, "word", 2));
            DefSensorRecord.Add("Month", new FentevoByteTableItem(2));
            DefSensorRecord.Add("Day", new FentevoByteTableItem(3));
            DefSensorRecord.Add("Hour", new FentevoByteTableItem(4));
            DefSensorRecord.Add("Minute", new FentevoByteTableItem(5));
            DefSensorRecord.Add("MeasureInterval", new FentevoByteTableItem(6));
            DefSensorRecord.Add("MinValue", new FentevoByteTableItem(8, "word", 2));
            DefSensorRecord.Add("MaxValue", new FentevoByteTableItem(10, "word", 2));
            DefSensorRecord.Add("Measurements", new FentevoByteTableItem(16, "data", 240));

            // Tabledata takes 0..7 and CurrentOffset 8..11. The record size of 16 is set after the
            // items are added.
            DefDirectory.Add("Tabledata", new FentevoByteTableItem(0, "data", 8));
            DefDirectory.Add("CurrentOffset", new FentevoByteTableItem(8, "long", 4));
            DefDirectory.SetRecordSize(16);
        }

        /// <summary>
        /// These condition codes are single byte values. MacroInputCondition.System and
        /// MacroOutputAction.System share 0x53.
        /// </summary>
        public enum MacroInputCondition
        {
            Active = 0x41,
            Rising = 0x52,
            Falling = 0x46,
            System = 0x53
        }

        /// <summary>
        /// Unlock here and Unblock in MacroReaderAction are both 0x55, so a raw byte on its own
        /// does not show which enum it came from.
        /// </summary>
        public enum MacroOutputAction
        {
            Toggle = 0x54,
            Unlock = 0x55,
            Lock = 0x4c,
            Pulse = 0x50,
            System = 0x53
        }

        /// <summary>
        /// Alarm uses 0x41, the same value as MacroInputCondition.Active.
        /// </summary>
        public enum MacroReaderAction
        {
            Disable = 0x44,
            Enable = 0x45,
            Unblock = 0x55,
            Bell = 0x42,
            Warning = 0x57,
            Alarm = 0x41
        }

        /// <summary>
        /// Function numbers run 1..16 without gaps, skip 17, continue 18..23, and then jump to 39
        /// and 63. Casting any other integer to this enum gives a value with no name, and
        /// Enum.IsDefined returns false for it.
        /// </summary>
        public enum FentevoTerminalFunctions
        {
            FUNCTION_OPEN = 1,
            FUNCTION_UNLOCK = 2,
            FUNCTION_LOCK = 3,
            FUNCTION_TOGGLE = 4,
            FUNCTION_ENABLE_SENSOR = 5,
            FUNCTION_DISABLE_SENSOR = 6,
            FUNCTION_ENABLE_READER = 7,
            FUNCTION_DISABLE_READER = 8,
            FUNCTION_UNBLOCK_READER = 9,
            FUNCTION_ARM_ON = 10,
            FUNCTION_ARM_OFF = 11,
            FUNCTION_ARM_TOGGLE = 12,
            FUNCTION_TIME_SYNC = 13,
            FUNCTION_SERVIS = 14,
            FUNCTION_RESET = 15,
            FUNCTION_RESET_DEV_IO = 16,
            FUNCTION_DISABLE_PIN = 18,
            FUNCTION_ENABLE_PIN = 19,
            FUNCTION_START_DXB_ADDRESSING = 20,
            FUNCTION_STOP_DXB_ADDRESSING = 21,
            FUNCTION_DXB_KEY_MANAGER_STATUS = 22,
            FUNCTION_CHANGE_ACCESS = 23,
            /// <summary>
            /// No members exist between 23 and 39 or between 39 and 63.
            /// </summary>
            FUNCTION_SET_FACTORY_DEFAULTS = 39,
            FUNCTION_FORMAT = 63,
        }
    }
}
