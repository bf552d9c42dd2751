namespace PELTELOR.ElreVia.OnlineManager
{
	/// <summary>The state object of an asynchronous login service.</summary>
	internal class DeviceLoginState
	{
	}
}
