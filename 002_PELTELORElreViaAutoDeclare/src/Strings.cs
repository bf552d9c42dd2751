/*
 * Localized strings of auto declare, looked up through one ResourceManager that is created on
 * first use.
 */
namespace PELTELOR.ElreVia.AutoDeclare
{
  using System.Globalization;
  using System.Resources;

  /// <summary>
  /// The localized strings (Strings.resx) of auto declare.
  /// </summary>
  internal class Strings
  {
    private static ResourceManager s_resourceManager;

    internal static ResourceManager ResourceManager
    {
      get
      {
        // Created lazily on the first access.
        if (s_resourceManager == null)
          s_resourceManager = new ResourceManager("PELTELOR.ElreVia.AutoDeclare.Strings", typeof(Strings).Assembly);
        return s_resourceManager;
      }
    }

    /// <summary>
    /// Null means the current UI culture is used.
    /// </summary>
    internal static CultureInfo Culture { get; set; }

    internal static string CreateObject
    {
      get { return ResourceManager.GetString("CreateObject", Culture); }
    }

    internal static string Get(string stName)
    {
      // A missing resource falls back to the key itself, so callers see the key instead of null.
      return ResourceManager.GetString(stName, Culture) ?? stName;
    }
  }
}
