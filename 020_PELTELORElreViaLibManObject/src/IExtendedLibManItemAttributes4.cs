/*
 * Adds a settable QualifiedOnly flag on top of the third attributes version.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	public interface IExtendedLibManItemAttributes4 : IExtendedLibManItemAttributes3
	{
		bool QualifiedOnly { get; set; }
	}
}
