// Stand-in for the IDE's report of an object that was loaded with members missing (PELTELOR.ElreVia.Core.Components).
namespace PELTELOR.ElreVia.Core.Components
{
    public interface IIncompleteDeserializationInfo
    {
        /// <summary>The type that could not be loaded completely.</summary>
        System.Type Type { get; }
    }
}
