namespace PELTELOR.ElreVia.BrowserCommands
{
    /// <summary>
    /// What the path of a browse command selection is.
    /// </summary>
    public enum EInstancePathDescription
    {
        /// <summary>No path.</summary>
        None,
        /// <summary>The complete online instance path of the selection.</summary>
        InstancePath,
        /// <summary>Only the path of the declaring POU.</summary>
        DeclarationPath,
    }
}
