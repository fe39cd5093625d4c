using System;
using System.Diagnostics.CodeAnalysis;
using System.IO.Ports;
using System.Linq;

namespace PelmeRia.Controllers.V9
{
    public class FentevoV9Connector : IDisposable
    {
        #region enums
        /// <summary>
        /// Values mirror the negative codes returned by the communication line, with zero for
        /// success, so the enum is only used to name an error code.
        /// </summary>
        [SuppressMessage("Design", "CA1008:Enums should have zero value", Justification = "by design")]
        private enum CommunicationError
        {
            Success = 0,            // OK
            NoControllerWithAddress = -1,  // no controller with address
            ShortDataArray = -2,            // short data array
            ProtectedTable = -3,  // protected table
            ControllerAlreadyAttached = -4, // controller already with line
            SocketNotConnected = -5,        // connection with controller lost
            NoOrBadReply = -6,              // no proper reply optained from controller
            SerialPortNotConnected = -7,    // serial port not connected
            SerialPortWriteTimeout = -8,    // serial port write timeout
            ReadTimeout = -9,               // read timeout
            CommunicationNotConnected = -10,  // communication line is not connected
            InvalidReadCount = -11,   // read count is invalid
            InvalidBaudRate = -12,    // baud rate is OOS
            InvalidParity = -13,      // parity is OOS
            InvalidStopBits = -14,    // stop bits count is OOS
            UnknownError = -15,       // unknown error
            WrongReplyAddress = -16,  // wrong address received in reply
            WrongReplyAddressPlus = -17,  // wrong addressPlus received in reply
            SocketOpenTimeout = -18,      // socket open/connect timeout
            LenghtOverflow = -19,         // activation lenght overflow
            OffsetOverflow = -20,          // activation offset overflow
            WrongCommKeyLenght = -21		//Key lenght is wrong
        }
        #endregion
        public FentevoV9Controller Controller { get; private set; }

        private FentevoSDKV9.SDKCommunicationLineM communication;

        public FentevoV9Connector(string host, ushort port = 0, byte address = 0, uint baudRate = 19200, byte parity = 0, byte stopBits = 1, ushort readTimeout = 2000, bool spider = true)
        {
            // A host that matches an existing COM port name opens a serial line, and anything else
            // is treated as a network host. The port, spider, baud, parity and stop bit arguments
            // therefore only apply to one of the two kinds of line.
            var serialPorts = SerialPort.GetPortNames();
            if (serialPorts.Contains(host)) //if serial port and host parameter is set as COM port
            {
                communication = new FentevoSDKV9.SDKCommunicationLineM(0, host, baudRate, parity, stopBits, readTimeout);
            }
            else //if IP
            {
                communication = new FentevoSDKV9.SDKCommunicationLineM(0, host, port, readTimeout, spider);
            }
            try
            {
                // Address 0 means the caller did not give one, so the line is pinged to find the
                // single controller on it. This must happen after the line is created and before
                // AddController.
                if (address == 0)
                {
                    address = Ping();
                }

                communication.AddController(address);

                var data = new FentevoData();
                data.Add("Address", address.ToString());

                // The controller needs the line and its address data before any command is sent. The
                // settings read at the end depends on both.
                Controller = new FentevoV9Controller(0);
                Controller.SetCommunicationLine(communication);
                Controller.Add(data);
                //get protocol reader address from 3Pro controller cards setting => if 0 then this is 3Pro controller
                Controller.GetApplicationSettings(protocolReader: false, protocolReaderAddress: 0); //protocol reader is always false => calling from 3Pro controller
            }
            catch
            {
                communication.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Returns the address of the one controller on the line. It throws when there is a
        /// communication error, when no controller answers, or when more than one answers.
        /// </summary>
        private byte Ping()
        {
            int replyDataLen = communication.Ping();

            if (replyDataLen < 0)
            {
                // Negative results fall into bands: values at or below SocketErrorsOffset but
                // above SerialPortErrorsOffset are socket errors, and values at or below
                // SerialPortErrorsOffset are serial port errors. The socket band is checked first
                // because its lower bound excludes the serial band.
                if (replyDataLen <= FentevoSDKV9.SDKV9ErrorsM.SocketErrorsOffset && replyDataLen > FentevoSDKV9.SDKV9ErrorsM.SerialPortErrorsOffset)
                {
                    // The socket error number is the distance below the offset, so a result two
                    // below SocketErrorsOffset reports SocketError 2.
                    throw new FentevoExceptionCommunication("Communication error " + replyDataLen + " (SocketError " + (FentevoSDKV9.SDKV9ErrorsM.SocketErrorsOffset - replyDataLen) + ")!");
                }

                if (replyDataLen <= FentevoSDKV9.SDKV9ErrorsM.SerialPortErrorsOffset)
                {
                    throw new FentevoExceptionCommunication("Communication error " + replyDataLen + " (SerialPortError " + (FentevoSDKV9.SDKV9ErrorsM.SerialPortErrorsOffset - replyDataLen) + ")!");
                }

                // Smaller negative results that are not in either band are named from
                // CommunicationError when they match a member, and are otherwise reported only as
                // a number.
                if (Enum.IsDefined(typeof(CommunicationError), replyDataLen))
                {
                    throw new FentevoExceptionCommunication("Communication error " + replyDataLen + " (" + (CommunicationError)replyDataLen + ")!");
                }
                throw new FentevoExceptionCommunication("Communication error " + replyDataLen + "!");
            }
            else if (replyDataLen == 0)
            {
                throw new FentevoExceptionCommunication("No controllers found!");
            }

            // Each reply byte is the address of one controller that answered the ping.
            var receiveData = communication.GetReplyData(replyDataLen);
            // Automatic discovery works only when exactly one controller answers. With several
            // controllers there is no way to pick one, so all their addresses are listed in the
            // error.
            if(replyDataLen > 1)
            {
                throw new FentevoExceptionCommunication("Found " + replyDataLen + " controllers on addresses " + string.Join(", ", receiveData) + "!");
            }
            return receiveData[0];
        }

        /// <summary>
        /// The line is disposed before the controller that uses it.
        /// </summary>
        public void Dispose()
        {
            communication.Dispose();
            Controller.Dispose();
        }
    }
}
