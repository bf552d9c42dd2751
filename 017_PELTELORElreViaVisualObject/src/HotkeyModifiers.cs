namespace PELTELOR.ElreVia.VisualObject
{
	/// <summary>
	/// Modifier keys of a visualization hotkey.
	/// </summary>
	[System.Flags]
	public enum HotkeyModifiers
	{
	}
}
