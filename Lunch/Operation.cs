namespace Lunch
{
    /// <summary>What saving the menu editor does: add a new menu or update the selected one.</summary>
    public enum Operation
    {
        Add,
        Edit
    }
}
