/*
 * Wraps one hardware controller together with its parameters, its status record and the
 * communication line it is attached to, and paces how often events are fetched from it. The
 * constructor reads the optional EventsFetchDelay and OnTheFlyController settings.
 * ShouldGetEvents, GotEvents and ControlerEventsSaved share the timing and saving flags, so
 * GotEvents(true) blocks further fetching until ControlerEventsSaved clears it. TempDisconnect and
 * ReConnect switch the controller off and on, and fetching stays blocked while it is off.
 */
namespace PelmeRia.Manager
{
    #region USING
    using System;
    using System.Linq;

    using PelmeRia;

    using Fentevo.FentevoLib.Logger;
    #endregion

    public class ControllerContainer : IDisposable
    {
        private FentevoData Parameters;
        public FentevoDeviceStatus DeviceStatus = new FentevoDeviceStatus();
        private IMessageLog logger = null;

        public ControllerContainer(IFentevoController c, FentevoData parameters)
        {
            logger = MessageLogFactory.GetMessageLogger();

            Controller = c;
            DeviceStatus.ControllerId = Controller.GetId();
            // Back-reference so the status object can reach the controller for packet counts and
            // door states.
            DeviceStatus.ControllerC = this;
            this.Parameters = parameters;

            // A value that fails to convert is logged and the default of 40 is kept; zero or a
            // negative number also falls back to 40.
            if (this.Parameters.Get("EventsFetchDelay", true) != null)
            {
                try
                {
                    GetEventsDelay = Convert.ToInt32(this.Parameters.Get("EventsFetchDelay", true));
                    if (GetEventsDelay <= 0) GetEventsDelay = 40;
                }
                catch (Exception ex)
                {
                    logger.LogMessage(Message.Code2002, "EventsFetchDelay invalid value for " + Controller.GetId(), "", "ControllerContainer", ex, -1);
                }
            }

            if (this.Parameters.Get("OnTheFlyController", true) != null)
            {
                // Only the exact lowercase string "true" enables it; "True" or "1" leave it off.
                isOnTheFlyController = (this.Parameters.Get("OnTheFlyController", true)) == "true";
            }
        }

        public IFentevoController Controller { get; set; }

        public IFentevoCommunicationLine CommunicationLine { get; set; }

        public String Protocol { get { return this.Parameters.Get("Protocol", true); } }

        // Functions for keeping track of Fetching Events from the harwdware
        private int GetEventsDelay = 40;
        private DateTime LastGetEvents = DateTime.Now;
        private Boolean isOnTheFlyController = false;
        private Boolean savingEvents = false;
        private Boolean savingEventsDelayLogged = false;
        private Boolean isTemporarilyDisconnected = false;


        /// <summary>
        /// Records when the last fetch happened; passing true marks events as awaiting storage,
        /// which stops ShouldGetEvents from allowing another fetch until ControlerEventsSaved runs.
        /// </summary>
        public void GotEvents(Boolean gotData)
        {
            savingEvents = gotData;
            LastGetEvents = DateTime.Now;
        }


        public bool ShouldGetEvents()
        {
            DateTime now = DateTime.Now;

            // if controller is temporarily disconnected, do not fetch events
            if (isTemporarilyDisconnected)
            {
                return false;
            }

            // While events are still unsaved, one warning is written once 10 seconds have passed
            // since the fetch; savingEventsDelayLogged stops it from repeating until
            // ControlerEventsSaved resets it.
            if (GetEventsDelay == 0 || isOnTheFlyController || savingEvents)
            {
                if (savingEvents && LastGetEvents.AddSeconds(10) < now && !savingEventsDelayLogged)
                {
                    logger.LogMessage(Message.Code2004, "Events unsaved after 10sec. Database problem?", "", "ShouldGetEvents");
                    savingEventsDelayLogged = true;
                }
                return false;
            }

            // Elapsed time is in milliseconds: with the default 40, a call 50 ms after the last
            // fetch returns true and one at 30 ms returns false. The second clause lets fetching
            // resume if the clock has moved back before LastGetEvents.
            return Math.Abs((now - LastGetEvents).TotalMilliseconds) > GetEventsDelay || now < LastGetEvents;
        }

        public void ControlerEventsSaved()
        {
            savingEvents = false;
            savingEventsDelayLogged = false;
        }

        public void TempDisconnect()
        {
            Controller.Disconnect();
            // The flag is set only after Disconnect returns, so if Disconnect throws, fetching is
            // not blocked.
            isTemporarilyDisconnected = true;
            logger.LogMessage(Message.Code2004, "Temporary disconnect controller", "", "TempDisconnect");
        }

        public void ReConnect()
        {
            Controller.Connect();
            // Fetching resumes only after Connect returns without throwing.
            isTemporarilyDisconnected = false;
            logger.LogMessage(Message.Code2004, "Reconnect controller", "", "ReConnect");
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Only the controller is disposed; the communication line is released by its own
            // Dispose.
            Controller.Dispose();
        }

        #endregion
    }
}
