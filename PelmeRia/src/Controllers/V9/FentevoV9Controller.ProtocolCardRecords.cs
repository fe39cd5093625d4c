using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
#if !COMPACT_FRAMEWORK
using System.IO.Ports;
#endif

#if COMPACT_FRAMEWORK
using PelmeRia.Definitions.Devices;
using ftd2xx;
#endif

namespace PelmeRia.Controllers.V9
{
    public partial class FentevoV9Controller : FentevoControllerBase
    {
        public void SetProtocolCardKeys(byte[] key3PROCurrent, byte[] key3PROOld, byte[] key3PRODefault, byte[] keyOSSCurrent, byte[] keyOSSOld, byte[] keyOSSDefault, byte[] keyThirdParty)
        {
            int addressKey3PROCurrent = _Definitions.DefKeys.GetAddressOf("Key3PROCurrent");
            int addressKey3PROOld = _Definitions.DefKeys.GetAddressOf("Key3PROOld");
            int addressKey3PRODefault = _Definitions.DefKeys.GetAddressOf("Key3PRODefault");
            int addressKeyOSSCurrent = _Definitions.DefKeys.GetAddressOf("KeyOSSCurrent");
            int addressKeyOSSOld = _Definitions.DefKeys.GetAddressOf("KeyOSSOld");
            int addressKeyOSSDefault = _Definitions.DefKeys.GetAddressOf("KeyOSSDefault");
            int sizeKey3PROCurrent = _Definitions.DefKeys.GetLengthOf("Key3PROCurrent");
            int sizeKey3PROOld = _Definitions.DefKeys.GetLengthOf("Key3PROOld");
            int sizeKey3PRODefault = _Definitions.DefKeys.GetLengthOf("Key3PRODefault");
            int sizeKeyOSSCurrent = _Definitions.DefKeys.GetLengthOf("KeyOSSCurrent");
            int sizeKeyOSSOld = _Definitions.DefKeys.GetLengthOf("KeyOSSOld");
            int sizeKeyOSSDefault = _Definitions.DefKeys.GetLengthOf("KeyOSSDefault");

            if (key3PROCurrent == null)
            {
                key3PROCurrent = RWCardKjd;
            }

            if (key3PROOld == null)
            {
                key3PROOld = RWCardKjd;
            }

            if (key3PRODefault == null)
            {
                key3PRODefault = RWCardKjd;
            }

            if (keyOSSCurrent == null)
            {
                keyOSSCurrent = RWCardKjd;
            }

            if (keyOSSOld == null)
            {
                keyOSSOld = RWCardKjd;
            }

            if (keyOSSDefault == null)
            {
                keyOSSDefault = RWCardKjd;
            }

            if (keyThirdParty == null)
            {
                keyThirdParty = RWCardKtp;
            }

            if (key3PROCurrent.Length > sizeKey3PROCurrent)
            {
                throw new FentevoException("Current 3PRO card key is too long!");
            }

            if (key3PROOld.Length > sizeKey3PROOld)
            {
                throw new FentevoException("Old 3PRO card key is too long!");
            }

            if (key3PRODefault.Length > sizeKey3PRODefault)
            {
                throw new FentevoException("Default 3PRO card key is too long!");
            }

            if (keyOSSCurrent.Length > sizeKeyOSSCurrent)
            {
                throw new FentevoException("Current OSS card key is too long!");
            }

            if (keyOSSOld.Length > sizeKeyOSSOld)
            {
                throw new FentevoException("Old OSS card key is too long!");
            }

            if (keyOSSDefault.Length > sizeKeyOSSDefault)
            {
                throw new FentevoException("Default OSS card key is too long!");
            }

            if (key3PROCurrent.SequenceEqual(RWCardKjd) && ((!key3PROOld.SequenceEqual(RWCardKjd) && !key3PROOld.SequenceEqual(RWCardKnc))
                || (!key3PRODefault.SequenceEqual(RWCardKjd) && !key3PRODefault.SequenceEqual(RWCardKnc))))
            {
                throw new FentevoException("Current 3PRO card key is not selected!");
            }

            byte[] data = new byte[(addressKeyOSSDefault + sizeKeyOSSDefault) - addressKey3PROCurrent];
            Buffer.BlockCopy(key3PROCurrent, 0, data, 0, key3PROCurrent.Length);
            Buffer.BlockCopy(key3PROOld, 0, data, addressKey3PROOld, key3PROOld.Length);
            Buffer.BlockCopy(key3PRODefault, 0, data, addressKey3PRODefault, key3PRODefault.Length);
            Buffer.BlockCopy(keyOSSCurrent, 0, data, addressKeyOSSCurrent, keyOSSCurrent.Length);
            Buffer.BlockCopy(keyOSSOld, 0, data, addressKeyOSSOld, keyOSSOld.Length);
            Buffer.BlockCopy(keyOSSDefault, 0, data, addressKeyOSSDefault, keyOSSDefault.Length);
            MemoryPacketReWrite(FentevoSDKV9.SDKV9TableM.CrdKey, (uint)addressKey3PROCurrent, data, NumInternalRetries, true, false);

            SetKey("KeyThirdParty", keyThirdParty);
        }

// protocol hardware card functions

