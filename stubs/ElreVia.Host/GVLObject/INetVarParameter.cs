// Stand-in for the IDE's network-variable library parameter (PELTELOR.ElreVia.GVLObject): a setting
// of a network variable list that is passed to an input of a library block.
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.GVLObject
{
    public interface INetVarParameter
    {
        /// <summary>The library block whose input receives the value.</summary>
        ISignature Signature { get; }
        string Name { get; }
        string DefaultValue { get; }
        /// <summary>The IEC type name of the input, e.g. TIME, BOOL, STRING.</summary>
        string Type { get; }
        string VariableName { get; }
    }
}
