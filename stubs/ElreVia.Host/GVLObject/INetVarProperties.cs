// Stand-in for the IDE's network-variable list properties (PELTELOR.ElreVia.GVLObject): the
// settings of one network variable list (list identifier, task, packet size, library parameters).
namespace PELTELOR.ElreVia.GVLObject
{
    public interface INetVarProperties
    {
        /// <summary>The value of the named setting; false when the list does not set it.</summary>
        bool GetParameterValue(string stName, out string stValue);
    }
}
