// Stand-in for the IDE's description of a selected target device (PELTELOR.ElreVia.Core.Online).
namespace PELTELOR.ElreVia.Core.Online
{
    public interface ITargetDescription2
    {
        IDeviceAddress Address { get; }
    }

    public interface ITargetDescription4 : ITargetDescription2
    {
        string SerialNumber { get; }
    }
}
