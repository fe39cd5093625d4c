namespace PelmeRia
{
    public enum ProtocolCardCommand
    {
        /// <summary>
        /// Idle is 0 and is the default.
        /// </summary>
        Idle,
        ReadFile,
        WriteFile,
        Format,
        CreateApplication,
        CreateFile,
        BruteForce,
        ChangeKey,
        DeleteFile,
        DeleteApplication,
        /// <summary>
        /// Names of the commands above as the card code uses them.
        /// </summary>
        None = Idle,
        Read = ReadFile,
        ReadData = ReadFile,
        Write = WriteFile,
        WriteData = WriteFile,
        Clear = Format
    }
}
