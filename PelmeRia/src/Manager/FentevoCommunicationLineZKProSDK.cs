/*
 * Binds the base communication line to the btidProtocol protocol name. It copies the
 * transport-specific endpoint fields from the parameters and attaches controllers to the line.
 * Dispose sets the base flag, disposes and clears every controller container, and then calls
 * Close.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Timers;
using System.Collections.Concurrent;
using Fentevo.FentevoLib.Logger;

namespace PelmeRia.Manager
{
    public class FentevoCommunicationLineZKProSDK : FentevoCommunicationLineBase, IFentevoCommunicationLine, IDisposable
    {
        /// <summary>
        /// A separate private logger from the base class's one, replaced again in the constructor.
        /// </summary>
        private IMessageLog logger = MessageLogFactory.GetMessageLogger(typeof(FentevoCommunicationLineZKProSDK));

        public FentevoCommunicationLineZKProSDK(FentevoData parameters)
            : base(parameters)
        {
            this.logger = MessageLogFactory.GetMessageLogger(typeof(FentevoCommunicationLineZKProSDK));

            Protocol = CommunicationProtocol.btidProtocol.ToString();

            // Only the SerialPort, USB and Socket transports fill endpoint fields. Other transport
            // values leave them unset, so BelongsTo compares against null or zero.
            switch (base.Type)
            {
                case "SerialPort":
                    ComPort = parameters.Get("Port");
                    break;
                case "USB":
                    USBSerialNumber = parameters.Get("USBSerialNumber");
                    break;
                case "Socket":
                    IPAddress = parameters.Get("Host");
                    // Convert.ToUInt16 throws if Port is non-numeric or outside 0–65535.
                    SocketPort = Convert.ToUInt16(parameters.Get("Port"));
                    break;
            }
        }

        /// <summary>
        /// Sets the back-reference first. If a container with the same id is already present,
        /// TryAdd keeps the old one and the new one is not added, but it still points to this line.
        /// </summary>
        public void Add(ControllerContainer c)
        {
            c.CommunicationLine = this;
            Controllers.TryAdd(c.Controller.GetId(), c);
        }

        /// <summary>
        /// Disconnects every controller still in the dictionary without removing it.
        /// </summary>
        public void Close()
        {
            logger.LogMessage(Message.EnterMethod, "IN", "", MethodBase.GetCurrentMethod().Name, null, NLogLevel.trace);

            foreach (var c in Controllers.Values)
            {
                logger.LogMessage(Message.EnterMethod, "Disconnecting controller " + c.Controller.GetId(), "", MethodBase.GetCurrentMethod().Name, null, NLogLevel.trace);
                c.Controller.Disconnect();
            }
        }

        /// <summary>
        /// Declared with new, so a call through a FentevoCommunicationLineBase reference runs only
        /// the base Dispose and skips this cleanup.
        /// </summary>
        public new void Dispose()
        {
            logger.LogMessage(Message.EnterMethod, "IN ", CommLineId.ToString(), MethodBase.GetCurrentMethod().Name, null, NLogLevel.trace);

            base.Dispose();
            foreach (ControllerContainer c in Controllers.Values)
            {
                c.Dispose();
            }
            Controllers.Clear();

            Close();
        }
    }
}
