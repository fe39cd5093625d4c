using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Threading;
using Devices;
using FentevoSDKV9;
using FTD2XX_NET;
using PelmeRia.Manager;
using Xunit;

namespace PelmeRia.Tests
{
    /// <summary>
    /// The discovery tests share UDP 127.0.0.1:65535 and the stand-ins' environment settings, so
    /// they run on their own after the other tests. Discovery's UDP commands go to 127.0.0.1.
    /// </summary>
    [CollectionDefinition("Discovery", DisableParallelization = true)]
    public class DiscoveryCollection
    {
        /// <summary>
        /// The default MAC; its 0.36.119 prefix formats as 00:24:77.
        /// </summary>
        public const string Mac = "0.36.119.1.2.3";

        /// <summary>A network module stand-in (in front of 127.0.0.1:10001), with discovery pointed at 127.0.0.1.</summary>
        public static NetworkModule Module(string mac = Mac, int timeoutMs = 300000)
        {
            // Discovery reads the broadcast address from this variable, so it must be set before a
            // search; it stays set after the module stops.
            Environment.SetEnvironmentVariable(FentevoTibboDiscovery.BroadcastAddressSetting, "127.0.0.1");
            // These settings are the values FindCommunicationLinesListsTheNetworkModulesSettings
            // expects, the 300000 ms timeout included; Start returns the module, so callers
            // dispose it with using.
            return new NetworkModule(mac, "127.0.0.1", "10001", "255.0.0.0", "127.0.0.254", false, "Hall", "3.51.04", timeoutMs).Start();
        }
    }

    [Collection("Discovery")]
    public class DiscoveryTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new test class for each test, so each test has its own manager, started
        /// in the constructor and stopped in Dispose.
        /// </summary>
        private readonly PelmeRiaManager manager = new PelmeRiaManager();

        public DiscoveryTests()
        {
            manager.Start();
        }

        public void Dispose()
        {
            manager.Stop();
        }

        [Fact]
        public void FindCommunicationLinesListsTheNetworkModulesSettings()
        {
            List<PelmeRiaDiscoveryCommunicationLine> lines;
            // The module is disposed once the search returns; the lines were read while it
            // answered.
            using (DiscoveryCollection.Module())
                lines = manager.FindCommunicationLines("socket");

            // One line for each of this machine's network interfaces that the module answered through.
            Assert.NotEmpty(lines);
            Assert.All(lines, l => Assert.Equal("Socket|0.36.119.1.2.3|00:24:77:01:02:03|127.0.0.1|10001|255.0.0.0|127.0.0.254|false|Hall|3.51.04|300000",
                string.Join("|", l.Transport, l.MAC, l.FormattedMAC, l.IP, l.Port, l.NetMask, l.Gateway, l.IsDHCP, l.Name, l.Version, l.Timeout)));
            Assert.All(lines, l => Assert.False(System.Net.IPAddress.IsLoopback(System.Net.IPAddress.Parse(l.ConnectedFromIP))));
        }

        [Fact]
        public void FindCommunicationLinesListsUsbReadersAndSerialPorts()
        {
            // Three FTDI chips are set; only JAK00001 and JAT00003 come back as USB lines, and
            // FT00002 is left out.
            Environment.SetEnvironmentVariable(FTDI.DevicesSetting, "JAK00001=10001;FT00002=10002;JAT00003=10003");
            Environment.SetEnvironmentVariable(ManagementObjectSearcher.SerialPortsSetting, "COM3=JAK00004");

            var usb = manager.FindCommunicationLines("usb");
            var serial = manager.FindCommunicationLines("serial");

            Assert.Equal(new[] { "USB JAK00001", "USB JAT00003" }, usb.Select(l => l.Transport + " " + l.UsbSerial));
            // COM3 comes first with its serial; the machine's own ports follow with an empty
            // UsbSerial.
            Assert.Equal(new[] { "COM3=JAK00004" }.Concat(SerialPort.GetPortNames().Select(p => p + "=")),
                serial.Select(l => l.Port + "=" + l.UsbSerial));
            Assert.All(serial, l => Assert.Equal("SerialPort", l.Transport));
            // A transport with no matching branch gives an empty list.
            Assert.Empty(manager.FindCommunicationLines("bluetooth"));
        }

