using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.ApplicationObject
{
	/// <summary>Marker interface of the application object: the object that owns the code of one PLC application.</summary>
	public interface IApplicationObject : IObject
	{
	}
}
