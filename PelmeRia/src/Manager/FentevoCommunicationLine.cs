/*
 * Shared communication line for V7 controllers. The first controller added opens the connection,
 * and its stream is then handed to every later controller, so all of them talk over one stream.
 * The constructor takes the port, the USB serial number, or the host and port from the parameters,
 * chosen by the line's Type. Dispose releases each registered controller before closing the shared
 * stream.
 */
namespace PelmeRia.Manager
{
    #region USING
    using System;
    using System.Collections.Generic;

    using PelmeRia;

    using Fentevo.FentevoLib.Logger;
    #endregion

    /// <summary>
    /// Implements generic methods for communication using serial port and sockets
    /// </summary>
    class FentevoCommunicationLine : FentevoCommunicationLineBase, IFentevoCommunicationLine
    {
        #region VARIABLES
        private IFentevoCommunicationStream CommunicationStream;
        private IMessageLog logger = null;
        #endregion

        #region CONSTANTS
        public static string TYPE_SERIAL_PORT = "SERIAL";
        public static string TYPE_USB = "USB";
        public static string TYPE_SOCKET = "SOCKET";
        public static string TYPE_SERIAL_OVER_SOCKET = "SERIAL_SOCKET";
        #endregion

        public FentevoCommunicationLine(FentevoData parameters) : base(parameters)
        {
            logger = MessageLogFactory.GetMessageLogger();

            this.Protocol = "V7";

            // Type comes from the base class; a value that matches none of these cases leaves
            // every address field unset.
            switch (this.Type)
            {
                case "SerialPort":
                    this.ComPort = parameters.Get("Port");
                    break;
                case "USB":
                    this.USBSerialNumber = parameters.Get("USBSerialNumber");
                    break;
                case "Socket":
                    this.IPAddress = parameters.Get("Host");
                    // A non-numeric Port throws FormatException, and a value above 65535 throws
                    // OverflowException out of the constructor.
                    this.SocketPort = Convert.ToUInt16(parameters.Get("Port"));
                    break;
            }
        }

        public void Add(ControllerContainer c)
        {
            c.CommunicationLine = this;
            // TryAdd keeps the existing entry if the id is already registered, but the stream is
            // still assigned below.
            this.Controllers.TryAdd(c.Controller.GetId(), c);

            if (CommunicationStream != null)
            {
                c.Controller.SetCommunicationStream(this.CommunicationStream);
            }
            else
            {
                // Only the first controller connects; its stream becomes the one shared by the
                // rest.
                c.Controller.Connect();
                this.CommunicationStream = c.Controller.GetCommunicationStream();
            }
            
        }

        public void Close()
        {
            if (CommunicationStream != null) CommunicationStream.Close();
        }

        public void Dispose()
        {
            logger.LogMessage(Message.Code2006, "Disposing communicatin line IN", CommLineId.ToString(), "Dispose", null, 10);

            base.Dispose();

            // Each controller is disposed and the map is emptied before the shared stream is
            // closed.
            foreach (ControllerContainer c in this.Controllers.Values) {
                c.Dispose();
            }
            
            this.Controllers.Clear();
            Close();
        }
    }
}