        private PelmeRiaProtocolCardData DeserializeProtocolCardData(ProtocolCardType type, byte[] data)
        {
            PelmeRiaProtocolCardData r = new PelmeRiaProtocolCardData();

            r.Roll = Convert.ToUInt16(_Definitions.DefCardData.GetValueAsString(data, "RWCDRoll"));
            r.Group = Convert.ToUInt16(_Definitions.DefCardData.GetValueAsString(data, "RWCDGroup"));
            r.Code = Convert.ToUInt32(_Definitions.DefCardData.GetValueAsString(data, "RWCDCode"));
            r.Pin = Convert.ToUInt32(_Definitions.DefCardData.GetValueAsString(data, "RWCDPin"));
            r.APBStatus = Convert.ToByte(_Definitions.DefCardData.GetValueAsString(data, "RWCDFlagsAPBStatus"));
            r.LostCard = Convert.ToByte(_Definitions.DefCardData.GetValueAsString(data, "RWCDFlagsLostCard")) > 0;
            r.SupervisorCard = Convert.ToByte(_Definitions.DefCardData.GetValueAsString(data, "RWCDFlagsSupervisor")) > 0;
            r.CounterMode = Convert.ToByte(_Definitions.DefCardData.GetValueAsString(data, "RWCDFlagsCounterMode")) > 0;
            r.ValueMode = Convert.ToByte(_Definitions.DefCardData.GetValueAsString(data, "RWCDFlagsValueMode")) > 0;
            r.IdType = Convert.ToByte(_Definitions.DefCardData.GetValueAsString(data, "RWCDIdType"));
            r.ValidFrom = UnPackDate(Convert.ToUInt16(_Definitions.DefCardData.GetValueAsString(data, "RWCDValidFrom")));
            r.ValidTo = UnPackDate(Convert.ToUInt16(_Definitions.DefCardData.GetValueAsString(data, "RWCDValidTo")));
            r.LinkCode = Convert.ToUInt16(_Definitions.DefCardData.GetValueAsString(data, "RWCDLink"));
            r.TemplateNr = Convert.ToUInt16(_Definitions.DefCardData.GetValueAsString(data, "RWCDTemplateNrRdr1"));
            r.LastRegisteredTime = new TimeSpan(Convert.ToByte(_Definitions.DefCardData.GetValueAsString(data, "RWCDLastRegTimeHour")), Convert.ToByte(_Definitions.DefCardData.GetValueAsString(data, "RWCDLastRegTimeMinute")), 0);
            r.Count = Convert.ToUInt16(_Definitions.DefCardData.GetValueAsString(data, "RWCDCount"));
            r.Value = Convert.ToUInt16(_Definitions.DefCardData.GetValueAsString(data, "RWCDValue"));
            r.UserId = Convert.ToUInt16(_Definitions.DefCardData.GetValueAsString(data, "RWCDUserId"));
            r.Company = Convert.ToByte(_Definitions.DefCardData.GetValueAsString(data, "RWCDCompany"));
            r.Key0 = Convert.ToByte(_Definitions.DefCardData.GetValueAsString(data, "RWCDKey0"));
            r.Key1 = Convert.ToByte(_Definitions.DefCardData.GetValueAsString(data, "RWCDKey1"));
            r.Checksum = Convert.ToByte(_Definitions.DefCardData.GetValueAsString(data, "RWCDChecksum"));

            if (type == ProtocolCardType.Dallas)
            {
                r.Name = UnPackUserNameUnicode((byte[])_Definitions.DefCardData.GetValue(data, "RWCDName")).Trim();
            }

            return r;
        }

