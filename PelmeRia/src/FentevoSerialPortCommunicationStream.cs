using System;
using System.IO.Ports;
using System.Management;
using System.Collections.Generic;
using System.Linq;
using Fentevo.FentevoLib.Logger;

namespace PelmeRia
{
    /// <summary>
    /// Wrapper for SerialPort.
    /// </summary>

    public class FentevoSerialPortCommunicationStream : IFentevoCommunicationStream, IDisposable
    {
        private SerialPort _SerialPort;

        private FentevoData _Settings;

        Fentevo.FentevoLib.Logger.IMessageLog logger = null;

        public FentevoSerialPortCommunicationStream()
        {
            logger = MessageLogFactory.GetMessageLogger();
        }

        public override string ToString()
        {
            return "Spider, Serial, " + _SerialPort.PortName;
        }



        /// <summary>
        /// Find all serial ports on system and return names in dictionary where key is thr reader serial port name and value is reader firmware version (empty if cannot read);
        /// </summary>
        /// <returns></returns>
        public static Dictionary<String,String> Enumerate()
        {   
        // Keys are port names; readers recognised by their PnP serial carry that serial as value,
        // and all other ports get an empty value.
        Dictionary <String,String> retVal=new Dictionary <String,String>();

        using (var searcher = new ManagementObjectSearcher("Select * From Win32_SerialPort"))
            {
                using (var collection = searcher.Get())
                    {
                    foreach (var device in collection)
                        {
                        string deviceSerial = (device.GetPropertyValue("PNPDeviceID") ?? string.Empty).ToString().Split('\\').Last();
                        string deviceID= (device.GetPropertyValue("DeviceID") ?? string.Empty).ToString().Split('\\').Last();
                        char[] types = { 'K', 'T' };
    
                        // Only devices whose id starts with "JA" followed by 'K' or 'T' are
                        // treated as readers.
                        if (deviceSerial.StartsWith("JA") && types.Any(c => c == deviceSerial[2])) 
                            {
                            retVal.Add(deviceID, deviceSerial);
                            }
                        }
                    }
                }

            string[] ports = SerialPort.GetPortNames();

            foreach (String port in ports)
            {
                if (retVal.ContainsKey(port) == false)
                {
                    retVal.Add(port, string.Empty);
                }
             }

         return retVal;
        }

        public void Open(FentevoData settings)
        {
            _Settings = settings;

            OpenIfClosed();
        }

        /// <summary>
        /// Open if closed.
        /// </summary>
        private void OpenIfClosed()
        {
            try
            {
               
                if (_SerialPort == null)
                {
                    // Collecting first lets finalizers of abandoned ports release the handle
                    // before the same port name is opened again.
                    GC.Collect();    //   make sure finished ports are closed
                    GC.WaitForPendingFinalizers();


                    int baud;
                    // Unparsable settings fall back to 19200 baud, parity 0 and one stop bit.
                    if (int.TryParse(_Settings.Get("SerialBaud","19200"), out baud) == false) baud = 19200;
                    int parity;
                    if (int.TryParse(_Settings.Get("SerialParity","0"), out parity) == false) parity = 0;
                    int stop;
                    if (int.TryParse(_Settings.Get("SerialStop","1"), out stop) == false) stop = 1;

                    _SerialPort = new SerialPort();
                    _SerialPort.PortName = _Settings.Get("Port");
                    _SerialPort.BaudRate = baud;
                    _SerialPort.Parity = (Parity)parity;
                    _SerialPort.DataBits = 8;
                    _SerialPort.StopBits = (StopBits)stop;
                    _SerialPort.Handshake = Handshake.None;
                    _SerialPort.ReadTimeout = 1000;
                    _SerialPort.WriteTimeout = 1000;
                }

                if (!_SerialPort.IsOpen)
                {
                    _SerialPort.Open();
                }
            }
            catch (Exception e)
            {
                throw new FentevoExceptionCommunication("Serial port open error " + e.ToString());
            }
        }


        public void SetReadTimeout(int timeout)
        {
            if (_SerialPort!=null)
                this._SerialPort.ReadTimeout = timeout;
        }

        public int GetReadTimeout()
        {
            return _SerialPort != null ? this._SerialPort.ReadTimeout : 1000;
        }

        public void Write(byte[] data, int len)
        {
            Write(data, len, 0);
        }

        public void Write(byte[] data, int len, int retry)
        {
            bool doretry = false;
            OpenIfClosed();
            try
            {
                _SerialPort.Write(data, 0, len);
            }
            catch (Exception e)
            {
                logger.LogMessage(Message.MSG_COMMUNICATION_SERIAL_PORT_ERROR, "Serial port write error ", e);
                // Only the first failure retries, once, after closing the port so the retry
                // reopens it; a second failure is logged and thrown.
                if (retry == 0)
                    doretry = true;
                
                this.Close();
                if (!doretry) throw;
            }

            if (doretry == true)
                Write(data, len, retry + 1);

        }
        
        public int Read(ref byte[] data, int offset)
        {
            OpenIfClosed();
            DateTime start = DateTime.Now;
            // ReadTimeout is in milliseconds and one millisecond is 10000 ticks.
            TimeSpan tout = new TimeSpan(this._SerialPort.ReadTimeout * 10000L);
            int qty = _SerialPort.BytesToRead;
            // Waits for the first bytes only, then returns whatever has arrived, so one call may
            // return a partial reply.
            while (qty == 0)
            {
                if (DateTime.Now >= start + tout)
                    throw new TimeoutException();
                try
                {
                    System.Threading.Thread.Sleep(1);
                    qty = _SerialPort.BytesToRead;
                }
                catch (System.TimeoutException)
                {
                }
                catch (Exception e)
                {
                    throw new FentevoExceptionCommunication("Serial port read error " + e.ToString());
                }
            }
            qty = _SerialPort.Read(data, offset, Math.Min(qty, data.Length - offset));
            return qty;
        }

        public void Clear()
        {
            OpenIfClosed();
            _SerialPort.ReadExisting();
        }

        public void Close()
        {


            try
            {
                // Any failure, including a port that was never opened, is swallowed so Close can
                // always be called.
                if (_SerialPort.IsOpen == true)
                    _SerialPort.Close();

                if (_SerialPort != null)
                    _SerialPort.Dispose();
            }
            catch (Exception)
            { }
            _SerialPort = null;
        }
        
        public void Dispose()
        {
            Close();
        }
    }
}
