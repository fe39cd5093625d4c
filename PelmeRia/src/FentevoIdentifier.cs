namespace PelmeRia
{
    /// <summary>
    /// Controller models as the settings name them.
    /// </summary>
    public static class FentevoIdentifier
    {
        /// <summary>
        /// The V7 Rex (model REX7), which has no reader table.
        /// </summary>
        public const ControllerType SETTINGS_CONTROLLER_MODEL_REX7 = ControllerType.Rex;
    }
}