        private byte[] SerializeProtocolCardData(PelmeRiaProtocolCardData data)
        {
            byte[] r = new byte[_Definitions.DefCardData.GetRecordSize()];

            _Definitions.DefCardData.SetValue(ref r, "RWCDRoll", data.Roll);
            _Definitions.DefCardData.SetValue(ref r, "RWCDGroup", data.Group);

            _Definitions.DefCardData.SetValue(ref r, "RWCDCode", data.Code);
            _Definitions.DefCardData.SetValue(ref r, "RWCDPin", data.Pin);

            _Definitions.DefCardData.SetValue(ref r, "RWCDFlagsAPBStatus", data.APBStatus);

            _Definitions.DefCardData.SetValue(ref r, "RWCDFlagsLostCard", data.LostCard);
            _Definitions.DefCardData.SetValue(ref r, "RWCDFlagsSupervisor", data.SupervisorCard);
            _Definitions.DefCardData.SetValue(ref r, "RWCDFlagsCounterMode", data.CounterMode);
            _Definitions.DefCardData.SetValue(ref r, "RWCDFlagsValueMode", data.ValueMode);

            _Definitions.DefCardData.SetValue(ref r, "RWCDIdType", data.IdType);

            _Definitions.DefCardData.SetValue(ref r, "RWCDValidFrom", PackDate(data.ValidFrom, fentevoNotUsedMinDate));
            _Definitions.DefCardData.SetValue(ref r, "RWCDValidTo", PackDate(data.ValidTo, fentevoNotUsedMaxDate));
            _Definitions.DefCardData.SetValue(ref r, "RWCDLink", data.LinkCode);

            _Definitions.DefCardData.SetValue(ref r, "RWCDLastRegTimeHour", data.LastRegisteredTime.Hours);
            _Definitions.DefCardData.SetValue(ref r, "RWCDLastRegTimeMinute", data.LastRegisteredTime.Minutes);

            _Definitions.DefCardData.SetValue(ref r, "RWCDCount", data.Count);
            _Definitions.DefCardData.SetValue(ref r, "RWCDValue", data.Value);

            _Definitions.DefCardData.SetValue(ref r, "RWCDUserId", data.UserId);
            _Definitions.DefCardData.SetValue(ref r, "RWCDCompany", 0);

            _Definitions.DefCardData.SetValue(ref r, "RWCDKey0", data.Key0);
            _Definitions.DefCardData.SetValue(ref r, "RWCDKey1", data.Key1);
            _Definitions.DefCardData.SetValue(ref r, "RWCDChecksum", 0x5A);

            _Definitions.DefCardData.SetValue(ref r, "RWCDEndFree", 0xFFFF);

            _Definitions.DefCardData.SetValue(ref r, "RWCDName", PackUserNameUnicode(data.Name));

            return r;
        }

        private byte[] CreateProtocolCardOSSInfo()
        {
            return new byte[_Definitions.DefCardDataOSSInfo.GetRecordSize()];
        }

