/*
 * Holds a fixed catalogue of controller and reader descriptors, plus a string keyword store. The
 * static constructor builds every CommercialNameDescriptor, and each one computes a 10-byte key
 * from its own fields in its constructor. That key indexes the shared static dictionary, and
 * GetDescriptorByCommercialNameData turns raw key bytes back into a descriptor. A descriptor's
 * reader limit comes from SetMaxReaders when set, and otherwise from the device list in
 * FentevoDeviceDescriptor. FentevoData is a string dictionary that overwrites on add, keeps byte
 * arrays as Base64 and converts to FentevoDataItem lists for XML.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Xml.Serialization;

namespace PelmeRia
{
    public static class FentevoCommercialNames
    {
        /// <summary>
        /// Arrays compare by reference by default, so a lookup with a freshly built byte[] depends
        /// on the comparer passed here to match keys by content. The field is public and writable,
        /// so any caller can add or replace entries after the static constructor has run.
        /// </summary>
        public static Dictionary<byte[], CommercialNameDescriptor> fentevoCommercialNames = new Dictionary<byte[], CommercialNameDescriptor>(new SequenceEqualComparer<byte>());

        /// <summary>
        /// Builds the whole catalogue once. Any exception from a descriptor constructor, or from a
        /// duplicate key in Add, makes the type unusable (TypeInitializationException) for every
        /// caller, including PelmeRiaKits.
        /// </summary>
        static FentevoCommercialNames()
        {
            // Each key is made only from name, communication type, case, outputs, family, subtype
            // and card type. Controller type, model, full name, version and reader limit are left
            // out, so two entries that differ only in those fields get the same key and the Add
            // below throws. For example POPULUS P-2-B and P-2-S stay distinct only because their
            // families B and S differ. Outputs must be 0, 2, 3, 4, 5 or 16, or the key builder
            // throws KeyNotFoundException.
            List<CommercialNameDescriptor> commercialnames = new List<CommercialNameDescriptor>
			{
				//READER 0-3-A
				new CommercialNameDescriptor(CnCommercialName.RDR, CnCommunicationType.RS485,   CnCardTypes.Mifare, CnCaseType.O, 0, CnCommercialFamilies.A, "", "READER 0-3-A", ControllerType.ProtocolReader, "9Y1", new Version ("10.2.2.12060")),
				new CommercialNameDescriptor(CnCommercialName.RDR, CnCommunicationType.RS485BT, CnCardTypes.Mifare, CnCaseType.O, 0, CnCommercialFamilies.A, "", "READER 0-3-A", ControllerType.ProtocolReader, "9Y1", new Version ("10.2.2.12060")),

				//READER K-3-A
				new CommercialNameDescriptor(CnCommercialName.RDR, CnCommunicationType.RS485,   CnCardTypes.Mifare, CnCaseType.K, 0, CnCommercialFamilies.A, "", "READER K-3-A", ControllerType.ProtocolReader, "9Y1", new Version ("10.2.2.12060")),
				new CommercialNameDescriptor(CnCommercialName.RDR, CnCommunicationType.RS485BT, CnCardTypes.Mifare, CnCaseType.K, 0, CnCommercialFamilies.A, "", "READER K-3-A", ControllerType.ProtocolReader, "9Y1", new Version ("10.2.2.12060")),

				//POPULUS K-3-A
				new CommercialNameDescriptor(CnCommercialName.POP, CnCommunicationType.RS485NET,  CnCardTypes.Mifare, CnCaseType.K, 2, CnCommercialFamilies.A, "", "POPULUS K-3-A", ControllerType.PopulusK, "1K4", new Version ("10.2.2.12060")),
				new CommercialNameDescriptor(CnCommercialName.POP, CnCommunicationType.RS485NET,  CnCardTypes.Old, CnCaseType.K, 2, CnCommercialFamilies.A, "", "POPULUS K-1-A", ControllerType.PopulusK, "1K4", new Version ("10.2.2.12060")),

				//POPULUS O-3-A
				new CommercialNameDescriptor(CnCommercialName.POP, CnCommunicationType.RS485NET,  CnCardTypes.Mifare, CnCaseType.O, 2, CnCommercialFamilies.A, "", "POPULUS O-3-A", ControllerType.PopulusX, "1O4", new Version ("10.2.2.12060")),
				new CommercialNameDescriptor(CnCommercialName.POP, CnCommunicationType.RS485NET,  CnCardTypes.Old, CnCaseType.O, 2, CnCommercialFamilies.A, "", "POPULUS O-1-A", ControllerType.PopulusX, "1O4", new Version ("10.2.2.12060")),
                
				//POPULUS X-3-A
				new CommercialNameDescriptor(CnCommercialName.POP, CnCommunicationType.RS485NET,  CnCardTypes.Mifare, CnCaseType.X, 2, CnCommercialFamilies.A, "", "POPULUS X-3-A", ControllerType.PopulusX, "1X4", new Version ("10.2.2.12060")),
				new CommercialNameDescriptor(CnCommercialName.POP, CnCommunicationType.RS485NET,  CnCardTypes.Old, CnCaseType.X, 2, CnCommercialFamilies.A, "", "POPULUS X-1-A", ControllerType.PopulusX, "1X4", new Version ("10.2.2.12060")),
                
				//POPULUS A-3-B
                new CommercialNameDescriptor(CnCommercialName.POP, CnCommunicationType.RS485NET,  CnCardTypes.Mifare, CnCaseType.A, 2, CnCommercialFamilies.B, "", "POPULUS A-3-B", ControllerType.PopulusA, "1A4", new Version ("10.2.2.12060")),
				new CommercialNameDescriptor(CnCommercialName.POP, CnCommunicationType.RS485NET,  CnCardTypes.Old, CnCaseType.A, 2, CnCommercialFamilies.B, "", "POPULUS A-1-B", ControllerType.PopulusA, "1A4", new Version ("10.2.2.12060")),
                
				//POPULUS P-2-B
                new CommercialNameDescriptor(CnCommercialName.POP, CnCommunicationType.RS485NET,  CnCardTypes.Unknown, CnCaseType.P, 2, CnCommercialFamilies.B, "", "POPULUS P-2-B", ControllerType.PopulusV9, "1P4", new Version ("10.2.2.12060")),
				//POPULUS P-4-B
				new CommercialNameDescriptor(CnCommercialName.POP, CnCommunicationType.RS485NET,  CnCardTypes.Unknown, CnCaseType.P, 4, CnCommercialFamilies.B, "", "POPULUS P-4-B", ControllerType.PopulusV9, "1P4", new Version ("10.2.2.12060")),

				//POPULUS P-2-S
                new CommercialNameDescriptor(CnCommercialName.POP, CnCommunicationType.RS485NET,  CnCardTypes.Unknown, CnCaseType.P, 2, CnCommercialFamilies.S, "", "POPULUS P-2-S", ControllerType.PopulusV9Slimline, "1C4", new Version ("10.2.2.12060")),
				//POPULUS P-4-S
				new CommercialNameDescriptor(CnCommercialName.POP, CnCommunicationType.RS485NET,  CnCardTypes.Unknown, CnCaseType.P, 4, CnCommercialFamilies.S, "", "POPULUS P-4-S", ControllerType.PopulusV9Slimline, "1C4", new Version ("10.2.2.12060")),
				
				//POPULUS P-16-B
                new CommercialNameDescriptor(CnCommercialName.POP, CnCommunicationType.RS485NET,  CnCardTypes.Unknown, CnCaseType.P, 16, CnCommercialFamilies.B, "", "POPULUS P-16-B", ControllerType.PopulusV9Relay, "1E4", new Version ("10.2.2.12060")),
                
				//POPULUS H-2
                new CommercialNameDescriptor(CnCommercialName.POP, CnCommunicationType.RS485NET,  CnCardTypes.Unknown, CnCaseType.H, 3, CnCommercialFamilies.A, "", "POPULUS H-2", ControllerType.PopulusH, "1H4", new Version ("10.2.2.12060")),

				//POPULUS F-3-B
                new CommercialNameDescriptor(CnCommercialName.REG, CnCommunicationType.RS485NET,  CnCardTypes.Mifare, CnCaseType.E, 2, CnCommercialFamilies.B, "", "POPULUS F-3-B", ControllerType.PopulusF, "7E4", new Version ("10.2.2.12060")),
				new CommercialNameDescriptor(CnCommercialName.REG, CnCommunicationType.RS485NET,  CnCardTypes.Old, CnCaseType.E, 2, CnCommercialFamilies.B, "", "POPULUS F-1-B", ControllerType.PopulusF, "7E4", new Version ("10.2.2.12060")),

                //REX K-3-B
				new CommercialNameDescriptor(CnCommercialName.REX, CnCommunicationType.RS485,   CnCardTypes.Mifare, CnCaseType.K, 2, CnCommercialFamilies.B, "", "REX K-3-B", ControllerType.RexV9, "2X3", new Version ("10.0.18.11661")),
				new CommercialNameDescriptor(CnCommercialName.REX, CnCommunicationType.RS485,   CnCardTypes.Old, CnCaseType.K, 2, CnCommercialFamilies.B, "", "REX K-1-B", ControllerType.RexV9, "2X3", new Version ("10.2.2.12060")),

                //REX O-3-B
				new CommercialNameDescriptor(CnCommercialName.REX, CnCommunicationType.RS485,   CnCardTypes.Mifare, CnCaseType.O, 2, CnCommercialFamilies.B, "", "REX O-3-B", ControllerType.RexV9, "2X3", new Version ("10.2.2.12060")),
				new CommercialNameDescriptor(CnCommercialName.REX, CnCommunicationType.RS485,   CnCardTypes.Old, CnCaseType.O, 2, CnCommercialFamilies.B, "", "REX O-1-B", ControllerType.RexV9, "2X3", new Version ("10.2.2.12060")),

                //REX A-3-B
				new CommercialNameDescriptor(CnCommercialName.REX, CnCommunicationType.RS485,   CnCardTypes.Mifare, CnCaseType.A, 2, CnCommercialFamilies.B, "", "REX A-3-B", ControllerType.RexV9, "2X3", new Version ("10.2.2.12060")),
				new CommercialNameDescriptor(CnCommercialName.REX, CnCommunicationType.RS485,   CnCardTypes.Old, CnCaseType.A, 2, CnCommercialFamilies.B, "", "REX A-1-B", ControllerType.RexV9, "2X3", new Version ("10.2.2.12060")),
                
				//REX F-3-B
				new CommercialNameDescriptor(CnCommercialName.REX, CnCommunicationType.RS485,   CnCardTypes.Mifare, CnCaseType.F, 2, CnCommercialFamilies.B, "", "REX F-3-B", ControllerType.RexF, "2F4", new Version ("10.2.2.12060")),
				new CommercialNameDescriptor(CnCommercialName.REX, CnCommunicationType.RS485,   CnCardTypes.Old, CnCaseType.F, 2, CnCommercialFamilies.B, "", "REX F-1-B", ControllerType.RexF, "2F4", new Version ("10.2.2.12060")),

                //REX O-3-C
				new CommercialNameDescriptor(CnCommercialName.REX, CnCommunicationType.RS485,   CnCardTypes.Mifare, CnCaseType.O, 2, CnCommercialFamilies.C, "", "REX O-3-C", ControllerType.RexV9, "2Y4", new Version ("10.0.18.11661")),
				new CommercialNameDescriptor(CnCommercialName.REX, CnCommunicationType.RS485,   CnCardTypes.Old, CnCaseType.O, 2, CnCommercialFamilies.C, "", "REX O-1-C", ControllerType.RexV9, "2Y4", new Version ("10.0.18.11661")),

                //REX K-3-C
				new CommercialNameDescriptor(CnCommercialName.REX, CnCommunicationType.RS485,   CnCardTypes.Mifare, CnCaseType.K, 2, CnCommercialFamilies.C, "", "REX K-3-C", ControllerType.RexV9, "2Y4", new Version ("10.0.18.11661")),
				new CommercialNameDescriptor(CnCommercialName.REX, CnCommunicationType.RS485,   CnCardTypes.Old, CnCaseType.K, 2, CnCommercialFamilies.C, "", "REX K-1-C", ControllerType.RexV9, "2Y4", new Version ("10.0.18.11661")),

				//REGIS R-3-9
				new CommercialNameDescriptor(CnCommercialName.REG, CnCommunicationType.RS485,   CnCardTypes.Mifare, CnCaseType.R, 2, CnCommercialFamilies.B, "", "REGIS R-3-9", ControllerType.RegisR, "3R4", new Version ("10.2.2.12060")),
				new CommercialNameDescriptor(CnCommercialName.REG, CnCommunicationType.RS485,   CnCardTypes.Old, CnCaseType.R, 2, CnCommercialFamilies.B, "", "REGIS R-1-9", ControllerType.RegisR, "3R4", new Version ("10.2.2.12060")),

				//REGIS H-3-B
				new CommercialNameDescriptor(CnCommercialName.REG, CnCommunicationType.RS485NET,  CnCardTypes.Mifare, CnCaseType.H, 2, CnCommercialFamilies.B, "", "REGIS H-3-B", ControllerType.RegisH, "3H4", new Version ("10.2.2.12060")),
				new CommercialNameDescriptor(CnCommercialName.REG, CnCommunicationType.RS485NET,  CnCardTypes.Old, CnCaseType.H, 2, CnCommercialFamilies.B, "", "REGIS H-1-B", ControllerType.RegisH, "3H4", new Version ("10.2.2.12060")),
                
				//REGIS S-3-B
				new CommercialNameDescriptor(CnCommercialName.REG, CnCommunicationType.RS485NET,  CnCardTypes.Mifare, CnCaseType.S, 2, CnCommercialFamilies.B, "", "REGIS S-3-B", ControllerType.RegisS, "7S4", new Version ("10.2.2.12060")),
				new CommercialNameDescriptor(CnCommercialName.REG, CnCommunicationType.RS485NET,  CnCardTypes.Old, CnCaseType.S, 2, CnCommercialFamilies.B, "", "REGIS S-1-B", ControllerType.RegisS, "7S4", new Version ("10.2.2.12060")),

				//REGIS F-3-B
				new CommercialNameDescriptor(CnCommercialName.REG, CnCommunicationType.RS485NET,  CnCardTypes.Mifare, CnCaseType.F, 2, CnCommercialFamilies.B, "", "REGIS F-3-B", ControllerType.RegisF, "7F4", new Version ("10.2.2.12060")),
				new CommercialNameDescriptor(CnCommercialName.REG, CnCommunicationType.RS485NET,  CnCardTypes.Old, CnCaseType.F, 2, CnCommercialFamilies.B, "", "REGIS F-1-B", ControllerType.RegisF, "7F4", new Version ("10.2.2.12060")),

				//REGIS T-3-B
				new CommercialNameDescriptor(CnCommercialName.REG, CnCommunicationType.RS485NET,  CnCardTypes.Mifare, CnCaseType.T, 2, CnCommercialFamilies.B, "", "REGIS T-3-B", ControllerType.RegisT, "3T4", new Version ("10.2.2.12060")),
				new CommercialNameDescriptor(CnCommercialName.REG, CnCommunicationType.RS485NET,  CnCardTypes.Old, CnCaseType.T, 2, CnCommercialFamilies.B, "", "REGIS T-1-B", ControllerType.RegisT, "3T4", new Version ("10.2.2.12060")),
                
				//REGIS Z-3-B
				new CommercialNameDescriptor(CnCommercialName.REG, CnCommunicationType.WiFiUSB,  CnCardTypes.Mifare, CnCaseType.Z, 0, CnCommercialFamilies.B, "", "REGIS Z-3-B", ControllerType.RegisZ, "7Z4", new Version ("10.2.2.12060")),
				new CommercialNameDescriptor(CnCommercialName.REG, CnCommunicationType.WiFiUSB,  CnCardTypes.Old, CnCaseType.Z, 0, CnCommercialFamilies.B, "", "REGIS Z-1-B", ControllerType.RegisZ, "7Z4", new Version ("10.2.2.12060")),

				//REX K-3-H
				new CommercialNameDescriptor(CnCommercialName.REX, CnCommunicationType.RS485NETBTWiFi,  CnCardTypes.Mifare, CnCaseType.K, 2, CnCommercialFamilies.H, "", "REX K-3-H-4BNW", ControllerType.RexV9, "2Y4", new Version ("10.2.2.12060")),
				new CommercialNameDescriptor(CnCommercialName.REX, CnCommunicationType.RS485NETBT,  CnCardTypes.Mifare, CnCaseType.K, 2, CnCommercialFamilies.H, "", "REX K-3-H-4BNx", ControllerType.RexV9, "2Y4", new Version ("10.2.2.12060")),

				//REX X-3-H
				new CommercialNameDescriptor(CnCommercialName.REX, CnCommunicationType.RS485NET,  CnCardTypes.Mifare, CnCaseType.X, 2, CnCommercialFamilies.H, "", "REX X-3-H-4xNx", ControllerType.RexV9, "2Y4", new Version ("10.2.2.12060")).SetMaxReaders(2),
				new CommercialNameDescriptor(CnCommercialName.REX, CnCommunicationType.RS485NETWIFI,  CnCardTypes.Mifare, CnCaseType.X, 2, CnCommercialFamilies.H, "", "REX X-3-H-4xNW", ControllerType.RexV9, "2Y4", new Version ("10.2.2.12060")).SetMaxReaders(2),
                
                //READER K-3-H
				new CommercialNameDescriptor(CnCommercialName.RDR, CnCommunicationType.RS485,  CnCardTypes.Mifare, CnCaseType.K, 0, CnCommercialFamilies.H, "", "READER K-3-H-4xxx", ControllerType.ProtocolReader, "9Y1", new Version ("10.2.2.12060")),
				new CommercialNameDescriptor(CnCommercialName.RDR, CnCommunicationType.RS485BT,  CnCardTypes.Mifare, CnCaseType.K, 0, CnCommercialFamilies.H, "", "READER K-3-H-4Bxx", ControllerType.ProtocolReader, "9Y1", new Version ("10.2.2.12060")),

			};

            // Add is used instead of the indexer, so a repeated key stops initialization rather
            // than silently replacing the earlier entry.
            foreach (CommercialNameDescriptor commercialName in commercialnames)
            {
                fentevoCommercialNames.Add(commercialName.CommercialNameKey, commercialName);
            }

        }

        /// <summary>
        /// Each read builds a new list from the dictionary values. Adding to or removing from that
        /// list leaves the catalogue unchanged, but the descriptors in it are the same objects the
        /// dictionary holds. PelmeRiaKits reads this once per lookup and pays for a full copy each
        /// time.
        /// </summary>
        public static List<CommercialNameDescriptor> commercialNameDescriptors
        {
            get
            {
                return fentevoCommercialNames.Values.ToList();
            }
        }

        /// <summary>
        /// Returns null for an unknown key instead of throwing, but a null argument still throws
        /// ArgumentNullException from the dictionary. The bytes must match all ten key bytes built
        /// by GenerateCommencialNameKey, including the trailing space (32).
        /// </summary>
        public static CommercialNameDescriptor GetDescriptorByCommercialNameData(Byte[] commercialNameData)
        {
            if (fentevoCommercialNames.ContainsKey(commercialNameData))
            {
                return fentevoCommercialNames[commercialNameData];
            }
            else
                return null;
        }
    }

    /// <summary>
    /// One catalogue entry. Its identity is CommercialNameKey, fixed once at construction, and
    /// lookups such as the kit definitions match against the other properties.
    /// </summary>
    public class CommercialNameDescriptor
    {
        /// <summary>
        /// Maps an output count to the single character written into key byte 5, so 16 becomes 'F'
        /// and still fits one byte. Field initializers run before the constructor body, so this map
        /// is ready when GenerateCommencialNameKey runs. A count not listed here, such as 1 or 8,
        /// throws KeyNotFoundException.
        /// </summary>
        Dictionary<int, string> outputRemap = new Dictionary<int, string>
        {
            {0, "0"},
            {2, "2"},
            {3, "3"},
            {4, "4"},
            {5, "5"},
            {16, "F"}
        };

        public CommercialNameDescriptor(CnCommercialName name, CnCommunicationType commType, CnCardTypes cardType, CnCaseType commercialType, int outputs, 
                                        CnCommercialFamilies commercialFamily, String commercialSubType, String fullCommercialName,
                                        ControllerType controllerType, String controllerModel, Version firstCodeksVersion)
        {
            this.Name = name;
            CommunicationType = commType;
            CardType = cardType;
            CommercialType = commercialType;
            Outputs = outputs;
            CommercialFamily = commercialFamily;
            CommercialSubType = commercialSubType;
            FullCommercialName = fullCommercialName;
            FirstCodeksVersion = firstCodeksVersion;
            ControllerType = controllerType;
            ControllerModel = controllerModel;
            // This call must stay last because the key is read from the properties assigned above.
            // Moving it earlier would build the key from unset values.
            GenerateCommencialNameKey();
        }

        public CnCommercialName Name { get; set; }
        public CnCommunicationType CommunicationType { get; set; }
        public CnCardTypes CardType { get; set; }
        public CnCaseType CommercialType { get; set; }
        public CnCommercialFamilies CommercialFamily { get; set; }
        public int Outputs { get; set; }
        public String CommercialSubType { get; set; }
        public String FullCommercialName { get; set; }
        public Version FirstCodeksVersion { get; set; }
        public ControllerType ControllerType { get; set; }
        public String ControllerModel { get; set; }
        /// <summary>
        /// Zero means no explicit limit, and MaxReaders then falls back to the device list.
        /// </summary>
        private int maxReaders = 0;

        /// <summary>
        /// Returns the same instance, so the call can be chained onto the constructor inside the
        /// catalogue initializer, as the X-3-H entries do with 2. Passing 0 restores the
        /// model-based fallback.
        /// </summary>
        public CommercialNameDescriptor SetMaxReaders(int MaxReaders)
        {
            this.maxReaders = MaxReaders;
            return this;
        }

        /// <summary>
        /// When no explicit limit was set, this is computed on every read and not cached. For REX
        /// X-3-H-4xNx, SetMaxReaders(2) makes it 2 whatever the device list says. For REX
        /// K-3-H-4BNx it is the maxReaders of the first device whose controllerModel is "2Y4", or 1
        /// when none matches.
        /// </summary>
        public int MaxReaders
        {
            get
            {
                if (maxReaders == 0)
                    return GetMaxReadersFromDeviceModel(ControllerModel);
                else
                    return maxReaders;
            }
        }

        /// <summary>
        /// The dictionary holds this same array as its key, so the array must not be altered or
        /// replaced. Changing other properties later does not rebuild the key either, so the
        /// dictionary would keep the old one.
        /// </summary>
        public byte[] CommercialNameKey { get; set; }

        /// <summary>
        /// Builds ten bytes: three letters of the name, the communication type value, the case
        /// letter, the output character, the family letter, the subtype letter or a space, the card
        /// type value, and a closing space. For REX K-3-B that gives 'R','E','X', (byte)RS485, 'K',
        /// '2', 'B', ' ', (byte)Mifare, 32.
        /// </summary>
        private void GenerateCommencialNameKey()
        {
            byte[] cnk = new byte[10];
            string _n = Name.ToString();

            // Name.ToString() must be at least three characters long. Every catalogue name (RDR,
            // POP, REX, REG) is exactly three, and a shorter one would throw
            // IndexOutOfRangeException.
            cnk[0] = (byte)_n[0];
            cnk[1] = (byte)_n[1];
            cnk[2] = (byte)_n[2];
            // The enum value itself goes into this byte rather than a letter, as it does for
            // CardType at index 8.
            cnk[3] = (byte)CommunicationType;
            cnk[4] = (byte)CommercialType.ToString()[0];
            cnk[5] = (byte)outputRemap[Outputs][0];
            cnk[6] = (byte)(CommercialFamily.ToString()[0]);
            // An empty subtype becomes a space. CommercialSubType must not be null, because null
            // passes the comparison and then fails on ToString().
            cnk[7] = (CommercialSubType != string.Empty) ? (byte)CommercialSubType.ToString()[0] : (byte)' ';
            cnk[8] = (byte)CardType;
            cnk[9] = 32;
            CommercialNameKey = cnk;
        }

        /// <summary>
        /// Uses the first device descriptor whose controllerModel equals the argument, and with no
        /// match the limit defaults to 1.
        /// </summary>
        private int GetMaxReadersFromDeviceModel(string deviceModel)
        {
            List<DeviceDescriptor> jds = FentevoDeviceDescriptor.fentevoDevices.Where(jd => jd.controllerModel == deviceModel).ToList();

            if (jds.Any())
                return jds.FirstOrDefault().maxReaders;
            else
                return 1;
        }

    }
    /// <summary>
    /// Serializable form of one FentevoData entry, written as &lt;dataitem keyword="..."
    /// value="..."/&gt;.
    /// </summary>
    [XmlRoot("dataitem")]
	public class FentevoDataItem
	{
		[XmlAttribute("keyword")]
		public string Keyword { get; set; }
		[XmlAttribute("value")]
		public string Value { get; set; }

		/// <summary>
		/// XmlSerializer needs a public parameterless constructor to create items while reading.
		/// </summary>
		public FentevoDataItem()
		{
		}

	}

	/// <summary>
	/// Keyword/value store where Add, Set and Merge all replace an existing value instead of
	/// throwing. Byte arrays are kept as Base64 strings.
	/// </summary>
	public class FentevoData : Dictionary<String, String>
	{
		public FentevoData()
		{
		}



        /// <summary>
        /// Goes through the hiding Add, so a repeated keyword keeps its last value. A null list
        /// throws NullReferenceException, and a null Keyword throws ArgumentNullException from the
        /// dictionary indexer.
        /// </summary>
        public FentevoData(List<FentevoDataItem> items)
		{
			foreach (FentevoDataItem item in items)
			{
				this.Add(item.Keyword, item.Value);
			}
		}

        public void Set(String key, String value)
		{
			this[key] = value;
		}

        /// <summary>
        /// Hides Dictionary.Add with overwrite semantics. The call only lands here when the static
        /// type is FentevoData; through a Dictionary reference the base Add runs and throws on
        /// duplicates.
        /// </summary>
        public void Add(String key, String value)
		{
			this.Set(key, value);
		}

        /// <summary>
        /// A null array is stored as a null value, so the key still exists. For example {0x01,
        /// 0x02, 0x03} is stored as "AQID".
        /// </summary>
        public void Add(String key, byte[] value)
		{
			String value_base64_str = null;
			if (value != null)
			{
				value_base64_str = Convert.ToBase64String(value);
			}
			this.Set(key, value_base64_str);
		}

        /// <summary>
        /// Throws FentevoException when the key is absent.
        /// </summary>
        public String Get(String key)
		{
			return Get(key, false);
		}

        /// <summary>
        /// Also returns the default when the key is present with a null value, as stored by Add
        /// with a null array. A bare null literal as the default does not compile because both the
        /// String and byte[] overloads fit, so it must be cast.
        /// </summary>
        public String Get(String key, String defaultvalue)
		{
			String str = Get(key, true);
			if (str == null)
			{
				str = defaultvalue;
			}
			return str;
		}

        /// <summary>
        /// Decodes the stored Base64 text. A value stored through the String Add that is not valid
        /// Base64 throws FormatException. A missing key or a null value returns defaultValue
        /// unchanged.
        /// </summary>
        public byte[] Get(String key, byte[] defaultValue)
		{
			byte[] value = defaultValue;
			String value_base64_str = Get(key, true);
			if (value_base64_str != null)
			{
				value = Convert.FromBase64String(value_base64_str);
			}
			return value;
		}

        /// <summary>
        /// With ignoreMissing true a missing key gives null, and with false it throws.
        /// </summary>
        public String Get(String key, bool ignoreMissing)
		{
			if ((ignoreMissing) && (!this.ContainsKey(key)))
				return null;
			if (!this.ContainsKey(key))
			{
				throw new FentevoException("Key " + key + " is not present in FentevoData");
			}
			return base[key];
		}

        /// <summary>
        /// Writes one key=value line per entry, each ending in \n. A null value prints as nothing
        /// after '='.
        /// </summary>
        public override String ToString()
		{
			String retv = "";
			foreach (KeyValuePair<string, string> kv in this)
			{
				retv += kv.Key + "=" + kv.Value + "\n";
			}
			return retv;
		}

		/// <summary>
		/// NUL characters are stripped because XML 1.0 cannot carry them in attribute values. A null
		/// value is passed through as null.
		/// </summary>
		public List<FentevoDataItem> ToDataItemList()
		{
			List<FentevoDataItem> items = new List<FentevoDataItem>();

			foreach (KeyValuePair<string, string> kv in this)
			{
				FentevoDataItem item = new FentevoDataItem();
				item.Keyword = kv.Key;
				item.Value = (kv.Value == null) ? null : kv.Value.Replace("\0", "");
				items.Add(item);
			}
			return items;
		}

        /// <summary>
        /// Copies every entry of data into this one, replacing values for shared keys and keeping
        /// keys that exist only here. A null argument throws NullReferenceException.
        /// </summary>
        public void Merge(FentevoData data)
		{
			foreach (String key in data.Keys)
			{
				this.Set(key, data[key]);
			}
		}

	}

}
