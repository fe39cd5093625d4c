namespace PelmeRia
{
    /// <summary>
    /// Descricao do tipo de sons que os terminais podem emitir.
    /// </summary>
    public enum ControllerSounds
    {
        // Possíveis sons dos terminais
        None = -1,
        /// <summary>
        /// None is -1, so a zero default reads as Default.
        /// </summary>
        Default  = 0
    }
}
