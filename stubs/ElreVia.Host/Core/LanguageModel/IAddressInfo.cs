// Stand-in for the IDE's address information of a watched expression.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IAddressInfo
    {
        /// <summary>Size of the addressed value in bytes.</summary>
        int Size { get; }
    }
}
