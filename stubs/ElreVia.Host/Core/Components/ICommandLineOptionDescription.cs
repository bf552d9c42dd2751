// Stand-in for the IDE's description of a command-line option with a value: the component model
// registers the parts' classes, and the command-line manager accepts the options they declare.
namespace PELTELOR.ElreVia.Core.Components
{
    public interface ICommandLineOptionDescription : ICommandLineDescription
    {
        string AliasFor { get; }
        string DefaultValue { get; }
        void Check(string value);
    }
}
