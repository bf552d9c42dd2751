// Stand-in for the IDE's runtime-system component exporter: writes <Name>Itf.m4 (the interface of
// the external functions and function blocks) and, when asked, <Name>.c (empty implementations) into
// the project directory and reports each file in the message category.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Messages;

namespace PELTELOR.ElreVia.LanguageModelUtilities
{
    [TypeGuid("{0c4d8e2a-6b1f-4a73-9e5d-3f7a1b9c2e40}")]
    public class RTSComponentExporter : IRTSComponentExporter6
    {
        public string ProjectDirectory { get; set; }
        public string ProjectName { get; set; }
        public string Namespace { get; set; }
        public string Placeholder { get; set; }
        public bool GenerateM4 { get; set; } = true;
        public bool GenerateC { get; set; }
        public bool UseCAAGuidelines { get; set; }
        public uint LibVersion { get; set; }
        public IMessageCategory MessageCategory { get; set; }
        public bool ExportLibTypes { get; set; }
        public bool UseOriginalTypeNames { get; set; }

        /// <summary>The functions and function blocks marked {attribute 'external'}; without any such, all of them.</summary>
        public IList<ISignature> FilterSignatures(ISignature[] signatures)
        {
            List<ISignature> pous = signatures.Where(s => s.POUType == Operator.Function || s.POUType == Operator.FunctionBlock).ToList();
            List<ISignature> external = pous.Where(s => s.HasAttribute("external")).ToList();
            return external.Count > 0 ? external : pous;
        }

        public void Run(ICompileContext compileContext, ISignature[] signatures)
        {
            Directory.CreateDirectory(ProjectDirectory);
            string prefix = UseCAAGuidelines && !string.IsNullOrEmpty(Namespace) ? Namespace + "_" : string.Empty;
            if (GenerateM4)
            {
                var m4 = new StringBuilder();
                m4.AppendLine("/* Interface of " + ProjectName + ", version 0x" + LibVersion.ToString("X8") + " */");
                m4.AppendLine("SET_COMPONENT_NAME(`" + ProjectName + "')");
                foreach (ISignature sign in signatures)
                {
                    string kind = sign.POUType == Operator.FunctionBlock ? "DEF_CLASS_API" : "DEF_API";
                    string parameters = string.Join(", ", sign.All.Where(v => v.GetFlag(VarFlag.VARFLAG_INPUT) || v.GetFlag(VarFlag.VARFLAG_RETVAL) || v.GetFlag(VarFlag.VARFLAG_VARINOUT))
                        .Select(v => TypeName(v.Type) + " " + v.OrgName));
                    m4.AppendLine(kind + "(`void',`CDECL',`" + prefix + sign.OrgName.ToLowerInvariant() + "',`(" + parameters + ")')");
                }
                Write(Path.Combine(ProjectDirectory, ProjectName + "Itf.m4"), m4.ToString());
            }
            if (GenerateC)
            {
                var c = new StringBuilder();
                c.AppendLine("/* Implementation of " + ProjectName + " */");
                c.AppendLine("#include \"" + ProjectName + "Dep.h\"");
                foreach (ISignature sign in signatures)
                    c.AppendLine("void CDECL CDECL_EXT " + prefix + sign.OrgName.ToLowerInvariant() + "(" + sign.OrgName.ToLowerInvariant() + "_struct *p)\n{\n}");
                Write(Path.Combine(ProjectDirectory, ProjectName + ".c"), c.ToString());
            }
        }

        private string TypeName(IType type)
        {
            string name = type?.ToString() ?? "VOID";
            return UseOriginalTypeNames ? name : "RTS_IEC_" + name.ToUpperInvariant().Replace(' ', '_');
        }

        private void Write(string stPath, string stContent)
        {
            File.WriteAllText(stPath, stContent);
            if (MessageCategory != null)
            {
                var storage = (IMessageStorage)Core.ComponentModel.ComponentModel.Singleton.Resolve(typeof(IMessageStorage), true, true);
                storage?.AddMessage(MessageCategory, new StandInExportMessage("File written: " + stPath));
            }
        }

        private class StandInExportMessage : IMessage
        {
            public StandInExportMessage(string stText) { Text = stText; }
            public int ProjectHandle => -1;
            public Guid ObjectGuid => Guid.Empty;
            public long Position => 0;
            public short PositionOffset => 0;
            public short Length => 0;
            public string Text { get; }
            public Severity Severity => Severity.Information;
        }
    }
}
