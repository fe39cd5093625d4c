/*
 * Runs the queued operations of one communication line shared by several controllers, with the
 * controllers kept by id in a concurrent dictionary. A threading timer calls ProcessOperations,
 * which takes a monitor on the instance and stops the timer. If GetEventsOn is set, it queues a
 * get-events operation for each controller that is due and has none pending. ExecuteAll then
 * drains the queue, running each operation on its controller and retrying failures while the
 * operation and the device status allow. Nothing runs until StartOperationProcessing is called.
 * After Dispose, the next tick disposes the timer instead of restarting it.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Collections.Generic;
using System.Collections.Concurrent;
using Fentevo.FentevoLib.Logger;

namespace PelmeRia.Manager
{
    public abstract class FentevoCommunicationLineBase
    {
        #region Initialization

        /// <summary>
        /// Used as both the due time and the period in milliseconds. Each tick stops the timer and
        /// restarts it when done, so the next run starts about 1 ms after the previous one
        /// finishes.
        /// </summary>
        private const int PROCESSING_INTERVAL = 1;
        private Timer ProcessingTimer;
        /// <summary>
        /// The constructor replaces this instance with one from the parameterless factory call.
        /// </summary>
        private IMessageLog logger = MessageLogFactory.GetMessageLogger(typeof(FentevoCommunicationLineBase));
        /// <summary>
        /// Created per instance in the constructor for derived classes. The processing loop locks
        /// the instance itself, not this object.
        /// </summary>
        protected object lineLocker;
        /// <summary>
        /// Set and cleared only by PingProcessingStarted and PingProcessingFinished. It is a plain
        /// bool with no locking.
        /// </summary>
        bool isPingProcessing = false;
        /// <summary>
        /// Keyed by controller id. It is concurrent because the timer thread enumerates it while
        /// other callers may add or remove controllers.
        /// </summary>
        protected ConcurrentDictionary<int, ControllerContainer> Controllers = new ConcurrentDictionary<int, ControllerContainer>();
        /// <summary>
        /// Type of the operation ExecuteAll is running, or null between operations.
        /// HasOperationOnController counts it so a running operation also counts as pending.
        /// </summary>
        Type CurrentExecutingOperationType = null;
        /// <summary>
        /// Set by Dispose. Each timer tick checks it to decide whether to restart or dispose the
        /// timer.
        /// </summary>
        bool Disposed = false;

        #endregion

        #region Additional properties

        /// <summary>
        /// Holds the "Transport" parameter. BelongsTo switches on it to pick which endpoint fields
        /// to compare.
        /// </summary>
        protected string Type { get; set; }
        protected string IPAddress { get; set; }
        protected string ComPort { get; set; }
        protected UInt16 SocketPort { get; set; }
        protected int CommLineId { get; set; }
        protected string USBSerialNumber { get; set; }
        protected string Protocol { get; set; }
        /// <summary>
        /// Filled by AddOperation and by the periodic get-events step, and drained by ExecuteAll on
        /// the timer thread.
        /// </summary>
        public FentevoOperationQueue Operations { get; set; }
        /// <summary>
        /// Receives the events collected by each get-events operation that ProcessOperations queues
        /// itself.
        /// </summary>
        public PelmeRiaManager.CallbackGetEvents OnGetEvents { get; set; } = null;
        public bool GetEventsOn { get; set; } = false;
        #endregion

        #region Constructors


        /// <summary>
        /// A null CommunicationLineId gives 0 through Convert.ToInt32. A non-numeric one throws
        /// FormatException before the queue and timer exist.
        /// </summary>
        public FentevoCommunicationLineBase(FentevoData parameters)
        {
            logger = MessageLogFactory.GetMessageLogger();

            lineLocker = new object();

            CommLineId = Convert.ToInt32(parameters.Get("CommunicationLineId"));
            Type = parameters.Get("Transport");
            Operations = new FentevoOperationQueue();

            // Created disabled: an infinite due time and period mean the callback never fires
            // until StartOperationProcessing changes it.
            ProcessingTimer = new Timer(ProcessOperations, null, Timeout.Infinite, Timeout.Infinite);
        }

        public string GetProtocol()
        {
            return Protocol;
        }

        public int GetCommLineId()
        {
            return CommLineId;
        }

        /// <summary>
        /// Builds a new list from the dictionary's values, so its order is unspecified and later
        /// changes to the dictionary do not affect it.
        /// </summary>
        public List<FentevoDeviceStatus> GetDeviceStatuses()
        {
            var l = new List<FentevoDeviceStatus>();
            foreach (ControllerContainer c in Controllers.Values)
            {
                l.Add(c.DeviceStatus);
            }
            return l;
        }

        /// <summary>
        /// Returns true only when the parameters describe the same endpoint as this line.
        /// Socket-style transports compare transport, host and port; serial transports compare
        /// transport and port name; USB compares the serial number. Any other Type returns false.
        /// </summary>
        public bool BelongsTo(FentevoData parameters)
        {
            switch (Type)
            {
                case "SocketController":
                    // Because of short-circuiting, Port is converted only after transport and host
                    // match. A non-numeric value or one outside 0–65535 then throws instead of
                    // returning false.
                    if (parameters.Get("Transport") == "SocketController" && parameters.Get("Host") == IPAddress && Convert.ToUInt16(parameters.Get("Port")) == SocketPort)
                    {
                        return true;
                    }
                    break;
                case "Socket":
                case "ETHERNET":
                case "ETHERNETNEW":
                    if (parameters.Get("Transport") == Type && parameters.Get("Host") == IPAddress && Convert.ToUInt16(parameters.Get("Port")) == SocketPort)
                    {
                        return true;
                    }
                    break;
                case "SerialPort":
                case "SERIAL":
                    if (parameters.Get("Transport") == Type && parameters.Get("Port") == ComPort)
                    {
                        return true;
                    }
                    break;
                case "USB":
                    if (parameters.Get("Transport") == "USB" && parameters.Get("USBSerialNumber") == USBSerialNumber)
                    {
                        return true;
                    }
                    break;
            }

            return false;
        }


        /// <summary>
        /// A missing id leaves c null, so nothing is logged or disposed. The container is removed
        /// before disposal, so later ticks no longer see it.
        /// </summary>
        public void RemoveAndDisposeController(int cId)
        {
            logger.LogMessage(Message.EnterMethod, "IN", "", MethodBase.GetCurrentMethod().Name, null, NLogLevel.trace);

            ControllerContainer c;
            Controllers.TryRemove(cId, out c);
            if (c != null)
            {
                logger.LogMessage(Message.EnterMethod, "IN", "Disposing controller " + cId, "", null, NLogLevel.trace);
                c.Dispose();
            }
        }

        public bool HasAnyControllers()
        {
            return Controllers.Any();
        }

        public bool HasController(int cId)
        {
            // Scans every entry and compares each controller's own GetId, not the dictionary key
            // the way GetController does.
            return Controllers.Any(c => (c.Value.Controller.GetId() == cId));
        }

        public bool GetController(int cId, out ControllerContainer controllerContainer)
        {
            return Controllers.TryGetValue(cId, out controllerContainer);
        }

        public void ClearControllersStatusData()
        {
            foreach (ControllerContainer c in Controllers.Values)
            {
                c.Controller.ClearStatus();
            }
        }

        /// <summary>
        /// Example: two queued get-events operations for controller 5, while a get-events operation
        /// is running, return 3. The running-type check compares only the type, not the controller
        /// id.
        /// </summary>
        public int HasOperationOnController(int cId, Type type)
        {
            var count = Operations.ContainsOperationForController(cId, type);
            if (CurrentExecutingOperationType == type)
            {
                count++;
            }
            return count;
        }

        public void SetControllerEventsSaved(int cId)
        {
            ControllerContainer c;
            if (GetController(cId, out c))
            {
                c.ControlerEventsSaved();
            }
        }

        public void StartOperationProcessing()
        {
            // The first tick comes after PROCESSING_INTERVAL milliseconds. The repeat period
            // barely matters, because each tick stops the timer first.
            ProcessingTimer.Change(PROCESSING_INTERVAL, PROCESSING_INTERVAL);
        }

        public void StopOperationProcessing()
        {
            ProcessingTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        public void AddOperation(FentevoOperationBase operation)
        {
            Operations.Add(operation);
        }

        /// <summary>
        /// Only execute if can lock the object. If already locked it means another thread is already executing
        /// the current method. To avoid blocking other coms for other controllers we ignoe execution for this
        /// timer round. Better to reschedule all operations but not very easy to implement so we leave it like that.
        /// Could also use eMonitor.TryEnter(type, milliseconds) to timeout instead of zero as parameter.
        /// </summary>
        /// <param name="stateInfo"></param>
        private void ProcessOperations(object stateInfo)
        {
            // Uses TryEnter with no timeout: if an earlier tick still holds the monitor, this tick
            // returns at once and does no work.
            if (Monitor.TryEnter(this) == true)
            {
                try
                {
                    // Returning here still runs the finally block, which disposes the timer and
                    // releases the monitor.
                    if (Disposed)
                        return;
                    // Stop timer to avoid more execution of the import thread while current thread is executing.
                    StopOperationProcessing();
                    // Request events periodically for all controllers
                    if (GetEventsOn)
                    {
                        foreach (ControllerContainer controller in Controllers.Values)
                        {
                            // A get-events operation is queued only if none is pending or running,
                            // so slow controllers do not build up a backlog of event requests.
                            if (HasOperationOnController(controller.Controller.GetId(), typeof(FentevoOperationGetEvents)) <= 0)
                            {
                                if (controller.ShouldGetEvents())
                                {
                                    FentevoOperationGetEvents op = new FentevoOperationGetEvents();
                                    // Forwards the collected events to OnGetEvents if a handler is
                                    // set, then disposes the finished operation.
                                    op.OnOperationDone += (o) =>
                                    {
                                        var operation = o as FentevoOperationGetEvents;
                                        if (OnGetEvents != null)
                                        {
                                            OnGetEvents(operation.Events);
                                        }
                                        o.Dispose();
                                    };
                                    // With Retry false, the do-while in ExecuteAll makes exactly
                                    // one attempt. A failure then leaves the operation marked
                                    // STATUS_ERROR.
                                    op.Retry = false;
                                    op.BatchExecute = false;
                                    op.ControllerId = controller.Controller.GetId();
                                    op.ControllerC = controller;
                                    Operations.Add(op);
                                }
                            }
                        }
                    }
                    // Execute all operations
                    ExecuteAll();
                }
                finally
                {
                    // The timer restarts before the monitor is released, so a tick that fires in
                    // between finds the lock held and skips.
                    if (!Disposed)
                    {
                        // Restart timer to regenerate thread.
                        StartOperationProcessing();
                    }
                    else
                    {
                        // The tick owns the timer's disposal; Dispose only sets the flag.
                        ProcessingTimer.Dispose();
                    }
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Keeps dequeuing until the queue is empty, including operations added while earlier ones
        /// run. A long queue delays the next timer tick.
        /// </summary>
        private void ExecuteAll()
        {
            FentevoOperationBase op;
            while (Operations.TryDequeue(out op))
            {
                object eResult;
                // Null entries are logged and skipped; no status is recorded for them.
                if (op == null)
                {
                    logger.LogMessage(Message.GeneralError, "General error", "Unexecutable operation, operation == null",
                        MethodBase.GetCurrentMethod().Name);
                    eResult = "General error Unexecutable operation, operation == null";
                    continue;
                }

                // Set before the controller check, so HasOperationOnController sees this type
                // while the operation runs.
                CurrentExecutingOperationType = op.GetType();
                var controller = op.ControllerC.Controller;
                if (controller == null)
                {
                    logger.LogMessage(Message.GeneralError, "Unexecutable operation, controller == null", "ControllerContainer=" + op.ControllerC.ToString(), MethodBase.GetCurrentMethod().Name);
                    eResult = "General error Unexecutable operation, controller == null";
                    continue;
                }
                // Runs at least once. With Retry true and AllwaysRetry false, it repeats until the
                // device status's ShouldRetry returns false. With AllwaysRetry true, it repeats
                // until ExecuteOn succeeds.
                do
                {
                    try
                    {
                        // On success the device status is marked good and the loop exits before
                        // Failure is reached.
                        eResult = op.ExecuteOn(controller);
                        op.ControllerC.DeviceStatus.Success();
                        break;
                    }
                    catch (FentevoExceptionCommunication jc)
                    {
                        // Each catch block writes a prefixed message into eResult, so the
                        // operation's final Message shows which exception kind ended the last
                        // attempt.
                        eResult = "JC Exception " + jc.Message;
                        logger.LogMessage(Message.CommunicationError, "Communication error on Controller Id = " + controller.GetId(), "",
                            MethodBase.GetCurrentMethod().Name, jc, NLogLevel.info);
                    }
                    catch (FentevoExceptionBadData jbd)
                    {
                        eResult = "JBD Exception " + jbd.Message;
                        logger.LogMessage(Message.CommunicationError, "Protocol error on Controller Id= " + controller.GetId() + " " + jbd.Message, "",
                            MethodBase.GetCurrentMethod().Name, null, NLogLevel.info);
                    }
                    catch (TimeoutException toe)
                    {
                        eResult = "TimeoutException " + toe.Message;
                        logger.LogMessage(Message.EnterMethod, "Timeout error on Controller Id= " + controller.GetId() + " " + toe.Message, "",
                            MethodBase.GetCurrentMethod().Name, null, NLogLevel.warn);
                    }
                    catch (Exception e)
                    {
                        eResult = "General error " + e.Message;
                        logger.LogMessage(Message.GeneralError, "General error on Controller Id= " + controller.GetId(), "",
                            MethodBase.GetCurrentMethod().Name, e, NLogLevel.info);
                    }

                    // Every catch branch stores a string in eResult, so the cast passes the
                    // message text to the device status.
                    op.ControllerC.DeviceStatus.Failure(eResult as string);

                    logger.LogMessage(Message.EnterMethod, "Communication error. Will retry operation: " + op.ToString() + " on " + op.ControllerId, "",
                        MethodBase.GetCurrentMethod().Name, null, NLogLevel.debug);
                }
                while (op.Retry && (op.AllwaysRetry || op.ControllerC.DeviceStatus.ShouldRetry()));

                // Unless op.Status already equals STATUS_OK, the operation is marked STATUS_ERROR
                // with the text of the last failure.
                if (op.Status != FentevoOperationBase.STATUS_OK)
                {
                    op.Status = FentevoOperationBase.STATUS_ERROR;
                    op.Message = eResult.ToString();
                }

                // Cleared so HasOperationOnController stops counting the finished type.
                CurrentExecutingOperationType = null;

            }
        }

        #endregion

        #region Necessary overrides

        /// <summary>
        /// Only sets the flag; the timer is disposed by the next tick that sees it.
        /// </summary>
        public void Dispose()
        {
            Disposed = true;
        }

        /// <summary>
        /// The base class only stores this flag and never reads it itself.
        /// </summary>
        public bool IsPingProcessing()
        {
            return isPingProcessing;
        }

        public void PingProcessingStarted()
        {
            isPingProcessing = true;
        }

        public void PingProcessingFinished()
        {
            isPingProcessing = false;
        }

        #endregion

    }
}
