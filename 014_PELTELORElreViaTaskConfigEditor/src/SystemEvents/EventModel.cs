using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.TaskConfig;

namespace PELTELOR.ElreVia.TaskConfigEditor.SystemEvents
{
	/// <summary>
	/// The rows of the system events table, one EventNode per configured event, in the order of
	/// the task configuration's list.
	/// </summary>
	internal sealed class EventModel : ITreeTableModel
	{
		internal const int COLUMN_NAME = 0;
		internal const int COLUMN_DESCRIPTION = 1;
		internal const int COLUMN_PARAMETER = 2;
		internal const int COLUMN_LIBRARY = 3;
		internal const int COLUMN_FUNCTION = 4;
		internal const int COLUMN_ACTIVE = 5;

		private static readonly string[] s_columns = { "ColumnEvent", "ColumnDescription", "ColumnParameter", "ColumnLibrary", "ColumnFunction", "ColumnActive" };

		private readonly List<EventNode> _nodes = new List<EventNode>();
		private readonly Sentinel _sentinel;
		private Guid _guidMonitoredApplication = Guid.Empty;

		internal EventModel()
		{
			_sentinel = new Sentinel(this);
		}

		/// <summary>Raised when rows or their values changed; the node is null when all may have.</summary>
		internal event EventHandler<TreeTableModelEventArgs> Changed;

		ITreeTableNode ITreeTableModel.Sentinel { get { return _sentinel; } }

		public int ColumnCount { get { return s_columns.Length; } }

		public string GetColumnName(int nColumnIndex)
		{
			return Helper.I18N(s_columns[nColumnIndex]);
		}

		internal int Count { get { return _nodes.Count; } }

		internal bool Monitoring { get { return _guidMonitoredApplication != Guid.Empty; } }

		internal int IndexOf(EventNode node)
		{
			return _nodes.IndexOf(node);
		}

		/// <summary>The events of the rows, in row order.</summary>
		internal List<ISysEvent> GetEventList()
		{
			return _nodes.Select(n => n.SystemEvent).ToList();
		}

		internal void AddNode(EventNode node)
		{
			_nodes.Add(node);
			RaiseChanged();
		}

		internal void InsertNode(int iIndex, EventNode node)
		{
			_nodes.Insert(Math.Max(0, Math.Min(iIndex, _nodes.Count)), node);
		}

		internal void RemoveNode(int iIndex)
		{
			if (iIndex >= 0 && iIndex < _nodes.Count)
				_nodes.RemoveAt(iIndex);
			RaiseChanged();
		}

		internal EventNode GetNode(int iIndex)
		{
			return iIndex >= 0 && iIndex < _nodes.Count ? _nodes[iIndex] : null;
		}

		/// <summary>The node of the event whose list position (ISysEvent.Position) is given.</summary>
		internal EventNode GetNodeByPosition(short sPosition)
		{
			return _nodes.FirstOrDefault(n => n.SystemEvent.Position == sPosition) ?? GetNode(sPosition);
		}

		/// <summary>The node of the same event (same ids) as the template, or null.</summary>
		internal EventNode FindEventNode(ISysEvent systemEventTemplate)
		{
			return _nodes.FirstOrDefault(n => n.SystemEvent.IsEqualEvent(systemEventTemplate));
		}

		/// <summary>Numbers the events by their rows.</summary>
		internal void SetNewPositions()
		{
			for (int i = 0; i < _nodes.Count; i++)
				_nodes[i].SystemEvent.Position = (short)i;
		}

		internal void Clear()
		{
			_nodes.Clear();
			RaiseChanged();
		}

		internal void RaiseChanged()
		{
			RaiseChanged(new TreeTableModelEventArgs(null, -1, null));
		}

		internal void RaiseChanged(TreeTableModelEventArgs args)
		{
			EventHandler<TreeTableModelEventArgs> changed = Changed;
			if (changed != null)
				changed(this, args);
		}

		/// <summary>Orders the rows by the texts of a column.</summary>
		internal void SortByColumn(int iWhichColumn)
		{
			List<EventNode> sorted = _nodes.OrderBy(n => Convert.ToString(n.GetValue(iWhichColumn)), StringComparer.OrdinalIgnoreCase).ToList();
			_nodes.Clear();
			_nodes.AddRange(sorted);
			SetNewPositions();
			RaiseChanged();
		}

		internal void StartMonitoring(Guid guidApplication)
		{
			_guidMonitoredApplication = guidApplication;
		}

		internal void StopMonitoring()
		{
			_guidMonitoredApplication = Guid.Empty;
		}

		/// <summary>The monitored values start again (the call counters of the device after a reset).</summary>
		internal void OnlineReset()
		{
			RaiseChanged();
		}

		/// <summary>The stand-in view has no column widths to keep.</summary>
		internal void UpdateColumnWidths(bool bLoad)
		{
		}

		internal void DeleteColumnWidths()
		{
		}

		/// <summary>A handler function may have come or gone: the rows are shown again.</summary>
		internal void OnSignatureChanged(SignatureChangedEventArgs e)
		{
			RaiseChanged();
		}

		private sealed class Sentinel : ITreeTableNode
		{
			private readonly EventModel _model;

			internal Sentinel(EventModel model)
			{
				_model = model;
			}

			public bool HasChildren { get { return _model._nodes.Count > 0; } }
			public int ChildCount { get { return _model._nodes.Count; } }
			public ITreeTableNode Parent { get { return null; } }
			public ITreeTableNode GetChild(int nIndex) { return _model._nodes[nIndex]; }
			public int GetIndex(ITreeTableNode node) { return _model._nodes.IndexOf(node as EventNode); }
			public object GetValue(int nColumnIndex) { return null; }
			public bool IsEditable(int nColumnIndex) { return false; }
			public void SetValue(int nColumnIndex, object value) { }

			public void SwapChildren(int nIndex1, int nIndex2)
			{
				EventNode node = _model._nodes[nIndex1];
				_model._nodes[nIndex1] = _model._nodes[nIndex2];
				_model._nodes[nIndex2] = node;
			}
		}
	}
}
