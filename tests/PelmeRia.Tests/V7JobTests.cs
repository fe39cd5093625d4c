using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Devices;
using FTD2XX_NET;
using PelmeRia;
using PelmeRia.Manager;
using Xunit;

namespace PelmeRia.Tests
{
    /// <summary>Each job queued through a started manager on the V7 controller stand-in (REG7 7.2.5, address 1).</summary>
    public class V7JobTests : IDisposable
    {
        private const int SETTINGS = 0x20000, USERS = 0x80000;
        /// <summary>
        /// Address 1 is the one Line uses by default; Start returns the device, so the field is set
        /// in one expression.
        /// </summary>
        private readonly V7Device device = new V7Device(0, 1, "REG7", "7.2.5").Start();
        private readonly PelmeRiaManager manager = new PelmeRiaManager();

        public V7JobTests()
        {
            manager.Start();
        }

        public void Dispose()
        {
            manager.Stop();
            device.Dispose();
        }

        private FentevoData Line(string transport, int address = 1)
        {
            var data = new FentevoData();
            data.Add("Transport", transport);
            data.Add("Address", address.ToString());
            data.Add("ComCommunicationTimeout", "300");
            if (transport == "USB")
            {
                Environment.SetEnvironmentVariable(FTDI.DevicesSetting, "JAK" + device.Port + "=" + device.Port);
                data.Add("USBSerialNumber", "JAK" + device.Port);
            }
            else
            {
                data.Add("Host", "127.0.0.1");
                data.Add("Port", device.Port.ToString());
            }
            return data;
        }

        /// <summary>
        /// Queues the job on controller id and waits for it to finish. Only acceptance and
        /// completion are asserted, not the status, so callers can check for STATUS_ERROR as well
        /// as STATUS_OK.
        /// </summary>
        private T Run<T>(int id, T operation) where T : FentevoOperationBase
        {
            Assert.True(manager.AddOperation(id, operation));
            Assert.True(operation.Wait(60000));
            return operation;
        }

        /// <summary>
        /// Reads the settings through a GetSettings job and fails the test unless the job
        /// succeeded.
        /// </summary>
        private FentevoData Settings(int id)
        {
            var op = Run(id, new FentevoOperationGetSettings());
            Assert.Equal(FentevoOperationBase.STATUS_OK, op.Status);
            return op.Settings;
        }

        /// <summary>
        /// Same as Settings, but for the application settings, where the reset counter, clock and
        /// present counter are read back.
        /// </summary>
        private FentevoData ApplicationSettings(int id)
        {
            var op = Run(id, new FentevoOperationGetApplicationSettings());
            Assert.Equal(FentevoOperationBase.STATUS_OK, op.Status);
            return op.Settings;
        }

        /// <summary>
        /// Builds one 11-byte user record: the card number as three bytes with the high byte first,
        /// then the group and seven zero bytes. For example, 1001 = 0x0003E9 gives 00 03 E9, and
        /// 70000 = 0x011170 gives 01 11 70.
        /// </summary>
        private static byte[] User(uint card, byte group)
        {
            return new byte[] { (byte)(card >> 16), (byte)(card >> 8), (byte)card, group, 0, 0, 0, 0, 0, 0, 0 };
        }

        [Theory]
        [InlineData("Socket")]
        [InlineData("USB")]
        public void GetSettingsReadsModelAndVersion(string transport)
        {
            // Runs once per transport, so the same read is checked over Socket and over USB.
            int id = manager.AddController(0, "V7", Line(transport));
            FentevoData settings = Settings(id);

            Assert.Equal("REG7", settings.Get("Model"));
            // The version comes back split across three settings and is joined here to compare
            // with 7.2.5.
            Assert.Equal("7.2.5", settings.Get("VersionMajor") + "." + settings.Get("VersionMinor") + "." + settings.Get("BuildVersion"));
            Assert.Equal("1", settings.Get("Address"));
            // CardLng 11 matches the 11-byte records built by User and read at USERS + 11.
            Assert.Equal("11", settings.Get("CardLng"));
        }

