// Stand-in for the IDE's POU call entry of a task.
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.TaskConfig
{
    [TypeGuid("{30333842-52e0-4c30-be2c-466c589b3889}")]
    [StorageVersion("3.3.0.0")]
    public class PouCall : GenericObject2, IPouObject
    {
        [DefaultSerialization("Name")] private string _stName = string.Empty;
        [DefaultSerialization("Id")] private long _nId;
        [DefaultSerialization("Comment")] private string _stComment = string.Empty;

        public string Name { get { return _stName; } set { _stName = value; } }
        public long Id { get { return _nId; } set { _nId = value; } }
        public string Comment { get { return _stComment; } set { _stComment = value; } }
    }
}
