/*
 * Named constants that alias Message members, so callers can log under these names. The log line
 * still shows the aliased member's name.
 */
namespace Fentevo.FentevoLib.Logger
{
    /// <summary>Message codes of the device manager.</summary>
    public static class m
    {
        public static class XPelmeRiaManager
        {
            /// <summary>
            /// Logged, this appears as Code1004, the Message member's name, not as Msg1004.
            /// </summary>
            public const Message Msg1004 = Message.Code1004;
            public const Message Msg1006 = Message.Code1006;
            public const Message Msg2002 = Message.Code2002;
            public const Message Msg2004 = Message.Code2004;
            public const Message Msg2006 = Message.Code2006;
        }
    }

    public static class LogMessages
    {
        public const Message BAD_CONTROLLER_PARAMETER_INT = Message.InvalidValue;
    }

    public static class DeviceServerMessages
    {
        public const Message FENTEVODEVICEMSG_WARNING_STREAM_READ = Message.WARNING;
    }

    /// <summary>Debug levels passed with a message.</summary>
    public static class NLogLevel
    {
        /// <summary>
        /// Plain ints for LogMessage's debugLevel parameter; FileMessageLog neither writes nor
        /// checks that value.
        /// </summary>
        public const int trace = 0;
        public const int debug = 1;
        public const int info = 2;
        public const int warn = 3;
    }

    public static class LogEventParserLevel
    {
        /// <summary>
        /// ErrorWarning shares the value 3 with NLogLevel.warn.
        /// </summary>
        public const int Event = 1;
        public const int ErrorWarning = 3;
    }
}
