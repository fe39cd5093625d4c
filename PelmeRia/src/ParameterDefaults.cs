/*
 * Builds default parameter definitions for communication lines, controllers and readers as
 * XmlDocument trees, and flattens them into keyword/default-value sets. Each device family has a
 * literal XML template in a string constant. The Get...XML methods parse one template with
 * LoadXml, edit it in place through XPath lookups, and append generated grids sized by a device
 * descriptor or a fixed count. The ...JD methods call the matching XML method and read the keyword
 * and defaultvalue of every param element into a FentevoData. Every call parses a fresh document
 * from the constants, so edits made for one call never carry into the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Fentevo.FentevoLib.Definitions;
using System.IO.Ports;

namespace PelmeRia
{

	/// <summary>
	/// Holds only constants and static methods, with no fields, so no state passes between calls.
	/// All templates share one vocabulary. A param element carries type, keyword, label, level,
	/// desc and defaultvalue. Numeric params add minimum and maximum, and input params add maxchar.
	/// Select params list item children: the item text is the stored value and the item label is
	/// what is shown. Tab and grid elements group params, and the XPath lookups below select on
	/// their keyword or label attributes.
	/// </summary>
	public class ParameterDefaults
	{
        #region XML DOCUMENTS

        #region COMMUNICATION
        /// <summary>
        /// Options shared by every communication line. GetDefaultCommunicationParametersXML loads
        /// this string into its own document for every line type, adjusts some defaults and limits
        /// per type, and copies the result into an options tab. The root is a single grid. The
        /// inner closing and opening grid tags are commented out, so the push-event params sit in
        /// the same grid. LoadXml needs exactly one root element, so re-enabling only one of those
        /// two tags would make the string unparsable.
        /// </summary>
        public const string commCommonOptions = @"
			<grid label=""hw_general_settings"" description="""">
                <param type=""numeric"" keyword=""ComCommunicationTimeout"" label=""hw_communication_timeout"" defaultvalue=""100"" minimum=""50"" maximum=""20000"" level=""advanced"" desc="""" />
				<param type=""numeric"" keyword=""ComDelay"" label=""param_ComDelay"" defaultvalue=""2"" minimum=""0"" maximum=""20""  level=""advanced"" desc="""" />
				<param type=""numeric"" keyword=""EventsFetchDelay"" label=""hw_event_fetching_delay"" defaultvalue=""500"" minimum=""40"" maximum=""100000""  level=""advanced"" desc="""" />
				<param type=""select"" keyword=""Protocol"" label=""takit_protocol"" defaultvalue=""V9""  level=""advanced"" desc=""Protocol"">
					<item label=""V7"">V7</item>
					<item label=""V9"">V9</item>
                    <item label=""ZK Professional SDK"">ZKProSDK</item>
				</param>
				<param type=""select"" keyword=""SecureTransfer"" label=""hw_secure_transfer"" defaultvalue=""true""  level=""advanced"" desc=""Secure transfer - description"">
					<item label=""true"">true</item>
					<item label=""false"">false</item>
				</param>
				<param type=""input"" keyword=""EncryptCommunication"" label=""hw_encrypt_communication"" defaultvalue="""" level=""advanced"" maxchar=""20"" desc=""""/>
                <param type=""input"" keyword=""Port2"" label=""hw_TCP_port2_mobile"" defaultvalue=""1002"" level=""advanced"" desc="""" maxchar=""5"" />
            <!-- <param type=""input"" keyword=""ComOfflineAddress"" label=""hw_communication_offline_address"" defaultvalue=""0"" level=""advanced"" desc="""" maxchar=""3"" /> -->
			<!-- </grid> -->
            <!-- <grid label=""hw_push_events_mode"" description=""""> -->
                <param type=""checkbox"" keyword=""EnablePushEvents"" label=""hw_enablePushEvents"" level=""advanced"" desc="""" defaultvalue=""false"" />
                <param type=""numeric"" keyword=""ComPushKeepAliveInterval"" label=""hw_hw_push_KA_interval"" defaultvalue=""20000"" minimum=""50"" maximum=""60000"" level=""advanced"" desc="""" />
				<param type=""select"" keyword=""LineUseCustomV9CommKey"" label=""hw_comm_crypto_key"" defaultvalue=""default""  level=""advanced"" desc=""V9 Custom communication key"">
                    <item label=""hw_def_crypto_key"">default</item>
					<item label=""hw_custom_crypto_key"">custom</item>
				</param>
                <param type=""checkbox"" keyword=""HasEmbeadedCommunication"" label=""hw_comm_line_for_controller_with_net_interface"" level=""advanced"" desc=""Does the device have built in communication ?"" defaultvalue=""false"" />
			</grid>
        ";


        /// <summary>
        /// Root for a TCP/IP line: a communication element holding Host (ipinput) and Port (input,
        /// at most 5 characters) at basic level, plus a Place param that has only a keyword and a
        /// defaultvalue. The TcpIp branch keeps these defaults and appends an options tab to this
        /// root. The element must stay named communication so the later //communication lookup
        /// finds it.
        /// </summary>
        public const string netSpiderParameters = @"	<communication type=""TcpIp"">
		
			
		<param type=""ipinput"" keyword=""Host"" label=""takit_communication_tcp_host"" defaultvalue=""0.0.0.0"" level=""basic"" desc=""IPAddress - description""/>
		<param type=""input"" keyword=""Port"" label=""takit_communication_tcp_port"" defaultvalue=""1001"" level=""basic"" maxchar=""5"" desc=""Port - description""/>
		
		
		<param keyword=""Place"" defaultvalue=""-1""/>
	   </communication>
       ";
		
		/// <summary>
		/// Root for a serial line. The twelve items COM1 to COM12 in the Port select are replaced
		/// at run time. The default branch of GetDefaultCommunicationParametersXML removes all of
		/// them, inserts the names reported by SerialPort.GetPortNames, and replaces the COM1
		/// default with the first reported name. That lookup matches keyword Port together with
		/// level basic, so both attributes must stay.
		/// </summary>
		public const string serialSpiderParameters = @"	<communication type=""Serial"">
		
		
		<param type=""select""  keyword=""Port"" label=""hw_com_port"" defaultvalue=""COM1"" level=""basic"" desc=""Comport - description"">
			<item label=""COM1"">COM1</item>
			<item label=""COM2"">COM2</item>
			<item label=""COM3"">COM3</item>
			<item label=""COM4"">COM4</item>
			<item label=""COM5"">COM5</item>
			<item label=""COM6"">COM6</item>
			<item label=""COM7"">COM7</item>
			<item label=""COM8"">COM8</item>
			<item label=""COM9"">COM9</item>
			<item label=""COM10"">COM10</item>
			<item label=""COM11"">COM11</item>
			<item label=""COM12"">COM12</item>
		</param>
	</communication>
    ";

        /// <summary>
        /// Extra grid used only for serial lines; it is appended after the common grid inside the
        /// options tab. Select values are the stored strings, and the baud default 19200 equals one
        /// item's text. Parity is stored as 0, 1 or 2, with None, Odd and Even as the shown labels.
        /// Stop bits default to 1.
        /// </summary>
        public const string serialSpiderOptions = @"        <grid label=""Serial interface"" description="""">	
		    <param type=""select"" keyword=""SerialBaud"" label=""hw_baud_rate"" level=""advanced"" desc="""" defaultvalue=""19200"">
			    <item label=""1200"">1200</item>
			    <item label=""2400"">2400</item>
			    <item label=""4800"">4800</item>
			    <item label=""9600"">9600</item>
			    <item label=""19200"">19200</item>
			    <item label=""38400"">38400</item>
			    <item label=""57600"">57600</item>
			    <item label=""115200"">115200</item>
			    <item label=""230400"">230400</item>
		    </param>
		    <param type=""select"" keyword=""SerialParity"" label=""hw_parity"" level=""advanced"" desc="""" defaultvalue=""0"">
			    <item label=""None"">0</item>
			    <item label=""Odd"">1</item>
			    <item label=""Even"">2</item>
		    </param>
		    <param type=""select"" keyword=""SerialStop"" label=""Stop bits"" level=""advanced"" desc="""" defaultvalue=""1"">
			    <item label=""1"">1</item>
			    <item label=""2"">2</item>
		    </param>
        </grid>
        ";

        /// <summary>
        /// Root for a USB line, with a single USBSerialNumber select that starts with no items and
        /// an empty default. The USB branch fills it from the enumerated devices. That branch finds
        /// it with the bare //param XPath, so it must stay the first param in this string;
        /// otherwise the device list would attach to whichever param comes first.
        /// </summary>
        public const string UsbSpiderParameters = @"	<communication type=""USB"">
			
		<param type=""select"" keyword=""USBSerialNumber"" label=""takit_communication_usb_serial_number"" defaultvalue="""" level=""basic"" desc=""Serijska številka USB naprave""/>
	    </communication>
        ";

        #endregion 
		
		#region regisH

        /// <summary>
        /// Base template for 24 controller types of the Regis H family, which load it and then
        /// prune or retune it. Basic params come first: InUse, Address, KeypadModel,
        /// KeypadLevelOnReset and DeviceType. Then come tabs keyed Options, Doors, Times and
        /// Advanced, plus an anti-pass-back tab with no keyword. The Doors tab is empty here and
        /// receives generated grids. The case branches find nodes by the keywords seen here and use
        /// the results without null checks, so renaming a targeted keyword or deleting a targeted
        /// node makes those branches throw.
        /// </summary>
        public const string regisHParameters = @"
	<controller type=""RegisH"">
		
		<!--BASIC-->
		
		<param type=""select"" keyword=""InUse"" label=""takit_use_controller"" defaultvalue=""true""  level=""basic"" desc=""Ali naj bo kontroler aktiven?"">
			<item label=""takit_yes"">true</item>
			<item label=""takit_no"">false</item>
		</param>
		<param type=""numeric"" keyword=""Address"" label=""takit_controller_address"" defaultvalue=""1"" minimum=""0"" maximum=""255""  level=""basic"" desc=""Controllers address."" />
		<param type=""select"" keyword=""KeypadModel"" label=""hw_keypad_model"" defaultvalue=""1""  level=""basic"" desc="""">
			<item keyword=""Horizontal"" label=""mm_horizontal"">0</item>
			<item keyword=""Vertical"" label=""mm_vertical"">1</item>
			<item keyword=""Custom"" label=""hw_custom_keypad_name"">9</item>
		</param>
		<param type=""select"" keyword=""KeypadLevelOnReset"" label=""hw_keypad_level_on_reset"" defaultvalue=""0"" level=""basic"" desc="""">
			<item label=""0"">0</item>
			<item label=""1"">1</item>
			<item label=""2"">2</item>
			<item label=""3"">3</item>
			<item label=""4"">4</item>
			<item label=""5"">5</item>
		</param>
		<param type=""select"" keyword=""DeviceType"" label=""hw_device_type"" defaultvalue=""4""  level=""basic"" desc="""">
            <item label=""hw_wiegand_single_key"">1</item>
            <item label=""hw_wiegand_key_code_after_enter"">2</item>
			<item label=""hw_online_controller"">4</item>
			<item label=""hw_electronic_purse"">6</item>
			<item label=""hw_electronic_purse_set_value"">7</item>
		</param>
				
		<!--ADVANCED-->
        <param keyword=""Place"" defaultvalue=""-1""/>
		<tab keyword=""Options"" label=""hw_options"">
			<grid label=""hw_general_settings"" description="""">
				<param type=""checkbox"" keyword=""FlagsSilentPrebreak"" label=""param_FlagsSilentPrebreak"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsSilentBreak"" label=""hw_silent_break"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsButtonEvent"" label=""hw_sensor_event"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsTamper"" label=""hw_tamper_switch"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsDoorSwitchEvent"" label=""hw_door_switch_event"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsRollCodeCheck"" label=""hw_roll_code_check"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsLinkCards"" label=""hw_link_cards"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsCurrentSensorOff"" label=""hw_disable_overload_protection"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsCTRBuzzer"" label=""hw_controller_buzzer"" level=""advanced"" desc="""" defaultvalue=""true"" />
				
				<param type=""select"" keyword=""CardLng"" label=""hw_card_length"" level=""advanced"" desc="""" defaultvalue=""11"">
					<item label=""CardLen4"">4</item>
					<item label=""CardLen11"">11</item>
					<item label=""CardLen24"">24</item>
				</param>
				<param type=""select"" keyword=""StartMacro"" label=""hw_start_macro"" level=""advanced"" desc="""" defaultvalue="""" data=""macros"" />
                <param type=""select"" keyword=""IOResetMacro"" label=""hw_io_reset_macro"" level=""advanced"" desc="""" defaultvalue="""" data=""macros"" />
				<param type=""input"" keyword=""CntVal"" label=""hw_counter_margin_value"" level=""advanced"" desc="""" defaultvalue=""0"" />
                <param type=""time"" keyword=""CntValResetTime"" label=""hw_counter_value_reset_time"" level=""advanced"" desc="""" defaultvalue=""65535"" />
				<param type=""select"" keyword=""LEqMacro"" label=""hw_people_count_less_or_equal_Macro"" level=""advanced"" desc="""" defaultvalue="""" data=""macros"" />
				<param type=""select"" keyword=""GtMacro"" label=""hw_people_count_greater_macro"" level=""advanced"" desc="""" defaultvalue="""" data=""macros"" />
				<param type=""numeric"" keyword=""TimeSetFrequency"" label=""hw_set_time_frequency_in_seconds"" minimum=""1"" maximum=""5000""  level=""advanced"" desc="""" defaultvalue=""600"" />
			
			</grid>
			<grid label=""hw_blocking"" description="""">
				<param type=""checkbox"" keyword=""NegateExternal1"" label=""param_NegateExternal1"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""NegateExternal2"" label=""param_NegateExternal2"" level=""advanced"" desc="""" defaultvalue=""false"" />
			</grid>
				
		</tab>
		<tab keyword=""Doors"" label=""hw_doors"">
		</tab>
		<tab keyword=""Times"" label=""hw_times"">
			<grid label=""hw_durations_delays"" description=""Unit is Millisecond"">
				<param type=""numeric"" keyword=""TimeEnergyFor"" label=""hw_energy_for_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeOpenIn"" label=""hw_open_in_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeOpenFor"" label=""hw_open_for_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimePreAlarmFor"" label=""hw_pre_alarm_for_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeInputDelay"" label=""hw_input_delay_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeLCDTime"" label=""hw_lcd_time_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeReaderUnblockTime"" label=""hw_reader_unblock_time_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeLastCard"" label=""hw_last_card_time_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
			<!--<param type=""numeric"" keyword=""TimeAlarmPulse"" label=""hw_alarm_pulse_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />-->
				<param type=""numeric"" keyword=""TimeMagnetTime"" label=""hw_magnet_time_sec"" minimum=""5"" maximum=""10""  level=""advanced"" desc="""" defaultvalue=""10"" />
				<param type=""numeric"" keyword=""TimeKeyboardLevelTime"" label=""hw_keyboard_level_time"" minimum=""0"" maximum=""60"" level=""advanced"" desc="""" defaultvalue=""0"" />
			</grid>
			<grid label=""hw_exit_time"" description=""Unit is Minutes"">
			<!--<param type=""checkbox"" keyword=""FlagsExitTime"" label=""param_FlagsExitTime"" level=""advanced"" desc="""" defaultvalue=""0"" />-->
			<!--<param type=""numeric"" keyword=""TimeExitTime"" label=""hw_exit_time_min"" minimum=""1"" maximum=""3600""  level=""advanced"" desc="""" defaultvalue=""1"" />-->
				<param type=""numeric"" keyword=""TimeEcoMode"" label=""hw_eco_mode_in_min"" minimum=""1"" maximum=""3600""  level=""advanced"" desc="""" defaultvalue=""1"" />
			</grid>
		</tab>
		<tab label=""hw_anti_pass_back"">
			<grid label=""hw_settings_for_antipass_back"" description="""">
				<param type=""checkbox"" keyword=""PathAfterReader"" label=""param_PathAfterReader"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""PathAfterDoorSwitch"" label=""param_PathAfterDoorSwitch"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""PathResetClear"" label=""hw_reset_clears"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""PathClearAt00"" label=""hw_clear_at_00_00"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""PathGlobalAPB"" label=""hw_global_antipass_back"" level=""advanced"" desc="""" defaultvalue=""false"" />
			</grid>
		</tab>
		<tab keyword=""Advanced"" label=""hw_advanced"">
			<grid label=""hw_clock_calibration"" description="""">	
				<param type=""select"" keyword=""RTCCalibrationDirection"" label=""hw_clock_accuracy"" level=""advanced"" desc="""" defaultvalue=""Acurate"">
					<item label=""hw_acurate"">255</item>
					<item label=""hw_lags"">0</item>
					<item label=""hw_overtakes"">2</item>
				</param>				
				<param type=""numeric"" keyword=""RTCCalibrationDiff"" label=""hw_time_difference_in_24h_seconds"" minimum=""0"" maximum=""32000"" level=""advanced"" desc="""" defaultvalue=""0"" />
			</grid>
			<grid keyword=""Controller language"" label=""hw_controller_language"" description="""">	
				<param type=""select"" keyword=""ControllerLang"" label=""hw_controller_language"" level=""advanced"" desc="""" defaultvalue=""English"">
					<item label=""English"">0</item>
					<item label=""Slovenski"">1</item>
					<item label=""Hrvatski"">2</item>
                    <item label=""Czech"">3</item>
                    <item label=""Hungarian"">4</item>
                    <item label=""Suomen kieli"">5</item>
				</param>
			</grid>
			<grid keyword=""Display"" label=""hw_display"" description="""">
				<param type=""select"" keyword=""Dimmer"" label=""hw_brightness"" level=""advanced"" desc="""" defaultvalue=""9"">
					<item label=""1"">1</item>
					<item label=""2"">2</item>
					<item label=""3"">3</item>
					<item label=""4"">4</item>
					<item label=""5"">5</item>
					<item label=""6"">6</item>
					<item label=""7"">7</item>
					<item label=""8"">8</item>
					<item label=""9"">9</item>
				</param>
				<param type=""select"" keyword=""DimmerEco"" label=""hw_eco_mode_brightness"" level=""advanced"" desc="""" defaultvalue=""1"">
					<item label=""1"">1</item>
					<item label=""2"">2</item>
					<item label=""3"">3</item>
					<item label=""4"">4</item>
					<item label=""5"">5</item>
					<item label=""6"">6</item>
					<item label=""7"">7</item>
					<item label=""8"">8</item>
					<item label=""9"">9</item>
				</param>
                <param type=""checkbox"" keyword=""FlagsBorderOnButtons"" label=""hw_border_on_buttons"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""select"" keyword=""FTTextbox"" label=""hw_font_thickness_for_keypad_text_box"" level=""advanced"" desc="""" defaultvalue=""0"">
					<item label=""0"">0</item>
					<item label=""1"">1</item>
					<item label=""2"">2</item>
					<item label=""3"">3</item>
					<item label=""4"">4</item>
					<item label=""5"">5</item>
					<item label=""6"">6</item>
					<item label=""7"">7</item>
					<item label=""8"">8</item>
					<item label=""9"">9</item>
					<item label=""10"">10</item>
					<item label=""11"">11</item>
					<item label=""12"">12</item>
					<item label=""13"">13</item>
					<item label=""14"">14</item>
					<item label=""15"">15</item>
					<item label=""16"">16</item>
					<item label=""17"">17</item>
					<item label=""18"">18</item>
					<item label=""19"">19</item>
					<item label=""20"">20</item>
				</param>
				<param type=""select"" keyword=""FTButtons"" label=""hw_font_thickness_for_keypad_buttons"" level=""advanced"" desc="""" defaultvalue=""0"">
					<item label=""0"">0</item>
					<item label=""1"">1</item>
					<item label=""2"">2</item>
					<item label=""3"">3</item>
					<item label=""4"">4</item>
					<item label=""5"">5</item>
					<item label=""6"">6</item>
					<item label=""7"">7</item>
					<item label=""8"">8</item>
					<item label=""9"">9</item>
					<item label=""10"">10</item>
					<item label=""11"">11</item>
					<item label=""12"">12</item>
					<item label=""13"">13</item>
					<item label=""14"">14</item>
					<item label=""15"">15</item>
					<item label=""16"">16</item>
					<item label=""17"">17</item>
					<item label=""18"">18</item>
					<item label=""19"">19</item>
					<item label=""20"">20</item>
				</param>
                <param type=""numeric"" keyword=""MinTouchLen"" label=""hw_minimum_time_to_register_touch_button_ms"" minimum=""30"" maximum=""3000"" level=""advanced"" desc="""" defaultvalue=""50"" />
                <param type=""checkbox"" keyword=""FlagsTransparentDisplay"" label=""hw_transparent_display"" level=""advanced"" desc="""" defaultvalue=""false"" />
			</grid>
			<grid label=""hw_protocol_cards"" description="""">	
                <param type=""numeric"" keyword=""RWCCValueSubtract"" label=""hw_value_for_subtraction"" minimum=""0"" maximum=""4294967295""  level=""advanced"" desc="""" defaultvalue=""0"" />
                <param type=""numeric"" keyword=""RWCCMifareClassicAddress"" label=""hw_address_where_data_is_recorded"" minimum=""512"" maximum=""976""  level=""advanced"" desc="""" defaultvalue=""512"" />
			</grid>

			<grid label=""hw_operation_mode"" description="""">
			<!--<param type=""checkbox"" keyword=""OfflineMode"" label=""hw_offline_mode"" level=""advanced"" desc="""" defaultvalue=""false"" />-->
				<param type=""checkbox"" keyword=""FlagsOfflineMasterMode"" label=""hw_offline_master_mode"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsSpiderMode"" label=""hw_spider_mode"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsCardDetectedSound"" label=""hw_enable_card_detected_sound"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""Flags3PProtectionMode"" label=""hw_read_card_number_from_card_memory"" level=""advanced"" desc="""" defaultvalue=""false"" />
                <param type=""checkbox"" keyword=""FlagsUseSerialNoIf3ProFails"" label=""hw_serial_ifno_3p"" level=""advanced"" desc="""" defaultvalue=""false"" />
                <param type=""checkbox"" keyword=""FlagsChange3ProKeyOnCard"" label=""hw_change_3pro_key_on_card"" level=""advanced"" desc="""" defaultvalue=""true"" />
                <param type=""checkbox"" keyword=""FlagsTAKeyBeforeCard"" label=""hw_require_TA_key_before_card_is_read"" level=""advanced"" desc="""" defaultvalue=""false"" />
                <param type=""checkbox"" keyword=""FlagsAutoFunctionEvent"" label=""hw_write_event_when_auto_function_is_executed"" level=""advanced"" desc="""" defaultvalue=""true"" />
                <param type=""select"" keyword=""DeviceSubtype"" label=""hw_controller_submode"" level=""advanced"" desc="""" defaultvalue=""0"">
                    <item label=""lunch_normal"">0</item>
                    <item label=""hw_beep_on_enter"">1</item>
                </param>
                <param type=""select"" keyword=""CardReadingMode"" label=""hw_card_reading_mode"" level=""advanced"" desc="""" defaultvalue=""0"">
                    <item label=""hw_default"">0</item>
                    <item label=""1"">1</item>
                    <item label=""2"">2</item>
                </param>
<!--
				<param type=""select"" keyword=""ProtocolRdrCh"" label=""hw_protocol_rdr_ch"" level=""advanced"" desc="""" defaultvalue=""0"">
					<item label=""CA-CB bus"">0</item>
					<item label=""XA-XB bus"">1</item>
				</param>
-->
			</grid>

		</tab>
				
	</controller>
				
        ";
		
		#endregion
		
		#region Regis_touch



        /// <summary>
        /// Template for Regis_Touch, loaded without per-type edits. Compared with the Regis H
        /// template, it adds ControllerHost and ControllerPort at basic level. It has no keypad
        /// params, no DeviceType and no Display grid. Its Times tab holds alarm and unblock times
        /// instead of the magnet and keyboard-level times, and it has an exit-time grid with
        /// FlagsExitTime and TimeExitTime. It still has the Options and Doors tabs, so the
        /// key-type, input and door grids are generated for it.
        /// </summary>
        public const string regisTouchParameters = @"	<controller type=""Regis_Touch"">
		
		<!--BASIC-->
		
		<param type=""select"" keyword=""InUse"" label=""takit_use_controller"" defaultvalue=""true""  level=""basic"" desc=""Ali je kontroler uporabljen v konfiguraciji"">
			<item label=""takit_yes"">true</item>
			<item label=""takit_no"">false</item>
		</param>
		
		<param type=""numeric"" keyword=""Address"" label=""takit_controller_address"" defaultvalue=""1"" minimum=""0"" maximum=""255""  level=""basic"" desc=""Primer vnosa numerične vrednosti z omejitvijo zgornje in spodnje vrednosti, in podano privzeto vrednostjo"" />
		<param type=""ipinput"" keyword=""ControllerHost"" label=""hw_keypad_model"" defaultvalue=""192.168.110.103"" level=""basic"" desc=""IPAddress - description""/>
		<param type=""input"" keyword=""ControllerPort"" label=""takit_communication_comport"" defaultvalue=""1001"" level=""basic"" maxchar=""20"" desc=""Port - description""/>
		
		<!--ADVANCED-->
        <param keyword=""Place"" defaultvalue=""-1""/>
		<tab keyword=""Options"" label=""hw_options"">
			<grid label=""hw_general_settings"" description="""">
				<param type=""checkbox"" keyword=""FlagsSilentPrebreak"" label=""param_FlagsSilentPrebreak"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsSilentBreak"" label=""hw_silent_break"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsButtonEvent"" label=""hw_sensor_event"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsTamper"" label=""hw_tamper_switch"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsRollCodeCheck"" label=""hw_roll_code_check"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsLinkCards"" label=""hw_link_cards"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsCurrentSensorOff"" label=""hw_disable_overload_protection"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsCTRBuzzer"" label=""hw_controller_buzzer"" level=""advanced"" desc="""" defaultvalue=""true"" />
				
				<param type=""select"" keyword=""CardLng"" label=""hw_card_length"" level=""advanced"" desc="""" defaultvalue=""11"">
					<item label=""CardLen4"">4</item>
					<item label=""CardLen11"">11</item>
					<item label=""CardLen24"">24</item>
				</param>
				<param type=""select"" keyword=""StartMacro"" label=""hw_start_macro"" level=""advanced"" desc="""" defaultvalue="""" data=""macros"" />
				<param type=""input"" keyword=""CntVal"" label=""hw_people_count_value"" level=""advanced"" desc="""" defaultvalue=""0"" />
				<param type=""select"" keyword=""LEqMacro"" label=""hw_people_count_less_or_equal_Macro"" level=""advanced"" desc="""" defaultvalue="""" data=""macros"" />
				<param type=""select"" keyword=""GtMacro"" label=""hw_people_count_greater_macro"" level=""advanced"" desc="""" defaultvalue="""" data=""macros"" />
				<param type=""numeric"" keyword=""TimeSetFrequency"" label=""hw_set_time_frequency_in_seconds"" minimum=""1"" maximum=""5000""  level=""advanced"" desc="""" defaultvalue=""600"" />
			
			</grid>
			<grid label=""hw_blocking"" description="""">
				<param type=""checkbox"" keyword=""NegateExternal1"" label=""param_NegateExternal1"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""NegateExternal2"" label=""param_NegateExternal2"" level=""advanced"" desc="""" defaultvalue=""false"" />
			</grid>
				
		</tab>
		<tab keyword=""Doors"" label=""hw_doors"">
		</tab>
		<tab keyword=""Times"" label=""hw_times"">
			<grid label=""hw_durations_delays"" description=""Unit is Millisecond"">
				<param type=""numeric"" keyword=""TimeEnergyFor"" label=""hw_energy_for_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeOpenIn"" label=""hw_open_in_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeOpenFor"" label=""hw_open_for_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeAlarmIn"" label=""hw_alarm_in_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeUnblockFor"" label=""hw_unblock_for_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeAlarmDelayLine"" label=""hw_alarm_delay_line_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeLCDTime"" label=""hw_lcd_time_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeLastCard"" label=""hw_last_card_time_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeAlarmPulse"" label=""hw_alarm_pulse_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeInputDelay"" label=""hw_input_delay_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
			</grid>
			<grid label=""hw_exit_time"" description=""Unit is Minutes"">
				<param type=""checkbox"" keyword=""FlagsExitTime"" label=""param_FlagsExitTime"" level=""advanced"" desc="""" defaultvalue=""0"" />
				<param type=""numeric"" keyword=""TimeExitTime"" label=""hw_exit_time_min"" minimum=""1"" maximum=""3600""  level=""advanced"" desc="""" defaultvalue=""1"" />
			</grid>
		</tab>
		<tab label=""hw_anti_pass_back"">
			<grid label=""hw_settings_for_antipass_back"" description="""">
				<param type=""checkbox"" keyword=""PathAfterReader"" label=""param_PathAfterReader"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""PathAfterDoorSwitch"" label=""param_PathAfterDoorSwitch"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""PathResetClear"" label=""hw_reset_clears"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""PathClearAt00"" label=""hw_clear_at_00_00"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""PathGlobalAPB"" label=""hw_global_antipass_back"" level=""advanced"" desc="""" defaultvalue=""false"" />
			</grid>
		</tab>
		<tab keyword=""Advanced"" label=""hw_advanced"">
			<grid label=""hw_clock_calibration"" description="""">	
				<param type=""select"" keyword=""RTCCalibrationDirection"" label=""hw_clock_accuracy"" level=""advanced"" desc="""" defaultvalue=""Acurate"">
					<item label=""hw_acurate"">255</item>
					<item label=""hw_lags"">0</item>
					<item label=""hw_overtakes"">2</item>
				</param>				
				<param type=""numeric"" keyword=""RTCCalibrationDiff"" label=""hw_time_difference_in_24h_seconds"" minimum=""0"" maximum=""32000"" level=""advanced"" desc="""" defaultvalue=""0"" />
			</grid>
			<grid keyword=""Controller language"" label=""hw_controller_language"" description="""">	
				<param type=""select"" keyword=""ControllerLang"" label=""hw_controller_language"" level=""advanced"" desc="""" defaultvalue=""English"">
					<item label=""English"">0</item>
					<item label=""Slovenski"">1</item>
					<item label=""Hrvatski"">2</item>
				</param>
				<param type=""checkbox"" keyword=""EnableUnicode"" label=""hw_enable_unicode_texts"" level=""advanced"" desc="""" defaultvalue=""false"" />
			</grid>
		</tab>
				
				
	</controller>
";
		
		#endregion

        #region rex

        /// <summary>
        /// Template for Rex: InUse and Address as basic params, then the same Options, Doors,
        /// Times, anti-pass-back and Advanced tabs as the Regis Touch template. EnableUnicode is
        /// marked hidden here with default true. The Rex branch of
        /// GetDefaultControllerParametersXML sets that default to false. It finds the param through
        /// the Advanced tab and the grid keyed Controller language, so those keywords must stay.
        /// </summary>
        public const string rexParameters = @"	<controller type=""Rex"">
		
		<!--BASIC-->
		
		<param type=""select"" keyword=""InUse"" label=""takit_use_controller"" defaultvalue=""true""  level=""basic"" desc=""Ali je kontroler uporabljen v konfiguraciji"">
			<item label=""takit_yes"">true</item>
			<item label=""takit_no"">false</item>
		</param>
		
		<param type=""numeric"" keyword=""Address"" label=""takit_controller_address"" defaultvalue=""1"" minimum=""0"" maximum=""255""  level=""basic"" desc=""Primer vnosa numerične vrednosti z omejitvijo zgornje in spodnje vrednosti, in podano privzeto vrednostjo"" />

		
		<!--ADVANCED-->
        <param keyword=""Place"" defaultvalue=""-1""/>
		<tab keyword=""Options"" label=""hw_options"">
			<grid label=""hw_general_settings"" description="""">
				<param type=""checkbox"" keyword=""FlagsSilentPrebreak"" label=""param_FlagsSilentPrebreak"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsSilentBreak"" label=""hw_silent_break"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsButtonEvent"" label=""hw_sensor_event"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsTamper"" label=""hw_tamper_switch"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsRollCodeCheck"" label=""hw_roll_code_check"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsLinkCards"" label=""hw_link_cards"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsCurrentSensorOff"" label=""hw_disable_overload_protection"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsCTRBuzzer"" label=""hw_controller_buzzer"" level=""advanced"" desc="""" defaultvalue=""true"" />
				
				<param type=""select"" keyword=""CardLng"" label=""hw_card_length"" level=""advanced"" desc="""" defaultvalue=""11"">
					<item label=""CardLen4"">4</item>
					<item label=""CardLen11"">11</item>
					<item label=""CardLen24"">24</item>
				</param>
				<param type=""select"" keyword=""StartMacro"" label=""hw_start_macro"" level=""advanced"" desc="""" defaultvalue="""" data=""macros"" />
				<param type=""input"" keyword=""CntVal"" label=""hw_people_count_value"" level=""advanced"" desc="""" defaultvalue=""0"" />
				<param type=""select"" keyword=""LEqMacro"" label=""hw_people_count_less_or_equal_Macro"" level=""advanced"" desc="""" defaultvalue="""" data=""macros"" />
				<param type=""select"" keyword=""GtMacro"" label=""hw_people_count_greater_macro"" level=""advanced"" desc="""" defaultvalue="""" data=""macros"" />
				<param type=""numeric"" keyword=""TimeSetFrequency"" label=""hw_set_time_frequency_in_seconds"" minimum=""1"" maximum=""5000""  level=""advanced"" desc="""" defaultvalue=""600"" />
			
			</grid>
			<grid label=""hw_blocking"" description="""">
				<param type=""checkbox"" keyword=""NegateExternal1"" label=""param_NegateExternal1"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""NegateExternal2"" label=""param_NegateExternal2"" level=""advanced"" desc="""" defaultvalue=""false"" />
			</grid>
				
		</tab>
		<tab keyword=""Doors"" label=""hw_doors"">			
		</tab>
		<tab keyword=""Times"" label=""hw_times"">
			<grid label=""hw_durations_delays"" description=""Unit is Millisecond"">
				<param type=""numeric"" keyword=""TimeEnergyFor"" label=""hw_energy_for_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeOpenIn"" label=""hw_open_in_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeOpenFor"" label=""hw_open_for_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeAlarmIn"" label=""hw_alarm_in_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeUnblockFor"" label=""hw_unblock_for_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeAlarmDelayLine"" label=""hw_alarm_delay_line_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeLCDTime"" label=""hw_lcd_time_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeLastCard"" label=""hw_last_card_time_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeAlarmPulse"" label=""hw_alarm_pulse_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeInputDelay"" label=""hw_input_delay_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
			</grid>
			<grid label=""hw_exit_time"" description=""Unit is Minutes"">
				<param type=""checkbox"" keyword=""FlagsExitTime"" label=""param_FlagsExitTime"" level=""advanced"" desc="""" defaultvalue=""0"" />
				<param type=""numeric"" keyword=""TimeExitTime"" label=""hw_exit_time_min"" minimum=""1"" maximum=""3600""  level=""advanced"" desc="""" defaultvalue=""1"" />
			</grid>
		</tab>
		<tab label=""hw_anti_pass_back"">
			<grid label=""hw_settings_for_antipass_back"" description="""">
				<param type=""checkbox"" keyword=""PathAfterReader"" label=""param_PathAfterReader"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""PathAfterDoorSwitch"" label=""param_PathAfterDoorSwitch"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""PathResetClear"" label=""hw_reset_clears"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""PathClearAt00"" label=""hw_clear_at_00_00"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""PathGlobalAPB"" label=""hw_global_antipass_back"" level=""advanced"" desc="""" defaultvalue=""false"" />
			</grid>
		</tab>
		<tab keyword=""Advanced"" label=""hw_advanced"">
			<grid label=""hw_clock_calibration"" description="""">	
				<param type=""select"" keyword=""RTCCalibrationDirection"" label=""hw_clock_accuracy"" level=""advanced"" desc="""" defaultvalue=""Acurate"">
					<item label=""hw_acurate"">255</item>
					<item label=""hw_lags"">0</item>
					<item label=""hw_overtakes"">2</item>
				</param>				
				<param type=""numeric"" keyword=""RTCCalibrationDiff"" label=""hw_time_difference_in_24h_seconds"" minimum=""0"" maximum=""32000"" level=""advanced"" desc="""" defaultvalue=""0"" />
			</grid>
			<grid keyword=""Controller language"" label=""hw_controller_language"" description="""">	
				<param type=""select"" keyword=""ControllerLang"" label=""hw_controller_language"" level=""advanced"" desc="""" defaultvalue=""English"">
					<item label=""English"">0</item>
					<item label=""Slovenski"">1</item>
					<item label=""Hrvatski"">2</item>
				</param>
				<param type=""checkbox"" keyword=""EnableUnicode"" label=""hw_enable_unicode_texts"" level=""advanced"" desc="""" defaultvalue=""true"" hidden=""true"" />
			</grid>
		</tab>
	</controller>";

        #endregion

        #region populus4

        /// <summary>
        /// Template for Populus4, and the fallback for every controller type without its own case
        /// in GetDefaultControllerParametersXML. It has no Advanced tab, so it carries no clock,
        /// language or display settings. For Populus4 itself, two key-manager times are appended to
        /// the grid labelled hw_durations_delays. The fallback path uses the string unchanged.
        /// </summary>
        public const string populus4Parameters = @"<controller type=""Populus4"">
		
		<!--BASIC-->
		
		<param type=""select"" keyword=""InUse"" label=""takit_use_controller"" defaultvalue=""true""  level=""basic"" desc=""Ali je kontroler uporabljen v konfiguraciji"">
			<item label=""takit_yes"">true</item>
			<item label=""takit_no"">false</item>
		</param>
		
		<param type=""numeric"" keyword=""Address"" label=""takit_controller_address"" defaultvalue=""1"" minimum=""0"" maximum=""255""  level=""basic"" desc=""Primer vnosa numerične vrednosti z omejitvijo zgornje in spodnje vrednosti, in podano privzeto vrednostjo"" />

		
		<!--ADVANCED-->
        <param keyword=""Place"" defaultvalue=""-1""/>
		<tab keyword=""Options"" label=""hw_options"">
			<grid label=""hw_general_settings"" description="""">
				<param type=""checkbox"" keyword=""FlagsSilentPrebreak"" label=""param_FlagsSilentPrebreak"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsSilentBreak"" label=""hw_silent_break"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsButtonEvent"" label=""hw_sensor_event"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsTamper"" label=""hw_tamper_switch"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsRollCodeCheck"" label=""hw_roll_code_check"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsLinkCards"" label=""hw_link_cards"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsCurrentSensorOff"" label=""hw_disable_overload_protection"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""FlagsCTRBuzzer"" label=""hw_controller_buzzer"" level=""advanced"" desc="""" defaultvalue=""true"" />
				
				<param type=""select"" keyword=""CardLng"" label=""hw_card_length"" level=""advanced"" desc="""" defaultvalue=""11"">
					<item label=""CardLen4"">4</item>
					<item label=""CardLen11"">11</item>
					<item label=""CardLen24"">24</item>
				</param>
				<param type=""select"" keyword=""StartMacro"" label=""hw_start_macro"" level=""advanced"" desc="""" defaultvalue="""" data=""macros"" />
				<param type=""input"" keyword=""CntVal"" label=""hw_counter_margin_value"" level=""advanced"" desc="""" defaultvalue=""0"" />
                <param type=""time"" keyword=""CntValResetTime"" label=""hw_counter_value_reset_time"" level=""advanced"" desc="""" defaultvalue=""65535"" />
				<param type=""select"" keyword=""LEqMacro"" label=""hw_people_count_less_or_equal_Macro"" level=""advanced"" desc="""" defaultvalue="""" data=""macros"" />
				<param type=""select"" keyword=""GtMacro"" label=""hw_people_count_greater_macro"" level=""advanced"" desc="""" defaultvalue="""" data=""macros"" />
				<param type=""numeric"" keyword=""TimeSetFrequency"" label=""hw_set_time_frequency_in_seconds"" minimum=""1"" maximum=""5000""  level=""advanced"" desc="""" defaultvalue=""600"" />
			
			</grid>
			<grid label=""hw_blocking"" description="""">
				<param type=""checkbox"" keyword=""NegateExternal1"" label=""param_NegateExternal1"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""NegateExternal2"" label=""param_NegateExternal2"" level=""advanced"" desc="""" defaultvalue=""false"" />
			</grid>
				
		</tab>
		<tab keyword=""Doors"" label=""hw_doors"">		
		</tab>
		<tab keyword=""Times"" label=""hw_times"">
			<grid label=""hw_durations_delays"" description=""Unit is Millisecond"">
				<param type=""numeric"" keyword=""TimeEnergyFor"" label=""hw_energy_for_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeOpenIn"" label=""hw_open_in_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeOpenFor"" label=""hw_open_for_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeAlarmIn"" label=""hw_alarm_in_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeUnblockFor"" label=""hw_unblock_for_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeAlarmDelayLine"" label=""hw_alarm_delay_line_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeLCDTime"" label=""hw_lcd_time_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeLastCard"" label=""hw_last_card_time_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeAlarmPulse"" label=""hw_alarm_pulse_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
				<param type=""numeric"" keyword=""TimeInputDelay"" label=""hw_input_delay_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
			</grid>
			<grid label=""hw_exit_time"" description=""Unit is Minutes"">
				<param type=""checkbox"" keyword=""FlagsExitTime"" label=""param_FlagsExitTime"" level=""advanced"" desc="""" defaultvalue=""0"" />
				<param type=""numeric"" keyword=""TimeExitTime"" label=""hw_exit_time_min"" minimum=""1"" maximum=""3600""  level=""advanced"" desc="""" defaultvalue=""1"" />
			</grid>
		</tab>
		<tab label=""hw_anti_pass_back"">
			<grid label=""hw_settings_for_antipass_back"" description="""">
				<param type=""checkbox"" keyword=""PathAfterReader"" label=""param_PathAfterReader"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""PathAfterDoorSwitch"" label=""param_PathAfterDoorSwitch"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""PathResetClear"" label=""hw_reset_clears"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""PathClearAt00"" label=""hw_clear_at_00_00"" level=""advanced"" desc="""" defaultvalue=""false"" />
				<param type=""checkbox"" keyword=""PathGlobalAPB"" label=""hw_global_antipass_back"" level=""advanced"" desc="""" defaultvalue=""false"" />
			</grid>
		</tab>
				
				
	</controller>";
		
		#endregion

        #region StandaloneReader

        /// <summary>
        /// Minimal controller template. Its InUse defaults to false, unlike the other controller
        /// templates, and its only tab is Options with a single checkbox. With no Doors tab, the
        /// input and door grid helpers would add nothing to it. SetKeyTypes would still append its
        /// button grid to the Options tab.
        /// </summary>
        public const string standaloneReaderParameters = @"<controller type=""StandaloneReader"">
		
		    <!--BASIC-->
		
		    <param type=""select"" keyword=""InUse"" label=""takit_use_controller"" defaultvalue=""false""  level=""basic"" desc=""Ali je kontroler uporabljen v konfiguraciji"">
			    <item label=""takit_yes"">true</item>
			    <item label=""takit_no"">false</item>
		    </param>
		
		    <param type=""numeric"" keyword=""Address"" label=""takit_controller_address"" defaultvalue=""1"" minimum=""0"" maximum=""255""  level=""basic"" desc=""Primer vnosa numerične vrednosti z omejitvijo zgornje in spodnje vrednosti, in podano privzeto vrednostjo"" />

		    <!--ADVANCED-->
            <param keyword=""Place"" defaultvalue=""-1""/>
		    <tab keyword=""Options"" label=""hw_options"">
			    <grid label=""hw_general_settings"" description="""">
				    <param type=""checkbox"" keyword=""FlagsSilentPrebreak"" label=""param_FlagsSilentPrebreak"" level=""advanced"" desc="""" defaultvalue=""false"" />
			    </grid>
		    </tab>
				
	    </controller>";

        #endregion

        #region Lockart

        /// <summary>
        /// Lockart template: only InUse and Address, with no tabs and no Place param. No Options or
        /// Doors tab exists, so every grid helper run after loading it returns early. The finished
        /// document holds just these two params, plus the maxreaders and type attributes on the
        /// root.
        /// </summary>
        public const string lockartParameters = @"
	<controller type=""Lockart"">
		
		<!--BASIC-->
		
		<param type=""select"" keyword=""InUse"" label=""takit_use_controller"" defaultvalue=""true""  level=""basic"" desc=""Ali naj bo kontroler aktiven?"">
			<item label=""takit_yes"">true</item>
			<item label=""takit_no"">false</item>
		</param>
		<param type=""numeric"" keyword=""Address"" label=""takit_controller_address"" defaultvalue=""1"" minimum=""0"" maximum=""255""  level=""basic"" desc=""Controllers address."" />
		
	</controller>
				
        ";
		
		#endregion



        #region ZK_ProSDK_Ctrl

        /// <summary>
        /// Template loaded for ZK_TF1700_Battery. Like the Lockart template, it has only InUse and
        /// Address and no tabs. The root's type value is overwritten with the requested
        /// ControllerType name at the end of GetDefaultControllerParametersXML, so the literal type
        /// written here does not reach the result.
        /// </summary>
        public const string ZK_ProSDK_CtrlParameters = @"
	<controller type=""ZK_TF1700_BW"">
		
		<!--BASIC-->
		
		<param type=""select"" keyword=""InUse"" label=""takit_use_controller"" defaultvalue=""true""  level=""basic"" desc=""Ali naj bo kontroler aktiven?"">
			<item label=""takit_yes"">true</item>
			<item label=""takit_no"">false</item>
		</param>
		<param type=""numeric"" keyword=""Address"" label=""takit_controller_address"" defaultvalue=""1"" minimum=""0"" maximum=""255""  level=""basic"" desc=""Controllers address."" />
								
	</controller>
				
        ";
		
		#endregion

        #region Third party

        /// <summary>
        /// Template loaded for ZK_InBioPro: a single Address param, with no InUse and no tabs. The
        /// flattened parameter set for that type therefore holds only Address.
        /// </summary>
        public const string ThirdPartyVirtual_CtrlParameters = @"<controller type=""ThirdPartyVirtual"">
            <param type=""numeric"" keyword=""Address"" label=""takit_controller_address"" defaultvalue=""1"" minimum=""0"" maximum=""255""  level=""basic"" desc=""Controllers address."" />
        </controller>";

        #endregion

        #region basicHotelParameters

        /// <summary>
        /// Template used whenever GetDefaultControllerParametersXML is called with basic set to
        /// true, whatever the controller type. It holds InUse, Address, Place and FlagsCTRBuzzer
        /// directly under the root and has no tabs. On that path no grids and no maxreaders
        /// attribute are added, and the root type is replaced by the requested type name.
        /// </summary>
        public const string basicHotelParameters = @"
	<controller type=""PopulusX"">
		
		<!--BASIC-->
		
		<param type=""select"" keyword=""InUse"" label=""takit_use_controller"" defaultvalue=""true""  level=""basic"" desc=""Ali naj bo kontroler aktiven?"">
			<item label=""takit_yes"">true</item>
			<item label=""takit_no"">false</item>
		</param>
		<param type=""numeric"" keyword=""Address"" label=""takit_controller_address"" defaultvalue=""1"" minimum=""0"" maximum=""255""  level=""basic"" desc=""Controllers address."" />
				
		<!--ADVANCED-->
        <param keyword=""Place"" defaultvalue=""-1""/>
        <param type=""checkbox"" keyword=""FlagsCTRBuzzer"" label=""hw_controller_buzzer"" level=""advanced"" desc="""" defaultvalue=""true"" />
				
	</controller>
				
        ";

        #endregion

        #endregion

        #region XML parts

        /// <summary>
        /// Fragment holding the reader Direction select. The stored values are 3, 1 and 2, and 3
        /// carries the pass label and is also the default. It has no root element, so it can be
        /// embedded in another string but cannot be passed to LoadXml on its own. The reader
        /// templates below write the same select out in full.
        /// </summary>
        private const string readerCommonBasicParameters = @"
    	        <param type=""select"" keyword=""Direction"" label=""mm_direction"" defaultvalue=""3""  level=""basic"" desc=""Direction - description"">
			        <item label=""takit_pass"">3</item>
			        <item label=""mm_entry"">1</item>
			        <item label=""takit_exit"">2</item>
		        </param>";

        /// <summary>
        /// Fragment of advanced reader settings: a Place param, then an Options tab with a general
        /// grid of eleven checkboxes and a grid keyed Blocking and Enabling. It has two top-level
        /// elements, so it cannot be loaded on its own either. Its content equals what the wiegand
        /// template holds after Direction.
        /// </summary>
        private const string readerCommonAdvancedParameters = @"
                <param keyword=""Place"" defaultvalue=""-1""/>	
		        <tab keyword=""Options"" label=""hw_options"">
			        <grid label=""hw_general_settings"" description="""">
				        <param type=""checkbox"" keyword=""LastCard"" label=""param_LastCard"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""UserPlusPIN"" label=""param_UserPlusPIN"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""NotEndPulseOnOutput"" label=""hw_dont_end_pulse_on_output_sensor_switch_off"" level=""advanced"" desc="""" defaultvalue=""true"" />
				        <param type=""checkbox"" keyword=""NotReportCardXEvents"" label=""hw_dont_report_unknown_card_events"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""KeyFunctions"" label=""hw_enable_key_functions"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""Invert"" label=""hw_invert_card_number"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""ReaderSound"" label=""hw_enable_reader_sound"" level=""advanced"" desc="""" defaultvalue=""true"" />
				        <param type=""checkbox"" keyword=""CardDetectedSound"" label=""hw_enable_card_detected_sound"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""Pro3Mode"" label=""hw_3Pro_mode"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""UseSerialIfPro3Fails"" label=""hw_use_serial_mode_if_3PRO_mode_fails"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""Change3ProKeyOnCard"" label=""hw_change_3pro_key_on_card"" level=""advanced"" desc="""" defaultvalue=""true"" />
			        </grid>		
			        <grid keyword=""Blocking and Enabling"" label=""hw_blocking_and_enabling"" description="""">
				        <param type=""checkbox"" keyword=""Blocked"" label=""param_Blocked"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""BlockKbdWithReader"" label=""hw_also_block_keypad_when_reader_is_blocked"" level=""advanced"" desc="""" defaultvalue=""true"" />
				        <param type=""checkbox"" keyword=""NoBlockStatusResetAtIOReset"" label=""hw_do_not_reset_blocking_status_at_IO_reset"" level=""advanced"" desc="""" defaultvalue=""false"" />
			        </grid>
		        </tab>";

        /// <summary>
        /// Variant of the advanced fragment for protocol readers. NotEndPulseOnOutput defaults to
        /// false here instead of true. The general grid also gains TimeEnergyFor (1 to 32, default
        /// 3) and a DeviceSubtype select with values 0, 2 and 14. The same settings appear in
        /// protocolReaderParameters.
        /// </summary>
        private const string readerProtocolAdvancedParameters = @"
                <param keyword=""Place"" defaultvalue=""-1""/>	
		        <tab keyword=""Options"" label=""hw_options"">
			        <grid label=""hw_general_settings"" description="""">
				        <param type=""checkbox"" keyword=""LastCard"" label=""param_LastCard"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""UserPlusPIN"" label=""param_UserPlusPIN"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""NotEndPulseOnOutput"" label=""hw_dont_end_pulse_on_output_sensor_switch_off"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""NotReportCardXEvents"" label=""hw_dont_report_unknown_card_events"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""KeyFunctions"" label=""hw_enable_key_functions"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""Invert"" label=""hw_invert_card_number"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""ReaderSound"" label=""hw_enable_reader_sound"" level=""advanced"" desc="""" defaultvalue=""true"" />
				        <param type=""checkbox"" keyword=""CardDetectedSound"" label=""hw_enable_card_detected_sound"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""Pro3Mode"" label=""hw_3Pro_mode"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""UseSerialIfPro3Fails"" label=""hw_use_serial_mode_if_3PRO_mode_fails"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""Change3ProKeyOnCard"" label=""hw_change_3pro_key_on_card"" level=""advanced"" desc="""" defaultvalue=""true"" />
                        <param type=""numeric"" keyword=""TimeEnergyFor"" label=""hw_energy_for_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
                        <param type=""select"" keyword=""DeviceSubtype"" label=""hw_controller_submode"" level=""advanced"" desc="""" defaultvalue=""0"">
                            <item label=""lunch_normal"">0</item>
					        <item label=""hw_card_holder"">2</item>
                            <item label=""hw_led_output"">14</item>
                        </param>
			        </grid>		
			        <grid keyword=""Blocking and Enabling"" label=""hw_blocking_and_enabling"" description="""">
				        <param type=""checkbox"" keyword=""Blocked"" label=""param_Blocked"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""BlockKbdWithReader"" label=""hw_also_block_keypad_when_reader_is_blocked"" level=""advanced"" desc="""" defaultvalue=""true"" />
				        <param type=""checkbox"" keyword=""NoBlockStatusResetAtIOReset"" label=""hw_do_not_reset_blocking_status_at_IO_reset"" level=""advanced"" desc="""" defaultvalue=""false"" />
			        </grid>
		        </tab>";
		
		#endregion
		
		#region New readers params

        /// <summary>
        /// Reader template used for Wiegand and for every reader type without its own case.
        /// GetDefaultReaderParametersXML appends a 16-checkbox door-control grid to the Options tab
        /// and eight unblock-source checkboxes to the grid keyed Blocking and Enabling, so those
        /// two keywords must stay. Afterwards the document holds 40 params: Direction, Place, 11
        /// general checkboxes, 3 blocking checkboxes, 8 unblock sources and 16 doors.
        /// </summary>
        public const string wiegandParameters = @"<reader type=""wiegand"">
    	        <param type=""select"" keyword=""Direction"" label=""mm_direction"" defaultvalue=""3""  level=""basic"" desc=""Direction - description"">
			        <item label=""takit_pass"">3</item>
			        <item label=""mm_entry"">1</item>
			        <item label=""takit_exit"">2</item>
		        </param>
                <param keyword=""Place"" defaultvalue=""-1""/>	
		        <tab keyword=""Options"" label=""hw_options"">
			        <grid label=""hw_general_settings"" description="""">
				        <param type=""checkbox"" keyword=""LastCard"" label=""param_LastCard"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""UserPlusPIN"" label=""param_UserPlusPIN"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""NotEndPulseOnOutput"" label=""hw_dont_end_pulse_on_output_sensor_switch_off"" level=""advanced"" desc="""" defaultvalue=""true"" />
				        <param type=""checkbox"" keyword=""NotReportCardXEvents"" label=""hw_dont_report_unknown_card_events"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""KeyFunctions"" label=""hw_enable_key_functions"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""Invert"" label=""hw_invert_card_number"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""ReaderSound"" label=""hw_enable_reader_sound"" level=""advanced"" desc="""" defaultvalue=""true"" />
				        <param type=""checkbox"" keyword=""CardDetectedSound"" label=""hw_enable_card_detected_sound"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""Pro3Mode"" label=""hw_3Pro_mode"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""UseSerialIfPro3Fails"" label=""hw_use_serial_mode_if_3PRO_mode_fails"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""Change3ProKeyOnCard"" label=""hw_change_3pro_key_on_card"" level=""advanced"" desc="""" defaultvalue=""true"" />
			        </grid>		
			        <grid keyword=""Blocking and Enabling"" label=""hw_blocking_and_enabling"" description="""">
				        <param type=""checkbox"" keyword=""Blocked"" label=""param_Blocked"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""BlockKbdWithReader"" label=""hw_also_block_keypad_when_reader_is_blocked"" level=""advanced"" desc="""" defaultvalue=""true"" />
				        <param type=""checkbox"" keyword=""NoBlockStatusResetAtIOReset"" label=""hw_do_not_reset_blocking_status_at_IO_reset"" level=""advanced"" desc="""" defaultvalue=""false"" />
			        </grid>
		        </tab></reader>";

        /// <summary>
        /// Wiegand template with two extra basic numerics after Direction: Tag (0 to 99, default
        /// 26) and Parameter (0 to 99, default 0). The rest matches the plain wiegand template, so
        /// it receives the same door and unblock grids, and the finished document holds 42 params.
        /// </summary>
        public const string wiegand_customParameters = @"<reader type=""wiegand_custom"">
    	        <param type=""select"" keyword=""Direction"" label=""mm_direction"" defaultvalue=""3""  level=""basic"" desc=""Direction - description"">
			        <item label=""takit_pass"">3</item>
			        <item label=""mm_entry"">1</item>
			        <item label=""takit_exit"">2</item>
		        </param><param type=""numeric"" keyword=""Tag"" label=""hw_parameter_0_number_of_bits"" minimum=""0"" maximum=""99""  level=""basic"" desc="""" defaultvalue=""26"" />
                        <param type=""numeric"" keyword=""Parameter"" label=""hw_parameter_1_shift_to_right"" minimum=""0"" maximum=""99""  level=""basic"" desc="""" defaultvalue=""0"" />
                <param keyword=""Place"" defaultvalue=""-1""/>	
		        <tab keyword=""Options"" label=""hw_options"">
			        <grid label=""hw_general_settings"" description="""">
				        <param type=""checkbox"" keyword=""LastCard"" label=""param_LastCard"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""UserPlusPIN"" label=""param_UserPlusPIN"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""NotEndPulseOnOutput"" label=""hw_dont_end_pulse_on_output_sensor_switch_off"" level=""advanced"" desc="""" defaultvalue=""true"" />
				        <param type=""checkbox"" keyword=""NotReportCardXEvents"" label=""hw_dont_report_unknown_card_events"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""KeyFunctions"" label=""hw_enable_key_functions"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""Invert"" label=""hw_invert_card_number"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""ReaderSound"" label=""hw_enable_reader_sound"" level=""advanced"" desc="""" defaultvalue=""true"" />
				        <param type=""checkbox"" keyword=""CardDetectedSound"" label=""hw_enable_card_detected_sound"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""Pro3Mode"" label=""hw_3Pro_mode"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""UseSerialIfPro3Fails"" label=""hw_use_serial_mode_if_3PRO_mode_fails"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""Change3ProKeyOnCard"" label=""hw_change_3pro_key_on_card"" level=""advanced"" desc="""" defaultvalue=""true"" />
			        </grid>		
			        <grid keyword=""Blocking and Enabling"" label=""hw_blocking_and_enabling"" description="""">
				        <param type=""checkbox"" keyword=""Blocked"" label=""param_Blocked"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""BlockKbdWithReader"" label=""hw_also_block_keypad_when_reader_is_blocked"" level=""advanced"" desc="""" defaultvalue=""true"" />
				        <param type=""checkbox"" keyword=""NoBlockStatusResetAtIOReset"" label=""hw_do_not_reset_blocking_status_at_IO_reset"" level=""advanced"" desc="""" defaultvalue=""false"" />
			        </grid>
		        </tab></reader>";

        /// <summary>
        /// Template for protocol readers: Direction, a Tag numeric from 0 to 255 defaulting to 255,
        /// and the protocol variant of the advanced settings (NotEndPulseOnOutput false,
        /// TimeEnergyFor, DeviceSubtype). The door-control and unblock grids are added as for the
        /// other readers. That gives 43 params: 3 basic, 13 general, 3 blocking, 8 unblock sources
        /// and 16 doors.
        /// </summary>
        public const string protocolReaderParameters = @"<reader type=""Protocol"">
    	        <param type=""select"" keyword=""Direction"" label=""mm_direction"" defaultvalue=""3""  level=""basic"" desc=""Direction - description"">
			        <item label=""takit_pass"">3</item>
			        <item label=""mm_entry"">1</item>
			        <item label=""takit_exit"">2</item>
		        </param><param type=""numeric"" keyword=""Tag"" label=""hw_reader_address"" minimum=""0"" maximum=""255""  level=""basic"" desc="""" defaultvalue=""255"" />
                <param keyword=""Place"" defaultvalue=""-1""/>	
		        <tab keyword=""Options"" label=""hw_options"">
			        <grid label=""hw_general_settings"" description="""">
				        <param type=""checkbox"" keyword=""LastCard"" label=""param_LastCard"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""UserPlusPIN"" label=""param_UserPlusPIN"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""NotEndPulseOnOutput"" label=""hw_dont_end_pulse_on_output_sensor_switch_off"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""NotReportCardXEvents"" label=""hw_dont_report_unknown_card_events"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""KeyFunctions"" label=""hw_enable_key_functions"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""Invert"" label=""hw_invert_card_number"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""ReaderSound"" label=""hw_enable_reader_sound"" level=""advanced"" desc="""" defaultvalue=""true"" />
				        <param type=""checkbox"" keyword=""CardDetectedSound"" label=""hw_enable_card_detected_sound"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""Pro3Mode"" label=""hw_3Pro_mode"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""UseSerialIfPro3Fails"" label=""hw_use_serial_mode_if_3PRO_mode_fails"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""Change3ProKeyOnCard"" label=""hw_change_3pro_key_on_card"" level=""advanced"" desc="""" defaultvalue=""true"" />
                        <param type=""numeric"" keyword=""TimeEnergyFor"" label=""hw_energy_for_sec"" minimum=""1"" maximum=""32""  level=""advanced"" desc="""" defaultvalue=""3"" />
                        <param type=""select"" keyword=""DeviceSubtype"" label=""hw_controller_submode"" level=""advanced"" desc="""" defaultvalue=""0"">
                            <item label=""lunch_normal"">0</item>
					        <item label=""hw_card_holder"">2</item>
                            <item label=""hw_led_output"">14</item>
                        </param>
			        </grid>		
			        <grid keyword=""Blocking and Enabling"" label=""hw_blocking_and_enabling"" description="""">
				        <param type=""checkbox"" keyword=""Blocked"" label=""param_Blocked"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""BlockKbdWithReader"" label=""hw_also_block_keypad_when_reader_is_blocked"" level=""advanced"" desc="""" defaultvalue=""true"" />
				        <param type=""checkbox"" keyword=""NoBlockStatusResetAtIOReset"" label=""hw_do_not_reset_blocking_status_at_IO_reset"" level=""advanced"" desc="""" defaultvalue=""false"" />
			        </grid>
		        </tab></reader>";

        /// <summary>
        /// Template shared by the Rex_F and RexF_Reader types. CommLineId is a select written with
        /// no items and an empty default. CommAddress is a numeric from 1 to 255 that defaults to
        /// 255. The remaining settings match the wiegand template, and the same generated grids are
        /// added.
        /// </summary>
        public const string rexFReaderParameters = @"<reader type=""RexF_reader"">
    	        <param type=""select"" keyword=""Direction"" label=""mm_direction"" defaultvalue=""3""  level=""basic"" desc=""Direction - description"">
			        <item label=""takit_pass"">3</item>
			        <item label=""mm_entry"">1</item>
			        <item label=""takit_exit"">2</item>
		        </param><param type=""select"" keyword=""CommLineId"" label=""hw_communication_line"" defaultvalue=""""  level=""basic"" desc=""Communicaion line to which this RexF reader is connected to""></param><param type=""numeric"" keyword=""CommAddress"" label=""hw_device_address"" minimum=""1"" maximum=""255""  level=""basic"" desc="""" defaultvalue=""255"" />
                <param keyword=""Place"" defaultvalue=""-1""/>	
		        <tab keyword=""Options"" label=""hw_options"">
			        <grid label=""hw_general_settings"" description="""">
				        <param type=""checkbox"" keyword=""LastCard"" label=""param_LastCard"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""UserPlusPIN"" label=""param_UserPlusPIN"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""NotEndPulseOnOutput"" label=""hw_dont_end_pulse_on_output_sensor_switch_off"" level=""advanced"" desc="""" defaultvalue=""true"" />
				        <param type=""checkbox"" keyword=""NotReportCardXEvents"" label=""hw_dont_report_unknown_card_events"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""KeyFunctions"" label=""hw_enable_key_functions"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""Invert"" label=""hw_invert_card_number"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""ReaderSound"" label=""hw_enable_reader_sound"" level=""advanced"" desc="""" defaultvalue=""true"" />
				        <param type=""checkbox"" keyword=""CardDetectedSound"" label=""hw_enable_card_detected_sound"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""Pro3Mode"" label=""hw_3Pro_mode"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""UseSerialIfPro3Fails"" label=""hw_use_serial_mode_if_3PRO_mode_fails"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""Change3ProKeyOnCard"" label=""hw_change_3pro_key_on_card"" level=""advanced"" desc="""" defaultvalue=""true"" />
			        </grid>		
			        <grid keyword=""Blocking and Enabling"" label=""hw_blocking_and_enabling"" description="""">
				        <param type=""checkbox"" keyword=""Blocked"" label=""param_Blocked"" level=""advanced"" desc="""" defaultvalue=""false"" />
				        <param type=""checkbox"" keyword=""BlockKbdWithReader"" label=""hw_also_block_keypad_when_reader_is_blocked"" level=""advanced"" desc="""" defaultvalue=""true"" />
				        <param type=""checkbox"" keyword=""NoBlockStatusResetAtIOReset"" label=""hw_do_not_reset_blocking_status_at_IO_reset"" level=""advanced"" desc="""" defaultvalue=""false"" />
			        </grid>
		        </tab></reader>";

        /// <summary>
        /// Fingerprint reader template with an empty root. It has no Options tab, so
        /// GetDefaultReaderParametersXML loads it without adding grids, and flattening it yields no
        /// entries.
        /// </summary>
        public const string ZK_Finger_9_Parameters = @"<reader type=""Finger_Zk_9""></reader>";
        #endregion

        #region XML documents

        /// <summary>
        /// Builds the parameter document for one communication line. Each branch loads the line
        /// template into doc and the shared options into commonOptions, then adjusts them; the
        /// serial branch also loads the serial grid into localOptions. After the switch, both
        /// option sets are copied into a new tab labelled hw_options and appended to the
        /// communication root. Any CommType other than TcpIp and USB takes the serial path. For
        /// TCP/IP the result is communication &gt; Host, Port, Place, tab &gt; grid.
        /// </summary>
        public static XmlDocument GetDefaultCommunicationParametersXML(CommType type)
        {
            XmlDocument doc = new XmlDocument();
            // A separate document is needed because commCommonOptions has its own root grid; it is
            // only merged into doc as text after the switch.
            XmlDocument commonOptions = new XmlDocument();
            // Stays null except on the serial path, which is how the code after the switch knows
            // whether to append a second grid.
            XmlDocument localOptions = null;
            XmlNode communicationTag;
            XmlElement tab;
            XmlAttribute xA;

            switch (type)
            {
                case CommType.TcpIp:
                    doc.LoadXml(netSpiderParameters);
                    commonOptions.LoadXml(commCommonOptions);
                    // Raises the timeout default from the template's 100 to 2000, still inside the
                    // unchanged 50 to 20000 range. SelectSingleNode returns null when the keyword
                    // is missing, and the next line would then throw, so that keyword must stay in
                    // commCommonOptions.
                    XmlNode node = commonOptions.SelectSingleNode("//grid//param[@keyword='ComCommunicationTimeout']");
                    node.Attributes["defaultvalue"].Value = "2000";
                    // ComDelay default drops from 2 to 0, the template's minimum; the 0 to 20
                    // range is kept.
                    node = commonOptions.SelectSingleNode("//grid//param[@keyword='ComDelay']");
                    node.Attributes["defaultvalue"].Value = "0";
                    break;

                case CommType.USB:
                    // The USB template's select has no items, so the device list below decides
                    // both the choices and the default.
                    doc.LoadXml(UsbSpiderParameters);
                    commonOptions.LoadXml(commCommonOptions);
                    // Asks the USB stream class for the attached devices; each returned string is
                    // used both as item text and as item label. A null or empty list leaves the
                    // select empty with an empty default, and the document is still built.
                    List<String> list = FentevoUSBCommunicationStream.Enumerate();
                    if ((list != null) && (list.Count > 0))
                    {
                        String serialNumber = list.First();
                        // //param returns the first param in document order, which in
                        // UsbSpiderParameters is the USBSerialNumber select.
                        XmlNode selectNode = doc.SelectSingleNode("//param");
                        // A null or empty first entry is stored as an empty default rather than
                        // left unset.
                        selectNode.Attributes["defaultvalue"].Value = (string.IsNullOrEmpty(serialNumber) ? "" : serialNumber);
                        
                        // One item per device, in enumeration order. For example, a list of A then
                        // B gives default A and items A and B, so the default always matches the
                        // first item here.
                        foreach (string item in list)
                        {
                            // Attributes and elements are created from doc so they belong to the
                            // document they are appended to.
                            xA = doc.CreateAttribute("label");
                            xA.Value = item;
                            XmlElement xE = doc.CreateElement("item");
                            xE.Attributes.Append(xA);
                            xE.InnerText = item;
                            selectNode.AppendChild(xE);
                        }
                    }
                    break;

                default:
                    // Every CommType not handled above is built as a serial line, not only Serial.
                    doc.LoadXml(serialSpiderParameters);
                    commonOptions.LoadXml(commCommonOptions);
                    // Serial lines get a higher floor: the timeout minimum rises from 50 to 200
                    // and the default from 100 to 200, so the serial range becomes 200 to 20000.
                    // Here the grid is matched by its label as well as the keyword.
                    XmlNode commSerialMinimumTimeout = commonOptions.SelectSingleNode("//grid[@label='hw_general_settings']//param[@keyword='ComCommunicationTimeout']");
                    commSerialMinimumTimeout.Attributes["minimum"].Value = "200";
                    commSerialMinimumTimeout.Attributes["defaultvalue"].Value = "200";
                    // Port names are read from the local machine at call time, so the default and
                    // the choices depend on where the document is built. An empty array gives an
                    // empty default and a select with no items.
                    string[] ports = SerialPort.GetPortNames();
                    String first = "";
                    // Guards First(), which throws on an empty sequence; without ports the default
                    // stays the empty string.
                    if ((ports != null) && (ports.Length > 0))
                    {
                        first = ports.First();
                    }
                    // Matches on both keyword and level; in the serial template only the Port
                    // select has that combination.
                    XmlNode xExistingNode = doc.SelectSingleNode("//param[@keyword='Port'][@level='basic']");
                    xExistingNode.Attributes["defaultvalue"].Value = (string.IsNullOrEmpty(first) ? "" : first);
                    // The //item search starts at the document root, so it collects every item in
                    // doc; in the serial template they all belong to the Port select. The nodes
                    // are copied into a List first, so removing children does not change the
                    // sequence being enumerated.
                    foreach (XmlNode item in xExistingNode.SelectNodes("//item").Cast<XmlNode>().ToList())
                    {
                        xExistingNode.RemoveChild(item);
                    }
                    // Rebuilds the choices from the live port list. For example, ports COM3 and
                    // COM7 give items COM3 and COM7, with COM3 as the default. Items keep the
                    // order returned by GetPortNames.
                    foreach (String port in ports)
                    {
                        XmlAttribute xAttrib = doc.CreateAttribute("label");
                        xAttrib.Value = port;
                        XmlElement xE = doc.CreateElement("item");
                        xE.Attributes.Append(xAttrib);
                        xE.InnerText = port;
                        xExistingNode.AppendChild(xE);
                    }
                    // Only the serial path sets localOptions, so only serial lines get the baud,
                    // parity and stop-bit grid.
                    localOptions = new XmlDocument();
                    localOptions.LoadXml(serialSpiderOptions);
                    break;
            }

            // Every communication template has a communication root element, so this lookup
            // succeeds on all three paths.
            communicationTag = doc.SelectSingleNode("//communication");
            tab = doc.CreateElement("tab");
            // The options cross documents as text: setting InnerXml reparses the markup in doc's
            // context, so no node owned by commonOptions is moved. commonOptions.InnerXml is its
            // root grid, so the tab receives one grid element.
            tab.InnerXml = commonOptions.InnerXml;
            if (localOptions != null)
            {
                // Adding the serial grid's markup after the common one gives the order general
                // settings, then serial interface. Reassigning InnerXml reparses both grids.
                tab.InnerXml = tab.InnerXml + localOptions.InnerXml;
            }
            // The tab gets a label but no keyword attribute, unlike the controller tabs, which
            // XPath lookups match by keyword.
            xA = doc.CreateAttribute("label");
            xA.Value = "hw_options";
            tab.Attributes.Append(xA);
            
            // Appended last, so the options tab follows the line's basic params in document order.
            communicationTag.AppendChild(tab);
            return doc;
        }
		
		/// <summary>
		/// Returns parameter .XML document, which is controller specific and is ment to be used within the scope of a ControllerDescription object.
		/// </summary>
		/// <param name="type">Controller type</param>
		public static XmlDocument GetDefaultControllerParametersXML(ControllerType type, bool basic)
		{
			// Starts empty. Every path through the branches below calls LoadXml exactly once, so
			// the root exists before the type attribute is set at the end.
			XmlDocument doc = new XmlDocument();

            // The basic path skips every per-type edit and generated grid. It loads the minimal
            // template and only gets its type attribute replaced below, with no maxreaders
            // attribute.
            if (basic)
            {
                doc.LoadXml(basicHotelParameters);
            }
            else
            {
                // Each case loads a template and then edits it by XPath. The edits use the lookup
                // result directly, so a lookup that finds nothing throws a NullReferenceException.
                // Every targeted param, item or grid must therefore exist in the template the case
                // loads.
                switch (type)
                {
                    case ControllerType.Rex:
                        doc.LoadXml(rexParameters);
                        // The Rex case is the only one that touches EnableUnicode. The template
                        // default true becomes false, and the hidden attribute is left in place.
                        XmlNode node = doc.SelectSingleNode("//controller//tab[@keyword='Advanced']//grid[@keyword='Controller language']//param[@keyword='EnableUnicode']");
                        node.Attributes["defaultvalue"].Value = "false";
                        break;
                    case ControllerType.Regis_Touch:
                        doc.LoadXml(regisTouchParameters);
                        break;
                    // Regis H, H 2R and H Plus drop the Horizontal keypad choice, leaving Vertical
                    // (1, also the default) and Custom (9). They also raise the eco-mode
                    // brightness default from 1 to 3 and remove the magnet-time param.
                    case ControllerType.Regis_H:
                    case ControllerType.Regis_H_2R:
                    case ControllerType.Regis_HPlus:
                        doc.LoadXml(regisHParameters);
                        // The item is matched by its own keyword attribute, which in the template
                        // only the keypad items carry. Its parent select is then asked to remove
                        // it.
                        node = doc.SelectSingleNode("//controller//param[@keyword='KeypadModel']//item[@keyword='Horizontal']");
                        node.ParentNode.RemoveChild(node);
                        node = doc.SelectSingleNode("//controller//tab[@keyword='Advanced']//grid[@keyword='Display']//param[@keyword='DimmerEco']");
                        node.Attributes["defaultvalue"].Value = "3";
                        // TimeMagnetTime sits in the Times tab's durations grid; removing it
                        // leaves the other durations in their original order.
                        node = doc.SelectSingleNode("//controller//tab[@keyword='Times']//grid//param[@keyword='TimeMagnetTime']");
                        node.ParentNode.RemoveChild(node);
                        break;

                    // Regis H 488 keeps both keypad choices and the brightness default; it only
                    // loses TimeMagnetTime.
                    case ControllerType.Regis_H_488:
                        doc.LoadXml(regisHParameters);
                        node = doc.SelectSingleNode("//controller//tab[@keyword='Times']//grid//param[@keyword='TimeMagnetTime']");
                        node.ParentNode.RemoveChild(node);
                        break;

                    // Same edits as the first Regis H group, except that the Horizontal keypad
                    // item is kept.
                    case ControllerType.Regis_H_907:
                    case ControllerType.Regis_M:
                    case ControllerType.Regis_M2:
                        doc.LoadXml(regisHParameters);
                        node = doc.SelectSingleNode("//controller//tab[@keyword='Advanced']//grid[@keyword='Display']//param[@keyword='DimmerEco']");
                        node.Attributes["defaultvalue"].Value = "3";
                        node = doc.SelectSingleNode("//controller//tab[@keyword='Times']//grid//param[@keyword='TimeMagnetTime']");
                        node.ParentNode.RemoveChild(node);
                        break;

                    // Populus4 is the only case that adds params to its template: two numerics
                    // with range 1 to 60 and default 10, appended at the end of the durations
                    // grid.
                    case ControllerType.Populus4:
                        doc.LoadXml(populus4Parameters);

                        // The grid is matched by label because it has no keyword attribute in the
                        // template.
                        XmlNode xN = doc.SelectSingleNode("//controller//tab[@keyword='Times']//grid[@label='hw_durations_delays']");

                        // CreateNewParameter only builds the element, so it becomes part of the
                        // document only once appended on the next line.
                        XmlNode newElem = CreateNewParameter(ref doc, "TimeKeyManagerOpenIn", SettingParamTypes.Numeric, "hw_open_io_in_sec", 1, 60, SettingParamLevel.advanced, "", "10");
                        xN.AppendChild(newElem);
                        newElem = CreateNewParameter(ref doc, "TimeKeyManagerOpenFor", SettingParamTypes.Numeric, "hw_open_io_for_sec", 1, 60, SettingParamLevel.advanced, "", "10");
                        xN.AppendChild(newElem);
                        break;
                    // Test-card variant: the keypad params, the Display grid and DeviceType are
                    // removed, while TimeMagnetTime is kept.
                    case ControllerType.RegisHPlusTestCard:
                        doc.LoadXml(regisHParameters);
                        RemoveKeypads(ref doc);
                        node = doc.SelectSingleNode("//controller//param[@keyword='DeviceType']");
                        node.ParentNode.RemoveChild(node);
                        break;
                    // Removes the same nodes as the test-card variant, and also TimeMagnetTime.
                    case ControllerType.RegisHMKeypad:
                        doc.LoadXml(regisHParameters);
                        RemoveKeypads(ref doc);
                        node = doc.SelectSingleNode("//controller//param[@keyword='DeviceType']");
                        node.ParentNode.RemoveChild(node);
                        node = doc.SelectSingleNode("//controller//tab[@keyword='Times']//grid//param[@keyword='TimeMagnetTime']");
                        node.ParentNode.RemoveChild(node);
                        break;
                    // Lockart gets no edits; because it has no tabs, the grid helpers below add
                    // nothing to it.
                    case ControllerType.Lockart:
                        doc.LoadXml(lockartParameters);
                        break;
                    // Gen2, Gen4 and Ethernet variants: keypad nodes and TimeMagnetTime are
                    // removed, and the last-card time default changes from 3 to 2.
                    case ControllerType.RegisHPlusGen2:
                    case ControllerType.RegisHPlusGen4:
                    case ControllerType.RegisHPlusGen2Ethernet:
                    case ControllerType.RegisHPlusGen2EthernetSE:
                        doc.LoadXml(regisHParameters);
                        RemoveKeypads(ref doc);
                        node = doc.SelectSingleNode("//controller//tab[@keyword='Times']//grid//param[@keyword='TimeMagnetTime']");
                        node.ParentNode.RemoveChild(node);
                        node = doc.SelectSingleNode("//controller//tab[@keyword='Times']//grid//param[@keyword='TimeLastCard']");
                        // Only the default changes; the 1 to 32 range of TimeLastCard is kept.
                        node.Attributes["defaultvalue"].Value = "2";
                        break;
                    // Ethernet Pro starts like the Gen2 group, then swaps the Advanced-tab
                    // DeviceSubtype (values 0 and 1) for a basic-level DeviceSubtype (values 0 and
                    // 2). Removing the old one first leaves a single param with that keyword when
                    // the document is flattened into keyword/value pairs.
                    case ControllerType.RegisHPlusGen2EthernetPro:
                        doc.LoadXml(regisHParameters);
                        RemoveKeypads(ref doc);
                        node = doc.SelectSingleNode("//controller//tab[@keyword='Times']//grid//param[@keyword='TimeMagnetTime']");
                        node.ParentNode.RemoveChild(node);
                        node = doc.SelectSingleNode("//controller//tab[@keyword='Times']//grid//param[@keyword='TimeLastCard']");
                        node.Attributes["defaultvalue"].Value = "2";
                        node = doc.SelectSingleNode("//controller//tab[@keyword='Advanced']//grid//param[@keyword='DeviceSubtype']");
                        node.ParentNode.RemoveChild(node);
                        // Runs after the removal; the new select lands on the root after all tabs,
                        // as described in AddPopoulusXParameters.
                        AddPopoulusXParameters(ref doc);
                        break;

                    // XIO follows the Gen2 group and also turns the controller buzzer default off.
                    case ControllerType.RegisHPlusXIO:
                        doc.LoadXml(regisHParameters);
                        RemoveKeypads(ref doc);
                        node = doc.SelectSingleNode("//controller//tab[@keyword='Options']//grid//param[@keyword='FlagsCTRBuzzer']");
                        node.Attributes["defaultvalue"].Value = "false";
                        node = doc.SelectSingleNode("//controller//tab[@keyword='Times']//grid//param[@keyword='TimeMagnetTime']");
                        node.ParentNode.RemoveChild(node);
                        node = doc.SelectSingleNode("//controller//tab[@keyword='Times']//grid//param[@keyword='TimeLastCard']");
                        node.Attributes["defaultvalue"].Value = "2";
                        break;
                    // Control variants remove the keypad nodes, the Display grid and
                    // TimeMagnetTime, and switch the buzzer default off. TimeLastCard keeps its
                    // default of 3.
                    case ControllerType.RegisHPlusControlTpyBatt:
                    case ControllerType.RegisHPlusControl:
                    case ControllerType.RegisHPlusControlPlc:
                    case ControllerType.RegisHPlusControlEthTpy:
                    case ControllerType.RegisHPlusControlEth:
                    case ControllerType.RegisHPlusControlTpyLcdBackup:
                        doc.LoadXml(regisHParameters);
                        RemoveKeypads(ref doc);
                        node = doc.SelectSingleNode("//controller//tab[@keyword='Options']//grid//param[@keyword='FlagsCTRBuzzer']");
                        node.Attributes["defaultvalue"].Value = "false";
                        node = doc.SelectSingleNode("//controller//tab[@keyword='Times']//grid//param[@keyword='TimeMagnetTime']");
                        node.ParentNode.RemoveChild(node);
                        break;
                    // These three remove the keypad and display params one by one instead of
                    // calling RemoveKeypads. The Display grid survives with Dimmer, DimmerEco and
                    // MinTouchLen. Each lookup searches the whole controller rather than a
                    // specific tab, and each param must be present or its removal throws.
                    case ControllerType.RegisHPlusControlEthTpyBatt:
                    case ControllerType.RegisHPlusControlRelay:
                    case ControllerType.RegisHPlusControlBatt:
						doc.LoadXml(regisHParameters);
                        node = doc.SelectSingleNode("//controller//param[@keyword='KeypadModel']");
                        node.ParentNode.RemoveChild(node);
                        node = doc.SelectSingleNode("//controller//param[@keyword='KeypadLevelOnReset']");
                        node.ParentNode.RemoveChild(node);
                        node = doc.SelectSingleNode("//controller//param[@keyword='FlagsBorderOnButtons']");
                        node.ParentNode.RemoveChild(node);
                        node = doc.SelectSingleNode("//controller//param[@keyword='FTTextbox']");
                        node.ParentNode.RemoveChild(node);
                        node = doc.SelectSingleNode("//controller//param[@keyword='FTButtons']");
                        node.ParentNode.RemoveChild(node);
                        node = doc.SelectSingleNode("//controller//param[@keyword='FlagsTransparentDisplay']");
                        node.ParentNode.RemoveChild(node);
                        node = doc.SelectSingleNode("//controller//tab[@keyword='Times']//grid//param[@keyword='TimeMagnetTime']");
                        node.ParentNode.RemoveChild(node);
                        break;
                    case ControllerType.ZK_TF1700_Battery:
                        // Loads the minimal two-param template; its literal root type is replaced
                        // at the end of the method.
                        doc.LoadXml(ZK_ProSDK_CtrlParameters);
                        break;

                    case ControllerType.ZK_InBioPro:
                        // Loads the one-param template, so the grid helpers below find no tabs and
                        // add nothing.
                        doc.LoadXml(ThirdPartyVirtual_CtrlParameters);
                        break;
                        
                    // Unlisted controller types get the plain Populus4 template, without the
                    // key-manager times added in the Populus4 case.
                    default:
                        doc.LoadXml(populus4Parameters);
                        break;
                }

                // Device limits set the size of the generated grids. dd is used without a check,
                // so GetByControllerType must return a descriptor for every type that reaches this
                // line.
                DeviceDescriptor dd = FentevoDevices.GetByControllerType(type);

                // The order only affects layout. SetKeyTypes appends to the Options tab. The next
                // three append the inputs grid, the sensor and switch grid, and the
                // output-polarity and double-door grid to the Doors tab, in that order; the
                // templates leave that tab empty. Each helper returns early when its tab is
                // missing.
                SetKeyTypes(ref doc);
                SetInputEnabled(ref doc, dd.maxInputs);
                // Both door helpers are sized by maxOutputs; for example, maxOutputs 2 yields four
                // checkboxes in each of their two grids.
                SetSensorAndSwitchPolarity(ref doc, dd.maxOutputs);
                SetPolarityAndDoubleDoorDirection(ref doc, dd.maxOutputs);

                // Only the non-basic path records the reader limit on the root element, as a
                // decimal string.
                doc.DocumentElement.SetAttribute("maxreaders", dd.maxReaders.ToString());
            }
            // Runs on both paths and replaces the root type with the enum name. A Regis_H_2R
            // request loaded from the shared template therefore reports Regis_H_2R rather than the
            // template's literal type. Every template root carries a type attribute, which this
            // indexer access needs.
            XmlNode x = doc.DocumentElement;
            x.Attributes["type"].Value = type.ToString();
            return doc;
		}

        /// <summary>
		/// Returns FentevoData for parameters of this controller type
		/// </summary>
		/// <param name="tip">Controler type.</param>
        public static FentevoData GetDefaultControllerParametersJD(ControllerType tip)
        {
            // Always requests the full, non-basic document. The result therefore includes
            // generated params such as KeyType_1 to KeyType_15 and the input and door checkboxes.
            FentevoData ret = new FentevoData();
            XmlDocument parameters = GetDefaultControllerParametersXML(tip, false);
            // GetElementsByTagName finds params at any depth, including inside tabs and grids, in
            // document order; item children are not params and are not included.
            XmlNodeList nL = parameters.GetElementsByTagName("param");
            foreach (XmlNode item in nL)
            {
                // The key is the keyword and the value is the defaultvalue. Every param needs both
                // attributes, or GetNamedItem returns null and the access throws. Place
                // contributes -1. For Rex, the set starts with InUse=true, Address=1, Place=-1,
                // and EnableUnicode ends up false.
                ret.Add(item.Attributes.GetNamedItem("keyword").Value, item.Attributes.GetNamedItem("defaultvalue").Value);
            }
            return ret;
        }

        /// <summary>
        /// Strips the keypad UI from a Regis H based document: the two keypad basic params, and the
        /// whole Display grid of the Advanced tab. Only regisHParameters contains all three
        /// targets; with any other template a lookup returns null and the removal throws.
        /// </summary>
        private static void RemoveKeypads(ref XmlDocument doc)
        {
            XmlNode node = doc.SelectSingleNode("//controller//param[@keyword='KeypadModel']");
            node.ParentNode.RemoveChild(node);
            node = doc.SelectSingleNode("//controller//param[@keyword='KeypadLevelOnReset']");
            node.ParentNode.RemoveChild(node);
            // Removing the grid as one unit drops all seven display params: Dimmer, DimmerEco,
            // FlagsBorderOnButtons, FTTextbox, FTButtons, MinTouchLen and FlagsTransparentDisplay.
            node = doc.SelectSingleNode("//controller//tab[@keyword='Advanced']//grid[@keyword='Display']");
            node.ParentNode.RemoveChild(node);
        }

        /// <summary>
        /// Adds a grid of input-enable checkboxes to the Doors tab, numbered from zero. A count of
        /// 4 gives Input0Enabled to Input3Enabled, all defaulting to true. A missing Doors tab
        /// makes the call do nothing, while a count of zero or less still appends an empty grid.
        /// </summary>
        private static void SetInputEnabled(ref XmlDocument doc, int nummberOfInputs)
        {
            XmlNode node = doc.SelectSingleNode("//controller//tab[@keyword='Doors']");
            if (node == null)
            {
                return;
            }
            // The grid gets a label and an empty description, like the template grids. It has no
            // keyword, so no later lookup finds it.
            XmlElement grid = doc.CreateElement("grid");
            XmlAttribute ga = doc.CreateAttribute("label");
            ga.Value = "hw_inputs_enabled";
            grid.Attributes.Append(ga);
            ga = doc.CreateAttribute("description");
            ga.Value = "";
            grid.Attributes.Append(ga);
            // Zero-based loop: indexes 0 to nummberOfInputs minus 1 become both the keyword number
            // and labelparam.
            for(int i = 0; i < nummberOfInputs; i++)
            {
                XmlElement param = doc.CreateElement("param");
                ga = doc.CreateAttribute("type");
                ga.Value = "checkbox";
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("keyword");
                // Every input shares one label and differs only by labelparam, which holds the
                // same index as the keyword.
                ga.Value = "Input" + i.ToString() + "Enabled";
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("label");
                ga.Value = "param_InputXEnabled";
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("labelparam");
                ga.Value = i.ToString();
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("level");
                ga.Value = "advanced";
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("desc");
                ga.Value = "";
                param.Attributes.Append(ga);
                // Inputs start enabled, unlike the door checkboxes in the other generated grids,
                // which default to false.
                ga = doc.CreateAttribute("defaultvalue");
                ga.Value = "true";
                param.Attributes.Append(ga);
                grid.AppendChild(param);
            }
            // The grid is attached only after all params are built, so it ends up as the Doors
            // tab's first generated grid.
            node.AppendChild(grid);
        }

        /// <summary>
        /// Adds a grid with two checkboxes per door, numbered from one and interleaved. A count of
        /// 2 gives Door1NegSensor, Door1NegSwitch, Door2NegSensor, Door2NegSwitch, all defaulting
        /// to false. The caller passes the device's maxOutputs. Without a Doors tab, nothing is
        /// added.
        /// </summary>
        private static void SetSensorAndSwitchPolarity(ref XmlDocument doc, int nummberOfSensorsAndSwitches)
        {
            XmlNode node = doc.SelectSingleNode("//controller//tab[@keyword='Doors']");
            if (node == null)
            {
                return;
            }
            XmlElement grid = doc.CreateElement("grid");
            XmlAttribute ga = doc.CreateAttribute("label");
            ga.Value = "hw_sensor_and_switch_polarity";
            grid.Attributes.Append(ga);
            ga = doc.CreateAttribute("description");
            ga.Value = "";
            grid.Attributes.Append(ga);
            // One-based loop, so the door number in each keyword runs from 1 to the count
            // inclusive.
            for (int i = 1; i <= nummberOfSensorsAndSwitches; i++)
            {
                XmlElement param = doc.CreateElement("param");
                ga = doc.CreateAttribute("type");
                ga.Value = "checkbox";
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("keyword");
                ga.Value = "Door" + i.ToString() + "NegSensor";
                param.Attributes.Append(ga);
                // Besides the shared label and labelparam, each param here also gets a per-door
                // labelkeyword, such as hw_nc_sensor_door1 for door 1.
                ga = doc.CreateAttribute("labelkeyword");
                ga.Value = "hw_nc_sensor_door" + i.ToString();
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("label");
                ga.Value = "hw_nc_sensor_doorX";
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("labelparam");
                ga.Value = i.ToString();
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("level");
                ga.Value = "advanced";
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("desc");
                ga.Value = "";
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("defaultvalue");
                ga.Value = "false";
                param.Attributes.Append(ga);
                grid.AppendChild(param);

                // The switch param reuses the same index and attribute set, with its own keyword,
                // labelkeyword and label.
                param = doc.CreateElement("param");
                ga = doc.CreateAttribute("type");
                ga.Value = "checkbox";
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("keyword");
                ga.Value = "Door" + i.ToString() + "NegSwitch";
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("labelkeyword");
                ga.Value = "hw_nc_push_button_door" + i.ToString();
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("label");
                ga.Value = "hw_nc_push_button_doorX";
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("labelparam");
                ga.Value = i.ToString();
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("level");
                ga.Value = "advanced";
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("desc");
                ga.Value = "";
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("defaultvalue");
                ga.Value = "false";
                param.Attributes.Append(ga);
                grid.AppendChild(param);
            }
            // Appended after the inputs grid because SetInputEnabled runs first.
            node.AppendChild(grid);
        }

        /// <summary>
        /// Adds the third Doors grid. For each door from 1 it adds an OutPolarityDoorN and a
        /// DBDoorN checkbox, both false by default, so 3 doors give six params. Unlike the sensor
        /// grid, no labelkeyword is set.
        /// </summary>
        private static void SetPolarityAndDoubleDoorDirection(ref XmlDocument doc, int nummberOfDoubleDoors)
        {
            XmlNode node = doc.SelectSingleNode("//controller//tab[@keyword='Doors']");
            if (node == null)
            {
                return;
            }
            XmlElement grid = doc.CreateElement("grid");
            XmlAttribute ga = doc.CreateAttribute("label");
            ga.Value = "hw_double_door_direction_with_entry_and_exit_reader_button";
            grid.Attributes.Append(ga);
            ga = doc.CreateAttribute("description");
            ga.Value = "";
            grid.Attributes.Append(ga);
            for (int i = 1; i <= nummberOfDoubleDoors; i++)
            {
                XmlElement param = doc.CreateElement("param");
                ga = doc.CreateAttribute("type");
                ga.Value = "checkbox";
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("keyword");
                // Keyword carries the one-based door number, e.g. OutPolarityDoor1; the paired
                // DBDoor param below uses the same number.
                ga.Value = "OutPolarityDoor" + i.ToString();
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("label");
                ga.Value = "param_OutPolarityDoorX";
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("labelparam");
                ga.Value = i.ToString();
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("level");
                ga.Value = "advanced";
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("desc");
                ga.Value = "";
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("defaultvalue");
                ga.Value = "false";
                param.Attributes.Append(ga);
                grid.AppendChild(param);

                param = doc.CreateElement("param");
                ga = doc.CreateAttribute("type");
                ga.Value = "checkbox";
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("keyword");
                ga.Value = "DBDoor" + i.ToString();
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("label");
                ga.Value = "param_DBDoorX";
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("labelparam");
                ga.Value = i.ToString();
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("level");
                ga.Value = "advanced";
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("desc");
                ga.Value = "";
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("defaultvalue");
                ga.Value = "false";
                param.Attributes.Append(ga);
                grid.AppendChild(param);
            }
            // Appended last, so the double-door grid ends the Doors tab.
            node.AppendChild(grid);
        }

        /// <summary>
        /// Appends a grid of button-action selects to the Options tab. There are 15 params,
        /// KeyType_1 to KeyType_15, each with two items: 0 labelled hw_default and -1 labelled
        /// sel_val_DisableReader, with 0 as the default. Templates without an Options tab are left
        /// unchanged.
        /// </summary>
        private static void SetKeyTypes(ref XmlDocument doc)
        {
            XmlNode node = doc.SelectSingleNode("//controller//tab[@keyword='Options']");
            if (node == null)
            {
                return;
            }
            XmlElement grid = doc.CreateElement("grid");
            XmlAttribute ga = doc.CreateAttribute("label");
            ga.Value = "mm_button";
            grid.Attributes.Append(ga);
            ga = doc.CreateAttribute("description");
            ga.Value = "";
            grid.Attributes.Append(ga);
            // i < 16 stops at 15; changing this bound changes how many KeyType keywords appear in
            // the flattened set.
            for(int i = 1; i < 16; i++)
            {
                XmlElement param = doc.CreateElement("param");
                ga = doc.CreateAttribute("type");
                ga.Value = "select";
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("keyword");
                ga.Value = "KeyType_" + i.ToString();
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("label");
                ga.Value = "mm_buttonX";
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("labelparam");
                ga.Value = i.ToString();
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("level");
                ga.Value = "advanced";
                param.Attributes.Append(ga);
                // The default 0 matches the first item's text, the hw_default choice.
                ga = doc.CreateAttribute("defaultvalue");
                ga.Value = "0";
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("desc");
                ga.Value = "Select action for button";
                param.Attributes.Append(ga);

                // Items are children of the param, in the same text-plus-label form as the
                // template selects.
                XmlElement item = doc.CreateElement("item");
                item.InnerText = "0";
                XmlAttribute iA = doc.CreateAttribute("label");
                iA.Value = "hw_default";
                item.Attributes.Append(iA);
                param.AppendChild(item);

                item = doc.CreateElement("item");
                item.InnerText = "-1";
                iA = doc.CreateAttribute("label");
                iA.Value = "sel_val_DisableReader";
                item.Attributes.Append(iA);
                param.AppendChild(item);

                grid.AppendChild(param);
            }
            // Added at the end of the Options tab, after its template grids.
            node.AppendChild(grid);
        }

        /// <summary>
        /// Loads the reader template for the type. For every template with an Options tab it adds
        /// 16 door-control checkboxes and 8 unblock-source checkboxes. These counts are fixed here,
        /// not taken from a device descriptor.
        /// </summary>
        public static XmlDocument GetDefaultReaderParametersXML(ReaderType type)
        {
            XmlDocument doc = new XmlDocument();
            switch (type)
            {
                case ReaderType.Wiegand_custom:
                    doc.LoadXml(wiegand_customParameters);
                    setDoorControl(ref doc, 16);
                    setBlockingAndEnabling(ref doc, 8);
                    break;
                case ReaderType.Protocol:
                    doc.LoadXml(protocolReaderParameters);
                    setDoorControl(ref doc, 16);
                    setBlockingAndEnabling(ref doc, 8);
                    break;
                // These two types load nothing, so the returned document has no root element and
                // flattening it finds no params.
                case ReaderType.DiscoveryLine:
                case ReaderType.IP_Reader:
                    break;
                case ReaderType.Rex_F:
                // Both RexF type names share one template and get the same grids.
                case ReaderType.RexF_Reader:
                    doc.LoadXml(rexFReaderParameters);
                    setDoorControl(ref doc, 16);
                    setBlockingAndEnabling(ref doc, 8);
                    break;
                case ReaderType.Finger_ZK9:
                    // The fingerprint template has no Options tab. The grid helpers do not check
                    // their lookups, so calling them on it would throw.
                    doc.LoadXml(ZK_Finger_9_Parameters);
                    break;
                default:
                    // Wiegand and every other unlisted reader type use the plain wiegand template.
                    doc.LoadXml(wiegandParameters);
                    setDoorControl(ref doc, 16);
                    setBlockingAndEnabling(ref doc, 8);
                    break;
            }

            return doc;
        }

        /// <summary>
        /// Returns parameter Fentevo data for reader parameters. 
        /// </summary>
        /// <param name="type">Reader type</param>
        /// <param name="keywordPrefix">This value defines to which readeer this parameter set belongs. </param>
        public static FentevoData GetDefaultReaderParametersListJD(ReaderType type, string keywordPrefix)
        {
            // The prefix is trimmed and then put in front of every keyword. For example, " R2_"
            // gives R2_Direction through R2_Door16. A null prefix throws here.
            keywordPrefix = keywordPrefix.Trim();
            FentevoData ret = new FentevoData();
            XmlDocument parameters = GetDefaultReaderParametersXML(type);
            // SelectNodes with //param finds params at every depth; for a wiegand reader it
            // returns 40 nodes.
            XmlNodeList nL = parameters.SelectNodes("//param");
            foreach (XmlNode item in nL)
            {
                // Uses the attribute indexer, so a param without keyword or defaultvalue gives
                // null here and the access throws. An attribute's InnerText is its value.
                ret.Add(keywordPrefix + item.Attributes["keyword"].InnerText, item.Attributes["defaultvalue"].InnerText);
            }
            return ret;
        }

        /// <summary>
        /// Appends a hw_door_control grid of DoorN checkboxes to the first Options tab in the
        /// document. They are numbered 1 to nummberOfControls and default to false. Unlike the
        /// controller helpers, it does not check its lookup, so the template must have an Options
        /// tab.
        /// </summary>
        private static void setDoorControl(ref XmlDocument doc, int nummberOfControls)
        {
            // The XPath is not anchored at a controller element, so it also works on reader roots.
            XmlNode node = doc.SelectSingleNode("//tab[@keyword='Options']");
            XmlElement grid = doc.CreateElement("grid");
            XmlAttribute ga = doc.CreateAttribute("label");
            ga.Value = "hw_door_control";
            grid.Attributes.Append(ga);
            ga = doc.CreateAttribute("description");
            ga.Value = "";
            grid.Attributes.Append(ga);
            for (int i = 1; i <= nummberOfControls; i++)
            {
                XmlElement param = doc.CreateElement("param");
                ga = doc.CreateAttribute("type");
                ga.Value = "checkbox";
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("keyword");
                // With the count of 16 used by every caller, this yields Door1 to Door16.
                ga.Value = "Door" + i.ToString();
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("label");
                ga.Value = "param_DoorX";
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("labelparam");
                ga.Value = i.ToString();
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("level");
                ga.Value = "advanced";
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("desc");
                ga.Value = "";
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("defaultvalue");
                ga.Value = "false";
                param.Attributes.Append(ga);
                grid.AppendChild(param);
            }
            node.AppendChild(grid);
        }

        /// <summary>
        /// Adds UnblockSourceI checkboxes, zero-based and false by default, directly into the
        /// existing Blocking and Enabling grid instead of a new grid. With 8 they run from
        /// UnblockSourceI0 to UnblockSourceI7, after Blocked, BlockKbdWithReader and
        /// NoBlockStatusResetAtIOReset.
        /// </summary>
        private static void setBlockingAndEnabling(ref XmlDocument doc, int nummberOfBlocks)
        {
            // The grid is found by its keyword, which contains spaces and must match exactly; a
            // null result makes the first AppendChild throw.
            XmlNode node = doc.SelectSingleNode("//tab[@keyword='Options']//grid[@keyword='Blocking and Enabling']");
            XmlAttribute ga;
            for (int i = 0; i < nummberOfBlocks; i++)
            {
                XmlElement param = doc.CreateElement("param");
                ga = doc.CreateAttribute("type");
                ga.Value = "checkbox";
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("keyword");
                // Zero-based numbering, unlike DoorN in setDoorControl, which starts at 1.
                ga.Value = "UnblockSourceI" + i.ToString();
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("label");
                ga.Value = "param_UnblockSourceIX";
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("labelparam");
                ga.Value = i.ToString();
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("level");
                ga.Value = "advanced";
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("desc");
                ga.Value = "";
                param.Attributes.Append(ga);
                ga = doc.CreateAttribute("defaultvalue");
                ga.Value = "false";
                param.Attributes.Append(ga);
                // Appending one at a time keeps the params in index order after the three template
                // checkboxes.
                node.AppendChild(param);
            }
        }

        /// <summary>
        /// Adds a basic-level DeviceSubtype select with two items: 0 labelled lunch_normal, which
        /// is the default, and 2 labelled hw_card_holder. The new param has no desc attribute; the
        /// flattening methods read only keyword and defaultvalue.
        /// </summary>
        private static void AddPopoulusXParameters(ref XmlDocument doc)
        {
            // DeviceType is used only to find its parent, the controller root, so the document
            // must still contain DeviceType when this runs.
            XmlNode node = doc.SelectSingleNode("//controller//param[@keyword='DeviceType']");

            XmlAttribute attr;
            XmlNode newNode1, item;
            
            // CreateNode with an empty namespace yields a plain param element, the same as
            // CreateElement would.
            newNode1 = doc.CreateNode(XmlNodeType.Element, "param", "");
            attr = doc.CreateAttribute("type");
            attr.Value = "select";
            newNode1.Attributes.Append(attr);
            
            attr = doc.CreateAttribute("keyword");
            attr.Value = "DeviceSubtype";
            newNode1.Attributes.Append(attr);
            
            attr = doc.CreateAttribute("label");
            attr.Value = "hw_controller_submode";
            newNode1.Attributes.Append(attr);
            
            attr = doc.CreateAttribute("defaultvalue");
            attr.Value = "0";
            newNode1.Attributes.Append(attr);
            
            attr = doc.CreateAttribute("level");
            attr.Value = "basic";
            newNode1.Attributes.Append(attr);

            // Each item takes its stored value as text and its shown label as an attribute,
            // matching the template selects.
            item = doc.CreateNode(XmlNodeType.Element, "item", "");
            item.InnerText = "0";
            attr = doc.CreateAttribute("label");
            attr.Value = "lunch_normal";
            item.Attributes.Append(attr);
            newNode1.AppendChild(item);

            item = doc.CreateNode(XmlNodeType.Element, "item", "");
            item.InnerText = "2";
            attr = doc.CreateAttribute("label");
            attr.Value = "hw_card_holder";
            item.Attributes.Append(attr);
            newNode1.AppendChild(item);

            // Appended as the root's last child, after every tab, not next to DeviceType.
            node.ParentNode.AppendChild(newNode1);
        }

        /// <summary>
        /// Creates the attribute from doc so it belongs to that document, then adds it with
        /// SetNamedItem. SetNamedItem replaces an attribute of the same name instead of adding a
        /// second one, so setting a name twice keeps the last value.
        /// </summary>
        private static void SetNodeAttribute(ref XmlDocument doc, ref XmlNode node, string attrName, string attrValue)
        {
            XmlAttribute attr = doc.CreateAttribute(attrName);
            attr.Value = attrValue;

            node.Attributes.SetNamedItem(attr);
        }

        /// <summary>
        /// Builds a detached param element with eight attributes; the caller appends it. Numbers
        /// are written with int.ToString, and type and level with their enum member names, so the
        /// attribute text follows those names exactly.
        /// </summary>
        private static XmlNode CreateNewParameter(
            ref XmlDocument doc,
            string keyword,
            SettingParamTypes paramType,
            string label,
            int min,
            int max,
            SettingParamLevel level,
            string description,
            string defaultValue)

        {
            XmlNode newNode = doc.CreateElement("param");
            SetNodeAttribute(ref doc, ref newNode, "type", paramType.ToString());
            SetNodeAttribute(ref doc, ref newNode, "keyword", keyword);
            SetNodeAttribute(ref doc, ref newNode, "label", label);
            // For the Populus4 key-manager times this writes minimum 1 and maximum 60.
            SetNodeAttribute(ref doc, ref newNode, "minimum", min.ToString());
            SetNodeAttribute(ref doc, ref newNode, "maximum", max.ToString());
            SetNodeAttribute(ref doc, ref newNode, "level", level.ToString());
            SetNodeAttribute(ref doc, ref newNode, "desc", description);
            SetNodeAttribute(ref doc, ref newNode, "defaultvalue", defaultValue);

            // The node is owned by doc but has no parent until the caller appends it.
            return newNode;
        }
        #endregion

    }
}
