namespace PelmeRia
{
    #region Campus
    /****************************************************
     * 
     * Reserved  000-099
     * 
     * Applications  100-199
     * 
     *  Campus Alarns  100-149
     * 
     *  Campus General 150-159
     *  
     *  Campus Work    160-169
     * 
     * Standard Devices  200-999
     *  
     *  Standard Terminals Controllers 200-299
     *      21 POP9           PopulusV9
     *      24 KMS9           KeyManagerV9
     *      27 IOM7/IOM9      IOModule
     *      27 UNI1/UNI4      IOModuleV9 // Same Fentevo value because the commands are equal
     * 
     *  Lock Terminals 300-399
     *      31 USB      DXUSB
     *      32 REG9     RegisR
     *      
     *****************************************************/
    #endregion

    /// <summary>
    /// Type of Hardware Product. Added in JInitController V4.3. [Ver JAMLIB 14.4]
    /// </summary>
    public enum ControllerType
    {
        /// <summary>
        /// The two negative values sit apart from the real models, which start at 0.
        /// </summary>
        UndefinedController = -127,
        SearchController = -126,

        /// <summary>
        /// The trailing numbers are codes of the other controller-type enum. They are not these
        /// values.
        /// </summary>
        Populus1 = 0,      //(110)  CnControllerTypes.Populus1
        Populus2 = 1,      //(120)  CnControllerTypes.Populus2
        Populus4 = 2,      //(140)  CnControllerTypes.Populus4
        Regis = 3,         //(210)  CnControllerTypes.Regis
        Regis_NT = 4,      //(222)  CnControllerTypes.Regis_NT
        Focus = 5,         //(211)  CnControllerTypes.Focus
        Mobilis = 6,       //(290)  CnControllerTypes.Mobilis
        Regis_Lunch = 7,   //(280)  CnControllerTypes.Regis_Lunch
        Regis_NT_Lunch = 8,//(272)  CnControllerTypes.Regis_NT_Lunch
        Focus_Lunch = 9,   //(281)  CnControllerTypes.Focus_Lunch
        Simplex = 10,      //(291)  CnControllerTypes.Simplex
        IO_Module = 11,    //(101)  CnControllerTypes.IOmodule
        KeyManager = 12,   //(115)  CnControllerTypes.KeyManager
        StandaloneReader = 13,   //183 CnControllerTypes.StandaloneReader
        Rex = 14,          //( 23) CnControllerTypes.Rex
        Regis_Touch = 15,  // 223 CnControllerTypes.Regis_Touch
        RegisTr = 16,      // 214 CnControllerTypes.RegisTr
        RegisH = 17,       // 226 CnControllerTypes.RegisH
        RexV9 = 18,        // 181 CnControllerTypes.RexV9
        KeyManagerV9 = 19, // 133 CnControllerTypes.KeyManagerV9
        SpiderV9 = 20,     // 184 CnControllerTypes.SpiderV9
        PopulusV9 = 21,    // 135 CnControllerTypes.PopulusV9

        /// <summary>
        /// From 22 on, values keep growing in order. New models must take fresh numbers so that
        /// stored values keep their meaning.
        /// </summary>
        RexF = 22,         // 121 CnControllerTypes.RexF
        RegisM = 23,       // 224
        Focus7 = 24,       // 112
        Trigger = 25,      // 217
        PopulusNec = 26,   // 116
        Focus_Kit = 27,    // 136
        RegisT = 28,       // 228
        DXUSB = 29,        // 233
        Sensor = 30,       // 145
        
