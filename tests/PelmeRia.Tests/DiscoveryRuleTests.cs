/*
 * Checks discovery rules one at a time: how a module's MAC is formatted, how its timeout is read,
 * which modules are left out, how a line given twice is searched, and how a controller survives
 * XML. The tests sit in the Discovery collection, so they never run beside the other tests that
 * share its UDP port and environment settings.
 */
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Devices;
using FentevoSDKV9;
using PelmeRia.Manager;
using Xunit;

namespace PelmeRia.Tests
{
    [Collection("Discovery")]
    public class DiscoveryRuleTests
    {
        /// <summary>
        /// Each of six dot-separated decimal parts becomes two hex digits, so 0.36.119 gives
        /// 00:24:77 and 255 gives FF. Five or seven parts, a part above 255, or an empty string
        /// give null.
        /// </summary>
        [Theory]
        [InlineData("0.36.119.1.2.3", "00:24:77:01:02:03")]
        [InlineData("255.0.16.1.2.3", "FF:00:10:01:02:03")]
        [InlineData("0.36.119.1.2", null)]
        [InlineData("0.36.119.1.2.300", null)]
        [InlineData("0.36.119.1.2.3.4", null)]
        [InlineData("1.2.3.4.5", null)]
        [InlineData("", null)]
        public void MacIsFormattedOnlyFromSixDecimalBytes(string mac, string formatted)
        {
            Assert.Equal(formatted, FentevoTibboDiscovery.FormatTibboMAC(mac));
        }

        /// <summary>
        /// The module is set to 90000 ms; read in whole minutes that is 1 minute, reported as
        /// 60000, while the other MAC keeps the full 90000.
        /// </summary>
        [Theory]
        [InlineData("0.36.119.1.2.3", "60000")]  // asked in whole minutes
        [InlineData("12.4.0.1.2.3", "90000")]    // asked in milliseconds
        public void TimeoutIsReadInMillisecondsOrWholeMinutesByMac(string mac, string timeout)
        {
            using (DiscoveryCollection.Module(mac, 90000))
            {
                DiscoveredSpider module = FentevoTibboDiscovery.GetNetDeviceListByMac(mac).First();
                Assert.Equal(timeout, module.NetTimeout);
                Assert.Equal("3.51.04 false", module.Version + " " + module.isDhcp);
            }
        }

        [Fact]
        public void ModulesWithoutASixByteMacAreLeftOut()
        {
            // A module with a five-part MAC is found neither in the full list nor by a search for
            // its own MAC.
            using (DiscoveryCollection.Module("0.36.119.1.2"))
            {
                Assert.Empty(FentevoTibboDiscovery.GetAllNetDeviceList());
                Assert.Empty(FentevoTibboDiscovery.GetNetDeviceListByMac("0.36.119.1.2"));
            }
        }

        [Fact]
        public void AModuleThatDoesNotAnswerGivesItsMacWithEmptySettings()
        {
            using (DiscoveryCollection.Module())
            {
                // A MAC no module has still gives an entry: the MAC and its formatted form, with
                // IP, port and version empty.
                DiscoveredSpider other = FentevoTibboDiscovery.GetNetDeviceListByMac("0.36.119.9.9.9").First();
                Assert.Equal("0.36.119.9.9.9 00:24:77:09:09:09 ||", other.MAC + " " + other.FormattedMAC + " " + other.IPAddress + "|" + other.Port + "|" + other.Version);
            }
        }

        [Fact]
        public void FindControllersSearchesALineGivenTwiceOnce()
        {
            SDKV9Devices.Add(SDKV9Devices.LineName("127.0.0.1", 7313), new SDKV9Device(5, "3H4", 9, 8, 3, 1000));
            var manager = new PelmeRiaManager();
            manager.Start();
            try
            {
                // Two identical lines, yet the result holds address 5 once.
                var lines = Enumerable.Range(0, 2).Select(i => new PelmeRiaDiscoveryCommunicationLine { Transport = "Socket", IP = "127.0.0.1", Port = "7313", Protocol = "V9" }).ToList();
                Assert.Equal(new[] { "5" }, manager.FindControllers(lines).Select(c => c.Address));
            }
            finally
            {
                manager.Stop();
            }
        }

        [Fact]
        public void ControllerReadFromXmlKeepsItsParameterElements()
        {
            var serializer = new XmlSerializer(typeof(PelmeRiaDiscoveryController));
            var controller = new PelmeRiaDiscoveryController { Address = "5", Parameters = new FentevoData() };
            controller.Parameters.Add("Host", "127.0.0.1");
            controller.Parameters.Add("Port", "7313");
            var xml = new StringWriter();
            serializer.Serialize(xml, controller);

            // After the round trip through XML, the address and both parameter elements come back.
            var read = (PelmeRiaDiscoveryController)serializer.Deserialize(new StringReader(xml.ToString()));

            Assert.Equal("5 127.0.0.1 7313", read.Address + " " + read.Parameters.Get("Host") + " " + read.Parameters.Get("Port"));
        }
    }
}
