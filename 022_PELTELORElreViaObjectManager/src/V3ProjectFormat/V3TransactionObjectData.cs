using ELREVIA.ProjectFormat;
using ELREVIA.ProjectFormat.Engine;

namespace PELTELOR.ElreVia.ObjectManager.V3ProjectFormat
{
	/// <summary>
	/// The project and format a transaction works on.
	/// </summary>
	internal class V3TransactionObjectData : ITransactionObjectData
	{
		public V3TransactionObjectData(IProjectFacadeForStorage project, V3ProjectFormat format)
		{
			Project = project;
			Format = format;
		}

		public IProjectFacadeForStorage Project { get; }

		public V3ProjectFormat Format { get; }
	}
}
