namespace Fentevo.FentevoLib.Definitions
{
    /// <summary>Type of a settings parameter; written by name into the parameter's "type" attribute.</summary>
    public enum SettingParamTypes
    {
        Numeric
    }

    /// <summary>Level of a settings parameter; written by name into the parameter's "level" attribute.</summary>
    public enum SettingParamLevel
    {
        advanced
    }
}
