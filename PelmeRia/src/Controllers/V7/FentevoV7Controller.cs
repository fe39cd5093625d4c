/*
 * Drives one access controller through a packet protocol in which nearly every operation is a
 * memory read or write at a controller address. Requests go through the stream set up in Connect
 * and are addressed by _Address. MemoryRead and MemoryWrite split transfers into packets of at
 * most MAX_PACKET_LEN bytes, and each packet is retried on failure. GetApplicationSettings learns
 * the connected controller type from the Model field, and that type picks the V7 or V9 table
 * layout in GetSettings, the update methods and SetData. Setup writes are made permanent by
 * Commit. GetSettings caches into Settings, which the updates reset. GetNewEvents polls events and
 * drains software events queued by ExecuteFunction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using PelmeRia.Controllers.V9;
using FentevoSDKV9;
using System.Globalization;
using System.Text.RegularExpressions;
using Fentevo.FentevoLib.Utils;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Locale;
using PelmeRia.Manager;

namespace PelmeRia.Controllers.V7
{
    public class FentevoV7Controller : FentevoControllerBase, IFentevoController, IDisposable
    {
        /// <summary>
        /// Created by Connect from the Transport setting, or injected through
        /// SetCommunicationStream. Every Build and SendAndReceive pair in this class sends through
        /// it, so it must be set before any memory or command call.
        /// </summary>
        private IFentevoCommunicationStream _CommunicationStream;
        #region Class Attributes
        /// <summary>
        /// These two values are what UpdateSettingsV7 writes for EnableUnicode and for several flag
        /// fields there. The text "true" is turned into UNICODE_DISABLED before those fields are
        /// written.
        /// </summary>
        private const string UNICODE_ENABLED = "254";
        private const string UNICODE_DISABLED = "255";
        #endregion

        #region Class Attributes
        /// <summary>
        /// One command object carries every request. Build stores the packet for an address, and
        /// the send call that follows transmits it and keeps the reply for GetReplyData, so each
        /// Build must be followed by its own send before another request is built. ComDelay and
        /// CommunicationTimeout are copied into it only in Add.
        /// </summary>
        private FentevoV7Command _Command = new FentevoV7Command();
        /// <summary>
        /// Byte-table layouts for every record this class packs or decodes. Several keep a
        /// current-record cursor moved by NewRecord, FirstRecord and NextRecord.
        /// DefMemoryPacketRead is reused for reads, writes and discovery requests, so a packet must
        /// be fully built and taken with GetRecord before the same definition is used again.
        /// </summary>
        private FentevoV7Definitions _Definitions = new FentevoV7Definitions();
        public FentevoV7Definitions Definitions
        {
            get
            {
                return _Definitions;
            }
        }
        private IMessageLog logger = null;

        /// <summary>
        /// Sent with each status/events request in GetNewEvents. It starts at 96 and goes back to
        /// 96 whenever a reply carries no event. After each reply with events it becomes (flag XOR
        /// 16) AND 223, so 96 turns into 80 and then alternates 64, 80, 64.
        /// </summary>
        private byte StatusFlag = 96;
        private byte StatusAllInput = 0;
        /// <summary>
        /// Holds the last AllOutput byte taken from a status reply in GetNewEvents. GetDoorStatus
        /// reads its bits, so door states are only as fresh as the last poll and read as CLOSED
        /// before the first one.
        /// </summary>
        private byte StatusAllOutput = 0;
        private byte StatusAllReader = 0;
        private byte StatusAllBreakIn = 0;
        /// <summary>
        /// Events generated locally by ExecuteFunction. GetNewEvents returns them after the
        /// controller's own events and replaces the list with an empty one.
        /// </summary>
        private List<FentevoEvent> SoftwareEvents = new List<FentevoEvent>();
        /// <summary>
        /// Index door-1 holds the reader for that door. It starts as the identity map for 16 doors,
        /// and Add rewrites entries from the ReaderXDoorY settings.
        /// </summary>
        private byte[] DoorToReader = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16 };

        /// <summary>
        /// Largest payload of one memory packet. Reads, writes, firmware upload and DisplayText cut
        /// larger buffers into pieces of this size plus a remainder.
        /// </summary>
        private static int MAX_PACKET_LEN = 128;
        /// <summary>
        /// Size of one event record in a GetNewEvents reply. The first 7 bytes (EVENT_LENGTH - 1)
        /// of the reply are status, so a reply of 31 bytes holds (31 - 7) / 8 = 3 events.
        /// </summary>
        private static int EVENT_LENGTH = 8;
        private static byte SW_EVENT_DOOR_OPENED = 100;
        private static byte SW_EVENT_DOOR_CLOSED = 101;
        private static byte SW_EVENT_MANUAL_OPEN = 102;
        private static byte SW_EVENT_MANUAL_LOCK = 103;
        private static byte SW_EVENT_MANUAL_UNLOCK = 104;
        private static byte SW_EVENT_MANUAL_TOGGLE = 105;
        private static byte SW_EVENT_MANUAL_ENABLE = 106;
        private static byte SW_EVENT_MANUAL_DISABLE = 107;
        private static byte SW_EVENT_MANUAL_UNBLOCK = 108;
        /// <summary>
        /// These three values go into the PLC byte of each structure record written by SetData.
        /// </summary>
        private static byte STRUCT_TYPE_NORMAL = 0;
        private static byte STRUCT_TYPE_KEY_MANAGER = 1;
        private static byte STRUCT_TYPE_IO_MODULE = 2;
        #endregion

        public FentevoV7Controller(int id) : base(id)
        {

        }

        private void Log(Message msgLevel, string msg)
        {
            Log(msgLevel, msg, "", DeviceId);
        }

        /// <summary>
        /// Creates the logger on first use and prefixes each message with the device. An empty or
        /// blank device falls back to DeviceId.
        /// </summary>
        private void Log(Message msgLevel, string msg, string function, string device, int dbgLevel = 10, Exception e = null)
        {
            if (logger == null) logger = MessageLogFactory.GetMessageLogger();
            if (string.IsNullOrWhiteSpace(device)) device = DeviceId;
            logger.LogMessage(msgLevel, "Device: " + device + " " + msg, "", function, e, dbgLevel);
        }

        /// <summary>
        /// Doors are numbered from 1. Door 0, or a door above 16, falls outside the 16-entry map
        /// and throws IndexOutOfRangeException.
        /// </summary>
        public byte GetDoorReader(int door)
        {
            return DoorToReader[door - 1];
        }

        /// <summary>
        /// Returns the lowest door, numbered from 1, whose entry equals the reader, or 0 when none
        /// does. Because the map starts as the identity, a reader can match both its own door and a
        /// door Add assigned to it, and the lower door wins.
        /// </summary>
        public byte GetReaderDoor(int reader)
        {
            for (int i = 0; i < DoorToReader.Length; i++)
            {
                if (reader == DoorToReader[i])
                    return (byte)(i + 1);
            }
            return 0;
        }

        private void SetDoorReader(int door, byte reader)
        {
            DoorToReader[door - 1] = reader;
        }

        #region Retreive board model, settings, Add, Commit
        /// <summary>
        /// Packs the version as major*10000 + minor*100 + build, so 9.3.11 gives 90311. The packing
        /// holds only while minor and build stay below 100. Any failure, including one while
        /// reading settings, returns -1.
        /// </summary>
        public int GetVersion()
        {
            try
            {
                return (Convert.ToInt32(GetSettingValue("VersionMajor")) * 10000)
                    + (Convert.ToInt32(GetSettingValue("VersionMinor")) * 100)
                    + Convert.ToInt32(GetSettingValue("BuildVersion"));
            }
            catch (Exception)
            {
                return -1;
            }
        }

        public void Add(FentevoData settings)
        {
			Add(settings, TimeZoneInfo.Local);
        }

		/// <summary>
		/// Runs the shared setup in Add_base first, then reads the reader-to-door assignments,
		/// copies the timing values into _Command and sets UserLength. A later change to ComDelay
		/// or CommunicationTimeout reaches _Command only if Add runs again.
		/// </summary>
		public void Add(FentevoData settings, TimeZoneInfo timeZone)
		{
			Log(Message.INFO, "Add IN " + GetId(), "Add", DeviceId);

			Add_base(settings, timeZone);
            CheckControllerAddress(configuredControllerDescriptor, _Address);

			// For readers 1 to 4, the first door whose ReaderXDoorY setting is "true" gets that
			// reader. The break means each reader claims at most one door, and a later reader
			// flagged on the same door overwrites the earlier one.
			for (int i = 1; i <= 4; i++)
			{
				for (int j = 1; j <= 16; j++)
				{
					bool dv = settings.Get("Reader" + i + "Door" + j, true) == "true";
					if (dv)
					{
						SetDoorReader(j, (byte)i);
						break;
					}
				}
			}

			_Command.ComDelay = this.ComDelay;
			_Command.CommunicationTimeout = this.CommunicationTimeout;

			string l = settings.Get("CardLng", true);

			// A missing or non-numeric CardLng leaves the user record length at 11 bytes. Values
			// above 255 also fail byte.TryParse and fall back to 11.
			if (!byte.TryParse(l, out UserLength))
			{
				UserLength = 11;
			}

			Log(Message.INFO, "Add OUT", "Add", DeviceId);
		}
		#endregion

		#region Connect and disconnect
		/// <summary>
		/// Opens a stream only when none exists. A stream set through SetCommunicationStream is
		/// used as given and is not opened here.
		/// </summary>
		public void Connect()
		{
			if (_CommunicationStream == null)
			{
				// Transport must be SerialPort, USB or Socket. Any other value leaves the stream
				// null, and the Open call below then throws NullReferenceException.
				switch (InitSettings.Get("Transport"))
				{
					case "SerialPort":
						_CommunicationStream = new FentevoSerialPortCommunicationStream();
						break;
					case "USB":
						_CommunicationStream = new FentevoUSBCommunicationStream();
						break;
					case "Socket":
						_CommunicationStream = new FentevoSocketCommunicationStream();
						break;
				}

				_CommunicationStream.Open(InitSettings);
			}
		}

		/// <summary>
		/// Closes the stream but keeps the object, so a later Connect sees a stream present and
		/// does not call Open again.
		/// </summary>
		public void Disconnect()
		{
			if (_CommunicationStream != null)
			{
				_CommunicationStream.Close();
			}
		}

		public void SetCommunicationLine(SDKCommunicationLineM line)
		{
		}

		/// <summary>
		/// Replaces the stream without closing the previous one.
		/// </summary>
		public void SetCommunicationStream(IFentevoCommunicationStream stream)
		{
			_CommunicationStream = stream;
		}

		public IFentevoCommunicationStream GetCommunicationStream()
		{
			return _CommunicationStream;
		}
		#endregion 

		#region Check and Find
		/// <summary>
		/// Probes the controller by reading 9 bytes of the settings block with no internal retry
		/// and returns byte 8 of them. The read goes to _Address, so callers set it first. A
		/// timeout returns -1 at once. Communication or other errors are retried up to 5 times and
		/// then give -2. FindSerialControllers stops scanning on -2, and WaitForController treats
		/// any value of 0 or more as the controller being back.
		/// </summary>
		public int Check(byte address, bool protocolReader = false, byte protocolReaderAddress = 0)
		{
			int retry = 5;
			int fres = -1;
			byte[] cmem;
			int res;
			while (retry > 0)
			{
				try
				{
					cmem = MemoryRead(FentevoV7Definitions.ADDRESS_SETTINGS, 9, 0);
					res = cmem[8];
				}
				catch (TimeoutException)
				{
					// Setting retry to 0 ends the loop, so a timeout is not retried.
					retry = 0;
					fres = -1;
					continue;
				}
				catch (FentevoExceptionCommunication ce)
				{
					Log(Message.ERROR, "Bad communication, can't check controller.\n" + ce.ToString(), "Check", _CommunicationStream.ToString());
					retry--;
					fres = -2;
					continue;
				}
				catch (Exception e)
				{
					Log(Message.ERROR, "Can't check controller, unexpected exception.\n" + e.ToString(), "Check", _CommunicationStream.ToString());
					retry--;
					fres = -2;
					continue;
				}
				return res;
			}

			return fres;
		}
		/// <summary>
		/// Probes one address and fills a discovery record from the controller's settings. In
		/// finally it disconnects and restores the configured _Address, also when reading fails.
		/// Address is taken from Check's result, the byte read from the settings block, not from
		/// the argument. When Check returns 0 or less, the record comes back with no fields set.
		/// </summary>
		public PelmeRiaDiscoveryController FindController(byte address = 0)
		{
			// Saved so the finally block can restore it after another address has been probed.
			byte configuredAddress = _Address;
			PelmeRiaDiscoveryController controller = new PelmeRiaDiscoveryController();
			try
			{
				Connect();
				SetAddress(address);
				int check = Check(address);

				if (check > 0)
				{
					FentevoData data = GetSettings();
					string deviceType = data.Get("DeviceType", true);
					int iDeviceType;
                    // DeviceType is shown by its ControllerDeviceType name when the text is a
                    // number defined in that enum; any other text is kept as read.
                    if (int.TryParse(deviceType, out iDeviceType) && Enum.IsDefined(typeof(ControllerDeviceType), iDeviceType))
                    {
                        deviceType = ((ControllerDeviceType)iDeviceType).ToString();
                    }
					controller.CommLine = null;
					controller.Address = check.ToString();
					controller.Model = data.Get("Model", true);
					controller.Version = data.Get("VersionMajor", true) + "." + data.Get("VersionMinor", true) + "." + data.Get("BuildVersion", true);
					controller.Mode = deviceType;
					controller.MemoryCapacity = data.Get("MemoryCapacity", true);
				}
				return controller;
			}
			finally
			{
				Disconnect();
				SetAddress(configuredAddress);
			}
		}

        /// <summary>
        /// Uses broadcast discovery for socket streams and a per-address scan for the others. Any
        /// exception is logged and the method returns the list it started with, which is empty, not
        /// the controllers found so far. The stream is closed in every case.
        /// </summary>
        public List<PelmeRiaDiscoveryController> FindControllers(OperationProgress.OnProgress progressCallback = null, ControllerKind[] controllerKinds = null)
		{
			List<PelmeRiaDiscoveryController> controllers = new List<PelmeRiaDiscoveryController>();
			try
			{
				Connect();
                if (_CommunicationStream is FentevoSocketCommunicationStream)
                {
                    controllers = FindSocketControllers(progressCallback, controllerKinds);
                }
                else
                {
                    controllers = FindSerialControllers(progressCallback);
                }
            }
			catch
			{
				Console.WriteLine("Bad communication, will not loop through addresses.");
				Log(Message.ERROR, "Bad communication, will not loop through addresses.", "FindControllers", _CommunicationStream.ToString());
			}
			finally
			{
				Disconnect();
			}
			return controllers;
		}

		/// <summary>
		/// Polls addresses 1 to 255 in turn with CommunicationTimeout cut to 50 ms. Both the
		/// timeout and _Address are restored in finally, also on the early return.
		/// </summary>
		public List<PelmeRiaDiscoveryController> FindSerialControllers(OperationProgress.OnProgress progressCallback = null)
		{
			byte configuredAddress = _Address;
			List<PelmeRiaDiscoveryController> controllers = new List<PelmeRiaDiscoveryController>();
			int oldTimeout = CommunicationTimeout;
			CommunicationTimeout = 50;
			try
			{
				OperationProgress progress = new OperationProgress();
				float progressPercentage = 0;

				for (int i = 1; i < 256; i++)
				{
					byte address = (byte)i;
					Console.WriteLine("Address is " + i);
					SetAddress(address);
					// A positive result is a controller at this address. -2 means the link itself
					// failed and ends the scan with what was found so far, while -1 only means no
					// answer at this address. An error while reading settings drops that
					// controller without a log entry.
					int check = Check(address);

					if (check > 0)
					{
						if (i > 0)
						{
							check = i;
							try
							{
								FentevoData data = GetSettings();
								string deviceType = data.Get("DeviceType", true);
								int iDeviceType;
                                if (int.TryParse(deviceType, out iDeviceType) && Enum.IsDefined(typeof(ControllerDeviceType), iDeviceType))
                                {
                                    deviceType = ((ControllerDeviceType)iDeviceType).ToString();
                                }
								PelmeRiaDiscoveryController controller = new PelmeRiaDiscoveryController();
								controller.CommLine = null;
								controller.Address = check.ToString();
								controller.Model = data.Get("Model", true);
								controller.Version = data.Get("VersionMajor", true) + "." + data.Get("VersionMinor", true) + "." + data.Get("BuildVersion", true);
								controller.Mode = deviceType;
								controller.MemoryCapacity = data.Get("MemoryCapacity", true);

								controllers.Add(controller);
							}
							catch (Exception)
							{
							}
						}
					}
					else
					{
						if (check == -2)
						{
							Console.WriteLine("Bad communication, will not loop through addresses.");
							Log(Message.ERROR, "Bad communication, will not loop through addresses.", "FindControllers", _CommunicationStream.ToString());
							return controllers;
						}
						else if (check == -1)
						{
							Console.WriteLine("No response on address " + address);
							if (i == 0)
								break;
						}
					}
					if (progressCallback != null)
					{
						// Progress is i/255 of the scan, so address 51 reports 20. 100 is reported
						// only after the loop.
						progressPercentage = ((float)i / 255) * 100;
						progress.Progress = (int)progressPercentage;
						progressCallback(progress);
					}
				}
				progress.Progress = 100;
				progress.ExitCode = 0;
				if (progressCallback != null)
				{
					progressCallback(progress);
				}
				return controllers;
			}
			finally
			{
				CommunicationTimeout = oldTimeout;
				SetAddress(configuredAddress);
			}
		}

		/// <summary>
		/// Sends a 9-byte read request to each address from 1 to 255, 50 ms apart, then waits 2 s
		/// and collects the addresses that answered. About 12.75 s of sending plus the 2 s wait
		/// pass before any reply is read. Each answering address is then read with GetSettings and
		/// kept when its model's kind is in controllerKinds, or kept unfiltered when
		/// controllerKinds is null. _Address is restored in finally.
		/// </summary>
		public List<PelmeRiaDiscoveryController> FindSocketControllers(OperationProgress.OnProgress progressCallback = null, ControllerKind[] controllerKinds = null)
		{
			byte configuredAddress = _Address;
			List<PelmeRiaDiscoveryController> controllers = new List<PelmeRiaDiscoveryController>();

			try
			{
				OperationProgress progress = new OperationProgress();
				float progressPercentage = 0;

				// request all available controllers IP address

				for (int i = 1; i < 256; i++)
				{
					_Definitions.DefMemoryPacketRead.NewRecord();
					_Definitions.DefMemoryPacketRead.SetValue("Const", 6);
					// The loop index fills the three address bytes of the request, so for i below
					// 256, A2 and A1 are 0 and A0 equals i. The request is also built for
					// controller address i, so each address is asked separately.
					_Definitions.DefMemoryPacketRead.SetValue("A2", i / 65536);
					_Definitions.DefMemoryPacketRead.SetValue("A1", (i % 65536) / 256);
					_Definitions.DefMemoryPacketRead.SetValue("A0", i % 256);
					_Definitions.DefMemoryPacketRead.SetValue("Length", 9);
					int len = _Definitions.DefMemoryPacketRead.GetLastAffected();
					byte[] req = _Definitions.DefMemoryPacketRead.GetRecord();

					// send request to discover controller
					_Command.Build((byte)i, req);
					_Command.SendFindRequest(_CommunicationStream);
					System.Threading.Thread.Sleep(50);

					if (progressCallback != null)
					{
						progressPercentage = ((float)i / 255) * 100;
						progress.Progress = (int)progressPercentage;
						progressCallback(progress);
					}
				}
				System.Threading.Thread.Sleep(2000);

				// receive all controllers IP address
				byte[] reply = _Command.ReceiveFindResponses(_CommunicationStream);
				// Each reply byte is an address that answered. Address 0 is skipped, and an error
				// while reading one controller drops only that controller.
				foreach (byte addr in reply)
				{
					System.Console.WriteLine("Address is " + addr);
					SetAddress(addr);
					if (addr > 0)
					{
						try
						{
							// read controller settings and connected model
							FentevoData data = GetSettings();
							string model = data.Get("Model", true);

							if(model != null)
							{
								DeviceDescriptor descriptor = FentevoDevices.GetByControllerModel(model);
								if (controllerKinds == null || controllerKinds.Any(ck => ck == descriptor.controllerKind))
								{
									string deviceType = data.Get("DeviceType", true);
                                    int iDeviceType;
                                    if (int.TryParse(deviceType, out iDeviceType) && Enum.IsDefined(typeof(ControllerDeviceType), iDeviceType))
                                    {
                                        deviceType = ((ControllerDeviceType)iDeviceType).ToString();
                                    }
                                    PelmeRiaDiscoveryController controller = new PelmeRiaDiscoveryController();
									controller.CommLine = null;
									controller.Address = addr.ToString();
									controller.Model = model;
									controller.Version = data.Get("VersionMajor", true) + "." + data.Get("VersionMinor", true) + "." + data.Get("BuildVersion", true);
									controller.Mode = deviceType;
									controller.MemoryCapacity = data.Get("MemoryCapacity", true);

									controllers.Add(controller);
								}
							}
						}
						catch (Exception)
						{
						}
					}
				}

				progress.Progress = 100;
				progress.ExitCode = 0;
				if (progressCallback != null)
				{
					progressCallback(progress);
				}
				return controllers;
			}
			finally
			{
				// change controller to original address
				SetAddress(configuredAddress);
			}
		}

		private void SetAddress(byte a)
		{
			_Address = a;
		}
		#endregion // Check and Find

		#region Reset (change speed and reset)
		/// <summary>
		/// Sends the two-byte reset packet to _Address with a 2 s pause before and after. Unless
		/// maxTimeWait is 0 or less, it then waits for Check to answer and throws
		/// FentevoExceptionCommunication when that takes longer. GetKeyManagerStatus runs last and
		/// acts only on key manager types.
		/// </summary>
		public void Reset(int maxTimeWait = 30000, bool protocolReader = false, byte protocolReaderAddress = 0)
		{
			byte[] packet = new byte[] { 1, 85 };
			_Command.Build(_Address, packet);
			System.Threading.Thread.Sleep(2000);
			_Command.SendAndReceive(_CommunicationStream);
			System.Threading.Thread.Sleep(2000);
			if (maxTimeWait > 0)
			{
				WaitForController(maxTimeWait);
			}
            GetKeyManagerStatus();
		}
		#endregion // Reset

		#region Retrieve controller settings
		/// <summary>
		/// Reads the application and status block first; that read also sets
		/// connectedControllerType from the Model field. The type then chooses the layout: the V9
		/// system, fixed and network tables, fetched in one read with 3 retries and a 2000 timeout,
		/// or the single V7 settings table. All values land in one FentevoData as text and are
		/// cached in Settings.
		/// </summary>
		public override FentevoData GetSettings(bool protocolReader = false, byte protocolReaderAddress = 0)
		{
			Log(Message.INFO, "In GetSettings", "GetSettings", DeviceId);
			FentevoData data = new FentevoData();
			byte[] recv = null;

			GetApplicationSettings(data);

			if (FentevoDevices.V7to9Controllers.Contains(connectedControllerType))
			{
				int szSettings = _Definitions.V9DefSettings.GetRecordSize();
				int szFixed = _Definitions.V9DefFixed.GetRecordSize();
				int szNetwork = _Definitions.V9DefTerminalNetSettings.GetRecordSize();

				// A single read of szSettings + szFixed bytes from V9_ADDRESS_SETTINGS. The three
				// tables are then copied out of this buffer at their V9 offsets.
				recv = MemoryRead(FentevoV7Definitions.V9_ADDRESS_SETTINGS, szSettings + szFixed, 3, 2000);

				byte[] recvSettings = new byte[szSettings];
				byte[] recvFixed = new byte[szFixed];
				byte[] recvNetwork = new byte[szNetwork];

				// split received buffer into system table, fixed table, network table
				Buffer.BlockCopy(recv, 0, recvSettings, 0, szSettings);
				Buffer.BlockCopy(recv, FentevoV9Definitions.OFFSET_SYSTEM_SETUP_FIXED, recvFixed, 0, szFixed);
				Buffer.BlockCopy(recv, FentevoV9Definitions.OFFSET_SYSTEM_SETUP_NETWORK, recvNetwork, 0, szNetwork);

				foreach (KeyValuePair<string, FentevoByteTableItem> kvp in _Definitions.V9DefSettings.GetTableItems())
				{
					data.Set(kvp.Key, _Definitions.V9DefSettings.GetValueAsString(recvSettings, kvp.Key));
				}

				foreach (KeyValuePair<string, FentevoByteTableItem> kvp in _Definitions.V9DefFixed.GetTableItems())
				{
					data.Set(kvp.Key, _Definitions.V9DefFixed.GetValueAsString(recvFixed, kvp.Key));
				}

				// Network items are converted to text one by one. Names not listed in the switch
				// are left out of the result.
				foreach (string name in _Definitions.V9DefTerminalNetSettings.GetTableItems().Select(i => i.Key))
				{
					string v;
					object o = _Definitions.V9DefTerminalNetSettings.GetValue(recvNetwork, name);
					switch (name)
					{
						case "IPV4Address":
						case "IPV4Netmask":
						case "IPV4Gateway":
						case "IPV4DNS1":
						case "IPV4DNS2":
						case "IPV4StreamAddress1":
						case "IPV4StreamAddress2":
						case "IPV4StreamAddress3":
							// Address items hold raw bytes and are formatted as dotted text
							// through IPAddress.
							v = (new IPAddress((byte[])o)).ToString();
							break;
						case "IPV4NetTimeout":
							// The stored value is multiplied by 100, so a stored 30 is returned as
							// "3000".
							v = ((ushort)o * 100).ToString();
							break;
						case "IPV4NetPort":
						case "IPV4NetPort2":
						case "IPV4NetPort3":
						case "IPV4StreamNetPort":
							v = ((ushort)o).ToString();
							break;
						case "FlagsInvertedClock":
						case "FlagsDHCP":
						case "FlagsInvertedPixel":
						case "FlagsCloudMode":
						case "FlagsDisableV7":
						case "FlagsShuffleKeys":
						case "FlagsTemperatureRecording":
						case "FlagsCurrentRecording":
						case "FlagsVoltageRecording":
							// Flag bytes read as true when non-zero.
							v = ((byte)o) > 0 ? "true" : "false";
							break;
						case "IPV4NetEnable":
							// Only the exact byte value 90 reads as true. Any other value,
							// including 1, gives false.
							v = ((byte)o) == 90 ? "true" : "false";
							break;
						default:
							continue;
					}

					data.Set(name, v);
				}
			}
			else
			{
				recv = MemoryRead(FentevoV7Definitions.ADDRESS_SETTINGS, _Definitions.DefSettings.GetRecordSize(), 3, 2000);

				Dictionary<string, FentevoByteTableItem> list = _Definitions.DefSettings.GetTableItems();
				foreach (KeyValuePair<string, FentevoByteTableItem> kvp in list)
				{
					data.Set(kvp.Key, _Definitions.DefSettings.GetValueAsString(recv, kvp.Key));
				}
			}


			// GetSettingValue reads from this cache, and the update methods set it back to null.
			Settings = data;
			Log(Message.INFO, "Out GetSettings", "GetSettings", DeviceId);
			return data;
		}

		/// <summary>
		/// Reads the application block once and decodes both the DefStatus and the DefApplication
		/// items from that same buffer. Decoding Model also resolves the controller descriptors,
		/// and every later choice between the V7 and V9 layouts depends on them.
		/// </summary>
		private void GetApplicationSettings(FentevoData r)
		{
			byte[] recv = MemoryRead(FentevoV7Definitions.ADDRESS_APPLICATION, _Definitions.DefApplication.GetRecordSize());

			Dictionary<string, FentevoByteTableItem> list = _Definitions.DefStatus.GetTableItems();
			foreach (KeyValuePair<string, FentevoByteTableItem> kvp in list)
			{
				string value = _Definitions.DefStatus.GetValueAsString(recv, kvp.Key);
				r.Set(kvp.Key, value);
			}

			list = _Definitions.DefApplication.GetTableItems();
			foreach (KeyValuePair<string, FentevoByteTableItem> kvp in list)
			{
				string value = string.Empty;
				switch (kvp.Key)
				{
					case "Model":
						connectedControllerModel = _Definitions.DefApplication.GetValueAsString(recv, kvp.Key);
						value = connectedControllerModel;
						// With no configured type, the connected model sets both the configured
						// and the connected descriptors. With a configured type but a connected
						// type still GUESS_TYPE, only the connected descriptor comes from the
						// model. A mismatch is logged here but not thrown; SetData throws on it.
						if (configuredControllerDescriptor.controllerType == ControllerType.NOT_CONFIGURED)
						{
							configuredControllerDescriptor = FentevoDevices.GetByControllerModel(connectedControllerModel, configuredControllerDescriptor);
							connectedControllerDescriptor = configuredControllerDescriptor;
							connectedControllerType = connectedControllerDescriptor.controllerType;
						}
						else if (connectedControllerType == ControllerType.GUESS_TYPE)
						{
							connectedControllerDescriptor = FentevoDevices.GetByControllerModel(connectedControllerModel, configuredControllerDescriptor);
							connectedControllerType = connectedControllerDescriptor.controllerType;
							if (configuredControllerDescriptor.controllerType != connectedControllerType)
							{
								Log(Message.ERROR, "Controller type not matching model: Connected model: " + connectedControllerModel + " Type :" + connectedControllerType + " Configured Type: " + controllerType, "GetApplicationSettings", DeviceId);
							}
						}
						break;
					case "Time":
						// The 4-byte packed time is decoded by UnpackTime and formatted in the
						// round-trip "o" form.
						byte[] packedTime = (byte[])_Definitions.DefApplication.GetValue(recv, "Time", 4);
						value = UnpackTime(packedTime).ToString("o");
						break;
					case "Version":
						byte major = (byte)_Definitions.DefApplication.GetValue(recv, "VersionMajor");
						byte minor = (byte)_Definitions.DefApplication.GetValue(recv, "VersionMinor");
						byte build = (byte)_Definitions.DefApplication.GetValue(recv, "BuildVersion");
                        // Built from the three version bytes and stored through
                        // SetConnectedControllerVersion. GetNewEvents checks
                        // connectedControllerVersion to see whether this block has been read, and
                        // SetData writes the names table only when the version is high enough.
                        SetConnectedControllerVersion(major, minor, build, "V7");
                        value = connectedControllerVersion.ToString(); 
						break;
                    case "MACAddress":
                        // MAC bytes become colon-separated hex pairs, so bytes 0x0A and 0x1B give
                        // "0A:1B".
                        value = BitConverter.ToString((byte[])_Definitions.DefApplication.GetValue(recv, "MACAddress")).Replace('-', ':');
                        break;
                    default:
						value = _Definitions.DefApplication.GetValueAsString(recv, kvp.Key);
						break;
				}
				r.Set(kvp.Key, value);
			}
		}

		public FentevoData GetApplicationSettings(bool protocolReader = false, byte protocolReaderAddress = 0)
		{
			FentevoData data = new FentevoData();
			GetApplicationSettings(data);
			return data;
		}

		/// <summary>
		/// Reads the V9 colour table and returns each colour as decimal text after Color2BGR swaps
		/// its first and third bytes. UpdateColorSettings applies the same swap before writing.
		/// </summary>
		public FentevoData GetColorSettings()
		{
			FentevoData data = new FentevoData();

			// retrieve settings
			byte[] recv = MemoryRead(FentevoV7Definitions.V9_ADDRESS_SETTINGS_COLORS,
										_Definitions.V9DefColors.GetRecordSize());

			data.Add("ColorsText", Color2BGR(Convert.ToInt32(_Definitions.V9DefColors.GetValue(recv, "ColorsText"))).ToString());
			data.Add("ColorsBackground", Color2BGR(Convert.ToInt32(_Definitions.V9DefColors.GetValue(recv, "ColorsBackground"))).ToString());
			data.Add("ColorsHighlight", Color2BGR(Convert.ToInt32(_Definitions.V9DefColors.GetValue(recv, "ColorsHighlight"))).ToString());
			data.Add("ColorsStatus", Color2BGR(Convert.ToInt32(_Definitions.V9DefColors.GetValue(recv, "ColorsStatus"))).ToString());
			data.Add("ColorsPassive", Color2BGR(Convert.ToInt32(_Definitions.V9DefColors.GetValue(recv, "ColorsPassive"))).ToString());

			return data;
		}

		/// <summary>
		/// Reads settings from the controller only when the cache is empty. After that, values come
		/// from Settings until an update method clears it. ignoreMissing is passed on to
		/// FentevoData.Get.
		/// </summary>
		public string GetSettingValue(string key, bool ignoreMissing)
		{
			if (Settings == null)
				GetSettings();

			if (Settings == null)
				throw new FentevoExceptionCommunication("Can not read controller settings");

			return Settings.Get(key, ignoreMissing);
		}
		public string GetSettingValue(string key)
		{
			return GetSettingValue(key, false);
		}
		#endregion // Retrieve controller settings

		#region Restore factory defaults
		/// <summary>
		/// When controllerType is V9-capable, the reset runs as a terminal function on reader 1 and
		/// nothing else happens here. Otherwise a zero-filled packet is written to the
		/// factory-defaults address: two bytes for the listed models and one byte for the rest.
		/// Reset follows and waits up to 30 s for the controller to answer.
		/// </summary>
		public void SetFactoryDefaults(bool protocolReader = false, byte protocolReaderAddress = 0)
		{
			byte[] packetKM = new byte[2];
			byte[] packetOthers = new byte[1];

			if (FentevoDevices.V7to9Controllers.Contains(controllerType))
			{
				ExecuteFunction(1, FentevoV7Definitions.FentevoTerminalFunctions.FUNCTION_SET_FACTORY_DEFAULTS);
			}
			else
			{
				// Model comes from the cached settings and is matched in upper case.
				switch (GetSettingValue("Model").ToUpper())
				{
					case "POP1":
					case "FOC1":
					case "REG7":
					case "POP7":
					case "MOB1":
					case "CMP0":
					case "REX7":
					case "BSX0":
						MemoryPacketWrite(FentevoV7Definitions.ADDRESS_FACTORY_DEFAULTS, packetKM, 5, 100);
						break;
					default:
						MemoryPacketWrite(FentevoV7Definitions.ADDRESS_FACTORY_DEFAULTS, packetOthers, 5, 100);
						break;
				}
				Reset();
			}
		}
		#endregion // Restore factory defaults

		#region Apply settings
		/// <summary>
		/// Reads the application block only while the connected type is still GUESS_TYPE. Once the
		/// Model field has set the type, the call sends nothing.
		/// </summary>
		private void GetConnectedControlelerType()
		{
			if (connectedControllerType == ControllerType.GUESS_TYPE)
			{
				GetApplicationSettings(false, 0);
			}
		}

		/// <summary>
		/// Rewrites the single address byte of the settings table in the layout that matches the
		/// connected type. _Address switches to the new value right after the write, because every
		/// later request, including the waits and Commit, has to reach the controller at its new
		/// address. Convert.ToByte throws OverflowException for addresses outside 0 to 255, before
		/// anything is written.
		/// </summary>
		public void ChangeControllerAddress(int newAddress, bool protocolReader = false, byte protocolReaderAddress = 0)
		{
			GetConnectedControlelerType();

            CheckControllerAddress(connectedControllerDescriptor, newAddress);

            // if controller supports V9 command set
            if (FentevoDevices.V7to9Controllers.Contains(connectedControllerType))
			{
				// get controller settings
				byte[] packedSettings = MemoryRead(FentevoV7Definitions.V9_ADDRESS_SETTINGS_ADDRESS, 1);
				// update settings with new address
				packedSettings[0] = Convert.ToByte(newAddress);

				// save settings
				MemoryWrite(FentevoV7Definitions.V9_ADDRESS_SETTINGS_ADDRESS, packedSettings);

				SetAddress(Convert.ToByte(newAddress));
                // commit doesn't exist on V9 but keeping this here for now as it produces the same results
                WaitForController(40000);
                Commit(false);

				// forced delay because old f/w uses eeprom sector erase, wait for busy flag
				System.Threading.Thread.Sleep(100);

				// here we could need an additional 15 sec to initialize fingerprint
				WaitForController(40000);
			}
			else
			{
				// get controller settings
				byte[] packedSettings = MemoryRead(FentevoV7Definitions.ADDRESS_SETTINGS_ADDRESS, 1);
				// update settings with new address
				packedSettings[0] = Convert.ToByte(newAddress);

				// save settings
				MemoryWrite(FentevoV7Definitions.ADDRESS_SETTINGS_ADDRESS, packedSettings);

				SetAddress(Convert.ToByte(newAddress));
				// On the V7 layout the new address is committed with Commit(true), the reset
				// variant of CarbonCopy.
				Commit(true);

				// forced delay because old f/w uses eeprom sector erase, wait for busy flag
				System.Threading.Thread.Sleep(1000);
			}
		}

		/// <summary>
		/// Languages outside 0 to 255 are ignored without an error. The byte goes to the V9 or the
		/// V7 settings address according to the connected type, and only the V7 path commits with
		/// reset.
		/// </summary>
		public void ChangeControllerLanguage(int language)
		{
			if (language >= 0 && language <= 255)
			{
				byte[] packedLanguage = { (byte)language };

				if (FentevoDevices.V7to9Controllers.Contains(connectedControllerType))
				{
					MemoryWrite(FentevoV7Definitions.V9_ADDRESS_SETTINGS_LANGUAGE, packedLanguage);
					Commit(false);
				}
				else
				{
					MemoryWrite(FentevoV7Definitions.ADDRESS_SETTINGS_LANGUAGE, packedLanguage);
					Commit(true);
				}
			}
		}

		/// <summary>
		/// Writes only on V9-capable controllers and only for rates defined in supportedBaudRates;
		/// anything else returns without an error. The rate goes out as the four bytes of an int,
		/// in BitConverter's machine byte order.
		/// </summary>
		public void ChangeControllerCommBaud(int baudRate)
		{
			// controller supports v9 command set (PRO3/40)
			if (FentevoDevices.V7to9Controllers.Contains(connectedControllerType) && Enum.IsDefined(typeof(supportedBaudRates), baudRate))
			{
				MemoryWrite(FentevoV7Definitions.V9_ADDRESS_SETTINGS_COMM_BAUD, BitConverter.GetBytes(baudRate));
				Commit(false);
			}
		}

		/// <summary>
		/// Accepts 0, 1 or 2 on V9-capable controllers, writes it as one byte and commits without
		/// reset. Other values or controllers are ignored.
		/// </summary>
		public void ChangeControllerCommParity(int parity)
		{
			int[] supportedParity = new int[] { 0, 1, 2 };

			// controller supports v9 command set (PRO3/40)	
			if (FentevoDevices.V7to9Controllers.Contains(connectedControllerType) && supportedParity.Any(b => b == parity))
			{
				MemoryWrite(FentevoV7Definitions.V9_ADDRESS_SETTINGS_COMM_PARITY, new[] { (byte)parity });
				Commit(false);
			}
		}

		/// <summary>
		/// Accepts 1 or 2 stop bits on V9-capable controllers and commits without reset. Other
		/// values or controllers are ignored.
		/// </summary>
		public void ChangeControllerCommStop(int stopBits)
		{
			int[] supportedStop = new int[] { 1, 2 };

			// controller supports v9 command set (PRO3/40)
			if (FentevoDevices.V7to9Controllers.Contains(connectedControllerType) && supportedStop.Any(b => b == stopBits))
			{
				MemoryWrite(FentevoV7Definitions.V9_ADDRESS_SETTINGS_COMM_STOP, new[] { (byte)stopBits });
				Commit(false);
			}
		}
        /// <summary>
        /// Makes sure the connected type is known and keeps the data in LastSetupSettings, which
        /// SetKeyTypes reads later. It then writes the data with the V9 or the V7 method, chosen by
        /// controllerType.
        /// </summary>
        public void UpdateSettings(FentevoData data, bool change3ProKeyOnCard)
        {
            Log(Message.DEBUG, "IN for " + DeviceName, "UpdateSettings", DeviceId, 3);
            if (connectedControllerType == ControllerType.GUESS_TYPE)
            {
                GetApplicationSettings(false, 0);
            }
            LastSetupSettings = data;
            if (FentevoDevices.V7to9Controllers.Contains(controllerType))
            {
                UpdateSettingsV9(data);
            }
            else
            {
                UpdateSettingsV7(data);
            }
        }

        /// <summary>
        /// Writes only when controllerType is V9-capable. Other controllers get no change and no
        /// error.
        /// </summary>
        public void UpdateBasicSettings(FentevoData data, bool protocolReader = false, byte protocolReaderAddress = 0)
        {
            if (connectedControllerType == ControllerType.GUESS_TYPE)
            {
                GetApplicationSettings(false, 0);
            }

            if (FentevoDevices.V7to9Controllers.Contains(controllerType))
            {
                UpdateBasicV9Settings(data);
            }
        }

        /// <summary>
        /// Read-modify-write of the colour table. The current table is read so that bytes outside
        /// the five colour items keep their values. The five colours are then byte-swapped through
        /// Color2BGR and the table is written back.
        /// </summary>
        public void UpdateColorSettings(FentevoData settings)
        {
            byte[] recv = MemoryRead(FentevoV7Definitions.V9_ADDRESS_SETTINGS_COLORS,
                                        _Definitions.V9DefColors.GetRecordSize());

            _Definitions.V9DefColors.SetValue(ref recv, "ColorsText", Color2BGR(Convert.ToInt32(settings.Get("ColorsText"))));
            _Definitions.V9DefColors.SetValue(ref recv, "ColorsBackground", Color2BGR(Convert.ToInt32(settings.Get("ColorsBackground"))));
            _Definitions.V9DefColors.SetValue(ref recv, "ColorsHighlight", Color2BGR(Convert.ToInt32(settings.Get("ColorsHighlight"))));
            _Definitions.V9DefColors.SetValue(ref recv, "ColorsStatus", Color2BGR(Convert.ToInt32(settings.Get("ColorsStatus"))));
            _Definitions.V9DefColors.SetValue(ref recv, "ColorsPassive", Color2BGR(Convert.ToInt32(settings.Get("ColorsPassive"))));

            // write
            MemoryWrite(FentevoV7Definitions.V9_ADDRESS_SETTINGS_COLORS, recv);

            Log(Message.INFO, "UpdateColorSettings completed!", "UpdateColorSettings", DeviceId);
        }

        /// <summary>
        /// Reads the V9 settings table, rebuilds it from defaults and the supplied data through the
        /// two helpers, and writes it back in one MemoryWrite. Items of the fixed table follow as
        /// single-item writes.
        /// </summary>
        public void UpdateSettingsV9(FentevoData data)
		{
			// retrieve settings
			byte[] recv = MemoryRead(FentevoV7Definitions.V9_ADDRESS_SETTINGS,
										_Definitions.V9DefSettings.GetRecordSize());

			// initialize masters
			List<Tuple<int, int>> masters = new List<Tuple<int, int>>();

            // reset settings table to default values
            SetV9SystemTableDefaults(ref _Definitions.V9DefSettings, ref recv);

			// translate settings and initialize masters
			PrepareV9Settings(ref _Definitions.V9DefSettings, data, ref recv, ref masters);

			// write
			MemoryWrite(FentevoV7Definitions.V9_ADDRESS_SETTINGS, recv);

			// additional content split into 3 different tables
			byte bb = 0;
			// Each fixed-table item is written only when its text parses into the target type. For
			// example, MinTouchLen "300" fails byte.TryParse and that item is left as it is on the
			// controller, while CardDataAddress accepts values up to 65535.
			if (byte.TryParse(data.Get("KeypadLevelOnReset", "0"), out bb))
				MemoryWriteSingleItem(SDKV9TableM.SDKV9F_SYSTEMSETUP, FentevoV9Definitions.OFFSET_SYSTEM_SETUP_FIXED, _DefinitionsV9.DefFixed.GetItem("KeypadLevelOnReset"), bb);
			bb = 0;
			if (byte.TryParse(data.Get("MinTouchLen", "50"), out bb))
				MemoryWriteSingleItem(SDKV9TableM.SDKV9F_SYSTEMSETUP, FentevoV9Definitions.OFFSET_SYSTEM_SETUP_FIXED, _DefinitionsV9.DefFixed.GetItem("MinTouchLen"), bb);
			bb = 0;
			ushort sb = 0;
			if (ushort.TryParse(data.Get("CardDataAddress", "512"), out sb))
				MemoryWriteSingleItem(SDKV9TableM.SDKV9F_SYSTEMSETUP, FentevoV9Definitions.OFFSET_SYSTEM_SETUP_FIXED, _DefinitionsV9.DefFixed.GetItem("CardDataAddress"), sb);
			bb = 0;
			if (byte.TryParse(data.Get("FTButtons", "0"), out bb))
				MemoryWriteSingleItem(SDKV9TableM.SDKV9F_SYSTEMSETUP, FentevoV9Definitions.OFFSET_SYSTEM_SETUP_FIXED, _DefinitionsV9.DefFixed.GetItem("FTButtons"), bb);
			bb = 0;
			if (byte.TryParse(data.Get("FTTextbox", "0"), out bb))
				MemoryWriteSingleItem(SDKV9TableM.SDKV9F_SYSTEMSETUP, FentevoV9Definitions.OFFSET_SYSTEM_SETUP_FIXED, _DefinitionsV9.DefFixed.GetItem("FTTextbox"), bb);
			bb = 0;
			if (byte.TryParse(data.Get("FingerSecurityLevel", "5"), out bb))
				MemoryWriteSingleItem(SDKV9TableM.SDKV9F_SYSTEMSETUP, FentevoV9Definitions.OFFSET_SYSTEM_SETUP_FIXED, _DefinitionsV9.DefFixed.GetItem("FingerSecurityLevel"), bb);
			if (byte.TryParse(data.Get("BacklightSensorThreshold", "150"), out bb))
				MemoryWriteSingleItem(SDKV9TableM.SDKV9F_SYSTEMSETUP, FentevoV9Definitions.OFFSET_SYSTEM_SETUP_FIXED, _DefinitionsV9.DefFixed.GetItem("BacklightSensorThreshold"), bb);
			if (byte.TryParse(data.Get("BacklightBrightnessDay", "100"), out bb))
				MemoryWriteSingleItem(SDKV9TableM.SDKV9F_SYSTEMSETUP, FentevoV9Definitions.OFFSET_SYSTEM_SETUP_FIXED, _DefinitionsV9.DefFixed.GetItem("BacklightBrightnessDay"), bb);
			if (byte.TryParse(data.Get("BacklightBrightnessNight", "10"), out bb))
				MemoryWriteSingleItem(SDKV9TableM.SDKV9F_SYSTEMSETUP, FentevoV9Definitions.OFFSET_SYSTEM_SETUP_FIXED, _DefinitionsV9.DefFixed.GetItem("BacklightBrightnessNight"), bb);

			Log(Message.DEBUG, "UpdateSettings V9 completed!", "UpdateSettingsV9", DeviceId);
            Settings = null; // change values are not stored yet
        }

		/// <summary>
		/// Reads the V7 settings table and overwrites a fixed baseline of values. It then applies
		/// every supplied key the table knows, converting the text, and handles Reader keys the
		/// table does not know. The whole table goes back in one MemoryWrite, and the Settings
		/// cache is cleared.
		/// </summary>
		public void UpdateSettingsV7(FentevoData data)
		{
			// retrieve settings
			byte[] recv = MemoryRead(FentevoV7Definitions.ADDRESS_SETTINGS, _Definitions.DefSettings.GetRecordSize());

			//# Initialize a valid setup     
			_Definitions.DefSettings.SetValue(ref recv, "Memory", "2");                   // physical device: ok
			_Definitions.DefSettings.SetValue(ref recv, "OutHEnabled", "0");              // physical device: ok
			_Definitions.DefSettings.SetValue(ref recv, "OutLEnabled", "15");             // physical device: ok

			//# Initialize Specific Settings
			_Definitions.DefSettings.SetValue(ref recv, "FlagsCTRBuzzer", UNICODE_DISABLED);                  // physical device: ok
			_Definitions.DefSettings.SetValue(ref recv, "FlagsFire", "0");
			_Definitions.DefSettings.SetValue(ref recv, "FlagsDoubleRead", UNICODE_DISABLED);
			_Definitions.DefSettings.SetValue(ref recv, "FlagsCurrentSensorOff", UNICODE_DISABLED);           // physical device: ok
			_Definitions.DefSettings.SetValue(ref recv, "FlagsNoLCDDisplay", UNICODE_DISABLED);
			_Definitions.DefSettings.SetValue(ref recv, "FlagsPCOpensDoor", "0");                              // physical device: ok
			_Definitions.DefSettings.SetValue(ref recv, "BCC7CryptByte", "0");
			_Definitions.DefSettings.SetValue(ref recv, "Baud", "17");
			_Definitions.DefSettings.SetValue(ref recv, "MobiLife", "0");
			_Definitions.DefSettings.SetValue(ref recv, "Events", "128");
			_Definitions.DefSettings.SetValue(ref recv, "MaxCard", "2176");                                    // physical device: ok
			_Definitions.DefSettings.SetValue(ref recv, "Licence", UNICODE_DISABLED);
			_Definitions.DefSettings.SetValue(ref recv, "AlarmInp", "0");
			_Definitions.DefSettings.SetValue(ref recv, "InpHEnabled", UNICODE_DISABLED);
			_Definitions.DefSettings.SetValue(ref recv, "InpLEnabled", UNICODE_DISABLED);
			_Definitions.DefSettings.SetValue(ref recv, "SummerDLS", "3");
			_Definitions.DefSettings.SetValue(ref recv, "AttumDLS", "11");
			_Definitions.DefSettings.SetValue(ref recv, "ComDelay", "2");
			_Definitions.DefSettings.SetValue(ref recv, "DxbBaud", UNICODE_DISABLED);
			_Definitions.DefSettings.SetValue(ref recv, "FirstLife", "21930");
			_Definitions.DefSettings.SetValue(ref recv, "EvnRecLevel", "0");
			_Definitions.DefSettings.SetValue(ref recv, "RdrStopFor", UNICODE_DISABLED);
			_Definitions.DefSettings.SetValue(ref recv, "CntVal", "0");
			_Definitions.DefSettings.SetValue(ref recv, "LEqMacro", "0");
			_Definitions.DefSettings.SetValue(ref recv, "StartMacro", "0");
			_Definitions.DefSettings.SetValue(ref recv, "GtMacro", "0");
			_Definitions.DefSettings.SetValue(ref recv, "ControllerLang", "0");
			_Definitions.DefSettings.SetValue(ref recv, "RTCCalibrationDirection", 255);
			_Definitions.DefSettings.SetValue(ref recv, "RTCCalibrationDiff", 65535);

			// Baseline for reader slots 1 to 10. Only keys present in data replace these values
			// later.
			for (int i = 1; i <= 10; i++)
			{
				_Definitions.DefSettings.SetValue(ref recv, "Reader" + i + "Invert", UNICODE_DISABLED);         // physical device: ok
				_Definitions.DefSettings.SetValue(ref recv, "Reader" + i + "KeyFunctions", "0");
				_Definitions.DefSettings.SetValue(ref recv, "Reader" + i + "CounterMode", "0");
				_Definitions.DefSettings.SetValue(ref recv, "Reader" + i + "Output", "0");
				_Definitions.DefSettings.SetValue(ref recv, "Reader" + i + "UnblockSource", "0");
			}

			//# keep old clock compensation settings if they exist in the standard settings table
			string RTCCalibrationDirection;
			string RTCCalibrationDiff;
			// The calibration keys come as a pair: when RTCCalibrationDirection is present,
			// RTCCalibrationDiff is read as well.
			if (data.ContainsKey("RTCCalibrationDirection"))
			{
				RTCCalibrationDirection = data.Get("RTCCalibrationDirection");
				RTCCalibrationDiff = data.Get("RTCCalibrationDiff");
			}
			else
			{
				RTCCalibrationDirection = FentevoV7Definitions.SETTINGS_CONTROLLER_RTC_ACCURATE;
				RTCCalibrationDiff = "0";
			}

			// With a non-accurate direction and a non-zero diff, the written value is 86400 /
			// diff, so diff 4 gives 21600. With diff 1 the result, 86400, exceeds 65535 and the
			// direction value is raised by one. A diff of "0" switches the direction to accurate
			// and writes 0, while a direction that was accurate on input writes 65535.
			int dayseconds = (24 * 60 * 60);
			int offsetseconds = 65535;
			if (RTCCalibrationDirection != FentevoV7Definitions.SETTINGS_CONTROLLER_RTC_ACCURATE)
			{
				offsetseconds = 0;
				if (RTCCalibrationDiff != "0")
				{
					offsetseconds = dayseconds / Convert.ToInt32(RTCCalibrationDiff);
					if (Convert.ToInt32(offsetseconds) > 65535)
					{
						RTCCalibrationDirection = Convert.ToString(Convert.ToInt16(RTCCalibrationDirection) + 1);
					}
				}
				else
					RTCCalibrationDirection = FentevoV7Definitions.SETTINGS_CONTROLLER_RTC_ACCURATE;
			}

			// Only keys that exist in the V7 settings table are written in this branch. The value
			// text is normalised first: "false" and "" become "0", and "true" becomes "255".
			foreach (KeyValuePair<string, string> kvp in data)
			{
				if (_Definitions.DefSettings.ContainsKey(kvp.Key))
				{
					Console.WriteLine("Update settings - " + kvp.Key + " = " + kvp.Value);
					string value = kvp.Value;
					if (value == "false")
						value = "0";
					if (value == "true")
						value = UNICODE_DISABLED;
					if (value == "")
						value = "0";

					// Keys starting with Time, in any case, except TimeExitTime, hold seconds with
					// a dot decimal and are stored times 20. "2.5" becomes 50, and "abc" or "-1"
					// becomes 0 because AllowDecimalPoint accepts no sign.
					Match m = Regex.Match(kvp.Key, @"^Time", RegexOptions.IgnoreCase);
					if ((m.Success) && (kvp.Key != "TimeExitTime"))
					{
						double secs;
						if (double.TryParse(value, System.Globalization.NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out secs))
						{
							ushort timeval = (ushort)(secs * 20);
							value = timeval.ToString();
						}
						else
						{
							value = "0";
						}
					}
					if (kvp.Key == "PathGlobalAPB")
						value = "0";
					// The calibration keys take the values computed above instead of the raw
					// input.
					if (kvp.Key == "RTCCalibrationDirection")
						value = RTCCalibrationDirection;
					if (kvp.Key == "RTCCalibrationDiff")
						value = offsetseconds.ToString();

					// Because "true" was already turned into "255", EnableUnicode "true" is
					// written as 254 and every other value as 255.
					if (kvp.Key == "EnableUnicode")
					{
						if (value == UNICODE_DISABLED)
						{
							value = UNICODE_ENABLED;
						}
						else
						{
							value = UNICODE_DISABLED;
						}
					}
					_Definitions.DefSettings.SetValue(ref recv, kvp.Key, value);
				}
				else
				{
					// NegateExternal1 and 2 are not written as fields of their own; the
					// unblock-source cases read them instead.
					if ((kvp.Key == "NegateExternal1") || (kvp.Key == "NegateExternal2"))
					{
						continue;
					}
					else
					{
						// Unknown keys of the form Reader<n><rest> are handled here unless
						// controllerType equals the REX7 identifier or n exceeds 10. The digits
						// must be present: for a key with none after Reader, Convert.ToInt32
						// throws FormatException on the empty group.
						Match m = Regex.Match(kvp.Key, @"^Reader([0-9]*)(.*)$", RegexOptions.IgnoreCase);
						if (m.Success)
						{
							if (controllerType == FentevoIdentifier.SETTINGS_CONTROLLER_MODEL_REX7)
								continue;

							int readerId = Convert.ToInt32(m.Groups[1].Value);

							if (readerId > 10)
								continue;

							string settingString = "Reader" + m.Groups[1].Value;
							string subSetting = m.Groups[2].Value;

							switch (subSetting)
							{
								case "Type":
									ReaderType readerType = ReaderType.Fentevo;
									// Enum.IsDefined with text matches exact member names only. A
									// differently cased name, or a number, keeps the default
									// Fentevo type, even though Enum.Parse would ignore case.
									if (Enum.IsDefined(typeof(ReaderType), kvp.Value))
										readerType = (ReaderType)Enum.Parse(typeof(ReaderType), kvp.Value, true);

									// Each reader type sets the CardType, Parameter and Tag fields
									// of that reader slot. Relay and Lockart leave them as read,
									// and types not listed set only CardType 6.
									switch (readerType)
									{
										case ReaderType.R1D:
										case ReaderType.Direct:
											_Definitions.DefSettings.SetValue(ref recv, settingString + "CardType", "7");
											_Definitions.DefSettings.SetValue(ref recv, settingString + "Parameter", "0");
											_Definitions.DefSettings.SetValue(ref recv, settingString + "Tag", "0");
											break;
										case ReaderType.Keyboard:
											_Definitions.DefSettings.SetValue(ref recv, settingString + "CardType", "7");
											_Definitions.DefSettings.SetValue(ref recv, settingString + "Parameter", "1");
											_Definitions.DefSettings.SetValue(ref recv, settingString + "Tag", "0");
											break;
										case ReaderType.Fentevo:
										case ReaderType.FS_300:
										case ReaderType.RexF_reader:
										case ReaderType.PopulusF_reader:
											// The Invert value is read from data, and "true"
											// selects tag 99 instead of 26.
											string invert = data.Get(settingString + "Invert", true);
											if (string.IsNullOrEmpty(invert))
												invert = "false";
											string invertOption = "26";
											if (invert == "true")
											{
												invertOption = "99";
											}
											_Definitions.DefSettings.SetValue(ref recv, settingString + "CardType", "6");
											_Definitions.DefSettings.SetValue(ref recv, settingString + "Parameter", "0");
											_Definitions.DefSettings.SetValue(ref recv, settingString + "Tag", invertOption);
											break;
										case ReaderType.Direct_C4:
											_Definitions.DefSettings.SetValue(ref recv, settingString + "CardType", "4");
											_Definitions.DefSettings.SetValue(ref recv, settingString + "Parameter", "0");
											_Definitions.DefSettings.SetValue(ref recv, settingString + "Tag", "0");
											break;
										case ReaderType.Protocol:
											_Definitions.DefSettings.SetValue(ref recv, settingString + "CardType", "9");
											_Definitions.DefSettings.SetValue(ref recv, settingString + "Parameter", "0");
											_Definitions.DefSettings.SetValue(ref recv, settingString + "Tag", "0");
											break;
										case ReaderType.Hid:
											_Definitions.DefSettings.SetValue(ref recv, settingString + "CardType", "13");
											_Definitions.DefSettings.SetValue(ref recv, settingString + "Parameter", "0");
											_Definitions.DefSettings.SetValue(ref recv, settingString + "Tag", "0");
											break;
										case ReaderType.Relay:
										case ReaderType.Lockart:
											break;

										default:
											_Definitions.DefSettings.SetValue(ref recv, settingString + "CardType", "6");
											break;
									}
									break;

								// When true, input 1 is disabled and Door1NegSwitch is set to 255
								// or 0 according to NegateExternal1.
								case "UnblockSourceI2":
									if (kvp.Value == "true")
									{
										_Definitions.DefSettings.SetValue(ref recv, "Input1Enabled", 0);
										_Definitions.DefSettings.SetValue(ref recv, "Door1NegSwitch", data.Get("NegateExternal1", true) == "true" ? 255 : 0);
									}
									break;

								default:
									break;
							}
						}
					}
				}
			}

			// A second pass handles the unblock sources for inputs 2 and 3. It runs after the
			// first pass has finished, so its writes come last and replace earlier values of the
			// same fields.
			foreach (KeyValuePair<string, string> kvp in data)
			{
				if (_Definitions.DefSettings.ContainsKey(kvp.Key))
				{
					continue;
				}
				else
				{
					Match m = Regex.Match(kvp.Key, @"^Reader([0-9]*)(.*)$", RegexOptions.IgnoreCase);
					if (m.Success)
					{
						if (controllerType == FentevoIdentifier.SETTINGS_CONTROLLER_MODEL_REX7)
							continue;

						int readerId = Convert.ToInt32(m.Groups[1].Value);

						if (readerId > 10)
							continue;

						string settingString = "Reader" + m.Groups[1].Value;
						string subSetting = m.Groups[2].Value;

						switch (subSetting)
						{
							case "UnblockSourceI2":
								if (kvp.Value == "true")
								{
									_Definitions.DefSettings.SetValue(ref recv, "Input2Enabled", 0);
									_Definitions.DefSettings.SetValue(ref recv, "Door2NegSensor", data.Get("NegateExternal1", true) == "true" ? 255 : 0);
								}
								break;
							case "UnblockSourceI3":
								if (kvp.Value == "true")
								{
									_Definitions.DefSettings.SetValue(ref recv, "Input3Enabled", 0);
									_Definitions.DefSettings.SetValue(ref recv, "Door2NegSwitch", data.Get("NegateExternal2", true) == "true" ? 255 : 0);
								}
								break;
							default:
								break;
						}
					}
				}
			}

			MemoryWrite(FentevoV7Definitions.ADDRESS_SETTINGS, recv);
			Log(Message.INFO, "UpdateSettings completed!", "UpdateSettings", DeviceId);
            Settings = null;
        }

        /// <summary>
        /// Text wrapper around the int overload. The input must be an integer string, or
        /// Convert.ToInt32 throws.
        /// </summary>
        public string ConvertToFentevoTime(string v)
		{
			int newlt = Convert.ToInt32(v);
			newlt = ConvertToFentevoTime(newlt);
			return newlt.ToString();
		}

		/// <summary>
		/// Divides by 100 when controllerType is V9-capable and by 50 otherwise, truncating. 1000
		/// gives 10 or 20, and 149 gives 1 or 2.
		/// </summary>
		public int ConvertToFentevoTime(int time)
		{
            return FentevoDevices.V7to9Controllers.Contains(controllerType) ? time / 100 : time / 50;
		}
		#endregion // Apply settings

		#region Data and holidays
		/// <summary>
		/// Rebuilds the users, structures, time intervals, names and holidays tables from the given
		/// lists. Every buffer is built in memory first; StructureOptimizer groups each user's
		/// reader, interval and function entries into group ids. The controller tables are then
		/// cleared and written in a fixed order, with WaitForController between steps. The
		/// connected type must match the configured type, or the method throws before anything is
		/// written.
		/// </summary>
		public void SetData(List<PelmeRiaUser> users, Dictionary<Tuple<int, int, int, int, int>, PelmeRiaTimeInterval> intervals,
			List<PelmeRiaAutomaticFunction> automaticFunctions, List<PelmeRiaHoliday> holidays,
			List<PelmeRiaOfflineCommand> offlineCommands, bool reset, OperationProgress.OnProgress callbackOnOperationProgress = null, bool sendTables = true)
		{
			Log(Message.DEBUG, "IN for " + DeviceName, "SetData", DeviceId, 3);
            // Users are sorted by the low 24 bits of their card number, the same bits that are
            // packed into the user record. Users with empty card IDs sort first and are skipped
            // below.
            users.Sort(CompareUsersByCard);

            int intervalsCount = 0;

            FentevoData controllerSettings = GetSettings();

            if (configuredControllerDescriptor.controllerType != connectedControllerType)
            {
                Log(Message.ERROR, "SetData failed, configured controller type not matching model: Connected model: " + connectedControllerModel + " Type :" + connectedControllerType + " Configured Type: " + controllerType + " configured address = " + _Address, "SetData", DeviceId);
                throw new Exception("SetData failed, configured controller type (" + controllerType + ") does not match connected controller type (" + connectedControllerType + ").");
            }
            
            // The user record length comes from the controller's CardLng and sizes both DefUser
            // and the per-user copy below. Convert.ToByte throws for values above 255.
            UserLength = Convert.ToByte(controllerSettings.Get("CardLng"));
            byte[] user = new byte[255];
            _Definitions.DefUser.SetRecordSize(UserLength);

            Log(Message.INFO, "Got card length: " + UserLength, "SetData", DeviceId);
            //set structures
            byte[] cardBinary = new byte[3];
            StructureOptimizer optimizer = new StructureOptimizer();

			List<Structure> structures = new List<Structure>();

            int offset = 0;

            // Anti-passback directions are kept when PathAfterReader or PathAfterDoorSwitch is
            // non-zero, except on a reset with PathResetClear non-zero. Each user's current
            // direction is read from the controller before the tables are cleared and written back
            // into the InOut field. A failed read is logged, and the user keeps the
            // AntiPassBackStatus it had.
            bool antiPassBack = GetSettingValue("PathAfterReader", true) != "0" || GetSettingValue("PathAfterDoorSwitch", true) != "0";
            if (antiPassBack && reset && GetSettingValue("PathResetClear", true) != "0")
                antiPassBack = false;

            if (antiPassBack)
            {
                Log(Message.INFO, "Anti pass back support is on.");
                foreach (PelmeRiaUser u in users)
                {
                    try
                    {
                        u.AntiPassBackStatus = GetAntiPassBackDirection(u.CardID);
                        Log(Message.INFO, "Got direction for " + u.CardID + ": " + u.AntiPassBackStatus);
                    }
                    catch (Exception)
                    {
                        Log(Message.ERROR, "Could not read card " + u.CardID + " anti pass back status.");
                    }
                }
            }

            // Buffers are sized only for users with a card number. Users with a null or empty card
            // are skipped in both loops, so the offsets match.
            int cardsToSend = 0;
            foreach (PelmeRiaUser u in users)
            {
                if (u.CardID == null || u.CardID == "")
                {
                    continue;
                }
                cardsToSend++;
            }
            
            // Users are written in one transfer of UserLength bytes per user, so 50 users of 16
            // bytes take 800 bytes.
            byte[] buffer = new byte[_Definitions.DefUser.GetRecordSize() * cardsToSend]; // allocate buffer for all cards if sending in 1 big transfer
            byte[] nameBuffer = new byte[_Definitions.V9DefNames.GetRecordSize() * cardsToSend]; // allocate buffer for all cards if sending in 1 big transfer
            _Definitions.V9DefNames.FirstRecord();

            byte[] nameshort = new byte[_Definitions.DefUser.GetItem("Name").GetLength()];
            byte[] namelong = new byte[_Definitions.V9DefNames.GetItem("NameData").GetLength()];

            // Collects the group ids used by at least one user. It decides below whether the
            // structures of the automatic-function group are kept as user structures.
            HashSet<byte> groupIds = new HashSet<byte>();

            foreach (PelmeRiaUser u in users)
			{
                user = new byte[255];
                if (u.CardID == null || u.CardID == "")
                {
                    continue;
                }

                optimizer.NewUser();
                foreach (PelmeRiaUserTimeInterval t in u.Intervals.Where(i => !i.DoNotSend))
                {
                    // A macro number replaces the function with 64 + macro, so macro 3 becomes
                    // function 67. The same applies to the alternative and interval functions.
                    if (t.Macro > 0)
                        t.Function = 64 + t.Macro;
                    if (t.AlternativeMacro > 0)
                        t.AlternativeFunction = 64 + t.AlternativeMacro;
                    if (t.IntervalMacro > 0)
                        t.IntervalFunction = 64 + t.IntervalMacro;
                    optimizer.Add(t.Reader, t.TimeInterval, t.Function, t.AlternativeFunction, t.IntervalFunction, t.OutputsOverride);
                }

                // The group id for the entries added since NewUser goes into this user's record.
                byte group = (byte)optimizer.GetUserGroupId();
                groupIds.Add(group);

                if (u.Intervals.Count > intervalsCount)
                    intervalsCount = u.Intervals.Count;

                // Only the low 24 bits of the card number are kept, most significant byte first:
                // 1234567 (0x12D687) gives 0x12, 0xD6, 0x87. Higher bits are dropped, and
                // Convert.ToUInt64 throws on non-numeric IDs.
                ulong card = Convert.ToUInt64(u.CardID);

				cardBinary[0] = (byte)((card >> 16) & 0xFF);
				cardBinary[1] = (byte)((card >> 8) & 0xFF);
				cardBinary[2] = (byte)(card & 0xFF);

				_Definitions.DefUser.SetValue(ref user, "Card", cardBinary);
				_Definitions.DefUser.SetValue(ref user, "Group", group);
				_Definitions.DefUser.SetValue(ref user, "Status", 0);
                _Definitions.DefUser.SetValue(ref user, "LinkCode", (byte)u.LinkCode);
                _Definitions.DefUser.SetValue(ref user, "KeypadCard", u.Keypad ? 0xFF : 0);
                _Definitions.DefUser.SetValue(ref user, "Master", u.Master ? 0xFF : 0);
                _Definitions.DefUser.SetValue(ref user, "Lost", u.LostCard ? 0xFF : 0);
                _Definitions.DefUser.SetValue(ref user, "Counter", 0);
				_Definitions.DefUser.SetValue(ref user, "InOut", u.AntiPassBackStatus);
				_Definitions.DefUser.SetValue(ref user, "ValidTillByte0", 0);
				_Definitions.DefUser.SetValue(ref user, "ValidTillByte1", 0);

                if (u.KeyManagerKeyTag)
                {
                    _Definitions.DefUser.SetValue(ref user, "RollCounter", 16);
                }
                if (u.ValidTill.Year > 1)
                {
    				// Year modulo 100 goes into bits 9-15, the month into bits 5-8 and the day
    				// into bits 0-4, stored low byte first. Year value 7, month 2, day 9 give 3584
    				// + 64 + 9 = 3657 = 0x0E49, so ValidTillByte0 is 0x49 and ValidTillByte1 is
    				// 0x0E. A ValidTill in year 1, as with default(DateTime), leaves both bytes 0
    				// and date validation unset.
    				ushort validTill = (ushort)(((((ushort)u.ValidTill.Year) % 100) << 9) + (u.ValidTill.Month << 5) + u.ValidTill.Day);

                    _Definitions.DefUser.SetValue(ref user, "ValidTillByte0", (byte)(validTill & 0xFF));
                    _Definitions.DefUser.SetValue(ref user, "ValidTillByte1", (byte)((validTill >> 8) & 0xFF));
                    _Definitions.DefUser.SetValue(ref user, "DateValidation", 0xFF);
                }

				// The PIN is an integer split into three bytes with the high byte in PINByte2, so
				// a PIN of 1000 gives 0, 0x03, 0xE8.
				if (u.PIN != null && u.PIN != "")
				{
					int pin = Convert.ToInt32(u.PIN);
					_Definitions.DefUser.SetValue(ref user, "PINByte2", (byte)((pin >> 16) & 0xFF));
					_Definitions.DefUser.SetValue(ref user, "PINByte1", (byte)((pin >> 8) & 0xFF));
					_Definitions.DefUser.SetValue(ref user, "PINByte0", (byte)(pin & 0xFF));
				}

				// Options named like DefUser items are written last, so they override the values
				// set above.
				foreach (KeyValuePair<string, string> op in u.Options)
				{
					if (_Definitions.DefUser.ContainsKey(op.Key))
					{
						_Definitions.DefUser.SetValue(ref user, op.Key, op.Value);
					}
				}

                // clear
                for (int i = 0; i < namelong.Length; i++) namelong[i] = 0; 
                // Each user also gets one record in the V9 names table, packed by
                // PackUserNameUnicode. The field is first written with zeros, then with the packed
                // name, and the cursor moves to the next record.
                _Definitions.V9DefNames.SetValue(ref nameBuffer, "NameData", namelong);
                // pack
                namelong = PackUserNameUnicode(u.Name);
                _Definitions.V9DefNames.SetValue(ref nameBuffer, "NameData", namelong);
                _Definitions.V9DefNames.NextRecord();

                // short name only if the user record has room for it
				if (UserLength > 10 + nameshort.Length)
				{
                    // clear
                    for (int i = 0; i < nameshort.Length; i++) nameshort[i] = 0; 
                    //pack
                    nameshort = PackUserName(u.Name);
					// PackUserName yields at most 13 bytes, 20 characters of 5 bits padded to 104
					// bits. The resize pads shorter results with zeros to 13 bytes.
					Array.Resize(ref nameshort, 13);
					_Definitions.DefUser.SetValue(ref user, "Name", nameshort);
				}

				Log(Message.INFO, "Set user: " + u.ToString() + ", Group: " + group, "SetData", DeviceId);
                // Only the first UserLength bytes of the 255-byte scratch record are copied into
                // the shared buffer.
                for (int k = 0; k < UserLength; k++)
                    buffer[offset + k] = user[k];

                offset += UserLength;
            }

			// A fresh optimizer entry collects all automatic-function intervals as one
			// pseudo-user, and that entry's group id becomes afGroupId.
			optimizer.NewUser();

			if (automaticFunctions != null)
			{
				foreach (PelmeRiaAutomaticFunction f in automaticFunctions)
				{
					foreach (Tuple<int, int, int, int, int> t in f.Intervals)
					{
						optimizer.Add(f.Reader, t.Item1, t.Item2, t.Item3, t.Item4, t.Item5);
					}
				}
			}
			byte afGroupId = (byte)optimizer.GetUserGroupId();
            // If a real user shares that group id, its structures stay in the list. Otherwise they
            // are removed below, and the automatic functions are written separately as group 0.
            bool afGroupAdd = groupIds.Contains(afGroupId);

			structures = optimizer.GetAllStructures();
			Log(Message.INFO, "Got " + structures.Count + " structures!");
			Log(Message.INFO, "Got " + optimizer.Groups.Count + " groups!");
			// intervalsCount becomes the largest interval list of any structure, raised further if
			// an automatic function has more intervals. It fixes the structure record width and
			// the TimeRecLng value.
			intervalsCount = optimizer.GetMaxIntervals();

            if (automaticFunctions != null)
            {
                foreach (PelmeRiaAutomaticFunction f in automaticFunctions)
                {
                    if (f.Intervals.Count > intervalsCount)
                        intervalsCount = f.Intervals.Count;
                }
            }

            List<PelmeRiaTimeInterval> cinteval = new List<PelmeRiaTimeInterval>();

            foreach (Structure s in structures)
            {
                List<Tuple<int, int, int, int, int>> rminteval = new List<Tuple<int, int, int, int, int>>();

                foreach (Tuple<int, int, int, int, int> intervalId in s.IntervalIds)
                {
                    PelmeRiaTimeInterval interval;

                    if (intervals.TryGetValue(intervalId, out interval))
                    {
                        PelmeRiaTimeInterval clone = interval.Clone();
                        // When an interval's own function equals both functions of the structure
                        // and no automatic function uses that interval, the copy gets interval
                        // function 0 and the fourth item of its key is cleared to match. Other
                        // intervals keep their keys as they are.
                        if (interval.IntervalFunction == s.Function
                            && interval.IntervalFunction == s.AlternativeFunction
                            && (automaticFunctions == null || !automaticFunctions.Any(f => f.Intervals.Contains(intervalId))))
                        {
                            clone.IntervalFunction = 0;
                            rminteval.Add(new Tuple<int, int, int, int, int>(intervalId.Item1, intervalId.Item2, intervalId.Item3, 0, intervalId.Item5));
                        }
                        else
                        {
                            rminteval.Add(intervalId);
                        }

                        cinteval.Add(clone);
                    }
                }
                s.IntervalIds = rminteval.Distinct().ToList();
            }
            // Intervals marked DoNotSend are dropped. Entries with the same Id and OutputsOverride
            // are reduced to the first one, ordered by Id and then by OutputsOverride.
            cinteval = cinteval.Where(i => !i.DoNotSend).OrderBy(i => i.Id).ThenBy(i => i.OutputsOverride).GroupBy(i => Tuple.Create(i.Id, i.OutputsOverride)).Select(g => g.First()).ToList();

            // Controller interval numbers start at 1 in that order. Structures refer to them by
            // the pair (key Item1, key Item5), so those items must equal the interval's Id and
            // OutputsOverride, or the lookup throws KeyNotFoundException.
            Dictionary<Tuple<int, int>, int> indexes = new Dictionary<Tuple<int, int>, int>();
            int index = 1;
            foreach (PelmeRiaTimeInterval f in cinteval)
            {
                indexes.Add(Tuple.Create(f.Id, f.OutputsOverride), index);
                index++;
            }

            structures = structures.FindAll(s => afGroupAdd || s.Group != afGroupId);

            // Each structure record has 6 fixed bytes plus one byte per interval slot, so 4
            // intervals give 10 bytes. One extra record is reserved for each automatic function.
            int strWidth = 6 + intervalsCount;
            int strCount = structures.Count;
            if (automaticFunctions != null)
                strCount += automaticFunctions.Count;

            byte[] buffer2 = new byte[strWidth * strCount]; // allocate buffer for all structures, we are going to send it in 1 big transfer
            
            byte[] tintervals = new byte[intervalsCount];
            _Definitions.DefStructure.SetRecordSize(strWidth);
            _Definitions.DefStructure.FirstRecord();
            foreach (Structure s in structures.OrderBy(s => s.Group).ThenBy(s => s.ReaderFrom).ThenBy(s => s.ReaderTo).ThenBy(s => s.Function).ThenBy(s => s.AlternativeFunction))
            {
                // Sets the PLC byte. On Pro5, structures on readers 1-4 take the IO-module type
                // when PLCMode is "2" and the key-manager type for any other value. On
                // PoS_Controller, structures on readers 1-4 take the IO-module type. Everything
                // else stays normal.
                byte plcNumberForPLCMode = STRUCT_TYPE_NORMAL;
                switch(controllerType) {

                        case ControllerType.Pro5:

                        if (s.ReaderFrom <= 4 && s.ReaderTo <= 4) // PLC number: 0 normal, 1 key manager, 2 IO module
                        {
                            switch (controllerSettings.Get("PLCMode", true))
                            {
                                case "2":
                                    plcNumberForPLCMode = STRUCT_TYPE_IO_MODULE;
                                    break;
                                case "1":
                                default:
                                    plcNumberForPLCMode = STRUCT_TYPE_KEY_MANAGER;
                                    break;
                            }
                        }

                            break;

                        case ControllerType.PoS_Controller:
                            if (s.ReaderFrom <= 4 && s.ReaderTo <= 4)
                            {
                                plcNumberForPLCMode = STRUCT_TYPE_IO_MODULE;
                            }
                            break;
                    }

                _Definitions.DefStructure.SetValue(ref buffer2, "GroupL", s.Group);         // low byte
                _Definitions.DefStructure.SetValue(ref buffer2, "GroupH", 0);               // high
                _Definitions.DefStructure.SetValue(ref buffer2, "ReaderL", s.ReaderFrom);   // low
                _Definitions.DefStructure.SetValue(ref buffer2, "ReaderH", s.ReaderTo);     // high
                _Definitions.DefStructure.SetValue(ref buffer2, "PLC", plcNumberForPLCMode); // update eachtime to correspond to current settings on controller
                _Definitions.DefStructure.SetValue(ref buffer2, "Function", s.Function);

                for (int i = 0; i < intervalsCount; i++)
                    tintervals[i] = 0;
                int it = 0;
                // Each distinct (Id, OutputsOverride) pair fills the next slot with its controller
                // number; unused slots stay 0.
                foreach (Tuple<int, int> f in s.IntervalIds.Select(i => Tuple.Create(i.Item1, i.Item5)).Distinct())
                {
                    tintervals[it] = (byte)indexes[f];
                    it++;
                }
                _Definitions.DefStructure.SetValue(ref buffer2, "Intervals", tintervals);
                _Definitions.DefStructure.NextRecord();
                Log(Message.INFO, "Structure: " + s.ToString());
            }
            if (automaticFunctions != null)
            {
                // Automatic functions are written with group 0 and ordered so that those with
                // reader 0 come last. Reader 0 is stored as reader 1.
                foreach (PelmeRiaAutomaticFunction af in automaticFunctions.OrderBy(f => f.Reader == 0).ThenBy(f => f.Reader).ThenBy(f => f.Function))
                {
                    int rFrom = af.Reader;
                    int rTo = af.Reader;
                    if (af.Reader == 0)
                    {
                        rFrom = 1;
                        rTo = 1;
                    }

                    // structure software
                    _Definitions.DefStructure.SetValue(ref buffer2, "GroupL", 0);         // low byte
                    _Definitions.DefStructure.SetValue(ref buffer2, "GroupH", 0);         // high
                    _Definitions.DefStructure.SetValue(ref buffer2, "ReaderL", rFrom);    // low
                    _Definitions.DefStructure.SetValue(ref buffer2, "ReaderH", rTo);      // high
                    _Definitions.DefStructure.SetValue(ref buffer2, "PLC", 0);            // no special operation
                    _Definitions.DefStructure.SetValue(ref buffer2, "Function", (byte)af.Function);

                    for (int i = 0; i < intervalsCount; i++) tintervals[i] = 0;

                    List<Tuple<int, int>> tint = af.Intervals.Select(i => Tuple.Create(i.Item1, i.Item5)).Distinct().ToList();
                    for (int i = 0; i < tint.Count; i++) tintervals[i] = (byte)indexes[tint[i]];

                    _Definitions.DefStructure.SetValue(ref buffer2, "Intervals", tintervals);
                    _Definitions.DefStructure.NextRecord();
                }
            }

            //Init master byte 0xFE
            byte[] mbuff = PrepareMaster();

            // clear tables
            int maxWait = 10000;
            // Write order: set the clock, clear users, set the interval count, clear structures
            // and holidays. Then write structures, users, names, intervals, holidays and masters,
            // each where it applies and each after WaitForController, which throws if the
            // controller stays silent for 10 s.
            WaitForController(maxWait);
            SetTime(DateTime.Now);
            WaitForController(maxWait);

            ClearTable(FentevoV7Definitions.TABLE_USERS);
            Log(Message.INFO, "Table Users cleared", "SetData", DeviceId);

            if (FentevoDevices.V7to9Controllers.Contains(controllerType))
            {
                // On a V9-capable controllerType an extra 1 s pause follows the clearing of the
                // users table.
                System.Threading.Thread.Sleep(1000);
            }
            WaitForController(maxWait);
            // The count written here is the same value that fixed strWidth above.
            SetMaxIntervals(intervalsCount);
            Log(Message.INFO, "Max intervals set to " + intervalsCount, "SetData", DeviceId);
            WaitForController(maxWait);

            ClearTable(FentevoV7Definitions.TABLE_STRUCTURES);
            Log(Message.INFO, "Table Structures cleared", "SetData", DeviceId);
            WaitForController(maxWait);

            ClearTable(FentevoV7Definitions.TABLE_HOLIDAYS);
            Log(Message.INFO, "Table Holidays cleared", "SetData", DeviceId);
            WaitForController(maxWait);
            Log(Message.INFO, "Tables cleared.", "SetData", DeviceId);

            //write structures
            MemoryWrite(FentevoV7Definitions.ADDRESS_STRUCTURES, buffer2, strWidth);
            Log(Message.INFO, "Structures written.", "SetData", DeviceId);

            // write users
            WaitForController(maxWait);
            // MemoryWrite rounds packets down to multiples of UserLength, so no user record is
            // split across two packets.
            MemoryWrite(FentevoV7Definitions.ADDRESS_USERS, buffer, UserLength);
            Log(Message.INFO, "Users written.", "SetData", DeviceId);

            if (this.connectedControllerVersion >= 90311)
            {
                // for f/w >=9.3.11, write names
                WaitForController(maxWait);
                MemoryWrite(FentevoV7Definitions.V9_ADDRESS_NAMES, nameBuffer, _Definitions.V9DefNames.GetRecordSize());
                Log(Message.INFO, "Names written.", "SetData", DeviceId);
            }
            //write intervals
            WaitForController(maxWait);
            // SetTimeIntervals clears the times table itself before writing.
            SetTimeIntervals(cinteval);
            Log(Message.INFO, "Intervals written.", "SetData", DeviceId);

            if (holidays != null)
            {
                WaitForController(maxWait);
                SetHolidays(holidays);
                Log(Message.INFO, "Holidays written.", "SetData", DeviceId);
            }

            // V9 main address dependant on protocol used
            if (FentevoDevices.V7to9Controllers.Contains(controllerType))
            {
                // write masters
                WaitForController(maxWait);
                MemoryWrite(FentevoV7Definitions.V9_ADDRESS_MASTER, mbuff);        //do not use MemoryWriteSingleItem for write master, SDKV9F_MASTER is for new firmware!
                Log(Message.INFO, "Masters written.", "SetData", DeviceId);
            }

            if (callbackOnOperationProgress != null)
            {
                OperationProgress o = new OperationProgress();
                if (sendTables)
                {
                    o.Progress = 16; // 1/16 of the operation
                    o.ProgressMessages = new List<string>();
                    o.ProgressMessages.Add("mm_user");
                    callbackOnOperationProgress(o);
                }
            }
        }

        public void SetOfflineCommands(int systemId, List<PelmeRiaOfflineCommand> offlineCommands, OperationProgress.OnProgress callbackOnOperationProgress = null, bool sendTables = false)
        {
        }

        /// <summary>
        /// Packs a name into 5 bits per character, 20 characters at most. Carets are doubled, and
        /// each digit d becomes ^ followed by the letter d places after A, so "7" becomes "^H".
        /// After encoding, the low 5 bits of each byte are appended to a big integer. The bits are
        /// padded with zeros to a byte boundary and returned most significant byte first, so 3
        /// characters give 15 bits, padded to 16 bits, 2 bytes.
        /// </summary>
        private byte[] PackUserName(String UserName)         //physical device: ok
        {

            // ^ is replaced with ^^ ...
            UserName = UserName.Replace("^", "^^");

            //... to prevent ^0 from mapping to space and the other way around
            for (int i = 0; i <= 9; i++)
            {
                UserName = UserName.Replace(i.ToString(), "^" + (char)((int)'A' + i));    //'^0' -> '^A'   ...   '^9' -> '^J'
            }

            byte[] bin;

            FentevoYUAsciiEncoding encoding = new FentevoYUAsciiEncoding();
            bin = encoding.GetBytesChangeYU(UserName);

            System.Numerics.BigInteger bi = new System.Numerics.BigInteger();
            int c = 0;

            foreach (byte b in bin)
            {
                bi <<= 5;
                byte oo = (byte)(b & 0x1F);
                bi += oo;
                c += 1;
                if (c >= 20)
                {
                    break;
                }
            }
            // rem is how far the bit count runs past a byte boundary. 20 characters give 100 bits
            // and rem 4, padded to 104 bits, which is 13 bytes.
            int rem = (c * 5) % 8;

            if (rem > 0)
            {
                bi <<= 8 - rem;
            }


            // BigInteger.ToByteArray is little-endian and appends a zero sign byte when the top
            // bit is set. That trailing zero is removed and the array is reversed to big-endian.
            // An empty name yields an empty array.
            byte[] toread = bi.ToByteArray();

            if (toread[toread.Length - 1] == 0)
            {
                Array.Resize(ref toread, toread.Length - 1);
            }

            Array.Reverse(toread);



            return toread;

        }
		/// <summary>
		/// Builds one record per interval in list order, so the controller numbers them 1, 2, and
		/// so on, as SetData's index map expects. It then clears the times table and writes the
		/// records in whole-record chunks.
		/// </summary>
		public void SetTimeIntervals(List<PelmeRiaTimeInterval> intervals)
		{
			byte[] buffer2 = new byte[_Definitions.DefInterval.GetRecordSize() * intervals.Count];    //physical device: ok
			_Definitions.DefInterval.FirstRecord();

			foreach (PelmeRiaTimeInterval interval in intervals)
			{
				// Times are minutes since midnight, so 08:30 gives 510. A To time exactly at
				// midnight marks the end of the day and is stored as 1440.
				ushort from = (ushort)((interval.From.Hour * 60) + interval.From.Minute);
				ushort to = (ushort)(interval.To == interval.To.Date ? 24 * 60 : (interval.To.Hour * 60) + interval.To.Minute);

				_Definitions.DefInterval.SetValue(ref buffer2, "From", from);
				_Definitions.DefInterval.SetValue(ref buffer2, "To", to);
				_Definitions.DefInterval.SetValue(ref buffer2, "Function", interval.IntervalFunction);
				_Definitions.DefInterval.SetValue(ref buffer2, "Monday", interval.Monday);
				_Definitions.DefInterval.SetValue(ref buffer2, "Tuesday", interval.Tuesday);
				_Definitions.DefInterval.SetValue(ref buffer2, "Wednesday", interval.Wednesday);
				_Definitions.DefInterval.SetValue(ref buffer2, "Thursday", interval.Thursday);
				_Definitions.DefInterval.SetValue(ref buffer2, "Friday", interval.Friday);
				_Definitions.DefInterval.SetValue(ref buffer2, "Saturday", interval.Saturday);
				_Definitions.DefInterval.SetValue(ref buffer2, "Sunday", interval.Sunday);
				_Definitions.DefInterval.SetValue(ref buffer2, "Holiday", interval.Holiday);
				_Definitions.DefInterval.SetValue(ref buffer2, "Free", 0);

				_Definitions.DefInterval.NextRecord();

				Log(Message.INFO, "Set interval " + interval.Id + " - From: " + interval.From.ToString("HH:mm") + ", To: " + interval.To.ToString("HH:mm") + ", Function: " + interval.Function, "SetTimeIntervals", DeviceId);
			}

			ClearTable(FentevoV7Definitions.TABLE_TIMES);
			MemoryWrite(FentevoV7Definitions.ADDRESS_TIMES, buffer2, _Definitions.DefInterval.GetRecordSize());

		}

		/// <summary>
		/// Null users sort first, then users with empty card IDs, then the rest ascending by the
		/// low 24 bits of the card number. IDs that differ only above bit 23 compare equal.
		/// </summary>
		private static int CompareUsersByCard(PelmeRiaUser user1, PelmeRiaUser user2)
		{
			if (user1 == null && user2 == null)
				return 0;
			else if (user1 == null)
				return -1;
			else if (user2 == null)
				return 1;
			else if (user1.CardID == "" && user2.CardID == "")
				return 0;
			else if (user1.CardID == "")
				return -1;
			else if (user2.CardID == "")
				return 1;
			else
			{
				UInt64 c1 = Convert.ToUInt64(user1.CardID) & 0x00FFFFFF;
				UInt64 c2 = Convert.ToUInt64(user2.CardID) & 0x00FFFFFF;

				if (c2 > c1)
				{
					return -1;
				}
				else if (c2 < c1)
				{
					return 1;
				}
				else return 0;
			}
		}

		/// <summary>
		/// Writes the count into the TimeRecLng byte, at its offset within the settings table of
		/// the layout that matches controllerType. Counts above 255 throw before anything is
		/// written.
		/// </summary>
		private void SetMaxIntervals(int max)
		{
			if (max > 255)
			{
				throw new FentevoExceptionBadData("Too many intervals - max is 255, has " + max);
			}
            // there shoule be atleast one empty record
            if (max == 0)
                max = 1;
			byte[] maxt = new byte[1];

            if (FentevoDevices.V7to9Controllers.Contains(controllerType))
			{
				// On V9 models the stored length also counts 6 more bytes. 3 intervals are stored
				// as 9, so max is limited to 249 there.
				if (max > 249)
					throw new FentevoExceptionBadData("Too many intervals - max is 249, has " + max);
				max += 6; // 4+1+1
				maxt[0] = (byte)max;
				MemoryWrite(FentevoV7Definitions.V9_ADDRESS_SETTINGS + _Definitions.V9DefSettings.GetAddressOf("TimeRecLng"), maxt);
			}
			else
			{
				maxt[0] = (byte)max;
				MemoryWrite(FentevoV7Definitions.ADDRESS_SETTINGS + _Definitions.DefSettings.GetAddressOf("TimeRecLng"), maxt);
			}
		}
		/// <summary>
		/// Polls Check every 10 ms plus the time each Check takes, and returns as soon as an answer
		/// of 0 or more arrives. Once maxTime milliseconds have passed, it throws
		/// FentevoExceptionCommunication. Check itself retries up to five times on communication
		/// errors, so one poll can last well over 10 ms.
		/// </summary>
		private void WaitForController(int maxTime)
		{
			DateTime start = DateTime.Now;
			while (true)
			{
				if (Check(_Address) >= 0)
				{
					Log(Message.INFO, "Is back after " + DateTime.Now.Subtract(start).TotalMilliseconds + "ms", "WaitForController", DeviceId);
					break;
				}
				System.Threading.Thread.Sleep(10);
				if (DateTime.Now.Subtract(start).TotalMilliseconds > maxTime)
				{
					Log(Message.WARNING, "Gave up after " + maxTime + "ms", "WaitForController", DeviceId);
                    throw new FentevoExceptionCommunication("WaitForController gave up on controller " + DeviceId + " after " + maxTime + "ms");
				}
			}
		}
		/// <summary>
		/// Sends a record with Const 3 and the table index and waits up to 1000 ms for the reply.
		/// No retry is made here.
		/// </summary>
		public void ClearTable(int table)
		{
			//# This function clears a table of the controller specified by index
			//# Valid values for index are TABLE_USERS, TABLE_TIMES, TABLE_HOLIDAYS, TABLE_STRUCTURES, TABLE_FIRMWARE, TABLE_ACTVATE_FIRMWARE   
			_Definitions.DefClearTable.NewRecord();
			_Definitions.DefClearTable.SetValue("Const", 3);
			_Definitions.DefClearTable.SetValue("Table", table);

			_Command.Build(_Address, _Definitions.DefClearTable.GetRecord());
            _Command.SendAndReceive(_CommunicationStream, 1000);
		}
		/// <summary>
		/// The count is sent as two bytes, high first, so only 0 to 65535 fit; 300 gives 1 and 44.
		/// </summary>
		public void SetPresentCounter(int count)
		{
			//# This function sets the present counter of the controller
			//# Time records with function PRESENT increment or decrement this counter

			_Definitions.DefSetPresent.NewRecord();
			_Definitions.DefSetPresent.SetValue("Const", 18);
			_Definitions.DefSetPresent.SetValue("Const2", 68);
			_Definitions.DefSetPresent.SetValue("CountH", (byte)((count >> 8) & 255));
			_Definitions.DefSetPresent.SetValue("CountL", (byte)(count & 255));
			_Definitions.DefSetPresent.SetValue("Unused1", 0);
			_Definitions.DefSetPresent.SetValue("Unused2", 0);

			_Command.Build(_Address, _Definitions.DefSetPresent.GetRecord());
			_Command.SendAndReceive(_CommunicationStream);
		}
		#endregion // Data and holidays

		#region Time, some memory functs
		/// <summary>
		/// Converts the time into TimeZone before packing, so the controller gets the time as seen
		/// in that zone. Only the last two digits of the year are sent.
		/// </summary>
		public void SetTime(DateTime time, bool protocolReader = false, byte protocolReaderAddress = 0)
		{
			DateTime t = TimeZoneInfo.ConvertTime(time, TimeZone);
			_Definitions.DefSetTime.NewRecord();
			_Definitions.DefSetTime.SetValue("Const", 4);
			_Definitions.DefSetTime.SetValue("Const2", 51);
			_Definitions.DefSetTime.SetValue("Year", t.Year % 100);
			_Definitions.DefSetTime.SetValue("Month", t.Month);
			_Definitions.DefSetTime.SetValue("Day", t.Day);
			_Definitions.DefSetTime.SetValue("Hour", t.Hour);
			_Definitions.DefSetTime.SetValue("Minute", t.Minute);
			_Definitions.DefSetTime.SetValue("Second", t.Second);
			_Definitions.DefSetTime.SetValue("DayOfWeek", t.DayOfWeek);

			_Command.Build(_Address, _Definitions.DefSetTime.GetRecord());
			_Command.SendAndReceive(_CommunicationStream);
		}

		/// <summary>
		/// The shorter overloads fill in NumInternalRetries and CommunicationTimeout.
		/// </summary>
		public byte[] MemoryRead(int address, int length, OperationProgress.OnProgress callbackOnOperationProgress = null, OperationProgress progress = null)
		{
			return MemoryRead(address, length, NumInternalRetries);
		}

		public byte[] MemoryRead(int address, int length, int retry, OperationProgress.OnProgress callbackOnOperationProgress = null,
			OperationProgress progress = null)
		{
			return MemoryRead(address, length, retry, CommunicationTimeout);
		}

		/// <summary>
		/// Splits a read into full MAX_PACKET_LEN packets plus one remainder packet and joins the
		/// replies in order. 300 bytes become reads of 128, 128 and 44 bytes at address,
		/// address+128 and address+256. Each packet has its own retries, and a packet that still
		/// fails throws, discarding what was already read.
		/// </summary>
		public byte[] MemoryRead(int address, int length, int retry, int timeout, OperationProgress.OnProgress callbackOnOperationProgress = null,
			OperationProgress progress = null)
		{
			// prepare Memory stream
			MemoryStream m = new MemoryStream();
			// determine packets count
			int cycles = length / MAX_PACKET_LEN;

			byte[] data;
			if (progress == null)
			{
				progress = new OperationProgress();
			}
			// read memory
			for (int i = 0; i < cycles; i++)
			{
				data = MemoryPacketRead(address + (i * MAX_PACKET_LEN), MAX_PACKET_LEN, retry, timeout);
				// write to memory stream	
				m.Write(data, 0, data.Length);
				//# Give upper layer ability to update statistics
				if (callbackOnOperationProgress != null)
				{
					// Progress is reported per full packet as i/cycles, so it never reaches 100
					// inside this loop.
					progress.Progress = (int)(((float)i / (float)cycles) * 100);
					callbackOnOperationProgress(progress);
				}

			}
			// read back the remainder
			if ((length % MAX_PACKET_LEN) > 0)
			{
			
				data = MemoryPacketRead(address + (cycles * MAX_PACKET_LEN),
					length % MAX_PACKET_LEN, retry, timeout);
			
				// write to memory stream	
				m.Write(data, 0, data.Length);
			}

			// return data
			return m.ToArray();

		}
		/// <summary>
		/// Translates the V9 table and offset to a V7 address and reads from there.
		/// </summary>
		public override byte[] MemoryRead(SDKV9TableM table, int offset, int length, int retry,
													OperationProgress.OnProgress callbackOnOperationProgress = null,
													OperationProgress progress = null)
		{
			int address = TranslateV9TableToV7Address(table) + offset;
			return MemoryRead(address, length, retry, callbackOnOperationProgress, progress);
		}

		public override void MemoryWrite(SDKV9TableM table, int offset, byte[] memory, int chunkSize = 0,
													OperationProgress.OnProgress callbackOnOperationProgress = null,
													OperationProgress progress = null)
		{
			int address = TranslateV9TableToV7Address(table) + offset;
			MemoryWrite(address, memory, chunkSize, callbackOnOperationProgress, progress);
		}
		/// <summary>
		/// With chunkSize set, packets are cut to the largest multiple of chunkSize that fits in
		/// MAX_PACKET_LEN, so no record straddles two packets; chunkSize 9 gives 126-byte packets.
		/// Each packet is written with 5 retries and a 100 ms base timeout. A chunkSize above
		/// MAX_PACKET_LEN throws before any write.
		/// </summary>
		public void MemoryWrite(int address, byte[] memory, int chunkSize = 0,
			OperationProgress.OnProgress callbackOnOperationProgress = null,
			OperationProgress progress = null)
		{
			//################################################################################
			//#  Writes length bytes at address
			//#  makes transparent that ethernet packets have limited size
			//#  memory should be a string of bytes
			//#  callbackOnOperationProgress takes A float argument for progress bar
			//#  value can be None
			//################################################################################

			byte[] data;
			// determine packets count
			int PacketLen = MAX_PACKET_LEN;
			if (chunkSize > 0)
			{
				if (chunkSize > MAX_PACKET_LEN)
				{
					Log(Message.ERROR, "MemoryWrite failed, chunkSize > MAX_PACKET_LEN");
					throw new Exception("MemoryWrite failed, chunkSize > MAX_PACKET_LEN");
				}

				PacketLen = (MAX_PACKET_LEN / chunkSize) * chunkSize;
			}

			if (progress == null)
			{
				progress = new OperationProgress();
			}
			int cycles = memory.Length / PacketLen;

			for (int i = 0; i < cycles; i++)
			{
				//# Get sub-array
				data = FentevoByteTable.GetSubArray(memory, i * PacketLen, PacketLen);

				//# Transmit packet
				MemoryPacketWrite(address + (i * PacketLen), data, 5, 100);

				//# Give upper layer ability to to update statistics
				if (callbackOnOperationProgress != null)
				{
					progress.Progress = (int)(((float)i / (float)cycles) * 100);
					callbackOnOperationProgress(progress);
				}
			}

			//# Transmit packet
			if ((memory.Length % PacketLen) > 0)
			{
				// The tail, shorter than one packet, goes last, to the address right after the
				// full packets.
				data = FentevoByteTable.GetSubArray(memory, cycles * PacketLen, memory.Length % PacketLen);
				MemoryPacketWrite(address + (cycles * PacketLen), data, 5, 100);
			}

			if (callbackOnOperationProgress != null)
			{
				progress.Progress = 100;
				progress.ExitCode = 0;
				callbackOnOperationProgress(progress);
			}
		}

		private byte[] MemoryPacketRead(int address, int length)
		{
			return MemoryPacketRead(address, length, NumInternalRetries);
		}
		private byte[] MemoryPacketRead(int address, int length, int retry)
		{
			return MemoryPacketRead(address, length, retry, CommunicationTimeout);
		}

		/// <summary>
		/// Builds one read request from Const 6, a three-byte address and a length, and tries it
		/// retry + 1 times. It sleeps WaitTimeBeforeInternalRetry between attempts and rethrows the
		/// last exception. A negative retry sends nothing and returns null.
		/// </summary>
		private byte[] MemoryPacketRead(int address, int length, int retry /* how many times*/,
			int timeout /* how long to wait for a packet */)
		{
			//################################################################################
			//#  Reads length bytes from address
			//#  memory should be a string of bytes
			//################################################################################
			_Definitions.DefMemoryPacketRead.NewRecord();
			_Definitions.DefMemoryPacketRead.SetValue("Const", 6);
			// The address is split big-endian over three bytes, so 74565 (0x012345) gives A2 1, A1
			// 0x23 and A0 0x45.
			_Definitions.DefMemoryPacketRead.SetValue("A2", address / 65536);
			_Definitions.DefMemoryPacketRead.SetValue("A1", (address % 65536) / 256);
			_Definitions.DefMemoryPacketRead.SetValue("A0", address % 256);
			_Definitions.DefMemoryPacketRead.SetValue("Length", length);

			int lenret = _Definitions.DefMemoryPacketRead.GetLastAffected();
			byte[] packet = _Definitions.DefMemoryPacketRead.GetRecord();

			byte[] response =null;
			// The timeout grows by one per requested byte, so a 2000 timeout for 128 bytes waits
			// 2128.
			int t = timeout + length; // adjust this taking len into account
			
			while (retry >= 0)
			{
				try
				{
					Log(Message.INFO, "Reading " + length + " bytes from controller.", "MemoryPacketRead", "CommLine");
					_Command.Build(_Address, packet);
					_Command.SendAndReceive(_CommunicationStream, t);
					response = _Command.GetReplyData();
					Log(Message.INFO, "Read " + response.Length + " bytes from controller.", "MemoryPacketRead", "CommLine");
					return response;
				}
				catch (Exception ex)
				{
					retry--;
					if (retry >= 0)
					{
						Log(Message.INFO, "Eexception reading data. Retrying..." + retry, "MemoryPacketRead", "CommLine");
                        System.Threading.Thread.Sleep(WaitTimeBeforeInternalRetry); // wait before retrying
                    }
                    else
					{
						Log(Message.ERROR, "Failed to read data. Exception:" + ex.Message, "MemoryPacketRead", "CommLine");
						throw ex;
					}
					continue;
				}
			}

			return response;
		}

		private void MemoryPacketWrite(int address, byte[] memory)
		{
			MemoryPacketWrite(address, memory, 3, 100);
			
		}

		/// <summary>
		/// Reuses the read-packet layout with Const 5 and the data appended. The timeout adds
		/// ComDelay and one per byte, so 100 with ComDelay 2 and 128 bytes gives 230. Like the
		/// read, it tries retry + 1 times and rethrows the last failure.
		/// </summary>
		private void MemoryPacketWrite(int address, byte[] memory, int retry,
			int communicationTimeout = 100)
		{
			Log(Message.INFO, "V7 Writing " + memory.Length + " bytes to controller, address: " + address.ToString("X8"), "MemoryPacketWrite", "CommLine");
			_Definitions.DefMemoryPacketRead.NewRecord();
			_Definitions.DefMemoryPacketRead.SetValue("Const", 5);
			_Definitions.DefMemoryPacketRead.SetValue("A2", address / 65536);
			_Definitions.DefMemoryPacketRead.SetValue("A1", (address % 65536) / 256);
			_Definitions.DefMemoryPacketRead.SetValue("A0", address % 256);
			_Definitions.DefMemoryPacketRead.SetValue("Length", memory.Length);
			_Definitions.DefMemoryPacketRead.SetValue("Data", memory);

			int len = _Definitions.DefMemoryPacketRead.GetLastAffected();
			byte[] packet = _Definitions.DefMemoryPacketRead.GetRecord();

			int t = communicationTimeout + ComDelay + memory.Length;

			while (retry >= 0)
			{
				try
				{
					_Command.Build(_Address, packet);
					_Command.SendAndReceive(_CommunicationStream, t);
					return;
				}
				catch (Exception ex)
				{
					retry--;
					if (retry >= 0)
					{
                        System.Threading.Thread.Sleep(WaitTimeBeforeInternalRetry); // wait before retrying
                    }
                    else
					{
						throw ex;
					}
					continue;
				}
			}
		}

		public override void MemoryPacketReWrite(SDKV9TableM table, uint offset,
			byte[] memory, int retry, bool writeBack, bool wait)
		{
			// add offset fro V9 users to V7 users
			int address = (int)(TranslateV9TableToV7Address(table) + offset);
			MemoryCardWrite(address, memory, retry, writeBack, wait);
		}

		/// <summary>
		/// address is relative to the users table; ADDRESS_USERS is added before the three address
		/// bytes are packed. The card-write record uses Const 9 and is sent with no explicit
		/// timeout, with retry + 1 attempts.
		/// </summary>
		public override void MemoryCardWrite(int address, byte[] memory, int retry, bool writeBack, bool wait)
		{
			address += FentevoV7Definitions.ADDRESS_USERS;

			_Definitions.DefMemoryCardWrite.NewRecord();
			_Definitions.DefMemoryCardWrite.SetValue("Const", 9);
			_Definitions.DefMemoryCardWrite.SetValue("A2", address / 65536);
			_Definitions.DefMemoryCardWrite.SetValue("A1", (address % 65536) / 256);
			_Definitions.DefMemoryCardWrite.SetValue("A0", address % 256);
			_Definitions.DefMemoryCardWrite.SetValue("Data", memory);

			int len = _Definitions.DefMemoryCardWrite.GetLastAffected();
			byte[] packet = _Definitions.DefMemoryCardWrite.GetRecord();

			while (retry >= 0)
			{
				try
				{
					_Command.Build(_Address, packet);
					_Command.SendAndReceive(_CommunicationStream);
					return;
				}
				catch (Exception ex)
				{
					retry--;
					if (retry >= 0)
					{
                        System.Threading.Thread.Sleep(WaitTimeBeforeInternalRetry); // wait before retrying
                    }
                    else
					{
						throw ex;
					}
					continue;
				}
			}
		}

		/// <summary>
		/// Every text gets a terminating zero, and all texts are joined into one buffer. V9-capable
		/// controllers get standard Unicode bytes. Others get the Fentevo Unicode form when
		/// EnableUnicode is "true" in InitSettings, and the YU ASCII form otherwise. The record is
		/// written at ADDRESS_TEXTS in one MemoryWrite.
		/// </summary>
		public void WriteTexts(List<string> texts, OperationProgress.OnProgress callbackOnOperationProgress = null, bool sendTables = false)
		{
			bool newfirmware = FentevoDevices.V7to9Controllers.Contains(controllerType);
			bool enableUnicode = InitSettings.Get("EnableUnicode", true) == "true";
			FentevoUnicodeEncoding unicode = new FentevoUnicodeEncoding();
			FentevoYUAsciiEncoding ascii = new FentevoYUAsciiEncoding();

			byte[] textsBuffer;
			if (newfirmware)
			{
				textsBuffer = texts.SelectMany(t => unicode.GetBytes(t + "\0")).ToArray();
			}
			else
			{
				if (enableUnicode)
				{
					textsBuffer = texts.SelectMany(t => unicode.GetFentevoBytes(t + "\0")).ToArray();
				}
				else
				{
					textsBuffer = texts.SelectMany(t => ascii.GetBytesChangeYU(t + "\0")).ToArray();
				}
			}

			_Definitions.DefWriteTexts.NewRecord();
			_Definitions.DefWriteTexts.SetValue("AllTexts", textsBuffer);

			byte[] buff = _Definitions.DefWriteTexts.GetRecord();
			MemoryWrite(FentevoV7Definitions.ADDRESS_TEXTS, buff);

			if (callbackOnOperationProgress != null)
			{
				OperationProgress o = new OperationProgress();
				if (sendTables)
				{
					o.Progress = 16; // 1/16 of the operation
					o.ProgressMessages = new List<string>();
					o.ProgressMessages.Add("csm_writte_text_on_controller");
					callbackOnOperationProgress(o);
				}
				else
				{
					o.Progress = 100;
					o.ExitCode = 0;
				}
			}
		}

		/// <summary>
		/// Fills the display record with position 0,0, clear set and the buzzer timing. The text is
		/// then encoded for the connected descriptor and the EnableUnicode setting.
		/// </summary>
		public void DisplayText(FentevoDisplayText displayData)
		{
			//# Sets the controller display content

			_Definitions.DefDisplayMemory.NewRecord();
			_Definitions.DefDisplayMemory.SetValue("Seconds", (byte)displayData.Duration);
			_Definitions.DefDisplayMemory.SetValue("Const0", 0);
			_Definitions.DefDisplayMemory.SetValue("PosX", 0);
			_Definitions.DefDisplayMemory.SetValue("PosY", 0);
			_Definitions.DefDisplayMemory.SetValue("Clear", 1);
			_Definitions.DefDisplayMemory.SetValue("BuzzerPulse", (byte)displayData.BuzzerPulse);
			_Definitions.DefDisplayMemory.SetValue("BuzzerRepeat", (byte)displayData.BuzzerRepeat);
			_Definitions.DefDisplayMemory.SetValue("BuzzerPause", (byte)displayData.BuzzerPause);
			bool unicode = InitSettings.Get("EnableUnicode", true) == "true";

			byte[] text = displayData.GetBytes(connectedControllerDescriptor, unicode, CommunicationProtocol.V7);

			_Definitions.DefDisplayMemory.SetValue("Text", text);

			byte[] buffer = _Definitions.DefDisplayMemory.GetRecord();
			// When the record is longer than one packet, the bytes from offset 128 on are written
			// first and the first 128 bytes last.
			if (buffer.Length > MAX_PACKET_LEN)// workaround because too big packets are not supported
			{
				byte[] buffer2 = new byte[buffer.Length - MAX_PACKET_LEN];
				Array.Copy(buffer, MAX_PACKET_LEN, buffer2, 0, buffer.Length - MAX_PACKET_LEN);
				MemoryWrite(FentevoV7Definitions.ADDRESS_DISPLAY + MAX_PACKET_LEN, buffer2);

				buffer2 = new byte[MAX_PACKET_LEN];
				Array.Copy(buffer, 0, buffer2, 0, MAX_PACKET_LEN);
				MemoryWrite(FentevoV7Definitions.ADDRESS_DISPLAY, buffer2);
            }
            else
				MemoryWrite(FentevoV7Definitions.ADDRESS_DISPLAY, buffer);
		}

		public void ExecuteFunction(int reader, FentevoV7Definitions.FentevoTerminalFunctions func)
		{
			FentevoData data = new FentevoData();
			data.Add("Reader", reader.ToString());
			int funcValue = (int)func;
			data.Add("Function", funcValue.ToString());

			ExecuteFunction(data);
		}

		/// <summary>
		/// Writes a reader and function pair to ADDRESS_FUNCTION as one packet with 3 retries. A
		/// Macro key takes priority over Function and sends macro + 64, so macro 5 sends 69; the
		/// byte cast wraps, so macro 192 sends 0. Function codes 1-4 and 7-9 also queue a software
		/// event for GetNewEvents, which macro values of 64 and up do not match.
		/// </summary>
		public void ExecuteFunction(FentevoData functionData, bool protocolReader = false, byte protocolReaderAddress = 0)
		{
			byte funcValue = 0;

			// if macro - directly send to function register
			if (functionData.ContainsKey("Macro"))
			{
				funcValue = (byte)(Convert.ToByte(functionData.Get("Macro")) + 64);
			}
			else
			{
				funcValue = Convert.ToByte(functionData.Get("Function"));
			}

			_Definitions.DefExecuteFunction.NewRecord();
			_Definitions.DefExecuteFunction.SetValue("Reader", Convert.ToByte(functionData.Get("Reader")));
			_Definitions.DefExecuteFunction.SetValue("Function", funcValue);

			byte[] buffer = _Definitions.DefExecuteFunction.GetRecord();

			MemoryPacketWrite(FentevoV7Definitions.ADDRESS_FUNCTION, buffer);

            // software events
            byte eventId = 0;
            switch (funcValue)
            {
                case 1: eventId = SW_EVENT_MANUAL_OPEN; break;
                case 2: eventId = SW_EVENT_MANUAL_UNLOCK; break;
                case 3: eventId = SW_EVENT_MANUAL_LOCK; break;
                case 4: eventId = SW_EVENT_MANUAL_TOGGLE; break;
                case 7: eventId = SW_EVENT_MANUAL_ENABLE; break;
                case 8: eventId = SW_EVENT_MANUAL_DISABLE; break;
                case 9: eventId = SW_EVENT_MANUAL_UNBLOCK; break;
            }

            if (eventId != 0) SoftwareEvents.Add(GenerateSoftwareEvent(Id, Convert.ToByte(functionData.Get("Reader")), eventId, "0", 0));

        }
        #endregion // .. memory functs

        #region Open, lock, unlock, unblock, carbon copy

        /// <summary>
        /// Runs function 16 on reader 1 when reset is true and function 15 otherwise, pauses 1 s,
        /// then waits up to 17 s for the controller to answer. Commit and SetCardValidDate use it
        /// to finish their writes.
        /// </summary>
        public override void CarbonCopy(bool reset)
		{
			if (reset)
			{
				FentevoData dta = new FentevoData();
				dta.Add("Reader", "1");
				dta.Add("Function", "16");
				ExecuteFunction(dta);
			}
			else
			{
				FentevoData dta = new FentevoData();
				dta.Add("Reader", "1");
				dta.Add("Function", "15");
				ExecuteFunction(dta);
			}

			System.Threading.Thread.Sleep(1000);

			int maxWait = 17000;
			WaitForController(maxWait);
		}
		#endregion // .. other functs

		#region Get statuses, FindCards etc, door utils
		/// <summary>
		/// Tests bit door-1 of the last AllOutput byte, so door 3 tests mask 4. The byte covers 8
		/// doors; for door 9 and up the shifted mask becomes 0 after the byte cast, and the result
		/// is CLOSED.
		/// </summary>
		public PelmeRiaDoorStatus GetDoorStatus(int door)
		{
			byte mask = (byte)(1 << (door - 1));
			if ((StatusAllOutput & mask) > 0)
			{
				return PelmeRiaDoorStatus.OPENED;
			}
			else
			{
				return PelmeRiaDoorStatus.CLOSED;
			}
		}

		/// <summary>
		/// Asks the controller which user record holds a card, sending the card's low 24 bits. The
		/// reply's three bytes are the record address, and a first byte of 0xFF returns -1. A short
		/// reply throws inside the try and is retried like a transport error, with 1000 ms per
		/// attempt.
		/// </summary>
		public override int FindCard(string code, int retry)
		{
			//# Sends the FIND_CARD command and returns the card address as integer
			//# This feature is not supported by all controllers. The command is
			//# supposed to be used with keycards
			_Definitions.DefFindCard.NewRecord();
			_Definitions.DefFindCard.SetValue("Const", 8);
			byte[] card = new byte[3];
			UInt64 c = Convert.ToUInt64(code);
			card[0] = (byte)((c >> 16) & 0xFF);
			card[1] = (byte)((c >> 8) & 0xFF);
			card[2] = (byte)(c & 0xFF);
			_Definitions.DefFindCard.SetValue("Card", card);

			int len = _Definitions.DefFindCard.GetLastAffected();
			byte[] packet = _Definitions.DefFindCard.GetRecord();

			byte[] response = null;

			while (retry >= 0)
			{
				try
				{
					_Command.Build(_Address, packet);
					_Command.SendAndReceive(_CommunicationStream, 1000);
					response = _Command.GetReplyData();
					if (response.Length < 3) throw new FentevoExceptionBadData("Got invalid card address from controller");

					// controller address -1 means card not found
					if (response[0] == 0xFF)
						return -1;

					// compute user record address
					int address = (response[0] << 16) + (response[1] << 8) + response[2];

					// if controller does not support V9 command set, make address relative to users table
					if (!FentevoDevices.V7to9Controllers.Contains(connectedControllerType))
					{
						address -= FentevoV7Definitions.ADDRESS_USERS;
					}

					return address;
				}
				catch (Exception e)
				{
					retry--;
					if (retry >= 0)
					{
                        System.Threading.Thread.Sleep(WaitTimeBeforeInternalRetry); // wait before retrying
                    }
                    else
					{
						throw e;
					}
					continue;
				}
			}
			return -1;
		}

		/// <summary>
		/// Finds the card, reads the first 9 bytes of its record and checks that the stored card
		/// matches. It then rewrites the validity date and flag, writes the bytes back and commits
		/// without reset. The comparison is on decimal text, so a card passed with leading zeros,
		/// such as "0123", does not match the stored "123" and throws.
		/// </summary>
		public void SetCardValidDate(string card, DateTime date)
		{
			int address = FindCard(card, 3 /*Retry 3 times*/);
			// -1 means not found; 0 is the first record.
			if (address >= 0)
			{
				// FindCard gives the record's offset in the users table, make it absolute
				address += FentevoV7Definitions.ADDRESS_USERS;

				// Only these 9 bytes are read and written back, so the rest of the record stays as
				// it is on the controller.
				int userLength = 0x09;
				byte[] recv = MemoryRead(address, userLength, 3);
				string readCard = ((recv[0] << 16) + (recv[1] << 8) + recv[2]).ToString();

				if (readCard != card)
					throw new FentevoExceptionBadData("Got different card from controller " + readCard + ". Expected " + card);

				_Definitions.DefUser.FirstRecord();

				// Same date packing as in SetData, low byte first. The validation flag is set only
				// for years after 2000.
				ushort validTill = (ushort)(((((ushort)date.Year) % 100) << 9) + (date.Month << 5) + date.Day);

				_Definitions.DefUser.SetValue(ref recv, "ValidTillByte0", (byte)(validTill & 0xFF));
				_Definitions.DefUser.SetValue(ref recv, "ValidTillByte1", (byte)((validTill >> 8) & 0xFF));
				if (date.Year > 2000)
				{
					_Definitions.DefUser.SetValue(ref recv, "DateValidation", 0xFF);
				}
				else
				{
					_Definitions.DefUser.SetValue(ref recv, "DateValidation", 0);
				}

				MemoryWrite(address, recv);
				CarbonCopy(false);
			}
			else
				throw new FentevoExceptionBadData("Card " + card + " not found on controller.");
		}

		/// <summary>
		/// Bit 0 holds the year parity, bits 1-4 the month, 5-9 the day, 10-14 the hour, 15-20 the
		/// minute and 21-26 the second. The year is the current one when the parity matches and the
		/// previous one otherwise, so only those two years can come out.
		/// </summary>
		private DateTime UnpackTime(byte[] packedTime)
		{
			int mon = FentevoByteTable.GetBits(packedTime[0], 1, 4);
			int day = FentevoByteTable.GetBits(packedTime, 5, 5);
			int hor = FentevoByteTable.GetBits(packedTime, 10, 5);
			int min = FentevoByteTable.GetBits(packedTime, 15, 6);
			int sec = FentevoByteTable.GetBits(packedTime, 21, 6);
			int year = FentevoByteTable.GetBits(packedTime, 0, 1);

			// only the year parity is stored
			if (year % 2 == DateTime.Now.Year % 2)
			{
				year = DateTime.Now.Year;
			}
			else
			{
				year = DateTime.Now.Year - 1;
			}

			// something wrong with packed time
			if (mon == 1 && day == 1 && min == 0 && sec == 0)
			{
				// Month 1 and day 1 with minute and second 0 are treated as no valid time and
				// replaced by the current local time, whatever the hour.
				Log(Message.DEBUG, "Setting time on SpiderV9 event  ", "UnpackTime", DeviceId);
				return DateTime.Now;
			}
			else
			{
				try
				{
					return new DateTime(year, mon, day, hor, min, sec);
				}
				catch (Exception e)
				{
					Log(Message.ERROR, "Event unpack time exception: " + e.Message + " Time " + year + " " + mon + " " + day + " " + hor + " " + min + " " + sec, "UnpackTime", DeviceId);
					// Fields that do not form a valid date, such as day 31 in month 4, return
					// DateTime.MinValue instead of throwing.
					return DateTime.MinValue;
				}
			}
		}

        /// <summary>
        /// Makes sure the firmware version is known, then resends the clock when the last send is
        /// more than TimeSetFrequency seconds old or lies in the future. It sends one status/events
        /// request made of Const 7 and StatusFlag. The reply's first 7 bytes update the stored
        /// output status, and any following 8-byte records become events. Consecutive duplicates
        /// are dropped, and queued software events are appended.
        /// </summary>
        public FentevoEvent[] GetNewEvents()
        {
            if (connectedControllerVersion <= 0)
            {
                GetApplicationSettings();
            }
            
			DateTime now = DateTime.Now;
            if ((Math.Abs((now - LastSendTime).TotalSeconds) > TimeSetFrequency)
			|| (now < LastSendTime))
			{
				LastSendTime = now;
				SetTime(LastSendTime);
			}

			_Definitions.DefStatusAndEvents.NewRecord();
			_Definitions.DefStatusAndEvents.SetValue("Const", 7);
			_Definitions.DefStatusAndEvents.SetValue("Flag", StatusFlag);
			byte[] inBuffer = _Definitions.DefStatusAndEvents.GetRecord();

			_Command.Build(_Address, inBuffer);
			_Command.SetReplyMode(FentevoV7Command.ReplyMode.Normal);
			_Command.SendAndReceive(_CommunicationStream);

			byte[] recv = _Command.GetReplyData();

			// processing statuses
			if (recv.Length >= EVENT_LENGTH - 1)
			{
				byte AllInput = (byte)_Definitions.DefStatus.GetValue(recv, "AllInput");
				byte AllOutput = (byte)_Definitions.DefStatus.GetValue(recv, "AllOutput");
				byte AllReader = (byte)_Definitions.DefStatus.GetValue(recv, "AllReaderBlocked");
				byte AllBreakIn = (byte)_Definitions.DefStatus.GetValue(recv, "AllBreakIn");

				if (StatusAllOutput != AllOutput)
				{
					if (SoftwareEvents == null) SoftwareEvents = new List<FentevoEvent>();
				}

				StatusAllOutput = AllOutput;
			}

			// no events
			if (recv.Length < EVENT_LENGTH)
			{
				// A reply with no event resets the flag to 96 and returns only the queued software
				// events.
				StatusFlag = 96;
				if (SoftwareEvents != null)
				{
					FentevoEvent[] r = SoftwareEvents.ToArray();
					SoftwareEvents = new List<FentevoEvent>();
					return r;
				}
				else return new FentevoEvent[0];
			}

			// update status flag
			StatusFlag = (byte)((StatusFlag ^ 16) & 223);

			// compute number of events
			int eventNum = (recv.Length - 7) / EVENT_LENGTH;
			List<FentevoEvent> e = new List<FentevoEvent>();

			// Event records start after the 7 status bytes.
			_Definitions.DefEvent.SetOffset(7);
			_Definitions.DefEvent.SetRecordSize(EVENT_LENGTH);
			for (int i = 0; i < eventNum; i++)
			{				
				FentevoEvent jev = new FentevoEvent();
				// get event time
				byte[] timeb = (byte[])_Definitions.DefEvent.GetValue(recv, "DateTime", 4);
				jev.Time = UnpackTime(timeb);
				jev.UTCOffset = GetUTCOffset(jev.Time);
				jev.DSTDelta = GetDSTDelta(jev.Time);
				jev.ControllerId = this.Id;
				// get reader number
				jev.Reader = (byte)_Definitions.DefEvent.GetValue(recv, "Reader");
				// get card
				byte[] cardBytes = (byte[])_Definitions.DefEvent.GetValue(recv, "Card", 3);
				// The card number is the three bytes read big-endian, so 0x12, 0xD6, 0x87 give
				// 1234567.
				int cardNumberAsInt = cardBytes[0] * 256 * 256 + cardBytes[1] * 256 + cardBytes[2];
				jev.UserToken = cardNumberAsInt.ToString();

				// get key and event if keypad was used
				if ((byte)_Definitions.DefEvent.GetValue(recv, "HasKey") > 0)
				{
					jev.Key = (byte)_Definitions.DefEvent.GetValue(recv, "Key");
					// The key value sits in the top 5 bits of its byte, so 0x28 becomes 5.
					jev.Key = jev.Key >> 3;
					jev.EventId = (byte)_Definitions.DefEvent.GetValue(recv, "KeyEvent");

					// if a keypad event with undefined type: replace with CardX
					switch (jev.EventId)
					{
						case 0:
							Log(Message.WARNING, "Remapping event type from Undefined (0) to CardX (16) on " + jev.ToString(), "GetNewEvents", DeviceId, 3);
							jev.EventId = 16;
							break;
						case 5: // This event no longer exists, it's used for controller errors instead
							Log(Message.WARNING, "Remapping event type from Auto_off (5) to Error (13) on " + jev.ToString(), "GetNewEvents", DeviceId, 3);
							jev.EventId = 13;
							break;
					}
				}
				else
				{
					jev.Key = 0x00;
					// get event type
					jev.EventId = (byte)_Definitions.DefEvent.GetValue(recv, "Event");
				}

                jev.CardIdType = -1;

				// Only the single previous event is compared, and LastReceivedEvent persists
				// between calls. A repeat is therefore dropped only when it directly follows the
				// same event, even across two polls.
				if (LastReceivedEvent.Time == jev.Time &&
					 LastReceivedEvent.Key == jev.Key &&
					 LastReceivedEvent.UserToken == jev.UserToken &&
					 LastReceivedEvent.EventId == jev.EventId &&
					 LastReceivedEvent.ControllerId == jev.ControllerId &&
					 LastReceivedEvent.Reader == jev.Reader)
				{
					Log(Message.ERROR, "DUPLICATE event " + jev.ToString(), "GetNewEvents", DeviceId);
				}
				else
				{
					e.Add(jev);
					LastReceivedEvent = jev;
				}

				_Definitions.DefEvent.NextRecord();
			}

			if (SoftwareEvents != null)
			{
				e.AddRange(SoftwareEvents);
				SoftwareEvents = new List<FentevoEvent>();
			}
			return e.ToArray();
		}

		/// <summary>
		/// Stamps the event with the current time in TimeZone, cut to whole seconds, together with
		/// its UTC offset and DST delta.
		/// </summary>
		private FentevoEvent GenerateSoftwareEvent(int controller, int reader, int eventId, string token, int key)
		{
			DateTime time = TimeZoneInfo.ConvertTime(DateTime.Now, TimeZone);

			FentevoEvent ev = new FentevoEvent();
			ev.ControllerId = controller;
			ev.Reader = reader;
			ev.Time = new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second);
			ev.UTCOffset = GetUTCOffset(ev.Time);
			ev.DSTDelta = GetDSTDelta(ev.Time);
			ev.Key = key;
			ev.UserToken = token;
			ev.EventId = eventId;

			return ev;
		}
		#endregion // Get, find, utils

		#region Time set
		/// <summary>
		/// Each holiday date uses the SetData packing (year mod 100 &lt;&lt; 9, month &lt;&lt; 5,
		/// day) but is stored high byte first, so 3657 gives 0x0E, 0x49. The table is cleared and
		/// then written in whole holiday records.
		/// </summary>
		public void SetHolidays(List<PelmeRiaHoliday> holidays)
		{
			byte[] bufferH = new byte[_Definitions.DefHoliday.GetRecordSize() * holidays.Count];

			_Definitions.DefHoliday.FirstRecord();

			byte[] date = new byte[2];
			foreach (PelmeRiaHoliday h in holidays)
			{
				int d = ((h.Date.Year % 100) << 9) + (h.Date.Month << 5) + h.Date.Day;

				date[0] = (byte)(d >> 8);
				date[1] = (byte)(d & 0xFF);

				_Definitions.DefHoliday.SetValue(ref bufferH, "Date", date);
				_Definitions.DefHoliday.SetValue(ref bufferH, "Free", 0);

				_Definitions.DefHoliday.NextRecord();
			}

			ClearTable(FentevoV7Definitions.TABLE_HOLIDAYS);
			MemoryWrite(FentevoV7Definitions.ADDRESS_HOLIDAYS, bufferH, _Definitions.DefHoliday.GetRecordSize());
		}

		/// <summary>
		/// Builds one record with a slot for each event id from 0 to 63 and zeroes every slot
		/// first. Each macro with an id below 64 then fills its slot, and a later entry with the
		/// same id replaces an earlier one. The table is cleared on the controller and written
		/// whole.
		/// </summary>
		public void SetEventMacros(List<PelmeRiaEventMacro> eventMacros, OperationProgress.OnProgress callbackOnOperationProgress = null, bool sendTables = false)
		{
			byte[] eventData = new byte[_Definitions.DefEventMacro.GetRecordSize()];

			_Definitions.DefEventMacro.FirstRecord();

			for (int i = 0; i < 64; i++)
			{
				_Definitions.DefEventMacro.SetValue(ref eventData, "Event" + i + "RecordLevel", "0");
				_Definitions.DefEventMacro.SetValue(ref eventData, "Event" + i + "Macro", "0");
			}

			foreach (PelmeRiaEventMacro e in eventMacros)
			{
				if (e.EventId >= 64) continue;

				string str = "Event" + e.EventId;
				_Definitions.DefEventMacro.SetValue(ref eventData, str + "RecordLevel", (byte)e.RecordLevel);
				_Definitions.DefEventMacro.SetValue(ref eventData, str + "Macro", (byte)e.MacroId);
			}

			ClearTable(FentevoV7Definitions.TABLE_EVENT_MACROS);
			MemoryWrite(FentevoV7Definitions.ADDRESS_EVENT_MACROS, eventData);

			if (callbackOnOperationProgress != null)
			{
				OperationProgress o = new OperationProgress();
				if (sendTables)
				{
					o.Progress = 16; // 1/16 of the operation
					o.ProgressMessages = new List<string>();
					o.ProgressMessages.Add("csm_events_macros");
					callbackOnOperationProgress(o);
				}
				else
				{
					o.Progress = 100;
					o.ExitCode = 0;
				}
			}
		}

		public void SetMacros(List<PelmeRiaMacro> macros, OperationProgress.OnProgress callbackOnOperationProgress = null, bool sendTables = false)
		{
			byte[] macroData = new byte[_Definitions.DefMacro.GetRecordSize() * macros.Count];

			_Definitions.DefMacro.FirstRecord();

			foreach (PelmeRiaMacro m in macros)
			{
				_Definitions.DefMacro.SetValue(ref macroData, "EventId", (byte)m.EventId);
				_Definitions.DefMacro.SetValue(ref macroData, "Reader", (byte)m.EventReader);

				// Output values 65533 to 65535 are sent unchanged. All other values, including
				// those above 65535, go through ConvertToFentevoTime, so 3000 becomes 30 on a
				// V9-capable controllerType.
				if (m.Output0 <= 65532 || m.Output0 > 65535)
				{
					_Definitions.DefMacro.SetValue(ref macroData, "Output0", (UInt16)ConvertToFentevoTime(m.Output0));
				}
				else
				{
					_Definitions.DefMacro.SetValue(ref macroData, "Output0", (UInt16)m.Output0);
				}

				if (m.Output1 <= 65532 || m.Output1 > 65535)
				{
					_Definitions.DefMacro.SetValue(ref macroData, "Output1", (UInt16)ConvertToFentevoTime(m.Output1));
				}
				else
				{
					_Definitions.DefMacro.SetValue(ref macroData, "Output1", (UInt16)m.Output1);
				}

				if (m.Output2 <= 65532 || m.Output2 > 65535)
				{
					_Definitions.DefMacro.SetValue(ref macroData, "Output2", (UInt16)ConvertToFentevoTime(m.Output2));
				}
				else
				{
					_Definitions.DefMacro.SetValue(ref macroData, "Output2", (UInt16)m.Output2);
				}

				if (m.Output3 <= 65532 || m.Output3 > 65535)
				{
					_Definitions.DefMacro.SetValue(ref macroData, "Output3", (UInt16)ConvertToFentevoTime(m.Output3));
				}
				else
				{
					_Definitions.DefMacro.SetValue(ref macroData, "Output3", (UInt16)m.Output3);
				}

				_Definitions.DefMacro.SetValue(ref macroData, "Input0Macro", (byte)m.Input0Macro);
				_Definitions.DefMacro.SetValue(ref macroData, "Input0Condition", (byte)m.Input0Condition);

				_Definitions.DefMacro.SetValue(ref macroData, "Input1Macro", (byte)m.Input1Macro);
				_Definitions.DefMacro.SetValue(ref macroData, "Input1Condition", (byte)m.Input1Condition);

				_Definitions.DefMacro.SetValue(ref macroData, "Input2Macro", (byte)m.Input2Macro);
				_Definitions.DefMacro.SetValue(ref macroData, "Input2Condition", (byte)m.Input2Condition);

				_Definitions.DefMacro.SetValue(ref macroData, "Input3Macro", (byte)m.Input3Macro);
				_Definitions.DefMacro.SetValue(ref macroData, "Input3Condition", (byte)m.Input3Condition);

				_Definitions.DefMacro.SetValue(ref macroData, "Input4Macro", (byte)m.Input4Macro);
				_Definitions.DefMacro.SetValue(ref macroData, "Input4Condition", (byte)m.Input4Condition);

				_Definitions.DefMacro.SetValue(ref macroData, "Input5Macro", (byte)m.Input5Macro);
				_Definitions.DefMacro.SetValue(ref macroData, "Input5Condition", (byte)m.Input5Condition);

				_Definitions.DefMacro.SetValue(ref macroData, "Input6Macro", (byte)m.Input6Macro);
				_Definitions.DefMacro.SetValue(ref macroData, "Input6Condition", (byte)m.Input6Condition);

				_Definitions.DefMacro.SetValue(ref macroData, "Input7Macro", (byte)m.Input7Macro);
				_Definitions.DefMacro.SetValue(ref macroData, "Input7Condition", (byte)m.Input7Condition);

				// Configure macro time
				if (m.Time0Duration != FentevoV7Definitions.MacroClearTime)
				{
					// Durations equal to MacroClearTime pass unchanged; all others are converted
					// the same way.
					_Definitions.DefMacro.SetValue(ref macroData, "Time0Duration", (UInt16)ConvertToFentevoTime(m.Time0Duration));
				}
				else
				{
					_Definitions.DefMacro.SetValue(ref macroData, "Time0Duration", (UInt16)m.Time0Duration);
				}

				_Definitions.DefMacro.SetValue(ref macroData, "Time0Macro", (byte)m.Time0Macro);

				// Configure macro time
				if (m.Time1Duration != FentevoV7Definitions.MacroClearTime)
				{
					_Definitions.DefMacro.SetValue(ref macroData, "Time1Duration", (UInt16)ConvertToFentevoTime(m.Time1Duration));
				}
				else
				{
					_Definitions.DefMacro.SetValue(ref macroData, "Time1Duration", (UInt16)m.Time1Duration);
				}

				_Definitions.DefMacro.SetValue(ref macroData, "Time1Macro", (byte)m.Time1Macro);

				// Configure macro time
				if (m.Time2Duration != FentevoV7Definitions.MacroClearTime)
				{
					_Definitions.DefMacro.SetValue(ref macroData, "Time2Duration", (UInt16)ConvertToFentevoTime(m.Time2Duration));
				}
				else
				{
					_Definitions.DefMacro.SetValue(ref macroData, "Time2Duration", (UInt16)m.Time2Duration);
				}

				_Definitions.DefMacro.SetValue(ref macroData, "Time2Macro", (byte)m.Time2Macro);

				// Configure macro time
				if (m.Time3Duration != FentevoV7Definitions.MacroClearTime)
				{
					_Definitions.DefMacro.SetValue(ref macroData, "Time3Duration", (UInt16)ConvertToFentevoTime(m.Time3Duration));
				}
				else
				{
					_Definitions.DefMacro.SetValue(ref macroData, "Time3Duration", (UInt16)m.Time3Duration);
				}

				_Definitions.DefMacro.SetValue(ref macroData, "Time3Macro", (byte)m.Time3Macro);

				_Definitions.DefMacro.SetValue(ref macroData, "Reader1", (byte)m.Reader1);
				_Definitions.DefMacro.SetValue(ref macroData, "Reader2", (byte)m.Reader2);
				_Definitions.DefMacro.SetValue(ref macroData, "Reader3", (byte)m.Reader3);
				_Definitions.DefMacro.SetValue(ref macroData, "Reader4", (byte)m.Reader4);

				_Definitions.DefMacro.NextRecord();
			}

			ClearTable(FentevoV7Definitions.TABLE_MACROS);
			MemoryWrite(FentevoV7Definitions.ADDRESS_MACROS, macroData, _Definitions.DefMacro.GetRecordSize());

			if (callbackOnOperationProgress != null)
			{
				OperationProgress o = new OperationProgress();
				if (sendTables)
				{
					o.Progress = 16; // 1/16 of the operation
					o.ProgressMessages = new List<string>();
					o.ProgressMessages.Add("mm_macros");
					callbackOnOperationProgress(o);
				}
				else
				{
					o.Progress = 100;
					o.ExitCode = 0;
				}
			}
		}

		//method to return the users from memory as a list of fentevo data
		public List<FentevoData> GetUsers()
		{
			// Reads and decodes only the first 10 user records, card and group, using the current
			// CardLng as the record length, and prints each one to the console.
			List<FentevoData> dats = new List<FentevoData>();
			FentevoData settings = GetSettings();

			UserLength = Convert.ToByte(settings.Get("CardLng"));

			int userCount = 10;
			byte[] userBinary = MemoryRead(FentevoV7Definitions.ADDRESS_USERS, userCount * UserLength);

			_Definitions.DefUser.SetRecordSize(UserLength);
			_Definitions.DefUser.FirstRecord();
			for (int var = 1; var <= userCount; var++)
			{
				FentevoData d = new FentevoData();
				byte[] cardBinary = new byte[3];
				cardBinary = (byte[])_Definitions.DefUser.GetValue(userBinary, "Card", 3);

				d.Set("Card", ((cardBinary[0] << 16) + (cardBinary[1] << 8) + cardBinary[2]).ToString());
				d.Set("Group", Convert.ToString(_Definitions.DefUser.GetValue(userBinary, "Group")));
				Console.WriteLine("USER-----" + d.ToString());
				dats.Add(d);
				_Definitions.DefUser.NextRecord();
			}

			return dats;
		}

		//method to return the structures from memory as a list of fentevo data
		public List<FentevoData> GetStructures()
		{
			// Reads the first 20 structure records, each 6 + TimeRecLng bytes wide as given by the
			// settings. It lists their fields, with the interval slots joined as text such as "1,
			// 2, 0, ".
			List<FentevoData> dats = new List<FentevoData>();
			FentevoData controllerSettings = GetSettings();

			int timeRecLength = Convert.ToInt32(controllerSettings.Get("TimeRecLng"));
			int strWidth = (6 + timeRecLength);
			int structCount = 20;

			byte[] structBinary = MemoryRead(FentevoV7Definitions.ADDRESS_STRUCTURES, structCount * strWidth);

			_Definitions.DefStructure.SetRecordSize(strWidth);
			_Definitions.DefStructure.FirstRecord();

			for (int var = 1; var <= structCount; var++)
			{
				FentevoData d = new FentevoData();
				d.Set("GroupL", Convert.ToString(_Definitions.DefStructure.GetValue(structBinary, "GroupL")));
				d.Set("GroupH", Convert.ToString(_Definitions.DefStructure.GetValue(structBinary, "GroupH")));
				d.Set("ReaderL", Convert.ToString(_Definitions.DefStructure.GetValue(structBinary, "ReaderL")));
				d.Set("ReaderH", Convert.ToString(_Definitions.DefStructure.GetValue(structBinary, "ReaderH")));
				d.Set("PLC", Convert.ToString(_Definitions.DefStructure.GetValue(structBinary, "PLC")));
				d.Set("Function", Convert.ToString(_Definitions.DefStructure.GetValue(structBinary, "Function")));
				byte[] initBytes = (byte[])_Definitions.DefStructure.GetValue(structBinary, "Intervals", timeRecLength);

				//# Construct interval definition string
				string interval = "";
				for (int counter = 0; counter < initBytes.Length; counter++)
					interval = interval + initBytes[counter].ToString() + ", ";

				d.Set("Intervals", interval);
				Console.WriteLine("INTERVAL-----" + d.ToString());
				dats.Add(d);
				_Definitions.DefStructure.NextRecord();
			}
			return dats;
		}
		/// <summary>
		/// CarbonCopy does all the work. The callback gets progress 16 and csm_commit only when
		/// sendTables is set.
		/// </summary>
		public void Commit(bool reset, bool protocolReader = false, byte protocolReaderAddress = 0,
			OperationProgress.OnProgress callbackOnOperationProgress = null, bool sendTables = false)
		{
			CarbonCopy(reset);
			if (callbackOnOperationProgress != null)
			{
				OperationProgress o = new OperationProgress();
				if (sendTables)
				{
					o.Progress = 16; // 1/16 of the operation
					o.ProgressMessages = new List<string>();
					o.ProgressMessages.Add("csm_commit");
					callbackOnOperationProgress(o);
				}
				else
				{
					o.Progress = 100;
					o.ExitCode = 0;
				}
			}
		}
		#endregion // Time set


		#region Firmware upload
		/// <summary>
		/// Clears the firmware table, writes the image in 128-byte packets with 15 retries and a
		/// 200 ms base timeout each, then sends the activation command. Models whose name starts
		/// with a digit use the big firmware area, and models starting with 2 or 4 get a 50 ms
		/// pause after each packet. controllerNumber is reduced by one and used only as the first
		/// progress message.
		/// </summary>
		public void FirmwareUpload(byte[] newFirmware, int controllerNumber = -1, bool protocolReader = false,
			byte protocolReaderAddress = 0, OperationProgress.OnProgress callbackOnOperationProgress = null)
		{
			ClearTable(FentevoV7Definitions.TABLE_FIRMWARE);
			//Now, give time for the flash to seize up, and hope that it doesn't fail.
			if (FentevoDevices.V7to9Controllers.Contains(controllerType))
			{
				System.Threading.Thread.Sleep(1000);
			}

			int FirmwareMemoryStart = FentevoV7Definitions.ADDRESS_FIRMWARE;

			char firmwareType = GetSettingValue("Model").ToUpper()[0];
			if (firmwareType >= '0' && firmwareType <= '9')
			{
				FirmwareMemoryStart = FentevoV7Definitions.ADDRESS_FIRMWARE_BIG;
			}

			if (controllerNumber > -1) controllerNumber--;

			byte[] buf;
			int numPackets = newFirmware.Length / MAX_PACKET_LEN;
			List<string> m = new List<string>();
			m.Add(controllerNumber.ToString());
			m.Add("FIRMWARE_UPLOAD_INPROGRESS");

			OperationProgress o = new OperationProgress();
			o.ProgressMessages = m;
			try
			{
                bool writeIgnoringResponses = firmwareType == '2' || firmwareType == '4'; // a few controllers subject to flash procedure, do not wait for response
				for (int i = 0; i < numPackets; i++)
				{
					buf = FentevoByteTable.GetSubArray(newFirmware, i * MAX_PACKET_LEN, MAX_PACKET_LEN);

					MemoryPacketWrite(FirmwareMemoryStart + (i * MAX_PACKET_LEN), buf, 15, 200);

					if (callbackOnOperationProgress != null)
					{
						float progress = ((float)i / numPackets) * 100;
						o.Progress = (int)progress;
						callbackOnOperationProgress(o);
					}
					if (writeIgnoringResponses)
					{
						System.Threading.Thread.Sleep(50);
					}

				}

				//' Transmit the remainder
				if ((newFirmware.Length % MAX_PACKET_LEN) > 0)
				{
					buf = FentevoByteTable.GetSubArray(newFirmware, numPackets * MAX_PACKET_LEN, newFirmware.Length % MAX_PACKET_LEN);

					MemoryPacketWrite(FirmwareMemoryStart + (numPackets * MAX_PACKET_LEN), buf, 15, 200);
				}

				// Activation is sent only after every packet has been written. On any exception it
				// is not sent, and the error goes to the callback, or to the caller when there is none.
				ClearTable(FentevoV7Definitions.TABLE_ACTIVATE_FIRMWARE);

				if (callbackOnOperationProgress != null)
				{
					// The list keeps its first item, the controller number, and the in-progress
					// text is replaced by the result.
					if (o.ProgressMessages.Count > 1) o.ProgressMessages.RemoveRange(1, m.Count - 1);
					o.ProgressMessages.Add("FIRMWAREUPLOAD_OK");
					o.Progress = 100;
					o.ExitCode = 0;
					callbackOnOperationProgress(o);
				}
			}
			catch (Exception exc)
			{
				Log(Message.ERROR, "Error uploading firmware: " + exc.Message + "\n" + exc.InnerException, "FirmwareUpload", "");
				if (callbackOnOperationProgress != null)
				{
					if (o.ProgressMessages.Count > 1) o.ProgressMessages.RemoveRange(1, o.ProgressMessages.Count - 1);
					o.ProgressMessages.Add("FIRMWAREUPLOAD_ERROR");
					o.Progress = 100;
					o.ExitCode = -1;
					o.SystemMessage = exc.Message;
					callbackOnOperationProgress(o);
				}
				else throw;
			}
		}
		#endregion // Firmware upload

		#region Status, table uploads, writing with callbacks
		public int GetStatusNumOK()
		{
			return _Command.StatusNumOK;
		}

		public int GetStatusNumError()
		{
			return _Command.StatusNumError;
		}
		public void ClearStatus()
		{
			_Command.ClearStatus();
		}

		public void UploadFile(byte[] data, byte table, bool protocolReader = false, byte protocolReaderAddress = 0, OperationProgress.OnProgress callbackOnOperationProgress = null)
		{
			//NOT SUPPORTED
		}

		/// <summary>
		/// Writes raw bytes at an absolute address in MAX_PACKET_LEN packets. Full packets use 3
		/// retries and a 100 ms base timeout, the remainder 15 retries and 200 ms. With a callback,
		/// a failure is reported as MEMORY_WRITE_ERROR with ExitCode -1 instead of being thrown.
		/// </summary>
		public void WriteData(byte[] data, int address, bool protocolReader = false, byte protocolReaderAddress = 0, OperationProgress.OnProgress callbackOnOperationProgress = null)
		{
			int addr = address;

			int cycles = data.Length / MAX_PACKET_LEN;
			byte[] buffer;
			float progressPercentage = 0;
			OperationProgress progress = new OperationProgress();
			progress.ProgressMessages = new List<string>();
			try
			{
				for (int i = 0; i < cycles; i++)
				{
					buffer = FentevoByteTable.GetSubArray(data, i * MAX_PACKET_LEN, MAX_PACKET_LEN);

					MemoryPacketWrite(addr + (i * MAX_PACKET_LEN), buffer);

					if (callbackOnOperationProgress != null)
					{
						progressPercentage = ((float)i / cycles) * 100;
						progress.Progress = (int)progressPercentage;
						callbackOnOperationProgress(progress);
					}
				}

				//' Transmit the remainder
				if ((data.Length % MAX_PACKET_LEN) > 0)
				{
					buffer = FentevoByteTable.GetSubArray(data, cycles * MAX_PACKET_LEN, data.Length % MAX_PACKET_LEN);

					MemoryPacketWrite((int)(address + (cycles * MAX_PACKET_LEN)), buffer, 15, 200);
				}

				if (callbackOnOperationProgress != null)
				{
					progress.Progress = 100;
					progress.ExitCode = 0;
					callbackOnOperationProgress(progress);
				}
			}
			catch (Exception e)
			{
				if (callbackOnOperationProgress != null)
				{
					progress.ProgressMessages.Add("MEMORY_WRITE_ERROR");
					progress.Progress = 100;
					progress.ExitCode = -1;
					progress.SystemMessage = e.Message;
					callbackOnOperationProgress(progress);
				}
				else throw;
			}
		}

		/// <summary>
		/// Sends function 22 on reader 1, and only for the KeyManager and KeyManagerExR types.
		/// Reset calls it once the controller is back.
		/// </summary>
		public void GetKeyManagerStatus(bool protocolReader = false, byte protocolReaderAddress = 0)
		{
			if (ControllerType.KeyManager == controllerType || ControllerType.KeyManagerExR == controllerType)
			{
				FentevoData dta = new FentevoData();
				dta.Add("Reader", "1");
				dta.Add("Function", "22");
				ExecuteFunction(dta);
			}
		}

		/// <summary>
		/// Swaps the lowest and third bytes, keeps the middle one and drops any top byte, so
		/// 0x112233 becomes 0x332211. Applying it twice gives back the value, so the same function
		/// serves both reads and writes.
		/// </summary>
		private int Color2BGR(int RGBColor)
		{

			int rgb = (RGBColor & 0xFF0000) >> 16;
			rgb += (RGBColor & 0x00FF00);
			rgb += (RGBColor & 0x0000ff) << 16;
			return rgb;
		}

		public void ResetScrKeypad()
		{
      //do nothing
		}

		/// <summary>
		/// Acts only on V9-capable connected controllers. The button table is written when buttons
		/// and a text map are given and the descriptor's screen resolution matches. Then, in every
		/// V9 case, it updates the three stream addresses and the port, the five colours and the
		/// transparency bit.
		/// </summary>
		public void SetScrKeypad(ScreenResoluton keypadResolution,
									List<PelmeRiaScrKeypadButton> keypadButtons,
									Dictionary<int, int> keypadTextMap,
									List<byte[]> imageFiles,
									List<byte[]> soundFiles,
									List<string> streamIPAddresses,
									int streamPortNumber,
									int highlightColor,
									int statusColor,
									int passiveColor,
									bool transparent,
									OperationProgress.OnProgress callbackOnOperationProgress = null,
									bool sendTables = false)
		{
			if (FentevoDevices.V7to9Controllers.Contains(connectedControllerType))
			{
				int keysColor = 0xFFFFFF;
				int backGroundColor = 0x000000;

				if (keypadButtons != null && keypadButtons.Count > 0 && keypadTextMap != null)
				{
                    if (connectedControllerDescriptor.screenResoluton != keypadResolution)
					{
						throw new FentevoException("Connected controller model " + connectedControllerModel + " not compatible with screen keypad resolution " + keypadResolution + "!");
					}

					byte[] buffer = new byte[_Definitions.V9DefScreenKeyboard.GetRecordSize() * keypadButtons.Count];

					// set first record
					_Definitions.V9DefScreenKeyboard.FirstRecord();
					foreach (PelmeRiaScrKeypadButton b in keypadButtons)
					{
						int textNumber = 0;

						// change text
						if (b.ButtonType == 3)
						{
							// A type 3 button carries its own text number, and its FG and TXT
							// colours become the background and key colours written below. When
							// there are several such buttons, the last one wins.
							textNumber = b.TextNum;
							backGroundColor = b.FGColor;
							keysColor = b.TXTColor;
						}
						else
						{
							// Other buttons look up their text by Id. A type 4 button with no
							// entry uses 20 + KeyCode, so key code 5 gives text 25, and any other
							// failed lookup leaves text 0.
							if (!keypadTextMap.TryGetValue(b.Id, out textNumber) && b.ButtonType == 4)
							{
								textNumber = 20 + b.KeyCode;
							}
						}

						_Definitions.V9DefScreenKeyboard.SetValue(ref buffer, "SKbdFGColor", Color2BGR(b.FGColor));
						_Definitions.V9DefScreenKeyboard.SetValue(ref buffer, "SKbdTXTColor", Color2BGR(b.TXTColor));
						_Definitions.V9DefScreenKeyboard.SetValue(ref buffer, "SKbdBrdColor", Color2BGR(b.BrdColor));
						_Definitions.V9DefScreenKeyboard.SetValue(ref buffer, "SKbdButtonType", b.ButtonType);
						_Definitions.V9DefScreenKeyboard.SetValue(ref buffer, "SKbdFlags", b.Flags);
						_Definitions.V9DefScreenKeyboard.SetValue(ref buffer, "SKbdPosX", b.PosX);
						_Definitions.V9DefScreenKeyboard.SetValue(ref buffer, "SKbdPosY", b.PosY);
						_Definitions.V9DefScreenKeyboard.SetValue(ref buffer, "SKbdLenX", b.LenX);
						_Definitions.V9DefScreenKeyboard.SetValue(ref buffer, "SKbdLenY", b.LenY);
						_Definitions.V9DefScreenKeyboard.SetValue(ref buffer, "SKbdTextNum", textNumber);
						_Definitions.V9DefScreenKeyboard.SetValue(ref buffer, "SKbdCharCode", b.CharCode);
						_Definitions.V9DefScreenKeyboard.SetValue(ref buffer, "SKbdKeyCode", b.KeyCode);
						_Definitions.V9DefScreenKeyboard.SetValue(ref buffer, "SKbdBtnFunction", b.BtnFunction);
						_Definitions.V9DefScreenKeyboard.SetValue(ref buffer, "SKbdTxtOffsetX", b.TxtOffsetX);
						_Definitions.V9DefScreenKeyboard.SetValue(ref buffer, "SKbdTxtOffsetY", b.TxtOffsetY);
						_Definitions.V9DefScreenKeyboard.SetValue(ref buffer, "SKbdFontPixelsX", b.FontPixelsX);
						_Definitions.V9DefScreenKeyboard.SetValue(ref buffer, "SKbdFontPixelsY", b.FontPixelsY);
						_Definitions.V9DefScreenKeyboard.SetValue(ref buffer, "SKbdFontThikness", b.FontThikness);
						_Definitions.V9DefScreenKeyboard.SetValue(ref buffer, "SKbdCharSpacingX", b.CharSpacingX);
						_Definitions.V9DefScreenKeyboard.SetValue(ref buffer, "SKbdCharSpacingY", b.CharSpacingY);
						_Definitions.V9DefScreenKeyboard.SetValue(ref buffer, "SKbdNewKeypadLevel", b.NewKeypadLevel);
						_Definitions.V9DefScreenKeyboard.SetValue(ref buffer, "SKbdKeypadLevel", b.KeypadLevel);
						_Definitions.V9DefScreenKeyboard.SetValue(ref buffer, "SKbdEventNumber", b.EventNumber);
						_Definitions.V9DefScreenKeyboard.SetValue(ref buffer, "SKbdParameter0", b.Parameter0);
						_Definitions.V9DefScreenKeyboard.SetValue(ref buffer, "SKbdImageNumber", b.ImageNumber);
						_Definitions.V9DefScreenKeyboard.SetValue(ref buffer, "SKbdSoundNumber", b.SoundNumber);
						_Definitions.V9DefScreenKeyboard.SetValue(ref buffer, "SKbdDImageNumber", b.DImageNumber);
						// The unused tail of each record is filled with 0xFF.
						byte[] free = new byte[_Definitions.V9DefScreenKeyboard.GetItem("SKbdFree").GetLength()];
						for (int i = 0; i < free.Length; i++)
						{
							free[i] = 0xFF;
						}

						_Definitions.V9DefScreenKeyboard.SetValue(ref buffer, "SKbdFree", free);

						// go to next record for the next button
						_Definitions.V9DefScreenKeyboard.NextRecord();
					}

					// write buffer
					MemoryWrite(FentevoV7Definitions.V9_ADDRESS_SCREEN_KEYPAD, buffer, _Definitions.V9DefScreenKeyboard.GetRecordSize());
				}

				// set stream
				FentevoData nd = new FentevoData();
				if (streamIPAddresses == null)
				{
					streamIPAddresses = new List<string>();
				}
				for (int i = 0; i < 3; i++)
				{
					string ip;
					if (i < streamIPAddresses.Count)
					{
						ip = streamIPAddresses[i];
					}
					else
					{
						ip = "0.0.0.0";
					}

					nd.Set("IPV4StreamAddress" + (i + 1), ip);
				}
				nd.Set("IPV4StreamNetPort", streamPortNumber.ToString());
				UpdateNetSettings(nd);

				// update color settings
				FentevoData cset = new FentevoData();
				cset.Add("ColorsText", keysColor.ToString());
				cset.Add("ColorsBackground", backGroundColor.ToString());
				cset.Add("ColorsHighlight", highlightColor.ToString());
				cset.Add("ColorsStatus", statusColor.ToString());
				cset.Add("ColorsPassive", passiveColor.ToString());
				UpdateColorSettings(cset);

				// show background if required
				 byte [] flags = MemoryRead (FentevoV7Definitions.V9_ADDRESS_SETTINGS_FLAGS, 4);
				 // Bit 0 of the fourth flags byte is set for a transparent background and cleared
				 // otherwise; the other bits are kept.
				 if (flags.Length == 4)
				 { 
					 if (transparent)
					 {
						 flags[3] |= 0x01;
					 }
					 else
					 {
						 flags[3] &= 0xFE;
					 }
					 MemoryWrite(FentevoV7Definitions.V9_ADDRESS_SETTINGS_FLAGS, flags);
				 }
			}

			if (callbackOnOperationProgress != null)
			{
				OperationProgress o = new OperationProgress();
				if (sendTables)
				{
					o.Progress = 16; // 1/16 of the operation
					o.ProgressMessages = new List<string>();
					o.ProgressMessages.Add("mm_screen_keypads");
					callbackOnOperationProgress(o);
				}
				else
				{
					o.Progress = 100;
					o.ExitCode = 0;
				}
			}
		}


		public PelmeRiaProtocolCardStatus GetProtocolCardData(ulong cardSerial, out PelmeRiaProtocolCardData settings)
		{
			throw new FentevoException("Protocol cards are not supported over V7 protocol.");
		}

		public PelmeRiaProtocolCardStatus SetProtocolCardData(ulong cardSerial, PelmeRiaProtocolCardData cardData)
		{
			throw new FentevoException("Protocol cards are not supported over V7 protocol.");
		}

		public void ResetProtocolCardKeyChange()
		{
			throw new FentevoException("Protocol cards are not supported over V7 protocol.");
		}

		public void SetProtocolCardKeyChange(bool value)
		{
			throw new FentevoException("Protocol cards are not supported over V7 protocol.");
		}

		public PelmeRiaProtocolCardData RecoverProtocolCard(List<byte[]> keys)
		{
			throw new FentevoException("Protocol cards are not supported over V7 protocol.");
		}

		/// <summary>
		/// Clears the key-type table, then writes types 1 to 15 from the settings last passed to
		/// UpdateSettings. A missing key gives 0 and -1 gives 0xFF; any other value must fit in a
		/// byte, or Convert.ToByte throws. Before any UpdateSettings call, every type is written as
		/// 0.
		/// </summary>
		public void SetKeyTypes()
		{
			ClearTable(FentevoV7Definitions.TABLE_KEY_TYPES);
			Log(Message.INFO, "Table KeyTypes cleared", "SetData", DeviceId);

			byte[] keyTypesData = new byte[_Definitions.DefKeyTypes.GetRecordSize()];

			for (int i = 0; i < keyTypesData.Length; i++)
			{
				keyTypesData[i] = 0;
			}

			//# always set to regular

			for (int i = 1; i < 16; i++)
			{
				byte aux = 0x00;
				int keyType = 0;
				if (LastSetupSettings != null && LastSetupSettings.ContainsKey("KeyType_" + i))
				{
					keyType = Convert.ToInt32(LastSetupSettings.Get("KeyType_" + i));
				}
				if (keyType == -1)
				{
					aux = 0xFF;
				}
				else
				{
					aux = Convert.ToByte(keyType);
				}

				_Definitions.DefKeyTypes.SetValue(ref keyTypesData, "KeyType_" + i, aux);
			}

			MemoryWrite(FentevoV7Definitions.ADDRESS_KEY_TYPES, keyTypesData);
			Log(Message.INFO, "SetKeyTypes completed!", "SetKeyTypes", DeviceId);
		}
		#endregion

		#region Unsupported functions

		public PelmeRiaSensorData GetSensorData(MeasuringQuantities table, int recOffset)
		{
			// unsupported
            return new PelmeRiaSensorData();
        }

		public FentevoData GetSensorCurrentData()
		{
            // unsupported
            return new FentevoData();
		}

	    public bool SetCommCryptoKey(byte[] key, bool protocolReader = false, byte protocolReaderAddress = 0, OperationProgress.OnProgress callbackOnOperationProgress = null)
	    {
	        // unsupported
	        return false;
	    }

		public void Dispose()
		{
            // nothing to dispose.
        }

        #endregion
    }
}
