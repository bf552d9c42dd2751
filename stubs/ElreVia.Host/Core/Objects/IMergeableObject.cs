// Stand-in for the IDE's object capability interface IMergeableObject (PELTELOR.ElreVia.Core.Objects); declaration only.
namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IMergeableObject
    {
        /// <summary>A merger for pasting obj into this object, or null.</summary>
        IObjectMerger CreateMerger(IObject obj);
    }
}
