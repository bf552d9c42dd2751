/*
 * A dockable view whose control is a read-only tree table. Search hands the text to the search
 * agent. The agent's Done event brings new root rows, and Cancelled brings an empty table. Either
 * way ShowNodes replaces the whole model, so no rows from an earlier search remain.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.CrossReferenceView
{
	/// <summary>
	/// The cross reference view: the places of its last search, a row per symbol with its places
	/// below it. The search runs in the background; the rows are shown when it is done.
	/// </summary>
	public class CrossRefView : IView
	{
		private readonly TreeTableView _treeTableView = new TreeTableView { Dock = DockStyle.Fill, ReadOnly = true };
		private readonly CrossReferenceSearchAgent _agent = new CrossReferenceSearchAgent();

		public CrossRefView()
		{
			_agent.Done += OnDone;
			_agent.Cancelled += OnCancelled;
			// Shows the columns, with no rows, before any search has run.
			ShowNodes(new CrossRefNode[0]);
		}

		public void Search(string stSearch)
		{
			_agent.Search(stSearch);
		}

		private void OnDone(CrossRefNode[] rootNodes)
		{
			ShowNodes(rootNodes);
		}

		private void OnCancelled()
		{
			// A cancelled search clears the table, not keeping the previous results.
			ShowNodes(new CrossRefNode[0]);
		}

		/// <summary>
		/// A fresh model each time, with one renderer shared by all columns, taken from
		/// Common.Columns in its order. ExpandAll opens every symbol row so its places show below
		/// it.
		/// </summary>
		private void ShowNodes(CrossRefNode[] rootNodes)
		{
			var model = new TreeTableModel();
			var renderer = new HighlightningTreeTableViewRenderer();
			foreach (string stColumn in Common.Columns)
				model.AddColumn(stColumn, HorizontalAlignment.Left, renderer, null, true);
			foreach (CrossRefNode root in rootNodes)
				model.AddRootNode(root);
			_treeTableView.Model = model;
			_treeTableView.ExpandAll();
		}

		public Control Control
		{
			get { return _treeTableView; }
		}

		/// <summary>
		/// No extra panes, no icons and no standard commands are offered.
		/// </summary>
		public Control[] Panes
		{
			get { return new Control[0]; }
		}

		public string Caption
		{
			get { return Strings.CrossReferences; }
		}

		public string Description
		{
			get { return Caption; }
		}

		public Icon SmallIcon
		{
			get { return null; }
		}

		public Icon LargeIcon
		{
			get { return SmallIcon; }
		}

		public DockingPosition DefaultDockingPosition
		{
			get { return DockingPosition.Bottom; }
		}

		public DockingPosition PossibleDockingPositions
		{
			get { return DockingPosition.AllDocking; }
		}

		public bool CanExecuteStandardCommand(Guid commandGuid)
		{
			return false;
		}

		public void ExecuteStandardCommand(Guid commandGuid)
		{
		}
	}
}
