// Stand-in for the IDE's placeholder resolution of a target (PELTELOR.ElreVia.Core.TargetSettings):
// which library a library placeholder stands for on a device.
namespace PELTELOR.ElreVia.Core.TargetSettings
{
    public interface ILibraryPlaceholderResolution
    {
        /// <summary>The library the placeholder resolves to on the target, or null; stDefault gives the default resolution.</summary>
        string ResolvePlaceholder(ITargetSettings targetSettings, string stPlaceholderName, string stDisplayName, out string stDefault);
    }
}
