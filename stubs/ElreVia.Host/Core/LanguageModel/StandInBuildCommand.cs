// Stand-in for the IDE's build: the host command "build" (--run build [-- --dump-lm]) loads the
// libraries that legacy library objects of the project reference (objects of a plug-in's type with
// the interface ILibraryObject: their LibraryHandle), hands every object's language model to the
// language-model manager and reports the {error '...'} and {warning '...'} pragmas in them (at the
// object of the last {messageguid} and the position of the last {p n}) in the message view under
// "Build", with what the plug-ins' checks find (IContainerLibraryChecker once,
// INamespaceConflictChecker for the name of each signature of the project's objects). It compiles
// nothing. --dump-lm also prints the language models.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    [TypeGuid("{485484ca-17d5-416d-ae9d-316252601dc0}")]
    public class StandInBuildCommand : IStandardCommand
    {
        public Guid Category => ToolsCommandCategory.TypeGuid;
        public string Name => "Build";
        public string Description => "Hands the objects' language models to the stand-in compiler and reports their errors and warnings.";
        public string ToolTipText => Description;
        public Icon SmallIcon => null;
        public Icon LargeIcon => null;
        public bool Enabled => Engine.Instance.Projects.PrimaryProject != null;
        public string[] BatchCommand => new[] { "build" };
        public string[] CreateBatchArguments() => new string[0];
        public void AddedToUI() { }
        public void RemovedFromUI() { }
        public bool IsVisible(bool bContextMenu) => !bContextMenu;

        public void ExecuteBatch(string[] arguments)
        {
            IProject project = Engine.Instance.Projects.PrimaryProject ?? throw new InvalidOperationException("No project is open.");
            bool bDump = Array.IndexOf(arguments ?? new string[0], "--dump-lm") >= 0;
            IList<IMessage> messages = Build(project.Handle, bDump ? Console.Out : null, true);
            int nErrors = 0, nWarnings = 0;
            foreach (IMessage m in messages)
            {
                if (m.Severity == Severity.Error || m.Severity == Severity.FatalError) nErrors++;
                if (m.Severity == Severity.Warning) nWarnings++;
            }
            Console.WriteLine("Build: " + nErrors + " error(s), " + nWarnings + " warning(s)");
        }

        private static readonly Regex s_pragma = new Regex(@"\{\s*(messageguid|p|error|warning)\s+('((?:\$'|[^'])*)'|-?\d+)\s*\}", RegexOptions.IgnoreCase);

        /// <summary>Builds the project: puts every object's language model and returns the messages it
        /// reported (also added to the message storage under BuildMessageCategory). The language
        /// models go to dump when it is not null.</summary>
        public static IList<IMessage> Build(int nProjectHandle, TextWriter dump, bool bShowLocation = false)
        {
            var model = ComponentModel.ComponentModel.Singleton;
            var objectMgr = (IObjectManager)model.Resolve(typeof(IObjectManager), true, false);
            var lmm = (ILanguageModelManager)model.Resolve(typeof(ILanguageModelManager), true, false);
            var storage = (IMessageStorage)model.Resolve(typeof(IMessageStorage), true, false);
            storage.ClearMessages(BuildMessageCategory.Instance);
            var result = new List<IMessage>();
            var names = new List<string>();
            foreach (Guid guid in objectMgr.GetAllObjects(nProjectHandle))
            {
                IObject obj = objectMgr.GetObjectToRead(nProjectHandle, guid).Object;
                if (obj.GetType().GetInterface("ILibraryObject") != null && (int)obj.GetType().GetProperty("LibraryHandle").GetValue(obj) == int.MinValue)
                    result.Add(new BuildMessage(nProjectHandle, guid, 0, "The library " + obj.GetType().GetProperty("LibraryPath").GetValue(obj) + " cannot be loaded.", Severity.Error));
                if (lmm.FindSignature(guid, out _) is ISignature signature)
                    names.Add(signature.OrgName);
                if (!(obj is ILanguageModelProvider provider))
                    continue;
                lmm.PutLanguageModel(provider, true);
                string stModel = null;
                (lmm as LanguageModelManager)?.KeptLanguageModels.TryGetValue(nProjectHandle + ":" + guid, out stModel);
                if (string.IsNullOrEmpty(stModel))
                    continue;
                string stName = objectMgr.GetDottedFullName(nProjectHandle, guid);
                if (dump != null)
                {
                    dump.WriteLine("--- language model of " + stName + " ---");
                    dump.WriteLine(stModel);
                }
                result.AddRange(ReadMessages(nProjectHandle, guid, stModel));
            }
            result.AddRange(PluginIssues(lmm, names));
            foreach (IMessage message in result)
            {
                storage.AddMessage(BuildMessageCategory.Instance, message);
                if (bShowLocation)
                    Console.WriteLine("    at " + SafeName(objectMgr, nProjectHandle, message.ObjectGuid, "?") + ", position " + message.Position);
            }
            return result;
        }

        /// <summary>What the checks of the plug-ins find: the faults of a container library, the
        /// libraries whose namespace is the name of a signature.</summary>
        private static IEnumerable<IMessage> PluginIssues(ILanguageModelManager lmm, IEnumerable<string> names)
        {
            var model = ComponentModel.ComponentModel.Singleton;
            var cas = lmm.GetCompileContext(Guid.Empty) as ILMCompiledApplicationSet;
            foreach (IContainerLibraryChecker checker in model.ResolveAll(typeof(IContainerLibraryChecker), true, true))
            {
                foreach (IContainerLibIssue issue in checker.CheckContainerLibrary(true, cas) ?? Enumerable.Empty<IContainerLibIssue>())
                {
                    string stText = issue is INotAllowedSignatureInContainerLibIssue signatureIssue
                        ? signatureIssue.Signature?.OrgName + " is declared outside of a namespace in a container library."
                        : "The library " + (issue as IMissingPublishSymbolsInContainerIssue)?.Library + " of the container library does not publish its symbols.";
                    yield return IssueMessage(issue, stText);
                }
            }
            foreach (INamespaceConflictChecker checker in model.ResolveAll(typeof(INamespaceConflictChecker), true, true))
            {
                foreach (string stName in names.Distinct(StringComparer.OrdinalIgnoreCase))
                {
                    foreach (INamespaceConflictIssue issue in checker.CheckConflictingNamespace(stName) ?? Enumerable.Empty<INamespaceConflictIssue>())
                        yield return IssueMessage(issue, "The name " + issue.Namespace + " is also the namespace of the library " + issue.Library + ".");
                }
            }
        }

        private static IMessage IssueMessage(IExternalPluginFoundIssue issue, string stText)
            => new BuildMessage(issue.Position?.ProjectHandle ?? -1, issue.Position?.ObjectGuid ?? Guid.Empty, issue.Position?.PositionId ?? 0, stText, issue.Severity);

        /// <summary>The error and warning pragmas of a language model, in text order.</summary>
        public static IList<IMessage> ReadMessages(int nProjectHandle, Guid objectGuid, string stModel)
        {
            var result = new List<IMessage>();
            var doc = new XmlDocument();
            doc.LoadXml(stModel);
            foreach (XmlNode node in doc.DocumentElement.SelectNodes("//interface|//body"))
            {
                Guid current = objectGuid;
                long nPosition = 0;
                foreach (Match m in s_pragma.Matches(node.InnerText))
                {
                    string stValue = m.Groups[3].Success ? m.Groups[3].Value.Replace("$'", "'") : m.Groups[2].Value;
                    switch (m.Groups[1].Value.ToLowerInvariant())
                    {
                        case "messageguid": Guid.TryParse(stValue, out current); break;
                        case "p": long.TryParse(stValue, out nPosition); break;
                        case "error": result.Add(new BuildMessage(nProjectHandle, current, nPosition, stValue, Severity.Error)); break;
                        case "warning": result.Add(new BuildMessage(nProjectHandle, current, nPosition, stValue, Severity.Warning)); break;
                    }
                }
            }
            return result;
        }

        private static string SafeName(IObjectManager objectMgr, int nProjectHandle, Guid guid, string stDefault)
        {
            return objectMgr.ExistsObject(nProjectHandle, guid) ? objectMgr.GetDottedFullName(nProjectHandle, guid) : stDefault;
        }
    }
}
