/*
 * Two boolean flags of a library manager item, both readable and settable.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	public interface IExtendedLibManItemAttributes
	{
		bool HideWhenReferencedAsDependency { get; set; }

		bool PublishSymbolsInContainer { get; set; }
	}
}