        [Fact]
        public void UpdateSettingsWritesTheSettingsTable()
        {
            int id = manager.AddController(0, "V7", Line("Socket"));
            var data = new FentevoData();
            data.Add("TimeOpenFor", "2.5");
            data.Add("EnableUnicode", "true");
            data.Add("PathAfterReader", "true");
            data.Add("TimeKeyManagerOpenFor", "3");
            // The settings are given in user form and read back in the controller's form. Both
            // times read back as 20 times the given number (2.5 → 50, 3 → 60), EnableUnicode true
            // as 254, and PathAfterReader true as 1.
            Assert.Equal(FentevoOperationBase.STATUS_OK, Run(id, new FentevoOperationUpdateSettings(data, false)).Status);

            FentevoData settings = Settings(id);
            Assert.Equal("50", settings.Get("TimeOpenFor"));
            Assert.Equal("254", settings.Get("EnableUnicode"));
            Assert.Equal("1", settings.Get("PathAfterReader"));
            Assert.Equal("60", settings.Get("TimeKeyManagerOpenFor"));
            // Baud is not part of the update data and is still expected to read 17.
            Assert.Equal("17", settings.Get("Baud"));
        }

        [Fact]
        public void UpdateNetSettingsIsReadBack()
        {
            int id = manager.AddController(0, "V7", Line("Socket"));
            var data = new FentevoData();
            data.Add("IPV4Address", "127.0.0.9");
            data.Add("IPV4NetPort", "10009");
            data.Add("IPV4NetEnable", "true");
            Assert.Equal(FentevoOperationBase.STATUS_OK, Run(id, new FentevoOperationUpdateNetSettings(data)).Status);

            // Read back through GetNetSettings, the three values must match the strings that were
            // written.
            var read = Run(id, new FentevoOperationGetNetSettings());
            Assert.Equal("127.0.0.9", read.Settings.Get("IPV4Address"));
            Assert.Equal("10009", read.Settings.Get("IPV4NetPort"));
            Assert.Equal("true", read.Settings.Get("IPV4NetEnable"));
        }

        [Fact]
        public void ChangeAddressMovesTheController()
        {
            int id = manager.AddController(0, "V7", Line("Socket"));
            Assert.Equal(FentevoOperationBase.STATUS_OK, Run(id, new FentevoOperationChangeAddress(9)).Status);

            Assert.Equal(9, device.Address);
            Assert.Equal("9", Settings(id).Get("Address"));
        }

        [Fact]
        public void ResetRestartsTheController()
        {
            int id = manager.AddController(0, "V7", Line("Socket"));
            Assert.Equal(FentevoOperationBase.STATUS_OK, Run(id, new FentevoOperationReset()).Status);

            Assert.Equal("1", ApplicationSettings(id).Get("ResetCounter"));
        }

        [Fact]
        public void SetTimeSetsTheControllerClock()
        {
            int id = manager.AddController(0, "V7", Line("Socket"));
            // The date uses the current year. The read-back may be up to 10 seconds later than the
            // time set, because the clock keeps running between the two jobs.
            var time = new DateTime(DateTime.Now.Year, 3, 4, 5, 6, 7);
            Assert.Equal(FentevoOperationBase.STATUS_OK, Run(id, new FentevoOperationSetTime(time)).Status);

            DateTime read = DateTime.Parse(ApplicationSettings(id).Get("Time"));
            Assert.InRange(read, time, time.AddSeconds(10));
        }

