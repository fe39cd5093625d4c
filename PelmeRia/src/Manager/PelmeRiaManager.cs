/*
 * Keeps a registry of communication lines keyed by an integer id that the manager issues. Each
 * line holds controller containers, and all controller work is routed through those lines.
 * AddController reuses a registered line whose BelongsTo accepts the parameters, or else creates
 * and starts a line of the class that matches the controller kind, then attaches a new container;
 * RemoveController detaches the container and drops the line once it has no controllers and no
 * ping running. Lookups, operation queuing and status queries scan every line for the controller
 * id. Discovery enumerates transports, then probes each line on its own background thread while
 * event polling is paused.
 */
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using PelmeRia.Controllers.StandaloneReader;
using PelmeRia.Controllers.V7;
using PelmeRia.Controllers.V9;
using PelmeRia.Controllers.ZK;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Timers;

namespace PelmeRia.Manager
{
    public class PelmeRiaManager : IDisposable
    {
        #region Private Members

        #region Private Members -> Controller lock on adding/removing
        /// <summary>
        /// Static, so id generation, controller removal and stop signalling on every manager
        /// instance in the process wait on this one lock.
        /// </summary>
        internal static object Locker = new object();
        #endregion

        #region Private Members -> CommLine Id generation
        /// <summary>
        /// Pre-increments under Locker, so the first id issued is 1 and each later call returns one
        /// more (1, 2, 3...). The counter is never decremented or reset here, so a removed line's
        /// id is not handed out again.
        /// </summary>
        private int GetNextCommLineId()
        {
            lock (Locker)
            {
                return ++CurrentCommLineId;
            }
        }
        #endregion
        #endregion


        private IMessageLog logger = null;
        // commline 'id', managed by PelmeRiaManager, which is passed to concrete commline constructor and further down to controllers
        private int CurrentCommLineId = 0;
        // concurrent collection, added/removed and read from different threads
        // used while locking Locker
        private ConcurrentDictionary<int, IFentevoCommunicationLine> CommLines = new ConcurrentDictionary<int, IFentevoCommunicationLine>();
        private long OperationId = 0;
        private bool SignalStop = false;
        /// <summary>
        /// Starts true so that the first Start call goes ahead. Start clears it, and Stop sets it
        /// again only after every line has been disposed and the registry cleared.
        /// </summary>
        private bool Stopped = true;
        public delegate void CallbackGetEvents(FentevoEvent[] events);
        /// <summary>
        /// StartGetEvents copies the current delegate onto each line, so assigning a new handler
        /// here reaches the lines only when StartGetEvents runs again.
        /// </summary>
        public CallbackGetEvents OnGetEvents = null;
        private System.Timers.Timer TimerGetEvents = null;

        // collection for generating controller IDs in specific range which are not used by added controllers
        private HashSet<int> reservedIds = new HashSet<int>();

        #region Constructor(s)

        /// <summary>
        /// Only obtains the logger. No lines exist until AddController or a V9 search creates one,
        /// and those lines start processing as soon as they are created, without waiting for Start.
        /// </summary>
        public PelmeRiaManager()
        {
            logger = MessageLogFactory.GetMessageLogger(typeof(PelmeRiaManager), "");
            logger.LogMessage(m.XPelmeRiaManager.Msg2004, "JHM constructed", "", "PelmeRiaManager");
        }
        #endregion

        #region Methods (Add/Remove Controller)

        /// <summary>
        /// Uses the machine's local time zone for the controller.
        /// </summary>
        public int AddController(int id, string type, FentevoData parameters)
        {
            return AddController(id, type, parameters, TimeZoneInfo.Local);
        }

