// Stand-in for the network module in front of a controller line, as the library's
// FentevoTibboDiscovery finds and sets it: it listens on UDP 127.0.0.1:65535 and answers that
// code's text commands from the settings it holds (MAC, IP, port, netmask, gateway, DHCP, name,
// version, connection timeout). "X" is answered by every module with "A<mac>/<ip>"; "W<mac>"
// selects the module with that MAC (the others stay silent until selected); "L" logs in, "O" ends
// the session, "E" restarts the module (which also ends the session). Logged in, "G.." reads a
// setting and "S.." changes it; "V" gives the version between angle brackets. A command that needs
// the login answers "D" without it; a value it cannot take answers "F". MACs are written as six
// decimal bytes with dots ("0.36.119.1.2.3").
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Devices
{
    public class NetworkModule : IDisposable
    {
        public const int DiscoveryPort = 65535;

        private readonly object sync = new object();
        private UdpClient udp;
        private bool selected, loggedIn;

        public string Mac { get; private set; }
        public string IP { get; private set; }
        public string Port { get; private set; }
        public string NetMask { get; private set; }
        public string Gateway { get; private set; }
        public bool Dhcp { get; private set; }
        public string Name { get; private set; }
        public string Version { get; private set; }
        /// <summary>Connection timeout in milliseconds; "GCT"/"SCT" give and take it in whole minutes, "GCTMS" in milliseconds.</summary>
        public int TimeoutMs { get; private set; }
        public int Restarts { get; private set; }

        public NetworkModule(string mac, string ip, string port, string netMask, string gateway, bool dhcp, string name, string version, int timeoutMs)
        {
            Mac = mac;
            IP = ip;
            Port = port;
            NetMask = netMask;
            Gateway = gateway;
            Dhcp = dhcp;
            Name = name;
            Version = version;
            TimeoutMs = timeoutMs;
        }

        /// <summary>Settings NetModuleMac, NetModuleIP, NetModulePort, NetModuleNetMask, NetModuleGateway, NetModuleDhcp, NetModuleName, NetModuleVersion, NetModuleTimeoutMs.</summary>
        public static NetworkModule FromSettings(IDictionary<string, string> s)
        {
            return new NetworkModule(s["NetModuleMac"], s["NetModuleIP"], s["NetModulePort"], s["NetModuleNetMask"], s["NetModuleGateway"],
                s["NetModuleDhcp"] == "true", s["NetModuleName"], s["NetModuleVersion"], int.Parse(s["NetModuleTimeoutMs"]));
        }

        public NetworkModule Start()
        {
            udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, DiscoveryPort));
            new Thread(Serve) { IsBackground = true }.Start();
            return this;
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    string command = Encoding.ASCII.GetString(udp.Receive(ref from));
                    string reply = Answer(command);
                    if (reply != null)
                    {
                        byte[] data = Encoding.ASCII.GetBytes(reply);
                        udp.Send(data, data.Length, from);
                    }
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        /// <summary>The reply to one command, or null when this module is not the one addressed.</summary>
        private string Answer(string command)
        {
            lock (sync)
            {
                if (command == "X")
                    return "A" + Mac + "/" + IP;
                if (command.StartsWith("W"))
                {
                    selected = command.Substring(1) == Mac;
                    loggedIn = false;
                    return selected ? "A" : null;
                }
                if (!selected)
                    return null;
                if (command == "L")
                {
                    loggedIn = true;
                    return "A";
                }
                if (command == "O")
                {
                    selected = loggedIn = false;
                    return "A";
                }
                if (!loggedIn)
                    return "D";
                switch (command)
                {
                    case "GIP": return "A" + IP;
                    case "GDH": return Dhcp ? "A1" : "A0";
                    case "GPN": return "A" + Port;
                    case "GNM": return "A" + NetMask;
                    case "GGI": return "A" + Gateway;
                    case "GDN": return "A" + Name;
                    case "V": return "A<" + Version + ">";
                    case "GCT": return "A" + (TimeoutMs / 60000);
                    case "GCTMS": return "A" + TimeoutMs;
                    case "E":
                        Restarts++;
                        selected = loggedIn = false;
                        return "A";
                }
                return Set(command.Length > 3 ? command.Substring(0, 3) : command, command.Length > 3 ? command.Substring(3) : "") ? "A" : "F";
            }
        }

        private bool Set(string setting, string value)
        {
            IPAddress address;
            int number;
            bool isAddress = value.Split('.').Length == 4 && IPAddress.TryParse(value, out address);
            bool isNumber = int.TryParse(value, out number) && number >= 0;
            switch (setting)
            {
                case "SIP": if (isAddress) IP = value; return isAddress;
                case "SNM": if (isAddress) NetMask = value; return isAddress;
                case "SGI": if (isAddress) Gateway = value; return isAddress;
                case "SPN": if (isNumber && number <= 65535) Port = value; return isNumber && number <= 65535;
                case "SCT": if (isNumber) TimeoutMs = number * 60000; return isNumber;
                case "SDH": if (value == "0" || value == "1") Dhcp = value == "1"; return value == "0" || value == "1";
            }
            return false;
        }

        public void Dispose()
        {
            if (udp != null) udp.Close();
        }
    }
}
