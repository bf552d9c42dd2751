// Stand-in for the IDE's piece of code of a download (PELTELOR.ElreVia.Core.Online.OnlineManager);
// declaration only.
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.Core.Online.OnlineManager
{
    public interface ICodePiece
    {
        IDataLocation Destination { get; }
        /// <summary>The code bytes; null where only the length is sent.</summary>
        byte[] Code { get; }
    }

    public interface ICodePiece2 : ICodePiece
    {
        int Length { get; }
    }
}
