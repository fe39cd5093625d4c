namespace Fentevo.FentevoLib.Definitions
{
    /// <summary>Output file formats of reports, in the order the report forms list them.</summary>
    public enum FileFormat
    {
        pdf,
        xls,
        xlsx,
        csv,
        ods
    }
}
