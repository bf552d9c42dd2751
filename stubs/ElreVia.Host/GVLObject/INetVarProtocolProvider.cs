// Stand-in for the IDE's network-variable protocols (PELTELOR.ElreVia.GVLObject): a protocol by name
// with its library blocks and its target limits; the component model hands out every registered one.
namespace PELTELOR.ElreVia.GVLObject
{
    public interface INetVarProtocolProvider
    {
        string ProtocolName { get; }
        INetVarLibrary Library { get; }
        INetVarTargetSettings TargetSettings { get; }
    }
}
