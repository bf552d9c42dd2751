// Stand-in for the IDE's list of informational profiles (profiles known by name whose plug-ins are
// not installed): none are installed here.
namespace PELTELOR.ElreVia.Core.Components
{
    public class InformationalProfileList
    {
        /// <summary>The informational profile of that name; null, since none is installed.</summary>
        public Profile GetProfile(string stProfileName) => null;
    }
}