        PopulusA = 31,     // 137
        RegisR = 32,       // 238
        /// <summary>
        /// The code 136 is shared with Focus_Kit and PopulusV9Slimline, so those codes do not map
        /// one-to-one to these values.
        /// </summary>
        PopulusV9Relay = 33,   // 136  CnControllerTypes.PopulusV9
        PopulusV9Slimline = 34,// 136  CnControllerTypes.PopulusV9Slimline
        KeyManagerV9PLC = 35,  // 134  CnControllerTypes.KeyManagerV9PLC 
        ProtocolReader = 36,   //   9  CnControllerTypes.ProtocolReader
        RegisF = 37,         // 227  CnControllerTypes.RegisF 
        RegisS = 38,         // 248  CnControllerTypes.RegisS
        /// <summary>
        /// Lockart lists the same code, 181, as RexV9.
        /// </summary>
        Lockart = 39,        // 181  CnControllerTypes.RexV7
        ZK_TF1700_BW = 40,   //  40  CnControllerTypes.ZK_TF1700_BW
        PopulusH = 41,       // 118
        PopulusO = 42,       // 250
        PopulusX = 43,       // 143
        PowerH20 = 44,       // 144
        RegisZ = 45,       // 244  CnControllerTypes.RegisZ
        /// <summary>
        /// ThirdPartyVirtual marks a virtual device for third-party applications. It does not stand
        /// for hardware.
        /// </summary>
        ThirdPartyVirtual = 46, // Virtual device for Third Party application


        /// <summary>
        /// 47 and 48 come after the virtual device and keep the sequence unbroken.
        /// </summary>
        PopulusK = 47,// POP1
        PopulusF = 48,// POP4

        /// <summary>
        /// Names the code uses for the reserved -127: a type not set, not yet read from the
        /// device, or not known (connectedControllerType starts there).
        /// </summary>
        Default = UndefinedController,
        ctInvalidData = UndefinedController,
        ctNotSetRSerial = UndefinedController,
        CONTROLLER_TYPE_UNKNOWN = UndefinedController,
        GUESS_TYPE = UndefinedController,
        NOT_CONFIGURED = UndefinedController,
        NotSet = UndefinedController,
        Undefined = UndefinedController,
        Unknown = UndefinedController,

        /// <summary>
        /// Other names of the models above, as the parameter templates and keypad images name them.
        /// </summary>
        Regis_H = RegisH,
        Regis_M = RegisM,
        NET_Half = RegisH,
        NET_Medium = RegisM,
        NET_3T3 = RegisT,
        ZK_TF1700_Battery = ZK_TF1700_BW,
        ZK_PRO = ZK_TF1700_BW,
        CONTROLLER_40_ZKPRO = ZK_TF1700_BW,

        AR33 = 49,
        AR67 = 50,
        Biostation2 = 51,
        Bootloader = 52,
        ECLIPSE = 53,
        FM9000 = 54,
        Fentevo252 = 55,
        Fentevo352 = 56,
        Inbio260 = 57,
        Inbio5 = 58,
        InbioARM07 = 59,
        KRED2 = 60,
        KeyManagerExR = 61,
        Lumidigm = 62,
        MATEO = 63,
        NET_Single = 64,
        NET_SingleSE = 65,
        NET_SingleSE_V = 66,
        PoS_Controller = 67,
        Pro5 = 68,
        ProFPCompactRS232 = 69,
        ProFPCompactWG50 = 70,
        ProPlusAPB = 71,
        ProPlusAPBFP = 72,
        ProPlusAPBUniFP = 73,
        ProPlusAPBZK = 74,
        ProPlusTauV2 = 75,
        RFinger = 76,
        RFinger50E = 77,
        RIO4N = 78,
        RegisHMKeypad = 79,
        RegisHPlusControl = 80,
        RegisHPlusControlBatt = 81,
        RegisHPlusControlEth = 82,
        RegisHPlusControlEthTpy = 83,
        RegisHPlusControlEthTpyBatt = 84,
        RegisHPlusControlPlc = 85,
        RegisHPlusControlRelay = 86,
        RegisHPlusControlTpyBatt = 87,
        RegisHPlusControlTpyLcdBackup = 88,
        RegisHPlusGen2 = 89,
        RegisHPlusGen2Ethernet = 90,
        RegisHPlusGen2EthernetPro = 91,
        RegisHPlusGen2EthernetSE = 92,
        RegisHPlusGen4 = 93,
        RegisHPlusTestCard = 94,
        RegisHPlusXIO = 95,
        Regis_HPlus = 96,
        Regis_H_2R = 97,
        Regis_H_488 = 98,
        Regis_H_907 = 99,
        Regis_M2 = 100,
        RexF60 = 101,
        Virdi = 102,
        ZKFinger = 103,
        ZK_InBioPro = 104,
    }
}
