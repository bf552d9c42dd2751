using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.CrossReferenceView
{
	/// <summary>
	/// Searches the cross references of a symbol, a pattern with * and ?, or an address (%...) and
	/// lists the places in the "Cross references" messages: symbol, POU, access, type, code snippet
	/// and location. Run from the window, it asks for the text and lists them in the cross
	/// reference view.
	/// </summary>
	[TypeGuid("{6B0E4D2A-3C81-4F5E-9A17-D2C4E8F0B135}")]
	public class FindCrossReferencesCommand : IStandardCommand
	{
		private static readonly string[] BATCH_COMMAND = new string[] { "crossreferences", "find" };
		private static readonly Guid GUID_BROWSECOMMANDCATEGORY = new Guid("{8DDBE3C7-5A1F-4C0B-A8B2-0F6B1D3E5C72}");
		private static readonly TimeSpan SEARCH_TIMEOUT = TimeSpan.FromMinutes(2);

		private readonly ManualResetEventSlim _finished = new ManualResetEventSlim();
		private CrossRefNode[] _result;
		private bool _bShowInView;

		public Guid Category
		{
			get { return GUID_BROWSECOMMANDCATEGORY; }
		}

		public string Name
		{
			get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "FindCrossReferencesCommandName"); }
		}

		public string Description
		{
			get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "FindCrossReferencesCommandDescription"); }
		}

		public string ToolTipText
		{
			get { return Name; }
		}

		public Icon SmallIcon
		{
			get { return null; }
		}

		public Icon LargeIcon
		{
			get { return SmallIcon; }
		}

		public bool Enabled
		{
			get { return APEnvironment.Engine.Projects.PrimaryProject != null; }
		}

		public string[] BatchCommand
		{
			get { return BATCH_COMMAND; }
		}

		/// <summary>
		/// Asks for the search text, offering the word at the cursor of the editor in front (or its
		/// selection). Returns null when the user cancels or leaves the text empty. The search that
		/// follows shows its places in the cross reference view.
		/// </summary>
		public string[] CreateBatchArguments()
		{
			using (var dialog = new FindCrossReferencesDialog(WordAtCursor()))
			{
				if (dialog.ShowDialog() != DialogResult.OK || dialog.SearchText.Length == 0)
					return null;
				_bShowInView = true;
				return new string[] { dialog.SearchText };
			}
		}

		private static string WordAtCursor()
		{
			IEditorView view = APEnvironment.Engine.Frame.EditorViewInFront;
			if (view == null || view.Editor == null)
				return string.Empty;
			long nPosition;
			int nLength;
			view.GetSelection(out nPosition, out nLength);
			IMetaObject mo = APEnvironment.ObjectMgr.GetObjectToRead(view.Editor.ProjectHandle, view.Editor.ObjectGuid);
			return (mo != null ? mo.Object.GetContentString(ref nPosition, ref nLength, true) : null) ?? string.Empty;
		}

		public void AddedToUI()
		{
		}

		public void RemovedFromUI()
		{
		}

		public bool IsVisible(bool bContextMenu)
		{
			return !bContextMenu;
		}

		public void ExecuteBatch(string[] arguments)
		{
			if (arguments == null)
				throw new ArgumentNullException("arguments");
			if (arguments.Length < 1)
				throw new BatchTooFewArgumentsException(BATCH_COMMAND, arguments.Length, 1);
			if (arguments.Length > 1)
				throw new BatchTooManyArgumentsException(BATCH_COMMAND, arguments.Length, 1);

			if (_bShowInView)
			{
				_bShowInView = false;
				var view = APEnvironment.Engine.Frame.GetViews().OfType<CrossRefView>().FirstOrDefault()
					?? (CrossRefView)APEnvironment.Engine.Frame.OpenView(CrossRefViewFactory.GUID, null);
				view.Search(arguments[0]);
				return;
			}

			var agent = new CrossReferenceSearchAgent();
			agent.Done += OnDone;
			agent.Cancelled += OnCancelled;
			_finished.Reset();
			agent.Search(arguments[0]);
			if (!_finished.Wait(SEARCH_TIMEOUT))
				agent.CancelSearch();
			WriteMessages(arguments[0], _result);
		}

		private void OnDone(CrossRefNode[] rootNodes)
		{
			_result = rootNodes;
			_finished.Set();
		}

		private void OnCancelled()
		{
			_result = null;
			_finished.Set();
		}

		/// <summary>
		/// One message per place: the rows and the places below them.
		/// </summary>
		internal static void WriteMessages(string stSearch, CrossRefNode[] rootNodes)
		{
			CrossRefMessageCategory category = CrossRefMessageCategory.Instance;
			APEnvironment.MessageStorage.ClearMessages(category);
			if (rootNodes == null)
			{
				APEnvironment.MessageStorage.AddMessage(category, new CrossRefMessage(APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "SearchCancelled")));
				return;
			}
			var places = new List<CrossRefNode>();
			foreach (CrossRefNode root in rootNodes)
			{
				places.Add(root);
				for (int i = 0; i < root.ChildCount; i++)
					places.Add((CrossRefNode)root.GetChild(i));
			}
			foreach (CrossRefNode place in places)
				APEnvironment.MessageStorage.AddMessage(category, new CrossRefMessage(FormatPlace(place)));
			APEnvironment.MessageStorage.AddMessage(category, new CrossRefMessage(string.Format(
				APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ReferencesFound"), places.Count, stSearch)));
		}

		internal static string FormatPlace(CrossRefNode node)
		{
			Common.COLUMN_INDEXES[] columns = { Common.COLUMN_INDEXES.NAME, Common.COLUMN_INDEXES.POU, Common.COLUMN_INDEXES.ACCESS,
				Common.COLUMN_INDEXES.TYPE, Common.COLUMN_INDEXES.ADDRESS, Common.COLUMN_INDEXES.CONTEXT, Common.COLUMN_INDEXES.LOCATION };
			return string.Join(" | ", columns.Select(c => node.GetStringValue((int)c, false)));
		}
	}
}
