/*
 * Plain record of one discovered device: its network settings, name and version, and where it was
 * reached from, with every field held as a string.
 */
using System;

namespace PelmeRia.Manager
{
    public class DiscoveredSpider
    {
        public string MAC;
        public string FormattedMAC;
        public string IPAddress;
        public string Port;
        public string NetMask;
        public string Gateway;
        public string Name;
        public string Version;
        public string NetTimeout;
        public string isDhcp;
        public string ConnectedFromIP;
        public string ConnectedFromIPisDhcp;
    }
}
