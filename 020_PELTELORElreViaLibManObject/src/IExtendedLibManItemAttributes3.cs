/*
 * Extends the item attributes with a settable flag for linking all content.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	public interface IExtendedLibManItemAttributes3 : IExtendedLibManItemAttributes2
	{
		bool LinkAllContent { get; set; }
	}
}
