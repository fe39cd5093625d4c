/*
 * Defines the predefined hardware kits, where each kit names a master controller and optional
 * extra devices. Each device points at a catalogue descriptor found by matching its fields. The
 * static constructor of PelmeRiaKits reads FentevoCommercialNames, so that catalogue is filled
 * first, then builds six kits once and publishes them in FentevoHotelKits. HardwareKits and
 * HardwareKitDevice carry XmlSerializer attributes, but the descriptor link is marked XmlIgnore,
 * so it is not written and comes back null after deserialization.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;

namespace PelmeRia
{
    /// <summary>
    /// With no name given, the root element takes the class name. Id, Name and ReaderNo are written
    /// as attributes.
    /// </summary>
    [XmlRoot()]
    public class HardwareKitDevice
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor.
        /// </summary>
        public HardwareKitDevice()
        {
        }

        [XmlAttribute]
        public int Id { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>
        /// Not serialized, so after reading a kit from XML this is null and must be looked up
        /// again.
        /// </summary>
        [XmlIgnore]
        public CommercialNameDescriptor ComNameDesc { get; set; }
        
        [XmlIgnore]
        private Dictionary<string,string> OverrideParameters { get; set; }

        /// <summary>
        /// In the kits below, each master uses 1 and the extra reader in kit3 and kit4 uses 2.
        /// </summary>
        [XmlAttribute]
        public int ReaderNo { get; set; }
    }

    /// <summary>
    /// The individual kit fields and the list refer to the same six objects, so a change made
    /// through either one shows through both.
    /// </summary>
    public static class PelmeRiaKits
    {
        /// <summary>
        /// Has a public setter, and the list itself can be changed, so any caller can alter or
        /// replace the kit set.
        /// </summary>
        public static List<HardwareKits> FentevoHotelKits { get; set; }

        public static HardwareKits kit1;
        public static HardwareKits kit2;
        public static HardwareKits kit3;
        public static HardwareKits kit4;
        public static HardwareKits rexV9;
        public static HardwareKits populusK;

        /// <summary>
        /// Reading FentevoCommercialNames.commercialNameDescriptors here runs that class's static
        /// constructor first, so the catalogue is always filled before these lookups. Each
        /// FirstOrDefault gives null when no descriptor matches every condition, so ComNameDesc can
        /// be null without any error if the catalogue entries change.
        /// </summary>
        static PelmeRiaKits()
        {
            // Matches only the REX K-3-H-4BNx catalogue entry. REX K-3-H-4BNW has the same fields
            // except communication type RS485NETBTWiFi, so the communication type condition is
            // what separates them.
            kit1 = new HardwareKits
            {
                Id = 1,
                Name = "REX K-3-H-4BNx",
                HasCommunication = true,
                MasterCtrl = new HardwareKitDevice
                {
                    Id = 1,
                    Name = "REX K-3-H-4BNx",
                    ReaderNo = 1,
                    ComNameDesc = FentevoCommercialNames.commercialNameDescriptors.FirstOrDefault(cnd => cnd.ControllerType == ControllerType.RexV9
                                                                                              && cnd.ControllerModel == "2Y4"
                                                                                              && cnd.CardType == CnCardTypes.Mifare
                                                                                              && cnd.CommercialType == CnCaseType.K
                                                                                              && cnd.CommercialFamily == CnCommercialFamilies.H
                                                                                              && cnd.CommunicationType == CnCommunicationType.RS485NETBT)


                }
            };
            // Uses the same conditions as kit1 except communication type RS485NETBTWiFi, which
            // selects REX K-3-H-4BNW.
            kit2 = new HardwareKits
            {
                Id = 2,
                Name = "REX K-3-H-4BNW",
                HasCommunication = false,
                MasterCtrl = new HardwareKitDevice
                {
                    Id = 2,
                    Name = "REX K-3-H-4BNW",
                    ReaderNo = 1,
                    ComNameDesc = FentevoCommercialNames.commercialNameDescriptors.FirstOrDefault(cnd => cnd.ControllerType == ControllerType.RexV9
                                                                                                && cnd.ControllerModel == "2Y4"
                                                                                                && cnd.CardType == CnCardTypes.Mifare
                                                                                                && cnd.CommercialType == CnCaseType.K
                                                                                                && cnd.CommercialFamily == CnCommercialFamilies.H
                                                                                                && cnd.CommunicationType == CnCommunicationType.RS485NETBTWiFi)

                }
            };
            // The master matches REX X-3-H-4xNx, which was given SetMaxReaders(2), so its
            // MaxReaders is 2 rather than the device-list value.
            kit3 = new HardwareKits
            {
                Id = 3,
                Name = "KIT H1-3-4BNx",
                HasCommunication = false,
                MasterCtrl = new HardwareKitDevice
                {
                    Id = 1,
                    Name = "REX X-3-H-4xNx",
                    ReaderNo = 1,
                    ComNameDesc = FentevoCommercialNames.commercialNameDescriptors.FirstOrDefault(cnd => cnd.ControllerType == ControllerType.RexV9
                                                                                               && cnd.ControllerModel == "2Y4"
                                                                                               && cnd.CardType == CnCardTypes.Mifare
                                                                                               && cnd.CommercialType == CnCaseType.X
                                                                                               && cnd.CommercialFamily == CnCommercialFamilies.H
                                                                                               && cnd.CommunicationType == CnCommunicationType.RS485NET)
                },
                KitDevices = new List<HardwareKitDevice>
                {
                    new HardwareKitDevice
                    {
                        // The extra reader matches READER K-3-H-4Bxx. READER K-3-H-4xxx differs
                        // only in communication type RS485, so the RS485BT condition picks one of
                        // the two.
                        Id = 1,
                        Name = "READER K-3-H-4Bxx",
                        ReaderNo = 2,
                        ComNameDesc = FentevoCommercialNames.commercialNameDescriptors.FirstOrDefault(cnd => cnd.ControllerType == ControllerType.ProtocolReader
                                                                                                    && cnd.ControllerModel == "9Y1"
                                                                                                    && cnd.CardType == CnCardTypes.Mifare
                                                                                                    && cnd.CommercialType == CnCaseType.K
                                                                                                    && cnd.CommercialFamily == CnCommercialFamilies.H
                                                                                                    && cnd.CommunicationType == CnCommunicationType.RS485BT)
                    }
                }
            };
            // Same layout as kit3, but the master matches REX X-3-H-4xNW through communication
            // type RS485NETWIFI, and that entry also carries SetMaxReaders(2).
            kit4 = new HardwareKits
            {
                Id = 4,
                Name = "KIT H1-3-4BNW",
                HasCommunication = true,
                MasterCtrl = new HardwareKitDevice
                {
                    Id = 1,
                    Name = "REX X-3-H-4xNW",
                    ReaderNo = 1,
                    ComNameDesc = FentevoCommercialNames.commercialNameDescriptors.FirstOrDefault(cnd => cnd.ControllerType == ControllerType.RexV9
                                                                                                && cnd.ControllerModel == "2Y4"
                                                                                                && cnd.CardType == CnCardTypes.Mifare
                                                                                                && cnd.CommercialType == CnCaseType.X
                                                                                                && cnd.CommercialFamily == CnCommercialFamilies.H
                                                                                                && cnd.CommunicationType == CnCommunicationType.RS485NETWIFI)
                },
                KitDevices = new List<HardwareKitDevice>
                {
                    new HardwareKitDevice
                    {
                        // This lookup is identical to kit3's reader lookup, so both kits point at
                        // the same descriptor object.
                        Id = 1,
                        Name = "READER K-3-H-4Bxx",
                        ReaderNo = 2,
                        ComNameDesc = FentevoCommercialNames.commercialNameDescriptors.FirstOrDefault(cnd => cnd.ControllerType == ControllerType.ProtocolReader
                                                                                                    && cnd.ControllerModel == "9Y1"
                                                                                                    && cnd.CardType == CnCardTypes.Mifare
                                                                                                    && cnd.CommercialType == CnCaseType.K
                                                                                                    && cnd.CommercialFamily == CnCommercialFamilies.H
                                                                                                    && cnd.CommunicationType == CnCommunicationType.RS485BT)
                    }
                }
            };
            // Neither MasterCtrl nor KitDevices is set, so both stay null. Code reading this kit
            // must allow for that, and XmlSerializer omits the null elements.
            rexV9 = new HardwareKits
            {
                Id = 5,
                Name = "REX Black line",
                HasCommunication = false                                             
                
            };
            // There is no communication type condition here. Among the catalogue entries with
            // PopulusK, model 1K4 and case K, only POPULUS K-3-A has a Mifare card type, so the
            // match is still unique.
            populusK = new HardwareKits
            {
                Id = 6,
                Name = "POPULUS K-3-A",
                HasCommunication = true,
                MasterCtrl = new HardwareKitDevice
                {
                    Id = 1,
                    Name = "POPULUS K-3-A",
                    ReaderNo = 1,
                    ComNameDesc = FentevoCommercialNames.commercialNameDescriptors.FirstOrDefault(cnd => cnd.ControllerType == ControllerType.PopulusK
                                                                                              && cnd.ControllerModel == "1K4"
                                                                                              && cnd.CardType == CnCardTypes.Mifare
                                                                                              && cnd.CommercialType == CnCaseType.K
                                                                                              && cnd.CommercialFamily == CnCommercialFamilies.A)
                }
            };
            // The kits are added in Id order, 1 to 6.
            FentevoHotelKits = new List<HardwareKits>();
            FentevoHotelKits.Add(kit1);
            FentevoHotelKits.Add(kit2);
            FentevoHotelKits.Add(kit3);
            FentevoHotelKits.Add(kit4);
            FentevoHotelKits.Add(rexV9);
            FentevoHotelKits.Add(populusK);

        }
    }


    /// <summary>
    /// XmlSerializer writes Id, Name and HasCommunication as attributes, and the master and each
    /// extra device as child elements.
    /// </summary>
    [XmlRoot()]
    public class HardwareKits
    {
        public HardwareKits()
        {
        }

        [XmlAttribute]
        public int Id { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public bool HasCommunication { get; set; }

        /// <summary>
        /// A null master is left out when writing.
        /// </summary>
        [XmlElement]
        public HardwareKitDevice MasterCtrl { get; set; }

        /// <summary>
        /// XmlElement on a list writes each device as its own KitDevices element directly under the
        /// kit, with no wrapping list element. A null list writes nothing.
        /// </summary>
        [XmlElement]
        public List<HardwareKitDevice> KitDevices { get; set; }
    }
}
