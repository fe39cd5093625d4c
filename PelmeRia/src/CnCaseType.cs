namespace PelmeRia
{
    /**********************************************************
     * 
     * Reserved -- 000-099
     * 
     * Applications -- 100-199
     *    Campus Alarms  -- 100-149
     *    Campus General -- 150-159
     *    Campus Work    -- 160-169
     * 
     * Standard Devices -- 200-999
     * 
     *     Standard Terminals Controllers -- 200-299
     *      PopulusV9             21 POP9 
     *      KeyManagerV9          24 KMS9 
     *      IOModule              27 IOM7/9 
     *      IOModuleV9            27 UNI1/UNI4 // Same Fentevo value because the commands are equal 
     * 
     *     Lock Terminals -- 300 - 399
     *      DXUSB                 31 USB 
     *      RegisR                32 REG9 
     * 
     ******************************************************/
    public enum CnCaseType
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 matches no letter.
        /// </summary>
        X = 1,
        O = 2,
        A = 3,
        K = 4,
        P = 5,
        H = 6,
        T = 7,
        R = 8,
        E = 9,
        Z = 10,
        F = 11,
        U = 12,
        C = 13,
        N = 14,
        M = 15,
        S = 16
    }
}
