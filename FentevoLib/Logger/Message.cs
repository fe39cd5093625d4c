/*
 * Kinds and codes passed to IMessageLog.LogMessage. The file logger prints the member's name in
 * brackets, so Code1004 appears as [Code1004] and not as its number.
 */
namespace Fentevo.FentevoLib.Logger
{
    /// <summary>Kind or code of a log message; the numbered codes carry their number.</summary>
    public enum Message
    {
        DBG, DEBUG, DEBUG5, Debug, JHM_Debug, HardwareDebug, EnterMethod, InMethod,
        INF, INFO, Info, NFO3, handle, ControllerCommunicationInfo, ControllerEventsPushStart, FP_Ok,
        MTEXT_SETTINGS_PARAMETERS, MTEXT_COLOURS_FORMAT_CHANGED, MSG_SOCKET2TCPIP_CLEARED,
        identifier_PelmeRia_Controller_SetData_Info, identifier_PelmeRia_Controller_SetData_InData,
        WRN, WRN1, WARNING, Warning, InvalidValue, MSG_DEVICE_DISCONNECTED,
        ERROR, Error, error, JHM_Error, GeneralError, CommunicationError, CommunicationFailed,
        ControllerCommunicationError, MSG_COMMUNICATION_SERIAL_PORT_ERROR, MSG_ERROR_UNEXPECTED,
        MTEXT_RS232_ERROR, identifier_PelmeRia_Controller_SetData_Failed,
        /// <summary>
        /// Unnumbered members count up from 0, reaching 40 at the last one before this line, so the
        /// explicit codes from 1004 up share no value with them.
        /// </summary>
        Code1004 = 1004, Code1006 = 1006,
        Code2002 = 2002, Code2003 = 2003, Code2004 = 2004, Code2006 = 2006,
        ERR_4001 = 4001
    }
}
