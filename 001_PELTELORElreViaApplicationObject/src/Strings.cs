namespace PELTELOR.ElreVia.ApplicationObject
{
	/// <summary>Marker of the localized strings (Strings.resx) of the application object.</summary>
	internal class Strings
	{
	}
}
