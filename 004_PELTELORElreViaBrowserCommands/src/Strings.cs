namespace PELTELOR.ElreVia.BrowserCommands
{
    /// <summary>
    /// Marker of the localized strings (Strings.resx) of the browse commands.
    /// </summary>
    internal class Strings
    {
    }
}
