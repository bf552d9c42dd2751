// Stand-in for the IDE's entry of a project-structure object stream: an object with its meta object
// (name, guid, original parent) as read from a copy stream.
namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IPSObjectStreamEntry
    {
        IMetaObject MetaObject { get; }
        IObject Object { get; }
    }
}
