// Stand-in for the IDE's active profile information: the name and profile the program runs with
// (Core.Profile.Current); the component model hands it out for [InjectActiveProfile].
namespace PELTELOR.ElreVia.Core.ComponentModel
{
    public class ProfileInformation : IProfileInformation
    {
        public string ProfileName => Core.Profile.Current.Name;

        public Profile Profile => Core.Profile.Current;
    }
}
