// Stand-in host program: --options FILE keeps the option storage's text values in FILE between runs
// (PELTELOR.ElreVia.Core.Options.OptionStorage.File).

namespace PELTELOR.ElreVia.HostProgram
{
    public class OptionsFileOption : HostOption
    {
        public override string Name => "--options";
        public override string Help => "--options FILE";
        public override int ArgumentCount => 1;
        public override int Order => 50;

        public override int Run(string[] arguments)
        {
            PELTELOR.ElreVia.Core.Options.OptionStorage.File = arguments[0];
            return 0;
        }
    }
}
