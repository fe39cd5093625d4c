// Example of the PelmeRia library's caller: a V9 controller on a simulated V9 line (the stand-in
// in stubs/FentevoSDKV9), driven through the manager. Run: see the README.
using System;
using System.Collections.Generic;
using System.Threading;
using FentevoSDKV9;
using PelmeRia;
using PelmeRia.Manager;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Registers the controller, sets the event callback and starts the manager. It then reads
        /// the settings, sets the clock, loads the users, starts event reading and presents cards.
        /// It returns 0 whatever status the operations end with.
        /// </summary>
        public static int Main()
        {
            // The stand-in's settings: one RegisH controller (model 3H4, firmware 9.8.3, 1000 users) at address 1
            // on the line 127.0.0.1:7001. Nothing is opened: the line is simulated in process.
            SDKV9Device device = SDKV9Devices.Add(SDKV9Devices.LineName("127.0.0.1", 7001), new SDKV9Device(1, "3H4", 9, 8, 3, 1000));

            var parameters = new FentevoData();
            parameters.Add("Transport", "ETHERNET");
            parameters.Add("Host", "127.0.0.1");
            parameters.Add("Port", "7001");
            parameters.Add("ComCommunicationTimeout", "500");
            parameters.Add("Address", "1");
            parameters.Add("ControllerName", "Main door");
            parameters.Add("DeviceType", "OnlineController");
            parameters.Add("IdLng", "4");
            parameters.Add("EnablePushEvents", "false");
            parameters.Add("ComPushKeepAliveInterval", "10000");
            parameters.Add("OfflineMode", "false");
            // Sets all 256 reader and door pairs, with only the pairs whose numbers match set to
            // true: Reader3Door3 is "true", Reader3Door4 is "false".
            for (int reader = 1; reader <= 16; reader++)
                for (int door = 1; door <= 16; door++)
                    parameters.Add("Reader" + reader + "Door" + door, reader == door ? "true" : "false");

            var manager = new PelmeRiaManager();
            // The returned id addresses this controller in every later manager call, in the
            // callback and in Run.
            int id = manager.AddController(1, "V9", parameters);
            // Prints every event of a batch, and calls ControlerEventsSaved only after the whole
            // batch has been printed.
            manager.OnGetEvents = events =>
            {
                foreach (FentevoEvent e in events)
                    Console.WriteLine("Event " + e.EventId + " card " + e.UserToken + " reader " + e.Reader + " at " + e.Time.ToString("yyyy-MM-dd HH:mm:ss"));
                manager.ControlerEventsSaved(id);
            };
            manager.Start();

            var settings = new FentevoOperationGetSettings();
            // Settings stays null when the operation did not fill it, and then nothing is printed.
            Run(manager, id, settings);
            if (settings.Settings != null)
                Console.WriteLine("Controller model " + settings.Settings.Get("Model").TrimEnd('\0') + ", firmware " + settings.Settings.Get("VersionMajor") + "." + settings.Settings.Get("VersionMinor") + "." + settings.Settings.Get("BuildVersion") + ", address " + settings.Settings.Get("Address"));

            Run(manager, id, new FentevoOperationSetTime(DateTime.Now));

            var everyDay = new PelmeRiaTimeInterval { Id = 1, From = new DateTime(2000, 1, 1, 7, 0, 0), To = new DateTime(2000, 1, 1, 19, 0, 0), Monday = true, Tuesday = true, Wednesday = true, Thursday = true, Friday = true, Saturday = true, Sunday = true };
            var intervals = new Dictionary<Tuple<int, int, int, int, int>, PelmeRiaTimeInterval> { { Tuple.Create(1, 1, 0, 0, 0), everyDay } };
            var users = new List<PelmeRiaUser>();
            foreach (var user in new[] { Tuple.Create("1001", "Ana Novak"), Tuple.Create("1002", "Bor Kranjc") })
            {
                // Ids count from 1, so user 1 gets card "1001" and user 2 gets card "1002"; each
                // is valid for one year from today.
                var u = new PelmeRiaUser { Id = users.Count + 1, CardID = user.Item1, Name = user.Item2, IDType = UserIDType.Rf, ValidTill = DateTime.Today.AddYears(1) };
                u.Intervals.Add(new PelmeRiaUserTimeInterval(1, 1, 1, 0, 0, 0, 0, 0, 0, false));
                users.Add(u);
            }
            Run(manager, id, new FentevoOperationSetData(1, users, new List<PelmeRiaOfflineCommand>(), intervals, new List<PelmeRiaAutomaticFunction>(),
                new List<PelmeRiaHoliday>(), new List<PelmeRiaMacro>(), new List<PelmeRiaEventMacro>(), new List<string>()));

            manager.StartGetEvents();
            // People at the door: the two users and an unknown card.
            device.PresentCard(1, 1001);
            device.PresentCard(1, 1002);
            device.PresentCard(1, 4711);
            // Gives event reading one second to bring the three cards to OnGetEvents before Stop.
            Thread.Sleep(1000);

            manager.Stop();
            return 0;
        }

        /// <summary>
        /// Queues the operation and waits at most 60 000 ms for it. It then prints the class name
        /// and status, plus the message when the status is not STATUS_OK. Nothing checks whether
        /// the wait ran out, so an unfinished operation prints whatever status it has at that
        /// moment.
        /// </summary>
        private static void Run(PelmeRiaManager manager, int id, FentevoOperationBase operation)
        {
            manager.AddOperation(id, operation);
            operation.Wait(60000);
            Console.WriteLine(operation.GetType().Name + ": " + operation.Status + (operation.Status == FentevoOperationBase.STATUS_OK ? "" : " " + operation.Message));
        }
    }
}
