namespace PELTELOR.ElreVia.ObjectManager
{
	/// <summary>
	/// The string resources of this plug-in (Strings.resx), read through the engine's resource
	/// manager with Typeof.Strings.
	/// </summary>
	internal class Strings
	{
	}
}
