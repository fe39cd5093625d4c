/*
 * Holds the card data fields, of which XmlSerializer writes only code, countermode, valuemode,
 * validfrom, validto, count, value and name, as attributes of a "carddata" root. Every other field
 * is marked XmlIgnore and is neither written nor read. All numeric fields default to zero, and
 * both dates default to DateTime.MinValue.
 */
using System;
using System.Xml.Serialization;

namespace PelmeRia
{
    [XmlRoot("carddata")]
    public class PelmeRiaProtocolCardData
    {
        [XmlIgnore]
        public UInt16 Roll = 0;
        [XmlIgnore]
        public UInt16 Group = 0;
        [XmlAttribute("code")]
        public UInt32 Code = 0;
        [XmlIgnore]
        public UInt32 Pin = 0;
        [XmlIgnore]
        public Byte APBStatus = 0;
        [XmlIgnore]
        public Boolean LostCard = false;
        [XmlIgnore]
        public Boolean SupervisorCard = false;
        [XmlAttribute("countermode")]
        public Boolean CounterMode = false;
        [XmlAttribute("valuemode")]
        public Boolean ValueMode = false;
        [XmlIgnore]
        public Byte IdType = 0;
        /// <summary>
        /// Both validity dates start at DateTime.MinValue and are still written as attributes when
        /// left unset.
        /// </summary>
        [XmlAttribute("validfrom")]
        public DateTime ValidFrom = DateTime.MinValue;
        [XmlAttribute("validto")]
        public DateTime ValidTo = DateTime.MinValue;
        [XmlIgnore]
        public UInt16 LinkCode = 0;
        [XmlIgnore]
        public UInt16 TemplateNr = 0;
        [XmlIgnore]
        public TimeSpan LastRegisteredTime = TimeSpan.Zero;
        [XmlAttribute("count")]
        public UInt16 Count = 0;
        [XmlAttribute("value")]
        public UInt16 Value = 0;
        [XmlIgnore]
        public UInt16 UserId = 0;
        [XmlIgnore]
        public Byte Company = 0;
        [XmlIgnore]
        public Byte Key0 = 0;
        [XmlIgnore]
        public Byte Key1 = 0;
        [XmlIgnore]
        public Byte Checksum = 0;
        /// <summary>
        /// Defaults to an empty string rather than null, so reading Name needs no null check unless
        /// a caller assigns null.
        /// </summary>
        [XmlAttribute("name")]
        public string Name = string.Empty;
        [XmlIgnore]
        public UInt32 CodeOSS = 0;
    }
}
