/*
 * Operation that captures a full screen keypad layout and forwards it to the controller in one
 * call. The layout covers resolution, buttons, text map, image and sound files, stream addresses
 * and port, colours and transparency.
 */
using System.Collections.Generic;

namespace PelmeRia.Manager
{
    public class FentevoOperationSetScrKeypad : FentevoOperationBase
    {
        private ScreenResoluton KeypadResolution;
        private List<PelmeRiaScrKeypadButton> KeypadButtons;
        private Dictionary<int, int> KeypadTextMap;
        private List<byte[]> ImageFiles;
        private List<byte[]> SoundFiles;
        private List<string> StreamIPAddresses;
        private int StreamPortNumber;
        private int HighlightColor;
        private int StatusColor;
        private int PassiveColor;
        private bool Transparent;

        /// <summary>
        /// The lists and the dictionary are stored by reference, so changes made to them before Do
        /// runs are what gets sent. Nothing is validated or copied here.
        /// </summary>
        public FentevoOperationSetScrKeypad(ScreenResoluton keypadResolution, List<PelmeRiaScrKeypadButton> keypadButtons, Dictionary<int, int> keypadTextMap, List<byte[]> imageFiles, List<byte[]> soundFiles, List<string> streamIPAddresses, int streamPortNumber, int highlightColor, int statusColor, int passiveColor, bool transparent)
        {
            KeypadResolution = keypadResolution;
            KeypadButtons = keypadButtons;
            KeypadTextMap = keypadTextMap;
            ImageFiles = imageFiles;
            SoundFiles = soundFiles;
            StreamIPAddresses = streamIPAddresses;
            StreamPortNumber = streamPortNumber;
            HighlightColor = highlightColor;
            StatusColor = statusColor;
            PassiveColor = passiveColor;
            Transparent = transparent;
        }

        public override object Do(IFentevoController controller)
        {
            // The controller's answer, if any, is not used. The message is the same whatever
            // happens, and exceptions pass straight to the caller.
            controller.SetScrKeypad(KeypadResolution, KeypadButtons, KeypadTextMap, ImageFiles, SoundFiles, StreamIPAddresses, StreamPortNumber, HighlightColor, StatusColor, PassiveColor, Transparent);
            return "Screen keypad sent!";
        }
    }
}
