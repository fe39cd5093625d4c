namespace PelmeRia
{
    public enum ProtocolCardError
    {
        /// <summary>
        /// Failure codes run in sequence from 0x64 to 0x70. NoError alone is 0.
        /// </summary>
        NoError                 = 0x00,
        AuthenticationFailed    = 0x64,
        ReadFailed              = 0x65,
        WriteFailed             = 0x66,
        NoSuchFile              = 0x67,
        SizeLimit               = 0x68,
        CommunicationError      = 0x69,
        ContentError            = 0x6A,
        UnknownError            = 0x6B,
        NoSuchApplication       = 0x6C,
        CreateApplicationFailed = 0x6D,
        CreateFileFailed        = 0x6E,
        ChangeKeyFailed         = 0x6F,
        UIDMismatch             = 0x70,
        /// <summary>
        /// Names of the codes above as the card code uses them: a wrong key fails the
        /// authentication, a content key that does not match fails the content check.
        /// </summary>
        Ok                      = NoError,
        ERR_AUTHENTICATION      = AuthenticationFailed,
        KeyWrong                = AuthenticationFailed,
        ReadChecksumError       = ContentError
    }
}
