/*
 * Builds and owns one V9 SDK communication line over Ethernet or a serial port, then attaches
 * controllers and their protocol readers to it by bus address. The constructor turns the
 * Transport, Host, Port, serial and timeout settings into SDK arguments, and adds the KeyV9Current
 * key when one is configured. Add registers a controller with the SDK line and then hands that
 * same line to the controller. Ping reopens a dropped connection before pinging. Close disposes
 * the SDK line while holding the base class lineLocker, and Dispose ends by calling Close.
 */
namespace PelmeRia.Manager
{
    #region USING
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using PelmeRia;

    using FentevoSDKV9;

    using Fentevo.FentevoLib.Logger;
    #endregion

    public class FentevoCommunicationLineV9 : FentevoCommunicationLineBase, IFentevoCommunicationLine
    {
        private SDKCommunicationLineM commLine;
        private SDKCommLineTypesM commLineType;
        private IMessageLog logger = null;

        public FentevoCommunicationLineV9(FentevoData parameters)
            : base(parameters)
        {
            logger = MessageLogFactory.GetMessageLogger();

            this.Protocol = CommunicationProtocol.V9.ToString();

            // Transport must name a SDKCommLineTypesM member; any other value stops construction
            // with a FentevoException.
            if (!Enum.TryParse<SDKCommLineTypesM>(parameters.Get("Transport"), out commLineType))
            {
                throw new FentevoException("Can't create communication line. Invalid Transport type.");
            }

            // Null when no key is configured, which selects the SDK constructors that take no key
            // argument.
            byte[] customV9CommKey = parameters.Get("KeyV9Current", (byte[])null);

            bool useCustomComKey = (customV9CommKey != null);
            if (useCustomComKey) {
                logger.LogMessage(Message.Code2004, "Custom V9 CommKey enabled on CommId=" + this.CommLineId, "", "FentevoCommunicationLineV9");
            } else {
                logger.LogMessage(Message.Code2004, "Custom V9 CommKey disabled on CommId=" + this.CommLineId, "", "FentevoCommunicationLineV9");
            }

            switch (commLineType)
            {
                case SDKCommLineTypesM.ETHERNET:
                    this.IPAddress = parameters.Get("Host");
                    this.SocketPort = Convert.ToUInt16(parameters.Get("Port"));
                    // For Ethernet the timeout is passed on unchanged; only the serial branch
                    // enforces a minimum.
                    ushort commTimeoutEth = Convert.ToUInt16(parameters.Get("ComCommunicationTimeout"));

                    if (useCustomComKey) {
                        commLine = new SDKCommunicationLineM(CommLineId, this.IPAddress, this.SocketPort, commTimeoutEth, true, customV9CommKey);
                    } else {
                        commLine = new SDKCommunicationLineM(CommLineId, this.IPAddress, this.SocketPort, commTimeoutEth, true);
                    }
                    break;

                // ETHERNETNEW builds the line with exactly the same arguments as ETHERNET.
                case SDKCommLineTypesM.ETHERNETNEW:
                    this.IPAddress = parameters.Get("Host");
                    this.SocketPort = Convert.ToUInt16(parameters.Get("Port"));
                    ushort commTimeoutEthNew = Convert.ToUInt16(parameters.Get("ComCommunicationTimeout"));

                    if (useCustomComKey) {
                        commLine = new SDKCommunicationLineM(CommLineId, this.IPAddress, this.SocketPort, commTimeoutEthNew, true, customV9CommKey);
                    } else {
                        commLine = new SDKCommunicationLineM(CommLineId, this.IPAddress, this.SocketPort, commTimeoutEthNew, true);
                    }
                    break;
                
                case SDKCommLineTypesM.SERIAL:
                    this.ComPort = parameters.Get("Port");
                    uint serialSpeed = Convert.ToUInt32(parameters.Get("SerialBaud"));
                    // Parity defaults to 'n'. SerialParity "1" selects 'o' and "2" selects 'e',
                    // and any other value, including a missing one, keeps 'n'.
                    byte serialParity = Convert.ToByte('n');

                    string dataParity = parameters.Get("SerialParity");
                   
                    switch (dataParity)
                    {
                        case ("1"):   //odd
                            serialParity = Convert.ToByte('o');
                            break;
                        
                        case ("2"):   //even
                            serialParity = Convert.ToByte('e');
                            break;
                    }

                    // Stop bits go to the SDK as 0 for one stop bit, or 2 when SerialStop is "2";
                    // any other value gives 0.
                    byte serialStopBits = 0;  //one
                    if (parameters.Get("SerialStop") == "2")
                    { 
                        serialStopBits = 2;
                    }

                    ushort commTimeout = Convert.ToUInt16(parameters.Get("ComCommunicationTimeout"));
                    // A configured 150 ms is raised to 200 ms and a warning is logged; 200 and
                    // above pass through unchanged.
                    if (commTimeout < 200) {
                        logger.LogMessage(Message.Code2003, "V9 Serial communication timeout below 200ms, using 200ms instead. CommId=" + CommLineId, "", "FentevoCommunicationLineV9");
                        commTimeout = 200;
                    }

                    if (useCustomComKey) {
                        commLine = new SDKCommunicationLineM(CommLineId, this.ComPort, serialSpeed, serialParity, serialStopBits, commTimeout, customV9CommKey);
                    } else {
                        commLine = new SDKCommunicationLineM(CommLineId, this.ComPort, serialSpeed, serialParity, serialStopBits, commTimeout);
                    }
                    break;
            }
        }