        /// <summary>
        /// Returns the id the controller is registered under: the given id, or a generated one when
        /// id is 0. If a container with that id already exists on any line, no controller is built
        /// and the existing one is left as it is. The caller's parameters object gains a
        /// CommunicationLineId entry whenever a new line is created for it.
        /// </summary>
        public int AddController(int id, string type, FentevoData parameters, TimeZoneInfo timeZone)
        {
            // Step #1 Search for adequate comm line

            IFentevoCommunicationLine cl = null;
            // Runs outside Locker and does not filter by line class. If several registered lines
            // accept the parameters, the loop keeps the last one enumerated.
            foreach (KeyValuePair<int, IFentevoCommunicationLine> kvp in CommLines.Where(l => l.Value.BelongsTo(parameters)))
            {
                cl = kvp.Value;
            }

            // Step #2 ADD/REMOVE locked on Locker
            if (id == 0)
            {
                lock (Locker)
                {
                    // Picks the lowest unreserved value from int.MinValue to int.MinValue + 32766,
                    // so generated ids are negative. For example, with int.MinValue and
                    // int.MinValue + 1 reserved, the result is int.MinValue + 2. If all 32767
                    // values are taken, FirstOrDefault yields 0.
                    id = Enumerable
                    .Range(int.MinValue, 32767) // collection of 32767 values starting at int.MinValue
                    .Except(reservedIds)        // remove values already used as controller IDs
                    .FirstOrDefault();          // get 1st value
                    // Only generated ids are recorded here. A nonzero id supplied by the caller is
                    // never added, although RemoveController removes whatever id it is given.
                    reservedIds.Add(id);        // track used IDs
                }
            }

            // Done after the id is settled. A non-null result means the id is already registered,
            // and every case below then skips building a controller.
            ControllerContainer cc = GetControllerContainer(id);

            switch (type)
            {
                #region V7 controller
                // Standalone readers also use FentevoCommunicationLine, while V9 and ZKProSDK each
                // create their own line class. A line found by the search above is used whatever
                // its class.
                case "V7":

                    if (cl == null)
                    {
                        // The new id goes into parameters before the line is constructed, so that
                        // the line can report it through GetCommLineId, which gives the key used
                        // in CommLines.
                        parameters.Add("CommunicationLineId", GetNextCommLineId().ToString());
                        cl = new FentevoCommunicationLine(parameters);

                        // Processing starts only when the line was actually inserted. If the key
                        // were already present, the line would still be used below but would not
                        // be started.
                        if (CommLines.TryAdd(cl.GetCommLineId(), cl))
                        {
                            cl.StartOperationProcessing();
                        }
                    }

                    if (cc == null)
                    {
                        // The controller takes the registry id and is configured from the same
                        // parameters and time zone. It is then wrapped with those parameters so
                        // the line can hold both.
                        FentevoV7Controller cont = new FentevoV7Controller(id);
                        cont.Add(parameters, timeZone);
                        cc = new ControllerContainer(cont, parameters);
                        // Attached last, so the line only ever sees a controller whose Add has
                        // already run.
                        cl.Add(cc);
                    }

                    break;
                #endregion

                #region V9 controller
                case "V9":

                    if (cl == null)
                    {
                        parameters.Add("CommunicationLineId", GetNextCommLineId().ToString());
                        // A V9 line is created even when the parameters came from a caller that
                        // passed a line of another class to the search above.
                        cl = new FentevoCommunicationLineV9(parameters);

                        if (CommLines.TryAdd(cl.GetCommLineId(), cl))
                        {
                            cl.StartOperationProcessing();
                        }
                    }

                    if (cc == null)
                    {
                        FentevoV9Controller cont = new FentevoV9Controller(id);

                        cont.Add(parameters, timeZone);
                        cc = new ControllerContainer(cont, parameters);

                        cl.Add(cc);
                    }

                    break;
                #endregion

                #region Standalone Card Reader
                case "StandaloneReader":
                    // A reader without a matching line gets a V7 stream line of its own.
                    if (cl == null)
                    {
                        parameters.Add("CommunicationLineId", GetNextCommLineId().ToString());
                        cl = new FentevoCommunicationLine(parameters);

                        if (CommLines.TryAdd(cl.GetCommLineId(), cl))
                        {
                            cl.StartOperationProcessing();
                        }
                    }

                    if (cc == null)
                    {
                        // Built like the V7 case but as a reader controller, on the same line
                        // class.
                        FentevoStandaloneReaderController cont = new FentevoStandaloneReaderController(id);
                        cont.Add(parameters, timeZone);
                        cc = new ControllerContainer(cont, parameters);

                        cl.Add(cc);
                    }
                    break;
                #endregion

                #region SDK Controller
                case "ZKProSDK":

                    if (cl == null)
                    {
                        parameters.Add("CommunicationLineId", GetNextCommLineId().ToString());
                        cl = new FentevoCommunicationLineZKProSDK(parameters);

                        if (CommLines.TryAdd(cl.GetCommLineId(), cl))
                        {
                            cl.StartOperationProcessing();
                        }
                    }

                    if (cc == null)
                    {
                        ZKProSDK cont = new ZKProSDK(id);

                        cont.Add(parameters, timeZone);
                        cc = new ControllerContainer(cont, parameters);

                        // Unlike the other kinds, the ZK controller connects here, before it is
                        // attached to its line.
                        cont.Connect();
                        cl.Add(cc);
                    }
                    break;
                // Reached for any other type string. Matching is exact and case-sensitive, so "v7"
                // is rejected.
                default:
                    throw new FentevoException("AddController:  Controller " + id + " has invalid communication type " + type + ".");
                #endregion

            }

            return id;
        }

        /// <summary>
        /// The lookup, removal, id release and line disposal all happen under Locker. Lookups such
        /// as GetControllerContainer do not take the lock. Throws FentevoException if no line holds
        /// the id.
        /// </summary>
        public void RemoveController(int id)
        {
            lock (Locker)
            {
                IFentevoCommunicationLine cl = null;
                ControllerContainer cc = null;
                // find commline for controller
                foreach (IFentevoCommunicationLine cll in CommLines.Values)
                {
                    // Stops at the first line that holds the id. cc keeps whatever the last
                    // GetController call wrote to it, and the null test below depends on that.
                    if (cll.GetController(id, out cc))
                    {
                        cl = cll;
                        break;
                    }
                }

                if (cc == null)
                {
                    throw new FentevoException("RemoveController: Controller " + id + " is not added to JHM.");
                }

                if (cl == null)
                {
                    throw new FentevoException("RemoveController: No communication line in JHM for Controller " + id);
                }

                // remove controller from commline
                cl.RemoveAndDisposeController(id);

                // reservedIds.Remove is atomic since it is within locked section, but can not be called inside commline.RemoveAndDisposeController
                // because it is not itself in a locked section
                reservedIds.Remove(id);

                // check if commline has any other controllers and release it, dispose is called because of
                // concurrent commline operation processing
                if ((!cl.IsPingProcessing()) && (!cl.HasAnyControllers()))
                {
                    // The line is disposed before it is taken out of CommLines. A line that is
                    // still pinging for discovery stays registered even when it is empty, so
                    // FindControllersV9 can keep using it across its per-address removals.
                    cl.Dispose();
                    IFentevoCommunicationLine tempCl;
                    CommLines.TryRemove(cl.GetCommLineId(), out tempCl);
                }
            }
        }