        [Fact]
        public void SetDataSendsUsersIntervalsAndHolidays()
        {
            int id = manager.AddController(0, "V7", Line("Socket"));
            // Interval 4 is the id each user's PelmeRiaUserTimeInterval names and the first
            // element of the dictionary key.
            var interval = new PelmeRiaTimeInterval { Id = 4, From = DateTime.Today.AddHours(8), To = DateTime.Today.AddHours(16), Monday = true, Friday = true };
            var intervals = new Dictionary<Tuple<int, int, int, int, int>, PelmeRiaTimeInterval> { { Tuple.Create(4, 1, 0, 0, 0), interval } };
            var users = new List<PelmeRiaUser>();
            // Card 70000 is listed before 1001.
            foreach (string card in new[] { "70000", "1001" })
            {
                var user = new PelmeRiaUser { CardID = card, Name = "U" + card };
                user.Intervals.Add(new PelmeRiaUserTimeInterval(4, 1, 1, 0, 0, 0, 0, 0, 0, false));
                users.Add(user);
            }
            var holidays = new List<PelmeRiaHoliday> { new PelmeRiaHoliday(new DateTime(2025, 3, 14)) };
            // No automatic functions at all.
            var op = new FentevoOperationSetData(1, users, new List<PelmeRiaOfflineCommand>(), intervals, null,
                holidays, new List<PelmeRiaMacro>(), new List<PelmeRiaEventMacro>(), new List<string>());
            Assert.Equal(FentevoOperationBase.STATUS_OK, Run(id, op).Status);

            // Users by card (24 bits), group 1; one interval slot; 08:00-16:00 Monday and Friday; 14 March 2025.
            Assert.Equal(new byte[] { 0x00, 0x03, 0xE9, 1 }, device.Read(USERS, 4));
            // Card 1001 fills the first record and 70000 the second, although 70000 was listed
            // first, so users are laid out by ascending card number.
            Assert.Equal(new byte[] { 0x01, 0x11, 0x70, 1 }, device.Read(USERS + 11, 4));
            // FF FF FF, where a third card would start, follows the last of the two users.
            Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFF }, device.Read(USERS + 22, 3));
            Assert.Equal(1, device.Read(SETTINGS + 0x0D, 1)[0]);
            Assert.Equal(new byte[] { 1, 0, 1, 1, 0, 1, 1 }, device.Read(0x14000, 7));
            // The interval's times appear as 0x01E0 = 480 and 0x03C0 = 960, which are 8 × 60 and
            // 16 × 60 minutes.
            Assert.Equal(new byte[] { 0x01, 0xE0, 0x03, 0xC0, 0, 0x88 }, device.Read(0x10008, 6));
            Assert.Equal(new byte[] { 0x32, 0x6E }, device.Read(0x1C000, 2));
        }

        [Fact]
        public void WriteDataWritesTheMemoryAndAWriteThatIsNotAnsweredFailsTheJob()
        {
            int id = manager.AddController(0, "V7", Line("Socket"));
            // 300 bytes is more than one 128-byte packet, so the write spans several packets.
            byte[] data = Enumerable.Range(0, 300).Select(i => (byte)i).ToArray();
            Assert.Equal(FentevoOperationBase.STATUS_OK, Run(id, new FentevoOperationWriteData(data, 0x40000)).Status);
            Assert.Equal(data, device.Read(0x40000, data.Length));

            // A second controller on the same line at address 2 gets no answers, so the same write
            // ends in STATUS_ERROR.
            int silent = manager.AddController(0, "V7", Line("Socket", 2));
            Assert.Equal(FentevoOperationBase.STATUS_ERROR, Run(silent, new FentevoOperationWriteData(data, 0x40000)).Status);
        }

        [Fact]
        public void FirmwareUploadIsWrittenAndFailsWhenTheControllerStopsAnsweringHalfway()
        {
            int id = manager.AddController(0, "V7", Line("Socket"));
            // A 64 KiB image whose bytes repeat every 251, so a byte at a given offset differs
            // from its low address byte.
            byte[] firmware = Enumerable.Range(0, 0x10000).Select(i => (byte)(i % 251)).ToArray();
            byte[] small = firmware.Take(300).ToArray();
            // A 300-byte image is uploaded first and found at 0x70000, the area in which the large
            // upload is then watched.
            Assert.Equal(FentevoOperationBase.STATUS_OK, Run(id, new FentevoOperationUploadFirmware(small)).Status);
            Assert.Equal(small, device.Read(0x70000, small.Length));

            var upload = new FentevoOperationUploadFirmware(firmware);
            Assert.True(manager.AddOperation(id, upload));
            // Once the fifth packet is in, the controller moves to address 9 and no longer answers address 1.
            Assert.True(SpinWait.SpinUntil(() => device.Read(0x70200, 1)[0] == firmware[0x200], 10000));
            device.Write(SETTINGS + 8, new byte[] { 9 });
            Assert.True(upload.Wait(60000));
            Assert.Equal(FentevoOperationBase.STATUS_ERROR, upload.Status);
        }

        [Fact]
        public void FindCardLocatesTheUsersToChange()
        {
            int id = manager.AddController(0, "V7", Line("Socket"));
            // Records for 1001 (group 1) and 70000 (group 2) are written directly, so the jobs
            // must find the cards in the table rather than rely on data they sent.
            device.Write(USERS, User(1001, 1).Concat(User(70000, 2)).ToArray());

            // Each change lands in the record of its card. For 1001 in record 0 it starts at USERS
            // + 4; for 70000 in record 1 it sits at offset 4 of that record, USERS + 15.
            var valid = Run(id, new FentevoOperationSetCardValidDate("1001", new DateTime(2025, 3, 14)));
            var direction = Run(id, new FentevoOperationSetGlobalAntiPassBackDirection(new List<string> { "70000" }, 2));
            // Card 5 is in no record, so the job fails with the message checked below.
            var missing = Run(id, new FentevoOperationSetCardValidDate("5", new DateTime(2025, 3, 14)));

            // 14 March 2025 packed 0x326E with date validation on; anti-passback status 2.
            Assert.Equal(FentevoOperationBase.STATUS_OK, valid.Status);
            Assert.Equal(new byte[] { 0x80, 0, 0, 0x32, 0x6E }, device.Read(USERS + 4, 5));
            Assert.Equal(FentevoOperationBase.STATUS_OK, direction.Status);
            Assert.Equal(2, device.Read(USERS + 15, 1)[0]);
            Assert.Equal(FentevoOperationBase.STATUS_ERROR, missing.Status);
            Assert.Contains("Card 5 not found on controller.", missing.Message);
        }

        [Theory]
        [InlineData(false, "Hello", "Door 1")]
        [InlineData(true, "Čas", "Žiga")]
        public void DisplayTextIsShown(bool unicode, string first, string second)
        {
            FentevoData line = Line("Socket");
            line.Add("EnableUnicode", unicode ? "true" : "false");
            device.Write(SETTINGS + 0x5C, new byte[] { (byte)(unicode ? 254 : 255) });
            int id = manager.AddController(0, "V7", line);
            var text = new FentevoDisplayText(new FentevoDisplayGrid(20, 2));
            text.AddLine(first);
            text.AddLine(second);
            Assert.Equal(FentevoOperationBase.STATUS_OK, Run(id, new FentevoOperationDisplayText(text)).Status);

            Assert.Equal(first + "\r" + second, device.DisplayText);
        }

        [Fact]
        public void ExecuteFunctionUnlocksTheDoorSeenInDeviceStatuses()
        {
            int id = manager.AddController(0, "V7", Line("Socket"));
            var function = new FentevoData();
            function.Add("Reader", "1");
            function.Add("Function", "2");
            // Asks for function 2 on reader 1.
            Assert.Equal(FentevoOperationBase.STATUS_OK, Run(id, new FentevoOperationExecuteFunction(function)).Status);
            FentevoEvent[] events = Run(id, new FentevoOperationGetEvents()).Events;

            // The controller's own event (function 2 on reader 1), then the library's software event (104, manual unlock).
            Assert.Equal(new[] { 2, 104 }, events.Select(e => e.EventId));
            Assert.All(events, e => Assert.Equal(1, e.Reader));
            // The single controller's status must be OK, with door 1 opened by the function and
            // door 2 still closed. PacketNumOK must be above zero after the two jobs.
            FentevoDeviceStatus status = manager.GetDeviceStatuses().Single();
            Assert.Equal(FentevoDeviceStatus.Statuses.OK, status.Status);
            Assert.Equal(PelmeRiaDoorStatus.OPENED, status.Door1Status);
            Assert.Equal(PelmeRiaDoorStatus.CLOSED, status.Door2Status);
            Assert.True(status.PacketNumOK > 0);
        }

        [Fact]
        public void SetPresentCounterIsReadBack()
        {
            int id = manager.AddController(0, "V7", Line("Socket"));
            Assert.Equal(FentevoOperationBase.STATUS_OK, Run(id, new FentevoOperationSetPresentCounter(300)).Status);

            Assert.Equal("300", ApplicationSettings(id).Get("PresentCounter"));
        }

        [Fact]
        public void PresentedCardsComeInThroughOnGetEvents()
        {
            int id = manager.AddController(0, "V7", Line("Socket"));
            // Only card 1001 is in the table, in group 1; card 123456 is unknown.
            device.Write(USERS, User(1001, 1));
            var received = new ConcurrentQueue<FentevoEvent>();
            manager.OnGetEvents = events => { foreach (var e in events) received.Enqueue(e); };
            manager.StartGetEvents();

            // The unknown card is presented on reader 2, then the known card on reader 1.
            device.PresentCard(2, 123456);
            device.PresentCard(1, 1001);
            // Waits up to 100 × 50 ms for both events. The further 500 ms lets any extra event
            // arrive, so that it would fail the exact comparison below.
            for (int i = 0; i < 100 && received.Count < 2; i++) Thread.Sleep(50);
            Thread.Sleep(500);

            // The events keep the order in which the cards were presented: the unknown card comes
            // in as event 16, the known one as event 3.
            Assert.Equal(new[] { "123456/2/16", "1001/1/3" }, received.Select(e => e.UserToken + "/" + e.Reader + "/" + e.EventId));
            Assert.All(received, e => Assert.Equal(id, e.ControllerId));
            // Event times must fall within the last 10 seconds.
            Assert.All(received, e => Assert.InRange(e.Time, DateTime.Now.AddSeconds(-10), DateTime.Now));
        }

        [Fact]
        public void FindControllersFindsTheControllerAtItsAddressOverSocketAndUsb()
        {
            device.Write(SETTINGS + 8, new byte[] { 7 });
            Environment.SetEnvironmentVariable(FTDI.DevicesSetting, "JAK" + device.Port + "=" + device.Port);
            var lines = new List<PelmeRiaDiscoveryCommunicationLine>
            {
                new PelmeRiaDiscoveryCommunicationLine { Transport = "Socket", IP = "127.0.0.1", Port = device.Port.ToString(), Protocol = "V7" },
                new PelmeRiaDiscoveryCommunicationLine { Transport = "USB", UsbSerial = "JAK" + device.Port, Protocol = "V7" },
            };

            List<PelmeRiaDiscoveryController> found = manager.FindControllers(lines);

            // Sorted so the check does not depend on which line is searched first.
            Assert.Equal(new[] { "Socket", "USB" }, found.Select(c => c.CommLine.Transport).OrderBy(t => t));
            Assert.All(found, c => Assert.Equal("7/REG7/7.2.5", c.Address + "/" + c.Model + "/" + c.Version));
        }

        [Theory]
        [InlineData("Socket")]
        [InlineData("USB")]
        public void ControllerThatDoesNotAnswerTimesOutAndFails(string transport)
        {
            // Address 2 goes unanswered on either transport. The job ends in STATUS_ERROR with a
            // message starting with the exception name, and the controller's status turns to
            // ERROR.
            int id = manager.AddController(0, "V7", Line(transport, 2));
            var op = Run(id, new FentevoOperationGetSettings());

            Assert.Equal(FentevoOperationBase.STATUS_ERROR, op.Status);
            Assert.StartsWith("TimeoutException", op.Message);
            Assert.Equal(FentevoDeviceStatus.Statuses.ERROR, manager.GetDeviceStatuses().Single().Status);
        }
    }
}
