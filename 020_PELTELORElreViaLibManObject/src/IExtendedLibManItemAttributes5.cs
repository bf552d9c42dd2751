/*
 * Adds a settable Optional flag on top of the fourth attributes version.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	public interface IExtendedLibManItemAttributes5 : IExtendedLibManItemAttributes4
	{
		bool Optional { get; set; }
	}
}