        private byte[] SerializeProtocolCardOSSInfo(uint cardCode)
        {
            byte[] r = CreateProtocolCardOSSInfo();

            byte[] cardId = BitConverter.GetBytes(cardCode).ToArray();
            if (BitConverter.IsLittleEndian)
            {
                cardId = cardId.Reverse().ToArray();
            }

            byte[] cardID = new byte[_Definitions.DefCardDataOSSInfo.GetLengthOf("RWCDOSSInfoCardID")];
            Buffer.BlockCopy(cardId, 0, cardID, (cardID.Length - cardId.Length), cardId.Length);

            _Definitions.DefCardDataOSSInfo.SetValue(ref r, "RWCDOSSInfoVersionMajor", 1);
            _Definitions.DefCardDataOSSInfo.SetValue(ref r, "RWCDOSSInfoVersionMinor", 0);
            _Definitions.DefCardDataOSSInfo.SetValue(ref r, "RWCDOSSInfoCardTypeMfgCode", 0);
            _Definitions.DefCardDataOSSInfo.SetValue(ref r, "RWCDOSSInfoCardTypeProprietary", false);
            _Definitions.DefCardDataOSSInfo.SetValue(ref r, "RWCDOSSInfoCardID", cardID);
            _Definitions.DefCardDataOSSInfo.SetValue(ref r, "RWCDOSSInfoMaxEventEntries", 18);
            _Definitions.DefCardDataOSSInfo.SetValue(ref r, "RWCDOSSInfoMaxBlacklistEntries", 3);
            _Definitions.DefCardDataOSSInfo.SetValue(ref r, "RWCDOSSInfoReserved", 0);

            return r;
        }

        private byte[] CreateProtocolCardOSSData()
        {
            return new byte[_Definitions.DefCardDataOSSData.GetRecordSize()];
        }

        private byte[] SerializeProtocolCardOSSData(ProtocolCardSystemCardType systemCardType)
        {
            byte[] r = CreateProtocolCardOSSData();

            byte flag = 0x00;
            if (systemCardType != ProtocolCardSystemCardType.None)
            {
                flag = 0x01;
            }

            _Definitions.DefCardDataOSSData.SetValue(ref r, "RWCDOSSDataValidity", new byte[] { 32, 153, 18, 49, 0, 0 });
            _Definitions.DefCardDataOSSData.SetValue(ref r, "RWCDOSSDataSiteID", 1);

            _Definitions.DefCardDataOSSData.SetValue(ref r, "RWCDOSSDataNOCHeader", 0);
            _Definitions.DefCardDataOSSData.SetValue(ref r, "RWCDOSSDataNOCHeaderReserved1", 0);
            _Definitions.DefCardDataOSSData.SetValue(ref r, "RWCDOSSDataNOCHeaderTimePeriodsPerDayID", 0);
            _Definitions.DefCardDataOSSData.SetValue(ref r, "RWCDOSSDataNOCHeaderDayIDsPerDTSchedule", 0);
            _Definitions.DefCardDataOSSData.SetValue(ref r, "RWCDOSSDataNOCHeaderDTScheduleEntries", 0);
            _Definitions.DefCardDataOSSData.SetValue(ref r, "RWCDOSSDataNOCHeaderDoorInfoEntries", flag);
            _Definitions.DefCardDataOSSData.SetValue(ref r, "RWCDOSSDataNOCHeaderReserved2", 0);

            _Definitions.DefCardDataOSSData.SetValue(ref r, "RWCDOSSDataNOC", 0);
            _Definitions.DefCardDataOSSData.SetValue(ref r, "RWCDOSSDataNOCSystemCardType", systemCardType);

            return r;
        }

        private byte[] CreateProtocolCardOSSEvent()
        {
            return new byte[_Definitions.DefCardDataOSSEvent.GetRecordSize()];
        }

