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
    /// start at 40.
    /// </summary>
    public enum SDKV9TableM
    {
        SystemSetup = 40,
        JM_TABLE_M_SYSTEM_SETUP,
        SDKV9F_SYSTEMSETUP,
        System,
        Settings,
        ApplicationSetup,
        ApplicationData,
        Users,
        Record,
        CardsData,
        CardList,
        CardPin,
        SpecialPrivileges,
        EventMacros,
        Macros,
        Holidays,
        KeyTypes,
        Keys,
        Names,
        Display,
        ScreenKeypad,
        ScreenText2,
        TextTable,
        FingerImage,
        MAC,
        Master,
        Struct,
        StructGroup,
        SGrpRecord,
        OfflineCommandsList,
        TimeZoneData,
        TimeCalendar,
        CrdKey,
        Data,
        EEPROM,
        RAM,
        TableFactory,
        TABLE_EVENTS,
        TABLE_EVENT_MACROS,
        TABLE_EXECUTE,
        TABLE_FULL_FIRWARE_UPLOAD,
        TABLE_MACROS,
        TABLE_UPGR_HOLIDAYS,
        TableM_Application,
        TableM_Directory,
        TableM_KeyTypes,
        TableM_Keys
    }
}
