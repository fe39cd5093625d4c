/*
 * Declares the contracts for talking to access controllers: a raw byte stream, a controller that
 * covers settings, data upload, events, keypad, protocol cards, fingerprints and sensors, and a
 * communication line that groups controllers and carries an operation queue and an event callback.
 * Every interface derives from IDisposable, so holders must release them. A controller can be
 * given its transport either as an SDK communication line or as an IFentevoCommunicationStream.
 * Many controller methods take an optional protocolReader flag and protocolReaderAddress,
 * defaulting to false and 0; the V9 connector passes exactly those values when it calls
 * GetApplicationSettings.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using PelmeRia.Manager;
using Fentevo.FentevoLib.Utils;

namespace PelmeRia
{
    /// <summary>
    /// Byte-level transport a controller can use in place of an SDK communication line, through
    /// SetCommunicationStream and GetCommunicationStream.
    /// </summary>
    public interface IFentevoCommunicationStream : IDisposable
    {
        /// <summary>
        /// Open receives its configuration as a FentevoData bag rather than typed parameters, so
        /// the keys it reads are up to each implementation.
        /// </summary>
        void Open(FentevoData settings);
        void Write(byte[] data, int len);
        /// <summary>
        /// The buffer is passed by ref, so an implementation may replace the caller's array;
        /// callers should read from the array they hold after the call returns.
        /// </summary>
        int Read(ref byte[] data, int offset);
        void Close();
        void Clear();
        /// <summary>
        /// The timeout is a plain int that pairs with GetReadTimeout; no unit is fixed by the
        /// signature.
        /// </summary>
        void SetReadTimeout(int timeout);
        int GetReadTimeout();
    }

    /// <summary>
    /// Controller contract. The V9 connector calls the same-named members on its controller in this
    /// order: SetCommunicationLine, then Add with an "Address" entry, then GetApplicationSettings.
    /// </summary>
    public interface IFentevoController : IDisposable
    {
        /// <summary>
        /// Controller id from database
        /// </summary>
        /// <returns></returns>
        int GetId();
        /// <summary>
        /// Controller address on communication line
        /// </summary>
        /// <returns></returns>
        byte GetAddress();
        /// <summary>
        /// The overload without a TimeZoneInfo is the one the connector uses, passing only an
        /// "Address" entry.
        /// </summary>
        void Add(FentevoData data);
        void Add(FentevoData data, TimeZoneInfo timeZone);
        /// <summary>
        /// The Get and Update members come in pairs for basic, net, MAC and color settings; only
        /// the color pair lacks the protocolReader parameters.
        /// </summary>
        FentevoData GetSettings(bool protocolReader = false, byte protocolReaderAddress = 0);
        FentevoData GetApplicationSettings(bool protocolReader = false, byte protocolReaderAddress = 0);
        FentevoData GetNetSettings(bool protocolReader = false, byte protocolReaderAddress = 0);
        FentevoData GetColorSettings();
        void UpdateSettings(FentevoData settings, bool change3ProKeyOnCard); // when change3ProKeyOnCard is true => key will be changed on all cards with current controller CommKey
        void UpdateBasicSettings(FentevoData settings, bool protocolReader = false, byte protocolReaderAddress = 0);
        void UpdateNetSettings(FentevoData settings, bool protocolReader = false, byte protocolReaderAddress = 0);
        void UpdateColorSettings(FentevoData settings);
        FentevoData GetMACSettings(bool protocolReader = false, byte protocolReaderAddress = 0);
        void UpdateMACSettings(FentevoData settings, bool protocolReader = false, byte protocolReaderAddress = 0);
        void ChangeControllerAddress(int newAddress, bool protocolReader = false, byte protocolReaderAddress = 0);
        /// <summary>
        /// One of two ways to attach a transport; the other is SetCommunicationStream.
        /// </summary>
        void SetCommunicationLine(FentevoSDKV9.SDKCommunicationLineM line);
        void SetCommunicationStream(IFentevoCommunicationStream stream);
        IFentevoCommunicationStream GetCommunicationStream();
        void Connect();
        void Disconnect();
        /// <summary>
        /// maxTimeWait defaults to 30000 and bounds how long a reset is waited for.
        /// </summary>
        void Reset(int maxTimeWait = 30000, bool protocolReader = false, byte protocolReaderAddress = 0);
        void SetFactoryDefaults(bool protocolReader = false, byte protocolReaderAddress = 0);
        /// <summary>
        /// Time intervals are keyed by a tuple of five ints. The reset flag and optional progress
        /// callback match Commit's, and sendTables defaults to false as in the other bulk upload
        /// methods.
        /// </summary>
        void SetData(List<PelmeRiaUser> users, Dictionary<Tuple<int, int, int, int, int>, PelmeRiaTimeInterval> intervals, List<PelmeRiaAutomaticFunction> automaticFunctions, List<PelmeRiaHoliday> holidays, List<PelmeRiaOfflineCommand> offlineCommands, bool reset, OperationProgress.OnProgress callbackOnOperationProgress = null, bool sendTables = false);
        void SetOfflineCommands(int systemId, List<PelmeRiaOfflineCommand> offlineCommands, OperationProgress.OnProgress callbackOnOperationProgress = null, bool sendTables = false);
        void SetTimeIntervals(List<PelmeRiaTimeInterval> times);
        void SetTime(DateTime time, bool protocolReader = false, byte protocolReaderAddress = 0);
        void SetHolidays(List<PelmeRiaHoliday> holidays);

        void SetEventMacros(List<PelmeRiaEventMacro> eventMacros, OperationProgress.OnProgress callbackOnOperationProgress = null, bool sendTables = false);

        void WriteTexts(List<string> texts, OperationProgress.OnProgress callbackOnOperationProgress = null, bool sendTables = false);
        void SetMacros(List<PelmeRiaMacro> macros, OperationProgress.OnProgress callbackOnOperationProgress = null, bool sendTables = false);
        void DisplayText(FentevoDisplayText displayData);
        void ExecuteFunction(FentevoData functionData, bool protocolReader = false, byte protocolReaderAddress = 0);
        void SetPresentCounter(int count);

        /// <summary>
        /// Takes the same reset flag, progress callback and sendTables options as SetData.
        /// </summary>
        void Commit(bool reset, bool protocolReader = false, byte protocolReaderAddress = 0, OperationProgress.OnProgress callbackOnOperationProgress = null, bool sendTables = false);
        int FindCard(string code, int retry);
        /// <summary>
        /// controllerNumber defaults to -1, which callers pass when they name no particular
        /// controller.
        /// </summary>
        void FirmwareUpload(byte[] newFirmware, int controllerNumber = -1, bool protocolReader = false, byte protocolReaderAddress = 0, OperationProgress.OnProgress callbackOnOperationProgress = null);
        void UploadFile(byte[] data, byte table, bool protocolReader = false, byte protocolReaderAddress = 0, OperationProgress.OnProgress callbackOnOperationProgress = null);
        void WriteData(byte[] data, int address, bool protocolReader = false, byte protocolReaderAddress = 0, OperationProgress.OnProgress callbackOnOperationProgress = null);
        void SetGlobalAntiPassBackDirection(List<string> cards, byte direction);
        void SetAlternativeActionState(List<string> cards, bool isAlternativeActionActive);
        void SetCardValidDate(string card, DateTime date);

        /// <summary>
        /// Gets events from controller
        /// </summary>
        /// <returns> Array of events</returns>
        FentevoEvent[] GetNewEvents();
        byte GetDoorReader(int door);
        byte GetReaderDoor(int reader);
        //getStatus
        int GetStatusNumOK();
        int GetStatusNumError();
        void ClearStatus();
        PelmeRiaDoorStatus GetDoorStatus(int door);
        /// <summary>
        /// The validity dates and lost flag are nullable and default to null, so callers can leave
        /// any of them out.
        /// </summary>
        bool CopyUserAccess(string srcUserCard, string dstUserCard, string noaUserCard, DateTime? validFrom = null, DateTime? validTo = null, bool? isLost = null);
        void GetKeyManagerStatus(bool protocolReader = false, byte protocolReaderAddress = 0);
        int Check(byte address, bool protocolReader = false, byte protocolReaderAddress = 0);
        PelmeRiaDiscoveryController FindController(byte address = 0);

        //KEYPAD
        void ResetScrKeypad();
        void SetScrKeypad(ScreenResoluton keypadResolution, List<PelmeRiaScrKeypadButton> keypadButtons, Dictionary<int, int> keypadTextMap, List<byte[]> imageFiles, List<byte[]> soundFiles, List<string> streamIPAddresses, int streamPortNumber, int highlightColor, int statusColor, int passiveColor,bool transparent, OperationProgress.OnProgress callbackOnOperationProgress = null, bool sendTables = false);

        //PC
        PelmeRiaProtocolCardStatus GetProtocolCardData(ulong cardSerial, out PelmeRiaProtocolCardData cardData);
        PelmeRiaProtocolCardStatus SetProtocolCardData(ulong cardSerial, PelmeRiaProtocolCardData cardData);
        void ResetProtocolCardKeyChange();
        void SetProtocolCardKeyChange(bool value);
        PelmeRiaProtocolCardData RecoverProtocolCard(List<byte[]> keys);

        //Fingerprint
        string EnrollFinger(ref FingerTemplateType type, ref Bitmap image, uint position, object args, OperationProgress.OnProgress callbackOnOperationProgress = null);
        string ReadFingerTemplate(uint position);
        void SaveFingerTemplate(uint position, string fingerTemplate);
        void DeleteFingerTemplate(uint position);
        void DeleteAllFingerTemplate();

        /// <summary>
        /// Sets FP39 fingerprint reader key code length. This method to be called after reader added to 3Pro controller and after all controller properties loaded from server!
        /// </summary>
        void SetKeyTypes();

        /// <summary>
        /// Sensor value of desired table
        /// </summary>
        /// <param name="quantity">Table index</param>
        /// <param name="recOffset">Record offset - 0 is last record, 1 is the first one</param>
        /// <returns>Sensor value</returns>
        PelmeRiaSensorData GetSensorData(MeasuringQuantities table, int recOffset);

        /// <summary>
        /// Current sensor values in PC format.
        /// </summary>
        /// <returns>Current sensor values in PC format.</returns>
        FentevoData GetSensorCurrentData();

        /// <summary>
        /// Returns a bool result instead of throwing, unlike the other Update and Set members,
        /// which return void.
        /// </summary>
        bool SetCommCryptoKey(byte[] key, bool protocolReader = false, byte protocolReaderAddress = 0, OperationProgress.OnProgress callbackOnOperationProgress = null);

        byte GetProtocolReaderAddress(int ReaderNumber);

    }
}

namespace PelmeRia.Manager
{
    /// <summary>
    /// Groups ControllerContainer instances that share one physical line; BelongsTo tests whether
    /// given connection parameters match this line.
    /// </summary>
    public interface IFentevoCommunicationLine : IDisposable
    {
        bool BelongsTo(FentevoData parameters);

        void Add(ControllerContainer c);
        bool HasAnyControllers();
        void Close();
        string GetProtocol();
        int GetCommLineId();

        /// <summary>
        /// Callback invoked with events read from the line, paired with the GetEventsOn flag below.
        /// </summary>
        PelmeRiaManager.CallbackGetEvents OnGetEvents { get; set; }

        Boolean GetEventsOn { get; set; }

        /// <summary>
        /// Queue of pending operations; StartOperationProcessing begins working through it.
        /// </summary>
        FentevoOperationQueue Operations { get; set; }
        void StartOperationProcessing();
        /// <summary>
        /// Try-style lookup by controller id: returns whether it was found and gives the container
        /// through the out parameter.
        /// </summary>
        bool GetController(int cId, out ControllerContainer controllerContainer);
        /// <summary>
        /// Remove controller from list and send close command to device. Finally dispose controller instance if any connection exists.
        /// This will result in release of managed and all unmanaged resources consumed by controller.
        /// </summary>
        /// <param name="cID">Controller local ID</param>
        void RemoveAndDisposeController(int cId);

        /// <summary>
        /// These three members expose a ping-in-progress flag: callers mark the start and the end,
        /// and others query it.
        /// </summary>
        bool IsPingProcessing();
        void PingProcessingStarted();
        void PingProcessingFinished();
    }
}
