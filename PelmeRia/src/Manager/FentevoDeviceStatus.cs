/*
 * Tracks the health of one controller and is serialized as a devicestatus XML element. Success,
 * Contact and Failure update the contact and error timestamps and the retry counter. ShouldRetry
 * and ShouldUse turn that counter into a decision about whether to talk to the controller again.
 * Packet counts and door states are not stored: each is read live from the controller through
 * ControllerC when it is serialized, and their empty setters make any incoming value be ignored on
 * deserialization.
 */
namespace PelmeRia.Manager
{
    using System;
    using System.Collections.Concurrent;



    using System.Xml;
    using System.Xml.Serialization;

    [XmlRoot("devicestatus")]
    public class FentevoDeviceStatus
    {
        /// <summary>
        /// OK after a success or reset, ERROR after 1 to MaxRetries consecutive failures, FAILED
        /// beyond that.
        /// </summary>
        public enum Statuses
        {
            OK,
            ERROR,
            FAILED
        }

        internal FentevoDeviceStatus(ControllerContainer cc)
        {
            ControllerC = cc;
        }
       
        [XmlIgnore]
        internal ControllerContainer ControllerC { get; set; }

        public IFentevoController GetController()
        {
            // Returns null instead of throwing when no container or controller is attached.
            if (ControllerC != null && ControllerC.Controller != null) return ControllerC.Controller;
            else return null;
        }

        [XmlAttribute("lastcontact")]
        public DateTime LastContact { get; set; }

        [XmlAttribute("lastsuccess")]
        public DateTime LastSuccess { get; set; }

        [XmlAttribute("lasterror")]
        public DateTime LastError { get; set; }

        [XmlAttribute("lasterrormsg")]
        public String LastErrorMsg { get; set; }

        [XmlAttribute("status")]
        public Statuses Status { get; set; }

        [XmlAttribute("controllerid")]
        public int ControllerId { get; set; }

        [XmlAttribute("places")]
        public string AffectedPlaces { get; set; }

        #region Stats for StatusMsg

        [XmlAttribute("packetnumok")]
        public int PacketNumOK {
            // Unlike the door states, this getter has no fallback, so serializing requires
            // ControllerC and its controller to be set.
            get { return ControllerC.Controller.GetStatusNumOK(); }
            set { }
        }

        [XmlAttribute("packetnumerror")]
        public int PacketNumError
        {
            get { return ControllerC.Controller.GetStatusNumError(); }
            set { }
        }
        #endregion

        #region Door Statuses for StatusMsg
        /// <summary>
        /// Door 1 to 16 states are computed on every read; the empty setter lets XmlSerializer
        /// handle the property while discarding any value read back.
        /// </summary>
        [XmlAttribute("door1")]
        public PelmeRiaDoorStatus Door1Status
        {
            get { return GetDoorStatus(1); }
            set { }
        }

        [XmlAttribute("door2")]
        public PelmeRiaDoorStatus Door2Status
        {
            get { return GetDoorStatus(2); }
            set { }
        }

        [XmlAttribute("door3")]
        public PelmeRiaDoorStatus Door3Status
        {
            get { return GetDoorStatus(3); }
            set { }
        }

        [XmlAttribute("door4")]
        public PelmeRiaDoorStatus Door4Status
        {
            get { return GetDoorStatus(4); }
            set { }
        }

        [XmlAttribute("door5")]
        public PelmeRiaDoorStatus Door5Status
        {
            get { return GetDoorStatus(5); }
            set { }
        }

        [XmlAttribute("door6")]
        public PelmeRiaDoorStatus Door6Status
        {
            get { return GetDoorStatus(6); }
            set { }
        }

        [XmlAttribute("door7")]
        public PelmeRiaDoorStatus Door7Status
        {
            get { return GetDoorStatus(7); }
            set { }
        }

        [XmlAttribute("door8")]
        public PelmeRiaDoorStatus Door8Status
        {
            get { return GetDoorStatus(8); }
            set { }
        }

        [XmlAttribute("door9")]
        public PelmeRiaDoorStatus Door9Status
        {
            get { return GetDoorStatus(9); }
            set { }
        }

        [XmlAttribute("door10")]
        public PelmeRiaDoorStatus Door10Status
        {
            get { return GetDoorStatus(10); }
            set { }
        }

        [XmlAttribute("door11")]
        public PelmeRiaDoorStatus Door11Status
        {
            get { return GetDoorStatus(11); }
            set { }
        }

        [XmlAttribute("door12")]
        public PelmeRiaDoorStatus Door12Status
        {
            get { return GetDoorStatus(12); }
            set { }
        }

        [XmlAttribute("door13")]
        public PelmeRiaDoorStatus Door13Status
        {
            get { return GetDoorStatus(13); }
            set { }
        }

        [XmlAttribute("door14")]
        public PelmeRiaDoorStatus Door14Status
        {
            get { return GetDoorStatus(14); }
            set { }
        }

