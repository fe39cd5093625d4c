/*
 * Builds a shared in-memory table of DeviceDescriptor rows, one per known controller model and
 * variant. The static constructor fills it in a fixed order before any code first touches the
 * class, and callers then read the public list directly. Several controller types have more than
 * one row, told apart by the model string. A search by type alone therefore sees several matches
 * and, if it stops at the first, gets the row added earliest.
 */
using System.Collections.Generic;

namespace PelmeRia
{
    public static class FentevoDeviceDescriptor
    {
        /// <summary>
        /// Public, writable and shared, so any code that adds, removes or replaces a row changes
        /// the table for every caller. Elements are structs, so fentevoDevices[i] yields a copy,
        /// and editing that copy leaves the list unchanged. To change an entry, assign a whole new
        /// DeviceDescriptor to its index.
        /// </summary>
        public static List<DeviceDescriptor> fentevoDevices;

        /// <summary>
        /// Runs once, before the first use of fentevoDevices. The Add order below sets the row
        /// order that every search walks.
        /// </summary>
        static FentevoDeviceDescriptor()
        {
            fentevoDevices = new List<DeviceDescriptor>();

            // Rows for the reserved values -127 and -126. Every alias of -127 in ControllerType
            // (Default, Unknown, NotSet, GUESS_TYPE and the rest) has the same value, so a lookup
            // with any of them lands on this first row: a Wiegand terminal with 1 reader, 8 inputs
            // and 4 outputs, no V7 or V9 flag, and empty strings.
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.UndefinedController, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.wiegand, 1, 8, 4, false, false, "", ""));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.SearchController, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.wiegand, 1, 8, 4, false, false, "", ""));
            // Every row from here through StandaloneReader sets both v7Legacy and v9Network to
            // false. Several of them reuse the reserved rows' shape of 1 reader, 8 inputs and 4
            // outputs.
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.Focus, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.R1D, 2, 4, 2, false, false, "FOC1", ""));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.Focus7, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.R1D, 2, 4, 2, false, false, "FOC7", "FOC7"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.Focus_Kit, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.R1D, 2, 4, 2, false, false, "REXF", ""));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.Focus_Lunch, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.R1D, 1, 8, 4, false, false, "", ""));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.IO_Module, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.wiegand, 1, 8, 4, false, false, "", ""));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.Mobilis, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.R1D, 1, 8, 4, false, false, "", ""));
            // Populus1, Populus2 and Populus4 scale together. They have 1, 2 and 4 readers, twice
            // as many inputs (2, 4, 8), and one output per reader (1, 2, 4), all under model POP7.
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.Populus1, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.R1D, 1, 2, 1, false, false, "POP7", "POP7"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.Populus2, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.R1D, 2, 4, 2, false, false, "POP7", "POP7"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.Populus4, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.R1D, 4, 8, 4, false, false, "POP7", "POP7"));
            // KeyManager also carries model POP7, so a first-match search by that model returns
            // the Populus1 row above. PopulusNec and Regis share POP1 in the same way, and
            // PopulusNec comes first.
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.KeyManager, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.wiegand, 1, 8, 4, false, false, "POP7", ""));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.PopulusNec, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.wiegand, 4, 8, 4, false, false, "POP1", ""));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.Regis, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.R1D, 3, 4, 2, false, false, "POP1", ""));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.Regis_Lunch, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.R1D, 1, 8, 4, false, false, "", ""));
            // Regis_NT is the only row in this older group whose firmware string is non-empty and
            // differs from its model string.
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.Regis_NT, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.R1D, 3, 4, 2, false, false, "REG7", "CDK7"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.Regis_NT_Lunch, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.R1D, 1, 8, 4, false, false, "", ""));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.Rex, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 1, 2, 1, false, false, "REX7", "REX7"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.Simplex, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.R1D, 1, 8, 4, false, false, "", ""));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.StandaloneReader, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.wiegand, 1, 8, 4, false, false, "", ""));
            // From here on, v7Legacy is true for every row except the ZK_TF1700_BW and
            // ThirdPartyVirtual rows at the end. DXUSB has two rows that differ only in their
            // strings.
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.DXUSB, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 1, 0, 0, true, false, "2U3", "2U3"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.DXUSB, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 1, 0, 0, true, false, "2U4", "2U4"));
            // KeyManagerV9 pairs 10 readers with 10 outputs and no inputs. It is the only row
            // using ReaderType.wiegand_custom.
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.KeyManagerV9, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.wiegand_custom, 10, 0, 10, true, false, "5M3", "5X3"));
            // At 30 readers, KeyManagerV9PLC has the largest reader count in the table. It has no
            // inputs or outputs.
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.KeyManagerV9PLC, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.wiegand, 30, 0, 0, true, true, "5P4", "1Y4"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.Lockart, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Lockart, 1, 0, 0, true, false, "", ""));
            // PopulusA has two rows: 1A3 with firmware 1X3, and 1A4 with firmware 1Y4. Their
            // counts match, so either row gives the same capabilities.
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.PopulusA, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 1, 2, 2, true, true, "1A3", "1X3"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.PopulusA, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 1, 2, 2, true, true, "1A4", "1Y4"));
            // Rows with ControllerSounds.Default are PopulusF, RegisF, RegisH 3H4, RegisM, RegisT
            // 3T4, RegisS and RegisZ. Every other row uses None.
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.PopulusF, ControllerKind.Terminal, ControllerSounds.Default, ScreenResoluton.None, ReaderType.Finger, 1, 2, 2, true, true, "7E4", "7Y4"));   // FPCagis Linear
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.PopulusH, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 6, 6, 3, true, true, "1H4", "1Y4"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.PopulusK, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 2, 2, 2, true, true, "1K4", "1Y4"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.PopulusO, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 2, 2, 2, true, true, "1O4", "1Y4"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.PopulusX, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 2, 2, 2, true, true, "1X4", "1Y4"));
            // PopulusV9 has two rows with different counts. 1P4, with 10 readers, 10 inputs and 5
            // outputs, is added first, so a first-match search by type gets those numbers rather
            // than the 8, 8 and 4 of 1P3.
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.PopulusV9, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 10, 10, 5, true, true, "1P4", "1Y4"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.PopulusV9, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 8, 8, 4, true, true, "1P3", "1X3"));
            // PopulusV9Relay is the only type using ReaderType.Relay. Both of its rows have 16
            // readers, no inputs and 16 outputs.
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.PopulusV9Relay, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Relay, 16, 0, 16, true, true, "1E3", "1X3"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.PopulusV9Relay, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Relay, 16, 0, 16, true, true, "1E4", "1Y4"));
            // ReaderType.Protocol appears only here and on the Trigger row.
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.PopulusV9Slimline, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Protocol, 10, 10, 5, true, true, "1C4", "1Y4"));
            // Only the PowerH20 and SpiderV9 rows are ControllerKind.Spider, each with zero
            // readers, inputs and outputs. No row uses Controller or ControllerReader. This row's
            // firmware string 4P0 is also the model string of a SpiderV9 row.
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.PowerH20, ControllerKind.Spider, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 0, 0, 0, true, false, "4H0", "4P0"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.ProtocolReader, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 1, 0, 0, true, false, "9Y0", "9Y0"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.ProtocolReader, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 1, 0, 0, true, false, "9Y1", "9Y1"));

            // Ver 10.3.2.6816
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RegisF, ControllerKind.Terminal, ControllerSounds.Default, ScreenResoluton.R400x240, ReaderType.Finger, 1, 2, 2, true, true, "7F4", "7Y4"));   // FPCagis Fingerprint
            // RegisH is also reachable through the aliases Regis_H and NET_Half. Its two rows
            // share the 480x272 screen, but only 3H4 has the Default sound.
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RegisH, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.R480x272, ReaderType.Direct, 1, 2, 2, true, true, "3H3", "3X3"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RegisH, ControllerKind.Terminal, ControllerSounds.Default, ScreenResoluton.R480x272, ReaderType.Direct, 1, 2, 2, true, true, "3H4", "3Y4"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RegisM, ControllerKind.Terminal, ControllerSounds.Default, ScreenResoluton.R800x480, ReaderType.Direct, 2, 4, 2, true, true, "3M3", "3X3"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RegisR, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 1, 2, 2, true, false, "3R3", "3R3"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RegisR, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 1, 2, 2, true, false, "3R4", "3R4"));
            // RegisT, also named NET_3T3, is the one type whose two rows differ in screen: 3T3 is
            // 800x480 and 3T4 is 1024x600.
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RegisT, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.R800x480, ReaderType.Direct, 2, 4, 2, true, true, "3T3", "3X3"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RegisT, ControllerKind.Terminal, ControllerSounds.Default, ScreenResoluton.R1024x600, ReaderType.Direct, 2, 4, 2, true, true, "3T4", "3Y4"));

            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RegisS, ControllerKind.Terminal, ControllerSounds.Default, ScreenResoluton.R400x240, ReaderType.Direct, 1, 2, 2, true, true, "7S4", "7Y4")); // PIN-RFID
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RegisZ, ControllerKind.Terminal, ControllerSounds.Default, ScreenResoluton.R400x240, ReaderType.Direct, 1, 2, 2, true, true, "7Z4", "7Z4")); // Standalone

            // RexF's firmware string 2X3 is also the model string of a RexV9 row below. A search
            // by that string must therefore state whether it matches model or firmware.
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RexF, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Finger, 1, 2, 2, true, false, "2F3", "2X3"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RexF, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Finger, 1, 2, 2, true, false, "2F4", "2Y4"));
            // RexV9 has seven rows, each a Direct terminal with 1 reader, 2 inputs and 2 outputs.
            // Only 2M4 and 2Y4 set v9Network.
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RexV9, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 1, 2, 2, true, false, "2R3", "2R3"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RexV9, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 1, 2, 2, true, false, "2X3", "2X3"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RexV9, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 1, 2, 2, true, false, "2A4", "2Y4"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RexV9, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 1, 2, 2, true, false, "2K4", "2Y4"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RexV9, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 1, 2, 2, true, true, "2M4", "2Y4"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RexV9, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 1, 2, 2, true, false, "2O4", "2Y4"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.RexV9, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 1, 2, 2, true, true, "2Y4", "2Y4"));

            fentevoDevices.Add(new DeviceDescriptor(ControllerType.Sensor, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 1, 2, 2, true, false, "7X3", "7X3"));
            // SpiderV9 has four rows. 4P0 is the only one with v9Network false, and 4P4 reports
            // firmware 1Y4, which many terminal rows also report.
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.SpiderV9, ControllerKind.Spider, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 0, 0, 0, true, true, "4N4", "4Y4"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.SpiderV9, ControllerKind.Spider, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 0, 0, 0, true, false, "4P0", "4P0"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.SpiderV9, ControllerKind.Spider, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 0, 0, 0, true, true, "4P4", "1Y4"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.SpiderV9, ControllerKind.Spider, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 0, 0, 0, true, true, "4X3", "4X3"));
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.Trigger, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Protocol, 4, 4, 2, true, true, "1C3", "1X3"));

            // ZK_TF1700_BW, also named ZK_PRO, ZK_TF1700_Battery and CONTROLLER_40_ZKPRO, is the
            // only row using ReaderType.Finger_Zk. It sets neither protocol flag.
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.ZK_TF1700_BW, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Finger_Zk, 1, 1, 1, false, false, "ZEM760", "ZEM760"));

            // The virtual third-party device is the last row added. It has one reader, one input
            // and one output, no protocol flags, and empty strings.
            fentevoDevices.Add(new DeviceDescriptor(ControllerType.ThirdPartyVirtual, ControllerKind.Terminal, ControllerSounds.None, ScreenResoluton.None, ReaderType.Direct, 1, 1, 1, false, false, "", ""));

        }
    }

}
