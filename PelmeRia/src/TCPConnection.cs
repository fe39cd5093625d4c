using System;
using System.Net.Sockets;
using System.Threading;
using System.Security.AccessControl;

using Fentevo.FentevoLib.Logger;

namespace PelmeRia
{
    /// <summary>
    /// Basic TCP network connection.
    /// </summary>
    public class TCPConnection
    {
        private string hostname;
        private int port;

        private int timeout;

        Fentevo.FentevoLib.Logger.IMessageLog logger = null;

        private Socket socket;

        private IAsyncResult connect;

        /// <summary>
        /// Creates a basic network connection that is able to send and receive data.
        /// </summary>
        public TCPConnection()
        {
            logger = MessageLogFactory.GetMessageLogger();
        }

        /// <summary>
        /// Creates a basic network connection that is able to send and receive data.
        /// </summary>
        public TCPConnection(string hostname, int port)
        {
            this.hostname = hostname;
            this.port = port;

            logger = MessageLogFactory.GetMessageLogger();
        }

        /// <summary>
        /// Is a connection being established?
        /// </summary>
        private bool isConnecting
        {
            get
            {
                // With no connect started yet this also counts as connecting, which Connect relies
                // on to start a new attempt.
                return connect == null || !connect.IsCompleted;
            }
        }

        /// <summary>
        /// Is there an established connection?
        /// </summary>
        private bool isConnected
        {
            get
            {
                return socket != null
                    // Connected returns true even if connection is down...
                    && socket.Connected
                    && !this.isConnecting
                    // ...but will be disconnected if socket is waiting for data to be read and server closed connection.
                    && (!socket.Poll(0, SelectMode.SelectRead) || socket.Available > 0);
            }
        }

        /// <summary>
        /// Establishes a connection to the server.
        /// </summary>
        public void Connect(bool wait = false, int? timeout = null)
        {
            // A new socket is made when none exists, when a different timeout is asked for, or
            // when the last attempt has finished without a live connection.
            if (socket == null || (timeout.HasValue && this.timeout != timeout) || (!this.isConnecting && !this.isConnected))
            {
                this.Disconnect();

                // Without a new timeout the previous one is kept; it starts at zero.
                this.timeout = timeout ?? this.timeout;

                socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                // required for sockets from existing connections
                socket.LingerState = new LingerOption(true, this.timeout);
                socket.DontFragment = true;
                socket.NoDelay = true;
                socket.SendBufferSize = 1024 * 64;
                socket.ReceiveBufferSize = 1024 * 64;
                connect = socket.BeginConnect(hostname, port, new AsyncCallback(ConnectCallback), socket);

                socket.SendTimeout = this.timeout;
                socket.ReceiveTimeout = this.timeout;
            }

            if (this.isConnecting && wait)
            {
                // Only waits when asked to; otherwise the connect continues in the background and
                // Send or Receive waits later.
                if (!connect.AsyncWaitHandle.WaitOne(this.timeout > 0 ? this.timeout : Timeout.Infinite, true))
                {
                    throw new SocketException((int)SocketError.TimedOut);
                }
            }
        }

        private static void ConnectCallback(IAsyncResult ar)
        {
            var socket = ar.AsyncState as Socket;

            // A failed connect closes the socket here, so the next Connect sees it as not
            // connected and starts over.
            if (socket.Connected)
            {
                socket.EndConnect(ar);
            }
            else
            {
                socket.Close();
            }
        }

        /// <summary>
        /// Sends data to the server.
        /// </summary>
        public int Send(byte[] buffer, int offset, int size)
        {
            var total = 0;
            this.Connect(wait: true);
            if (this.isConnected)
            {
                total = socket.Send(buffer, offset, size, SocketFlags.None);
            }
            else
            {
                throw new SocketException((int)SocketError.NotConnected);
            }

            return total;
        }

        /// <summary>
        /// Receives data from the server.
        /// </summary>
        public int Receive(byte[] buffer, int offset, int size)
        {
            var total = 0;
            this.Connect(wait: true);
            if (this.isConnected)
            {
                total = socket.Receive(buffer, offset, size, SocketFlags.None);
            }
            else
            {
                throw new SocketException((int)SocketError.NotConnected);
            }

            return total;
        }

        /// <summary>
        /// Closes the connection with the server.
        /// </summary>
        public void Disconnect()
        {
            if (socket != null)
            {
                if (socket.Connected)
                {
                    socket.Shutdown(SocketShutdown.Both);
                }

                socket.Close(this.timeout / 1000);

                // Blocks the caller for the whole timeout after closing, so each reconnect costs
                // at least that long.
                Thread.Sleep(this.timeout);
            }
        }

        public void Clear()
        {
            // Was data left on the stream from last read?
            if (this.isConnected && socket.Available > 0)
            {
                logger.LogMessage(Message.MSG_SOCKET2TCPIP_CLEARED, "Clearing receive buffer of stalled data. IP=" + hostname + ":" + port.ToString(), "", "Clear");
                this.Disconnect();
            }
        }

        /// <summary>
        /// disposes the instance
        /// </summary>
        public void Dispose()
        {
            logger.LogMessage(Message.MSG_COMMUNICATION_SERIAL_PORT_ERROR, "Disposing TCP Connection. IP=" + hostname + ":" + port.ToString(), "", "Dispose");
            this.Disconnect();
        }
    }
}
