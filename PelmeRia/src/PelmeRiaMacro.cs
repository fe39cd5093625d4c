/*
 * Stores one macro's settings as flat properties with no logic of its own. Nothing in the class
 * reads, checks or limits these values, so any range rules belong to the code that fills or uses
 * them. The numbered settings are separate properties rather than arrays, so a loop over them has
 * to write out each name or use reflection.
 */
using System;


namespace PelmeRia
{
    /// <summary>
    /// Macro definition: sixteen outputs, sixteen input condition and macro pairs, four timers and
    /// four readers.
    /// </summary>
    public class PelmeRiaMacro
    {
        public int ReferenceId { get; set; }
        /// <summary>
        /// Typed as byte while the other numeric members are int, so it holds only 0 to 255, and a
        /// wider value has to be cast down before it can be stored.
        /// </summary>
        public byte MacroHwName { get; set; }
        public int EventId { get; set; }
        /// <summary>
        /// A separate int from Reader1 to Reader4 further down. Nothing in this class links its
        /// value to those four.
        /// </summary>
        public int EventReader { get; set; }
        /// <summary>
        /// Outputs are numbered from 0 to 15 and inputs and timers from 0, while the readers run
        /// from 1 to 4. Any code that maps an index to a property has to allow for the two schemes.
        /// </summary>
        public int Output0 { get; set; }
        public int Output1 { get; set; }
        public int Output2 { get; set; }
        public int Output3 { get; set; }
        public int Output4 { get; set; }
        public int Output5 { get; set; }
        public int Output6 { get; set; }
        public int Output7 { get; set; }
        public int Output8 { get; set; }
        public int Output9 { get; set; }
        public int Output10 { get; set; }
        public int Output11 { get; set; }
        public int Output12 { get; set; }
        public int Output13 { get; set; }
        public int Output14 { get; set; }
        public int Output15 { get; set; }
        /// <summary>
        /// Each InputNCondition goes with the InputNMacro on the next line. The class does not tie
        /// them together, so one can be set without the other.
        /// </summary>
        public int Input0Condition { get; set; }
        public int Input0Macro { get; set; }
        public int Input1Condition { get; set; }
        public int Input1Macro { get; set; }
        public int Input2Condition { get; set; }
        public int Input2Macro { get; set; }
        public int Input3Condition { get; set; }
        public int Input3Macro { get; set; }
        public int Input4Condition { get; set; }
        public int Input4Macro { get; set; }
        public int Input5Condition { get; set; }
        public int Input5Macro { get; set; }
        public int Input6Condition { get; set; }
        public int Input6Macro { get; set; }
        public int Input7Condition { get; set; }
        public int Input7Macro { get; set; }
        public int Input8Condition { get; set; }
        public int Input8Macro { get; set; }
        public int Input9Condition { get; set; }
        public int Input9Macro { get; set; }
        public int Input10Condition { get; set; }
        public int Input10Macro { get; set; }
        public int Input11Condition { get; set; }
        public int Input11Macro { get; set; }
        public int Input12Condition { get; set; }
        public int Input12Macro { get; set; }
        public int Input13Condition { get; set; }
        public int Input13Macro { get; set; }
        public int Input14Condition { get; set; }
        public int Input14Macro { get; set; }
        public int Input15Condition { get; set; }
        public int Input15Macro { get; set; }
        /// <summary>
        /// The four timers follow the same pairing, with TimeNDuration beside TimeNMacro. The class
        /// fixes no unit or range for the duration.
        /// </summary>
        public int Time0Duration { get; set; }
        public int Time0Macro { get; set; }
        public int Time1Duration { get; set; }
        public int Time1Macro { get; set; }
        public int Time2Duration { get; set; }
        public int Time2Macro { get; set; }
        public int Time3Duration { get; set; }
        public int Time3Macro { get; set; }
        /// <summary>
        /// Reader numbering starts at 1, so Reader1 is the first of the four and there is no
        /// Reader0.
        /// </summary>
        public int Reader1 { get; set; }
        public int Reader2 { get; set; }
        public int Reader3 { get; set; }
        public int Reader4 { get; set; }
        /// <summary>
        /// The only member whose type is an enum. Every other member is an int except MacroHwName.
        /// </summary>
        public MacroType Type { get; set; }
        /// <summary>
        /// Every int property already defaults to zero, including Output4 to Output15, which are
        /// not listed here. The assignments that follow only make that explicit. Type is the one
        /// member given a non-default value.
        /// </summary>
        public PelmeRiaMacro()
        {
            // Object initializer values are applied after this constructor body runs. These
            // assignments therefore never overwrite values given with new PelmeRiaMacro { ... },
            // including a Type set that way.
            ReferenceId = 0;
            MacroHwName = 0;
            EventId = 0;
            EventReader = 0;
            Output0 = 0;
            Output1 = 0;
            Output2 = 0;
            Output3 = 0;
            Input0Condition = 0;
            Input0Macro = 0;
            Input1Condition = 0;
            Input1Macro = 0;
            Input2Condition = 0;
            Input2Macro = 0;
            Input3Condition = 0;
            Input3Macro = 0;
            Input4Condition = 0;
            Input4Macro = 0;
            Input5Condition = 0;
            Input5Macro = 0;
            Input6Condition = 0;
            Input6Macro = 0;
            Input7Condition = 0;
            Input7Macro = 0;
            Input8Condition = 0;
            Input8Macro = 0;
            Input9Condition = 0;
            Input9Macro = 0;
            Input10Condition = 0;
            Input10Macro = 0;
            Input11Condition = 0;
            Input11Macro = 0;
            Input12Condition = 0;
            Input12Macro = 0;
            Input13Condition = 0;
            Input13Macro = 0;
            Input14Condition = 0;
            Input14Macro = 0;
            Input15Condition = 0;
            Input15Macro = 0;
            Time0Duration = 0;
            Time0Macro = 0;
            Time1Duration = 0;
            Time1Macro = 0;
            Time2Duration = 0;
            Time2Macro = 0;
            Time3Duration = 0;
            Time3Macro = 0;
            Reader1 = 0;
            Reader2 = 0;
            Reader3 = 0;
            Reader4 = 0;
            // Anything built without setting Type is treated as Macro_Normal.
            Type = MacroType.Macro_Normal;
        }
    }
}
