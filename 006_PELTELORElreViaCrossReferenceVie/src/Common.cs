using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.ApplicationObject;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.CrossReferenceView
{
	internal static class Common
	{
		/// <summary>
		/// The column order of a cross reference row.
		/// </summary>
		internal enum COLUMN_INDEXES
		{
			NAME = 0,
			POU = 1,
			VARIABLE = 2,
			ACCESS = 3,
			CONTEXT = 4,
			TYPE = 5,
			ADDRESS = 6,
			LOCATION = 7,
			OBJECT = 8,
			COMMENT = 9,
		}

		internal static readonly string[] Columns = { "Symbol", "POU", "Variable", "Access", "Context", "Type", "Address", "Location", "Object", "Comment" };

		/// <summary>
		/// Runs the action on the thread of the main window, waiting for it; without a window, at once.
		/// </summary>
		internal static void InvokeInPrimaryThreadSync(Action action)
		{
			((IEngine8)APEnvironment.Engine).InvokeInPrimaryThread(action, null);
		}

		/// <summary>
		/// The precompile contexts of the applications of the primary project; the project's own
		/// context when it has no application.
		/// </summary>
		internal static IEnumerable<IPreCompileContext> GetPrecompileContexts()
		{
			var contexts = new List<IPreCompileContext>();
			IProject project = APEnvironment.Engine.Projects.PrimaryProject;
			if (project == null)
				return contexts;
			foreach (Guid guid in APEnvironment.ObjectMgr.GetAllObjects(project.Handle))
			{
				var stub = APEnvironment.ObjectMgr.GetMetaObjectStub(project.Handle, guid);
				if (typeof(IApplicationObject).IsAssignableFrom(stub.ObjectType))
				{
					IPreCompileContext pcc = APEnvironment.LanguageModelMgr.GetPrecompileContext(guid);
					if (pcc != null)
						contexts.Add(pcc);
				}
			}
			if (contexts.Count == 0)
			{
				IPreCompileContext pcc = APEnvironment.LanguageModelMgr.GetPrecompileContext(Guid.Empty);
				if (pcc != null)
					contexts.Add(pcc);
			}
			return contexts;
		}

		/// <summary>
		/// The entries that a single matching entry stands for (none without one).
		/// </summary>
		internal static IEnumerable<SearchEntry> GetSearchEntriesToSearch(SearchEntry match)
		{
			return match == null ? Enumerable.Empty<SearchEntry>() : new[] { match };
		}
	}
}
