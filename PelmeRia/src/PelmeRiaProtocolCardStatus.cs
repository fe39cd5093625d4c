/*
 * Describes a card status in which only the cardtype field is serialized by XmlSerializer, as an
 * attribute of a "cardstatus" root. The CardSerial property joins the two 32-bit card number
 * fields into one 64-bit value and splits them back.
 */
using System;
using System.Xml.Serialization;

namespace PelmeRia
{
    [XmlRoot("cardstatus")]
    public class PelmeRiaProtocolCardStatus
    {
        [XmlIgnore]
        public Boolean IsCardNew;
        [XmlIgnore]
        public Boolean IsCardPresent;
        [XmlIgnore]
        public ProtocolCardError ErrorCode;
        [XmlIgnore]
        public UInt32 CardNumLow;
        [XmlIgnore]
        public UInt32 CardNumHi;
        [XmlIgnore]
        public UInt32 Address;
        [XmlIgnore]
        public UInt32 Length;
        [XmlIgnore]
        public ProtocolCardControllerKey KeyNr;
        [XmlAttribute("cardtype")]
        public ProtocolCardType CardType;
        [XmlIgnore]
        public ProtocolCardFile CardFile;
        [XmlIgnore]
        public ProtocolCardFileType CardFileType;
        [XmlIgnore]
        public ProtocolCardCommand Command;

        /// <summary>
        /// Example: CardNumHi = 1 and CardNumLow = 2 give 4294967298. Setting that value stores 2
        /// in CardNumLow and 1 in CardNumHi. The property is XmlIgnore, so neither half reaches the
        /// XML.
        /// </summary>
        [XmlIgnore]
        public UInt64 CardSerial
        {
            get
            {
                return ((UInt64)CardNumHi << 32) | (UInt64)(CardNumLow);
            }
            set
            {
                CardNumLow = (UInt32)(value);
                CardNumHi = (UInt32)(value >> 32);
            }
        }
    }
}