        private byte[] SerializeProtocolCardOSSEvent()
        {
            byte[] r = CreateProtocolCardOSSEvent();

            _Definitions.DefCardDataOSSEvent.SetValue(ref r, "RWCDOSSEventEventConfigBatteryLow", true);
            _Definitions.DefCardDataOSSEvent.SetValue(ref r, "RWCDOSSEventEventConfigBatteryReplaced", false);
            _Definitions.DefCardDataOSSEvent.SetValue(ref r, "RWCDOSSEventEventConfigLockJammed", true);
            _Definitions.DefCardDataOSSEvent.SetValue(ref r, "RWCDOSSEventEventConfigSystemEvent", true);
            _Definitions.DefCardDataOSSEvent.SetValue(ref r, "RWCDOSSEventEventConfigInternalError", true);
            _Definitions.DefCardDataOSSEvent.SetValue(ref r, "RWCDOSSEventEventConfigFailedToUnlock", false);
            _Definitions.DefCardDataOSSEvent.SetValue(ref r, "RWCDOSSEventEventConfigTamperingDetected", true);
            _Definitions.DefCardDataOSSEvent.SetValue(ref r, "RWCDOSSEventEventConfigBlacklistedCardDetected", false);
            _Definitions.DefCardDataOSSEvent.SetValue(ref r, "RWCDOSSEventEventConfigBlacklistFull", false);

            _Definitions.DefCardDataOSSEvent.SetValue(ref r, "RWCDOSSEventEventConfigAccessGranted", false);
            _Definitions.DefCardDataOSSEvent.SetValue(ref r, "RWCDOSSEventEventConfigAccessDenied", false);

            _Definitions.DefCardDataOSSEvent.SetValue(ref r, "RWCDOSSEventEventConfigReserved1", 0);
            _Definitions.DefCardDataOSSEvent.SetValue(ref r, "RWCDOSSEventEventConfigReserved2", 0);
            _Definitions.DefCardDataOSSEvent.SetValue(ref r, "RWCDOSSEventEventConfigReserved3", 0);
            _Definitions.DefCardDataOSSEvent.SetValue(ref r, "RWCDOSSEventNoofEntries", 0);

            _Definitions.DefCardDataOSSEvent.SetValue(ref r, "RWCDOSSEventEntries", 0);
            _Definitions.DefCardDataOSSEvent.SetValue(ref r, "RWCDOSSEventExtraBytes", 0);

            return r;
        }

        private byte[] CreateProtocolCardOSSBlacklist()
        {
            return new byte[_Definitions.DefCardDataOSSBlacklist.GetRecordSize()];
        }

        private byte[] SerializeProtocolCardOSSBlacklist()
        {
            byte[] r = CreateProtocolCardOSSBlacklist();

            _Definitions.DefCardDataOSSBlacklist.SetValue(ref r, "RWCDOSSBlacklistNoofEntries", 0);
            _Definitions.DefCardDataOSSBlacklist.SetValue(ref r, "RWCDOSSBlacklistEntries", 0);

            return r;
        }

        private byte[] CreateProtocolCardCPBProject()
        {
            return new byte[_Definitions.DefCardDataCPBProject.GetRecordSize()];
        }

