// Stand-in for the IDE's well-known compiler attributes (PELTELOR.ElreVia.Core.LanguageModel).
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public static class Attributes
    {
        public class Attribute
        {
            internal Attribute(string stName) { Name = stName; }
            public string Name { get; }
        }

        /// <summary>{attribute 'register_in_runtime'}: the function is registered in the runtime at download.</summary>
        public static readonly Attribute RegisterInRuntime = new Attribute("register_in_runtime");
    }
}
