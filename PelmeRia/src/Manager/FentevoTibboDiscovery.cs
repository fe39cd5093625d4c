/*
 * Finds devices on the local IPv4 networks by UDP, reads their network settings and rewrites them,
 * using short ASCII commands whose accepted replies begin with "A". SendReceiveUDP does all socket
 * work: it binds to one local address, sends to the broadcast address (or the address named by the
 * environment variable) on port 65535 and collects replies for up to two seconds.
 * SendReceiveSingleUDP repeats one command until a reply starting with "A" arrives, and every
 * per-device method goes through it. Each per-device sequence first sends "W" plus the dotted MAC
 * and then "L", goes on only if both answer exactly "A", and most then end with "O" or "E". The
 * list methods walk every up, non-receive-only interface and each non-loopback IPv4 address on it,
 * so one device can be listed once per local address that reaches it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace PelmeRia.Manager
{
    /// <summary>
    /// This class will upate information only without storing it to a persistant storage (for Tibbo only)
    /// </summary>
    public class FentevoTibboDiscovery
    {
        /// <summary>
        /// Environment variable naming the address the UDP commands are sent to; unset, they go to
        /// the broadcast address 255.255.255.255.
        /// </summary>
        public const string BroadcastAddressSetting = "PELMERIA_DISCOVERY_ADDRESS";

        /// <summary>
        /// Turns a dotted-decimal MAC into colon-separated two-digit hex, for example "1.2.3.4.5.6"
        /// becomes "01:02:03:04:05:06". It returns null unless the result is exactly 17 characters,
        /// which only six parsed bytes give: a part that is not a byte, such as "256", is silently
        /// dropped, so the result is too short and null is returned. Seven bytes give 20 characters
        /// and also return null.
        /// </summary>
        public static string FormatTibboMAC(string mac)
        {
            string formattedMAC = string.Empty;

            // The shortest six-part dotted form, "0.0.0.0.0.0", has 11 characters, so shorter
            // input leaves the string empty and ends as null.
            if (string.IsNullOrEmpty(mac) == false && mac.Length > 10)
            {
                var listOfMacBytes = new List<string>();
                String[] splittedMac = mac.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string bs in splittedMac)
                {
                    byte convertedByte;
                    if (Byte.TryParse(bs, out convertedByte))
                    {
                        listOfMacBytes.Add(convertedByte.ToString("X2"));
                    }
                }
                formattedMAC = String.Join(":", listOfMacBytes);
            }

            return formattedMAC.Length == 17 ? formattedMAC : null;
        }

        /// <summary>
        /// Runs the full discovery on every interface and then keeps only the records whose
        /// ConnectedFromIP text equals the given address exactly, so it costs as much as
        /// GetAllNetDeviceList.
        /// </summary>
        public static List<DiscoveredSpider> GetNetDeviceList(string IPAddres)
        {
           var deviceList = GetAllNetDeviceList();
           var deviceListForIPAddres = new List<DiscoveredSpider>();
           foreach (var device in deviceList)
           {
               if (device.ConnectedFromIP == IPAddres)
               {
                   deviceListForIPAddres.Add(device);
               }
           }
           return deviceListForIPAddres;
        }

        public static List<DiscoveredSpider> GetAllNetDeviceList()
        {
            var devices = new List<DiscoveredSpider>();

            //Loop through all network interface
            foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces()
                .Where(ni => !ni.IsReceiveOnly && ni.OperationalStatus == OperationalStatus.Up))
            {
                var currIpProp = networkInterface.GetIPProperties();
                foreach (var ipAddress in currIpProp.UnicastAddresses.Where(ua => !IPAddress.IsLoopback(ua.Address) && ua.Address.AddressFamily == AddressFamily.InterNetwork))
                {
                    // The interface's DHCP flag is passed through so each record can report how
                    // the local side of the link is configured.
                    devices.AddRange(GetAllTibboNetDeviceList(ipAddress.Address.ToString(), currIpProp.GetIPv4Properties().IsDhcpEnabled));
                }

            }

            // Sorting by MAC and then by local address puts the records for one device reached
            // from several local addresses next to each other.
            var orderedList = devices.OrderBy(t => t.MAC).ThenBy(t => t.ConnectedFromIP).ToList();
            return orderedList;
        }

        /// <summary>
        /// Queries a single device from every local IPv4 address without a broadcast scan. An empty
        /// list comes back when the MAC does not format; otherwise each local address yields
        /// exactly one record.
        /// </summary>
        public static List<DiscoveredSpider> GetNetDeviceListByMac(string macAddress)
        {
            List<DiscoveredSpider> devices = new List<DiscoveredSpider>();
            var formattedMacAddress = FormatTibboMAC(macAddress);

            if (!string.IsNullOrEmpty(formattedMacAddress))
            {
                foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces().Where(ni => !ni.IsReceiveOnly &&
                                                                                                       ni.OperationalStatus == OperationalStatus.Up))
                {
                    var currIpProp = networkInterface.GetIPProperties();
                    foreach (var ipAddress in currIpProp.UnicastAddresses.Where(ua => !IPAddress.IsLoopback(ua.Address) && ua.Address.AddressFamily == AddressFamily.InterNetwork))
                    {
                        string curIp = ipAddress.Address.ToString();
                        DiscoveredSpider device = FentevoTibboDiscovery.GetTibboNetDeviceSettings(macAddress, curIp, currIpProp.GetIPv4Properties().IsDhcpEnabled);
                        // A null result means the device did not accept the "W" command from this
                        // address, so a record holding only the MAC and local address is added
                        // instead.
                        if (device == null)
                        {
                            device = new DiscoveredSpider();
                            device.IPAddress = string.Empty;
                            device.Port = string.Empty;
                            device.NetMask = string.Empty;
                            device.Gateway = string.Empty;
                            device.MAC = macAddress;
                            device.FormattedMAC = formattedMacAddress;
                            device.isDhcp = string.Empty;
                            device.Name = string.Empty;
                            device.Version = string.Empty;
                            device.NetTimeout = string.Empty;
                            device.ConnectedFromIP = curIp;
                            device.ConnectedFromIPisDhcp = string.Empty;
                        }
                        devices.Add(device);
                    }

                }
            }

            var orderedList = devices.OrderBy(t => t.MAC).ThenBy(t => t.ConnectedFromIP).ToList();
            return orderedList;
        }

        /// <summary>
        /// Returns true as soon as "W" and "L" are accepted, whatever "GIP" and "O" answer. With no
        /// reply to "GIP" the out value becomes an empty string, and a reply not starting with "A"
        /// is passed through unchanged.
        /// </summary>
        public static bool getIpOfTibboDeviceByMac(string macAddress, string networkIPAddress, ref string IPAddress)
        {
            string returnValue = SendReceiveSingleUDP("W" + macAddress, networkIPAddress, macAddress);
            if (returnValue == "A")
            {
                returnValue = SendReceiveSingleUDP("L", networkIPAddress, macAddress);
                if (returnValue == "A")
                {
                    returnValue = SendReceiveSingleUDP("GIP", networkIPAddress, macAddress);
                    // The reply is "A" followed by the address.
                    IPAddress = returnValue.TrimStart('A');
                    returnValue = SendReceiveSingleUDP("O", networkIPAddress, macAddress);
                    return true;
                }
            }
            return false;

        }


        /// <summary>
        /// Applies all network settings in one session. The values are appended to their command
        /// prefixes as given, without checks. If "W" or "L" is not accepted, nothing else is sent
        /// and false is returned; on the accepted path the session ends with "E", not "O".
        /// </summary>
        public static bool changeSettingsOfTibboDeviceByMac(string macAddress, string newIpAddress, string portNumber, string netmask, string gatewayIPAddress, string connectionTimeout, bool isDHCP, string networkIPAddress)
        {
            bool result = false;
            string retValue = SendReceiveSingleUDP("W" + macAddress, networkIPAddress, macAddress);
            if (retValue == "A")
            {
                retValue = SendReceiveSingleUDP("L", networkIPAddress, macAddress);
                if (retValue == "A")
                {
                    // The address is sent only after the DHCP mode is accepted; port, mask,
                    // gateway and timeout are still sent if that step fails. The result is true
                    // only when every one of them is accepted.
                    retValue = SendReceiveSingleUDP(isDHCP ? "SDH1" : "SDH0", networkIPAddress, macAddress);
                    if (retValue == "A")
                    {
                        retValue = SendReceiveSingleUDP("SIP" + newIpAddress, networkIPAddress, macAddress);
                        if (retValue == "A")
                        { result = true; }
                    }
                    retValue = SendReceiveSingleUDP("SPN" + portNumber, networkIPAddress, macAddress);
                    if (retValue != "A")
                    { result = false; }
                    retValue = SendReceiveSingleUDP("SNM" + netmask, networkIPAddress, macAddress);
                    if (retValue != "A")
                    { result = false; }
                    retValue = SendReceiveSingleUDP("SGI" + gatewayIPAddress, networkIPAddress, macAddress);
                    if (retValue != "A")
                    { result = false; }
                    retValue = SendReceiveSingleUDP("SCT" + connectionTimeout, networkIPAddress, macAddress);
                    if (retValue != "A")
                    { result = false; }
                    // Pauses two seconds after the last set command and before "E" is sent.
                    Thread.Sleep(2000);
                    retValue = SendReceiveSingleUDP("E", networkIPAddress, macAddress);
                    // Any answer but "D" to "E", including no answer, leaves the result as the set
                    // commands made it; "D" makes it false.
                    if (retValue == "D")
                    { result = false; }
                }
            }
            return result;
        }

        /// <summary>
        /// Switches the device to fixed addressing ("SDH0") and then sets the address, returning
        /// true only if both are accepted. "O" is sent whenever "L" was accepted, even if a set
        /// step failed.
        /// </summary>
        public static bool changeIpOfTibboDeviceByMac(string macAddress, string newIpAddress, string networkIPAddress)
        {
            bool result = false;
            string returnValue = SendReceiveSingleUDP("W" + macAddress, networkIPAddress, macAddress);
            if (returnValue == "A")
            {
                returnValue = SendReceiveSingleUDP("L", networkIPAddress, macAddress);
                if (returnValue == "A")
                {
                    returnValue = SendReceiveSingleUDP("SDH0", networkIPAddress, macAddress);
                    if (returnValue == "A")
                    {
                        returnValue = SendReceiveSingleUDP("SIP" + newIpAddress, networkIPAddress, macAddress);
                        if (returnValue == "A")
                        { result = true; }

                    }
                    returnValue = SendReceiveSingleUDP("O", networkIPAddress, macAddress);
                }
            }
            return result;
        }

        /// <summary>
        /// Single-setting form of the same session: "W", "L", then "SNM" with the netmask. It
        /// returns true only if that set is accepted, and sends "O" whenever "L" was accepted.
        /// </summary>
        public static bool changeNetmaskOfTibboDeviceByMac(string macAddress, string netmask, string networkIPAddress)
        {
            bool result = false;
            string returnValue = SendReceiveSingleUDP("W" + macAddress, networkIPAddress, macAddress);
            if (returnValue == "A")
            {
                returnValue = SendReceiveSingleUDP("L", networkIPAddress, macAddress);
                if (returnValue == "A")
                {
                    returnValue = SendReceiveSingleUDP("SNM" + netmask, networkIPAddress, macAddress);
                    if (returnValue == "A")
                    { result = true; }
                    returnValue = SendReceiveSingleUDP("O", networkIPAddress, macAddress);
                }
            }
            return result;
        }

        /// <summary>
        /// Same pattern as changeNetmaskOfTibboDeviceByMac, with "SGI" and the gateway address.
        /// </summary>
        public static bool changeGatewayOfTibboDeviceByMac(string macAddress, string gatewayIPAddress, string networkIPAddress)
        {
            bool result = false;
            string returnValue = SendReceiveSingleUDP("W" + macAddress, networkIPAddress, macAddress);
            if (returnValue == "A")
            {
                returnValue = SendReceiveSingleUDP("L", networkIPAddress, macAddress);
                if (returnValue == "A")
                {
                    returnValue = SendReceiveSingleUDP("SGI" + gatewayIPAddress, networkIPAddress, macAddress);
                    if (returnValue == "A")
                    { result = true; }
                    returnValue = SendReceiveSingleUDP("O", networkIPAddress, macAddress);
                }
            }
            return result;
        }

        /// <summary>
        /// Same pattern as changeNetmaskOfTibboDeviceByMac, with "SPN" and the port text.
        /// </summary>
        public static bool changePortOfTibboDeviceByMac(string macAddress, string portNumber, string networkIPAddress)
        {
            bool result = false;
            string returnValue = SendReceiveSingleUDP("W" + macAddress, networkIPAddress, macAddress);
            if (returnValue == "A")
            {
                returnValue = SendReceiveSingleUDP("L", networkIPAddress, macAddress);
                if (returnValue == "A")
                {
                    returnValue = SendReceiveSingleUDP("SPN" + portNumber, networkIPAddress, macAddress);
                    if (returnValue == "A")
                    { result = true; }
                    returnValue = SendReceiveSingleUDP("O", networkIPAddress, macAddress);
                }
            }
            return result;
        }

        /// <summary>
        /// Same pattern as changeNetmaskOfTibboDeviceByMac, with "SCT" and the timeout text as
        /// given.
        /// </summary>
        public static bool changeTimeoutOfTibboDeviceByMac(string macAddress, string connectionTimeout, string networkIPAddress)
        {
            bool result = false;
            string returnValue = SendReceiveSingleUDP("W" + macAddress, networkIPAddress, macAddress);
            if (returnValue == "A")
            {
                returnValue = SendReceiveSingleUDP("L", networkIPAddress, macAddress);
                if (returnValue == "A")
                {
                    returnValue = SendReceiveSingleUDP("SCT" + connectionTimeout, networkIPAddress, macAddress);
                    if (returnValue == "A")
                    { result = true; }
                    returnValue = SendReceiveSingleUDP("O", networkIPAddress, macAddress);
                }
            }
            return result;
        }

        /// <summary>
        /// Sends "E" after "W" and "L" are accepted. Any reply other than "D", including no reply
        /// at all (an empty string), counts as success.
        /// </summary>
        public static bool resetTibboDeviceByMac(string macAddress, string networkIPAddress)
        {
            bool result = false;
            string returnValue = SendReceiveSingleUDP("W" + macAddress, networkIPAddress, macAddress);
            if (returnValue == "A")
            {
                returnValue = SendReceiveSingleUDP("L", networkIPAddress, macAddress);
                if (returnValue == "A")
                {
                    returnValue = SendReceiveSingleUDP("E", networkIPAddress, macAddress);
                    if (returnValue != "D")
                    { result = true; }
                }
            }
            return result;
        }

        /// <summary>
        /// Switches the device to DHCP, then waits for it to answer again and reads its new
        /// address. The reply to "SDH1" is not checked; only a "D" answer to "E" stops the method
        /// early.
        /// </summary>
        public static bool changeIpOfTibboDeviceToDHCPByMac(string macAddress, string networkIPAddress,
                                                      ref string newTibboIpAddress)
        {
            string returnValue = SendReceiveSingleUDP("W" + macAddress, networkIPAddress, macAddress);
            if (returnValue == "A")
            {
                returnValue = SendReceiveSingleUDP("L", networkIPAddress, macAddress);
                if (returnValue == "A")
                {
                    SendReceiveSingleUDP("SDH1", networkIPAddress, macAddress);
                    returnValue = SendReceiveSingleUDP("E", networkIPAddress, macAddress);
                    if (returnValue == "D")
                    {
                        return false;
                    }
                    // Each pass sleeps one second, sends "W", then sleeps another second, but the
                    // counter grows only 1000 ms per pass. Up to ten passes can therefore run,
                    // each taking at least two seconds plus up to two unanswered two-second
                    // windows in SendReceiveSingleUDP.
                    var timeout = TimeSpan.FromSeconds(10);
                    int totalWaitTimeInMiliseconds = 0;
                    const int miliSecondsSleepBetweenRetries = 1000;
                    bool macResult = false;
                    while (macResult == false && totalWaitTimeInMiliseconds < timeout.TotalMilliseconds)
                    {
                        Thread.Sleep(miliSecondsSleepBetweenRetries);
                        totalWaitTimeInMiliseconds += miliSecondsSleepBetweenRetries;
                        returnValue = SendReceiveSingleUDP("W" + macAddress, networkIPAddress, macAddress);
                        macResult = returnValue == "A";
                        Thread.Sleep(miliSecondsSleepBetweenRetries);
                        if (macResult)
                        {
                            returnValue = SendReceiveSingleUDP("L", networkIPAddress, macAddress);
                            if (returnValue == "A")
                            {
                                returnValue = SendReceiveSingleUDP("GIP", networkIPAddress, macAddress);
                            }
                        }
                    }
                    // "GDH" is sent whether or not the loop saw the device again, and only the
                    // exact reply "A1" leads to reading the address and returning true. Any other
                    // reply sends "O" and returns false.
                    returnValue = SendReceiveSingleUDP("GDH", networkIPAddress, macAddress);
                    if (returnValue == "A1")
                    {
                        returnValue = SendReceiveSingleUDP("GIP", networkIPAddress, macAddress);
                        newTibboIpAddress = returnValue.TrimStart('A');
                        return true;
                    }
                    SendReceiveSingleUDP("O", networkIPAddress, macAddress);
                }
            }
            return false;
        }

        public static bool getNextAvailableIp(string networkIPAddress, ref string nextNetworkIpAddress)
        {
            String[] splittedNetworkIP = networkIPAddress.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
            string ipAddressSegment = splittedNetworkIP[0] + "." + splittedNetworkIP[1] + "." + splittedNetworkIP[2] + ".";

            for (int i = 254; i > 1; i--)
            {
                string newIP = ipAddressSegment + i.ToString();
                Ping ping = new Ping();
                PingReply reply = ping.Send(newIP);
                if (reply.Status != IPStatus.Success)
                {
                    nextNetworkIpAddress = newIP.ToString();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Function to receive messages from all the TIBBO devices on the network
        /// </summary>
        /// <returns></returns>
        public static List<DiscoveredSpider> GetAllTibboNetDeviceList(string networkInterfaceIp = "127.0.0.1", bool networkInterfaceIsDHCP = false)
        {
            // Broadcasts "X" from the given local address and keeps only replies starting with
            // "A". SendReceiveUDP adds only non-empty replies, so Substring(0, 1) always has a
            // character to read.
            var devices = new List<DiscoveredSpider>();
            var initMacAddresses = SendReceiveUDP("X", networkInterfaceIp).Where(s => s.Substring(0, 1) == "A");

            foreach(string listItem in initMacAddresses){
                // The MAC is the text before the first '/' minus its first character, so
                // "A1.2.3.4.5.6/x" gives "1.2.3.4.5.6".
                string MAC = listItem.Split('/').First().Substring(1);
                string formattedMAC = FentevoTibboDiscovery.FormatTibboMAC(MAC);
                if (!string.IsNullOrEmpty(formattedMAC))
                {
                    // Every listed MAC is then queried one by one, each query taking its own
                    // unicast exchanges, so the scan time grows with the number of devices found.
                    DiscoveredSpider device = FentevoTibboDiscovery.GetTibboNetDeviceSettings(MAC, networkInterfaceIp, networkInterfaceIsDHCP);
                    if (device == null)
                    {
                        device = new DiscoveredSpider();
                        device.IPAddress = string.Empty;
                        device.Port = string.Empty;
                        device.NetMask = string.Empty; ;
                        device.Gateway = string.Empty;
                        device.MAC = MAC;
                        device.FormattedMAC = formattedMAC;
                        device.isDhcp = string.Empty;
                        device.Name = string.Empty;
                        device.Version = string.Empty;
                        device.NetTimeout = string.Empty;
                        device.ConnectedFromIP = networkInterfaceIp;
                        device.ConnectedFromIPisDhcp = string.Empty;
                    }
                    devices.Add(device);
                }
            }

            return devices;
        }

        /// <summary>
        /// Reads one device's settings in a single session. It returns null when the MAC does not
        /// format or "W" is not accepted. When "L" is not accepted it returns a record with only
        /// the MAC and local address. Otherwise each field is filled only if its reply starts with
        /// 'A' and is long enough, and stays empty if not.
        /// </summary>
        public static DiscoveredSpider GetTibboNetDeviceSettings(string macAddress, string networkInterfaceIp, bool networkInterfaceIsDHCP)
        {
            DiscoveredSpider device = null;

            var formattedMAC = FentevoTibboDiscovery.FormatTibboMAC(macAddress);
            if (!string.IsNullOrEmpty(formattedMAC))
            {
                string resultValue;
                resultValue = SendReceiveSingleUDP("W" + macAddress, networkInterfaceIp, macAddress);
                if (resultValue == "A")
                {

                    resultValue = SendReceiveSingleUDP("L", networkInterfaceIp, macAddress);
                    if (resultValue == "A")
                    {
                        resultValue = SendReceiveSingleUDP("GIP", networkInterfaceIp, macAddress);
                        var ipAddress = string.Empty;
                        if (resultValue.Length > 7 && resultValue.First() == 'A')
                        {
                            ipAddress = resultValue.Substring(1);
                        }
                        resultValue = SendReceiveSingleUDP("GDH", networkInterfaceIp, macAddress);
                        var dhcpStatus = string.Empty;
                        if (resultValue.Length > 1 && resultValue.First() == 'A')
                        {
                            // Only the second character is checked: "A1" gives "true", and any
                            // other character, such as in "A0", gives "false".
                            dhcpStatus = resultValue.Substring(1, 1) == "1" ? "true" : "false";
                        }
                        resultValue = SendReceiveSingleUDP("GPN", networkInterfaceIp, macAddress);
                        var port = string.Empty;
                        if (resultValue.Length > 1 && resultValue.First() == 'A')
                        {
                            port = resultValue.Substring(1);
                        }
                        resultValue = SendReceiveSingleUDP("GNM", networkInterfaceIp, macAddress);
                        var netmask = string.Empty;
                        if (resultValue.Length > 7 && resultValue.First() == 'A')
                        {
                            netmask = resultValue.Substring(1);
                        }
                        resultValue = SendReceiveSingleUDP("GGI", networkInterfaceIp, macAddress);
                        var gateway = string.Empty;
                        if (resultValue.Length > 7 && resultValue.First() == 'A')
                        {
                            gateway = resultValue.Substring(1);
                        }
                        resultValue = SendReceiveSingleUDP("GDN", networkInterfaceIp, macAddress);
                        var name = string.Empty;
                        if (resultValue.Length > 1 && resultValue.First() == 'A')
                        {
                            name = resultValue.Substring(1);
                        }
                        resultValue = SendReceiveSingleUDP("V", networkInterfaceIp, macAddress);
                        var version = string.Empty;
                        if (resultValue.Length > 3 && resultValue.First() == 'A')
                        {
                            // The version keeps the text between the first two characters and the
                            // last one; a six-character reply yields its characters 2 to 4.
                            version = resultValue.Substring(2, resultValue.Length - 3);
                        }
                        int connTimeoutMins;
                        var connTimeoutMillis = string.Empty;
                        // Devices whose dotted MAC starts with "12.4.0" are asked with "GCTMS",
                        // and the number is stored unconverted. All others are asked with "GCT",
                        // and the number is multiplied by 60000, so "A5" gives "300000".
                        if (macAddress.Length > 11 && macAddress.Substring(0, 6) == "12.4.0")
                        {
                            resultValue = SendReceiveSingleUDP("GCTMS", networkInterfaceIp, macAddress);
                            if (resultValue.Length > 1 && resultValue.First() == 'A' && int.TryParse(resultValue.Substring(1), out connTimeoutMins))
                            {
                                connTimeoutMillis = connTimeoutMins.ToString();
                            }
                        }
                        else
                        {
                            resultValue = SendReceiveSingleUDP("GCT", networkInterfaceIp, macAddress);
                            if (resultValue.Length > 1 && resultValue.First() == 'A' && int.TryParse(resultValue.Substring(1), out connTimeoutMins))
                            {
                                connTimeoutMillis = (connTimeoutMins * 60000).ToString(); // convert to milliseconds
                            }
                        }
                        // The reply to "O" is not checked; the record is built from the values
                        // already read.
                        SendReceiveSingleUDP("O", networkInterfaceIp, macAddress);
                        device = new DiscoveredSpider();
                        device.IPAddress = ipAddress;
                        device.Port = port;
                        device.NetMask = netmask;
                        device.Gateway = gateway;
                        device.MAC = macAddress;
                        device.FormattedMAC = FentevoTibboDiscovery.FormatTibboMAC(macAddress);
                        device.isDhcp = dhcpStatus;
                        device.Name = name;
                        device.Version = version;
                        device.NetTimeout = connTimeoutMillis;
                        device.ConnectedFromIP = networkInterfaceIp;
                        device.ConnectedFromIPisDhcp = networkInterfaceIsDHCP.ToString();
                    }
                    if (device == null)
                    {
                        device = new DiscoveredSpider();
                        device.IPAddress = string.Empty;
                        device.Port = string.Empty;
                        device.NetMask = string.Empty; ;
                        device.Gateway = string.Empty;
                        device.MAC = macAddress;
                        device.FormattedMAC = formattedMAC;
                        device.isDhcp = string.Empty;
                        device.Name = string.Empty;
                        device.Version = string.Empty;
                        device.NetTimeout = string.Empty;
                        device.ConnectedFromIP = networkInterfaceIp;
                        device.ConnectedFromIPisDhcp = string.Empty;
                    }

                }
            }

            return device;
        }

        /// <summary>
        /// Sends a UDP Broadcast Datagram and receives the replies from the devices on the network.
        /// Returns a single reply for unicast messages
        /// </summary>
        /// <param name="command">Command to be sent to TIBBO devices</param>
        /// <param name="remoteMAC">If message is sent to a single device, use this optional parameter to specify the MAC address</param>
        /// <returns></returns>
        static List<string> SendReceiveUDP(string command, string interfaceIP, string remoteMAC = null)
        {
            // Broadcast mode is chosen only by remoteMAC being null or empty. Both modes send to
            // the same endpoint, and only the timing and the reply count differ. An unparsable
            // environment value makes IPAddress.Parse throw. An unparsable interfaceIP skips the
            // socket entirely and returns an empty list.
            var broadcast = string.IsNullOrEmpty(remoteMAC);
            EndPoint ep = new IPEndPoint(IPAddress.Parse(Environment.GetEnvironmentVariable(BroadcastAddressSetting) ?? IPAddress.Broadcast.ToString()), 65535);
            byte[] sendbuf = Encoding.ASCII.GetBytes(command);
            var replies = new List<string>();
            IPAddress sourceIpAddress;
            if (IPAddress.TryParse(interfaceIP, out sourceIpAddress))
            {
                using (Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                {
                    s.DontFragment = true;
                    s.EnableBroadcast = true;
                    s.SendBufferSize = 64 * 1024;
                    s.ReceiveBufferSize = 64 * 1024;

                    // Binding to the interface address with an ephemeral port makes the datagram
                    // leave from that address and brings replies back to this socket.
                    s.Bind(new IPEndPoint(sourceIpAddress, 0));

                    // Broadcast discovery sends the discovery message several times. 
                    // On a congested network some devices may fail to return their info in 2s.
                    // Retries mitigate this without significantly increasing wait time when no new replies are received

                    int firstBeat = broadcast ? 64 : 1; // In milliseconds, first wait for replies, doubled on each further wait
                    // A broadcast is sent up to four times; a unicast is sent once.
                    int attempts = broadcast ? 4 : 1; // Total number of retries including first attempt

                    for (int i = 0; i < attempts; i++)
                    {
                        s.SendTo(sendbuf, ep);

                        // Allow the messages to come back within 2 seconds.
                        int maxWait = 2000;
                        int ms = 0, skip = 0;
                        while (ms < maxWait)
                        {
                            // Waits double each time and are capped by the time left. For a
                            // broadcast they are 64, 128, 256, 512 and 1024 ms, then 16 ms to
                            // reach 2000. For a unicast they are 1, 2, 4 ... 512 ms (1023 ms in
                            // total), then 977 ms.
                            var wait = Math.Min(firstBeat << skip, maxWait - ms);
                            Thread.Sleep(wait);
                            ms += wait;

                            // Retrieve all currently arrived messages
                            while (s.Available > 0)
                            {
                                byte[] buffresult = new byte[255];
                                EndPoint remoteEp = new IPEndPoint(IPAddress.Broadcast, 65535);
                                // Each datagram is read into a 255-byte buffer and trimmed to the
                                // received length before it is compared.
                                var length = s.ReceiveFrom(buffresult, ref remoteEp);
                                Array.Resize(ref buffresult, length);

                                // A datagram equal to the sent bytes is this socket's own
                                // broadcast coming back, and is not counted as a reply.
                                if (buffresult.SequenceEqual(sendbuf) == false)
                                {
                                    if(length > 0) replies.Add(Encoding.ASCII.GetString(buffresult));
                                    // Broadcast example: a reply found at ms = 192 with wait 128
                                    // sets maxWait to 320, so one more 128 ms wait ends the
                                    // window. For a unicast, maxWait = ms ends it at once.
                                    maxWait = broadcast ? Math.Min(maxWait, ms + wait) : ms; // after a reply, broadcast waits one more interval at most, unicast stops waiting
                                }
                            }
                            skip++;
                        }
                        // The count covers every attempt so far, so the loop breaks only while
                        // nothing at all has been received. Once any reply has arrived, a
                        // broadcast runs all four attempts.
                        if (replies.Count == 0)
                        {
                            break; // no responding endpoints so stop retrying
                        }
                    }

                    s.Shutdown(SocketShutdown.Both);
                    s.Close();
                }
            }
            // Duplicates are removed by text, which drops repeats caused by resending; two devices
            // sending identical text also collapse into one entry.
            replies = replies.Distinct().ToList();
            if (!broadcast && replies.Count > 1)
            {
                // A unicast can still collect several datagrams in one drain of the socket, so
                // only the first distinct one is kept.
                replies.RemoveRange(1, replies.Count - 1); // limit response to one from unicast message
            }
            return replies;
        }

        // Sends UDP message. Attempts to receive valid reply up to "repeat" times. 
        static string SendReceiveSingleUDP(string command, string interfaceIP, string remoteMAC, int repeat = 2)
        {
            // Stops after repeat tries or at the first reply starting with 'A'. Otherwise it
            // returns the last non-empty reply it saw, such as "D", or an empty string if nothing
            // answered. With the default of 2, a silent device costs about two full two-second
            // windows per command.
            string receivedText = string.Empty;
            int n = 0;
            while ((n++ < repeat) && (string.IsNullOrEmpty(receivedText) || !(receivedText.First() == 'A')))
            {
                var replies = SendReceiveUDP(command, interfaceIP, remoteMAC);
                if (replies.Count > 0) receivedText = replies.First();
            }
            return receivedText;
        }
    }
}
