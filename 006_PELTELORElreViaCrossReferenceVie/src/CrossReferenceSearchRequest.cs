using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PELTELOR.ElreVia.LanguageModelUtilities;

namespace PELTELOR.ElreVia.CrossReferenceView
{
	/// <summary>
	/// One search, run in the background: the search function's nodes are grouped by symbol into
	/// result rows (the declaration, or else the first place, with the other places below it). A
	/// cancelled or failed search reports no rows (null).
	/// </summary>
	internal class CrossReferenceSearchRequest
	{
		private readonly SearchFunction _searchFunction;
		private readonly Action<CrossReferenceSearchRequest, CrossRefNode[]> _onDone;
		private readonly Action<CrossReferenceSearchRequest, int> _onAdd;
		private readonly Action<CrossReferenceSearchRequest> _onIncrement;
		private volatile bool _cancelled;

		public CrossReferenceSearchRequest(string stCaption, SearchFunction searchFunction,
			Action<CrossReferenceSearchRequest, CrossRefNode[]> onDone,
			Action<CrossReferenceSearchRequest, int> onAdd,
			Action<CrossReferenceSearchRequest> onIncrement)
		{
			Caption = stCaption;
			_searchFunction = searchFunction;
			_onDone = onDone;
			_onAdd = onAdd;
			_onIncrement = onIncrement;
			Task = Task.Run(new Action(Run));
			_constructed = true;
		}

		/// <summary>
		/// The agent keeps the request it created once the constructor returns; the result waits
		/// for that, so that a quick search is not taken for one the agent has replaced.
		/// </summary>
		private volatile bool _constructed;

		public string Caption { get; }

		public bool IsCancelled
		{
			get { return _cancelled; }
		}

		internal Task Task { get; }

		public void Cancel()
		{
			_cancelled = true;
		}

		/// <summary>
		/// Ends the search at this point if it was cancelled.
		/// </summary>
		internal void ThrowIfCancelled()
		{
			if (_cancelled)
				throw new OperationCanceledException();
		}

		internal void ReportAdd(int nCount)
		{
			_onAdd?.Invoke(this, nCount);
		}

		internal void ReportIncrement()
		{
			_onIncrement?.Invoke(this);
		}

		private void Run()
		{
			CrossRefNode[] rootNodes = null;
			try
			{
				ICrossReferenceNode[] nodes = _searchFunction(this);
				ThrowIfCancelled();
				rootNodes = BuildRootNodes(nodes ?? new ICrossReferenceNode[0]);
				ThrowIfCancelled();
			}
			catch (OperationCanceledException)
			{
				rootNodes = null;
			}
			catch (Exception ex)
			{
				Trace.TraceError("Cross reference search failed: " + ex);
				rootNodes = null;
			}
			SpinWait.SpinUntil(() => _constructed);
			_onDone?.Invoke(this, rootNodes);
		}

		private CrossRefNode[] BuildRootNodes(IEnumerable<ICrossReferenceNode> nodes)
		{
			var roots = new List<CrossRefNode>();
			foreach (var group in nodes.GroupBy(n => n.NameText ?? string.Empty, StringComparer.OrdinalIgnoreCase))
			{
				ThrowIfCancelled();
				ICrossReferenceNode first = group.FirstOrDefault(n => n.AccessInfo != null && n.AccessInfo.Access == Core.LanguageModel.AccessFlag.Declaration) ?? group.First();
				var root = new CrossRefNode(first);
				foreach (ICrossReferenceNode node in group.Where(n => n != first))
					root.AddChildNode(new CrossRefNode(node));
				roots.Add(root);
			}
			return roots.ToArray();
		}
	}
}
