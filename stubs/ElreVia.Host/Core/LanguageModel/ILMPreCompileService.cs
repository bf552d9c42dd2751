// Stand-in for the IDE's precompile service of the language model; declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ILMPreCompileService
    {
        ILMPreCompileSet GetPreCompileSet(System.Guid guidApplication);
        /// <summary>The precompile set the signature belongs to.</summary>
        ILMPreCompileSet GetPrecompileSetOfSignature(ISignature signature);
    }
}
