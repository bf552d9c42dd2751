// Stand-in for the IDE's exporter of runtime-system component files (M4 interface and C files
// of the external POUs of a library), version 6.
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Messages;

namespace PELTELOR.ElreVia.LanguageModelUtilities
{
    public interface IRTSComponentExporter6 : IRTSComponentExporter4
    {
        string ProjectDirectory { get; set; }
        string ProjectName { get; set; }
        string Namespace { get; set; }
        string Placeholder { get; set; }
        bool GenerateM4 { get; set; }
        bool GenerateC { get; set; }
        bool UseCAAGuidelines { get; set; }
        uint LibVersion { get; set; }
        IMessageCategory MessageCategory { get; set; }
        bool ExportLibTypes { get; set; }
        IList<ISignature> FilterSignatures(ISignature[] signatures);
        void Run(ICompileContext compileContext, ISignature[] signatures);
    }
}