        private byte[] SerializeProtocolCardCPBProject(ushort projectId, ushort doorId)
        {
            byte[] r = CreateProtocolCardCPBProject();

            _Definitions.DefCardDataCPBProject.SetValue(ref r, "RWCDCPBProjectHeader0", 0x01);
            _Definitions.DefCardDataCPBProject.SetValue(ref r, "RWCDCPBProjectReserved0", 0x00);
            _Definitions.DefCardDataCPBProject.SetValue(ref r, "RWCDCPBProjectHeader1", 0x33);
            _Definitions.DefCardDataCPBProject.SetValue(ref r, "RWCDCPBProjectReserved1", 0x00);
            _Definitions.DefCardDataCPBProject.SetValue(ref r, "RWCDCPBProjectDoorID", doorId);
            _Definitions.DefCardDataCPBProject.SetValue(ref r, "RWCDCPBProjectCode", projectId);
            _Definitions.DefCardDataCPBProject.SetValue(ref r, "RWCDCPBProjectDateTime", 0x00000000);
            _Definitions.DefCardDataCPBProject.SetValue(ref r, "RWCDCPBProjectReserved2", 0x0000);

            _Definitions.DefCardDataCPBProject.SetValue(ref r, "RWCDCPBProjectCouplePeriod", 5);
            _Definitions.DefCardDataCPBProject.SetValue(ref r, "RWCDCPBProjectExtendedCouplePeriod", 10);

            _Definitions.DefCardDataCPBProject.SetValue(ref r, "RWCDCPBProjectFlagsFeedbackIgnore", false);
            _Definitions.DefCardDataCPBProject.SetValue(ref r, "RWCDCPBProjectFlagsMailboxMode", false);
            _Definitions.DefCardDataCPBProject.SetValue(ref r, "RWCDCPBProjectFlagsToggleAlways", false);
            _Definitions.DefCardDataCPBProject.SetValue(ref r, "RWCDCPBProjectFlagsToggleIgnore", false);
            _Definitions.DefCardDataCPBProject.SetValue(ref r, "RWCDCPBProjectFlagsUserEventsIgnore", false);
            _Definitions.DefCardDataCPBProject.SetValue(ref r, "RWCDCPBProjectFlagsReserved", 0x00);
            _Definitions.DefCardDataCPBProject.SetValue(ref r, "RWCDCPBProjectTimeSwitch0", 0x0000);
            _Definitions.DefCardDataCPBProject.SetValue(ref r, "RWCDCPBProjectTimeSwitch1", 0x0000);

            _Definitions.DefCardDataCPBProject.SetValue(ref r, "RWCDCPBProjectServiceKeyReference", ProtocolCardSystemCardType.ServiceCard);
            _Definitions.DefCardDataCPBProject.SetValue(ref r, "RWCDCPBProjectBatteryChangeKeyReference", ProtocolCardSystemCardType.BatteryCard);
            _Definitions.DefCardDataCPBProject.SetValue(ref r, "RWCDCPBProjectDisassemblyKeyReference", ProtocolCardSystemCardType.ShutdownCard);

            _Definitions.DefCardDataCPBProject.SetValue(ref r, "RWCDCPBProjectSerialNumber", 0x0000);
            _Definitions.DefCardDataCPBProject.SetValue(ref r, "RWCDCPBProjectReserved3", 0x0000);

            _Definitions.DefCardDataCPBProject.SetValue(ref r, "RWCDCPBProjectExtraGroupElements", 0x00);

            _Definitions.DefCardDataCPBProject.SetValue(ref r, "RWCDCPBProjectHolidayElements", 0x00);

            _Definitions.DefCardDataCPBProject.SetValue(ref r, "RWCDCPBProjectHolidayList", 0);

            _Definitions.DefCardDataCPBProject.SetValue(ref r, "RWCDCPBProjectGroups", 0);
            _Definitions.DefCardDataCPBProject.SetValue(ref r, "RWCDCPBProjectExtraGroups", 0);

            return r;
        }

        private byte[] CreateProtocolCardCPBRFID()
        {
            return new byte[_Definitions.DefCardDataCPBRFID.GetRecordSize()];
        }

        private byte[] SerializeProtocolCardCPBRFID(ushort projectId, byte[] key)
        {
            byte[] r = CreateProtocolCardCPBRFID();

            byte[] applicationIdBytes = System.BitConverter.GetBytes((UInt32)0x00F5F320);
            if (System.BitConverter.IsLittleEndian)
            {
                applicationIdBytes = applicationIdBytes.Reverse().Skip(1).ToArray();
            }
            else
            {
                applicationIdBytes = applicationIdBytes.Skip(1).ToArray();
            }

            _Definitions.DefCardDataCPBRFID.SetValue(ref r, "RWCDCPBRFIDHeader0", 0x01);
            _Definitions.DefCardDataCPBRFID.SetValue(ref r, "RWCDCPBRFIDHeader1", 0x55);
            _Definitions.DefCardDataCPBRFID.SetValue(ref r, "RWCDCPBRFIDReserved0", 0x00);
            _Definitions.DefCardDataCPBRFID.SetValue(ref r, "RWCDCPBRFIDProjectCode", projectId);
            _Definitions.DefCardDataCPBRFID.SetValue(ref r, "RWCDCPBRFIDApplicationID", applicationIdBytes);
            _Definitions.DefCardDataCPBRFID.SetValue(ref r, "RWCDCPBRFIDReserved1", 0x00);
            _Definitions.DefCardDataCPBRFID.SetValue(ref r, "RWCDCPBRFIDKeyNumber", ProtocolCardApplicationKey.ControlA);
            _Definitions.DefCardDataCPBRFID.SetValue(ref r, "RWCDCPBRFIDReserved2", 0x00);
            _Definitions.DefCardDataCPBRFID.SetValue(ref r, "RWCDCPBRFIDKey", key);
            _Definitions.DefCardDataCPBRFID.SetValue(ref r, "RWCDCPBRFIDReserved3", 0x00);
            _Definitions.DefCardDataCPBRFID.SetValue(ref r, "RWCDCPBRFIDLegicStamp", new byte[] { 0x00, 0x02, 0x01, 0x01, 0x01, 0x01, 0x01, 0x00, 0x00, 0x00, 0x00, 0x00 });
            _Definitions.DefCardDataCPBRFID.SetValue(ref r, "RWCDCPBRFIDLegicStampLength", 0x07);
            _Definitions.DefCardDataCPBRFID.SetValue(ref r, "RWCDCPBRFIDLegicLockLaunch", 0x00);

            return r;
        }

