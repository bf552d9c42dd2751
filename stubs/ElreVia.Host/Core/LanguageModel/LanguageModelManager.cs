// Stand-in for the IDE's language-model manager (the compiler's view of the projects). It reads the
// ST declaration and implementation texts of the objects that the object manager holds (POUs,
// declaration objects, actions, methods), parses the declarations into signatures per
// application (and one context for the whole project), and answers identifier, expression and
// cross-reference queries from them. There is no code generation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PELTELOR.ElreVia.ActionObject;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.ImplementationObject;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.LanguageModelUtilities;
using PELTELOR.ElreVia.MethodObject;
using PELTELOR.ElreVia.POUObject;
using PELTELOR.ElreVia.PropertyObject;
using PELTELOR.ElreVia.STObject;
using PELTELOR.ElreVia.VarDeclObject;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    [TypeGuid("{b7d2e4a1-6c3f-4e58-9a0b-1c2d3e4f5a61}")]
    public class LanguageModelManager : ILanguageModelManager30, ICrossReferenceService, ICompileUtils
    {
        /// <summary>Position ids of implementation lines start here; declaration lines start at 0.</summary>
        public const long ImplementationPositionBase = 100000;

        private string _fingerprint;
        private List<StandInContext> _contexts = new List<StandInContext>();
        private readonly object _lock = new object();

        internal List<StandInContext> Contexts
        {
            get
            {
                lock (_lock)
                {
                    Refresh();
                    return _contexts;
                }
            }
        }

        private static IObjectManager ObjectManager => (IObjectManager)ComponentModel.ComponentModel.Singleton.Resolve(typeof(IObjectManager), true, true);

        private static bool IsApplication(Type type) => type != null && type.GetInterfaces().Any(i => i.Name == "IApplicationObject");

        private void Refresh()
        {
            List<StandInSource> sources = CollectSources();
            string fingerprint = string.Join("\n", sources.Select(s => s.ProjectHandle + ":" + s.ApplicationGuid + ":" + s.Key));
            if (fingerprint == _fingerprint)
                return;
            var contexts = new List<StandInContext>();
            int idBase = 1;
            foreach (IGrouping<int, StandInSource> project in sources.GroupBy(s => s.ProjectHandle))
            {
                IProject p = Engine.Instance.Projects.GetProjectByHandle(project.Key);
                // a library project is named by its handle, the id that the library loader hands out for it
                string libraryPath = p != null && !p.Primary ? p.Handle.ToString(System.Globalization.CultureInfo.InvariantCulture) : null;
                contexts.Add(new StandInContext(Guid.Empty, libraryPath, project.Select(Copy), idBase));
                idBase += 10000;
                foreach (Guid app in project.Select(s => s.ApplicationGuid).Where(g => g != Guid.Empty).Distinct())
                {
                    contexts.Add(new StandInContext(app, libraryPath, project.Where(s => s.ApplicationGuid == app || s.ApplicationGuid == Guid.Empty).Select(Copy)
                        .Concat(p != null && p.Primary ? LibrarySources(sources) : Enumerable.Empty<StandInSource>()), idBase));
                    idBase += 10000;
                }
            }
            _contexts = contexts;
            _fingerprint = fingerprint;
        }

        /// <summary>The objects of the open library projects that provide a language model (as the library
        /// loader has them open), each named by its library's id, the handle.</summary>
        private static IEnumerable<StandInSource> LibrarySources(List<StandInSource> sources)
        {
            foreach (StandInSource s in sources)
            {
                IProject lib = Engine.Instance.Projects.GetProjectByHandle(s.ProjectHandle);
                if (lib == null || lib.Primary || !lib.HasAttribute(ProjectAttributes.ProvidesLanguageModel))
                    continue;
                StandInSource copy = Copy(s);
                copy.LibraryPath = lib.Handle.ToString(System.Globalization.CultureInfo.InvariantCulture);
                yield return copy;
            }
        }

        private static StandInSource Copy(StandInSource s) => (StandInSource)s.GetType().GetMethod("MemberwiseClone", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(s, null);

        private static List<StandInSource> CollectSources()
        {
            var result = new List<StandInSource>();
            IObjectManager om = ObjectManager;
            if (om == null)
                return result;
            foreach (IProject project in Engine.Instance.Projects.Projects)
            {
                Guid[] guids;
                try { guids = om.GetAllObjects(project.Handle); }
                catch (Exception) { continue; }
                foreach (Guid guid in guids)
                {
                    IMetaObjectStub stub = om.GetMetaObjectStub(project.Handle, guid);
                    Type t = stub?.ObjectType;
                    if (t == null || !(typeof(IPOUObject).IsAssignableFrom(t) || typeof(ITextVarDeclObject).IsAssignableFrom(t) || typeof(IActionObject).IsAssignableFrom(t)
                        || typeof(IPOUMethodObject).IsAssignableFrom(t) || typeof(IPropertyAccessorObject).IsAssignableFrom(t)))
                        continue;
                    IObject obj = om.GetObjectToRead(project.Handle, guid)?.Object;
                    var source = new StandInSource { ProjectHandle = project.Handle, ObjectGuid = guid, ParentGuid = stub.ParentObjectGuid, Name = stub.Name, ObjectType = t };
                    GetTexts(obj, out source.Declaration, out source.Implementation);
                    for (IMetaObjectStub up = stub; up != null && up.ParentObjectGuid != Guid.Empty;)
                    {
                        up = om.GetMetaObjectStub(project.Handle, up.ParentObjectGuid);
                        if (IsApplication(up?.ObjectType))
                        {
                            source.ApplicationGuid = up.ObjectGuid;
                            break;
                        }
                    }
                    result.Add(source);
                }
            }
            return result;
        }

        /// <summary>The declaration and implementation text of an object, where it has them.</summary>
        public static void GetTexts(IObject obj, out string stDeclaration, out string stImplementation)
        {
            stDeclaration = stImplementation = null;
            IImplementationObject impl = null;
            switch (obj)
            {
                case IPOUObject pou:
                    stDeclaration = (pou.Interface as ITextVarDeclObject)?.TextDocument?.Text ?? pou.Interface?.GetDeclarationSnippet();
                    impl = pou.Implementation;
                    break;
                case ITextVarDeclObject decl:
                    stDeclaration = decl.TextDocument?.Text;
                    break;
                case IActionObject action:
                    impl = action.Implementation;
                    break;
                case IPOUMethodObject method:
                    impl = method.Implementation;
                    break;
                case IPropertyAccessorObject accessor:
                    impl = accessor.Implementation;
                    break;
                default:
                    impl = obj?.EmbeddedObjects?.OfType<ISTImplementationObject>().FirstOrDefault();
                    break;
            }
            stImplementation = (impl as ISTImplementationObject)?.TextDocument?.Text;
        }

        /// <summary>The context of an application; the whole primary project for Guid.Empty or a guid that is no application.</summary>
        private StandInContext ContextOf(Guid applicationGuid)
        {
            List<StandInContext> contexts = Contexts;
            StandInContext ctx = contexts.FirstOrDefault(c => c.ApplicationGuid == applicationGuid && applicationGuid != Guid.Empty);
            if (ctx != null)
                return ctx;
            IProject primary = Engine.Instance.Projects.PrimaryProject;
            if (primary == null)
                return null;
            if (applicationGuid != Guid.Empty && ObjectManager?.ExistsObject(primary.Handle, applicationGuid) != true)
                return null;
            return contexts.FirstOrDefault(c => c.ApplicationGuid == Guid.Empty && c.Sources.Any(s => s.ProjectHandle == primary.Handle))
                ?? new StandInContext(Guid.Empty, null, new StandInSource[0], 1);
        }

        /// <summary>The context that holds an object: that of its application if it has one.</summary>
        private StandInContext ContextOfObject(Guid objectGuid, out StandInSource source)
        {
            source = null;
            StandInContext found = null;
            foreach (StandInContext ctx in Contexts)
            {
                StandInSource s = ctx.FindSource(objectGuid);
                if (s != null && (found == null || ctx.ApplicationGuid == s.ApplicationGuid))
                {
                    found = ctx;
                    source = s;
                }
            }
            return found;
        }

        public IPreCompileContext GetPrecompileContext(Guid applicationGuid) => ContextOf(applicationGuid);

        public ICompileContext GetCompileContext(Guid applicationGuid) => ContextOf(applicationGuid);

        public ICompileContext GetReferenceContextIfAvailable(Guid applicationGuid) => ContextOf(applicationGuid);

        public IVarRef GetVarReference(Guid applicationGuid, string stExpression) => StandInOnlineModel.GetVarReference(this, applicationGuid, stExpression);

        public IVarRef GetVarReference(Guid applicationGuid, string stExpression, bool bFlag) => GetVarReference(applicationGuid, stExpression);

        /// <summary>The first part of the path names the application.</summary>
        public IVarRef GetVarReference(string stFullExpression)
        {
            int dot = (stFullExpression ?? string.Empty).IndexOf('.');
            if (dot <= 0)
                return null;
            string stApplication = stFullExpression.Substring(0, dot);
            IProject project = Engine.Instance.Projects.PrimaryProject;
            IObjectManager om = ObjectManager;
            if (project == null || om == null)
                return null;
            Guid app = om.GetAllObjects(project.Handle).FirstOrDefault(g => IsApplication(om.GetMetaObjectStub(project.Handle, g).ObjectType)
                && string.Equals(om.GetMetaObjectStub(project.Handle, g).Name, stApplication, StringComparison.OrdinalIgnoreCase));
            return app == Guid.Empty ? null : GetVarReference(app, stFullExpression.Substring(dot + 1));
        }

        public IExpressionTypifier6 CreateTypifier(Guid applicationGuid, int nSignatureId, bool bOnline, bool bFlag) => new StandInOnlineModel.Typifier(this, applicationGuid, nSignatureId);

        public IExpressionTypifier6 CreateTypifier(Guid applicationGuid, IScope scope, bool bOnline, bool bFlag) => new StandInOnlineModel.Typifier(this, applicationGuid, -1);

        public void GetDownloadIds(Guid applicationGuid, out Guid codeId, out Guid dataId) => StandInOnlineModel.GetDownloadIds(ContextOf(applicationGuid), out codeId, out dataId);

        /// <summary>The stand-in compiler keeps no download context.</summary>
        public void UpdateDownloadContext(Guid applicationGuid) { }

        public void UpdateDownloadContext(Guid applicationGuid, bool bBootProject) { }

        public void UpdateDownloadContextSynchWriteContext(Guid applicationGuid) { }

        public void UpdateDownloadContextSynchWriteContext(Guid applicationGuid, bool bBootProject) { }

        public ISignature FindSignature(Guid objectGuid, out IPreCompileContext pcc)
        {
            StandInContext ctx = ContextOfObject(objectGuid, out StandInSource source);
            pcc = ctx;
            return source?.Signature;
        }

        public ISignature GetSignatureForPrecompileID(int nPrecompileId)
        {
            return Contexts.Select(c => c.GetSignatureById(nPrecompileId)).FirstOrDefault(s => s != null);
        }

        public IScope CreateScope(ISignature signature, Guid applicationGuid) => ContextOf(applicationGuid);

        public ILanguageModelBuilder CreateLanguageModelBuilder() => new StandInLanguageModelBuilder();

        public IConverterToIEC GetConverterToIEC(bool bTypedLiterals, bool bUseRealIEC, DisplayMode displayMode) => new StandInConverterToIEC(displayMode);

        public IConverterFromIEC GetConverterFromIEC() => new StandInConverterFromIEC();

        public int CalculatePointerSize(Guid applicationGuid) => 8;

        public int PendingLibrariesInLoadQueue => 0;

        public void ProcessQueuedLibraryPreCompileContexts(bool bWait)
        {
        }

        public IPreCompileContext[] LibraryContexts => Contexts.Where(c => c.LibraryPath != null && c.ApplicationGuid == Guid.Empty).Cast<IPreCompileContext>().ToArray();

        /// <summary>Checks the POUs of a context against those of the reference (the first argument): a POU or
        /// input/output of the reference that is missing, or has another type, is an error; a new input a warning.</summary>
        public IMessage[] CheckLibraryCompatibility(IPreCompileContext referenceContext, IPreCompileContext context, bool bFlag)
        {
            var messages = new List<IMessage>();
            var ctx = (StandInContext)context;
            foreach (StandInSignature reference in ((StandInContext)referenceContext).Signatures.Where(s => s.POUType != Operator.Action))
            {
                StandInSignature sig = ctx.FindSignature(reference.OrgName);
                if (sig == null)
                {
                    messages.Add(new StandInMessage(Severity.Error, "'" + reference.OrgName + "' is missing"));
                    continue;
                }
                foreach (StandInVariable v in reference.Variables.Where(v => v.GetFlag(VarFlag.VARFLAG_INPUT) || v.GetFlag(VarFlag.VARFLAG_RETVAL) || v.GetFlag(VarFlag.VARFLAG_VARINOUT) || v.GetFlag(VarFlag.VARFLAG_GLOBAL)))
                {
                    var other = sig[v.OrgName] as StandInVariable;
                    if (other == null)
                        messages.Add(new StandInMessage(Severity.Error, "'" + reference.OrgName + "." + v.OrgName + "' is missing"));
                    else if (!string.Equals(other.Type.ToString(), v.Type.ToString(), StringComparison.OrdinalIgnoreCase))
                        messages.Add(new StandInMessage(Severity.Error, "'" + reference.OrgName + "." + v.OrgName + "': type " + other.Type + " instead of " + v.Type));
                }
                foreach (StandInVariable v in sig.Variables.Where(v => v.GetFlag(VarFlag.VARFLAG_INPUT) || v.GetFlag(VarFlag.VARFLAG_VARINOUT)))
                    if (reference[v.OrgName] == null)
                        messages.Add(new StandInMessage(Severity.Warning, "'" + sig.OrgName + "." + v.OrgName + "' is new; callers of the reference do not set it"));
            }
            return messages.ToArray();
        }

        public IExprement FindExpressionAtSourcePosition(ISourcePosition sourcePosition, WhatToFind whatToFind, out IPreCompileContext pcc)
        {
            pcc = null;
            StandInContext ctx = ContextOfObject(sourcePosition.ObjectGuid, out StandInSource source);
            if (ctx == null)
                return null;
            pcc = ctx;
            bool impl = sourcePosition.PositionId >= ImplementationPositionBase;
            string text = (impl ? source.Implementation : source.Declaration) ?? string.Empty;
            string[] lines = text.Replace("\r\n", "\n").Split('\n');
            long lineIndex = sourcePosition.PositionId - (impl ? ImplementationPositionBase : 0);
            if (lineIndex < 0 || lineIndex >= lines.Length)
                return null;
            string line = lines[lineIndex];
            string path = StandInPaths.PathAt(line, sourcePosition.PositionOffset, whatToFind == WhatToFind.SearchSmallest, out int _);
            if (path == null)
                return null;
            StandInExpression expr = StandInExpression.Parse(path);
            ctx.Resolve(expr, source.Signature);
            return expr;
        }

        private readonly Dictionary<string, string> _languageModels = new Dictionary<string, string>();

        /// <summary>The language models that providers handed over (by "handle:guid"), as a stand-in build reads them.</summary>
        public IDictionary<string, string> KeptLanguageModels => _languageModels;

        public IScanner CreateScanner(string stText, bool b1, bool b2, bool b3, bool b4) => new StandInScanner(stText);

        public IParser CreateParser(IScanner scanner) => new StandInParser((StandInScanner)scanner);

        public bool IsExcludedFromBuild(int nProjectHandle, Guid objectGuid) => false;

        public void RemoveLanguageModelOfObject(int nProjectHandle, Guid objectGuid, bool bKeepDependencies) => RemoveLanguageModelOfObject(nProjectHandle, objectGuid);

        public void RemoveLanguageModelOfObject(int nProjectHandle, Guid objectGuid)
        {
            lock (_languageModels)
                _languageModels.Remove(nProjectHandle + ":" + objectGuid);
        }

        public void PutLanguageModel(ILanguageModelProvider provider, bool bCheck)
        {
            string xml = provider?.GetLanguageModel();
            var obj = provider as IObject;
            string key = obj?.MetaObject != null ? obj.MetaObject.ProjectHandle + ":" + obj.MetaObject.ObjectGuid : provider?.GetHashCode().ToString();
            lock (_languageModels)
            {
                if (string.IsNullOrEmpty(xml))
                    _languageModels.Remove(key);
                else
                    _languageModels[key] = xml;
            }
        }

        public event SimulationModeEventHandler AfterSimulationModeChanged;

        /// <summary>The stand-in compiler reports no single signatures; editors refresh on their own.</summary>
        public event SignatureChangedEventHandler SignatureChanged { add { } remove { } }
        public event SignatureChangedEventHandler SignatureInserted { add { } remove { } }
        public event SignatureChangedEventHandler SignatureDeleted { add { } remove { } }

        /// <summary>Raised by the stand-in build after it compiled an application.</summary>
        public event CompileEventHandler AfterCompile;

        internal void RaiseAfterCompile(Guid applicationGuid) => AfterCompile?.Invoke(this, new CompileEventArgs(applicationGuid));

        /// <summary>Raises AfterSimulationModeChanged (the stand-in has no simulation of its own).</summary>
        public void SetSimulationMode(Guid plcLogicObjectGuid, bool bSimulation) => AfterSimulationModeChanged?.Invoke(this, new SimulationModeArgs(plcLogicObjectGuid, bSimulation));

        public IExpression ParseAndTypifyExpression(Guid applicationGuid, string stExpression, int nSignatureId, out IEnumerable<IMessage> messages)
        {
            messages = new IMessage[0];
            StandInContext ctx = ContextOf(applicationGuid);
            StandInExpression expr = StandInExpression.Parse(stExpression);
            if (expr is IErrorExpression && StandInOnlineModel.ParseAndTypifyBinary(this, applicationGuid, stExpression, nSignatureId, out messages) is IExpression binary)
                return binary;
            if (expr is IErrorExpression)
            {
                messages = new IMessage[] { new StandInMessage(Severity.Error, "Cannot parse '" + stExpression + "'") };
                return null;
            }
            ctx?.Resolve(expr, ctx.GetSignatureById(nSignatureId) as StandInSignature);
            return expr;
        }

        public ICrossReferenceNode[] FindCrossReferences(IPreCompileContext pcc, string stSymbolPattern)
        {
            var ctx = pcc as StandInContext ?? ContextOf(Guid.Empty);
            if (ctx == null || string.IsNullOrEmpty(stSymbolPattern))
                return new ICrossReferenceNode[0];
            var regex = new Regex("^" + Regex.Escape(stSymbolPattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase);
            return StandInCrossReferences.Find(ctx, lex => lex.Id == StandInLexer.Identifier && regex.IsMatch(lex.Text)).ToArray();
        }

        public ICrossReferenceNode[] FindCrossReferencesForAddress(string stAddress)
        {
            var result = new List<ICrossReferenceNode>();
            foreach (StandInContext ctx in Contexts.Where(c => c.ApplicationGuid == Guid.Empty))
                result.AddRange(StandInCrossReferences.Find(ctx, lex => lex.Id == StandInLexer.Address && string.Equals(lex.Text, stAddress, StringComparison.OrdinalIgnoreCase)));
            return result.ToArray();
        }
    }
}
