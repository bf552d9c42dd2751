using System;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Breakpoints
{
    /// <summary>Language model look-ups of the breakpoint commands.</summary>
    internal static class LMHelper
    {
        /// <summary>The compile context of the application, or null.</summary>
        internal static ICompileContext GetCompileContext(Guid applicationGuid)
        {
            return applicationGuid == Guid.Empty ? null : APEnvironment.LanguageModelMgr.GetCompileContext(applicationGuid);
        }

        /// <summary>The compiled POU of the object the editor view shows, or null.</summary>
        internal static ICompiledPOU FindCompiledPOU(ICompileContext compileContext, IEditorView view)
        {
            if (compileContext == null || view?.Editor == null)
                return null;
            return compileContext.GetCompiledPOU(view.Editor.ObjectGuid);
        }
    }
}
