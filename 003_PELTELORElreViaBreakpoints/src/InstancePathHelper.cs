using System;
using System.Diagnostics;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Online;
using PELTELOR.ElreVia.LanguageModelUtilities;
using PELTELOR.ElreVia.ProjectInfoObject;

namespace PELTELOR.ElreVia.Breakpoints
{
	/// <summary>
	/// Static helper for handling instance path as used in stack view
	/// and the _INSTANCEPATH() operator of _ONLINE library.
	/// </summary>
	internal static partial class InstancePathHelper
	{
		/// <summary>
		/// Remove the Resource from A.B.C.D.xyz to get expression that can be
		/// searched in type
		/// </summary>
		/// <param name="instancePath">toke the last part away</param>
		/// <returns>string for expression search</returns>
		internal static string StripResourceFromInstancePathString(string instancePath)
		{
			if (!string.IsNullOrWhiteSpace(instancePath))
			{
				IScanner pScan = APEnvironment.LanguageModelMgr.CreateScanner(instancePath, false, false, false, false);
				pScan.AllowMultipleUnderlines = true;

				IToken pIdent1, pIdent2 = null;
				// If the first four tokens are not "identifier . identifier .", the scanner is
				// reset to the first token. For example, "A.B.C" keeps "C" after the second dot,
				// while a path that does not fit that prefix is cut after its first token.
				if (pScan.GetNext(out pIdent1) != TokenType.Identifier ||
					pScan.GetNext(out pIdent2) != TokenType.Dot ||
					pScan.GetNext(out pIdent2) != TokenType.Identifier ||
					pScan.GetNext(out pIdent2) != TokenType.Dot)
					pScan.SetPosition(pIdent1);

				// If the first token is not an identifier, pIdent2 is still null here, so the cut
				// falls back to the end of the first token.
				if (pIdent2 == null)
					pIdent2 = pIdent1;

				return instancePath.Substring(pIdent2.PositionOffset + pIdent2.Length);
			}

			// Returns null for a null, empty or whitespace-only path.
			return null;
		}

		/// <summary>
		/// Get the display name of the project.
		/// </summary>
		/// <param name="nProjectHandle">Handle of project.</param>
		/// <returns>Name of project.</returns>
		internal static string GetDisplayName(int nProjectHandle)
		{
			IMetaObject pMetaObject = APEnvironment.ObjectMgr.GetObjectToRead(nProjectHandle, GUID_PROJECTINFOOBJECT);
			// This assert only runs in debug builds. In release builds a missing project info
			// object makes the next line throw.
			System.Diagnostics.Debug.Assert(pMetaObject != null);
			IProjectInfoObject pProjectInfo = pMetaObject.Object as IProjectInfoObject;
			if (pProjectInfo == null)
				return string.Empty;
			string strTitle = pProjectInfo.GetValue("Title") as string;
			IVersion pVersion = pProjectInfo.GetValue("Version") as IVersion;
			string strCompany = pProjectInfo.GetValue("Company") as string;
			// Gives "Title, Version (Company)". Any value that is missing shows as empty text.
			return string.Format("{0}, {1} ({2})", strTitle, pVersion, strCompany);
		}

		/// <summary>
		/// Is the library path <paramref name="libraryPath"/> pointing to the project with id <paramref name="projectId"/>?
		/// </summary>
		/// <param name="libraryPath">Path of the library reference configured in LocalLibraryManager.</param>
		/// <param name="projectId">Project id for the run-time.</param>
		/// <returns>true, if path and id describe an identical library reference.</returns>
		internal static bool IsLibraryPathMatch(string libraryPath, string projectId)
		{
			bool libPathEmpty = string.IsNullOrEmpty(libraryPath);
			bool projectIdEmpty = string.IsNullOrEmpty(projectId);

			// Two empty values count as a match. An empty value on only one side never matches.
			if (libPathEmpty)
			{
				return projectIdEmpty;
			}
			if (projectIdEmpty)
			{
				return false;
			}
			return string.Equals(libraryPath, projectId, StringComparison.OrdinalIgnoreCase);
		}

		internal static string ExtractValidInstancePath(Guid appGuid, string instancePath)
		{
			// Any failure while resolving the path yields an empty string instead of an exception.
			try
			{
				var expr = StripResourceFromInstancePath(instancePath);
				if (expr != null)
				{
					var appName = Common.GetApplicationName(appGuid);
					IExpressionTypifier2 exprTypifier = APEnvironment.LanguageModelMgr.CreateTypifier(appGuid, -1, false, false) as IExpressionTypifier6;
					exprTypifier.TypifyExpression(expr);
					ICompileContext comcon = LMHelper.GetCompileContext(appGuid);
					IScope5 global = comcon.CreateGlobalIScope() as IScope5;
					IExpression5 exp = expr as IExpression5;

					// walk the instance path backwards checking for valid variables
					ISignature sig = null;
					bool functionFound = false;
					// Strips accessors from the right until a variable is found whose type is a
					// function, or until the expression can no longer be reduced.
					while (true)
					{
						IVariable var = (exp != null) ? exp.GetVariable(global) : null;
						if (var != null)
						{
							sig = TryGetSignatureForType(comcon, exp.Type);
							if (sig != null && sig.POUType == Operator.Function)
							{
								// Static or constant variables inside a function do not get a
								// usable instance path.
								if (var.HasFlag(VarFlag.StaticVar | VarFlag.ConstVar))
								{
									sig = null;	// not allowed for static variables in functions
								}
								functionFound = true;
								break;
							}
						}
						if (exp is ICompoAccessExpression)
						{
							exp = (exp as ICompoAccessExpression).Left as IExpression5;
						}
						else if (exp is IPoolScopeExpression)
						{
							exp = (exp as IPoolScopeExpression).Base as IExpression5;
						}
						else if (exp is IDeRefAccessExpression)
						{
							exp = (exp as IDeRefAccessExpression).Base as IExpression5;
						}
						else if (exp is IIndexAccessExpression)
						{
							exp = (exp as IIndexAccessExpression).Var as IExpression5;
						}
						else
						{
							break;
						}
					}

					if (!functionFound && exp is IVariableExpression)
					{
						// it is a program. We can't assume, programs can be instantiated multiple times.
						// and we are currently not able to differentiate
						sig = null;
					}
					// The result is the application name followed by the reduced expression. An
					// empty string means no instance path could be built.
					if (sig != null && exp != null)
					{
						return (appName + "." + exp);
					}
				}
			}
			catch { }
			return string.Empty;
		}

		private static ISignature TryGetSignatureForType(ICompileContext comcon, IType type)
		{
			// Only user-defined types have a signature. Any other type gives null.
			if (type is IUserdefType)
				return comcon.GetSignatureById(((IUserdefType)type).SignatureId);
			return null;
		}


		#region New Methods with 3.5.14.30

		static readonly Guid GUID_PROJECTINFOOBJECT = new Guid("{11C0FC3A-9BCF-4dd8-AC38-EFB93363E521}");

		#endregion
	}
}
