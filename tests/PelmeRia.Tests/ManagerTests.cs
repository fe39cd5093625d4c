/*
 * Exercises PelmeRiaManager with no live devices: its idle state around Start and Stop, the exact
 * FentevoException messages of AddController and RemoveController, the log lines of a run, and the
 * ids handed out when AddController gets 0. The assembly attribute turns off parallel test runs,
 * so tests that read the shared log by offset or use the same V9Stand do not overlap.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Fentevo.FentevoLib.Logger;
using PelmeRia;
using PelmeRia.Manager;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PelmeRia.Tests
{
    public class ManagerTests
    {
        [Fact]
        public void EmptyManagerStartsStopsAndStaysIdle()
        {
            var manager = new PelmeRiaManager();
            Assert.True(manager.IsIdle());
            Assert.Empty(manager.GetDeviceStatuses());

            manager.Start();
            Assert.True(manager.IsIdle());
            Assert.Empty(manager.GetDeviceStatuses());

            manager.Stop();
            Assert.True(manager.IsIdle());
        }

        [Fact]
        public void AddControllerOfUnknownTypeThrowsFentevoException()
        {
            var manager = new PelmeRiaManager();
            // V8 is not a type the manager accepts. The message, with its double space after the
            // colon, must match exactly.
            var ex = Assert.Throws<FentevoException>(() => manager.AddController(7, "V8", new FentevoData()));
            Assert.Equal("AddController:  Controller 7 has invalid communication type V8.", ex.Message);
        }

        [Fact]
        public void RemoveControllerNeverAddedThrowsItsMessage()
        {
            var manager = new PelmeRiaManager();
            var ex = Assert.Throws<FentevoException>(() => manager.RemoveController(42));
            Assert.Equal("RemoveController: Controller 42 is not added to JHM.", ex.Message);
        }

        [Fact]
        public void ManagerRunCanBeReadInTheLog()
        {
            string log = MessageLogFactory.LogFile;
            // Only the text the log gains during this test is searched.
            long start = File.Exists(log) ? new FileInfo(log).Length : 0;

            var manager = new PelmeRiaManager();
            manager.Start();
            manager.Stop();

            string written;
            using (var stream = new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                stream.Seek(start, SeekOrigin.Begin);
                written = reader.ReadToEnd();
            }
            Assert.Contains("JHM constructed", written);
            Assert.Contains("JHM Starting...", written);
            Assert.Contains("JHM Stopping...", written);
        }

        [Fact]
        public void GeneratedIdsAreTheLowestFreeFromIntMinValue()
        {
            var manager = new PelmeRiaManager();
            // V7 controllers pointed at this port find nobody listening, yet AddController still
            // returns their ids.
            int port = ClosedLocalPort();

            // A failed add keeps the id it reserved.
            var failed = Assert.Throws<FentevoException>(() => manager.AddController(0, "none", new FentevoData()));
            // Passing 0 asks the manager for an id; the first one it picks is int.MinValue,
            // -2147483648, which the error names.
            Assert.Contains("Controller " + int.MinValue + " ", failed.Message);

            int first = manager.AddController(0, "V7", V7Socket(port, 1));
            int second = manager.AddController(0, "V7", V7Socket(port, 2));
            // With int.MinValue still held, the next picks are -2147483647 and -2147483646.
            Assert.Equal(int.MinValue + 1, first);
            Assert.Equal(int.MinValue + 2, second);

            // A removed controller's id is free again.
            manager.RemoveController(first);
            Assert.False(manager.HasController(first));
            int third = manager.AddController(0, "V7", V7Socket(port, 3));
            // Ids are searched upward from int.MinValue. -2147483648 is still held and -2147483647
            // was freed by the removal, so the third controller gets it back.
            Assert.Equal(first, third);

            manager.RemoveController(second);
            manager.RemoveController(third);
            // With both remaining controllers removed, the manager is idle again.
            Assert.True(manager.IsIdle());
        }

        private static FentevoData V7Socket(int port, int address)
        {
            var data = new FentevoData();
            data.Add("Transport", "Socket");
            data.Add("Host", "127.0.0.1");
            data.Add("Port", port.ToString());
            data.Add("Address", address.ToString());
            return data;
        }

        /// <summary>
        /// Binding to port 0 and stopping at once gives a loopback port number with nothing
        /// listening on it.
        /// </summary>
        private static int ClosedLocalPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
