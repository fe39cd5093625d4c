/*
 * Defines three XML status types nested controller, then reader, then door. Because the lists
 * carry XmlElement, each reader or door appears as a repeated child element with no wrapping list
 * element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PelmeRia
{
    [XmlRoot]
    public class ControllerStatus
    {
        /// <summary>
        /// Creates an empty reader list so callers can add to it at once. XmlSerializer also
        /// appends read items to this list.
        /// </summary>
        public ControllerStatus()
        {
            ReaderStatus = new List<ReaderStatus>();
        }

        [XmlAttribute]
        public int ControllerId { get; set; }
        [XmlAttribute]
        public string ControllerName { get; set; }
        [XmlAttribute]
        public string ControllerPlace { get; set; }
        [XmlElement]
        public List<ReaderStatus> ReaderStatus { get; set; }
    }

    [XmlRoot]
    public class ReaderStatus
    {
        /// <summary>
        /// Creates an empty door list so callers can add to it without a null check.
        /// </summary>
        public ReaderStatus()
        {
            DoorState = new List<DoorState>();
        }

        [XmlAttribute]
        public int ControllerId { get; set; }

        [XmlAttribute]
        public int ReaderId { get; set; }

        [XmlAttribute]
        public int ReaderNumber { get; set; }

        [XmlAttribute]
        public string PlaceName { get; set; }

        /// <summary>
        /// Repeated DoorState elements directly under the reader element, in list order.
        /// </summary>
        [XmlElement]
        public List<DoorState> DoorState { get; set; }
    }

    [XmlRoot]
    public class DoorState
    {
        [XmlAttribute]
        public int DoorNumber { get; set; }

        [XmlAttribute]
        public bool DoorOpen { get; set; }
    }
}
