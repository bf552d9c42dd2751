/*
 * Extends the item attributes with a settable system library flag.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	public interface IExtendedLibManItemAttributes2 : IExtendedLibManItemAttributes
	{
		bool SystemLibrary { get; set; }
	}
}
