/*
 * Plain record of a communication line found during discovery, serialized as a commline element.
 * Only transport, ip, port, protocol, the three serial fields, usbserial and comport are written.
 * Network mask, gateway, DHCP details, version, name, timeout, bus, address and the custom key
 * stay in memory only.
 */
namespace PelmeRia.Manager
{
    #region USING
    using System;
    using System.Collections.Concurrent;
    using System.Threading;
    using System.Net.Sockets;
    using System.Security.Cryptography;



    using System.Xml;
    using System.Xml.Serialization;
    #endregion

    [XmlRoot("commline")]
    public class PelmeRiaDiscoveryCommunicationLine
    {
        [XmlAttribute("transport")]
        public string Transport;
        [XmlIgnore]
        public string MAC;
        [XmlIgnore]
        public string FormattedMAC;
        [XmlAttribute("ip")]
        public string IP;
        [XmlAttribute("port")]
        public string Port;
        [XmlAttribute("protocol")]
        public string Protocol;

        /// <summary>
        /// Without a name, XmlAttribute uses the field name, so these appear as BaudRate, Parity
        /// and StopBits.
        /// </summary>
        [XmlAttribute]
        public string BaudRate;
        [XmlAttribute]
        public string Parity;
        [XmlAttribute]
        public string StopBits;
        
        [XmlIgnore]
        public string NetMask;
        [XmlIgnore]
        public string Gateway;
        [XmlIgnore]
        public string IsDHCP;
        [XmlIgnore]
        public string ConnectedFromIP;
        [XmlIgnore]
        public string ConnectedFromIPisDhcp;
        
        [XmlAttribute("usbserial")]
        public string UsbSerial;

        [XmlAttribute("comport")]
        public string ComPort;

        [XmlIgnore]
        public string Version;
        [XmlIgnore]
        public string Name;
        [XmlIgnore]
        public string Timeout;

        [XmlIgnore]
        public string Bus;
        [XmlIgnore]
        public string Address;
        
        [XmlIgnore]
        public bool useCustomV9CommKey;
        [XmlIgnore]
        public byte[] customV9CommKey;

        /// <summary>
        /// useCustomV9CommKey false with a null key is the state in which no custom V9 key is used.
        /// </summary>
        public PelmeRiaDiscoveryCommunicationLine() {
            this.customV9CommKey = null;
            this.useCustomV9CommKey = false;
        }
        
        public override string ToString()
        {
            // Covers only transport, IP, port and USB serial, for logging.
            return "Transport = " + this.Transport + ", IP = " + this.IP + ", Port = " + this.Port + "  USB Serial = " + this.UsbSerial;
        }
    }
}
