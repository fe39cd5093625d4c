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
        DeleteFile
    }
}
