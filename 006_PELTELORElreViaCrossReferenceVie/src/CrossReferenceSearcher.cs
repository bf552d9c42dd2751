/*
 * Turns a search text into cross reference nodes. Each Find method follows the same steps. It
 * reports the number of units with ReportAdd, and checks for cancellation before each unit. Then
 * it queries the cross reference service and reports each finished unit with ReportIncrement.
 * Places found more than once are merged by Distinct.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.LanguageModelUtilities;

namespace PELTELOR.ElreVia.CrossReferenceView
{
	/// <summary>
	/// The searches of the cross reference view: given symbols, a direct address, a pattern with
	/// wildcards or a plain symbol, each over the precompile contexts of the project.
	/// </summary>
	internal static class CrossReferenceSearcher
	{
		/// <summary>
		/// A qualified name ("POU.variable") that names exactly one declared variable; else null.
		/// </summary>
		internal static SearchEntry TryGetSingleMatchingEntry(string stSearchString)
		{
			// Blank texts, addresses (leading '%') and wildcard patterns ('*' or '?') are never
			// single entries.
			if (string.IsNullOrWhiteSpace(stSearchString) || stSearchString.StartsWith("%") || stSearchString.IndexOfAny(new[] { '*', '?' }) >= 0)
				return null;
			// Splits at the last dot: "Main.x" gives scope "Main" and name "x", and "A.B.c" gives
			// scope "A.B". ".x" and "Main." are rejected.
			int nDot = stSearchString.LastIndexOf('.');
			if (nDot <= 0 || nDot == stSearchString.Length - 1)
				return null;
			string stScope = stSearchString.Substring(0, nDot);
			string stName = stSearchString.Substring(nDot + 1);
			var matches = new List<SearchEntry>();
			foreach (IPreCompileContext pcc in Common.GetPrecompileContexts())
			{
				var ctx = pcc as ICompileContextCommon;
				if (ctx == null)
					continue;
				foreach (ISignature sign in ctx.AllSignatures)
				{
					// The scope is compared case-insensitively. A non-null indexer result means
					// the signature declares that name, and the entry uses the declared spellings.
					if (string.Equals(sign.OrgName, stScope, StringComparison.OrdinalIgnoreCase) && sign[stName] != null)
						matches.Add(new SearchEntry(pcc, sign.OrgName + "." + sign[stName].OrgName));
				}
			}
			// A POU found in two contexts counts twice and so gives null, as does no match.
			return matches.Count == 1 ? matches[0] : null;
		}

		internal static ICrossReferenceNode[] FindCrossReferences(IEnumerable<SearchEntry> entries, CrossReferenceSearchRequest request)
		{
			List<SearchEntry> list = entries.ToList();
			// One unit per entry.
			request.ReportAdd(list.Count);
			var result = new List<ICrossReferenceNode>();
			foreach (SearchEntry entry in list)
			{
				request.ThrowIfCancelled();
				IEnumerable<ICrossReferenceNode> nodes = APEnvironment.CrossReferenceService.FindCrossReferences(entry.Context, entry.Name);
				// An entry with a scope keeps only the nodes whose name is its qualified name.
				if (entry.Scope != null)
					nodes = nodes.Where(n => string.Equals(n.NameText, entry.QualifiedName, StringComparison.OrdinalIgnoreCase));
				result.AddRange(nodes);
				request.ReportIncrement();
			}
			return Distinct(result);
		}

		internal static ICrossReferenceNode[] FindCrossReferencesForAddress(string stAddress, CrossReferenceSearchRequest request)
		{
			request.ReportAdd(1);
			request.ThrowIfCancelled();
			// A single unit, searched with the address trimmed and without any context.
			ICrossReferenceNode[] nodes = APEnvironment.CrossReferenceService.FindCrossReferencesForAddress(stAddress.Trim());
			request.ReportIncrement();
			return Distinct(nodes);
		}

		internal static ICrossReferenceNode[] FindCrossReferencesWithWildcards(string stPattern, IEnumerable<IPreCompileContext> contexts, CrossReferenceSearchRequest request)
		{
			return FindInContexts(stPattern.Trim(), contexts, request);
		}

		internal static ICrossReferenceNode[] FindCrossReferencesForSymbol(string stSymbol, IEnumerable<IPreCompileContext> contexts, CrossReferenceSearchRequest request)
		{
			return FindInContexts(stSymbol.Trim(), contexts, request);
		}

		private static ICrossReferenceNode[] FindInContexts(string stPattern, IEnumerable<IPreCompileContext> contexts, CrossReferenceSearchRequest request)
		{
			List<IPreCompileContext> list = contexts.ToList();
			// One unit per context, so progress can reach the count given here.
			request.ReportAdd(list.Count);
			var result = new List<ICrossReferenceNode>();
			foreach (IPreCompileContext pcc in list)
			{
				request.ThrowIfCancelled();
				result.AddRange(APEnvironment.CrossReferenceService.FindCrossReferences(pcc, stPattern));
				request.ReportIncrement();
			}
			return Distinct(result);
		}

		/// <summary>
		/// A place found through several contexts is listed once.
		/// </summary>
		private static ICrossReferenceNode[] Distinct(IEnumerable<ICrossReferenceNode> nodes)
		{
			// The key is project, object, position and offset. GroupBy keeps groups in the order
			// of their first node, and the first node of each group is kept.
			return nodes.GroupBy(n => new { n.ProjectHandle, n.ObjectGuid, n.Position, n.PositionOffset }).Select(g => g.First()).ToArray();
		}
	}
}
