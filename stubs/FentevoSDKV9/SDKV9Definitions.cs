// Stand-in for the FentevoSDKV9 controller SDK: its enums and constant tables.
namespace FentevoSDKV9
{
    /// <summary>Transport of a communication line (the Transport setting names one of these).</summary>
    public enum SDKCommLineTypesM
    {
        SERIAL,
        ETHERNET,
        ETHERNETNEW
    }

    /// <summary>Results of the line's calls: 0 and up is success or a reply length, below 0 an error.</summary>
    public static class SDKV9ErrorsM
    {
        public const int Success = 0;
        public const int NoControllerWithAddress = -1;
        public const int ShortDataArray = -2;
        public const int ProtectedTable = -3;
        public const int ControllerAlreadyAttached = -4;
        public const int SocketNotConnected = -5;
        public const int NoOrBadReply = -6;
        public const int SerialPortNotConnected = -7;
        public const int SerialPortWriteTimeout = -8;
        public const int ReadTimeout = -9;
        public const int CommunicationNotConnected = -10;
        public const int InvalidReadCount = -11;
        public const int InvalidBaudRate = -12;
        public const int InvalidParity = -13;
        public const int InvalidStopBits = -14;
        public const int UnknownError = -15;
        public const int WrongReplyAddress = -16;
        public const int WrongReplyAddressPlus = -17;
        public const int SocketOpenTimeout = -18;
        public const int LenghtOverflow = -19;
        public const int OffsetOverflow = -20;
        public const int WrongCommKeyLenght = -21;
        /// <summary>Socket error n is reported as SocketErrorsOffset - n.</summary>
        public const int SocketErrorsOffset = -1000;
        /// <summary>Serial port error n is reported as SerialPortErrorsOffset - n.</summary>
        public const int SerialPortErrorsOffset = -2000;
    }

    /// <summary>Attribute bits of a read of the events table.</summary>
    public static class SDKV9GetEventsTypeBAttribs
    {
        public const ushort ReadTypeB = 0x0001;
        public const ushort ResetIndex = 0x0002;
        public const ushort ConfirmRead = 0x0004;
        public const ushort ReadPushType = 0x0008;
    }

    /// <summary>Packet attributes of an RS485 transfer.</summary>
    public enum RS485Status
    {
        Plain = 0,
        EncryptedPacket = 1
    }

    /// <summary>Function codes of ExecuteFunction (the terminal's function numbers).</summary>
    public enum SDKV9FunctionsM
    {
        Open = 1,
        Unlock = 2,
        Lock = 3,
        Toggle = 4,
        Enable = 7,
        Disable = 8,
        Unblock = 9,
        Reset = 15,
        Reinitialize = 16,
        FactoryDefaults = 39
    }

    /// <summary>
    /// Memory tables of a V9 controller. Table numbers 30-35 are the measurement tables
    /// (PelmeRia.MeasuringQuantities) and 128-177 the sound and image files, so the named tables
    /// start at 40. The controller reaches one table under several names (the system setup as
    /// SystemSetup, Settings, EEPROM...; the user records as Users, CardList, CardPin; the RAM
    /// records as Record, Data, RAM; the key slots as Keys, CrdKey, TableFactory, TableM_Keys), so
    /// those names share one number.
    /// </summary>
    public enum SDKV9TableM
    {
        SystemSetup = 40,
        JM_TABLE_M_SYSTEM_SETUP = SystemSetup,
        SDKV9F_SYSTEMSETUP = SystemSetup,
        System = SystemSetup,
        Settings = SystemSetup,
        EEPROM = SystemSetup,
        ApplicationSetup = 41,
        ApplicationData = ApplicationSetup,
        TableM_Application = ApplicationSetup,
        Users = 42,
        CardList = Users,
        CardPin = Users,
        Record = 43,
        Data = Record,
        RAM = Record,
        Keys = 44,
        CrdKey = Keys,
        TableFactory = Keys,
        TableM_Keys = Keys,
        KeyTypes = 45,
        TableM_KeyTypes = KeyTypes,
        EventMacros = 46,
        TABLE_EVENT_MACROS = EventMacros,
        Macros = 47,
        TABLE_MACROS = Macros,
        Holidays = 48,
        TABLE_UPGR_HOLIDAYS = Holidays,
        CardsData = 49,
        SpecialPrivileges = 50,
        Names = 51,
        Display = 52,
        ScreenKeypad = 53,
        ScreenText2 = 54,
        TextTable = 55,
        FingerImage = 56,
        MAC = 57,
        Master = 58,
        Struct = 59,
        StructGroup = 60,
        SGrpRecord = 61,
        OfflineCommandsList = 62,
        TimeZoneData = 63,
        TimeCalendar = 64,
        TABLE_EVENTS = 65,
        TABLE_EXECUTE = 66,
        TABLE_FULL_FIRWARE_UPLOAD = 67,
        TableM_Directory = 68
    }
}
