namespace PELTELOR.ElreVia.LibManObject
{
	using System;

	/// <summary>
	/// Is told of placeholders that stay unresolved in an application without a device.
	/// </summary>
	public interface IUnresolvedUnboundPlaceholderUpdater
	{
		void UpdateUnresolvedPlaceholder(int nProjectHandle, Guid applicationGuid, string stPlaceholderName, string stProposedResolution);
	}
}
