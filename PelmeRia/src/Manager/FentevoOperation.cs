/*
 * Defines jobs that each run one command against a controller, plus a helper that hands a batch of
 * jobs to the manager and blocks until they finish or time out. Each job derives from
 * FentevoOperationBase, keeps its arguments in fields set by its constructor, and overrides Do
 * with one or more IFentevoController calls. ExecuteOn wraps Do, moving Status from PENDING
 * through ACTIVE to OK, and then fires OnOperationDone. Read jobs leave their results in public
 * fields, which callers read once IsCompleted, Wait or FentevoOperationGroup shows the job has
 * finished. Status is the state shared between the thread that runs ExecuteOn and any thread
 * waiting on it.
 */
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using PelmeRia.Controllers.ZK;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace PelmeRia.Manager
{
    /// <summary>
    /// FentevoOperationGroup - serija operacij od katerih čaka da se izvedejo
    ///                        med njimi pa da vmes izvaja še druge od osnove
    /// </summary>
    public class FentevoOperationGroup
    {
        /// <summary>
        /// Maps each job to the integer handed to JHM.AddOperation with it. Keys are compared by
        /// reference, because FentevoOperationBase does not override Equals, so one job object can
        /// appear at most once.
        /// </summary>
        private Dictionary<FentevoOperationBase, int> Operations;

        /// <summary>
        /// Timeout je v milisekundah
        /// </summary>
        private int Timeout;
        /// <summary>
        /// Manager that receives the jobs. The group only enqueues jobs through it and never runs a
        /// job itself.
        /// </summary>
        private PelmeRiaManager JHM;

        /// <summary>
        /// Log opravil
        /// </summary>
        private Fentevo.FentevoLib.Logger.IMessageLog logger = null;

        /// <summary>
        /// All the work happens in the constructor, because it ends by calling Do. Creating a group
        /// therefore blocks the calling thread until every job has finished or Timeout has run out.
        /// The caller supplies the dictionary, and the group keeps a reference to it rather than a
        /// copy.
        /// </summary>
        public FentevoOperationGroup(Dictionary<FentevoOperationBase, int> list, int timeout, PelmeRiaManager jhm)
        {
            logger = MessageLogFactory.GetMessageLogger();

            Operations = list;
            Timeout = timeout;
            JHM = jhm;
            Do();
        }

        /// <summary>
        /// Single-job form: wraps op and cid in a new one-entry dictionary, then blocks in Do
        /// exactly like the other constructor.
        /// </summary>
        public FentevoOperationGroup(FentevoOperationBase op, int cid, int timeout, PelmeRiaManager jhm)
        {
            logger = MessageLogFactory.GetMessageLogger();

            Operations = new Dictionary<FentevoOperationBase, int>();
            Operations[op] = cid;
            Timeout = timeout;
            JHM = jhm;
            Do();
        }

        /// <summary>
        /// Enqueues every job, then polls their Status strings every 200 ms. It stops when the map
        /// is empty, when no job is PENDING or ACTIVE, or when more than Timeout ms have passed
        /// since start. It returns nothing, so callers read each job's Status afterwards to learn
        /// whether it reached OK. For example, with Timeout 1000 and a job that never leaves
        /// PENDING, the loop sleeps about six times, then exits.
        /// </summary>
        private void Do()
        {
            logger.LogMessage(Message.JHM_Debug, "Do In", "", "FentevoOperationGroup");

            // Taken before enqueuing, so time spent in AddOperation counts against Timeout.
            DateTime start = DateTime.Now;

            //Prenase vsa opravila v opravilno vrsto
            foreach (var item in Operations)
            {
                // A failed AddOperation is logged and the loop goes on with the remaining jobs.
                // The failed job stays PENDING, so the wait below lasts the full Timeout unless
                // that job's Status changes some other way.
                try
                {
                    JHM.AddOperation(item.Value, item.Key);
                }
                catch (Exception ex)
                {
                    logger.LogMessage(Message.JHM_Error, "JHM.AddOperation exception", "", "FentevoOperationGroup", ex, -1);
                }
            }

            //Čaka 200ms dokler se operacija ne izvede
            while (Operations.Count > 0 &&
                   Operations.Any(o => o.Key.Status == FentevoOperationBase.STATUS_PENDING ||
                                 o.Key.Status == FentevoOperationBase.STATUS_ACTIVE) &&
                                 DateTime.Now.Subtract(start).TotalMilliseconds <= Timeout)
            {
                // The sleep comes before the status check, so even jobs that finish at once keep
                // the caller blocked for at least one 200 ms period. The deadline is checked only
                // after each sleep, so the total wait can run past Timeout by up to about 200 ms.
                Thread.Sleep(200);

                // Logs every job on each pass, including those already finished, as long as any
                // job is still open.
                foreach (var item in Operations)
                {
                    logger.LogMessage(Message.JHM_Debug, "Operation: " + item.Key.ToString() + "  status: " + item.Key.Status, item.Value.ToString(), "Do");
                }
            }

            // Logged both on success and on timeout; the message does not tell the two apart.
            logger.LogMessage(Message.JHM_Debug, "OperationGroup Done.", "", "Do");
        }
    }

    /// <summary>
    /// FentevoOperationBase - osnova opravila
    /// </summary>
    [XmlRoot("operation")]
    public class FentevoOperationBase : IDisposable
    {
        /// <summary>
        /// Status values. They are compared with ==, which for strings compares contents, so a
        /// Status read back from XML matches them as well. ExecuteOn only ever writes PENDING,
        /// ACTIVE and OK.
        /// </summary>
        public static string STATUS_PENDING = "PENDING";
        public static string STATUS_ACTIVE = "ACTIVE";
        public static string STATUS_OK = "OK";
        public static string STATUS_ERROR = "ERROR";
        public static string STATUS_ABORTED = "ABORTED";

        /// <summary>
        /// Ime operacije (za log)
        /// </summary>
        [XmlAttribute("message")]
        public string Message { get; set; }

        /// <summary>
        /// Če je nastavljeno, nastavi da gre delegat ob poklicu ExecuteOn
        /// </summary>
        [XmlIgnore]
        public CallbackOperationDone OnOperationDone = null;

        /// <summary>
        /// Delegat sporočil o napredku opravila
        /// </summary>
        [XmlIgnore]
        public OperationProgress.OnProgress OnProgress = null;

        /// <summary>
        /// Wrapper za kontrolerja
        /// </summary>
        [XmlIgnore]
        internal ControllerContainer ControllerC = null;

        /// <summary>
        /// Napredek
        /// </summary>
        [XmlElement("progress")]
        public OperationProgress Progress;

        /// <summary>
        /// Status opravila 
        /// </summary>
        [XmlAttribute("status")]
        public string Status { get; set; }

        /// <summary>
        /// Serialized as the retry attribute. FentevoOperationGetEvents turns it on, while
        /// FentevoOperationSetData explicitly sets it off.
        /// </summary>
        [XmlAttribute("retry")]
        public bool Retry = false;

        /// <summary>
        /// Not serialized. Among the jobs defined here, only FentevoOperationGetEvents sets it.
        /// </summary>
        [XmlIgnore]
        public bool AllwaysRetry = false;

        /// <summary>
        /// Nastavi če gre izdelava kriptografskih podatkov v vrsto. ControllerMemoryData
        /// </summary>
        [XmlAttribute("batch")]
        public bool BatchExecute = true;

        /// <summary>
        /// Nastavi če se opravlja da ostane aktiven.
        /// </summary>
        [XmlAttribute("keepalive")]
        public bool KeepActive = false;

        /// <summary>
        /// Id kontrolerja
        /// </summary>
        [XmlAttribute("controllerid")]
        public int ControllerId = 0;


        /// <summary>
        /// Signature of OnOperationDone. It receives the finished job, so a single handler can
        /// serve many jobs and read their result fields.
        /// </summary>
        public delegate void CallbackOperationDone(FentevoOperationBase operation);

        /// <summary>
        /// Parameterless form, which XmlSerializer needs. Status starts as PENDING and Progress is
        /// never null; during deserialization the status attribute, if present, then overwrites
        /// Status.
        /// </summary>
        public FentevoOperationBase()
        {
            Status = STATUS_PENDING;
            Progress = new OperationProgress();
        }

        /// <summary>
        /// Same as the parameterless constructor, and also sets Message, which the default Do
        /// echoes back.
        /// </summary>
        public FentevoOperationBase(string msg)
        {
            Message = msg;
            Status = STATUS_PENDING;
            Progress = new OperationProgress();
        }

        /// <summary>
        /// Izvede opravilo
        /// </summary>
        /// <param name="controller"></param>
        /// <returns></returns>
        public object ExecuteOn(IFentevoController controller)
        {

            // Set before Do, so waiters see the job as running and IsCompleted stays false for the
            // whole call.
            Status = STATUS_ACTIVE;
            // Dispatches to the subclass override. An exception from Do propagates to the caller
            // of ExecuteOn: Status then stays ACTIVE and the callback does not run.
            object retVal = Do(controller);
            // Reached whenever Do returns, even when a subclass returns a failure text such as
            // "Enrolling finger failed". OK therefore means only that Do did not throw.
            Status = STATUS_OK;

            //Če gre delegat ob opravljenem opravilu
            if (OnOperationDone != null)
            {
                // Runs on the thread that called ExecuteOn, after Status is already OK, so the
                // handler can read the job's result fields.
                OnOperationDone(this);
            }
            // The returned text only reports what was done; the actual data stays in the subclass
            // fields.
            return retVal;
        }

        /// <summary>
        /// Puts a finished job back to PENDING. IsCompleted then returns false and Wait blocks
        /// again until the job is run a second time. Result fields from the earlier run are not
        /// cleared.
        /// </summary>
        public void Reactivate()
        {
            Status = STATUS_PENDING;
        }

        /// <summary>
        /// Virtualna metoda
        /// </summary>
        /// <param name="controller"></param>
        /// <returns></returns>
        public virtual object Do(IFentevoController controller)
        {
            // Base behaviour: nothing is sent to the controller, and the text is "DONE! - "
            // followed by Message.
            string msg = "DONE! - " + Message;
            return msg;
        }

        /// <summary>
        /// True for OK, ERROR and ABORTED, and for any other value, including null after a
        /// deserialization that left Status unset.
        /// </summary>
        public bool IsCompleted()
        {
            return Status != STATUS_PENDING && Status != STATUS_ACTIVE;
        }

        /// <summary>
        /// Timeout je v milisekundah
        /// </summary>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public bool Wait(int timeout)
        {

            //s anonymous delegato implementiramo metodo Wait s pomočjo TaskCompletionSource
            var taskCompletionSource = new TaskCompletionSource<Exception>();

            // Timer with due time 0 and a 125 ms period: it checks IsCompleted at once and then
            // about eight times per second on thread-pool threads. The using block disposes it as
            // soon as Wait returns, whatever the outcome.
            using (new System.Threading.Timer(_ =>
            {
                // Keeps a new tick from running the check while another thread still holds the
                // lock. A tick that cannot take the lock returns at once.
                if (!Monitor.TryEnter(taskCompletionSource))
                {
                    // Timer callback already running.
                    return;
                }
                // Polls Status; no event signals completion, so detection can lag the real finish
                // by up to one period.
                if (IsCompleted())
                {
                    // Completes the task and deliberately keeps the lock, so ticks on other
                    // threads stop at TryEnter from then on. TrySetResult is used because a second
                    // successful call would simply return false instead of throwing.
                    taskCompletionSource.TrySetResult(null);
                }
                else
                {
                    // Released only when the job is still open, so the next tick can check again.
                    Monitor.Exit(taskCompletionSource);
                }
            }, null, 0, 125))
            {
                // Returns true if the job finished within timeout ms, false otherwise. Task.Wait
                // treats -1 as no limit. For example, Wait(500) on a job that finishes after 300
                // ms returns true at the first tick after that, roughly 375 ms in.
                return taskCompletionSource.Task.Wait(timeout);
            }

        }

        /// <summary>
        /// Only drops the completion callback, so a job still queued after disposal runs but
        /// notifies no one. Nothing else is released.
        /// </summary>
        public void Dispose()
        {
            OnOperationDone = null;
        }

    }

    /// <summary>
    /// FentevoOperationReset - ponastavitev kontrolerja
    /// </summary>
    public class FentevoOperationReset : FentevoOperationBase
    {
        /// <summary>
        /// When set, the controller call is sent through a protocol reader at
        /// ProtocolReaderAddress. Both are passed to the controller unchanged; the same pair
        /// appears in most jobs below.
        /// </summary>
        private bool ProtocolReader;
        private byte ProtocolReaderAddress;

        /// <summary>
        /// Both parameters default to a direct call with address 0.
        /// </summary>
        public FentevoOperationReset(bool protocolReader = false, byte protocolReaderAddress = 0)
        {
            ProtocolReader = protocolReader;
            ProtocolReaderAddress = protocolReaderAddress;
        }

        /// <summary>
        /// Calls Reset with the fixed first argument 30000 and the stored reader settings.
        /// </summary>
        public override object Do(IFentevoController controller)
        {
            // Blocks this job until the controller call returns; any exception leaves Status
            // ACTIVE, as described in ExecuteOn.
            controller.Reset(30000, ProtocolReader, ProtocolReaderAddress);

            return "Controller RESET";
        }
    }

    /// <summary>
    /// FentevoOperationSetFactoryDefaults - ponastavitev kontrolerja na tovarniške nastavitve
    /// </summary>
    public class FentevoOperationSetFactoryDefaults : FentevoOperationBase
    {
        private bool ProtocolReader;
        private byte ProtocolReaderAddress;

        /// <summary>
        /// Stores only where to send the request; the defaults themselves are chosen by the
        /// controller.
        /// </summary>
        public FentevoOperationSetFactoryDefaults(bool protocolReader = false, byte protocolReaderAddress = 0)
        {
            ProtocolReader = protocolReader;
            ProtocolReaderAddress = protocolReaderAddress;
        }

        public override object Do(IFentevoController controller)
        {
            // The job returns no data, only a confirmation string.
            controller.SetFactoryDefaults(ProtocolReader, ProtocolReaderAddress);

            return "Controller set factory defaults";
        }
    }

    /// <summary>
    /// FentevoOperationSetOfflineCommands - nastavitev offline ukazov
    /// </summary>
    public class FentevoOperationSetOfflineCommands : FentevoOperationBase
    {
        public int SystemId;
        public List<PelmeRiaOfflineCommand> OfflineCommands;

        /// <summary>
        /// The list is stored by reference, so changes the caller makes before execution are
        /// included in what is sent.
        /// </summary>
        public FentevoOperationSetOfflineCommands(int systemId, List<PelmeRiaOfflineCommand> offlineCommands)
        {
            SystemId = systemId;
            OfflineCommands = offlineCommands;
        }

        public override object Do(IFentevoController controller)
        {
            // Passes null for the progress callback, so this job reports no progress even if
            // OnProgress is set.
            controller.SetOfflineCommands(SystemId, OfflineCommands, null, true);

            return "Offline commands set";
        }
    }

    /// <summary>
    /// FentevoOperationGetSettings - pridobitev nastavitev kljucavnice
    /// </summary>
    public class FentevoOperationGetSettings : FentevoOperationBase
    {
        /// <summary>
        /// Holds the controller's answer after a successful run and stays null until then. Callers
        /// read it after IsCompleted or Wait returns true.
        /// </summary>
        public FentevoData Settings;

        private bool ProtocolReader;
        private byte ProtocolReaderAddress;

        /// <summary>
        /// Reader settings for the read; see FentevoOperationReset.
        /// </summary>
        public FentevoOperationGetSettings(bool protocolReader = false, byte protocolReaderAddress = 0)
        {
            ProtocolReader = protocolReader;
            ProtocolReaderAddress = protocolReaderAddress;
        }

        public override object Do(IFentevoController controller)
        {
            // Replaces Settings on every run, so a reactivated job overwrites the earlier result.
            Settings = controller.GetSettings(ProtocolReader, ProtocolReaderAddress);

            return "Got settings";
        }
    }

    /// <summary>
    /// FentevoOperationGetApplicationSettings - pridobitev nastavitev kljucavnice
    /// </summary>
    public class FentevoOperationGetApplicationSettings : FentevoOperationBase
    {
        /// <summary>
        /// Filled by Do; null before the job has run.
        /// </summary>
        public FentevoData Settings;

        public override object Do(IFentevoController controller)
        {
            // Always queried directly (false, 0). This job has no reader settings.
            Settings = controller.GetApplicationSettings(false, 0);

            return "Got settings";
        }
    }

    /// <summary>
    /// FentevoOperationGetNetSettings - pridobitev nastavitev za comm modul kljucavnice
    /// </summary>
    public class FentevoOperationGetNetSettings : FentevoOperationBase
    {
        /// <summary>
        /// Null until Do runs; stays null if the controller call throws.
        /// </summary>
        public FentevoData Settings = null;

        private bool ProtocolReader;
        private byte ProtocolReaderAddress;

        /// <summary>
        /// Reader settings for the read; see FentevoOperationReset.
        /// </summary>
        public FentevoOperationGetNetSettings(bool protocolReader = false, byte protocolReaderAddress = 0)
        {
            ProtocolReader = protocolReader;
            ProtocolReaderAddress = protocolReaderAddress;
        }

        public override object Do(IFentevoController controller)
        {
            // Overwritten on every run of the job.
            Settings = controller.GetNetSettings(ProtocolReader, ProtocolReaderAddress);

            return "Got net settings";
        }
    }

    /// <summary>
    /// FentevoOperationUpdateSettings - posodobitev nastavitev kljucavnice
    /// </summary>
    public class FentevoOperationUpdateSettings : FentevoOperationBase
    {
        /// <summary>
        /// Values to write. They are stored by reference, so later edits to the object by the
        /// caller before execution are sent too.
        /// </summary>
        public FentevoData Settings;

        /// <summary>
        /// Forwarded unchanged to UpdateSettings together with Settings.
        /// </summary>
        public bool Change3ProKeyOnCard;

        /// <summary>
        /// Neither argument is checked here; null Settings goes straight to the controller call.
        /// </summary>
        public FentevoOperationUpdateSettings(FentevoData settings, bool change3ProKeyOnCard)
        {
            Settings = settings;
            Change3ProKeyOnCard = change3ProKeyOnCard;
        }

        public override object Do(IFentevoController controller)
        {
            // Uses no reader settings and issues no separate Commit, unlike the net and MAC update
            // jobs.
            controller.UpdateSettings(Settings, Change3ProKeyOnCard);

            return "Updated settings";
        }
    }

    /// <summary>
    /// FentevoOperationUpdateBasicSettings - posodobitev nastavitev kljucavnice
    /// </summary>
    public class FentevoOperationUpdateBasicSettings : FentevoOperationBase
    {
        /// <summary>
        /// Values for UpdateBasicSettings, stored by reference.
        /// </summary>
        public FentevoData Settings;

        private bool ProtocolReader;
        private byte ProtocolReaderAddress;

        /// <summary>
        /// Reader settings default to a direct call with address 0.
        /// </summary>
        public FentevoOperationUpdateBasicSettings(FentevoData settings, bool protocolReader = false, byte protocolReaderAddress = 0)
        {
            Settings = settings;
            ProtocolReader = protocolReader;
            ProtocolReaderAddress = protocolReaderAddress;
        }

        public override object Do(IFentevoController controller)
        {
            // No Commit follows, unlike the net and MAC updates.
            controller.UpdateBasicSettings(Settings, ProtocolReader, ProtocolReaderAddress);

            return "Updated basic settings";
        }
    }

    /// <summary>
    /// FentevoOperationUpdateNetSettings - posodobitev nastavitev za comm modul kljucavnice
    /// </summary>
    public class FentevoOperationUpdateNetSettings : FentevoOperationBase
    {
        /// <summary>
        /// Values for UpdateNetSettings, stored by reference.
        /// </summary>
        public FentevoData Settings;

        private bool ProtocolReader;
        private byte ProtocolReaderAddress;

        /// <summary>
        /// Reader settings default to a direct call with address 0.
        /// </summary>
        public FentevoOperationUpdateNetSettings(FentevoData settings, bool protocolReader = false, byte protocolReaderAddress = 0)
        {
            Settings = settings;
            ProtocolReader = protocolReader;
            ProtocolReaderAddress = protocolReaderAddress;
        }

        public override object Do(IFentevoController controller)
        {
            // Write first, then commit: the Commit on the next line runs only if this call returns
            // without throwing.
            controller.UpdateNetSettings(Settings, ProtocolReader, ProtocolReaderAddress);
            // Commit with the reset flag true, sent to the same reader target as the update, with
            // no progress callback.
            controller.Commit(true, ProtocolReader, ProtocolReaderAddress, null, false);

            return "Updated net settings";
        }
    }

    /// <summary>
    /// FentevoOperationGetMACSettings - pridobitev new nastavitev za comm modul kljucavnice
    /// </summary>
    public class FentevoOperationGetMACSettings : FentevoOperationBase
    {
        /// <summary>
        /// Filled by Do and overwritten on each run.
        /// </summary>
        public FentevoData Settings;

        private bool ProtocolReader;
        private byte ProtocolReaderAddress;

        /// <summary>
        /// Reader settings for the read; see FentevoOperationReset.
        /// </summary>
        public FentevoOperationGetMACSettings(bool protocolReader = false, byte protocolReaderAddress = 0)
        {
            ProtocolReader = protocolReader;
            ProtocolReaderAddress = protocolReaderAddress;
        }

        public override object Do(IFentevoController controller)
        {
            // Stores the controller's reply as-is; the job itself does not check it.
            Settings = controller.GetMACSettings(ProtocolReader, ProtocolReaderAddress);

            return "Got settings";
        }
    }


    /// <summary>
    /// FentevoOperationUpdateMACSettings - posodobitev nastavitev za comm modul kljucavnice
    /// </summary>
    public class FentevoOperationUpdateMACSettings : FentevoOperationBase
    {
        /// <summary>
        /// Values for UpdateMACSettings, stored by reference.
        /// </summary>
        public FentevoData Settings;

        private bool ProtocolReader;
        private byte ProtocolReaderAddress;

        /// <summary>
        /// Reader settings default to a direct call with address 0.
        /// </summary>
        public FentevoOperationUpdateMACSettings(FentevoData settings, bool protocolReader = false, byte protocolReaderAddress = 0)
        {
            Settings = settings;
            ProtocolReader = protocolReader;
            ProtocolReaderAddress = protocolReaderAddress;
        }

        public override object Do(IFentevoController controller)
        {
            // Same write-then-commit order as FentevoOperationUpdateNetSettings.
            controller.UpdateMACSettings(Settings, ProtocolReader, ProtocolReaderAddress);
            // Skipped if the update throws, so a failed write is never committed by this job.
            controller.Commit(true, ProtocolReader, ProtocolReaderAddress, null, false);

            return "Updated MAC settings";
        }
    }

    /// <summary>
    /// FentevoOperationChangeAddress - sprememba naslova kljucavnice
    /// </summary>
    public class FentevoOperationChangeAddress : FentevoOperationBase
    {
        /// <summary>
        /// Target address passed to ChangeControllerAddress. The base ControllerId field is left
        /// unchanged.
        /// </summary>
        public int newAddress;

        private bool ProtocolReader;
        private byte ProtocolReaderAddress;

        /// <summary>
        /// The address is not range-checked here.
        /// </summary>
        public FentevoOperationChangeAddress(int Address, bool protocolReader = false, byte protocolReaderAddress = 0)
        {
            newAddress = Address;
            ProtocolReader = protocolReader;
            ProtocolReaderAddress = protocolReaderAddress;
        }

        public override object Do(IFentevoController controller)
        {
            // The request goes to the reader target given by ProtocolReader and
            // ProtocolReaderAddress.
            controller.ChangeControllerAddress(newAddress, ProtocolReader, ProtocolReaderAddress);
            return "Address changed";
        }
    }

    /// <summary>
    /// FentevoOperationDisplayText - pisanje na LCD
    /// </summary>
    public class FentevoOperationDisplayText : FentevoOperationBase
    {
        /// <summary>
        /// Display request passed to the controller unchanged.
        /// </summary>
        private FentevoDisplayText Data;

        /// <summary>
        /// Stored by reference; null is not rejected here.
        /// </summary>
        public FentevoOperationDisplayText(FentevoDisplayText displayData)
        {
            Data = displayData;
        }

        public override object Do(IFentevoController controller)
        {
            // Single call with no reader settings and no progress reporting.
            controller.DisplayText(Data);

            return "Text written!";
        }
    }

    /// <summary>
    /// FentevoOperationExecuteFunction - izvrsba funckije na krmilniku
    /// </summary>
    public class FentevoOperationExecuteFunction : FentevoOperationBase
    {
        /// <summary>
        /// Function description passed unchanged to ExecuteFunction.
        /// </summary>
        private FentevoData Data;

        private bool ProtocolReader;
        private byte ProtocolReaderAddress;

        /// <summary>
        /// Reader settings default to a direct call with address 0.
        /// </summary>
        public FentevoOperationExecuteFunction(FentevoData data, bool protocolReader = false, byte protocolReaderAddress = 0)
        {
            Data = data;
            ProtocolReader = protocolReader;
            ProtocolReaderAddress = protocolReaderAddress;
        }

        public override object Do(IFentevoController controller)
        {
            // The job gives back only a confirmation text; any reply data from the call is not
            // stored.
            controller.ExecuteFunction(Data, ProtocolReader, ProtocolReaderAddress);

            return "Function executed!";
        }
    }

    /// <summary>
    /// FentevoOperationSetData - nastavitev celotnega abou vseh uporabnikov v kljucavnico
    /// </summary>
    public class FentevoOperationSetData : FentevoOperationBase
    {
        /// <summary>
        /// Passed to SetOfflineCommands together with OfflineCommands.
        /// </summary>
        public int SystemId;
        /// <summary>
        /// A separate list from the one given to the constructor, filled with the same user
        /// objects.
        /// </summary>
        public List<PelmeRiaUser> Users;
        public List<PelmeRiaOfflineCommand> OfflineCommands;
        /// <summary>
        /// Time intervals keyed by year, week, day, level and interval id, as the tuple comments
        /// show.
        /// </summary>
        public Dictionary<Tuple<int /*year*/, int /*week*/, int /*day*/, int /*level*/, int /*interval id*/>, PelmeRiaTimeInterval> Intervals;
        public List<PelmeRiaAutomaticFunction> AutomaticFunctions;
        public List<PelmeRiaHoliday> Holidays;
        public List<PelmeRiaMacro> Macros;
        public List<PelmeRiaEventMacro> EventMacros;
        public List<string> Texts;

        /// <summary>
        /// Gates the SetScrKeypad call in Do; the keypad fields below are sent only when this is
        /// true.
        /// </summary>
        public bool SendKeypads;

        //Keypad
        public ScreenResoluton KeypadResolution;
        /// <summary>
        /// Keypad buttons; with KeypadTextMap, the image and sound files and the stream settings,
        /// these are sent only when SendKeypads is true.
        /// </summary>
        public List<PelmeRiaScrKeypadButton> KeypadButtons;

        //Tabela, ki pove pri katerih tipkah so besedila poslana
        public Dictionary<int, int> KeypadTextMap;

        public List<Byte[]> ImageFiles;
        public List<Byte[]> SoundFiles;
        public List<string> StreamIPAddresses;

        /// <summary>
        /// Stream port and the three colour values are passed unchanged to SetScrKeypad.
        /// </summary>
        public int StreamPortNumber;
        public int HighlightColor;
        public int StatusColor;
        public int PassiveColor;
        public bool Transparent;
        /// <summary>
        /// The constructor never changes it, so it stays true unless set directly. It is passed to
        /// SetData and to the final Commit.
        /// </summary>
        public bool Reset = true;

        //Nastavi da se to opravilo ne ponavlja
        public FentevoOperationSetData()
        {
            // Parameterless form for serialization; it only makes sure Retry is off.
            Retry = false;
        }

        /// <summary>
        /// Only users is copied; every other argument is stored by reference. The colour defaults
        /// are passed on as given, and onProgress becomes the base OnProgress, which every call in
        /// Do receives.
        /// </summary>
        public FentevoOperationSetData(int systemId, List<PelmeRiaUser> users,
                                        List<PelmeRiaOfflineCommand> offlineCommands,
                                        Dictionary<Tuple<int /*year*/, int /*week*/, int /*day*/, int /*level*/, int /*interval id*/>, PelmeRiaTimeInterval> intervals,
                                        List<PelmeRiaAutomaticFunction> automaticFunctions, List<PelmeRiaHoliday> holidays,
                                        List<PelmeRiaMacro> macros, List<PelmeRiaEventMacro> eventMacros, List<string> texts,
                                        OperationProgress.OnProgress onProgress = null, bool sendKeypads = false, ScreenResoluton keypadResolution = ScreenResoluton.undefined,
                                        List<PelmeRiaScrKeypadButton> keypadButtons = null,
                                        Dictionary<int, int> keypadTextMap = null, List<byte[]> imageFiles = null,
                                        List<byte[]> soundFiles = null, List<string> streamIPAddresses = null, int streamPortNumber = 0, int highlightColor = 8421472,
                                        int statusColor = 65280, int passiveColor = 10526880, bool transparent = false)
        {
            SystemId = systemId;
            // FindAll with an always-true predicate creates a new list with the same elements, so
            // adding to or removing from the caller's list later does not change what is sent. A
            // null users argument throws here.
            Users = users.FindAll(x => true);
            OfflineCommands = offlineCommands;
            Intervals = intervals;
            AutomaticFunctions = automaticFunctions;
            Holidays = holidays;
            Macros = macros;
            EventMacros = eventMacros;

            SendKeypads = sendKeypads;
            KeypadResolution = keypadResolution;
            KeypadButtons = keypadButtons;
            KeypadTextMap = keypadTextMap;
            ImageFiles = imageFiles;
            SoundFiles = soundFiles;
            StreamIPAddresses = streamIPAddresses;
            Texts = texts;

            StreamPortNumber = streamPortNumber;
            HighlightColor = highlightColor;
            StatusColor = statusColor;
            PassiveColor = passiveColor;
            Transparent = transparent;

            OnProgress = onProgress;
        }

        /// <summary>
        /// Sends the whole data set as one fixed sequence of calls, with the commit last. Each call
        /// gets OnProgress and true as its final argument. If a step throws, the later steps and
        /// the commit do not run. All calls go straight to the controller, with no reader settings.
        /// </summary>
        public override object Do(IFentevoController controller)
        {           
            //committ je potreben pri macro in event macro
            controller.SetData(Users, Intervals, AutomaticFunctions, Holidays, OfflineCommands, Reset, OnProgress, true);
            // OfflineCommands is passed both to SetData above and to this call.
            controller.SetOfflineCommands(SystemId, OfflineCommands, OnProgress, true);
            // Macros and event macros follow SetData; as the note above says, the commit at the
            // end is what they depend on.
            controller.SetMacros(Macros, OnProgress, true);
            controller.SetEventMacros(EventMacros, OnProgress, true);
            // Texts are written after the macros and before the optional keypad data.
            controller.WriteTexts(Texts, OnProgress, true);
            // Without SendKeypads, the keypad, image, sound and stream fields are ignored even if
            // they were set.
            if (SendKeypads)
            {
                controller.SetScrKeypad(KeypadResolution, KeypadButtons, KeypadTextMap, ImageFiles, SoundFiles, StreamIPAddresses, StreamPortNumber, HighlightColor, StatusColor, PassiveColor, Transparent, OnProgress, true);
            }
            
            // Called with no arguments, after all data has been sent and before the commit.
            controller.SetKeyTypes();
            // Uses the Reset field as the reset flag, sends the commit directly (false, 0), and
            // passes progress on. It runs only after every earlier step has returned.
            controller.Commit(Reset, false, 0, OnProgress, true);


            // Returned for the whole data set, not just the users.
            return "Users sent!";
        }
    }

    /// <summary>
    /// FentevoOperationSetHolidays - nastavitev/brisanje praznikov
    /// </summary>
    public class FentevoOperationSetHolidays : FentevoOperationBase
    {
        /// <summary>
        /// The list is passed on as it is, including an empty or null list.
        /// </summary>
        private List<PelmeRiaHoliday> Holidays;

        public FentevoOperationSetHolidays(List<PelmeRiaHoliday> holidays)
        {
            Holidays = holidays;
        }

        public override object Do(IFentevoController controller)
        {
            // One call with no reader settings or progress reporting.
            controller.SetHolidays(Holidays);

            return "Holidays sent!";
        }
    }

    /// <summary>
    /// FentevoOperationSetGlobalAntiPassBackDirection - Nastavitev smeri glede na vstopnike
    /// </summary>
    public class FentevoOperationSetGlobalAntiPassBackDirection : FentevoOperationBase
    {
        /// <summary>
        /// Cards whose direction is set; stored by reference.
        /// </summary>
        public List<string> Cards;
        /// <summary>
        /// Kept as an int, while the constructor takes a byte and Do casts it back, so values stay
        /// in 0..255 when set through the constructor.
        /// </summary>
        public int Direction;

        /// <summary>
        /// Direction values offered to callers: 1 allows exit, 2 allows entry. Nothing here checks
        /// that one of them is used.
        /// </summary>
        public static Byte DIRECTION_EXIT_ALLOWED = 1;
        public static Byte DIRECTION_ENTRY_ALLOWED = 2;

        /// <summary>
        /// No check that direction is one of the two constants.
        /// </summary>
        public FentevoOperationSetGlobalAntiPassBackDirection(List<string> cards, byte direction)
        {
            Cards = cards;
            Direction = direction;
        }

        public override object Do(IFentevoController controller)
        {
            // The cast to byte keeps only the low 8 bits if Direction was changed directly to a
            // larger value.
            controller.SetGlobalAntiPassBackDirection(Cards, (byte)Direction);
            return "Direction set.";
        }
    }

    /// <summary>
    /// FentevoOperationSetAlternativeActionState - Nastavitev stanja alternativne akcije za kartice
    /// </summary>
    public class FentevoOperationSetAlternativeActionState : FentevoOperationBase
    {
        /// <summary>
        /// Cards affected by the change; stored by reference.
        /// </summary>
        public List<string> Cards;
        public bool AlternativeFunctionState;

        /// <summary>
        /// The same state is applied to every card in the list.
        /// </summary>
        public FentevoOperationSetAlternativeActionState(List<string> cards, bool alternativeFunctionState)
        {
            Cards = cards;
            AlternativeFunctionState = alternativeFunctionState;
        }

        public override object Do(IFentevoController controller)
        {
            // Single call for the whole list.
            controller.SetAlternativeActionState(Cards, AlternativeFunctionState);
            return "Alternative action set.";
        }
    }

    /// <summary>
    /// FentevoOperationSetCardValidDate - Nastavitev datuma veljavnosti za uporabniško kartico
    /// </summary>
    public class FentevoOperationSetCardValidDate : FentevoOperationBase
    {
        /// <summary>
        /// Card identifier, passed unchanged.
        /// </summary>
        public string Card;
        public DateTime Date;

        /// <summary>
        /// The date is stored as given, including its Kind and time part.
        /// </summary>
        public FentevoOperationSetCardValidDate(string card, DateTime d)
        {
            Date = d;
            Card = card;
        }

        public override object Do(IFentevoController controller)
        {
            // Forwards both values with no reader settings.
            controller.SetCardValidDate(Card, Date);
            return "Valid date s et.";
        }
    }

    /// <summary>
    /// FentevoOperationSetTime - nastavitev ure
    /// </summary>
    public class FentevoOperationSetTime : FentevoOperationBase
    {
        /// <summary>
        /// default(DateTime) here means "use the current time when the job runs".
        /// </summary>
        private DateTime Date;

        private bool ProtocolReader;
        private byte ProtocolReaderAddress;

        /// <summary>
        /// A C# default parameter must be a constant, so new DateTime() is used as the placeholder
        /// for "now".
        /// </summary>
        public FentevoOperationSetTime(DateTime date = new DateTime(), bool protocolReader = false, byte protocolReaderAddress = 0)
        {
            Date = date;
            ProtocolReader = protocolReader;
            ProtocolReaderAddress = protocolReaderAddress;
        }

        public override object Do(IFentevoController controller)
        {
            // A default DateTime means "now". It is resolved at execution time rather than when
            // the job is built, so time spent waiting in the queue is not lost. The resolved value
            // is kept in a local, so a retried or reactivated run resolves the current time again.
            DateTime date = Date;
            if (date == new DateTime()) date = DateTime.Now;

            // Sent to the reader target chosen by the reader settings.
            controller.SetTime(date, ProtocolReader, ProtocolReaderAddress);

            return "Time sent!";
        }
    }

    /// <summary>
    /// FentevoOperationSetPresentCounter - nastavitev stevca prisotnosti
    /// </summary>
    public class FentevoOperationSetPresentCounter : FentevoOperationBase
    {
        /// <summary>
        /// Counter value to send; not range-checked.
        /// </summary>
        public int Count = 0;

        /// <summary>
        /// Negative values are forwarded as they are.
        /// </summary>
        public FentevoOperationSetPresentCounter(int count)
        {
            Count = count;
        }

        public override object Do(IFentevoController controller)
        {
            // Single call; no reader settings.
            controller.SetPresentCounter(Count);

            return "Counts et!";
        }
    }

    /// <summary>
    /// FentevoOperationGetEvents - pridobitev vseh novih loga od zadnjega poklica
    /// </summary>
    public class FentevoOperationGetEvents : FentevoOperationBase
    {
        /// <summary>
        /// Filled with the controller's new events on each run; the previous batch is replaced, not
        /// appended to.
        /// </summary>
        public FentevoEvent[] Events;

        /// <summary>
        /// Marks the job for repetition through both retry flags.
        /// </summary>
        public FentevoOperationGetEvents()
        {
            // Sets the serialized retry flag; AllwaysRetry on the next line is not serialized.
            Retry = true;
            AllwaysRetry = true;
        }

        public override object Do(IFentevoController controller)
        {
            // Must return a non-null array; Count() on null throws before ControllerC is told
            // anything.
            Events = controller.GetNewEvents();
            // Needs ControllerC, which is set outside this class before execution; if it is null
            // the call throws and Status stays ACTIVE. The flag is true when at least one event
            // arrived.
            ControllerC.GotEvents((Events.Count() > 0));
            return "Got events!";
        }
    }

    /// <summary>
    /// FentevoOperationUploadFirmware - nalaganje nove firmware v kontroler
    /// </summary>
    public class FentevoOperationUploadFirmware : FentevoOperationBase
    {
        /// <summary>
        /// Firmware image passed to the controller unchanged.
        /// </summary>
        private Byte[] newFirmware;
        /// <summary>
        /// Separate from the base ControllerId. The constructor default is -1, and the value is
        /// passed as-is to FirmwareUpload.
        /// </summary>
        private int controllerNumber;

        private bool ProtocolReader;
        private byte ProtocolReaderAddress;

        /// <summary>
        /// onProgress becomes the base OnProgress so the upload can report progress; it may be
        /// null.
        /// </summary>
        public FentevoOperationUploadFirmware(Byte[] myBytes, int controllerId = -1, bool protocolReader = false, byte protocolReaderAddress = 0, OperationProgress.OnProgress onProgress = null)
        {
            newFirmware = myBytes;
            controllerNumber = controllerId;

            OnProgress = onProgress;

            ProtocolReader = protocolReader;
            ProtocolReaderAddress = protocolReaderAddress;
        }

        public override object Do(IFentevoController controller)
        {
            // One call carries the whole image; progress, if any, comes through OnProgress.
            controller.FirmwareUpload(newFirmware, controllerNumber, ProtocolReader, ProtocolReaderAddress, OnProgress);

            return "Firmware send";
        }
    }

    /// <summary>
    /// FentevoOperationUploadFile - nalaganje novega datoteke v kontroler
    /// uporabljeno za shranjevanje firmware datotek za mikrorodista in krpalno enoto
    /// </summary>
    public class FentevoOperationUploadFile : FentevoOperationBase
    {
        /// <summary>
        /// File content passed unchanged.
        /// </summary>
        private Byte[] Data;
        /// <summary>
        /// Table number telling the controller where to store the data.
        /// </summary>
        private Byte Table;

        private bool ProtocolReader;
        private byte ProtocolReaderAddress;

        /// <summary>
        /// onProgress is stored in the base OnProgress field.
        /// </summary>
        public FentevoOperationUploadFile(Byte[] data, Byte table, bool protocolReader = false, byte protocolReaderAddress = 0, OperationProgress.OnProgress onProgress = null)
        {
            Data = data;
            Table = table;

            ProtocolReader = protocolReader;
            ProtocolReaderAddress = protocolReaderAddress;

            OnProgress = onProgress;
        }

        public override object Do(IFentevoController controller)
        {
            // Returns the same text as FentevoOperationWriteData.
            controller.UploadFile(Data, Table, ProtocolReader, ProtocolReaderAddress, OnProgress);

            return "Data written";
        }
    }

    /// <summary>
    /// FentevoOperationWriteData - zapis podatkov v EEProm
    /// </summary>
    public class FentevoOperationWriteData : FentevoOperationBase
    {
        /// <summary>
        /// Bytes to write starting at Address.
        /// </summary>
        private Byte[] Data;
        /// <summary>
        /// Start address for the write; not range-checked here.
        /// </summary>
        private int Address;

        private bool ProtocolReader;
        private byte ProtocolReaderAddress;

        /// <summary>
        /// onProgress is stored in the base OnProgress field.
        /// </summary>
        public FentevoOperationWriteData(Byte[] data, int address, bool protocolReader = false, byte protocolReaderAddress = 0, OperationProgress.OnProgress onProgress = null)
        {
            Data = data;
            Address = address;

            ProtocolReader = protocolReader;
            ProtocolReaderAddress = protocolReaderAddress;

            OnProgress = onProgress;
        }

        public override object Do(IFentevoController controller)
        {
            // Reader settings and progress are passed through unchanged.
            controller.WriteData(Data, Address, ProtocolReader, ProtocolReaderAddress, OnProgress);

            return "Data written";
        }
    }

    /// <summary>
    /// FentevoOperationWriteMemory - nalaganje naslovov, začasnih in skupinskih kanalov v kontroler
    /// </summary>
    public class FentevoOperationWriteMemory : FentevoOperationBase
    {
        /// <summary>
        /// Bytes written at Address by the same controller call as FentevoOperationWriteData.
        /// </summary>
        private Byte[] Data;
        private int Address;

        private bool ProtocolReader;
        private byte ProtocolReaderAddress;

        /// <summary>
        /// Same argument set and storage as the FentevoOperationWriteData constructor.
        /// </summary>
        public FentevoOperationWriteMemory(Byte[] data, int address, bool protocolReader = false, byte protocolReaderAddress = 0, OperationProgress.OnProgress onProgress = null)
        {
            Data = data;
            Address = address;

            ProtocolReader = protocolReader;
            ProtocolReaderAddress = protocolReaderAddress;

            OnProgress = onProgress;
        }

        public override object Do(IFentevoController controller)
        {
            // Uses the same WriteData call as FentevoOperationWriteData; only the returned text
            // is different.
            controller.WriteData(Data, Address, ProtocolReader, ProtocolReaderAddress, OnProgress);

            // The returned text is the only way to tell this job apart from a data write.
            return "Memory write";
        }
    }

    /// <summary>
    /// FentevoOperationGetKeyManagerStatus - pridobitev podatkovi o Key Menegerju
    /// </summary>
    public class FentevoOperationGetKeyManagerStatus : FentevoOperationBase
    {
        /// <summary>
        /// The job exposes no result field; the caller learns only Status and the returned text.
        /// </summary>
        public override object Do(IFentevoController controller)
        {
            // Always queried directly (false, 0).
            controller.GetKeyManagerStatus(false, 0);

            return "Got Keymanager data";
        }
    }

    /// <summary>
    /// FentevoOperationCommit - takojšnja uveljavitev sprememb
    /// </summary>
    public class FentevoOperationCommit : FentevoOperationBase
    {
        /// <summary>
        /// Reset flag passed to Commit; it defaults to true.
        /// </summary>
        private bool Reset;

        private bool ProtocolReader;
        private byte ProtocolReaderAddress;

        /// <summary>
        /// With no arguments: commit with reset, sent directly to address 0.
        /// </summary>
        public FentevoOperationCommit(bool reset = true, bool protocolReader = false, byte protocolReaderAddress = 0)
        {
            Reset = reset;

            ProtocolReader = protocolReader;
            ProtocolReaderAddress = protocolReaderAddress;
        }


        /// <summary>
        /// A single Commit with no progress callback and false as the final flag, unlike the commit
        /// in FentevoOperationSetData.
        /// </summary>
        public override object Do(IFentevoController controller)
        {
            // Uses this job's own Reset value.
            controller.Commit(Reset, ProtocolReader, ProtocolReaderAddress, null, false);

            return "Commited changes";
        }
    }

    /// <summary>
    /// FentevoOperationGetSensorData - pridobitev vseh izmerjenih vrednosti
    /// </summary>
    public class FentevoOperationGetSensorData : FentevoOperationBase
    {
        /// <summary>
        /// Which measured quantity to read.
        /// </summary>
        private MeasuringQuantities Table;
        /// <summary>
        /// Record offset at which reading starts.
        /// </summary>
        private int RecOffset;

        /// <summary>
        /// Filled by Do and null before the first run.
        /// </summary>
        public PelmeRiaSensorData SensorData;

        /// <summary>
        /// Both values are stored without checks.
        /// </summary>
        public FentevoOperationGetSensorData(MeasuringQuantities table, int recOffset)
        {
            Table = table;
            RecOffset = recOffset;
        }

        public override object Do(IFentevoController controller)
        {
            // Overwrites SensorData on every run.
            SensorData = controller.GetSensorData(Table, RecOffset);

            return "Got sensor data.";
        }
    }

    /// <summary>
    /// FentevoOperationGetSensorCurrentData - pridobitev zadnjih izmerjenih vrednosti
    /// </summary>
    public class FentevoOperationGetSensorCurrentData : FentevoOperationBase
    {
        /// <summary>
        /// Latest values returned by the controller; null before the job runs.
        /// </summary>
        public FentevoData SensorValues;

        public override object Do(IFentevoController controller)
        {
            // One call with no arguments; overwritten on each run.
            SensorValues = controller.GetSensorCurrentData();

            return "Got  current sensor data.";
        }
    }

    /// <summary>
    /// FentevoFingerOperations - osnova za operacije nad prstnimi odtisi
    /// </summary>
    public class FentevoFingerOperations : FentevoOperationBase
    {
        /// <summary>
        /// Pozicija prsta v vgrajenem bralniku prstnih odtisov.
        /// 0 ... device.MaxEnrollFingerCount(desna) + device.MaxEnrollFingerCount(leva) - 1, 999 - user password
        /// </summary>
        protected uint Position;
        /// <summary>
        /// Set by a successful enrollment or by the save constructor. The getters expose it only
        /// according to Status.
        /// </summary>
        protected string Template;
        /// <summary>
        /// Filled by reference by EnrollFinger for the controller types that use it.
        /// </summary>
        protected FingerTemplateType TemplateType;
        /// <summary>
        /// Filled by reference by EnrollFinger; stays null when the controller call sets no image.
        /// </summary>
        protected Bitmap Image = null;

        /// <summary>
        /// Selects the switch branch in each subclass Do, so an unlisted type gets the fallback
        /// message.
        /// </summary>
        protected ControllerType cType;
        
        /// <summary>
        /// Public slot for a template location; none of the members here read or write it.
        /// </summary>
        public object FingerTemplateLocation;

        /// <summary>
        /// Also sets the base ControllerId and OnProgress, so finger jobs carry their target
        /// controller id.
        /// </summary>
        public FentevoFingerOperations(int position, int contollerId, ControllerType controllerType, OperationProgress.OnProgress onProgress = null)
        {
            // In the default unchecked context a negative position wraps to a large unsigned
            // value, for example -1 becomes 4294967295.
            Position = (uint)position;
            ControllerId = contollerId;
            OnProgress = onProgress;
            cType = controllerType;
        }

        /// <summary>
        /// Leaves Position at 0, so GepTemplateNumber returns 0 for jobs built this way.
        /// </summary>
        public FentevoFingerOperations(int contollerId, ControllerType controllerType, OperationProgress.OnProgress onProgress = null)
        {
            ControllerId = contollerId;
            OnProgress = onProgress;
            cType = controllerType;
        }

        /// <summary>
        /// Gre za virtualno metodo, ki jo lahko overridajo "child classes".
        /// </summary>
        /// <returns>ID Police</returns>
        public virtual int GepTemplateNumber()
        {
            // Casts Position back to int, so values above int.MaxValue come back negative.
            return (int)Position;
        }

        /// <summary>
        /// Returns the image only after ExecuteOn has set Status to OK; while the job is pending,
        /// running, or after a throw, the result is null.
        /// </summary>
        public virtual Bitmap GetImage()
        {
            // The check compares the string contents of Status, not the object reference.
            if (Status == STATUS_OK)
                return Image;
            else
                return null;
        }

        /// <summary>
        /// Gives an empty string, not null, before the job reaches OK.
        /// </summary>
        public virtual string GetTemplate()
        {
            if (Status == STATUS_OK)
                return Template;
            else
                return "";
        }

        /// <summary>
        /// Counts characters of Template. It returns 0 before OK and throws if Status is OK while
        /// Template is null.
        /// </summary>
        public virtual int GetTemplateSize()
        {
            if (Status == STATUS_OK)
                return Template.Length;
            else
                return 0;
        }

        /// <summary>
        /// Falls back to ISO when the job has not reached OK, so the fallback cannot be told apart
        /// from a real ISO template.
        /// </summary>
        public virtual FingerTemplateType GetTemplateType()
        {
            if (Status == STATUS_OK)
                return TemplateType;
            else
                return FingerTemplateType.ISO;
        }
    }

    /// <summary>
    /// FentevoOperationEnrollFinger - osnova za enrollment prsta
    /// </summary>
    public class FentevoOperationEnrollFinger : FentevoFingerOperations
    {
        /// <summary>
        /// Id uporabnika katerega prst se registrira.
        /// </summary>
        private int userId;
        /// <summary>
        /// Not read by any member of this class.
        /// </summary>
        private int fingerId;
        /// <summary>
        /// Passed to EnrollFinger only on the ZK_PRO branch; the other branches pass an empty
        /// string.
        /// </summary>
        private object fingerArgs;

        
        /// <summary>
        /// Log opravil
        /// </summary>
        private Fentevo.FentevoLib.Logger.IMessageLog logger = null;
        /// <summary>
        /// Position, controller id, type and progress callback all go to the base constructor; only
        /// args and the logger are set here.
        /// </summary>
        public FentevoOperationEnrollFinger(int position, int contollerId, ControllerType controllerType, object args, OperationProgress.OnProgress onProgress = null) : base(position, contollerId, controllerType, onProgress)
        {
            fingerArgs = args;
            ///logger init
            logger = MessageLogFactory.GetMessageLogger(typeof(FentevoOperationEnrollFinger));
        }

        /// <summary>
        /// Picks the enrollment path by controller type and returns a text describing the outcome.
        /// A failed ZK_PRO enrollment still returns normally, so ExecuteOn sets Status OK; callers
        /// tell failure apart by the message or by an empty template.
        /// </summary>
        public override object Do(IFentevoController controller)
        {
            string msg = "";
            // Branches on the type given at construction, not on the runtime type of controller.
            switch (cType)
            {
                case ControllerType.ECLIPSE:
                case ControllerType.MATEO:
                case ControllerType.RIO4N:
                    {
                        // Synchronous path: the controller returns the template and fills
                        // TemplateType and Image through the ref arguments.
                        Template = controller.EnrollFinger(ref TemplateType, ref Image, Position, "", OnProgress);
                        msg = "Enrolling finger finished";
                    }
                    break;
                case ControllerType.ZK_PRO:
                    {
                        // Cleared first, so a failed or timed-out enrollment leaves an empty
                        // template.
                        Template = "";

                        // Starts the enrollment; its return value is not used on this path, and
                        // the template is fetched after polling instead.
                        controller.EnrollFinger(ref TemplateType, ref Image, Position, fingerArgs, OnProgress);
                        // The direct cast throws InvalidCastException when a ZK_PRO job is run on
                        // any other controller class.
                        ZKProSDK zk = (PelmeRia.Controllers.ZK.ZKProSDK)controller;
                        // Caps the polling at one minute from this point.
                        DateTime timeout = DateTime.Now.AddMinutes(1);
                        // Stops as soon as the SDK reports enrollment is no longer in progress, or
                        // when the minute is up, whichever comes first.
                        while (DateTime.Now < timeout && zk.GetControllerObjectState().isEnrollingFinger)
                        {
                            // Polls events so the SDK can advance its enrollment state; the events
                            // returned here are discarded.
                            zk.GetNewEvents();
                            // Sleeping 10 ms between polls keeps the loop from running a CPU core
                            // flat out while still reacting quickly.
                            Thread.Sleep(10);
                            //if we are enrolling, we need to poll for events continously.
                        }
                        // Read once after the loop. On timeout the last status is whatever the SDK
                        // holds at that moment, so a success that arrives exactly at the deadline
                        // is still picked up.
                        ZKControllerState enrollFingerStatus = zk.GetControllerObjectState();
                        // Any status other than EnrollSuccessfull, including an unfinished
                        // enrollment after timeout, counts as failure.
                        if (enrollFingerStatus.LastEnrollStatus == ZKControllerState.EnrollmentStatuses.EnrollSuccessfull)
                        {
                            // Copies only the template string; TemplateType and Image keep
                            // whatever the earlier EnrollFinger call set.
                            Template = zk.GetEnrolledTemplate().Template;
                            msg = "Enrolling finger finished";
                            logger.LogMessage(Fentevo.FentevoLib.Logger.Message.FP_Ok, "Enrolled finger ", "", "Do");
                        }
                        else
                        {
                            // Template stays empty on failure.
                            msg = "Enrolling finger failed";
                        }

                    }
                    break;
                default:
                    {
                        // Types without a branch make no controller call and leave all result
                        // fields unchanged.
                        msg = "Fingerprints not supported by controller";
                    }
                    break;
            }

            return msg;            
        }
    }

    /// <summary>
    /// FentevoOperationDeleteFingerTemplate - osnova za brisanje prstnega odtisa
    /// </summary>
    public class FentevoOperationDeleteFingerTemplate : FentevoFingerOperations
    {
        /// <summary>
        /// Kontrolira brisanje vseh(true) ali posamezne predloge(false).
        /// </summary>
        private bool DeleteAll = false;

        /// <summary>
        /// deleteAll decides between removing one slot and removing every template; position is
        /// ignored when it is true.
        /// </summary>
        public FentevoOperationDeleteFingerTemplate(int position, int controllerId, bool deleteAll, ControllerType controllerType, OperationProgress.OnProgress onProgress = null)
            : base(position, controllerId, controllerType, onProgress)
        {
            // False by default.
            DeleteAll = deleteAll;
        }

        /// <summary>
        /// Only ECLIPSE, MATEO and RIO4N send a delete; every other type, ZK_PRO included, returns
        /// "Not implemented" without calling the controller.
        /// </summary>
        public override object Do(IFentevoController controller)
        {
            string msg = "";
            switch (cType)
            {
                case ControllerType.ECLIPSE:
                case ControllerType.MATEO:
                case ControllerType.RIO4N:
                    {
                        // A single delete uses Position from the base class.
                        if (!DeleteAll)
                            controller.DeleteFingerTemplate(Position);
                        else
                            controller.DeleteAllFingerTemplate();

                        msg = "Delete finger template";
                    }
                    break;
                default:
                    {
                        msg = "Not implemented";
                    }
                    break;
            }
            return msg;
        }
    }

    /// <summary>
    /// FentevoOperationSaveFingerTemplate - osnova za spreminjanje prstnega odtisa za uporabnisko mesto
    /// </summary>
    public class FentevoOperationSaveFingerTemplate : FentevoFingerOperations
    {
        /// <summary>
        /// The template comes from the caller rather than from the controller, so the getters
        /// overridden below return it without checking Status.
        /// </summary>
        public FentevoOperationSaveFingerTemplate(int position, int controllerId, string template, ControllerType controllerType, OperationProgress.OnProgress onProgress = null)
            : base(position, controllerId, controllerType, onProgress)
        {
            // Not checked; a null template would be passed to SaveFingerTemplate and make
            // GetTemplateSize throw.
            Template = template;
        }

        /// <summary>
        /// Unlike enrollment and deletion, ZK_PRO is handled here by the same single call as the
        /// other three types.
        /// </summary>
        public override object Do(IFentevoController controller)
        {
            string msg = "";
            switch (cType)
            {
                case ControllerType.ECLIPSE:
                case ControllerType.MATEO:
                case ControllerType.ZK_PRO:
                case ControllerType.RIO4N:
                    {
                        controller.SaveFingerTemplate(Position, Template);

                        msg = "Save finger template";
                    }
                    break;
                // Other types make no call, and Status still becomes OK through ExecuteOn.
                default:
                    {
                        msg = "Not implemented!";
                    }
                    break;
            }
            return msg;
        }

        /// <summary>
        /// Returns the stored template in any Status, because it was provided by the caller.
        /// </summary>
        public override string GetTemplate()
        {
            return Template;
        }

        /// <summary>
        /// Ignores Status as well, and throws if Template is null.
        /// </summary>
        public override int GetTemplateSize()
        {
            return Template.Length;
        }
    }
}
