// Stand-in for the IDE's code generator of an application (PELTELOR.ElreVia.Core.LanguageModel);
// declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public enum CodegeneratorProperties
    {
        IsAlwaysAbsolute
    }

    public interface ICodegenerator
    {
        bool MotorolaByteOrder { get; }
        /// <summary>Offset of the stack frame's locals from the frame pointer.</summary>
        int StackDisplacement { get; }
    }

    public interface ICodegenerator3 : ICodegenerator2
    {
        bool GetProperty(CodegeneratorProperties property);
    }
}
