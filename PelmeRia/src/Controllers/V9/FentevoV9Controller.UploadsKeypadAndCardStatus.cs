/*
 * Uploads files, EEPROM data and screen keypad layouts to the V9 controller, and reads, waits on
 * and recovers protocol cards. The public upload and write methods temporarily override the shared
 * _ProtocolReader and _ProtocolReaderAddress fields and restore them in finally blocks, so the
 * caller's reader routing is kept across success and failure. SetScrKeypad serializes buttons into
 * the ScreenKeypad table, pushes network, color and transparency settings, then streams image and
 * sound files through UploadFile. Card recovery installs candidate keys and a device type, polls a
 * card status record in RAM, and resets the temporary key and device type in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PelmeRia.Controllers.V9.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using FentevoSDKV9;
using System.Threading;
using System.Threading.Tasks;
using System.Security.Cryptography;


namespace PelmeRia.Controllers.V9 {
  public partial class FentevoV9Controller : FentevoControllerBase {

    #region Commands

    /// <summary>
    /// Clears the target table and writes data into it from offset 0, reporting the outcome through
    /// the optional callback. The table byte is cast directly to SDKV9TableM, so the caller's
    /// number must already match the table numbering.
    /// </summary>
    public void UploadFile(byte[] data, byte table, bool protocolReader = false, byte protocolReaderAddress = 0, OperationProgress.OnProgress callbackOnOperationProgress = null) {

      // Table numbers below the first sound table are refused; this check runs before the reader
      // fields are swapped, so a rejected call leaves them untouched.
      if(table<FentevoV9Definitions.TABLE_SOUND_ERROR)
        throw new ApplicationException("Wrong table number: " + table);

      // The saved values are written back in the outer finally, whether the upload succeeds, fails
      // or rethrows.
      bool currentProtocolReader = _ProtocolReader;
      Byte currentProtocolReaderAddress = _ProtocolReaderAddress;

      try {

        // These shared fields steer every memory call below toward the given protocol reader while
        // the upload runs.
        _ProtocolReader = protocolReader;
        _ProtocolReaderAddress = protocolReaderAddress;


        OperationProgress operationProgress = new OperationProgress();
        operationProgress.ProgressMessages = new List<string>();
        operationProgress.ProgressMessages.Add("FILE_UPLOAD_IN_PROGRESS");
        operationProgress.Progress = 0;
        // ExitCode starts at 1 while work is in progress; it becomes 0 on success or -1 on error
        // before the callback sees it.
        operationProgress.ExitCode = 1;

        try {

          // The table is cleared in this call before the write, so the new data does not land on
          // top of the table's previous contents.
          ClearTable((FentevoSDKV9.SDKV9TableM)table);

          MemoryWrite((FentevoSDKV9.SDKV9TableM)table, 0, data, 0, callbackOnOperationProgress, operationProgress);

          operationProgress.ProgressMessages.Add("FILE_UPLOAD_OK");
          operationProgress.Progress = 100;
          operationProgress.ExitCode = 0;

        } catch(Exception e) {
          Log(Message.Error, "Error uploading file: " + e.Message + "\n" + e.InnerException, "FileUpload", DeviceId);

          operationProgress.ProgressMessages.Add("FILE_UPLOAD_ERROR");
          operationProgress.Progress = 100;
          operationProgress.ExitCode = -1;
          operationProgress.SystemMessage = e.Message;

          // When a callback is present the exception is swallowed here, so callers must check for
          // ExitCode -1 and read SystemMessage to detect failure.
          if(callbackOnOperationProgress == null)
            throw;

        } finally {
          // The callback is told once at the end, with ExitCode 0 on success or -1 on error.
          // Errors are logged and reported through the callback; without a callback they are rethrown.
          if(callbackOnOperationProgress != null)
            callbackOnOperationProgress(operationProgress);
        }
      } catch {
        throw;
      } finally {
        _ProtocolReader = currentProtocolReader;
        _ProtocolReaderAddress = currentProtocolReaderAddress;
      }
    }

    /// <summary>
    /// Reads the StatusNumOK counter; ClearStatus zeroes it together with StatusNumError.
    /// </summary>
    public int GetStatusNumOK() {
      return StatusNumOK;
    }

    public int GetStatusNumError() {
      return StatusNumError;
    }

    public void ClearStatus() {
      StatusNumError = 0;
      StatusNumOK = 0;
    }

    /// <summary>
    /// Writes data into the EEPROM table at the given address under a temporary protocol reader
    /// routing, restoring the previous routing afterwards. Unlike UploadFile, nothing is cleared
    /// first, and this method sends no final report of its own on success; the callback is called
    /// here only on failure, with ExitCode -1.
    /// </summary>
    public void WriteData(byte[] data, int address, bool protocolReader = false, byte protocolReaderAddress = 0, OperationProgress.OnProgress callbackOnOperationProgress = null) {

      bool currentProtocolReader = _ProtocolReader;
      Byte currentProtocolReaderAddress = _ProtocolReaderAddress;

      try {

        _ProtocolReader = protocolReader;
        _ProtocolReaderAddress = protocolReaderAddress;


        OperationProgress operationProgress = new OperationProgress();
        operationProgress.ProgressMessages = new List<string>();
        try {

          MemoryWrite(SDKV9TableM.EEPROM, address, data, 0, callbackOnOperationProgress, operationProgress);

        } catch(Exception e) {

          // Errors are reported through the callback; without a callback they are rethrown.
          if(callbackOnOperationProgress != null) {

            operationProgress.ProgressMessages.Add("MEMORY_WRITE_ERROR");
            operationProgress.Progress = 100;
            operationProgress.ExitCode = -1;
            operationProgress.SystemMessage = e.Message;
            callbackOnOperationProgress(operationProgress);
          } else
            throw;
        }
      } catch {
        throw;
      } finally {
        _ProtocolReader = currentProtocolReader;
        _ProtocolReaderAddress = currentProtocolReaderAddress;
      }
    }

    /// <summary>
    /// Swaps the lowest and third-lowest bytes of a 24-bit color and keeps the middle byte; bits
    /// above 0xFFFFFF are dropped. Example: 0x112233 gives 0x33 + 0x2200 + 0x110000 = 0x332211.
    /// </summary>
    private int Color2BGR(int RGBColor) {

      int retValue = (RGBColor & 0xff0000) >> 16;

      retValue += (RGBColor & 0x00ff00);

      retValue += (RGBColor & 0x0000ff) << 16;

      return retValue;

    }

    #region ScreenKeypad

    /// <summary>
    /// Resets the screen keypad by calling SetScrKeypad with no buttons, so no button table is
    /// written but the default images and sounds, empty stream addresses with port 0 and fixed
    /// colors are. It then writes the KeypadModel and KeypadChanged bytes and commits.
    /// </summary>
    public void ResetScrKeypad() {

      //New version with defaults on images and sounds
      SetScrKeypad(ScreenResoluton.Undefined, null, null, null, null, null, 0, 0x808060, 0x00FF00, 0xA0A0A0, false);

      // KeypadModel is addressed directly in DefSystem, while KeypadChanged lives in the fixed
      // setup area and needs OFFSET_SYSTEM_SETUP_FIXED added to its definition address.
      int keypadModelAddress = _Definitions.DefSystem.GetAddressOf("KeypadModel");
      int keypadChangedAddress = FentevoV9Definitions.OFFSET_SYSTEM_SETUP_FIXED + _Definitions.DefFixed.GetAddressOf("KeypadChanged");
      MemoryPacketWrite(SDKV9TableM.EEPROM, (uint)keypadModelAddress, new byte[] { 1 }, NumInternalRetries);
      MemoryPacketWrite(SDKV9TableM.EEPROM, (uint)keypadChangedAddress, new byte[] { 9 }, NumInternalRetries);

      Commit(false);
    }

    /// <summary>
    /// 
    /// callbackOnOperationProgress is not complete, and it is working only when keypad is uploaded
    /// 
    /// </summary>
    public void SetScrKeypad(ScreenResoluton keypadResolution, List<PelmeRiaScrKeypadButton> keypadButtons, Dictionary<int, int> keypadTextMap, List<byte[]> imageFiles, List<byte[]> soundFiles, List<string> streamIPAddresses, int streamPortNumber, int highlightColor, int statusColor, int passiveColor, bool transparent,  OperationProgress.OnProgress callbackOnOperationProgress = null, bool sendTables = false) {

      // When the type is still Undefined, settings are read first so the V7to9 test below is not
      // made against an unknown type.
      if(connectedControllerType == ControllerType.Undefined)
        GetApplicationSettings(false); //read connectedControllerType
      

      // Controllers outside V7to9Controllers skip every write here and go straight to the final
      // progress block.
      if(FentevoDevices.V7to9Controllers.Contains(connectedControllerType)) {

        // These defaults feed ColorsText and ColorsBackground below; each Msg button overwrites
        // them, so the last Msg button in the list decides both colors.
        int textColor = 0xFFFFFF;
        int backgrColor = 0x000000;

        int textNumber;

        // Buttons are serialized only when there is at least one button and a text map; otherwise
        // the ScreenKeypad table is left as it is and the method moves on to settings and media.
        if(keypadButtons != null && keypadButtons.Count > 0 && keypadTextMap != null) {

          // A button layout belongs to one resolution, so a mismatch with the connected controller
          // aborts before anything is written.
          if(connectedControllerDescriptor.screenResoluton != keypadResolution) {
            throw new FentevoException("Connected controller model " + connectedControllerModel + " not compatible with screen keypad resolution " + keypadResolution + "!");
          }

          // One fixed-size record per button, laid out one after another; FirstRecord and
          // NextRecord move the definition's cursor so each SetValue fills the current record.
          byte[] serializedData = new byte[_Definitions.DefScreenKeypad.GetRecordSize() * keypadButtons.Count];

          _Definitions.DefScreenKeypad.FirstRecord();

          foreach(PelmeRiaScrKeypadButton button in keypadButtons) {

            textNumber = 0;

            if(button.ButtonType == (byte)ScrKeypadButtonType.Msg) {
              textNumber = button.TextNum;
              backgrColor = button.FGColor;
              textColor = button.TXTColor;

            } else {

              // Non-Msg buttons take their text number from keypadTextMap by button Id; a Function
              // button missing from the map falls back to 20 plus its KeyCode, so KeyCode 5 gives
              // text 25, while other types missing from the map get 0 from TryGetValue.
              if(!keypadTextMap.TryGetValue(button.Id, out textNumber) && button.ButtonType == (byte)ScrKeypadButtonType.Function) {
                textNumber = 20 + button.KeyCode;
              }

            }

            // Per-button colors are stored byte-swapped through Color2BGR, while the global color
            // settings below are passed unswapped.
            _Definitions.DefScreenKeypad.SetValue(ref serializedData, "SKbdFGColor", Color2BGR(button.FGColor));
            _Definitions.DefScreenKeypad.SetValue(ref serializedData, "SKbdTXTColor", Color2BGR(button.TXTColor));
            _Definitions.DefScreenKeypad.SetValue(ref serializedData, "SKbdBrdColor", Color2BGR(button.BrdColor));
            _Definitions.DefScreenKeypad.SetValue(ref serializedData, "SKbdButtonType", button.ButtonType);
            _Definitions.DefScreenKeypad.SetValue(ref serializedData, "SKbdFlags", button.Flags);
            _Definitions.DefScreenKeypad.SetValue(ref serializedData, "SKbdPosX", button.PosX);
            _Definitions.DefScreenKeypad.SetValue(ref serializedData, "SKbdPosY", button.PosY);
            _Definitions.DefScreenKeypad.SetValue(ref serializedData, "SKbdLenX", button.LenX);
            _Definitions.DefScreenKeypad.SetValue(ref serializedData, "SKbdLenY", button.LenY);
            _Definitions.DefScreenKeypad.SetValue(ref serializedData, "SKbdTextNum", textNumber);
            _Definitions.DefScreenKeypad.SetValue(ref serializedData, "SKbdCharCode", button.CharCode);
            _Definitions.DefScreenKeypad.SetValue(ref serializedData, "SKbdKeyCode", button.KeyCode);
            _Definitions.DefScreenKeypad.SetValue(ref serializedData, "SKbdBtnFunction", button.BtnFunction);
            _Definitions.DefScreenKeypad.SetValue(ref serializedData, "SKbdTxtOffsetX", button.TxtOffsetX);
            _Definitions.DefScreenKeypad.SetValue(ref serializedData, "SKbdTxtOffsetY", button.TxtOffsetY);
            _Definitions.DefScreenKeypad.SetValue(ref serializedData, "SKbdFontPixelsX", button.FontPixelsX);
            _Definitions.DefScreenKeypad.SetValue(ref serializedData, "SKbdFontPixelsY", button.FontPixelsY);
            _Definitions.DefScreenKeypad.SetValue(ref serializedData, "SKbdFontThikness", button.FontThikness);
            _Definitions.DefScreenKeypad.SetValue(ref serializedData, "SKbdCharSpacingX", button.CharSpacingX);
            _Definitions.DefScreenKeypad.SetValue(ref serializedData, "SKbdCharSpacingY", button.CharSpacingY);
            _Definitions.DefScreenKeypad.SetValue(ref serializedData, "SKbdNewKeypadLevel", button.NewKeypadLevel);
            _Definitions.DefScreenKeypad.SetValue(ref serializedData, "SKbdKeypadLevel", button.KeypadLevel);
            _Definitions.DefScreenKeypad.SetValue(ref serializedData, "SKbdEventNumber", button.EventNumber);
            _Definitions.DefScreenKeypad.SetValue(ref serializedData, "SKbdParameter0", button.Parameter0);
            _Definitions.DefScreenKeypad.SetValue(ref serializedData, "SKbdImageNumber", button.ImageNumber);
            _Definitions.DefScreenKeypad.SetValue(ref serializedData, "SKbdSoundNumber", button.SoundNumber);
            _Definitions.DefScreenKeypad.SetValue(ref serializedData, "SKbdDImageNumber", button.DImageNumber);

            //Set with 0xFF for reserved
            byte[] values = new byte[_Definitions.DefScreenKeypad.GetItem("SKbdFree").GetLength()];
            // The reserved SKbdFree bytes of every record are filled with 0xFF rather than left at
            // zero.
            for(int i = 0; i < values.Length; i++) {
              values[i] = 0xFF;
            }
            _Definitions.DefScreenKeypad.SetValue(ref serializedData, "SKbdFree", values);

            _Definitions.DefScreenKeypad.NextRecord();
          }

          // All records go in with a single write from offset 0 of the freshly cleared table.
          ClearTable(FentevoSDKV9.SDKV9TableM.ScreenKeypad);

          MemoryWrite(FentevoSDKV9.SDKV9TableM.ScreenKeypad, 0, serializedData);
        }

        // Network, color and transparency settings apply only to controllers that report a screen
        // resolution, and they are written even when no buttons were given.
        if(connectedControllerDescriptor.screenResoluton != ScreenResoluton.Undefined) {

          //Network Settings
          FentevoData newNetData = new FentevoData();
          if (streamIPAddresses == null)
            streamIPAddresses = new List<string>();
          for(int i = 0; i < 3; i++) {
            string currentIp;
            if(i < streamIPAddresses.Count) {
              currentIp = streamIPAddresses[i];
            } else {
              currentIp = "0.0.0.0";
            }
            newNetData.Set("IPV4StreamAddress" + (i + 1), currentIp);
          }
          newNetData.Set("IPV4StreamNetPort", streamPortNumber.ToString());

          UpdateNetSettings(newNetData);

          //Color Settings
          FentevoData newColorData = new FentevoData();
          // Text and background come from the last Msg button or the white-on-black defaults; the
          // other three come straight from the parameters, all sent as decimal strings.
          newColorData.Add("ColorsText", (textColor).ToString());
          newColorData.Add("ColorsBackground", (backgrColor).ToString());
          newColorData.Add("ColorsHighlight", (highlightColor).ToString());
          newColorData.Add("ColorsStatus", (statusColor).ToString());
          newColorData.Add("ColorsPassive", (passiveColor).ToString());

          UpdateColorSettings(newColorData);


          //flag for transparency
          byte[] flags = MemoryRead(SDKV9TableM.EEPROM, FentevoV9Definitions.OFFSET_SYSTEM_SETUP_FLAGS, 4);
          // Transparency is bit 0 of the fourth flags byte. The read-modify-write keeps the other
          // bits, and nothing is written if the read did not return exactly four bytes.
          if(flags.Length == 4) {

            if(transparent)
              flags[3] = (byte)(flags[3] | 0x01);
            else
              flags[3] = (byte)(flags[3] & 0xFE);

            MemoryWrite(SDKV9TableM.EEPROM, FentevoV9Definitions.OFFSET_SYSTEM_SETUP_FLAGS, flags);
          }



        }



        // This object carries only the Progress percentage for the media uploads. UploadFile is
        // called without a callback, so its own reports are not forwarded and any upload error
        // throws out of this method.
        OperationProgress progress = new OperationProgress();


        // An empty or null list is replaced by the controller's default images for its descriptor
        // and version.
        if(imageFiles == null || imageFiles.Count == 0) { //if not specified then use the default picture files

          imageFiles = FentevoDevices.GetDefaultKeypadImages(connectedControllerDescriptor, connectedControllerVersion);
        }

        int tableIdImage = FentevoV9Definitions.TABLE_IMAGE_HORIZONTAL_BACKGROUND;
        // Images go into consecutive tables starting at TABLE_IMAGE_HORIZONTAL_BACKGROUND, and
        // entries past TABLE_IMAGE_COUNT are not uploaded.
        int tableImageCount = Math.Min(imageFiles.Count, FentevoV9Definitions.TABLE_IMAGE_COUNT);


        int tableIdSound;
        int tableSoundCount;

        // Default sounds start at TABLE_SOUND_ERROR and are capped at TABLE_SOUND_COUNT, while
        // caller-supplied sounds go into the custom range from TABLE_SOUND_CUSTOM_MIN, capped at
        // TABLE_SOUND_CUSTOM_COUNT.
        if(soundFiles == null || soundFiles.Count == 0) { //if not specified then use the default audio files

          soundFiles = FentevoDevices.GetDefaultKeypadSounds(connectedControllerDescriptor, connectedControllerVersion);
          tableIdSound = FentevoV9Definitions.TABLE_SOUND_ERROR;
          tableSoundCount = Math.Min(soundFiles.Count, FentevoV9Definitions.TABLE_SOUND_COUNT);
        } else {
          tableIdSound = FentevoV9Definitions.TABLE_SOUND_CUSTOM_MIN;
          tableSoundCount = Math.Min(soundFiles.Count, FentevoV9Definitions.TABLE_SOUND_CUSTOM_COUNT);
        }



        // The percentage is measured against every non-null file in both lists. Example: 300 image
        // bytes and 100 sound bytes report 75 once all the images are done.
        int totalBytes = imageFiles.Sum(f => f == null ? 0 : f.Length) + soundFiles.Sum(f => f == null ? 0 : f.Length);
        int currentProgress = 0;


        // Null entries are skipped but still use up a table number, so list index i always maps to
        // table tableIdImage + i.
        for(int i = 0; i < tableImageCount; i++) {
          byte[] imageFile = imageFiles[i];
          if(imageFile != null) {

            UploadFile(imageFile, (byte)(tableIdImage + i));

            if(callbackOnOperationProgress != null) {
              currentProgress += imageFile.Length;
              // Integer division rounds down, so 1000 of 3000 bytes reports 33.
              progress.Progress = (currentProgress * 100) / totalBytes;
              callbackOnOperationProgress(progress);
            }


          }
        }

        Log(Message.Info, "SetScrKeypad image upload completed!", "SetScrKeypad", DeviceId);




        // Sounds add to the same running byte count, so progress keeps rising from where the
        // images stopped.
        for(int i = 0; i < tableSoundCount; i++) {
          byte[] soundFile = soundFiles[i];
          if(soundFile != null) {

            UploadFile(soundFile, (byte)(tableIdSound + i));

            if(callbackOnOperationProgress != null) {
              currentProgress += soundFile.Length;
              progress.Progress = (currentProgress * 100) / totalBytes;
              callbackOnOperationProgress(progress);
            }

          }
        }

        Log(Message.Info, "SetScrKeypad sound upload completed!", "SetScrKeypad", DeviceId);

      }



      // When sendTables is true, the callback receives progress 16 with the mm_screen_keypads
      // message after all media uploads.
      if(callbackOnOperationProgress != null) {
        OperationProgress operationProgress = new OperationProgress();

        if(sendTables) {
          operationProgress.Progress = 16;
          operationProgress.ProgressMessages = new List<string>();
          operationProgress.ProgressMessages.Add("mm_screen_keypads");
          callbackOnOperationProgress(operationProgress);

        } else {
          operationProgress.Progress = 100;
          operationProgress.ExitCode = 0;
        }
      }

    }

    #endregion

    #region Keys

    /// <summary>
    /// Obsolete GET_KEYMNG_STATUS in V8 only
    /// </summary>
    public void GetKeyManagerStatus (bool protocolReader = false, byte protocolReaderAddress = 0) {

      bool currentProtocolReader = _ProtocolReader;
      byte currentProtocolReaderAddress = _ProtocolReaderAddress;

      try {

        _ProtocolReader = protocolReader;
        _ProtocolReaderAddress = protocolReaderAddress;


        if(controllerType == ControllerType.Fentevo352 || controllerType == ControllerType.Fentevo252) {

          
        }
      } catch {
        throw;
      } finally {
        _ProtocolReader = currentProtocolReader;
        _ProtocolReaderAddress = currentProtocolReaderAddress;
      }
    }
    #endregion

    #region Protocol Card

    /// <summary>
    /// Converts a string to an enum value and falls back to defaultValue when parsing fails or the
    /// parsed value is not a named member. Enum.TryParse accepts numeric strings such as "99" even
    /// with no matching member, so the IsDefined check is needed as well. A non-enum T throws
    /// ArgumentException.
    /// </summary>
    private static T ParseProtocolCardEnum<T>(string value, T defaultValue = default(T)) where T : struct, IComparable, IFormattable, IConvertible {

      if (!typeof(T).IsEnum)
        throw new ArgumentException("T must be of enumeration type!");

      T result;
      if(!Enum.TryParse<T>(value, out result))
        return defaultValue;

      if(!Enum.IsDefined(typeof(T), result))
        return defaultValue;

      return result;
    }

    private PelmeRiaProtocolCardStatus GetProtocolCardStatus() {

      // Reads the whole card status record from RAM at OFFSET_RECORDS_CARD_STATUS and decodes each
      // field through its string form.
      byte[] cardStatusData = MemoryRead(SDKV9TableM.RAM, FentevoV9Definitions.OFFSET_RECORDS_CARD_STATUS, _Definitions.DefCardStatus.GetRecordSize());

      PelmeRiaProtocolCardStatus retValue = new PelmeRiaProtocolCardStatus();

      // A flag is true for any nonzero byte; Convert.ToByte throws if the field text is not a
      // number from 0 to 255.
      retValue.IsCardNew = Convert.ToByte(_Definitions.DefCardStatus.GetValueAsString(cardStatusData, "RWCNewCard")) > 0;
      retValue.IsCardPresent = Convert.ToByte(_Definitions.DefCardStatus.GetValueAsString(cardStatusData, "RWCCardPresent")) > 0;
      // Unrecognized error codes map to Ok, so an unknown code reads as success to every caller.
      retValue.ErrorCode = ParseProtocolCardEnum<ProtocolCardError>(_Definitions.DefCardStatus.GetValueAsString(cardStatusData, "RWCErrorCode"), ProtocolCardError.Ok);
      retValue.CardNumLow = Convert.ToUInt32(_Definitions.DefCardStatus.GetValueAsString(cardStatusData, "RWCCardNumLow"));
      retValue.CardNumHi = Convert.ToUInt32(_Definitions.DefCardStatus.GetValueAsString(cardStatusData, "RWCCardNumHi"));
      retValue.Address = Convert.ToUInt32(_Definitions.DefCardStatus.GetValueAsString(cardStatusData, "RWCAddress"));
      retValue.Length = Convert.ToUInt32(_Definitions.DefCardStatus.GetValueAsString(cardStatusData, "RWCLength"));
      retValue.KeyNr = ParseProtocolCardEnum<ProtocolCardControllerKey>(_Definitions.DefCardStatus.GetValueAsString(cardStatusData, "RWCKeyNr"), ProtocolCardControllerKey.Key3PROCurrent);
      retValue.CardType = ParseProtocolCardEnum<ProtocolCardType>(_Definitions.DefCardStatus.GetValueAsString(cardStatusData, "RWCCardType"), ProtocolCardType.Undefined);
      retValue.CardFile = ParseProtocolCardEnum<ProtocolCardFile>(_Definitions.DefCardStatus.GetValueAsString(cardStatusData, "RWCCardFile"), ProtocolCardFile.NoFile);
      retValue.CardFileType = ParseProtocolCardEnum<ProtocolCardFileType>(_Definitions.DefCardStatus.GetValueAsString(cardStatusData, "RWCCardFileType"), ProtocolCardFileType.NoFile);
      retValue.Command = ParseProtocolCardEnum<ProtocolCardCommand>(_Definitions.DefCardStatus.GetValueAsString(cardStatusData, "RWCCommand"), ProtocolCardCommand.None);

      return retValue;
    }

    /// <summary>
    /// Writes only the request part of the card status record. The fields are serialized into a
    /// full-size buffer, then just the span from the start of RWCReqCardNumLow to the end of
    /// RWCCommand is copied to RAM at the matching offset, and bytes outside that span are not
    /// written.
    /// </summary>
    private void SetProtocolCardStatus(PelmeRiaProtocolCardStatus status) {

      byte[] data = new byte[_Definitions.DefCardStatus.GetRecordSize()];

      _Definitions.DefCardStatus.SetValue(ref data, "RWCReqCardNumLow", status.CardNumLow);
      _Definitions.DefCardStatus.SetValue(ref data, "RWCReqCardNumHi", status.CardNumHi);
      _Definitions.DefCardStatus.SetValue(ref data, "RWCAddress", status.Address);
      _Definitions.DefCardStatus.SetValue(ref data, "RWCLength", status.Length);
      _Definitions.DefCardStatus.SetValue(ref data, "RWCKeyNr", status.KeyNr);
      _Definitions.DefCardStatus.SetValue(ref data, "RWCCardType", status.CardType);
      _Definitions.DefCardStatus.SetValue(ref data, "RWCCardFile", status.CardFile);
      _Definitions.DefCardStatus.SetValue(ref data, "RWCCardFileType", status.CardFileType);
      _Definitions.DefCardStatus.SetValue(ref data, "RWCCommand", status.Command);

      int i = _Definitions.DefCardStatus.GetAddressOf("RWCReqCardNumLow");
      int j = _Definitions.DefCardStatus.GetAddressOf("RWCCommand");
      int k = _Definitions.DefCardStatus.GetLengthOf("RWCCommand");
      // Example: RWCReqCardNumLow at 8 and a 2-byte RWCCommand at 30 give a 24-byte slice starting
      // at offset 8.
      byte[] reqValues = new byte[j + k - i];
      Buffer.BlockCopy(data, i, reqValues, 0, reqValues.Length);
            
      MemoryWrite(SDKV9TableM.RAM, FentevoV9Definitions.OFFSET_RECORDS_CARD_STATUS + i, reqValues);
    }

    /// <summary>
    /// Checks the conditions for a card command. The device type byte in EEPROM must be
    /// ElectronicPurseSetValue, a card must be present with no command pending, and the card type
    /// and serial must match when given. cardType Undefined or cardSerial 0 accepts any card, each
    /// failure throws FentevoException, and on success the status is returned.
    /// </summary>
    private PelmeRiaProtocolCardStatus CheckProtocolCard(ulong cardSerial = 0, ProtocolCardType cardType = ProtocolCardType.Undefined) {

      int deviceTypeAddress = _Definitions.DefSystem.GetAddressOf("DeviceType");
      int deviceTypeLength = _Definitions.DefSystem.GetLengthOf("DeviceType");

      byte[] deviceTypeData = MemoryRead(SDKV9TableM.EEPROM, deviceTypeAddress, deviceTypeLength);
      // Only the first byte of the DeviceType field is used.
      int deviceType = (int)deviceTypeData[0];

      if(!Enum.IsDefined(typeof(ControllerDeviceType), deviceType))
        throw new FentevoException("Unknown controller device type " + deviceType + "!");
      ControllerDeviceType controllerDeviceType = (ControllerDeviceType)deviceType;
      if(controllerDeviceType != ControllerDeviceType.ElectronicPurseSetValue)
        throw new FentevoException("Expected controller device type ElectronicPurseSetValue got " + controllerDeviceType + "!");

      PelmeRiaProtocolCardStatus cardStatus = GetProtocolCardStatus();
      if(!cardStatus.IsCardPresent || cardStatus.Command != ProtocolCardCommand.None)
        throw new FentevoException("No card present or busy!");
      if(cardStatus.CardType != cardType && cardType != ProtocolCardType.Undefined)
        throw new FentevoException("Expected card type " + cardType + " got " + cardStatus.CardType + "!");
      if(cardSerial != 0 && cardSerial != cardStatus.CardSerial)
        throw new FentevoException("Expected card serial number " + cardSerial + " got " + cardStatus.CardSerial + "!");

      return cardStatus;
    }

    /// <summary>
    /// Polls the card status every 125 ms until a card is present with no command pending, then
    /// returns that status. A read failure during polling is rethrown here. With throwException
    /// set, a non-Ok error code is thrown with the card serial, type and error attached to Data.
    /// </summary>
    private PelmeRiaProtocolCardStatus WaitForProtocolCardStatus(bool throwException, int timeout) {

      // The result is null for success or the exception from a failed read, which lets the timer
      // thread hand errors to the waiting thread.
      TaskCompletionSource<Exception> task = new TaskCompletionSource<Exception>();

      PelmeRiaProtocolCardStatus status = null;

      using (Timer timer = new Timer(_ => {

        // Skip while another tick is still polling
        if(!Monitor.TryEnter(task))
          return; // skip


        try {
          status = GetProtocolCardStatus();
        } catch(Exception e) {
          task.TrySetResult(e);
          return;
        }

        // A present card with no pending command ends the wait; any other state lets the next tick
        // poll again.
        if(status.IsCardPresent && (status.Command == ProtocolCardCommand.None)) {
          task.TrySetResult(null);
        } else
          Monitor.Exit(task);
      }, null, 0, 125)) {

        // The wait is bounded by timeout in milliseconds; on expiry a FentevoException is thrown,
        // and disposing the timer stops further polling.
        if(!task.Task.Wait(timeout))
          throw new FentevoException("No card present or busy, timeout.");

        // The stored exception is rethrown as is, so callers see the original read failure type.
        if(task.Task.Result != null)
          throw task.Task.Result;

        // With throwException false, a non-Ok error code is returned for the caller to inspect;
        // RecoverProtocolCard calls it this way with a 4000 ms timeout.
        if(throwException && (status.ErrorCode != ProtocolCardError.Ok)) {

          FentevoException exception = new FentevoException("Error executing command. Protocol card error: " + status.ErrorCode);
          exception.Data.Add("ProtocolCardSerial", status.CardSerial);
          exception.Data.Add("ProtocolCardType", status.CardType);
          exception.Data.Add("ProtocolCardError", status.ErrorCode);

          throw exception;
        }

        return status;
      }
    }

    /// <summary>
    /// Writes configuredDeviceType back, undoing a SetDeviceType made for card operations.
    /// </summary>
    private void ResetDeviceType() {
      SetDeviceType(configuredDeviceType);
    }

    private void SetDeviceType(ControllerDeviceType deviceType) {

      int deviceTypeAddress = _Definitions.DefSystem.GetAddressOf("DeviceType");

      // The enum value is written as one byte at the DeviceType address.
      MemoryPacketWrite(SDKV9TableM.EEPROM, (uint)deviceTypeAddress, new byte[] { (byte)deviceType }, NumInternalRetries);
    }

    /// <summary>
    /// Restores a key slot to the value configured under the same keyword in InitSettings, with
    /// RWCardKjd as the fallback.
    /// </summary>
    private void ResetKey(string keyword) {

      byte[] key = InitSettings.Get(keyword, RWCardKjd);
      SetKey(keyword, key);
    }

    /// <summary>
    /// Writes a key into its DefKeys slot in TableFactory and zero-pads shorter keys to the slot
    /// length. A null key becomes RWCardKjd, and a key longer than the slot throws before anything
    /// is written. Example: a 16-byte key in a 24-byte slot is written with 8 trailing zero bytes.
    /// </summary>
    private void SetKey(string keyword, byte[] key) {

      int keyAddress = _Definitions.DefKeys.GetAddressOf(keyword);
      int keyLength = _Definitions.DefKeys.GetLengthOf(keyword);

      if(key == null)
        key = RWCardKjd;

      if(key.Length > keyLength)
        throw new FentevoException(keyword + " is too long!");

      byte[] extendedKey = new byte[keyLength];
      Buffer.BlockCopy(key, 0, extendedKey, 0, key.Length);

      MemoryPacketReWrite(SDKV9TableM.TableFactory, (uint)keyAddress, extendedKey, NumInternalRetries, true, false);
    }

    /// <summary>
    /// Takes the flag from InitSettings with "false" as default; text that is not a valid boolean
    /// leaves the EEPROM flag unchanged.
    /// </summary>
    public void ResetProtocolCardKeyChange() {

      bool ProtocolCardKeyChange = false;

      if(bool.TryParse(InitSettings.Get("FlagsChange3ProKeyOnCard", "false"), out ProtocolCardKeyChange)) {
        SetProtocolCardKeyChange(ProtocolCardKeyChange);
      }
    }

    /// <summary>
    /// Sets or clears bit 0 of the first byte of FlagsChange3ProKeyOnCard by read-modify-write,
    /// keeping the other bits.
    /// </summary>
    public void SetProtocolCardKeyChange(bool value) {

      int addr = _Definitions.DefSystem.GetAddressOf("FlagsChange3ProKeyOnCard");
      int size = _Definitions.DefSystem.GetLengthOf("FlagsChange3ProKeyOnCard");

      byte[] rdata = MemoryPacketRead(SDKV9TableM.EEPROM, addr, size, NumInternalRetries, CommunicationTimeout);

      if(value) {
        rdata[0] |= 0x01;
      } else {
        rdata[0] &= 0xfe;
      }

      MemoryPacketWrite(SDKV9TableM.EEPROM, (uint)addr, rdata, NumInternalRetries);
    }

    /// <summary>
    /// Tries each candidate key as Key3PROOld to read File1 of the SetupPlus application on the
    /// card, writes the data back, deletes the application and returns the decoded contents. The
    /// first key not rejected with KeyWrong is used, and if every key is rejected KeyWrong is
    /// thrown. Once the try is entered, the finally restores Key3PROOld and the device type.
    /// </summary>
    public PelmeRiaProtocolCardData RecoverProtocolCard(List<byte[]> keys) {

      // Recovery requires Key3PROCurrent to hold something other than RWCardKjd.
      if(Key3PROCurrent.SequenceEqual(RWCardKjd))
        throw new FentevoException("Current 3PRO card key is not selected!");


      // Both run before the try, and the finally below undoes the device type change once the try
      // is entered.
      ResetKey("Key3PROCurrent");
      SetDeviceType(ControllerDeviceType.ElectronicPurseSetValue);

      try {
        // On controllers with a screen, a recovery message is shown while the card is handled.
        if(configuredControllerDescriptor.screenResoluton != ScreenResoluton.Undefined) {

          FentevoDisplayGrid grid = new FentevoDisplayGrid(20, 4);
          FentevoDisplayText text = new FentevoDisplayText(grid, false, 4, ControllerSound.Click);
          text.AddLine("Recovering 3PRO key", "");

          DisplayText(text);
        }

        // Waits up to 4000 ms for a card and takes its type and serial, which are passed to each
        // command below.
        PelmeRiaProtocolCardStatus cardStatus = WaitForProtocolCardStatus(false, 4000);
        ProtocolCardType type = cardStatus.CardType;
        ulong serial = cardStatus.CardSerial;

        foreach(byte[] key in keys) {

          SetKey("Key3PROOld", key);

          // A fresh record-sized buffer for each key; Read fills it by ref and Write sends it
          // back.
          byte[] data = new byte[_Definitions.DefCardData.GetRecordSize()];

          cardStatus = ExecuteProtocolCardCommand(false, serial, type, ProtocolCardCommand.Read, ProtocolCardApplication.SetupPlus, ProtocolCardFile.File1, ProtocolCardFileType.File1Plain, ref data);
          if(cardStatus.ErrorCode == ProtocolCardError.KeyWrong)
            continue;
          // On ReadChecksumError the data comes from RecoverProtocolCardContentKey, which retries
          // the read with each key as Key3PRODefault; any other non-Ok error aborts the recovery.
          if(cardStatus.ErrorCode == ProtocolCardError.ReadChecksumError)
            data = RecoverProtocolCardContentKey(keys, serial, type);
          else if(cardStatus.ErrorCode != ProtocolCardError.Ok)
            throw new FentevoException(cardStatus.ErrorCode.ToString());

          // The read data is written back and the SetupPlus application is deleted; if either step
          // fails, the card error name is thrown.
          cardStatus = ExecuteProtocolCardCommand(false, serial, type, ProtocolCardCommand.Write, ProtocolCardApplication.SetupPlus, ProtocolCardFile.File1, ProtocolCardFileType.File1Plain, ref data);
          if(cardStatus.ErrorCode != ProtocolCardError.Ok)
            throw new FentevoException(cardStatus.ErrorCode.ToString());

          cardStatus = ExecuteProtocolCardCommand(false, serial, type, ProtocolCardCommand.DeleteApplication, ProtocolCardApplication.SetupPlus, ProtocolCardFile.NoFile, ProtocolCardFileType.NoFile);
          if(cardStatus.ErrorCode != ProtocolCardError.Ok)
            throw new FentevoException(cardStatus.ErrorCode.ToString());

          // Returns after the first key that completes all three steps, so later keys are not
          // tried.
          return DeserializeProtocolCardData(type, data);
        }

        throw new FentevoException(ProtocolCardError.KeyWrong.ToString());

      } finally {
        ResetKey("Key3PROOld");
        ResetDeviceType();
      }
    }

    /// <summary>
    /// Retries the File1 read with each key installed as Key3PRODefault, skips keys that give
    /// ReadChecksumError and returns the first Ok read. Any other error throws, and running out of
    /// keys throws ReadChecksumError. Key3PRODefault is restored from settings in the finally.
    /// </summary>
    private byte[] RecoverProtocolCardContentKey(List<byte[]> keys, ulong cardSerial, ProtocolCardType cardType) {

      try {

        foreach(byte[] key in keys) {

          SetKey("Key3PRODefault", key);

          byte[] data = new byte[_Definitions.DefCardData.GetRecordSize()];

          PelmeRiaProtocolCardStatus cardStatus = ExecuteProtocolCardCommand(false, cardSerial, cardType, ProtocolCardCommand.Read, ProtocolCardApplication.SetupPlus, ProtocolCardFile.File1, ProtocolCardFileType.File1Plain, ref data);
          if(cardStatus.ErrorCode == ProtocolCardError.ReadChecksumError)
            continue;
          if(cardStatus.ErrorCode != ProtocolCardError.Ok)
            throw new FentevoException(cardStatus.ErrorCode.ToString());

          return data;
        }

        throw new FentevoException(ProtocolCardError.ReadChecksumError.ToString());

      } finally {
        ResetKey("Key3PRODefault");
      }

    }

    #endregion


    #endregion
  }
}