        [XmlAttribute("door15")]
        public PelmeRiaDoorStatus Door15Status
        {
            get { return GetDoorStatus(15); }
            set { }
        }

        [XmlAttribute("door16")]
        public PelmeRiaDoorStatus Door16Status
        {
            get { return GetDoorStatus(16); }
            set { }
        }
        #endregion

        #region Door Places
        /// <summary>
        /// Door places are plain stored values, unlike the live door states above.
        /// </summary>
        [XmlAttribute("door1place")]
        public int Door1Place { get; set; }

        [XmlAttribute("door2place")]
        public int Door2Place { get; set; }

        [XmlAttribute("door3place")]
        public int Door3Place { get; set; }

        [XmlAttribute("door4place")]
        public int Door4Place { get; set; }

        [XmlAttribute("door5place")]
        public int Door5Place { get; set; }

        [XmlAttribute("door6place")]
        public int Door6Place { get; set; }

        [XmlAttribute("door7place")]
        public int Door7Place { get; set; }

        [XmlAttribute("door8place")]
        public int Door8Place { get; set; }

        [XmlAttribute("door9place")]
        public int Door9Place { get; set; }

        [XmlAttribute("door10place")]
        public int Door10Place { get; set; }

        [XmlAttribute("door11place")]
        public int Door11Place { get; set; }

        [XmlAttribute("door12place")]
        public int Door12Place { get; set; }

        [XmlAttribute("door13place")]
        public int Door13Place { get; set; }

        [XmlAttribute("door14place")]
        public int Door14Place { get; set; }

        [XmlAttribute("door15place")]
        public int Door15Place { get; set; }

        [XmlAttribute("door16place")]
        public int Door16Place { get; set; }
        #endregion

        private PelmeRiaDoorStatus GetDoorStatus(int door)
        {
            try
            {
                // The controller is asked only while Status is OK. In ERROR or FAILED, or if the
                // call throws, STATUS_ERROR is reported without contacting it.
                if (this.Status == Statuses.OK)
                    return ControllerC.Controller.GetDoorStatus(door);
                else
                    return PelmeRiaDoorStatus.STATUS_ERROR;
            }
            catch (Exception) {
                return PelmeRiaDoorStatus.STATUS_ERROR;
            }
        }

        /// <summary>
        /// RetryCount counts consecutive failures since the last success or reset; RetryAfter is in
        /// milliseconds.
        /// </summary>
        [XmlIgnore]
        public int RetryCount = 0;
        [XmlIgnore]
        public int MaxRetries = 3;
        [XmlIgnore]
        public int RetryAfter = 10000;

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor; ControllerContainer also uses
        /// it and sets ControllerC afterwards.
        /// </summary>
        public FentevoDeviceStatus()
        {
            this.Status = Statuses.OK;
        }

        public void Reset() {
            RetryCount = 0;
            this.Status = Statuses.OK;
        }

        public void Success()
        {
            this.LastSuccess = DateTime.Now;
            this.LastContact = this.LastSuccess;
            
            // A success clears the failure count, so later failures start again at ERROR.
            RetryCount = 0;
            this.Status = Statuses.OK;
        }

        public void Contact()
        {
            this.LastContact = DateTime.Now;
        }

        public void Failure(String msg)
        {
            this.LastError = DateTime.Now;
            this.LastErrorMsg = msg;

            RetryCount++;

            // With MaxRetries 3, failures 1 to 3 give ERROR and the fourth gives FAILED.
            if (RetryCount > MaxRetries) 
            {
                this.Status = Statuses.FAILED;
                Console.WriteLine("Retry count " + RetryCount + " FAILED");
            }
            else
            {
                this.Status = Statuses.ERROR;
            }
        }

        public override string ToString()
        {
            return "Status: " + Enum.GetName(typeof(Statuses), Status) 
                + ", LastContact: " + LastContact.ToString()
                + ", LastSuccess: " + LastSuccess.ToString()
                + ", LastError: " + LastError.ToString()
                + ", RetryCount: " + RetryCount;
        }

        public bool ShouldRetry()
        {
            // While the count is at or below MaxRetries, a retry is always allowed.
            if (RetryCount > MaxRetries)
            {
                TimeSpan span = DateTime.Now.Subtract(this.LastError);

                // if LastError was more than RetryAfter milliseconds ago, reset the retry count and try again:
                if (span.TotalMilliseconds > this.RetryAfter)
                {
                    RetryCount = 0;
                    return true;
                }
                else return false;
            }

            return true;
        }

        public bool ShouldUse()
        {
            // True for OK, for ERROR, and for FAILED once the RetryAfter wait has passed. When
            // Status is OK, ShouldRetry is not called, so its RetryCount reset cannot happen then.
            return (Status == Statuses.OK || ShouldRetry());
        }
    }
}
