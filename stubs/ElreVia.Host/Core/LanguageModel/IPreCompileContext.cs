// Stand-in for the IDE's precompile context of an application or library.
using System;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IPreCompileContext
    {
        string LibraryPath { get; }
        ISignature GetSignature(Guid objectGuid);
        ILibraryTable LibraryTable { get; }
        IIdentifierInfo[] GetIdentifierInfo(Guid objectGuid, string stExpression);
        IDeclarationInfo[] ParseForUnknownIdentifiers(string stContent, string stPOU, string stAction);
        /// <summary>A scope to look names up in, for the signature of that object (Guid.Empty: global).</summary>
        IPrecompileScope CreatePrecompileScope(Guid objectGuid);
    }
}