        public void Add(ControllerContainer c)
        {
            // Success and ControllerAlreadyAttached both count as attached. Any other result
            // returns silently, without registering the controller or raising an error.
            int addResult = commLine.AddController(c.Controller.GetAddress());

            if (addResult == SDKV9ErrorsM.Success || addResult == SDKV9ErrorsM.ControllerAlreadyAttached)
            {
                c.CommunicationLine = this;
                this.Controllers.TryAdd(c.Controller.GetId(), c);

                // Reader slots 1 to 16 are asked for a protocol reader address, and each nonzero
                // one is attached to the same SDK line; the results of these calls are not
                // checked.
                for (int reader = 1; reader <= 16; reader++)
                {
                    byte pra = c.Controller.GetProtocolReaderAddress(reader);
                    if (pra > 0)
                    {
                        commLine.AddController(pra);
                    }
                }

                // The cast assumes every controller added to a V9 line is a FentevoV9Controller.
                if (commLine != null)
                {
                    ((Controllers.V9.FentevoV9Controller)c.Controller).SetCommunicationLine(commLine);
                }
                else
                {
                    throw new FentevoException("Can't add controller to communication line. Communication line missing.");
                }
            }
        }

        public void Close()
        {
            logger.LogMessage(Message.Code2006, "IN", "", "Close", null, 10);
            // Disposes only a line that is connected; a disconnected or null line is just logged,
            // so a second Close only writes a log entry.
            lock (lineLocker) {
                if (commLine != null && commLine.IsConnected()) commLine.Dispose();
                else logger.LogMessage(Message.Code2006, "Line already closed or null", "", "Close", null, 10);
            }
        }

        /// <summary>
        /// Address 0 pings the line itself; a nonzero address pings the protocol readers of that
        /// controller.
        /// </summary>
        public byte[] Ping(byte controllerAddress = 0)
        {
            byte[] res;

            if (!commLine.IsConnected())
            {
                // A failed reconnect is logged, but the ping is still attempted.
                int connectResult = commLine.Reconnect();
                if (connectResult < SDKV9ErrorsM.Success)
                {
                    logger.LogMessage(Message.ERR_4001, "Error opening communication line CommId=" + CommLineId + ". Error=" + connectResult, "", "Ping");
                }
            }

            int pingResult;
            if (controllerAddress > 0)
            {
                pingResult = commLine.PingProtocolReaders(controllerAddress);
            }
            else
            {
                pingResult = commLine.Ping();
            }

            // A positive ping result is passed to GetReplyData, and zero bytes are dropped from
            // the reply, so {3, 0, 5} becomes {3, 5}. A zero or negative result gives an empty
            // array.
            if (pingResult > 0)
            {
                res = commLine.GetReplyData(pingResult).Where(a => a > 0).ToArray();
            }
            else
            {
                res = new byte[0];
            }

            return res;
        }

        public void Dispose()
        {
            logger.LogMessage(Message.Code2006, "Disposing communicatin line IN", "Dispose", CommLineId.ToString());

            base.Dispose();

            // Controllers are disposed and removed before Close disposes the SDK line.
            foreach (ControllerContainer c in this.Controllers.Values) {
                c.Dispose();
            }
            
            this.Controllers.Clear();
            Close();
        }

    }
}