        private PelmeRiaProtocolCardStatus ExecuteProtocolCardCommand(bool throwException, ulong cardSerial, ProtocolCardType cardType, ProtocolCardCommand command, ProtocolCardApplication application = ProtocolCardApplication.Unknown, ProtocolCardFile file = ProtocolCardFile.Unknown, ProtocolCardFileType fileType = ProtocolCardFileType.Unknown)
        {
            byte[] dummyData = new byte[0];
            return ExecuteProtocolCardCommand(throwException, cardSerial, cardType, command, application, file, fileType, ref dummyData);
        }

        private PelmeRiaProtocolCardStatus ExecuteProtocolCardCommand(bool throwException, ulong cardSerial, ProtocolCardType cardType, ProtocolCardCommand command, ProtocolCardApplication application, ProtocolCardFile file, ProtocolCardFileType fileType, ref byte[] data)
        {
            // prepare data

            uint address = 512;
            uint length = 32;

            if (cardType == ProtocolCardType.Dallas)
            {
                address = (uint)application;
                length = (uint)data.Length;
            }

            ProtocolCardControllerKey keyNr = ProtocolCardControllerKey.Unknown;
            if (application == ProtocolCardApplication.Init)
            {
                keyNr = ProtocolCardControllerKey.Key3PRODefault;
            }

            switch (command)
            {
            case ProtocolCardCommand.Write:
                MemoryWrite(FentevoSDKV9.SDKV9TableM.Data, FentevoV9Definitions.OFFSET_RECORDS_CARD_DATA, data);
                break;
            case ProtocolCardCommand.Clear:
                // clear buffer
                MemoryWrite(FentevoSDKV9.SDKV9TableM.Data, FentevoV9Definitions.OFFSET_RECORDS_CARD_DATA, new byte[length]);
                break;
            }

            // execute command

            PelmeRiaProtocolCardStatus status = new PelmeRiaProtocolCardStatus();
            status.Address = address;
            status.Length = length;
            status.KeyNr = keyNr;
            status.CardType = cardType;
            status.CardFile = file;
            status.CardFileType = fileType;
            status.CardSerial = cardSerial;
            status.Command = command;
            SetProtocolCardStatus(status);

            status = WaitForProtocolCardStatus(throwException, 2000);

            if (command == ProtocolCardCommand.Read)
            {
                // read results

                data = MemoryRead(FentevoSDKV9.SDKV9TableM.Data, FentevoV9Definitions.OFFSET_RECORDS_CARD_DATA, data.Length);
            }

            return status;
        }

        public PelmeRiaProtocolCardStatus FormatProtocolCard(ulong cardSerial)
        {
            PelmeRiaProtocolCardStatus cardStatus = CheckProtocolCard(cardSerial, ProtocolCardType.Unknown);

            ProtocolCardType type = cardStatus.CardType;
            cardSerial = cardStatus.CardSerial;

            cardStatus = ExecuteProtocolCardCommand(true, cardSerial, type, ProtocolCardCommand.Clear, ProtocolCardApplication.Unknown, ProtocolCardFile.Unknown, ProtocolCardFileType.Unknown);

            return cardStatus;
        }
    }
}