        [Fact]
        public void FindControllersReportsTheControllersOfV9AndV7Lines()
        {
            // A registered V9 controller whose events the caller collects, and the lines to search:
            // RegisH (terminal) and SpiderV9 on one V9 line, a V7 controller on its own line.
            SDKV9Device own = SDKV9Devices.Add(SDKV9Devices.LineName("127.0.0.1", 7310), new SDKV9Device(1, "3H4", 9, 8, 3, 1000));
            SDKV9Devices.Add(SDKV9Devices.LineName("127.0.0.1", 7311), new SDKV9Device(1, "3H4", 9, 8, 3, 1000));
            SDKV9Devices.Add(SDKV9Devices.LineName("127.0.0.1", 7311), new SDKV9Device(2, "4N4", 9, 5, 1, 500));
            int id = manager.AddController(0, "V9", V9Stand.Parameters("127.0.0.1", 7310, 1));
            var events = new List<FentevoEvent>();
            // Each batch is collected under a lock, since it arrives on the manager's side, and
            // confirmed as saved for the controller id.
            manager.OnGetEvents = e => { lock (events) events.AddRange(e); manager.ControlerEventsSaved(id); };
            manager.StartGetEvents();
            var progress = new List<int>();
            int eventsDuringSearch = -1;
            using (V7Device v7 = new V7Device(0, 3, "REG7", "7.2.5").Start())
            {
                v7.Write(0x2801F, new byte[] { 8 }); // memory capacity in its application area
                // In the expected list V9 controllers come first, since false sorts before true,
                // then go by address; models lose their trailing NULs, V9 entries have an empty
                // memory capacity and the V7 entry an empty mode.
                var lines = new List<PelmeRiaDiscoveryCommunicationLine>
                {
                    new PelmeRiaDiscoveryCommunicationLine { Transport = "Socket", IP = "127.0.0.1", Port = "7311", Protocol = "V9" },
                    new PelmeRiaDiscoveryCommunicationLine { Transport = "Socket", IP = "127.0.0.1", Port = v7.Port.ToString(), Protocol = "V7" },
                };
                // At its first call the progress callback presents card 1001 on the registered
                // controller; then each call records the progress value and how many events had
                // arrived by then.
                List<PelmeRiaDiscoveryController> found = manager.FindControllers(lines, p =>
                {
                    lock (progress)
                    {
                        if (progress.Count == 0) own.PresentCard(1, 1001);
                        progress.Add(p.Progress);
                        lock (events) eventsDuringSearch = events.Count; // the last call comes before events are switched on
                    }
                });

                // The V9 definitions hold no memory capacity, the V7 controller no device type.
                Assert.Equal(new[] { "V9 1 3H4 Regis_H 9.8.3 OnlineController ", "V9 2 4N4 SpiderV9 9.5.1 OnlineController ", "V7 3 REG7 Regis_NT 7.2.5  8" },
                    found.OrderBy(c => c.CommLine.Protocol == "V7").ThenBy(c => c.Address).Select(c => string.Join(" ", c.CommLine.Protocol, c.Address, c.Model.TrimEnd('\0'), c.Type, c.Version, c.Mode, c.MemoryCapacity)));
            }
            // The last progress report is 100.
            Assert.Equal(100, progress.Last());
            // No events reached OnGetEvents during the search, though the card was presented at
            // its start.
            Assert.Equal(0, eventsDuringSearch);
            // After the search, the event for card 1001 arrives within five seconds.
            Assert.True(SpinWait.SpinUntil(() => { lock (events) return events.Any(e => e.UserToken == "1001"); }, 5000));
            // Event collection is stopped before Dispose stops the manager.
            manager.StopGetEvents();
        }