        /// <summary>
        /// Looks the container up without taking Locker and leaves it attached to its line.
        /// ReConnectController is the matching call that brings it back.
        /// </summary>
        public void TempDisconnectController(int id)
        {
            ControllerContainer cc = GetControllerContainer(id);

            if (cc == null)
            {
                throw new FentevoException("TempDisconnectController: Controller " + id + " is not added to JHM.");
            }
            cc.TempDisconnect();
        }

        /// <summary>
        /// Same lookup and exception as TempDisconnectController.
        /// </summary>
        public void ReConnectController(int id)
        {
            ControllerContainer cc = GetControllerContainer(id);

            if (cc == null)
            {
                throw new FentevoException("ReConnectController: Controller " + id + " is not added to JHM.");
            }
            cc.ReConnect();
        }

        #endregion

        #region Methods (Communication Line <=> Controller)
        /// <summary>
        /// Sets ControllerId and ControllerC on the operation, then queues it on the first line
        /// that holds cId. Returns false, and leaves the operation untouched, when no line holds
        /// it.
        /// </summary>
        public bool AddOperation(int cId, FentevoOperationBase operation)
        {
            bool Success = false;
            foreach (FentevoCommunicationLineBase cl in CommLines.Values)
            {
                ControllerContainer controllerC;
                if (cl.GetController(cId, out controllerC))
                {
                    operation.ControllerId = cId;
                    operation.ControllerC = controllerC;
                    cl.AddOperation(operation);
                    Success = true;
                    break;
                }
            }
            return Success;
        }

        /// <summary>
        /// Returns whatever the first line holding cId reports for operations of the given type, or
        /// 0 when no line holds the controller.
        /// </summary>
        public int ControllerHasOperation(int cId, Type type)
        {
            int r = 0;
            foreach (FentevoCommunicationLineBase cl in CommLines.Values)
            {
                if (cl.HasController(cId))
                {
                    r = cl.HasOperationOnController(cId, type);
                    break;
                }
            }
            return r;
        }

