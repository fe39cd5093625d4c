/*
 * Writes controller settings into the V9 system setup table by reading the whole record, filling
 * in defaults and prepared values, and writing it back, then writing single fixed items and the
 * card keys. When the prepared settings list protocol readers, each reader gets its own read,
 * prepare, write and commit pass while _Address, _ProtocolReader and _ProtocolReaderAddress point
 * at that reader. Those three fields are shared state, so every path that changes them puts them
 * back in a finally block. The file also rewrites the colour block and scales time values into
 * controller units.
 */
using Fentevo.FentevoLib.Logger;
using FentevoSDKV9;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelmeRia.Controllers.V9
{
   public partial class FentevoV9Controller : FentevoControllerBase, IFentevoController, IDisposable
   {
      /// <summary>
      /// Sets the reader flag and address only for the duration of UpdateBasicV9Settings. The
      /// finally block restores the previous values whether that call returns or throws; the catch
      /// only rethrows.
      /// </summary>
      public void UpdateBasicSettings(FentevoData data, bool protocolReader = false, byte protocolReaderAddress = 0)
      {
         bool oldProtocolReader = _ProtocolReader;
         byte oldProtocolReaderAddress = _ProtocolReaderAddress;
         try
         {
            _ProtocolReader = protocolReader;
            _ProtocolReaderAddress = protocolReaderAddress;
            UpdateBasicV9Settings(data);
         }
         catch
         {
            throw;
         }
         finally
         {
            _ProtocolReader = oldProtocolReader;
            _ProtocolReaderAddress = oldProtocolReaderAddress;
         }
      }

      public void UpdateSettings(FentevoData data, bool change3ProKeyOnCard)
      {
         Log(Message.MTEXT_SETTINGS_PARAMETERS, "IN for " + DeviceName, "UpdateSettings", DeviceId, 3);
         // Reads the application settings first when the connected controller type is still
         // unknown.
         if (connectedControllerType == ControllerType.CONTROLLER_TYPE_UNKNOWN)
         {
            GetApplicationSettings(false);
         }
         LastSetupSettings = data;
         // Reads the full system setup record. Defaults are applied to it before
         // PrepareV9Settings, so prepared values can overwrite them. PrepareV9Settings also fills
         // protocolReaders with (reader number, address) pairs used below.
         byte[] systemSetupV9 = MemoryRead(SDKV9TableM.JM_TABLE_M_SYSTEM_SETUP, 0, _Definitions.DefSystem.GetRecordSize());
         List<Tuple<int, int>> protocolReaders = new List<Tuple<int, int>>();
         SetV9SystemTableDefaults(ref _Definitions.DefSystem, ref systemSetupV9);
         PrepareV9Settings(ref _Definitions.DefSystem, data, ref systemSetupV9, ref protocolReaders);
         MemoryWrite(SDKV9TableM.JM_TABLE_M_SYSTEM_SETUP, 0, systemSetupV9);
         byte uvalue = 0;
         // Each fixed item falls back to the given default string when the key is absent. When
         // parsing fails the item is not written and the controller keeps its current value; for
         // example "300" does not fit a byte, so MinTouchLen would stay unchanged.
         if (byte.TryParse(data.Get("KeypadLevelOnReset", "0"), out uvalue))
            MemoryWriteSingleItem(SDKV9TableM.JM_TABLE_M_SYSTEM_SETUP, FentevoV9Definitions.OFFSET_SYSTEM_SETUP_FIXED, _Definitions.DefFixed.GetItem("KeypadLevelOnReset"), uvalue);
         uvalue = 0;
         if (byte.TryParse(data.Get("MinTouchLen", "50"), out uvalue))
            MemoryWriteSingleItem(SDKV9TableM.JM_TABLE_M_SYSTEM_SETUP, FentevoV9Definitions.OFFSET_SYSTEM_SETUP_FIXED, _Definitions.DefFixed.GetItem("MinTouchLen"), uvalue);
         uvalue = 0;
         ushort usvalue = 0;
         // CardDataAddress is parsed as ushort because its default of 512 is larger than a byte
         // can hold.
         if (ushort.TryParse(data.Get("CardDataAddress", "512"), out usvalue))
            MemoryWriteSingleItem(SDKV9TableM.JM_TABLE_M_SYSTEM_SETUP, FentevoV9Definitions.OFFSET_SYSTEM_SETUP_FIXED, _Definitions.DefFixed.GetItem("CardDataAddress"), usvalue);
         uvalue = 0;
         if (byte.TryParse(data.Get("FTButtons", "0"), out uvalue))
            MemoryWriteSingleItem(SDKV9TableM.JM_TABLE_M_SYSTEM_SETUP, FentevoV9Definitions.OFFSET_SYSTEM_SETUP_FIXED, _Definitions.DefFixed.GetItem("FTButtons"), uvalue);
         uvalue = 0;
         if (byte.TryParse(data.Get("FTTextbox", "0"), out uvalue))
            MemoryWriteSingleItem(SDKV9TableM.JM_TABLE_M_SYSTEM_SETUP, FentevoV9Definitions.OFFSET_SYSTEM_SETUP_FIXED, _Definitions.DefFixed.GetItem("FTTextbox"), uvalue);
         uvalue = 0;
         if (byte.TryParse(data.Get("FingerSecurityLevel", "5"), out uvalue))
            MemoryWriteSingleItem(SDKV9TableM.JM_TABLE_M_SYSTEM_SETUP, FentevoV9Definitions.OFFSET_SYSTEM_SETUP_FIXED, _Definitions.DefFixed.GetItem("FingerSecurityLevel"), uvalue);
         if (byte.TryParse(data.Get("BacklightSensorThreshold", "150"), out uvalue))
            MemoryWriteSingleItem(SDKV9TableM.JM_TABLE_M_SYSTEM_SETUP, FentevoV9Definitions.OFFSET_SYSTEM_SETUP_FIXED, _Definitions.DefFixed.GetItem("BacklightSensorThreshold"), uvalue);
         if (byte.TryParse(data.Get("BacklightBrightnessDay", "100"), out uvalue))
            MemoryWriteSingleItem(SDKV9TableM.JM_TABLE_M_SYSTEM_SETUP, FentevoV9Definitions.OFFSET_SYSTEM_SETUP_FIXED, _Definitions.DefFixed.GetItem("BacklightBrightnessDay"), uvalue);
         if (byte.TryParse(data.Get("BacklightBrightnessNight", "10"), out uvalue))
            MemoryWriteSingleItem(SDKV9TableM.JM_TABLE_M_SYSTEM_SETUP, FentevoV9Definitions.OFFSET_SYSTEM_SETUP_FIXED, _Definitions.DefFixed.GetItem("BacklightBrightnessNight"), uvalue);
         // Card keys are sent after all table writes for the main device, before any reader is
         // addressed.
         SetProtocolCardKeys(Key3PROCurrent, Key3PROOld, Key3PRODefault, KeyOSSCurrent, KeyOSSOld, KeyOSSDefault, KeyThirdParty);
         if (protocolReaders.Count > 0)
         {
            // save current address
            byte originalAddress = _Address;
            // Saved so the finally block can point the controller back at the main device after
            // the reader passes.
            byte originalProtocolReaderAddress = _ProtocolReaderAddress;
            try
            {
               foreach (Tuple<int, int> reader in protocolReaders)
               {
                  try
                  {
                     // A failure on one reader is logged, and the loop goes on to the next reader.
                     WriteToProtocolReaders(reader.Item1, reader.Item2, data, originalAddress, change3ProKeyOnCard);
                  }
                  catch
                  {
                     Log(Message.MTEXT_RS232_ERROR, "Write to protocol reader " + reader.Item1 + " addr[" + reader.Item2 + "] failed", "UpdateSettingsV9", DeviceId);
                  }
               }
            }
            finally
            {
               // restore current address
               _Address = originalAddress;
               // The flag is cleared rather than restored, so it is always false when this method
               // returns.
               _ProtocolReader = false;
               _ProtocolReaderAddress = originalProtocolReaderAddress;
            }
         }
         Log(Message.MTEXT_SETTINGS_PARAMETERS, "UpdateSettings V9 completed!", "UpdateSettingsV9", DeviceId);
         Settings = null;
      }

      /// <summary>
      /// Switches the address fields to the given reader, builds that reader's settings from the
      /// prefixed keys in data, and writes and commits them. The caller restores the addresses
      /// afterwards.
      /// </summary>
      private void WriteToProtocolReaders(int readerNumber, int protocolReaderAddress, FentevoData data, byte originalAddress, bool change3ProKeyOnCard)
      {
         Log(Message.MTEXT_SETTINGS_PARAMETERS, "Write To reader " + readerNumber + " IN", "WriteToProtocolReaders", DeviceId);
         _ProtocolReader = true;
         _Address = (byte)protocolReaderAddress;
         _ProtocolReaderAddress = (byte)protocolReaderAddress;    // _Address set for the reader retriving value from content table
         FentevoData readerData = new FentevoData();
         byte[] systemSetupV9 = MemoryRead(SDKV9TableM.JM_TABLE_M_SYSTEM_SETUP, 0, _Definitions.DefSystem.GetRecordSize());
         // Keys containing the prefix lose their first toFindLen characters; for readerNumber 2,
         // "Reader2Beeper" becomes "Beeper".
         string toFind = "Reader" + readerNumber;
         int toFindLen = toFind.Length;
         bool added = false;
         foreach (KeyValuePair<string, string> item in data)
         {
            if (item.Key.Contains(toFind))
            {
               string newKey = item.Key.Substring(toFindLen);
               string value = item.Value;
               // The caller's flag takes priority: when it is false, any per-reader value becomes
               // "false". When it is true, the reader's own value is kept.
               if(newKey == "Change3ProKeyOnCard")
               {
                  added = true;
                  if(!change3ProKeyOnCard)
                  {
                     value = "false";
                  }
               }
               readerData.Add(newKey, value);
            }
         }        
         // With no per-reader Change3ProKeyOnCard key, the caller's flag is used as it stands.
         if(!added)
         {
            readerData.Add("Change3ProKeyOnCard", change3ProKeyOnCard ? "true" : "false");
         }
         PrepareV9ProtocolReaderSettings(ref _Definitions.DefSystem, readerData, ref systemSetupV9);
         MemoryWrite(SDKV9TableM.JM_TABLE_M_SYSTEM_SETUP, 0, systemSetupV9);
         SetProtocolCardKeys(Key3PROCurrent, Key3PROOld, Key3PRODefault, KeyOSSCurrent, KeyOSSOld, KeyOSSDefault, KeyThirdParty);
         // Commits through the reader's address so the reader applies the new setup.
         Commit(false, true, _ProtocolReaderAddress);
         Log(Message.MTEXT_SETTINGS_PARAMETERS, "Write To reader " + readerNumber + " OUT", "WriteToProtocolReaders", DeviceId);
      }
      /// <summary>
      /// Reads only the colour block at its offset. Each colour value is parsed as an integer and
      /// passed through Color2BGR before it is stored. All five values are set in the buffer before
      /// the single write, so a FormatException from Convert.ToInt32 leaves the controller
      /// unchanged.
      /// </summary>
      public void UpdateColorSettings(FentevoData settings)
      {
         byte[] colorsData = MemoryRead(SDKV9TableM.JM_TABLE_M_SYSTEM_SETUP, FentevoV9Definitions.OFFSET_SYSTEM_SETUP_COLORS, _Definitions.DefColors.GetRecordSize());
         _Definitions.DefColors.SetValue(ref colorsData, "ColorsText", Color2BGR(Convert.ToInt32(settings.Get("ColorsText"))));
         _Definitions.DefColors.SetValue(ref colorsData, "ColorsBackground", Color2BGR(Convert.ToInt32(settings.Get("ColorsBackground"))));
         _Definitions.DefColors.SetValue(ref colorsData, "ColorsHighlight", Color2BGR(Convert.ToInt32(settings.Get("ColorsHighlight"))));
         _Definitions.DefColors.SetValue(ref colorsData, "ColorsStatus", Color2BGR(Convert.ToInt32(settings.Get("ColorsStatus"))));
         _Definitions.DefColors.SetValue(ref colorsData, "ColorsPassive", Color2BGR(Convert.ToInt32(settings.Get("ColorsPassive"))));
         MemoryWrite(SDKV9TableM.JM_TABLE_M_SYSTEM_SETUP, FentevoV9Definitions.OFFSET_SYSTEM_SETUP_COLORS, colorsData);
         Log(Message.MTEXT_COLOURS_FORMAT_CHANGED, "UpdateColorSettings completed!", "UpdateColorSettings", DeviceId);
      }

      /// <summary>
      /// String overload. Convert.ToInt32 throws on non-numeric input, and the result is returned
      /// as a string.
      /// </summary>
      public string ConvertToFentevoTime(string v)
      {
         int time = Convert.ToInt32(v);
         time = ConvertToFentevoTime(time);
         return time.ToString();

      }

      public int ConvertToFentevoTime(int time)
      {

         // Integer division truncates. For V7 to V9 controllers 1000 becomes 10 and 149 becomes 1;
         // for other types 1000 becomes 20.
         if (FentevoDevices.V7to9Controllers.Contains(controllerType))
            return time / 100;
         return time / 50;
      }
   }

}