        [Fact]
        public void SearchOnlyTerminalsLeavesOtherControllersOut()
        {
            SDKV9Devices.Add(SDKV9Devices.LineName("127.0.0.1", 7312), new SDKV9Device(1, "3H4", 9, 8, 3, 1000));
            SDKV9Devices.Add(SDKV9Devices.LineName("127.0.0.1", 7312), new SDKV9Device(2, "4N4", 9, 5, 1, 500));
            var line = new PelmeRiaDiscoveryCommunicationLine { Transport = "Socket", IP = "127.0.0.1", Port = "7312", Protocol = "V9" };

            // The third argument limits the search to terminals.
            Assert.Equal(new[] { "1 3H4" }, manager.FindControllers(line, null, true).Select(c => c.Address + " " + c.Model.TrimEnd('\0')));
        }

        [Fact]
        public void NetworkModuleSettingsChangeByMac()
        {
            using (NetworkModule module = DiscoveryCollection.Module())
            {
                // Every change below is sent through the interface address the module answered on.
                string from = FentevoTibboDiscovery.GetAllNetDeviceList().First().ConnectedFromIP;
                string mac = DiscoveryCollection.Mac;

                // The timeout is given in minutes: 2 is read back as 120000 ms.
                Assert.True(FentevoTibboDiscovery.changeSettingsOfTibboDeviceByMac(mac, "127.0.0.2", "10005", "255.255.0.0", "127.0.0.1", "2", false, from));
                DiscoveredSpider changed = FentevoTibboDiscovery.GetNetDeviceList(from).Single();
                Assert.Equal("127.0.0.2 10005 255.255.0.0 127.0.0.1 120000 false", string.Join(" ", changed.IPAddress, changed.Port, changed.NetMask, changed.Gateway, changed.NetTimeout, changed.isDhcp));

                Assert.True(FentevoTibboDiscovery.changeIpOfTibboDeviceByMac(mac, "127.0.0.3", from));
                Assert.True(FentevoTibboDiscovery.changeNetmaskOfTibboDeviceByMac(mac, "255.255.255.0", from));
                Assert.True(FentevoTibboDiscovery.changeGatewayOfTibboDeviceByMac(mac, "127.0.0.4", from));
                Assert.True(FentevoTibboDiscovery.changePortOfTibboDeviceByMac(mac, "10006", from));
                // 7 minutes, read back below as 420000 ms.
                Assert.True(FentevoTibboDiscovery.changeTimeoutOfTibboDeviceByMac(mac, "7", from));
                Assert.True(FentevoTibboDiscovery.resetTibboDeviceByMac(mac, from));
                // By this point the module counts two restarts, and the DHCP change adds a third.
                Assert.Equal(2, module.Restarts);
                string newIp = null;
                Assert.True(FentevoTibboDiscovery.changeIpOfTibboDeviceToDHCPByMac(mac, from, ref newIp));
                Assert.Equal(3, module.Restarts);
                Assert.Equal("127.0.0.3", newIp);

                string ip = null;
                Assert.True(FentevoTibboDiscovery.getIpOfTibboDeviceByMac(mac, from, ref ip));
                Assert.Equal("127.0.0.3", ip);
                DiscoveredSpider read = FentevoTibboDiscovery.GetNetDeviceListByMac(mac).Single(d => d.ConnectedFromIP == from);
                // Every change above is read back, with DHCP now on.
                Assert.Equal("127.0.0.3 10006 255.255.255.0 127.0.0.4 420000 true", string.Join(" ", read.IPAddress, read.Port, read.NetMask, read.Gateway, read.NetTimeout, read.isDhcp));

                // A port the module refuses fails the change, though the other settings are taken.
                Assert.False(FentevoTibboDiscovery.changeSettingsOfTibboDeviceByMac(mac, "127.0.0.3", "70000", "255.255.255.0", "127.0.0.4", "7", false, from));
                // 70000 is above the 16-bit port range, so the port stays 10006.
                Assert.Equal("10006", FentevoTibboDiscovery.GetNetDeviceListByMac(mac).Single(d => d.ConnectedFromIP == from).Port);
            }
        }
    }
}
