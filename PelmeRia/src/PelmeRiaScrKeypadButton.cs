/*
 * Describes one on-screen keypad button as plain integer fields, all starting at 0: id, colours,
 * type and flags, position and size, text number, character and key codes, function, and text
 * offsets. It also holds font size, thickness and spacing, keypad levels, event number, a
 * parameter, and image and sound numbers. Nothing validates ranges or relations between them.
 */
using System;

namespace PelmeRia
{
    public class PelmeRiaScrKeypadButton
    {
        public int Id = 0;
        public int FGColor = 0;
        public int TXTColor = 0;
        public int BrdColor = 0;
        public int ButtonType = 0;
        public int Flags = 0;
        public int PosX = 0;
        public int PosY = 0;
        public int LenX = 0;
        public int LenY = 0;
        public int TextNum = 0;
        public int CharCode = 0;
        public int KeyCode = 0;
        public int BtnFunction = 0;
        public int TxtOffsetX = 0;
        public int TxtOffsetY = 0;
        public int FontPixelsX = 0;
        public int FontPixelsY = 0;
        public int FontThikness = 0;
        public int CharSpacingX = 0;
        public int CharSpacingY = 0;
        public int NewKeypadLevel = 0;
        public int KeypadLevel = 0;
        public int EventNumber = 0;
        public int Parameter0 = 0;
        public int ImageNumber = 0;
        public int SoundNumber = 0;
        public int DImageNumber = 0;
    }
}
