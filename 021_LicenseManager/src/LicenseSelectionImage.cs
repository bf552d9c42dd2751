namespace LicenseManager
{
	/// <summary>
	/// The pictures of the selection wizard's choices.
	/// </summary>
	public enum LicenseSelectionImage
	{
		Workstation,
		Device,
		Dongle,
		Softcontainer
	}
}
