using System;
using System.Collections.Generic;
using FentevoSDKV9;
using PelmeRia.Controllers.V9;
using PelmeRia.Manager;
using Xunit;

namespace PelmeRia.Tests
{
    /// <summary>
    /// Ties the V9 collection name to V9Stand so xUnit creates one stand for all its tests and
    /// disposes it after the last one.
    /// </summary>
    [CollectionDefinition("V9")]
    public class V9Collection : ICollectionFixture<V9Stand>
    {
    }

    /// <summary>One started manager for the V9 tests; each test puts its own device on its own line.</summary>
    public sealed class V9Stand : IDisposable
    {
        /// <summary>
        /// Started once for the whole collection; each test adds and removes its own controllers on
        /// it.
        /// </summary>
        public readonly PelmeRiaManager Manager = new PelmeRiaManager();
        /// <summary>
        /// Counter for ids and ports; it starts at 100, so the first Add gets 101 and each later
        /// Add gets the next number.
        /// </summary>
        private static int next = 100;

        public V9Stand()
        {
            Manager.Start();
        }

        /// <summary>A RegisH device (model 3H4, firmware 9.8.3) on a fresh line, and its controller added as the caller adds it.</summary>
        public int Add(out SDKV9Device device, string model = "3H4", ushort minor = 8, byte build = 3, Action<FentevoData> parameters = null)
        {
            // id is both the controller id and the port, so each device sits on its own line.
            int id = ++next;
            // The device address 1 matches the Address parameter built below.
            device = SDKV9Devices.Add(SDKV9Devices.LineName("127.0.0.1", (ushort)id), new SDKV9Device(1, model, 9, minor, build, 100));
            FentevoData p = Parameters("127.0.0.1", (ushort)id, 1);
            // The hook may change or add settings before the controller is created with them.
            if (parameters != null)
                parameters(p);
            return Manager.AddController(id, "V9", p);
        }

        /// <summary>Settings from key, value, key, value ...</summary>
        public static FentevoData Pairs(params string[] pairs)
        {
            var data = new FentevoData();
            // An odd count makes pairs[i + 1] read past the end and throw
            // IndexOutOfRangeException.
            for (int i = 0; i < pairs.Length; i += 2)
                data.Add(pairs[i], pairs[i + 1]);
            return data;
        }

        public static FentevoData Parameters(string host, ushort port, byte address)
        {
            var p = new FentevoData();
            p.Add("Transport", "ETHERNET");
            p.Add("Host", host);
            p.Add("Port", port.ToString());
            p.Add("ComCommunicationTimeout", "100");
            p.Add("Address", address.ToString());
            p.Add("DeviceType", "OnlineController");
            // Four-byte card ids unless a test changes IdLng.
            p.Add("IdLng", "4");
            p.Add("EnablePushEvents", "false");
            p.Add("ComPushKeepAliveInterval", "10000");
            p.Add("OfflineMode", "false");
            // Fills all 256 reader-door pairs, true only where the reader and door numbers match,
            // so reader n is mapped to door n alone.
            for (int reader = 1; reader <= 16; reader++)
                for (int door = 1; door <= 16; door++)
                    p.Add("Reader" + reader + "Door" + door, reader == door ? "true" : "false");
            return p;
        }

        public FentevoV9Controller Controller(int id)
        {
            // The cast throws if the controller under id is not a FentevoV9Controller.
            return (FentevoV9Controller)Manager.GetController(id);
        }

        /// <summary>Queues the operation as a caller does and waits for it to end.</summary>
        public T Run<T>(int id, T operation, int timeout = 20000) where T : FentevoOperationBase
        {
            // Fails the test if the manager refuses the operation or the operation has not ended
            // within timeout.
            Assert.True(Manager.AddOperation(id, operation));
            Assert.True(operation.Wait(timeout), operation.GetType().Name + " did not end");
            return operation;
        }

        public T Ok<T>(int id, T operation, int timeout = 20000) where T : FentevoOperationBase
        {
            Run(id, operation, timeout);
            // Also requires STATUS_OK and puts the operation's own message in the failure text.
            Assert.True(operation.Status == FentevoOperationBase.STATUS_OK, operation.GetType().Name + ": " + operation.Message);
            return operation;
        }

        /// <summary>The access data of the tests: users 2002 (PIN 1234) and 1001 on reader 1 in a weekday interval, one holiday.</summary>
        public static FentevoOperationSetData Data(List<string> texts = null)
        {
            var weekdays = new PelmeRiaTimeInterval { Id = 1, From = new DateTime(2000, 1, 1, 8, 0, 0), To = new DateTime(2000, 1, 1, 17, 30, 0), Monday = true, Tuesday = true, Wednesday = true, Thursday = true, Friday = true };
            // The interval is keyed by (1, 1, 0, 0, 0); it is the single entry tests reach through
            // Values.Single().
            var intervals = new Dictionary<Tuple<int, int, int, int, int>, PelmeRiaTimeInterval> { { Tuple.Create(1, 1, 0, 0, 0), weekdays } };
            var users = new List<PelmeRiaUser>();
            // Card 2002 gets Id 1 and comes first in the list, so sorting by card on the device
            // reverses the order.
            foreach (var card in new[] { "2002", "1001" })
            {
                var user = new PelmeRiaUser { Id = users.Count + 1, CardID = card, Name = "User " + card, PIN = card == "2002" ? "1234" : null, IDType = UserIDType.Rf, ValidTill = new DateTime(2030, 12, 31) };
                // Each user is linked to interval 1.
                user.Intervals.Add(new PelmeRiaUserTimeInterval(1, 1, 1, 0, 0, 0, 0, 0, 0, false));
                users.Add(user);
            }
            var offline = new List<PelmeRiaOfflineCommand> { new PelmeRiaOfflineCommand(1, 77, 5, true, false, false, 1, 1, 0, 0, 2, 0) };
            var macro = new PelmeRiaMacro { MacroHwName = 65, Output0 = 1500 };
            return new FentevoOperationSetData(9, users, offline, intervals, new List<PelmeRiaAutomaticFunction>(),
                new List<PelmeRiaHoliday> { new PelmeRiaHoliday(new DateTime(2025, 12, 25)) }, new List<PelmeRiaMacro> { macro },
                new List<PelmeRiaEventMacro> { new PelmeRiaEventMacro { EventId = 3, MacroId = 1 } }, texts ?? new List<string> { "Welcome" });
        }

        public void Dispose()
        {
            // Runs once, after the last test of the collection.
            Manager.Stop();
        }
    }
}