        /// <summary>
        /// Each line is cast to FentevoCommunicationLineBase by the foreach, as in the other scans
        /// in this class.
        /// </summary>
        public bool HasController(int cId)
        {
            foreach (FentevoCommunicationLineBase cl in CommLines.Values)
            {
                if (cl.HasController(cId))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the controller inside the first matching container, or null when no line holds
        /// cId.
        /// </summary>
        public IFentevoController GetController(int cId)
        {
            ControllerContainer controllerContainer;
            foreach (FentevoCommunicationLineBase cl in CommLines.Values)
            {
                if (cl.GetController(cId, out controllerContainer))
                {
                    return controllerContainer.Controller;
                }
            }
            return null;
        }

        /// <summary>
        /// Same scan as GetController, but returns the container, which AddController and the
        /// connect methods need.
        /// </summary>
        private ControllerContainer GetControllerContainer(int cId)
        {
            ControllerContainer controllerContainer;
            foreach (FentevoCommunicationLineBase cl in CommLines.Values)
            {
                if (cl.GetController(cId, out controllerContainer))
                {
                    return controllerContainer;
                }
            }
            return null;
        }


        /// <summary>
        /// Unlike the other lookups, this does not stop at the first match, so every line that
        /// holds cId is marked.
        /// </summary>
        public void ControlerEventsSaved(int cId)
        {
            foreach (FentevoCommunicationLineBase cl in CommLines.Values)
            {
                if (cl.HasController(cId))
                {
                    cl.SetControllerEventsSaved(cId);
                }
            }
        }
        #endregion

        #region Methods (Start/Stop)

        /// <summary>
        /// Restarts processing only on lines already registered. Stop clears CommLines, so after a
        /// Stop this starts nothing, and controllers have to be added again. A second call while
        /// running just logs and returns.
        /// </summary>
        public void Start()
        {
            if (!Stopped)
            {
                logger.LogMessage(m.XPelmeRiaManager.Msg2006, "JHM already Started...", "", "Start");
                return;
            }

            Stopped = false;
            logger.LogMessage(m.XPelmeRiaManager.Msg2006, "JHM Starting...", "", "Start");
            foreach (FentevoCommunicationLineBase cl in CommLines.Values)
            {
                cl.StartOperationProcessing();
            }
        }

        /// <summary>
        /// Order matters: event delivery is switched off first, then the stop flag is set under
        /// Locker, then after a pause every line is disposed in parallel and the registry is
        /// cleared. Calling it when already stopped only logs.
        /// </summary>
        public void Stop()
        {
            logger.LogMessage(m.XPelmeRiaManager.Msg2006, "JHM Stopping...", "", "Stop");
            if (Stopped)
                return;

            // StopGetEvents sleeps for 200 ms itself, so a running Stop takes at least 1.2 s
            // before any line is disposed.
            StopGetEvents();

            lock (Locker)
            {
                SignalStop = true;
            }

            Thread.Sleep(1000);

            // Serial port may need up to 3300ms to finish last operation
            // so multiple threads are used to force parallel shutdown and not wait for each one in sequence

            List<Thread> threads = new List<Thread>();
            foreach (KeyValuePair<int, IFentevoCommunicationLine> kvp in CommLines)
            {
                IFentevoCommunicationLine tempCl = kvp.Value;
                // Each iteration copies its line into tempCl, so each thread's lambda disposes its
                // own line.
                Thread thread = new Thread(() => { tempCl.Dispose(); });
                // Background threads don't keep the process alive, but the Join below still waits
                // for each one.
                thread.IsBackground = true;
                thread.Start();
                threads.Add(thread);
            }

            // wait for all dispose threads
            threads.ForEach(t => t.Join());
            threads.Clear();

            // nondefault commlines were removed when controller was removed
            // and default commlines when ping operation has finished, 
            // but just to be sure that commlines are empty on next JHM.Start(),
            // call CommLines.Clear() since Dispose() has finished any running communication line worker thread.
            CommLines.Clear();

            // Set only after every dispose thread has joined and the registry is empty.
            Stopped = true;
        }
        #endregion

        /// <summary>
        /// Concatenates each line's statuses in the order CommLines enumerates them. Returns an
        /// empty list when no lines are registered.
        /// </summary>
        public List<FentevoDeviceStatus> GetDeviceStatuses()
        {
            List<FentevoDeviceStatus> statuses = new List<FentevoDeviceStatus>();
            foreach (FentevoCommunicationLineBase cl in CommLines.Values)
            {
                statuses.AddRange(cl.GetDeviceStatuses());
            }
            return statuses;
        }

        /// <summary>
        /// Only lines registered now are switched on; a line created later by AddController gets no
        /// handler until this runs again. GetEventsOn is set to true even when OnGetEvents is null.
        /// </summary>
        public void StartGetEvents()
        {
            foreach (FentevoCommunicationLineBase cl in CommLines.Values)
            {
                cl.OnGetEvents = OnGetEvents;
                cl.GetEventsOn = true;
            }
        }

        /// <summary>
        /// Both the handler and the flag are cleared on each line. Stop and FindControllers call
        /// this and so wait the 200 ms each time.
        /// </summary>
        public void StopGetEvents()
        {
            foreach (FentevoCommunicationLineBase cl in CommLines.Values)
            {
                cl.OnGetEvents = null;
                cl.GetEventsOn = false;
            }
            Thread.Sleep(200);
        }

        /// <summary>
        /// discoverType is lowercased and compared with all, socket, usb and serial, so any other
        /// value returns an empty list. Results come in socket, USB, serial order. A USB
        /// enumeration failure is logged and adds nothing, while a failure in the network or serial
        /// enumeration propagates to the caller.
        /// </summary>
        public List<PelmeRiaDiscoveryCommunicationLine> FindCommunicationLines(String discoverType = "all")
        {
            List<PelmeRiaDiscoveryCommunicationLine> commLines = new List<PelmeRiaDiscoveryCommunicationLine>();

            if (discoverType.ToLower() == "all" || discoverType.ToLower() == "socket")
            {
                List<DiscoveredSpider> list = FentevoTibboDiscovery.GetAllNetDeviceList();

                foreach (DiscoveredSpider spider in list)
                {
                    PelmeRiaDiscoveryCommunicationLine commLine = new PelmeRiaDiscoveryCommunicationLine();
                    /* Base*/
                    commLine.Transport = "Socket";

                    /* Socket */
                    commLine.MAC = spider.MAC;
                    commLine.FormattedMAC = spider.FormattedMAC;
                    commLine.IP = spider.IPAddress;
                    commLine.Port = spider.Port;
                    commLine.NetMask = spider.NetMask;
                    commLine.Gateway = spider.Gateway;
                    commLine.IsDHCP = spider.isDhcp;
                    commLine.ConnectedFromIP = spider.ConnectedFromIP;
                    commLine.ConnectedFromIPisDhcp = spider.ConnectedFromIPisDhcp;
                    commLine.Version = spider.Version;
                    commLine.Name = spider.Name;
                    // Each socket field is copied straight from the discovery record; Timeout
                    // takes the record's NetTimeout.
                    commLine.Timeout = spider.NetTimeout;

                    commLines.Add(commLine);
                }
            }

            if (discoverType.ToLower() == "all" || discoverType.ToLower() == "usb")
            {
                List<String> usbSerialNumbers = new List<string>();
                try
                {
                    usbSerialNumbers = FentevoUSBCommunicationStream.Enumerate();
                }
                catch (Exception ex)
                {
                    logger.LogMessage(m.XPelmeRiaManager.Msg2002, "FentevoUSBCommunicationStream.Enumerate FAILED ", "discoverType = " + discoverType, "FindCommunicationLines", ex, -1);
                }

                foreach (String usbSerialNumber in usbSerialNumbers)
                {
                    PelmeRiaDiscoveryCommunicationLine commLine = new PelmeRiaDiscoveryCommunicationLine();
                    /* Base*/
                    commLine.Transport = "USB";

                    /* USB */
                    commLine.UsbSerial = usbSerialNumber;

                    commLines.Add(commLine);
                }
            }

            if (discoverType.ToLower() == "all" || discoverType.ToLower() == "serial")
            {
                Dictionary<String, String> comPorts = FentevoSerialPortCommunicationStream.Enumerate();

                foreach (KeyValuePair<String, String> comPort in comPorts)
                {
                    PelmeRiaDiscoveryCommunicationLine commLine = new PelmeRiaDiscoveryCommunicationLine();
                    /* Base */
                    commLine.Transport = "SerialPort";

                    /* COM Port */
                    commLine.Port = comPort.Key;
                    // For serial ports the dictionary key becomes Port and its value is stored in
                    // UsbSerial.
                    commLine.UsbSerial = comPort.Value;


                    commLines.Add(commLine);
                }
            }

            return commLines;
        }

        /// <summary>
        /// Scans with a throwaway V7 controller with id 1 and address 1, configured from the
        /// discovered line. Nothing is registered in CommLines. Any registered line that accepts
        /// the same parameters is closed before and after the scan, and each result gets commLine
        /// attached.
        /// </summary>
        public List<PelmeRiaDiscoveryController> FindControllersV7(PelmeRiaDiscoveryCommunicationLine commLine, OperationProgress.OnProgress progressCallback = null, Boolean searchOnlyTerminals = false)
        {
            List<PelmeRiaDiscoveryController> controllers = new List<PelmeRiaDiscoveryController>();

            // Create a temp V7 controller (we still don't have required parameters to create a comm line and controller to JHM)
            FentevoV7Controller controller = new FentevoV7Controller(1);
            FentevoData parameters = new FentevoData();
            parameters.Add("Transport", commLine.Transport);
            parameters.Add("Address", "1");
            if (commLine.Transport == "Socket")
            {
                parameters.Add("Host", commLine.IP);
                parameters.Add("Port", commLine.Port);
            }
            else if (commLine.Transport == "SerialPort")
            {
                parameters.Add("Port", commLine.Port);
                parameters.Add("SerialBaud", commLine.BaudRate);
                parameters.Add("SerialParity", commLine.Parity);
                parameters.Add("SerialStop", commLine.StopBits);
            }
            else
            {
                // Take the UsbSerial for Transport USB Mobile
                parameters.Add("USBSerialNumber", commLine.UsbSerial);
                // USB, and any transport other than Socket and SerialPort, lands here and also
                // takes the serial framing values.
                parameters.Add("SerialBaud", commLine.BaudRate);
                parameters.Add("SerialParity", commLine.Parity);
                parameters.Add("SerialStop", commLine.StopBits);
            }
            controller.Add(parameters);

            // Close existing comm lines before searching for controllers

            foreach (KeyValuePair<int, IFentevoCommunicationLine> kvp in CommLines)
            {
                if (kvp.Value.BelongsTo(parameters))
                    kvp.Value.Close();
            }

            // Find controllers
            List<PelmeRiaDiscoveryController> foundControllers = null;
            // With searchOnlyTerminals the kinds passed are only ControllerKind.Terminal;
            // otherwise null is passed as the kind list.
            if (searchOnlyTerminals)
                foundControllers = controller.FindControllers(progressCallback, new ControllerKind[] { ControllerKind.Terminal });
            else
                foundControllers = controller.FindControllers(progressCallback, null);

            foreach (PelmeRiaDiscoveryController foundController in foundControllers)
            {
                foundController.CommLine = commLine;
                controllers.Add(foundController);
            }

            // Close existing comm lines also after searching for controllers,
            // so the connection used by the temp controller is not left open

            foreach (KeyValuePair<int, IFentevoCommunicationLine> kvp in CommLines)
            {
                if (kvp.Value.BelongsTo(parameters))
                    kvp.Value.Close();
            }

            return controllers;
        }

        /// <summary>
        /// Unlike the V7 path, this uses a real registered V9 line. It reuses or creates the line
        /// and pings it for responding addresses. For each address it registers a V9 controller,
        /// reads that device's settings into a discovery record, and removes the controller again.
        /// Progress is reported per address and then as 100 with ExitCode 0.
        /// </summary>
        public List<PelmeRiaDiscoveryController> FindControllersV9(PelmeRiaDiscoveryCommunicationLine commLine, OperationProgress.OnProgress progressCallback = null, Boolean searchOnlyTerminals = false)
        {
            logger.LogMessage(m.XPelmeRiaManager.Msg1004, "IN", "Host=" + commLine.IP + " Address=" + commLine.Address, "FindControllersV9", null, 3);

            // Result
            List<PelmeRiaDiscoveryController> controllers = new List<PelmeRiaDiscoveryController>();

            // Call ping on communication line
            OperationProgress progress = new OperationProgress();

            // the Bus value is either "Controller" or "Reader"
            Boolean isReader = (commLine.Bus == "Reader");

            // Create a temp V9 on the current comm line
            // Use this controller to ping devices
            // A discovered line names its transport Socket or SerialPort; the V9 line takes the SDK's names.
            string transport = commLine.Transport == "Socket" ? "ETHERNET" : commLine.Transport == "SerialPort" ? "SERIAL" : commLine.Transport;
            FentevoData parameters = new FentevoData();
            parameters.Add("Transport", transport);
            parameters.Add("Address", commLine.Address);
            // Socket
            parameters.Add("Host", commLine.IP);
            parameters.Add("Port", commLine.Port);
            // Serial
            parameters.Add("ComCommunicationTimeout", "2000");
            parameters.Add("SerialBaud", commLine.BaudRate);
            parameters.Add("SerialParity", commLine.Parity);
            parameters.Add("SerialStop", commLine.StopBits);
            // Bus
            parameters.Add("Bus", commLine.Bus);

            // The key is added only when the flag is set and key bytes are present.
            if (commLine.useCustomV9CommKey && commLine.customV9CommKey != null)
            {
                // convert the byte array to a base64 string and use it as a parameter for the comm line key
                parameters.Add("KeyV9Current", Convert.ToBase64String(commLine.customV9CommKey));
            }

            // FirstOrDefault on an empty sequence returns a default KeyValuePair whose Value is
            // null, which is what the null test below relies on.
            FentevoCommunicationLineV9 cl = (FentevoCommunicationLineV9)(CommLines.Where(l => l.Value.BelongsTo(parameters)).FirstOrDefault().Value);
            if (cl == null)
            {
                // A line created here stays registered after the search unless a later
                // RemoveController finds it empty with no ping running.
                parameters.Add("CommunicationLineId", GetNextCommLineId().ToString());
                cl = new FentevoCommunicationLineV9(parameters);
                if (CommLines.TryAdd(cl.GetCommLineId(), cl))
                {
                    cl.StartOperationProcessing();
                }
            }

            try
            {
                // Realtime bus devices first
                Byte[] rtbusAddresses = new byte[0];

                // Poll reader bus on the given reader address, otherwise ping from address 0
                Byte pingAddress = 0;
                if (isReader)
                {
                    // On a reader bus the line's own address is pinged. If it does not parse as a
                    // byte, TryParse leaves pingAddress at 0, the same value a controller bus
                    // uses.
                    Byte.TryParse(commLine.Address, out pingAddress);
                }

                // Returns the addresses that answered. An empty array skips the loop, leaving only
                // the final 100 percent report.
                rtbusAddresses = cl.Ping(pingAddress);

                logger.LogMessage(m.XPelmeRiaManager.Msg1006, "Ping responses count: " + rtbusAddresses.Count(), "", "FindControllersV9", null, 6);

                // Marks the line as pinging, so the RemoveController call at the end of each
                // iteration does not dispose the line while addresses remain.
                cl.PingProcessingStarted();

                // Poll RT bus devices for settings
                for (int i = 0, l = rtbusAddresses.Length; i < l; i++)
                {
                    Byte address = rtbusAddresses[i];

                    logger.LogMessage(m.XPelmeRiaManager.Msg1006, "Getting device info, addr: " + address, "", "FindControllersV9", null, 6);

                    // Carries the same transport fields as the ping parameters, but Address is the
                    // responding device's address, and on a reader bus ReaderAddress is added as
                    // well.
                    parameters = new FentevoData();
                    parameters.Add("Transport", transport);
                    parameters.Add("Address", address.ToString());
                    // Socket
                    parameters.Add("Host", commLine.IP);
                    parameters.Add("Port", commLine.Port);
                    // Serial
                    parameters.Add("ComCommunicationTimeout", "2000");
                    parameters.Add("SerialBaud", commLine.BaudRate);
                    parameters.Add("SerialParity", commLine.Parity);
                    parameters.Add("SerialStop", commLine.StopBits);
                    // Bus
                    parameters.Add("Bus", commLine.Bus);
                    if (isReader)
                    {
                        parameters.Add("ReaderAddress", address.ToString());
                    }

                    // Find communication line to which the parameters belong,
                    // add it if it does not exist, add the controller
                    Int32 controllerId = AddController(0, "V9", parameters);
                    try
                    {
                        // Ask device for settings
                        // Find the corresponsing device for the current controller,
                        // AddController will not setup the controller type on
                        // discovery if the parameter are not valid, so for invalid
                        // controller the FirstOrDefault will return null
                        ControllerContainer controllerContainer = null;
                        foreach (FentevoCommunicationLineBase commLine2 in CommLines.Values)
                        {
                            if (commLine2.GetController(controllerId, out controllerContainer))
                            {
                                break;
                            }
                        }

                        if (controllerContainer != null)
                        {
                            // Reads the device's settings; isReader and the address tell the
                            // controller which bus device to ask.
                            FentevoData settingsData = controllerContainer.Controller.GetSettings(isReader, address);

                            string deviceModel = settingsData.Get("Model", true);
                            if (deviceModel != null)
                            {
                                // test for contr/reader kind
                                var dev = FentevoDevices.GetByControllerModel(deviceModel);
                                // With searchOnlyTerminals, a device whose model maps to another
                                // kind gives no record, but it is still removed in the finally
                                // block.
                                if (!searchOnlyTerminals || dev.controllerKind == ControllerKind.Terminal)
                                {
                                    // convert the DeviceType to its text repr, if the DeviceType is not valid, leave it as number
                                    string deviceType = settingsData.Get("DeviceType", true);
                                    int deviceTypeNumber;
                                    // For example, "3" becomes the enum name when 3 is a defined
                                    // ControllerDeviceType value. An undefined number or
                                    // non-numeric text is kept as it is.
                                    if (int.TryParse(deviceType, out deviceTypeNumber))
                                    {
                                        if (Enum.IsDefined(typeof(ControllerDeviceType), deviceTypeNumber))
                                        {
                                            deviceType = ((ControllerDeviceType)deviceTypeNumber).ToString();
                                        }
                                    }

                                    PelmeRiaDiscoveryController contr = new PelmeRiaDiscoveryController();
                                    contr.CommLine = commLine;
                                    contr.Address = address.ToString();
                                    contr.Model = deviceModel;
                                    // Assembled as major.minor.build, so settings 2, 1 and 15 give
                                    // "2.1.15".
                                    contr.Version = settingsData.Get("VersionMajor", true) + "." + settingsData.Get("VersionMinor", true) + "." + settingsData.Get("BuildVersion", true);
                                    contr.Mode = deviceType;
                                    contr.MemoryCapacity = settingsData.Get("MemoryCapacity", true);

                                    // The cast relies on the container having been built by the V9
                                    // case of AddController.
                                    contr.commercialName = ((FentevoV9Controller)controllerContainer.Controller).GetCommercialNameIfSet();

                                    controllers.Add(contr);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure for one address is logged and the loop moves on to the next;
                        // the finally block still removes the controller.
                        logger.LogMessage(m.XPelmeRiaManager.Msg2002, "FindControllersV9 Exception ", "", "FindControllersV9", ex, -1);
                    }
                    finally
                    {
                        // try and catch is used to make sure the controller is removed in case of exception 
                        // to prevent adding twice (e.g cannot connect to reader when adding another controller with same port)
                        if (rtbusAddresses.Length == i + 1) cl.PingProcessingFinished();
                        // On the last address ping processing is marked finished first, so this
                        // removal may dispose the line once it holds no controllers. Removals for
                        // earlier addresses leave the line in place.
                        RemoveController(controllerId);
                    }

                    if (progressCallback != null)
                    {
                        // With 4 addresses, for example, the reports after each are 25, 50, 75 and
                        // 100.
                        progress.Progress = (int)(((i + 1) * 100.0f) / rtbusAddresses.Length);
                        progressCallback(progress);
                    }
                }
            }
            finally
            {

            }

            progress.Progress = 100;
            progress.ExitCode = 0;
            if (progressCallback != null)
            {
                progressCallback(progress);
            }

            return controllers;
        }

        /// <summary>
        /// Wraps the single line in a list so it goes through the same threaded search, including
        /// the pause and restart of event polling.
        /// </summary>
        public List<PelmeRiaDiscoveryController> FindControllers(PelmeRiaDiscoveryCommunicationLine commLine, OperationProgress.OnProgress progressCallback = null, Boolean searchOnlyTerminals = false)
        {
            // uses FindControllers(List<commlines>...) method, but only with given commLine passed
            List<PelmeRiaDiscoveryCommunicationLine> commLines = new List<PelmeRiaDiscoveryCommunicationLine>();
            commLines.Add(commLine);
            return FindControllers(commLines, progressCallback, searchOnlyTerminals);
        }

        /// <summary>
        /// Searches each distinct line on its own background thread, the V9 or V7 way according to
        /// the protocol of a matching registered line, and merges the per-line results after all
        /// threads join. Event polling is stopped first and then turned on for every registered
        /// line, whether or not it was on before.
        /// </summary>
        public List<PelmeRiaDiscoveryController> FindControllers(List<PelmeRiaDiscoveryCommunicationLine> commLines, OperationProgress.OnProgress progressCallback = null, Boolean searchOnlyTerminals = false)
        {
            // controllers is a concurrent collection, relatively suitable for multi thread multi comm lines parallel searching
            ConcurrentBag<List<PelmeRiaDiscoveryController>> result = new ConcurrentBag<List<PelmeRiaDiscoveryController>>();

            // stop getting events for the duration of controller discovery(it doesn't interfere), 
            // for example a UDP log may be polled on port 1001, TCP on port 1000. 
            // If controller with different IP, that is being searched for events in Discovery mode, 
            // has port 1001 set, polled UDP log would contain data of another controller, which produces errors.
            StopGetEvents();

            List<Thread> threads = new List<Thread>();
            ConcurrentDictionary<string, int> discoveryProgress = new ConcurrentDictionary<string, int>();
            // A line is kept when the first non-null of IP, UsbSerial and Port is non-empty.
            // Entries with the same three values are reduced to the first. An entry whose IP is an
            // empty string is dropped even if Port is set, because ?? only skips null.
            var communicationLinesGrouped = commLines
                .Where(l => !string.IsNullOrEmpty(l.IP ?? l.UsbSerial ?? l.Port))
                .GroupBy(l => new { l.IP, l.UsbSerial, l.Port })
                .Select(l => l.First());
            foreach (PelmeRiaDiscoveryCommunicationLine commLine in communicationLinesGrouped)
            {
                logger.LogMessage(m.XPelmeRiaManager.Msg1004, "IN", "commLines.Count = " + commLines.Count, "FindControllers");

                PelmeRiaDiscoveryCommunicationLine cl = commLine;
                // Uses the same expression as the filter above, so the key is never null or empty
                // here.
                string commLineKey = cl.IP ?? cl.UsbSerial ?? cl.Port;  // get description of commLine to track its discovery progress

                FentevoData commParameters = new FentevoData();
                commParameters.Add("Transport", cl.Transport);
                commParameters.Add("Address", cl.Address);
                if (cl.Transport == "Socket")
                {
                    commParameters.Add("Host", cl.IP);
                    commParameters.Add("Port", cl.Port);
                }
                else if (cl.Transport == "SerialPort")
                {
                    commParameters.Add("Port", cl.Port);
                    commParameters.Add("SerialBaud", cl.BaudRate);
                    commParameters.Add("SerialParity", cl.Parity);
                    commParameters.Add("SerialStop", cl.StopBits);
                }
                else
                {
                    // USB properties
                    commParameters.Add("USBSerialNumber", cl.UsbSerial);
                    commParameters.Add("SerialBaud", cl.BaudRate);
                    commParameters.Add("SerialParity", cl.Parity);
                    commParameters.Add("SerialStop", cl.StopBits);
                }


                // Protocol comes from a registered line that accepts these parameters, the last
                // one if several do. With no match, the discovered line keeps the protocol it
                // already had; this writes to the caller's object.
                foreach (KeyValuePair<int, IFentevoCommunicationLine> kvp in CommLines.Where(l => l.Value.BelongsTo(commParameters)))
                {
                    cl.Protocol = kvp.Value.GetProtocol();
                }

                // cl, commLineKey and the shared collections are captured per iteration, so each
                // thread searches its own line.
                var thread = new Thread(() =>
                {
                    OperationProgress.OnProgress progress = threadProgress =>
                    {
                        // Total progress is the integer mean over the lines that have reported so
                        // far; for example, lines at 100 and 50 give 75. progressCallback is
                        // invoked from the discovery threads and may run on several at once.
                        discoveryProgress.AddOrUpdate(commLineKey, threadProgress.Progress, (key, value) => threadProgress.Progress);
                        if (progressCallback != null && discoveryProgress.Count > 0)
                        {
                            OperationProgress totalProgress = new OperationProgress();
                            totalProgress.Progress = discoveryProgress.Sum(p => p.Value) / discoveryProgress.Count;
                            progressCallback(totalProgress);
                        }
                    };

                    try
                    {
                        // Anything other than the exact string V9, including null, goes the V7
                        // way.
                        if (cl.Protocol == "V9")
                        {
                            result.Add(FindControllersV9(cl, progress, searchOnlyTerminals));
                        }
                        else
                        {
                            result.Add(FindControllersV7(cl, progress, searchOnlyTerminals));
                        }
                    }
                    catch (Exception ex)
                    {
                        // A line whose search fails gives no controllers; the other lines go on.
                        logger.LogMessage(m.XPelmeRiaManager.Msg2002, "FindControllers Exception ", "commLine = " + commLineKey, "FindControllers", ex, -1);
                    }
                });
                thread.IsBackground = true;
                thread.Start();
                threads.Add(thread);
            }
            // wait for all discovery threads to complete
            threads.ForEach(t => t.Join());

            var oProgress = new OperationProgress();
            oProgress.Progress = 100;
            oProgress.ExitCode = 0;
            if (progressCallback != null)
            {
                progressCallback(oProgress);
            }

            // Events are switched back on only after every discovery thread has finished.
            StartGetEvents();

            // Flattens the per-line lists. Their order follows the bag's enumeration, not the
            // order of the input lines.
            var controllers = result.SelectMany(c => c).ToList();
            return controllers;               // combine result bags into List
        }
        /// <summary>
        /// Forwards to every registered line; nothing on the manager itself is cleared.
        /// </summary>
        public void ClearControllersStatusData()
        {
            foreach (FentevoCommunicationLineBase cl in CommLines.Values)
            {
                cl.ClearControllersStatusData();
            }
        }


        #region Status
        /// <summary>
        /// True when each line's Operations reports completion. With no lines registered, All
        /// returns true.
        /// </summary>
        public bool IsIdle()
        {
            return CommLines.All(line => line.Value.Operations.IsCompleted());
        }
        #endregion
        #region IDisposable Members

        /// <summary>
        /// Releases nothing itself; lines are disposed only by Stop or by RemoveController.
        /// </summary>
        public void Dispose()
        {
        }
        #endregion
    }
}
