// Stand-in for the IDE's storage form of a generic collection (PELTELOR.ElreVia.Core.Components).
namespace PELTELOR.ElreVia.Core.Components
{
    public enum GenericCollectionSerializationMode
    {
        Default,
        GenericPairCollection
    }
}
