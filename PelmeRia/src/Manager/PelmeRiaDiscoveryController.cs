/*
 * Describes one controller found during discovery and its communication line, serialized as a
 * controller element with a nested commline element. Setting Model also derives Type from the
 * device table. The Parameters collection passes through XML as repeated parameter elements by way
 * of DataItems, which builds the array on write and rebuilds Parameters on read.
 */
namespace PelmeRia.Manager
{
    #region USING
    using System;
    using System.Collections.Concurrent;
    using System.Net.Sockets;
    using System.Security.Cryptography;



    using System.Xml;
    using System.Xml.Serialization;

    using System.Collections.Generic;
    #endregion

    [XmlRoot("controller")]
    public class PelmeRiaDiscoveryController
    {
        [XmlElement("commline")]
        public PelmeRiaDiscoveryCommunicationLine CommLine;

        #region Physical parameters
        [XmlAttribute("address")]
        public string Address;
        
        [XmlAttribute("type")]
        public ControllerType Type;

        [XmlIgnore]
        private string model;
        
        [XmlAttribute("chipset")]
        public string Chipset;
        
        [XmlAttribute("mode")]
        public string Mode;
        
        [XmlAttribute("kind")]
        public string Kind;
        
        [XmlAttribute("version")]
        public string Version;
        
        [XmlAttribute("memory")]
        public string MemoryCapacity;
        
        [XmlAttribute("id")]
        public int Id;

        [XmlAttribute("commercialname")]
        public byte[] commercialName;


        [XmlAttribute("model")]
        public string Model
        {
            get { return this.model; }
            set
            {
                // Type is overwritten whenever Model is set, so a type attribute read from XML can
                // be replaced by the value looked up for the model.
                this.Type = FentevoDevices.GetByControllerModel(value).controllerType;
                this.model = value;
            }
        }
        #endregion

        [XmlIgnore]
        public FentevoData Parameters;

        #region XML Serialization of Parameters
        /// <summary>
        /// Returns null when Parameters is unset, in which case no parameter elements are written.
        /// Reading parameter elements sets Parameters from them.
        /// </summary>
        [XmlElement("parameter")]
        public FentevoDataItem[] DataItems
        {
            get
            {
                return (Parameters != null ? Parameters.ToDataItemList().ToArray() : null);
            }
            set
            {
                // The value must not be null, since the List constructor throws
                // ArgumentNullException on null.
                Parameters = new FentevoData(new List<FentevoDataItem>(value));
            }
        }
        #endregion

        public PelmeRiaDiscoveryController()
        {
            // Id stays 0 until a real id is assigned.
            this.Id = 0;
        }

        public override string ToString()
        {
            // Reads CommLine fields directly, so CommLine must be set before this is called.
            return "Transport = " + CommLine.Transport + ", IP = " + CommLine.IP + ", Port = " + CommLine.Port + ", Address = " + Address + ",  USB Serial = " + CommLine.UsbSerial
                + ", Type = " + this.Type + ", Model = " + this.Model + ", Version = " + this.Version + ", MemoryCapacity = " + this.MemoryCapacity;
        }
    }
}
