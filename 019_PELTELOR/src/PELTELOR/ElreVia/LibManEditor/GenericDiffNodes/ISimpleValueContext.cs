/*
 * Contravariant context that assigns a value of T to a modifiable object.
 */
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.LibManEditor.GenericDiffNodes
{
	public interface ISimpleValueContext<in T>
	{
		void AssignValue(IObject modifiableObject, T value);
	}
}
