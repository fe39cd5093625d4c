/*
 * Sets up and reads protocol cards, fills the controller's key type table, reads sensor tables and
 * writes the communication key. Every card method first calls CheckProtocolCard to learn the
 * card's type and serial. It then runs ExecuteProtocolCardCommand steps against two card
 * applications, FentevoCard and SystemSecurity. Card records are built by the Serialize/Create
 * helpers or parsed field by field through layouts in _Definitions. Sensor reads look up a table's
 * directory entry to find its current record and then read that record with MemoryRead. Each card
 * method returns the status of its last command, or of the check if no command ran.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.FentevoLib.Utils;
using FentevoSDKV9;

namespace PelmeRia.Controllers.V9
{
    /// <summary>
    /// Basic controller for working with REC3 controllers.
    /// It uses it's internal V9 set of definitions.
    /// </summary>
    public partial class FentevoV9Controller : FentevoControllerBase, IFentevoController, IDisposable
    {
        /// <summary>
        /// Maximum packet data length
        /// </summary>
        private int MAX_PACKET_LEN = 232;
        /// <summary>
        /// Event length
        /// </summary>
        private const uint EVENT_LENGTH = 16;
        /// <summary>
        /// Door have been opened
        /// </summary>
        private const byte SW_EVENT_DOOR_OPENED = 100;
        /// <summary>
        /// Door have been closed
        /// </summary>
        private const byte SW_EVENT_DOOR_CLOSED = 101;
        /// <summary>
        /// Manual open
        /// </summary>
        private const byte SW_EVENT_MANUAL_OPEN = 102;
        /// <summary>
        /// Manual lock
        /// </summary>
        private const byte SW_EVENT_MANUAL_LOCK = 103;
        /// <summary>
        /// Manual unlock
        /// </summary>
        private const byte SW_EVENT_MANUAL_UNLOCK = 104;
        /// <summary>
        /// Manual toggle
        /// </summary>
        private const byte SW_EVENT_MANUAL_TOGGLE = 105;
        /// <summary>
        /// Manual enable
        /// </summary>
        private const byte SW_EVENT_MANUAL_ENABLE = 106;
        /// <summary>
        /// Manual disable
        /// </summary>
        private const byte SW_EVENT_MANUAL_DISABLE = 107;
        /// <summary>
        /// Manual unblock
        /// </summary>
        private const byte SW_EVENT_MANUAL_UNBLOCK = 108;

        /// <summary>
        /// Normal structure
        /// </summary>
        private static byte STRUCT_TYPE_NORMAL = 0;
        /// <summary>
        /// Keymanager structure type
        /// </summary>
        private static byte STRUCT_TYPE_KEY_MANAGER = 1;
        /// <summary>
        /// IO module structure type. Later, rework to some cross platform value. Now, same as KeyManager for SB4r
        /// compatibility.
        /// </summary>
        private static byte STRUCT_TYPE_IO_MODULE = 2;

        /// <summary>
        /// Initializes selected protocol card for specific door configuration(s) and purpose of card.
        /// </summary>
        /// <param name="cardSerial">Serial number of protocol card (as read by USB RFID reader, fill with zeros from right).</param>
        /// <param name="init3PRO">TRUE to initialize card for 3PRO functions.</param>
        /// <param name="initOSS">TRUE to initialize card for OSS functions.</param>
        /// <param name="cardPurpose">Acceptable purpose if card need's it.</param>
        /// <param name="data">Output card data</param>
        /// <returns>Protocol card status</returns>
        public PelmeRiaProtocolCardStatus InitializeProtocolCard(
            UInt64 cardSerial,
            bool init3PRO,
            bool initOSS,
            ProtocolCardPurpose cardPurpose,
            PelmeRiaProtocolCardData data)
        {
            PelmeRiaProtocolCardStatus cardStatus;
            ProtocolCardType cardType;

            // Unknown is passed as the expected type, so the method does not ask for a particular
            // card type up front; the switch below decides what to do with the type the check
            // reports.
            cardStatus = CheckProtocolCard(cardSerial, ProtocolCardType.Unknown);

            // The type and serial reported by the check replace the argument, so every later
            // command addresses the card the check found rather than the value the caller passed.
            cardType = cardStatus.CardType;
            cardSerial = cardStatus.CardSerial;

            // The FentevoCard record is serialized before the switch. It is built even on paths
            // that never write it, such as an In30 card with init3PRO false.
            byte[] cardData = SerializeProtocolCardData(data);

            // Only In30 and OSS cards are handled; any other reported type reaches the default
            // branch and throws before any command is sent to the card.
            switch (cardType)
            {
                // For In30 only the key change and the data write are run; no application or file
                // is created, and initOSS and cardPurpose have no effect on this card type.
                case ProtocolCardType.In30:
                    {
                        if (init3PRO)
                        {
                            // Each call overwrites cardStatus, so only the last command's status
                            // reaches the caller; an earlier step that reports a problem without
                            // throwing is not visible in the result.
                            cardStatus = ExecuteProtocolCardCommand(
                                true,
                                cardSerial,
                                cardType,
                                ProtocolCardCommand.ChangeKey,
                                ProtocolCardApplication.FentevoCard,
                                ProtocolCardFile.DefaultApplication,
                                ProtocolCardFileType.Record);

                            // Writes the serialized FentevoCard record into the CardData file,
                            // after the key change on the same application.
                            cardStatus = ExecuteProtocolCardCommand(
                                true,
                                cardSerial,
                                cardType,
                                ProtocolCardCommand.WriteData,
                                ProtocolCardApplication.FentevoCard,
                                ProtocolCardFile.CardData,
                                ProtocolCardFileType.StandardData,
                                ref cardData);
                        }
                        break;
                    }
                // On OSS cards the 3PRO and OSS parts are independent: either, both or neither may
                // run. Inside each part the application is created and its key changed before any
                // file is created, and each file is created before it is written.
                case ProtocolCardType.OSS:
                    {
                        if (init3PRO)
                        {
                            cardStatus = ExecuteProtocolCardCommand(
                                true,
                                cardSerial,
                                cardType,
                                ProtocolCardCommand.CreateApplication,
                                ProtocolCardApplication.FentevoCard,
                                ProtocolCardFile.DefaultApplication,
                                ProtocolCardFileType.Record);

                            cardStatus = ExecuteProtocolCardCommand(
                                true,
                                cardSerial,
                                cardType,
                                ProtocolCardCommand.ChangeKey,
                                ProtocolCardApplication.FentevoCard,
                                ProtocolCardFile.DefaultApplication,
                                ProtocolCardFileType.Record);

                            // The serialized record is passed to the create step as well as to the
                            // write step that follows, so both see the same buffer.
                            cardStatus = ExecuteProtocolCardCommand(
                                true,
                                cardSerial,
                                cardType,
                                ProtocolCardCommand.CreateFile,
                                ProtocolCardApplication.FentevoCard,
                                ProtocolCardFile.CardData,
                                ProtocolCardFileType.StandardData,
                                ref cardData);

                            cardStatus = ExecuteProtocolCardCommand(
                            true,
                            cardSerial,
                            cardType,
                            ProtocolCardCommand.WriteData,
                            ProtocolCardApplication.FentevoCard,
                            ProtocolCardFile.CardData,
                            ProtocolCardFileType.StandardData,
                            ref cardData);
                        }

                        // The OSS part sets up the SystemSecurity application. What files it gets
                        // depends on cardPurpose; a purpose other than Service or Configurator
                        // leaves the application with no files.
                        if (initOSS)
                        {
                            cardStatus = ExecuteProtocolCardCommand(
                                true,
                                cardSerial,
                                cardType,
                                ProtocolCardCommand.CreateApplication,
                                ProtocolCardApplication.SystemSecurity,
                                ProtocolCardFile.DefaultApplication,
                                ProtocolCardFileType.Record);

                            cardStatus = ExecuteProtocolCardCommand(
                                true,
                                cardSerial,
                                cardType,
                                ProtocolCardCommand.ChangeKey,
                                ProtocolCardApplication.SystemSecurity,
                                ProtocolCardFile.DefaultApplication,
                                ProtocolCardFileType.Record);

                            switch (cardPurpose)
                            {
                                // The Service purpose creates four OSS files and then writes each
                                // one. The card type file is filled with the Invalid system card
                                // type; SetProtocolCardSystemCardType can rewrite it later.
                                case ProtocolCardPurpose.Service:
                                    {
                                        // The OSS info record carries the code from the caller's
                                        // card data, the same code written to the FentevoCard
                                        // record above.
                                        byte[] cardDataOssInfo = SerializeProtocolCardOSSInfo(data.Code);
                                        byte[] cardDataOssData = SerializeProtocolCardOSSData(ProtocolCardSystemCardType.Invalid);
                                        byte[] cardDataOssEvent = SerializeProtocolCardOSSEvent();
                                        byte[] cardDataOssBlacklist = SerializeProtocolCardOSSBlacklist();

                                        // All four files are created first, then the four writes
                                        // follow in the same order: info, type, event, blacklist.
                                        cardStatus = ExecuteProtocolCardCommand(
                                            true,
                                            cardSerial,
                                            cardType,
                                            ProtocolCardCommand.CreateFile,
                                            ProtocolCardApplication.SystemSecurity,
                                            ProtocolCardFile.OSSCardData,
                                            ProtocolCardFileType.Record,
                                            ref cardDataOssInfo);

                                        cardStatus = ExecuteProtocolCardCommand(
                                            true,
                                            cardSerial,
                                            cardType,
                                            ProtocolCardCommand.CreateFile,
                                            ProtocolCardApplication.SystemSecurity,
                                            ProtocolCardFile.OSSCardType,
                                            ProtocolCardFileType.StandardData,
                                            ref cardDataOssData);

                                        cardStatus = ExecuteProtocolCardCommand(
                                            true,
                                            cardSerial,
                                            cardType,
                                            ProtocolCardCommand.CreateFile,
                                            ProtocolCardApplication.SystemSecurity,
                                            ProtocolCardFile.OSSCardEvent,
                                            ProtocolCardFileType.StandardData,
                                            ref cardDataOssEvent);

                                        cardStatus = ExecuteProtocolCardCommand(
                                            true,
                                            cardSerial,
                                            cardType,
                                            ProtocolCardCommand.CreateFile,
                                            ProtocolCardApplication.SystemSecurity,
                                            ProtocolCardFile.OSSCardBlacklist,
                                            ProtocolCardFileType.StandardData,
                                            ref cardDataOssBlacklist);

                                        // The OSS info file is a record file, unlike the other
                                        // three files, which are standard data files; the file
                                        // type passed here must match the type used when the file
                                        // was created.
                                        cardStatus = ExecuteProtocolCardCommand(
                                            true,
                                            cardSerial,
                                            cardType,
                                            ProtocolCardCommand.WriteData,
                                            ProtocolCardApplication.SystemSecurity,
                                            ProtocolCardFile.OSSCardData,
                                            ProtocolCardFileType.Record,
                                            ref cardDataOssInfo);

                                        cardStatus = ExecuteProtocolCardCommand(
                                            true,
                                            cardSerial,
                                            cardType,
                                            ProtocolCardCommand.WriteData,
                                            ProtocolCardApplication.SystemSecurity,
                                            ProtocolCardFile.OSSCardType,
                                            ProtocolCardFileType.StandardData,
                                            ref cardDataOssData);

                                        cardStatus = ExecuteProtocolCardCommand(
                                            true,
                                            cardSerial,
                                            cardType,
                                            ProtocolCardCommand.WriteData,
                                            ProtocolCardApplication.SystemSecurity,
                                            ProtocolCardFile.OSSCardEvent,
                                            ProtocolCardFileType.StandardData,
                                            ref cardDataOssEvent);

                                        cardStatus = ExecuteProtocolCardCommand(
                                            true,
                                            cardSerial,
                                            cardType,
                                            ProtocolCardCommand.WriteData,
                                            ProtocolCardApplication.SystemSecurity,
                                            ProtocolCardFile.OSSCardBlacklist,
                                            ProtocolCardFileType.StandardData,
                                            ref cardDataOssBlacklist);
                                        break;
                                    }
                                // The Configurator purpose creates the two CPB files with the
                                // default content from the Create helpers and does not write them
                                // afterwards; SetProtocolCardConfiguration writes real project and
                                // RFID values into them later.
                                case ProtocolCardPurpose.Configurator:
                                    {
                                        byte[] cardDataCpbProject = CreateProtocolCardCPBProject();
                                        byte[] cardDataCpbRfid = CreateProtocolCardCPBRFID();

                                        cardStatus = ExecuteProtocolCardCommand(
                                          true,
                                          cardSerial,
                                          cardType,
                                          ProtocolCardCommand.CreateFile,
                                          ProtocolCardApplication.SystemSecurity,
                                          ProtocolCardFile.CPBCardProject,
                                          ProtocolCardFileType.StandardData,
                                          ref cardDataCpbProject);

                                        cardStatus = ExecuteProtocolCardCommand(
                                          true,
                                          cardSerial,
                                          cardType,
                                          ProtocolCardCommand.CreateFile,
                                          ProtocolCardApplication.SystemSecurity,
                                          ProtocolCardFile.CPBCardRFID,
                                          ProtocolCardFileType.StandardData,
                                          ref cardDataCpbRfid);
                                        break;
                                    }
                            }
                        }
                        break;
                    }
                // Reached for any card type other than In30 and OSS; the exception leaves the card
                // untouched because no command has run yet.
                default:
                    {
                        throw new FentevoException("Undefined protocol card type.");
                    }
            }

            // If no command ran, for example an OSS card with both flags false, this is still the
            // status returned by CheckProtocolCard.
            return cardStatus;
        }

        /// <summary>
        /// Sets selected protocol card to configuration mode.
        /// </summary>
        /// <param name="cardSerial">Serial number of protocol card (as read by USB RFID reader, fill with zeros from right).</param>
        /// <param name="projectId">Project ID of project using this configuration.</param>
        /// <param name="doorId">Door ID of project using this configuration.</param>
        /// <param name="key">Key to decrypt RFID communications between card and reader (16 bytes data, NULL if only project id and door id difference is required).</param>
        /// <returns>Protocol card status</returns>
        public PelmeRiaProtocolCardStatus SetProtocolCardConfiguration(
            UInt64 cardSerial,
            UInt16 projectId,
            UInt16 doorId,
            byte[] key)
        {
            // The door ID is checked before the card is touched. 0xFF00 is 65280, so 65279 is the
            // highest door ID accepted, as the message states.
            if (doorId >= 0xFF00)
            {
                throw new FentevoException("Unassignable doorId specified " + doorId.ToString() + " (max. 65279)!");
            }

            PelmeRiaProtocolCardStatus cardStatus;
            ProtocolCardType cardType;

            // OSS is passed as the expected type; the configuration files live in the
            // SystemSecurity application, which only the OSS branch of InitializeProtocolCard
            // creates.
            cardStatus = CheckProtocolCard(cardSerial, ProtocolCardType.OSS);

            cardType = cardStatus.CardType;
            cardSerial = cardStatus.CardSerial;

            // Both records start from the defaults and are replaced only when the arguments call
            // for it. A door ID of 0 keeps the default project record, so projectId is then only
            // used for the RFID record. A null key keeps the default RFID record.
            byte[] cardDataCpbProject = CreateProtocolCardCPBProject();
            byte[] cardDataCpbRfid = CreateProtocolCardCPBRFID();

            if (doorId != 0)
            {
                cardDataCpbProject = SerializeProtocolCardCPBProject(projectId, doorId);
            }

            if (key != null)
            {
                // The RFID record is built from both the project ID and the key, so a key change
                // alone still rewrites the project ID part of this record.
                cardDataCpbRfid = SerializeProtocolCardCPBRFID(projectId, key);
            }

            // The key is changed first, then both CPB files are written, project record before
            // RFID record; the files must already exist, as created for the Configurator purpose.
            cardStatus = ExecuteProtocolCardCommand(
                true,
                cardSerial,
                cardType,
                ProtocolCardCommand.ChangeKey,
                ProtocolCardApplication.SystemSecurity,
                ProtocolCardFile.DefaultApplication,
                ProtocolCardFileType.Record);

            cardStatus = ExecuteProtocolCardCommand(
                true,
                cardSerial,
                cardType,
                ProtocolCardCommand.WriteData,
                ProtocolCardApplication.SystemSecurity,
                ProtocolCardFile.CPBCardProject,
                ProtocolCardFileType.StandardData,
                ref cardDataCpbProject);

            cardStatus = ExecuteProtocolCardCommand(
                true,
                cardSerial,
                cardType,
                ProtocolCardCommand.WriteData,
                ProtocolCardApplication.SystemSecurity,
                ProtocolCardFile.CPBCardRFID,
                ProtocolCardFileType.StandardData,
                ref cardDataCpbRfid);

            // The status of the RFID write is returned; the project write status is overwritten.
            return cardStatus;
        }

        /// <summary>
        /// Waits for specified or any (cardSerial = 0) protocol card to be introduced into card reader, and
        /// configures protocol card for specified project and door.
        /// </summary>
        /// <param name="serialNumber">Unique serial number of configured protocol card.</param>
        /// <param name="cardSerial">Serial number of protocol card (as read by USB RFID reader, fill with zeros from right).</param>
        /// <param name="projectId">Project ID of project using this configuration.</param>
        /// <param name="doorId">Door ID of project using this configuration.</param>
        /// <returns>Protocol card status</returns>
        public PelmeRiaProtocolCardStatus WaitForProtocolCardConfiguration(
            UInt64 cardSerial,
            UInt16 projectId,
            UInt16 doorId,
            out UInt32 serialNumber)
        {
            PelmeRiaProtocolCardStatus cardStatus;
            ProtocolCardType cardType;

            // The card must be set up with the SystemSecurity CPB files for the read below to find
            // the project record.
            cardStatus = CheckProtocolCard(cardSerial, ProtocolCardType.OSS);

            cardType = cardStatus.CardType;
            cardSerial = cardStatus.CardSerial;

            // The read buffer is sized from the CPB project layout, so the read fills exactly one
            // project record.
            byte[] cardDataCpbProject = new byte[_Definitions.DefCardDataCPBProject.GetRecordSize()];

            cardStatus = ExecuteProtocolCardCommand(
                true,
                cardSerial,
                cardType,
                ProtocolCardCommand.ReadData,
                ProtocolCardApplication.SystemSecurity,
                ProtocolCardFile.CPBCardProject,
                ProtocolCardFileType.StandardData,
                ref cardDataCpbProject);

            // Project code, door ID and serial number are parsed from the one record read back
            // from the card.
            UInt16 cardProjectCode = (UInt16)_Definitions.DefCardDataCPBProject.GetValue(cardDataCpbProject, "RWCDCPBProjectCode");
            UInt16 cardDoorId = (UInt16)_Definitions.DefCardDataCPBProject.GetValue(cardDataCpbProject, "RWCDCPBProjectDoorID");

            // serialNumber is assigned before the checks, so it is set whether or not one of the
            // checks below then throws.
            serialNumber = (UInt32)_Definitions.DefCardDataCPBProject.GetValue(cardDataCpbProject, "RWCDCPBProjectSerialNumber");

            // The checks run in order: project code, then door ID, then serial number. For
            // example, with projectId 12 and doorId 3, a card holding project 12, door 3 and
            // serial 0 passes the first two checks and fails with "Configuration card not used!".
            if (cardProjectCode != projectId)
            {
                throw new FentevoException("Configuration card with different project code!");
            }

            if (cardDoorId != doorId)
            {
                throw new FentevoException("Configuration card with different door ID!");
            }

            // A zero serial number is treated as a configuration card that has not yet been used,
            // even when project and door match.
            if (serialNumber == 0)
            {
                throw new FentevoException("Configuration card not used!");
            }

            return cardStatus;
        }

        /// <summary>
        /// Sets selected protocol card system card type. System card types are used to be instantly
        /// recognized while being introducted into card reader together with disposable master cards,
        /// so perform quick and unique actions by reader (for example, REC3 service Code Reset).
        /// </summary>
        /// <param name="cardSerial">Serial number of protocol card (as read by USB RFID reader, fill with zeros from right).</param>
        /// <param name="systemCardType">System card type.</param>
        /// <returns>Protocol card status</returns>
        public PelmeRiaProtocolCardStatus SetProtocolCardSystemCardType(
            UInt64 cardSerial,
            ProtocolCardSystemCardType systemCardType)
        {
            PelmeRiaProtocolCardStatus cardStatus;
            ProtocolCardType cardType;

            // The card code is read from FentevoCard, so the card needs both the FentevoCard and
            // the SystemSecurity applications in place.
            cardStatus = CheckProtocolCard(cardSerial, ProtocolCardType.OSS);

            cardType = cardStatus.CardType;
            cardSerial = cardStatus.CardSerial;

            // The buffer is sized from the FentevoCard record layout before the read fills it.
            byte[] cardData = new byte[_Definitions.DefCardData.GetRecordSize()];

            cardStatus = ExecuteProtocolCardCommand(
                true,
                cardSerial,
                cardType,
                ProtocolCardCommand.ReadData,
                ProtocolCardApplication.FentevoCard,
                ProtocolCardFile.CardData,
                ProtocolCardFileType.StandardData,
                ref cardData);

            // The card code is taken from the existing FentevoCard data. The OSS info record
            // rewritten below therefore keeps the card's identity, and only the system card type
            // changes.
            PelmeRiaProtocolCardData jhpcd = DeserializeProtocolCardData(cardType, cardData);

            byte[] cardDataOssInfo = SerializeProtocolCardOSSInfo(jhpcd.Code);
            // The event and blacklist records come from parameterless serializers, so whatever
            // those two files held on the card is replaced, not kept.
            byte[] cardDataOssData = SerializeProtocolCardOSSData(systemCardType);
            byte[] cardDataOssEvent = SerializeProtocolCardOSSEvent();
            byte[] cardDataOssBlacklist = SerializeProtocolCardOSSBlacklist();

            // The key is changed before the four writes, in the same order as in
            // InitializeProtocolCard. No file is created here, so the OSS files must already exist
            // from a Service setup.
            cardStatus = ExecuteProtocolCardCommand(
                true,
                cardSerial,
                cardType,
                ProtocolCardCommand.ChangeKey,
                ProtocolCardApplication.SystemSecurity,
                ProtocolCardFile.DefaultApplication,
                ProtocolCardFileType.Record);

            cardStatus = ExecuteProtocolCardCommand(
                true,
                cardSerial,
                cardType,
                ProtocolCardCommand.WriteData,
                ProtocolCardApplication.SystemSecurity,
                ProtocolCardFile.OSSCardData,
                ProtocolCardFileType.Record,
                ref cardDataOssInfo);

            cardStatus = ExecuteProtocolCardCommand(
                true,
                cardSerial,
                cardType,
                ProtocolCardCommand.WriteData,
                ProtocolCardApplication.SystemSecurity,
                ProtocolCardFile.OSSCardType,
                ProtocolCardFileType.StandardData,
                ref cardDataOssData);

            cardStatus = ExecuteProtocolCardCommand(
                true,
                cardSerial,
                cardType,
                ProtocolCardCommand.WriteData,
                ProtocolCardApplication.SystemSecurity,
                ProtocolCardFile.OSSCardEvent,
                ProtocolCardFileType.StandardData,
                ref cardDataOssEvent);

            cardStatus = ExecuteProtocolCardCommand(
                true,
                cardSerial,
                cardType,
                ProtocolCardCommand.WriteData,
                ProtocolCardApplication.SystemSecurity,
                ProtocolCardFile.OSSCardBlacklist,
                ProtocolCardFileType.StandardData,
                ref cardDataOssBlacklist);

            return cardStatus;
        }

        /// <summary>
        /// Changes selected protocol card key on card for security purposes
        /// </summary>
        /// <param name="cardSerial">Serial number of protocol card (as read by USB RFID reader, fill with zeros from right).</param>
        /// <param name="cardData">Old protocol card data ((protocol card serial and random 32bit key) as read by USB protocol card programmer).</param>
        /// <returns>Protocol card status</returns>
        public PelmeRiaProtocolCardStatus ChangeProtocolCardKeyOnCard(
            UInt64 cardSerial,
            out PelmeRiaProtocolCardData cardData)
        {
            PelmeRiaProtocolCardStatus cardStatus;
            ProtocolCardType cardType;

            // The OSS info is read from SystemSecurity before the key change, so the card ID is
            // captured first; the key change is the last command.
            cardStatus = CheckProtocolCard(cardSerial, ProtocolCardType.OSS);

            cardType = cardStatus.CardType;
            cardSerial = cardStatus.CardSerial;

            byte[] cardDataOssInfo = new byte[_Definitions.DefCardDataOSSInfo.GetRecordSize()];

            cardStatus = ExecuteProtocolCardCommand(
                true,
                cardSerial,
                cardType,
                ProtocolCardCommand.ReadData,
                ProtocolCardApplication.SystemSecurity,
                ProtocolCardFile.OSSCardData,
                ProtocolCardFileType.Record,
                ref cardDataOssInfo);

            // The card ID bytes are reversed and their first four bytes, after reversal, become
            // CodeOSS. For example, ID bytes 01 02 03 04 become 04 03 02 01, which BitConverter
            // reads as 0x01020304 on a little-endian machine. If the ID is longer than four bytes,
            // only its last four bytes end up in the code.
            byte[] cardSerialOSS = (byte[])_Definitions.DefCardDataOSSInfo.GetValue(cardDataOssInfo, "RWCDOSSInfoCardID");
            byte[] cardCodeOSS = cardSerialOSS.Reverse().ToArray();

            // A new card data object is returned in which only CodeOSS is filled; its other fields
            // keep their initial values.
            cardData = new PelmeRiaProtocolCardData();
            cardData.CodeOSS = BitConverter.ToUInt32(cardCodeOSS, 0);

            cardStatus = ExecuteProtocolCardCommand(
                true,
                cardSerial,
                cardType,
                ProtocolCardCommand.ChangeKey,
                ProtocolCardApplication.SystemSecurity,
                ProtocolCardFile.DefaultApplication,
                ProtocolCardFileType.Record);

            return cardStatus;
        }

        /// <summary>
        /// Gets current application data from selected protocol card
        /// </summary>
        /// <param name="cardSerial">Serial number of protocol card (as read by USB RFID reader, fill with zeros from right).</param>
        /// <param name="cardData">Current protocol card data.</param>
        /// <returns>Protocol card status</returns>
        public PelmeRiaProtocolCardStatus GetProtocolCardData(
            UInt64 cardSerial,
            out PelmeRiaProtocolCardData cardData)
        {
            PelmeRiaProtocolCardStatus cardStatus;
            ProtocolCardType cardType;

            // Any card type is accepted; the FentevoCard record is read for every card, and the
            // OSS info is added only for OSS cards.
            cardStatus = CheckProtocolCard(cardSerial, ProtocolCardType.Unknown);

            cardType = cardStatus.CardType;
            cardSerial = cardStatus.CardSerial;

            byte[] cardDataData = new byte[_Definitions.DefCardData.GetRecordSize()];

            cardStatus = ExecuteProtocolCardCommand(
                true,
                cardSerial,
                cardType,
                ProtocolCardCommand.ReadData,
                ProtocolCardApplication.FentevoCard,
                ProtocolCardFile.CardData,
                ProtocolCardFileType.StandardData,
                ref cardDataData);

            // Deserializing takes the card type, so the same bytes may be parsed differently for
            // In30 and OSS cards.
            cardData = DeserializeProtocolCardData(cardType, cardDataData);

            if (cardType == ProtocolCardType.OSS)
            {
                // The buffer is allocated with its zero-initialized content before the read, so if
                // the read fails as allowed below, the parse that follows works on that unchanged
                // buffer.
                byte[] cardDataOssInfo = new byte[_Definitions.DefCardDataOSSInfo.GetRecordSize()];

                try
                {
                    cardStatus = ExecuteProtocolCardCommand(
                        true,
                        cardSerial,
                        cardType,
                        ProtocolCardCommand.ReadData,
                        ProtocolCardApplication.SystemSecurity,
                        ProtocolCardFile.OSSCardData,
                        ProtocolCardFileType.Record,
                        ref cardDataOssInfo);
                }
                catch (FentevoException ex)
                {
                    // Card is not "activated", ignore error!
                    if ((ProtocolCardError)ex.Data["ProtocolCardError"] != ProtocolCardError.ERR_AUTHENTICATION)
                    {
                        // Only an authentication error is tolerated; any other card error is
                        // rethrown. When the error is swallowed, cardStatus keeps the status of
                        // the FentevoCard read.
                        throw;
                    }
                }

                // The same byte reversal as in ChangeProtocolCardKeyOnCard turns the card ID into
                // CodeOSS.
                byte[] cardSerialOSS = (byte[])_Definitions.DefCardDataOSSInfo.GetValue(cardDataOssInfo, "RWCDOSSInfoCardID");
                byte[] cardCodeOSS = cardSerialOSS.Reverse().ToArray();

                cardData.CodeOSS = BitConverter.ToUInt32(cardCodeOSS, 0);
            }

            return cardStatus;
        }

        /// <summary>
        /// Sets selected protocol card application data
        /// </summary>
        /// <param name="cardSerial">Serial number of protocol card (as read by USB RFID reader, fill with zeros from right).</param>
        /// <param name="cardData">New protocol card data.</param>
        /// <returns>Protocol card status</returns>
        public PelmeRiaProtocolCardStatus SetProtocolCardData(
            UInt64 cardSerial,
            PelmeRiaProtocolCardData cardData)
        {
            PelmeRiaProtocolCardStatus cardStatus;
            ProtocolCardType cardType;

            // Any card type is accepted. Unlike the setup methods, no key change precedes this
            // write.
            cardStatus = CheckProtocolCard(cardSerial, ProtocolCardType.Unknown);

            cardType = cardStatus.CardType;
            cardSerial = cardStatus.CardSerial;

            // Only the FentevoCard data file is written. The OSS files and the application keys
            // are left as they are.
            byte[] cardDataData = SerializeProtocolCardData(cardData);

            // The CardData file must already exist on the card; this method only writes it and
            // never creates it.
            cardStatus = ExecuteProtocolCardCommand(
                true,
                cardSerial,
                cardType,
                ProtocolCardCommand.WriteData,
                ProtocolCardApplication.FentevoCard,
                ProtocolCardFile.CardData,
                ProtocolCardFileType.StandardData,
                ref cardDataData);

            return cardStatus;
        }

        /// <summary>
        /// Sets Key Types descriptors
        /// </summary>
        public void SetKeyTypes()
        {
            // The entry is logged before the table is built, and the whole table is then written
            // in one step.
            Log(Fentevo.FentevoLib.Logger.Message.HardwareDebug, "Table KeyTypes cleared", "SetData", this.DeviceId, 10, null);

            // Inicijalizacija tabele praznim vrednostima
            byte[] ktData = new byte[_Definitions.DefKeyTypes.GetRecordSize()];
            // The table is cleared byte by byte, so any record with no value set below stays zero.
            for (int i = 0; i < ktData.Length; i++)
            {
                ktData[i] = 0;
            }

            // Key types 1 to 127 are filled. Record 0 is never set and stays zero in the table
            // written below.
            for (int i = 1; i < 128; i++)
            {
                byte functionVal = 0;

                int fval = 0;
                // Each key type is read from LastSetupSettings under "KeyType_" plus its number,
                // for example "KeyType_5"; a missing setting, or no settings at all, counts as 0.
                if (LastSetupSettings != null && LastSetupSettings.ContainsKey("KeyType_" + i.ToString()))
                {
                    fval = Convert.ToInt32(LastSetupSettings.Get("KeyType_" + i.ToString()));
                }

                // Three cases come out of the setting. For -1 the type is written as enabled 0xFE
                // with function 255. For a value above 0 the type is enabled 0xFF and its function
                // is the value plus 64, so 3 becomes 67; values 1 to 191 map to 65 to 255. For 0,
                // or any other negative value, the type is enabled 0xFF with function 0.
                byte enabledval = 0xFF;
                if (fval == -1)
                {
                    enabledval = 0xFE;
                    functionVal = 255;
                }
                else if (fval > 0)
                {
                    // Convert.ToByte throws for a setting above 255. The += 64 on a byte is not
                    // checked by default, so 200 gives 264, which wraps to 8.
                    functionVal = Convert.ToByte(fval);
                    functionVal += 64;
                }
                // Field names are built from the index, such as "KeyType5Enabled", and must match
                // the names in the DefKeyTypes layout.
                _Definitions.DefKeyTypes.SetValue(
                    ref ktData, 
                    "KeyType" + i + "Enabled", 
                    enabledval);

                _Definitions.DefKeyTypes.SetValue(
                    ref ktData,
                    "KeyType" + i + "Function",
                    functionVal);
            }

            // Upis tabele u memoriju
            MemoryWrite(
                SDKV9TableM.TableM_KeyTypes,
                0,
                ktData,
                0,
                null,
                null);

            Log(Fentevo.FentevoLib.Logger.Message.HardwareDebug, "SetKeyTypes completed!", "SetKeyTypes", this.DeviceId, 10, null);
        }

        /// <summary>
        /// Gets sensor data from controller
        /// </summary>
        /// <param name="table">Terminal, extension port or measurement type identificator</param>
        /// <param name="recOffset">Optional table record offset</param>
        /// <returns>Sensor data</returns>
        public PelmeRiaSensorData GetSensorData(MeasuringQuantities table, int recOffset)
        {
            Log(Fentevo.FentevoLib.Logger.Message.HardwareDebug, "GetSensorData IN", "GetSensorData", this.DeviceId, 10, null);
            PelmeRiaSensorData sd = new PelmeRiaSensorData();
            // The table identifier is cast straight to the controller table enum, so
            // MeasuringQuantities values must match SDKV9TableM values. The result is the byte
            // offset of the newest record, or a negative value if none is available.
            int dataLoc = getTableCurrentRecord((SDKV9TableM)table, _Definitions.DefSensorRecord.GetRecordSize());

            // An uninitialized table returns an empty PelmeRiaSensorData rather than null. This is
            // unlike the offset case below.
            if (dataLoc < 0)
            {
                Log(
                    Fentevo.FentevoLib.Logger.Message.HardwareDebug,
                    "Can't read sensor data, table " + table.ToString() + " not initialized",
                    "GetSensorData",
                    this.DeviceId,
                    10,
                    null);
                return sd;
            }

            // A positive offset is ignored, and only 0 or a negative offset changes which record
            // is read. For example, with 100-byte records and a current record at 400, an offset
            // of -2 reads at 200, while -5 would need 500 bytes before it and returns null.
            if (recOffset < 0)
            {
                // Stepping back needs as many earlier records before the current one as the
                // offset asks for. If there are fewer, null is returned instead of an empty
                // result, so callers must handle both null and an empty PelmeRiaSensorData.
                if (dataLoc < -(long)recOffset * _Definitions.DefSensorRecord.GetRecordSize())
                {
                    return null;
                }
                dataLoc = dataLoc + (recOffset * _Definitions.DefSensorRecord.GetRecordSize());
            }

            byte[] sensorData = MemoryRead(
                (SDKV9TableM)table,
                dataLoc,
                _Definitions.DefSensorRecord.GetRecordSize(),
                null,
                null);

            // parsiramo datum
            int year = Convert.ToInt32((UInt16)_Definitions.DefSensorRecord.GetValue(sensorData, "Year"));
            // These fields come from the same record as the year and make up the creation time;
            // seconds are always 0.
            int month = (byte)_Definitions.DefSensorRecord.GetValue(sensorData, "Month");
            int day = (byte)_Definitions.DefSensorRecord.GetValue(sensorData, "Day");
            int hour = (byte)_Definitions.DefSensorRecord.GetValue(sensorData, "Hour");
            int minute = (byte)_Definitions.DefSensorRecord.GetValue(sensorData, "Minute");

            // The cutoff is compared with a DateTime of unspecified kind; DateTime comparison
            // ignores Kind, so only the ticks decide.
            DateTime mint = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            try
            {
                // A field out of range, such as month 0 or day 32, makes the constructor throw;
                // that exception and the one for dates before 1970 both land in the catch, which
                // substitutes 1 January 1970 UTC.
                sd.DateCreated = new DateTime(year, month, day, hour, minute, 0);
                if (sd.DateCreated < mint)
                {
                    throw new ApplicationException();
                }
            }
            catch
            {
                sd.DateCreated = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            }

            // MeasurementInterval sets how many minutes each slot below advances the timestamp.
            sd.MeasurementInterval = (byte)_Definitions.DefSensorRecord.GetValue(sensorData, "MeasureInterval");
            sd.MinValue = Convert.ToInt32((UInt16)_Definitions.DefSensorRecord.GetValue(sensorData, "MinValue"));
            sd.MaxValue = Convert.ToInt32((UInt16)_Definitions.DefSensorRecord.GetValue(sensorData, "MaxValue"));
            sd.TableName = table;

            byte[] measurements = (byte[])_Definitions.DefSensorRecord.GetValue(sensorData, "Measurements");

            // A one-item layout of a single 2-byte word at offset 0 is used to step through the
            // measurement bytes, one word per record.
            FentevoByteTable dmData = new FentevoByteTable(true);
            dmData.Add("Measurement", new FentevoByteTableItem(0, "word", 2, 255));
            dmData.FirstRecord();

            // Timestamps start at midnight of the creation date, not at its hour and minute.
            DateTime tmpM = sd.DateCreated.Date; // Vreme od kog se broje merenja

            // The byte count is halved, so a trailing odd byte is never read.
            for (int i = 0; i < measurements.Length / 2; i++)
            {
                int msrVal = Convert.ToInt32((UInt16)dmData.GetValue(measurements, "Measurement"));

                // 0xFFFF marks an empty slot and is skipped, but the time still advances. For
                // example, with interval 15 and words 120, 0xFFFF, 130, the list gets 00:00 for
                // 120 and 00:30 for 130. An interval of 0 stamps every value at midnight.
                if (msrVal < 0xFFFF)
                {
                    sd.Measurements.Add(new KeyValuePair<DateTime, int>(tmpM, msrVal));
                }

                tmpM = tmpM.AddMinutes(sd.MeasurementInterval); // U ovu promenjivu se ubacuju minuti za interval
                dmData.NextRecord();
            }
            Log(Fentevo.FentevoLib.Logger.Message.HardwareDebug, "GetSensorData OUT", "GetSensorData", this.DeviceId, 10, null);
            return sd;
        }

        /// <summary>
        /// Gets sensor status from controller
        /// </summary>
        /// <returns>Sensor data</returns>
        public FentevoData GetSensorCurrentData()
        {
            FentevoData sensorStatus = new FentevoData();

            // The sensor status block sits at a fixed offset in the application table and is read
            // as one record of the DefSensorStatus layout.
            byte[] sensorData = MemoryRead(
                SDKV9TableM.TableM_Application,
                FentevoV9Definitions.OFFSET_APPLICATION_SENSORS,
                _Definitions.DefSensorStatus.GetRecordSize(),
                null,
                null);

            // Every item of the layout is copied as a string under its own name, so the keys of
            // the result match the layout's item names.
            foreach (KeyValuePair<string, FentevoByteTableItem> item in _Definitions.DefSensorStatus.GetTableItems())
            {
                sensorStatus.Set(item.Key, _Definitions.DefSensorStatus.GetValueAsString(sensorData, item.Key));
            }

            return sensorStatus;
        }

        /// <summary>
        /// Gets the current record pointer.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="recordSize">Size of the record.</param>
        /// <returns>location</returns>
        private int getTableCurrentRecord(SDKV9TableM table, int recordSize)
        {
            // Directory entries are stored one per table, indexed by the table's enum value, so
            // table n's entry starts at n times the directory record size.
            int directoryPointer = (int)table * _Definitions.DefDirectory.GetRecordSize();
            byte[] dDirectory = MemoryRead(
                SDKV9TableM.TableM_Directory,
                directoryPointer,
                _Definitions.DefDirectory.GetRecordSize(),
                null,
                null);

            // A directory entry of all 0xFF bytes marks a table that has never been written, and
            // -1 is returned.
            if (JUtils.CheckAllBytes(dDirectory, 0xFF))
            {
                return -1;
            }

            // CurrentOffset points just past the newest record, so one record size is subtracted.
            // For example, with CurrentOffset 500 and 100-byte records the result is 400. A
            // CurrentOffset of 0 gives a negative value, which GetSensorData treats the same as an
            // uninitialized table.
            int currentRecPointer = Convert.ToInt32(_Definitions.DefDirectory.GetValue(dDirectory, "CurrentOffset")) - recordSize;
            return currentRecPointer;
        }

        /// <summary>
        /// Sets the comm crypto key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="protocolReader">protocol reader flag - if set to true then protocolReaderAddress must be over 0</param>
        /// <param name="protocolReaderAddress">The protocol reader address.</param>
        public bool SetCommCryptoKey(byte[] key, bool protocolReader = false, byte protocolReaderAddress = 0, OperationProgress.OnProgress callbackOnOperationProgress = null)
        {

            // When no firmware version is known yet, the application settings are read before the
            // version and type checks below.
            if (connectedControllerVersion <= 0)
            {
                this.GetApplicationSettings(false, 0);
            }

            // Versions are compared as single numbers, where 9.7.6 is 90706 and 9.7.33 is 90733.
            // KRED2 controllers need at least 9.7.6; every other controller type needs at least
            // 9.7.33.
            switch (connectedControllerType)
            {
                case ControllerType.KRED2:
                    {
                        if (connectedControllerVersion < 90706)
                        {
                            throw new FentevoException(
                                "SetCommCryptoKey is not supported on firmware version < 9.7.6!");
                        }
                        break;
                    }
                default:
                    {
                        if (connectedControllerVersion < 90733)
                        {
                            throw new FentevoException(
                                "SetCommCryptoKey is not supported on firmware version < 9.7.33!");
                        }
                        break;
                    }
            }

            // Ovde je trenutni kljuc na ulazu u smc 
            if (key == null)
            {
                // A null key falls back to RWCardKjd.
                key = RWCardKjd;
            }

            int currentKeyLocation = _Definitions.DefKeys.GetAddressOf("KeyV9Current");
            int currentKeylocationLength = _Definitions.DefKeys.GetLengthOf("KeyV9Current");

            // Only keys longer than the KeyV9Current slot are rejected. A shorter key is copied to
            // the start of a zeroed buffer, so for a 16-byte slot an 8-byte key is followed by 8
            // zero bytes.
            if (key.Length > currentKeylocationLength)
            {
                throw new FentevoException(
                    "Current V9 communication key is too long!");
            }

            byte[] dataToWrite = new byte[currentKeylocationLength];
            Buffer.BlockCopy(key, 0, dataToWrite, 0, key.Length);

            // The full slot is written at the KeyV9Current address in the keys table, using
            // NumInternalRetries as the retry count.
            MemoryPacketReWrite(
                SDKV9TableM.TableM_Keys,
                (UInt32)currentKeyLocation,
                dataToWrite,
                NumInternalRetries,
                true,
                false);

            // True is returned whenever the write finishes without an exception; failures surface
            // as exceptions, not as false.
            return true;
        }

        /// <summary>
        /// Gets the commercial name if set.
        /// </summary>
        /// <returns>Gets commercial name if it is forced</returns>
        public byte[] GetCommercialNameIfSet()
        {
            // The stored array itself is returned, so a caller that changes it changes the
            // controller's copy.
            return connectedControllerCommercialNameData;
        }

        /// <summary>
        /// Disposes instance of this class.
        /// </summary>
        public void Dispose()
        {
            // Disposing only writes a debug log entry.
            this.Log(Fentevo.FentevoLib.Logger.Message.HardwareDebug, "IN ", "Dispose", this.DeviceId, 10, null);
        }
    }
}
