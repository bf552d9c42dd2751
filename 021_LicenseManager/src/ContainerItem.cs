using PELTELOR.ElreVia.LicenseManagement;

namespace LicenseManager
{
	/// <summary>
	/// A container entry of the update wizard's container lists.
	/// </summary>
	internal class ContainerItem
	{
		public ContainerItem( ILicenseContainer container )
		{
			Container = container;
		}

		public ILicenseContainer Container { get; }

		public override string ToString()
		{
			return Container.ToString();
		}
	}
}
