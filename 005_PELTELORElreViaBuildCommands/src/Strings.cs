namespace PELTELOR.ElreVia.BuildCommands
{
	/// <summary>
	/// Marker of the localized strings (Strings.resx) of the build commands.
	/// </summary>
	internal class Strings
	{
	}
}
