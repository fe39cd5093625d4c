/*
 * Drives ZK terminals through a real manager that is started for each test instance, with
 * terminals registered by host and port. A test registers a terminal, adds a ZKProSDK controller
 * pointing at that port through Add and runs operations through Run. It then inspects the
 * terminal's users, time slots, templates, clock or log. Helpers build users, intervals and the
 * dictionary that SetData expects, keyed by five fields of each interval. Every controller added
 * is recorded so that Dispose can remove whichever ones a test has not removed itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using PelmeRia.Controllers.ZK;
using PelmeRia.Manager;
using Xunit;
using zkemkeeper;

namespace PelmeRia.Tests
{
    /// <summary>
    /// ZK terminals through a started manager, on terminals simulated by the zkemkeeper stand-in.
    /// Each test uses its own port: the stand-in's registry holds terminals by host and port.
    /// </summary>
    public class ZkTests : IDisposable
    {
        private const string Host = "127.0.0.1";
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own manager, started
        /// in the constructor.
        /// </summary>
        private readonly PelmeRiaManager manager = new PelmeRiaManager();
        private readonly List<int> added = new List<int>();

        public ZkTests()
        {
            manager.Start();
        }

        public void Dispose()
        {
            // Filtered through HasController because some tests, such as
            // AddConnectsAndRemoveDisconnects, remove their controller themselves.
            foreach (int id in added.Where(manager.HasController)) manager.RemoveController(id);
        }

        /// <summary>
        /// Adds a controller with socket transport at address 1 and type CONTROLLER_40_ZKPRO, then
        /// looks it up again and casts it; a controller of any other class would throw
        /// InvalidCastException here.
        /// </summary>
        private ZKProSDK Add(int id, int port)
        {
            var parameters = new FentevoData();
            parameters.Add("Transport", "Socket");
            parameters.Add("Host", Host);
            parameters.Add("Port", port.ToString());
            parameters.Add("Address", "1");
            parameters.Add("ControllerType", "CONTROLLER_40_ZKPRO");
            // Records the id returned by AddController so that Dispose can remove it.
            added.Add(manager.AddController(id, "ZKProSDK", parameters));
            return (ZKProSDK)manager.GetController(id);
        }

        /// <summary>
        /// Fails the test if the operation is not queued, does not finish within 10 seconds, or
        /// ends in any status but OK. It returns the same operation so its results can be read.
        /// </summary>
        private T Run<T>(int id, T operation) where T : FentevoOperationBase
        {
            Assert.True(manager.AddOperation(id, operation));
            Assert.True(operation.Wait(10000));
            Assert.Equal(FentevoOperationBase.STATUS_OK, operation.Status);
            return operation;
        }

        /// <summary>
        /// Every interval gets Function 1. weekdays covers Monday to Friday, and weekend covers
        /// Saturday and Sunday.
        /// </summary>
        private static PelmeRiaTimeInterval Interval(int id, int fromHour, int fromMinute, int toHour, int toMinute, bool weekdays, bool weekend)
        {
            return new PelmeRiaTimeInterval
            {
                Id = id, Function = 1,
                From = new DateTime(2024, 1, 1, fromHour, fromMinute, 0), To = new DateTime(2024, 1, 1, toHour, toMinute, 0),
                Monday = weekdays, Tuesday = weekdays, Wednesday = weekdays, Thursday = weekdays, Friday = weekdays,
                Saturday = weekend, Sunday = weekend
            };
        }

        /// <summary>
        /// ToDictionary throws ArgumentException if two intervals share all five key fields.
        /// </summary>
        private static Dictionary<Tuple<int, int, int, int, int>, PelmeRiaTimeInterval> Intervals(params PelmeRiaTimeInterval[] intervals)
        {
            return intervals.ToDictionary(i => Tuple.Create(i.Id, i.Function, i.AlternativeFunction, i.IntervalFunction, i.OutputsOverride));
        }

        /// <summary>
        /// Id is the reference id plus 100, so the asserts can tell that the terminal keys users by
        /// reference id. Each interval number becomes a user interval with the same fixed
        /// arguments.
        /// </summary>
        private static PelmeRiaUser User(int referenceId, string name, string card, params int[] intervals)
        {
            var user = new PelmeRiaUser { Id = 100 + referenceId, ReferenceId = referenceId, Name = name, CardID = card };
            foreach (int interval in intervals) user.Intervals.Add(new PelmeRiaUserTimeInterval(interval, 1, 1, 0, 0, 0, 0, 0, 0, false));
            return user;
        }

        private void SetData(int id, List<PelmeRiaUser> users, Dictionary<Tuple<int, int, int, int, int>, PelmeRiaTimeInterval> intervals)
        {
            // Only users and intervals are passed; all the other collections are null.
            Run(id, new FentevoOperationSetData(1, users, null, intervals, null, null, null, null, null));
        }

        /// <summary>
        /// Returns the log text written after byte offset start. FileShare.ReadWrite lets the file
        /// be opened while the logger still holds it for writing.
        /// </summary>
        private static string LogSince(long start)
        {
            using (var stream = new FileStream(MessageLogFactory.LogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                stream.Seek(start, SeekOrigin.Begin);
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public void AddConnectsAndRemoveDisconnects()
        {
            ZKTerminal terminal = ZKTerminal.Register(Host, 14370);
            ZKProSDK zk = Add(801, 14370);

            Assert.True(zk.GetControllerObjectState().isConnected);
            Assert.Equal(1, terminal.Connections);
            // Connecting restores the clock display and leaves the terminal identifying.
            Assert.True(terminal.ClockShown);
            Assert.Equal(-1, terminal.EnrollUser);

            manager.RemoveController(801);
            Assert.False(manager.HasController(801));
            Assert.Equal(0, terminal.Connections);
        }

        [Fact]
        public void RefusedConnectionIsLoggedAndLeavesTheControllerUnconnected()
        {
            // Unregistered so that nothing answers on this port.
            ZKTerminal.Unregister(Host, 14371);
            // Takes the log length before the add, or 0 when no log exists yet, so LogSince
            // returns only what this test logs.
            long start = File.Exists(MessageLogFactory.LogFile) ? new FileInfo(MessageLogFactory.LogFile).Length : 0;

            ZKProSDK zk = Add(802, 14371);

            Assert.False(zk.GetControllerObjectState().isConnected);
            Assert.Contains("Device: c802 Connection failed with error:" + CZKEMClass.ErrorNoTerminal, LogSince(start));
            // Check answers -2 when the terminal cannot be reached.
            Assert.Equal(-2, zk.Check(1));
        }

        [Fact]
        public void SettingsAndDeviceInfoAreRead()
        {
            ZKTerminal terminal = ZKTerminal.Register(Host, 14372);
            terminal.MachineNumber = 3;
            terminal.SerialNumber = "SN-14372";
            ZKProSDK zk = Add(803, 14372);

            // The ZK controller keeps no settings of its own: the operation reads an empty set.
            Assert.Empty(Run(803, new FentevoOperationGetSettings()).Settings);
            // Check(1) returns the machine number set on the terminal.
            Assert.Equal(3, zk.Check(1));
            Assert.Equal("SN-14372", zk.GetMachineSerial());
            Assert.Equal(terminal.FirmwareVersion, zk.GetFirmwareVersion());
            Assert.NotEmpty(zk.GetSdkVersion());
        }

        [Fact]
        public void SetTimeSetsTheTerminalClock()
        {
            ZKTerminal terminal = ZKTerminal.Register(Host, 14373);
            Add(804, 14373);
            var time = new DateTime(2031, 3, 4, 5, 6, 7);

            Run(804, new FentevoOperationSetTime(time));

            // The 0 to 5 second window allows for time passing between setting the clock and
            // reading it back.
            Assert.InRange((terminal.Now - time).TotalSeconds, 0, 5);
        }

        [Fact]
        public void SetDataSendsUsersWithCardsPinsAndTimeZones()
        {
            ZKTerminal terminal = ZKTerminal.Register(Host, 14374);
            Add(805, 14374);
            // User 99 exists before SetData, which shows that existing entries are removed.
            terminal.Users[99] = new ZKTerminal.User { Name = "old" };
            PelmeRiaUser ana = User(5, "Ana", "1234567", 10);
            ana.PIN = "4321";
            ana.Master = true;
            PelmeRiaUser noIntervals = User(7, "Cene", "777");
            PelmeRiaUser protocol = User(8, "Dora", "888", 10);
            protocol.IDType = UserIDType.PROTO;

            SetData(805, new List<PelmeRiaUser> { ana, noIntervals, protocol }, Intervals(Interval(10, 8, 0, 16, 30, true, false)));

            // The user table is replaced: users without intervals and protocol cards are not sent.
            Assert.Equal(new[] { 5 }, terminal.Users.Keys.ToArray());
            ZKTerminal.User sent = terminal.Users[5];
            Assert.Equal("Ana", sent.Name);
            Assert.Equal("4321", sent.Password);
            // Master gives privilege 2. TimeZones "1:0:0:0" points the first position at slot 1,
            // the slot holding interval 10.
            Assert.Equal(2, sent.Privilege);
            Assert.True(sent.Enabled);
            Assert.Equal("1234567", sent.Card);
            Assert.Equal("1:0:0:0", sent.TimeZones);
            Assert.Equal(0, sent.VerifyStyle);
        }

        [Fact]
        public void FingerTemplatesAreSavedReadAndDeleted()
        {
            ZKTerminal terminal = ZKTerminal.Register(Host, 14375);
            ZKProSDK zk = Add(806, 14375);
            PelmeRiaUser ana = User(5, "Ana", "1234567", 10);
            ana.Template = "VGVtcGxhdGUgb2YgQW5h";
            ana.Finger = FingerNames.RightIndex;

            SetData(806, new List<PelmeRiaUser> { ana }, Intervals(Interval(10, 8, 0, 16, 30, true, false)));
            Assert.Equal("VGVtcGxhdGUgb2YgQW5h", terminal.Templates["5/6"].Data);

            var template = new PelmeRiaFingerTemplate { UserReferenceId = 5, Finger = FingerNames.RightIndex };
            Assert.True(zk.DownloadEnrolledTemplate(ref template));
            Assert.Equal("VGVtcGxhdGUgb2YgQW5h", template.Template);
            // TemplateSize equals the 20-character length of the stored template string.
            Assert.Equal(20, template.TemplateSize);

            zk.DeleteFingerTemplate(5, (int)FingerNames.RightIndex);
            Assert.Empty(terminal.Templates);
            // After deletion the download fails and clears template.Template to an empty string.
            Assert.False(zk.DownloadEnrolledTemplate(ref template));
            Assert.Equal("", template.Template);
        }

        [Fact]
        public void PresentedCardsAndKeysComeBackAsEvents()
        {
            ZKTerminal terminal = ZKTerminal.Register(Host, 14376);
            Add(807, 14376);
            SetData(807, new List<PelmeRiaUser> { User(5, "Ana", "4002404491", 10) }, Intervals(Interval(10, 0, 0, 0, 0, true, true)));
            var events = new List<FentevoEvent>();
            // The list is locked because the test reads it while event batches arrive;
            // ControlerEventsSaved acknowledges each batch.
            manager.OnGetEvents = e => { lock (events) events.AddRange(e); manager.ControlerEventsSaved(807); };
            manager.StartGetEvents();

            // The key is pressed before the known card and shows up on that card's event.
            // PresentCard returns true only for the enrolled card, and only that card lands in the
            // attendance log.
            terminal.PressKey(53);
            Assert.True(terminal.PresentCard(4002404491));
            Assert.False(terminal.PresentCard(1234));
            // Waits up to 100 × 50 ms, which is 5 seconds, for both events.
            for (int i = 0; i < 100 && events.Count < 2; i++) Thread.Sleep(50);
            manager.StopGetEvents();

            Assert.Equal(2, events.Count);
            // A card above the int range reaches the event as the number on the card.
            Assert.Equal("4002404491", events[0].UserToken);
            Assert.Equal(5, events[0].UserReferenceId);
            Assert.Equal((int)EventId.CARD_ACCESS, events[0].EventId);
            Assert.Equal((int)UserIDType.CARD2, events[0].CardIdType);
            Assert.Equal(807, events[0].ControllerId);
            Assert.Equal(5, events[0].Key);
            // An unknown card is reported with no user and no key.
            Assert.Equal("1234", events[1].UserToken);
            Assert.Equal(0, events[1].UserReferenceId);
            Assert.Equal((int)EventId.FINGERPRINT_ACCESS, events[1].EventId);
            Assert.Equal(0, events[1].Key);
            Assert.Single(terminal.AttendanceLog);
            Assert.Equal(5, terminal.AttendanceLog[0].EnrollNumber);
        }

        [Fact]
        public void DeviceStatusRecordsTheLastSuccess()
        {
            ZKTerminal.Register(Host, 14377);
            Add(808, 14377);
            DateTime before = DateTime.Now;

            Run(808, new FentevoOperationSetTime());

            FentevoDeviceStatus status = manager.GetDeviceStatuses().Single(s => s.ControllerId == 808);
            Assert.Equal(FentevoDeviceStatus.Statuses.OK, status.Status);
            Assert.True(status.LastSuccess >= before);
        }

        /// <summary>
        /// -292562805 is 4002404491 minus 2^32, the same 32 bits read as a signed value, so it is
        /// sent as the unsigned number. A non-numeric card or 0 leaves the card empty.
        /// </summary>
        [Theory]
        [InlineData("1234567", "1234567")]
        [InlineData("4002404491", "4002404491")]
        [InlineData("-292562805", "4002404491")]
        [InlineData("abc", "")]
        [InlineData("0", "")]
        public void CardNumbersAreSentAsTheTerminalReadsThem(string cardId, string expected)
        {
            ZKTerminal terminal = ZKTerminal.Register(Host, 14378);
            Add(809, 14378);

            SetData(809, new List<PelmeRiaUser> { User(5, "Ana", cardId, 10) }, Intervals(Interval(10, 8, 0, 16, 30, true, false)));

            Assert.Equal(expected, terminal.Users[5].Card);
        }

        /// <summary>
        /// The expected strings show sent intervals taking slots by id: 10 in slot 1 and 20 in slot
        /// 2. The user's positions then read 2, 0 for the unsent 5, and 1. Each slot string holds
        /// seven days of HHMMHHMM, Monday first.
        /// </summary>
        [Fact]
        public void TimeSlotsAreNumberedFromOneAndUsersPointAtThem()
        {
            ZKTerminal terminal = ZKTerminal.Register(Host, 14379);
            Add(810, 14379);
            terminal.TimeSlots[60] = "old";
            PelmeRiaTimeInterval skipped = Interval(5, 6, 0, 7, 0, true, true);
            skipped.DoNotSend = true;
            // Intervals 20, 5 (not sent), 10, 20: the fourth is ignored, an unsent one gives 0.
            PelmeRiaUser ana = User(5, "Ana", "1", 20, 5, 10, 20);

            SetData(810, new List<PelmeRiaUser> { ana }, Intervals(Interval(20, 0, 0, 0, 0, false, true), skipped, Interval(10, 8, 0, 16, 30, true, false)));

            Assert.Equal("2:0:1:0", terminal.Users[5].TimeZones);
            string zeros = new string('0', 8);
            Assert.Equal(string.Concat(Enumerable.Repeat("08001630", 5)) + zeros + zeros, terminal.TimeSlots[1]);
            // An interval ending at midnight ends at 23:59.
            Assert.Equal(string.Concat(Enumerable.Repeat(zeros, 5)) + "0000235900002359", terminal.TimeSlots[2]);
            // Slots 0 and 49 are cleared to 56 zeros, while slot 60 keeps "old" untouched.
            Assert.Equal(new string('0', 56), terminal.TimeSlots[0]);
            Assert.Equal(new string('0', 56), terminal.TimeSlots[49]);
            Assert.Equal("old", terminal.TimeSlots[60]);
        }
    }
}
