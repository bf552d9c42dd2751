/*
 * Wraps a cross reference result as one row of a tree table, holding one value per entry of
 * Common.Columns. Setting Node computes every column value once through _GetValue and caches it.
 * GetValue, MatchesFilter and Print then read that cache, while GetStringValue recomputes only the
 * POU column. Rows form a tree through AddChildNode, which also sets the child's parent. Computing
 * the context column also keeps a formatted code snippet, which the highlighting renderer reads
 * when it draws that cell.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text.RegularExpressions;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.LanguageModelUtilities;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.ApplicationObject;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;



namespace PELTELOR.ElreVia.CrossReferenceView
{
	/// <summary>
	/// A cross reference node with textual cross references.
	/// </summary>
	internal class CrossRefNode : ITreeTableNode
	{
		/// <summary>
		/// Print wraps the comment text in this pattern, so "note" is shown as "(*note*)".
		/// </summary>
		private static readonly string COMMENT_FORMAT = "(*{0}*)";

		private CrossRefNode _parent;
		private ICrossReferenceNode _node;
		private LList<CrossRefNode> _children = new LList<CrossRefNode>();
		/// <summary>
		/// Holds one slot per column, filled by CacheColumnValues. All slots stay null until Node
		/// is set.
		/// </summary>
		private object[] _columns = new object[ Common.Columns.Count() ];
		/// <summary>
		/// Set as a side effect of computing the CONTEXT column, and null until that happens.
		/// </summary>
		private FormattedString _contextOfOccurrence;

		public CrossRefNode()
		{
		}

		public CrossRefNode( ICrossReferenceNode node )
		{
			Node = node;
		}

		/// <summary>
		/// Copies only the wrapped node and the cached column values. Children, parent and the
		/// context snippet are not carried over, so the copy starts as a detached leaf.
		/// </summary>
		public CrossRefNode( CrossRefNode node )
		{
			_node = node._node;
			Array.Copy(node._columns, _columns, _columns.Length );
		}

		internal FormattedString ContextOfOccurrence { get { return _contextOfOccurrence; } }

		/// <summary>
		/// Maps a column to its flag in ECrossRefTextualFilter. LOCATION, COMMENT and unlisted
		/// columns map to None.
		/// </summary>
		internal static ECrossRefTextualFilter GetCrossRefTextualFilter(Common.COLUMN_INDEXES eColumnIndex)
		{
			switch (eColumnIndex)
			{
				case Common.COLUMN_INDEXES.NAME: return ECrossRefTextualFilter.Symbol;
				case Common.COLUMN_INDEXES.POU: return ECrossRefTextualFilter.POU;
				case Common.COLUMN_INDEXES.VARIABLE: return ECrossRefTextualFilter.Variable;
				case Common.COLUMN_INDEXES.ACCESS: return ECrossRefTextualFilter.Access;
				case Common.COLUMN_INDEXES.TYPE: return ECrossRefTextualFilter.Type;
				case Common.COLUMN_INDEXES.ADDRESS: return ECrossRefTextualFilter.Address;
				case Common.COLUMN_INDEXES.OBJECT: return ECrossRefTextualFilter.Object;
				case Common.COLUMN_INDEXES.CONTEXT: return ECrossRefTextualFilter.Context;
				default:
					return ECrossRefTextualFilter.None;
			}
		}

		/// <returns> false if the node does not match the filter, true otherwise</returns>
		internal bool MatchesFilter(string stTextualFilter, ECrossRefTextualFilter eFilterToApply)
		{
			// An empty or null filter accepts every node.
			if (string.IsNullOrEmpty(stTextualFilter))
			{
				return true;
			}

			bool isMatch = false;

			// Walks the columns in enum order from NAME up to COMMENT. It stops at the first
			// column whose flag is in eFilterToApply and whose cached text contains the filter,
			// ignoring case. For example, with Symbol | Type and the filter "mot", a NAME of
			// "Motor1" matches at once and TYPE is never checked.
			var colIndex = Common.COLUMN_INDEXES.NAME;

			while (!isMatch && colIndex <= Common.COLUMN_INDEXES.COMMENT)
			{
				var filter = GetCrossRefTextualFilter(colIndex);

				// do we need to check this column for a match?
				if ((filter & eFilterToApply) != 0)
				{
					var value = GetValue((int) colIndex);
					if (null != value)
					{
						var textualCrossReference = value.ToString();
						isMatch = 0 <= textualCrossReference.IndexOf(stTextualFilter, StringComparison.InvariantCultureIgnoreCase);
					}
				}
				if (!isMatch)
				{
					// if there was no match in this column, try the next with a textual cross reference
					colIndex++;
				}
			}
			
			return isMatch;
		}

		/// <summary>
		/// Evaluates every column once. This must run again whenever the wrapped node changes,
		/// which the Node setter does.
		/// </summary>
		internal void CacheColumnValues()
		{
			for (int i = 0, n = Common.Columns.Count(); i < n; ++i )
			{
				_columns[i] = _GetValue(i);
			}
		}

		public void AddChildNode(CrossRefNode child)
		{
			_children.Add(child);
			// Setting the back reference here keeps Parent consistent with the children list.
			child._parent = this;
		}

		#region PROPERTY IMPLEMENTATIONS

		/// <summary>
		/// Gets the node
		/// </summary>
		internal ICrossReferenceNode Node
		{
			get { return _node; }
			set
			{				
				// Assigning a node immediately recomputes every cached column, which queries the
				// language model and the object manager.
				_node = value;
				CacheColumnValues();
			}
		}
		#endregion

		#region ITreeTableNode member

		public int ChildCount
		{
			get { return _children.Count(); }
		}

		public ITreeTableNode GetChild(int nIndex)
		{
			if (nIndex < 0 || nIndex > _children.Count)
			{
				return null;
			}

			return _children.ElementAt(nIndex);
		}

		public int GetIndex(ITreeTableNode node)
		{
			CrossRefNode child = node as CrossRefNode;

			if (child == null)
			{
				return -1;
			}

			return _children.IndexOf(child);
		}


		private String GetPOUText()
		{
			String stPOUText;

			// For objects in the project, walks up the parent chain starting at the node's own
			// object and collects names until an application object is reached. The names are then
			// reversed, so a program "Prog" inside folder "Lib" under an application gives
			// "Lib.Prog".
			if (Node.MetaObject != null)
			{
				LList<String> names = new LList<string>();
				Guid objectGuid = Node.MetaObject.ObjectGuid;

				while (objectGuid != Guid.Empty)
				{
					IMetaObjectStub stub = null;

					if (APEnvironment.ObjectMgr.ExistsObject(Node.ProjectHandle, objectGuid))
					{
						stub = APEnvironment.ObjectMgr.GetMetaObjectStub(Node.ProjectHandle, objectGuid);

						if (typeof(IApplicationObject).IsAssignableFrom(stub.ObjectType))
						{
							break;
						}

						names.Add(stub.Name);
					}

					// A guid that no longer exists leaves stub null, and the walk stops there.
					if (stub == null)
					{
						break;
					}
					objectGuid = stub.ParentObjectGuid;
				}

				names.Reverse();

				return String.Join(".", names);
			}
			else
			{
				// Without a meta object, the text comes from the signature. When the signature has
				// a precompile parent, the parent's name is prefixed, for example
				// "FB_Motor.Start".
				ISignature signature = Node.Signature;

				if (signature == null)
				{
					return String.Empty;
				}

				stPOUText = signature.OrgName;

				var s6 = signature as ISignature6;
				if (null != s6 && s6.PrecompileParentId != -1)
				{
					var parentSignature = ((ILanguageModelManager22)APEnvironment.LanguageModelMgr).GetSignatureForPrecompileID(s6.PrecompileParentId);
					if (null != parentSignature)
					{
						stPOUText = string.Format("{0}.{1}", parentSignature.OrgName, signature.OrgName);
					}
				}
			}

			return stPOUText;
		}

		private String GetObjectName()
		{
			// Nodes without a meta object show an empty object column.
			if (Node.MetaObject != null)
			{
				return APEnvironment.ObjectMgr.GetFullName(Node.ProjectHandle, Node.ObjectGuid);
			}

			return String.Empty;
		}

		private static string StripWhiteSpaces(string input)
		{
			// Trims the text, then collapses each run of whitespace, line breaks included, to one
			// space so a comment fits on one row.
			return Regex.Replace(input.Trim(), @"\s+", " ", RegexOptions.Compiled);
		}

		/// <summary>
		/// Specifies how the cross reference node will be rendered within the cross reference.
		/// </summary>
		/// <param name="nColumnIndex">column index</param>
		/// <param name="bUppercase">whether the text is converted to upper case</param>
		/// <returns>string</returns>
		public string GetStringValue(int nColumnIndex, bool bUppercase)
		{
			String stVar;

			// The POU column is recomputed here rather than read from the cache.
			if ((int)Common.COLUMN_INDEXES.POU == nColumnIndex)
			{
				if (bUppercase)
				{
					return GetPOUText().ToUpperInvariant();
				}
				else
				{
					return GetPOUText();
				}
			}

			stVar = GetValue(nColumnIndex).ToString();

			if (bUppercase)
			{
				stVar = stVar.ToUpperInvariant();
			}

			//remove prior whitespaces.
			//dirty trim
			char[] aChar = stVar.ToCharArray();
			// Skips leading whitespace but stops before the final character. So "  x" becomes "x",
			// and a one-character string is kept as it is.
			int nCount = 0;

			while (nCount < aChar.Length - 1 && char.IsWhiteSpace(aChar[nCount]))
			{
				++nCount;
			}

			stVar = new String(aChar, nCount, aChar.Length - nCount);

			return stVar;
		}

		/// <summary>
		/// Gets the value in the form specified by the column index
		/// </summary>
		/// <param name="nColumnIndex">index of the column for which the value was requested</param>
		/// <returns>the value formatted as specified by <paramref name="nColumnIndex"/></returns>
		public object GetValue(int nColumnIndex)
		{
			// Reads only the cache filled by CacheColumnValues. An index outside the column range
			// throws.
			if (nColumnIndex < 0 || nColumnIndex >= Common.Columns.Count())
			{
				throw new ArgumentException("nColumnIndex");
			}

			Debug.Assert(Node != null);
			return _columns[nColumnIndex];
		}

		private static string GetStringOrEmpty(string mayBeNull)
		{
			if (null == mayBeNull)
			{
				return string.Empty;
			}

			return mayBeNull;
		} 

		/// <summary>
		/// Computes one column's value from the wrapped node, turning null texts into empty
		/// strings. Any exception while reading the node is swallowed and the column gets an empty
		/// string; if a debugger is attached, execution breaks there first.
		/// </summary>
		private object _GetValue(int nColumnIndex)
		{
			if (nColumnIndex < 0 || nColumnIndex >= Common.Columns.Count())
			{
				throw new ArgumentException("nColumnIndex");
			}

			Debug.Assert(Node != null);

			try
			{
				switch (nColumnIndex)
				{
					case (int)Common.COLUMN_INDEXES.NAME: return GetStringOrEmpty(Node.NameText);
					case (int)Common.COLUMN_INDEXES.POU: return GetPOUText();
					case (int)Common.COLUMN_INDEXES.VARIABLE: return Node.Variable != null ? Node.Variable.OrgName : String.Empty;
					case (int)Common.COLUMN_INDEXES.ACCESS: return GetStringOrEmpty(Node.AccessText);
					case (int)Common.COLUMN_INDEXES.TYPE: return GetStringOrEmpty(Node.TypeText);
					case (int)Common.COLUMN_INDEXES.ADDRESS: return GetStringOrEmpty(Node.AddressText);
					case (int)Common.COLUMN_INDEXES.LOCATION: return GetStringOrEmpty(Node.Location);
					case (int)Common.COLUMN_INDEXES.OBJECT: return GetObjectName();
					case (int)Common.COLUMN_INDEXES.COMMENT: return Node.CommentText != null ? StripWhiteSpaces(Node.CommentText) : String.Empty;
					case (int)Common.COLUMN_INDEXES.CONTEXT:
						// The formatted snippet is kept for HighlightningTreeTableViewRenderer,
						// which measures and draws it instead of the plain string returned here.
						_contextOfOccurrence = TextualCodeSnippetProvider.Instance.GetCodeSnippet(Node);
						return _contextOfOccurrence.PlainString;
					default:
						Debug.Fail("Inconcistant number of columns in CrossRefNode implementation.");
						break;
				}//switch
			}
			catch
			{
				if (Debugger.IsAttached) Debugger.Break();
			}

			return String.Empty;
		}
		#endregion

		#region ITreeTableNode member

		public Boolean HasChildren
		{
			get { return _children != null && _children.Count > 0; }
		}

		[SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "nColumnIndex")]
		public Boolean IsEditable(int nColumnIndex)
		{
			// Every column is read-only, which is why SetValue below does nothing.
			return false;
		}

		public ITreeTableNode Parent
		{
			get { return _parent; }
		}

		[SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "nColumnIndex")]
		[SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "value")]
		public void SetValue(int nColumnIndex, object value)
		{
		}
		#endregion

		public void SwapChildren(int nIndex1, int nIndex2)
		{
			CrossRefNode crossRefNode = _children[nIndex1];
			_children[nIndex1] = _children[nIndex2];
			_children[nIndex2] = crossRefNode;
		}

		/// <summary>
		/// Vertical space reserved below each printed row for the dotted separator line.
		/// </summary>
		private const int DOTTED_LINE_HEIGHT = 12;

		/// <summary>
		/// Tests prefixes of growing length and returns the longest one that still measures at most
		/// lineHeight within width. For example, if 20 characters fit but 21 wrap onto a second
		/// line, the first 20 are returned. If no tested prefix exceeds the limit, the whole string
		/// is returned.
		/// </summary>
		private static string TruncateToSingleLine(string input, Graphics g, Font font, int lineHeight, int width)
		{
			// Adds character by character in order to fit the given width. Stops when the requested height is reached.
			bool lineExceeded = false;
			int i;
			for (i = 1; i < input.Length; i++)
			{
				string substr = input.Substring(0, i);
				int measuredHeight = g.MeasureString(substr, font, width).ToSize().Height;
				if (measuredHeight > lineHeight)
				{
					lineExceeded = true;
					break;
				}
			}

			if (lineExceeded)
				return input.Substring(0, i - 1);

			return input;  // the entire string fits
		}

		/// <summary>
		/// Prints this node. Only prints if there is enough space for the whole node. Returns -1 in this case, otherwise the printed height is returned.
		/// </summary>
		public int Print(Graphics g, Rectangle outRect, Font font, Brush brush, Pen pen, int[] widths)
		{
			// The first pass only measures, so a row that does not fit leaves the page untouched.
			// Each column except COMMENT is measured while wrapped at its own width, and the
			// tallest one sets the row height.
			int maxHeight = 0;
			for (int i = 0; i < Common.Columns.Count(); i++)
			{
				if (i == (int)Common.COLUMN_INDEXES.COMMENT)
					continue;

				string valueInCurrentColumn = (String)GetValue(i);
				int width = widths[i];

				int measuredHeight = g.MeasureString(valueInCurrentColumn, font, width).ToSize().Height;
				maxHeight = Math.Max(maxHeight, measuredHeight);
			}
			int totalHeight = maxHeight;

			string comment = (String)GetValue((int)Common.COLUMN_INDEXES.COMMENT);
			if (!string.IsNullOrWhiteSpace(comment))
			{
				// replace line breaks and tabs by spaces
				comment = String.Format(COMMENT_FORMAT, comment);
				comment = comment.Replace("\n", " ");
				comment = comment.Replace("\r", "");
				comment = comment.Replace("\t", " ");
				// The height of one line of text in this font. It is the limit that cuts the
				// comment down to a single line spanning the full row width.
				int lineHeight = g.MeasureString("gG", font, outRect.Width).ToSize().Height;
				comment = TruncateToSingleLine(comment, g, font, lineHeight, outRect.Width);

				int commentHeight = g.MeasureString(comment, font, outRect.Width).ToSize().Height;
				totalHeight += commentHeight;
			}

			totalHeight += DOTTED_LINE_HEIGHT;

			// For example, columns 30 px high plus a 15 px comment plus 12 px gives 57 px. With
			// only 50 px left, nothing is drawn and -1 is returned.
			if (totalHeight > outRect.Height)
				return -1;

			// Draw columns horizontally
			int currentLeft = outRect.X;
			for (int i = 0; i < widths.Length; i++)
			{
				if (i == (int)Common.COLUMN_INDEXES.COMMENT)
					continue;

				string valueInCurrentColumn = (String)GetValue(i);
				int width = widths[i];

				Rectangle colRect = new Rectangle(currentLeft, outRect.Y, width, outRect.Height);
				g.DrawString(valueInCurrentColumn, font, brush, colRect);

				currentLeft += width;
			}

			if (!string.IsNullOrWhiteSpace(comment))
			{
				// The comment is drawn below the tallest column and spans the whole row.
				var commentRect = new Rectangle(outRect.X, outRect.Y + maxHeight, outRect.Width, outRect.Height);
				g.DrawString(comment, font, brush, commentRect);
			}

			// The caller's pen is switched to dots for the separator and then back to solid. The
			// line sits 6 px above the bottom of the height just computed.
			pen.DashStyle = DashStyle.Dot;
			int BOTTOM_PADDING = 6;
			g.DrawLine(pen, outRect.X, outRect.Y + totalHeight - BOTTOM_PADDING, outRect.X + outRect.Width, outRect.Y + totalHeight - BOTTOM_PADDING);
			pen.DashStyle = DashStyle.Solid;

			return totalHeight;
		}
	}
}
