/*
 * Runs V9 operations through the manager held by V9Stand and checks their effect on the
 * SDKV9Device it hands back. A test adds a controller with stand.Add and queues operations with
 * stand.Ok, or with stand.Run where a failed status is then checked. Results are read three ways:
 * settings read back with Get operations, raw table bytes from device.TableBytes, and direct calls
 * on stand.Controller(id). Each test removes the controller it added. The event tests also stop
 * polling and clear OnGetEvents in finally, since the same stand serves every test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using FentevoSDKV9;
using PelmeRia.Manager;
using Xunit;

namespace PelmeRia.Tests
{
    /// <summary>Each V9 job queued on a started manager, against the V9 stand-in.</summary>
    [Collection("V9")]
    public class V9JobsTests
    {
        private readonly V9Stand stand;

        public V9JobsTests(V9Stand stand)
        {
            this.stand = stand;
        }

        /// <summary>
        /// Reads the general settings of a controller, the view most tests use to see what an
        /// update left behind.
        /// </summary>
        private FentevoData Settings(int id)
        {
            return stand.Ok(id, new FentevoOperationGetSettings()).Settings;
        }

        [Fact]
        public void ReadingSettingsGivesTheDevicesIdentityAndSetup()
        {
            SDKV9Device device;
            int id = stand.Add(out device);

            var settings = Settings(id);
            var application = stand.Ok(id, new FentevoOperationGetApplicationSettings()).Settings;
            var net = stand.Ok(id, new FentevoOperationGetNetSettings()).Settings;
            var mac = stand.Ok(id, new FentevoOperationGetMACSettings()).Settings;

            // Model comes back padded with NUL characters, hence TrimEnd('\0').
            Assert.Equal("3H4", settings.Get("Model").TrimEnd('\0'));
            Assert.Equal(new[] { "9", "8", "3" }, new[] { settings.Get("VersionMajor"), settings.Get("VersionMinor"), settings.Get("BuildVersion") });
            // A controller added by stand.Add starts at address 1 with IdLng 4.
            Assert.Equal("1", settings.Get("Address"));
            Assert.Equal("4", settings.Get("IdLng"));
            Assert.Equal("3H4", application.Get("Model").TrimEnd('\0'));
            Assert.Equal("true", net.Get("IPV4NetEnable"));
            Assert.Equal("0C:04:00:00:00:01", mac.Get("MACAddress"));
            stand.Manager.RemoveController(id);
        }

        [Fact]
        public void UpdateSettingsWritesTheSetupThatIsReadBack()
        {
            SDKV9Device device;
            int id = stand.Add(out device);

            stand.Ok(id, new FentevoOperationUpdateSettings(V9Stand.Pairs("TimeOpenFor", "5", "Dimmer", "7", "FlagsFire", "true", "KeypadLevelOnReset", "1", "StartMacro", "1", "GtMacro", "0"), false));

            var settings = Settings(id);
            // TimeOpenFor written as 5 reads back as 50, ten times the value given.
            Assert.Equal("50", settings.Get("TimeOpenFor"));
            Assert.Equal("7", settings.Get("Dimmer"));
            // A flag reads as its masked bit: FlagsFire is bit 1.
            Assert.Equal("2", settings.Get("FlagsFire"));
            Assert.Equal("1", settings.Get("KeypadLevelOnReset"));
            // A setup macro comes as 0 for none (stored 64) and 1 for macro 0.
            Assert.Equal(new[] { "0", "64" }, new[] { settings.Get("StartMacro"), settings.Get("GtMacro") });
            stand.Manager.RemoveController(id);
        }

        [Fact]
        public void UpdateBasicSettingsWritesOnlyTheFieldsGiven()
        {
            SDKV9Device device;
            int id = stand.Add(out device);

            // Only three fields are sent; the unchanged Address of 1 shows the rest of the setup
            // is kept.
            stand.Ok(id, new FentevoOperationUpdateBasicSettings(V9Stand.Pairs("IdLng", "3", "ControllerLang", "2", "FlagsCTRBuzzer", "true")));

            var settings = Settings(id);
            Assert.Equal("3", settings.Get("IdLng"));
            Assert.Equal("2", settings.Get("ControllerLang"));
            // FlagsCTRBuzzer reads back 1, its masked bit, where FlagsFire above read 2.
            Assert.Equal("1", settings.Get("FlagsCTRBuzzer"));
            Assert.Equal("1", settings.Get("Address"));

            // IdLng 5 is refused with the field and value in the message, and IdLng keeps the 3
            // written before.
            var refused = stand.Run(id, new FentevoOperationUpdateBasicSettings(V9Stand.Pairs("IdLng", "5")));
            Assert.Equal("General error IdLng not in range: 5", refused.Message);
            Assert.Equal("3", Settings(id).Get("IdLng"));
            stand.Manager.RemoveController(id);
        }

        [Fact]
        public void UpdateNetAndMacSettingsAreReadBack()
        {
            SDKV9Device device;
            int id = stand.Add(out device);

            stand.Ok(id, new FentevoOperationUpdateNetSettings(V9Stand.Pairs("IPV4Address", "127.0.0.5", "IPV4NetPort", "1001", "IPV4NetTimeout", "3000", "FlagsDHCP", "true")));
            stand.Ok(id, new FentevoOperationUpdateMACSettings(V9Stand.Pairs("MACAddress", "0C:04:00:AA:BB:CC", "MACIPV4Address", "127.0.0.9")));

            var net = stand.Ok(id, new FentevoOperationGetNetSettings()).Settings;
            var mac = stand.Ok(id, new FentevoOperationGetMACSettings()).Settings;
            Assert.Equal(new[] { "127.0.0.5", "1001", "3000", "true" }, new[] { net.Get("IPV4Address"), net.Get("IPV4NetPort"), net.Get("IPV4NetTimeout"), net.Get("FlagsDHCP") });
            Assert.Equal("0C:04:00:AA:BB:CC", mac.Get("MACAddress"));
            Assert.Equal("127.0.0.9", mac.Get("MACIPV4Address"));
            // The MAC address set through the MAC settings also shows up in the application
            // settings.
            Assert.Equal("0C:04:00:AA:BB:CC", stand.Ok(id, new FentevoOperationGetApplicationSettings()).Settings.Get("MACAddress"));
            stand.Manager.RemoveController(id);
        }

        [Fact]
        public void ChangeAddressMovesTheDeviceAndTheController()
        {
            SDKV9Device device;
            int id = stand.Add(out device);

            // Both the device object and the manager's controller move to address 7, so the
            // settings read afterwards still reach the device.
            stand.Ok(id, new FentevoOperationChangeAddress(7));

            Assert.Equal(7, device.Address);
            Assert.Equal(7, stand.Manager.GetController(id).GetAddress());
            Assert.Equal("7", Settings(id).Get("Address"));
            stand.Manager.RemoveController(id);
        }

        [Fact]
        public void FactoryDefaultsRestoreTheSetupAtTheFactoryAddress()
        {
            SDKV9Device device;
            int id = stand.Add(out device);
            stand.Ok(id, new FentevoOperationUpdateBasicSettings(V9Stand.Pairs("IdLng", "3")));
            Assert.Equal("3", Settings(id).Get("IdLng"));

            // Defaults put the device at the factory address 255 with IdLng 4 again. The
            // controller follows to 255, so later reads still find it.
            stand.Ok(id, new FentevoOperationSetFactoryDefaults());

            var settings = Settings(id);
            Assert.Equal("255", settings.Get("Address"));
            Assert.Equal("4", settings.Get("IdLng"));
            Assert.Equal(255, stand.Manager.GetController(id).GetAddress());
            stand.Manager.RemoveController(id);
        }

        [Fact]
        public void ResetPutsTheOutputsAtRestAndWaitsForTheControllerAndTheDoorStatusFollowsTheOutputs()
        {
            SDKV9Device device;
            int id = stand.Add(out device);
            stand.Ok(id, new FentevoOperationExecuteFunction(V9Stand.Pairs("Reader", "1", "Function", "2")));
            // Function 2 on reader 1 sets AllOutput to 1, and the manager then reports door 1 as
            // Closed.
            Assert.Equal("1", stand.Ok(id, new FentevoOperationGetApplicationSettings()).Settings.Get("AllOutput"));
            Assert.Equal(PelmeRiaDoorStatus.Closed, stand.Manager.GetDeviceStatuses().Single(s => s.ControllerId == id).Door1Status);

            stand.Ok(id, new FentevoOperationReset());

            // After Reset, with no wait in the test, AllOutput is 0 and door 1 reads Open.
            Assert.Equal("0", stand.Ok(id, new FentevoOperationGetApplicationSettings()).Settings.Get("AllOutput"));
            Assert.Equal(PelmeRiaDoorStatus.Open, stand.Manager.GetDeviceStatuses().Single(s => s.ControllerId == id).Door1Status);
            stand.Manager.RemoveController(id);
        }

        [Fact]
        public void SetDataSendsTheAccessTablesAndFindCardFindsOnlyCardsSent()
        {
            SDKV9Device device;
            int id = stand.Add(out device);

            var op = stand.Ok(id, V9Stand.Data(new List<string> { "Welcome", "Bye" }));

            var controller = stand.Controller(id);
            // FindCard returns a byte offset into the Users table, whose records are 32 bytes
            // each: card 1001 at 0 and card 2002 at 32, 64 bytes for both.
            Assert.Equal(0, controller.FindCard("1001", 0));
            Assert.Equal(32, controller.FindCard("2002", 0));
            // 3003 was never sent, yet FindCard returns an offset; the record there holds another
            // card number, read as a UInt32 at byte 4.
            int nearest = controller.FindCard("3003", 0);
            Assert.NotEqual(3003u, BitConverter.ToUInt32(controller.MemoryRead(SDKV9TableM.Users, nearest, 32), 4));
            Assert.Equal(64, device.TableBytes((int)SDKV9TableM.Users).Length);
            // The texts are stored as UTF-16, each followed by a NUL.
            Assert.Equal("Welcome\0Bye\0", Encoding.Unicode.GetString(device.TableBytes((int)SDKV9TableM.TextTable)));
            Assert.Equal(9u, BitConverter.ToUInt32(device.TableBytes((int)SDKV9TableM.OfflineCommandsList), 0));
            Assert.Equal((byte)(64 + 1), device.TableBytes((int)SDKV9TableM.EventMacros)[3]);
            Assert.Equal(new byte[] { 65, (byte)'O', 1, 0, 15, 0, (byte)'P' }, device.TableBytes((int)SDKV9TableM.Macros).Take(7).ToArray());
            stand.Manager.RemoveController(id);
        }

        [Fact]
        public void CommitHolidaysAndOfflineCommandsGoToTheirTables()
        {
            SDKV9Device device;
            int id = stand.Add(out device);

            stand.Ok(id, new FentevoOperationSetHolidays(new List<PelmeRiaHoliday> { new PelmeRiaHoliday(new DateTime(2026, 1, 1)), new PelmeRiaHoliday(new DateTime(2026, 5, 1)) }));
            stand.Ok(id, new FentevoOperationSetOfflineCommands(5, new List<PelmeRiaOfflineCommand> { new PelmeRiaOfflineCommand(1, 8, 2, true, false, false, 1, 1, 0, 0, 0, 4242) }));
            stand.Ok(id, new FentevoOperationCommit(false));

            byte[] holidays = device.TableBytes((int)SDKV9TableM.Holidays);
            Assert.Equal(16, holidays.Length);
            // Holidays take 8 bytes each, the second starting at byte 8. Its date is packed as
            // year << 9 | month << 5 | day with the year as 26, so 1 May 2026 gives 13312 + 160 +
            // 1 = 13473.
            Assert.Equal((ushort)(26 << 9 | 5 << 5 | 1), BitConverter.ToUInt16(holidays, 8));
            Assert.Equal(0x01, holidays[10]);
            byte[] offline = device.TableBytes((int)SDKV9TableM.OfflineCommandsList);
            // The 5 passed to SetOfflineCommands is the leading UInt32. The command's last value,
            // 4242, sits at byte 28, 12 bytes into the record that starts at 16.
            Assert.Equal(5u, BitConverter.ToUInt32(offline, 0));
            Assert.Equal(4242u, BitConverter.ToUInt32(offline, 16 + 12));
            stand.Manager.RemoveController(id);
        }

        [Fact]
        public void SetTimeSetsTheDeviceClock()
        {
            SDKV9Device device;
            int id = stand.Add(out device);
            // The time is set three hours back, so a clock left at the present time fails the
            // range checks.
            DateTime time = DateTime.Now.AddHours(-3);

            stand.Ok(id, new FentevoOperationSetTime(time));

            Assert.InRange((device.Now - time).TotalSeconds, -1, 2);
            DateTime read = DateTime.Parse(stand.Ok(id, new FentevoOperationGetApplicationSettings()).Settings.Get("Time"));
            // The Time setting is read a little later than device.Now, so its range is one second
            // wider.
            Assert.InRange((read - time).TotalSeconds, -1, 3);
            stand.Manager.RemoveController(id);
        }

        [Fact]
        public void PresentCounterDisplayTextAndFunctionsReachTheDevice()
        {
            SDKV9Device device;
            int id = stand.Add(out device);
            var text = new FentevoDisplayText(new FentevoDisplayGrid(20, 2));
            text.AddLine("Hello", "");

            stand.Ok(id, new FentevoOperationSetPresentCounter(42));
            stand.Ok(id, new FentevoOperationDisplayText(text));
            stand.Ok(id, new FentevoOperationExecuteFunction(V9Stand.Pairs("Reader", "1", "Function", "2")));

            var application = stand.Ok(id, new FentevoOperationGetApplicationSettings()).Settings;
            Assert.Equal("42", application.Get("PresentCounter"));
            Assert.Equal("1", application.Get("OutputUnlocked0"));
            // ScreenText2 holds the line as UTF-16 after a 16-byte start.
            Assert.StartsWith("Hello", Encoding.Unicode.GetString(device.TableBytes((int)SDKV9TableM.ScreenText2).Skip(16).ToArray()));
            stand.Manager.RemoveController(id);
        }

        [Fact]
        public void EventsAreDeliveredDecodedAndStopWithStopGetEvents()
        {
            SDKV9Device device;
            int id = stand.Add(out device);
            var got = new List<FentevoEvent>();
            // The handler may run on another thread than the test, hence the lock.
            // ControlerEventsSaved(id) reports this controller's events as saved.
            stand.Manager.OnGetEvents = events =>
            {
                lock (got) got.AddRange(events);
                stand.Manager.ControlerEventsSaved(id);
            };
            try
            {
                stand.Manager.StartGetEvents();
                // The card 5555 on reader 2 and function 1 on reader 1 should give at least three
                // events: a refused card, event 102 and event 1, the last two on reader 1.
                device.PresentCard(2, 5555);
                stand.Ok(id, new FentevoOperationExecuteFunction(V9Stand.Pairs("Reader", "1", "Function", "1")));
                Assert.True(SpinWait.SpinUntil(() => { lock (got) return got.Count >= 3; }, 5000));
                DateTime now = device.Now;

                lock (got)
                {
                    var card = got.Single(e => e.UserToken == "5555");
                    Assert.Equal(SDKV9Device.EventRefused, card.EventId);
                    Assert.Equal(2, card.Reader);
                    // The event time is decoded against the device clock and must lie within 3
                    // seconds before it.
                    Assert.InRange((now - card.Time).TotalSeconds, 0, 3);
                    Assert.Contains(got, e => e.EventId == 102 && e.Reader == 1);
                    Assert.Contains(got, e => e.EventId == 1 && e.Reader == 1);
                }

                stand.Manager.StopGetEvents();
                int count = got.Count;
                // After StopGetEvents, a card presented within the next 300 ms adds no event.
                device.PresentCard(1, 6666);
                Thread.Sleep(300);
                Assert.Equal(count, got.Count);
            }
            finally
            {
                // Stopping again and clearing the handler here keeps them from reaching later
                // tests on the same manager, even if an assertion failed.
                stand.Manager.StopGetEvents();
                stand.Manager.OnGetEvents = null;
                stand.Manager.RemoveController(id);
            }
        }

        [Fact]
        public void DeviceStatusFailsWhenTheDeviceIsGoneAndRecovers()
        {
            SDKV9Device device;
            int id = stand.Add(out device);
            // The device is registered with SDKV9Devices under this line name, which Remove and
            // Add use to take it off the line and put it back.
            string line = SDKV9Devices.LineName("127.0.0.1", (ushort)id);
            // A successful read comes first, so the status is OK before the device goes away.
            Settings(id);
            Assert.Equal(FentevoDeviceStatus.Statuses.OK, stand.Manager.GetDeviceStatuses().Single(s => s.ControllerId == id).Status);

            SDKV9Devices.Remove(line, 1);
            var failed = stand.Run(id, new FentevoOperationGetSettings());

            Assert.Equal(FentevoOperationBase.STATUS_ERROR, failed.Status);
            var status = stand.Manager.GetDeviceStatuses().Single(s => s.ControllerId == id);
            Assert.Equal(FentevoDeviceStatus.Statuses.ERROR, status.Status);
            // The status keeps the failed operation's message, with the NoOrBadReply code of the
            // empty line, and door 1 shows STATUS_ERROR.
            Assert.Equal("JC Exception MemoryPacketRead: ReadTable returned " + SDKV9ErrorsM.NoOrBadReply, status.LastErrorMsg);
            Assert.Equal(PelmeRiaDoorStatus.STATUS_ERROR, status.Door1Status);

            SDKV9Devices.Add(line, device);
            // One successful read after the device is back returns the status to OK.
            Settings(id);
            Assert.Equal(FentevoDeviceStatus.Statuses.OK, stand.Manager.GetDeviceStatuses().Single(s => s.ControllerId == id).Status);
            stand.Manager.RemoveController(id);
        }

        [Fact]
        public void TemporarilyDisconnectedControllerIsNotPolledUntilReconnectedAndRemovedIsGone()
        {
            SDKV9Device device;
            int id = stand.Add(out device);
            var got = new List<FentevoEvent>();
            stand.Manager.OnGetEvents = events => { lock (got) got.AddRange(events); stand.Manager.ControlerEventsSaved(id); };
            try
            {
                stand.Manager.TempDisconnectController(id);
                stand.Manager.StartGetEvents();
                device.PresentCard(1, 7777);
                Thread.Sleep(300);
                // While temporarily disconnected, the controller is not polled, so nothing arrives
                // within 300 ms.
                lock (got) Assert.Empty(got);

                stand.Manager.ReConnectController(id);
                // After ReConnectController, the card presented during the disconnect is still
                // delivered.
                Assert.True(SpinWait.SpinUntil(() => { lock (got) return got.Any(e => e.UserToken == "7777"); }, 5000));
            }
            finally
            {
                stand.Manager.StopGetEvents();
                stand.Manager.OnGetEvents = null;
            }

            stand.Manager.RemoveController(id);
            Assert.False(stand.Manager.HasController(id));
            // After removal, AddOperation refuses the id by returning false.
            Assert.False(stand.Manager.AddOperation(id, new FentevoOperationGetSettings()));
        }

        [Theory]
        [InlineData("refused table", SDKV9ErrorsM.ProtectedTable)]
        [InlineData("wrong key", SDKV9ErrorsM.NoOrBadReply)]
        [InlineData("key too long", SDKV9ErrorsM.WrongCommKeyLenght)]
        public void AnOperationAnsweredWithALineErrorEndsWithTheCodesOwnError(string answer, int code)
        {
            SDKV9Device device;
            int id = stand.Add(out device, parameters: p =>
            {
                // KeyV9Current of sixteen 0x11 bytes gives NoOrBadReply, and a 33-byte key gives
                // WrongCommKeyLenght.
                if (answer == "wrong key") p.Add("KeyV9Current", Enumerable.Repeat((byte)0x11, 16).ToArray());
                if (answer == "key too long") p.Add("KeyV9Current", new byte[33]);
            });
            // The device refuses reads of ApplicationSetup, giving ProtectedTable.
            if (answer == "refused table")
                device.Refused.Add(SDKV9TableM.ApplicationSetup);

            var op = stand.Run(id, new FentevoOperationGetApplicationSettings(), 5000);

            Assert.Equal(FentevoOperationBase.STATUS_ERROR, op.Status);
            // Each case ends with the line's numeric code in the message.
            Assert.Equal("JC Exception MemoryPacketRead: ReadTable returned " + code, op.Message);
            stand.Manager.RemoveController(id);
        }
    }
}
