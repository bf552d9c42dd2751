/*
 * Presents a project's library dependency hierarchy as tree-table nodes. Each LibraryTreeNode
 * keeps an item id and resolves its library item through the shared model on every access. From
 * that item it builds a fresh LibraryTreeNodeData snapshot, holding library info, system and
 * source flags, parameter list presence and certificate state, and derives cell values, tooltips
 * and the sort key from it. Child nodes are built on first access from the item's dependencies,
 * with hidden ones dropped, and are cached until InvalidateChildNodes clears the subtree.
 * LibraryTreeNodeFinder searches the compact library hierarchy by id or display name, and
 * InheritedPoolLibraryTreeNode holds its item directly instead of by id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Linq;
using System.Resources;
using System.Text;

using PELTELOR.ElreVia.LibManObject;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.LibManEditor.LibManCtrl
{
	public class LibraryTreeNode : PELTELOR.ElreVia.Controls.Controls.ITreeTableNode2
	{
		#region fields

		/// <summary>
		/// Supplies the library manager object, the info table and change notifications to every
		/// node of one tree; the constructor rejects null, so members use it without checks.
		/// </summary>
		protected readonly LibraryTreeModel _model;

		/// <summary>
		/// Null for a root node; SystemLibrary walks up through this link and stops when it is
		/// null.
		/// </summary>
		private readonly LibraryTreeNode _parentNode;
		/// <summary>
		/// Used both to look the item up with Find and for Equals/GetHashCode. It keeps its default
		/// when only the protected constructor runs, so such subclasses override ItemId and Item.
		/// </summary>
		private readonly long _nItemId;
		/// <summary>
		/// Null means the children are not built yet, and ChildNodes fills it on demand. An empty
		/// array means they were built and there are none, or building failed.
		/// </summary>
		private LibraryTreeNode[] _childNodes;

		/// <summary>
		/// Column indices shared by GetValue and GetToolTipText; any other index throws in GetValue
		/// and gets no tooltip.
		/// </summary>
		protected const int COLIDX_NAME				= 0;
		protected const int COLIDX_NAMESPACE		= 1;
		protected const int COLIDX_EFFECTIVEVERSION	= 2;

		#region warning related to ValueChanged event in case of Library Manager of not available devices
		/// <summary>
		/// Makes RaiseChangedInCaseOfUnavailableLibrary notify the model at most once per node
		/// instance.
		/// </summary>
		private bool	_bChangeRaised;
		#endregion

		#endregion

		#region construction
		public LibraryTreeNode(LibraryTreeModel model, LibraryTreeNode parentNode, long nItemId)
			: this(model, parentNode)
		{
            _nItemId = nItemId;
		}

		/// <summary>
		/// Leaves the item id at its default, so only subclasses that supply their own ItemId and
		/// Item should use this constructor directly.
		/// </summary>
		protected LibraryTreeNode(LibraryTreeModel model, LibraryTreeNode parentNode)
		{
			if (model == null) throw new ArgumentNullException("model");
			_model = model;
			_parentNode = parentNode;
		}

		#region warning related to ValueChanged event in case of Library Manager of not available devices
		internal void RaiseChangedInCaseOfUnavailableLibrary()
		{
			if (!_bChangeRaised)
			{
				// The flag is set before raising, so a re-entrant call made while the event is
				// handled does not raise a second time.
				_bChangeRaised = true;

				LibraryTreeModel model = _model;
				if (model != null)
				{
					model.RaiseChanged(new PELTELOR.ElreVia.Controls.Controls.TreeTableModelEventArgs(null, -1, this));
				}
			}
		}
		#endregion

		#endregion

		/// <summary>
		/// Two nodes are equal when their ItemId matches, even under different parents or of
		/// different node classes.
		/// </summary>
		public override bool Equals(object obj)
		{
			LibraryTreeNode o = obj as LibraryTreeNode;
			return o != null && ItemId == o.ItemId;
		}

		public override int GetHashCode()
		{
			return ItemId.GetHashCode();
		}

		#region properties

		public virtual long ItemId { get { return _nItemId; } }

		public virtual ILibManItem Item
		{
			get
			{
				// The item is resolved on each read, so it reflects the current library manager
				// state. Find may yield null for an unknown id, and callers such as GetLibraryInfo
				// check for that.
				ILibManObject libman = (ILibManObject)_model.GetLibManObject();
				Debug.Assert(libman != null);
				return libman.Find(_nItemId);
			}
		}

		/// <summary>
		/// Returns null when the item cannot be found, which GetNodeData turns into an
		/// Unknown/Error placeholder.
		/// </summary>
		protected virtual LibraryInfo GetLibraryInfo()
		{
			ILibManItem item = Item;
			if (item != null)
            {
				return _model.LibInfoTable.GetLibraryInfoOfItem(item);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Builds a new snapshot on every call, with no caching. Cell values, tooltips, HasChildren
        /// and sorting each pay for a full lookup, including the certificate checks.
        /// </summary>
        public virtual LibraryTreeNodeData GetNodeData()
		{
			LibraryInfo info = GetLibraryInfo();
			ILibManItem item = Item;
			bool bSystemLibrary;
            bool bHasParameterList;
            bool bHasUntrustedSelfSignedCertificate = false;
			// Zero sets no flags, so HasVerificationState is false for every hint state unless a
			// verified library sets it below.
			ESignedLibraryVerificationStates	eVerificationState = 0;
			bool bHasExpiredTSACertificate = false;
			bool bSourceLibrary = false;

			if (info == null)
			{
				// Placeholder for a missing item or info: Unknown state, flagged as an error, and
				// reporting no children.
				info = new LibraryInfo(null, LibraryState.Unknown, string.Empty, string.Empty, null, false, false);
				info.ErrorState = LibraryErrorState.Error;
				info.HasChildren = false;
				bSystemLibrary = false;
                bHasParameterList = false;
            }
			else
			{
				bSystemLibrary = SystemLibrary;
                ILibManItem3 libman3 = item as ILibManItem3;
                if (libman3 != null)
                {
                    ILibManObject11 libMan11 = (ILibManObject11)_model.GetLibManObject();
                    // The parameter list counts as present when the library manager has at least
                    // one parameter value under the item's name.
                    bHasParameterList = (libMan11.GetParameterValues(libman3.Name).Count > 0);
                }
                else
                {
                    bHasParameterList = false;
                }

                try
				{
					bSourceLibrary = Common.IsSourceLibrary(item);
					IManagedLibrary9 library = Common.GetReferencedLibrary(item, out _) as IManagedLibrary9;
					if (library != null)
					{
						// Verification data is read only for a library that supports verification,
						// is verified and carries a certificate. Otherwise the state stays zero
						// and the self-signed flag stays false.
						if (library.SupportsVerification && library.IsVerified() && library.Certificate != null)
						{
							if (Common.IsCertificateWorthToCheck(library))
								bHasUntrustedSelfSignedCertificate = APEnvironment.SecurityMgr.IsUntrustedSelfSignedCertificate(library.Certificate);

							// Only if the library is verified, the verification state can be interpreted correctly
							eVerificationState = library.VerificationState;
						}
					}

					bHasExpiredTSACertificate = Common.IsTSACertificateExpired(library);
				}
				catch (ApplicationException)
				{
					// Possible error: "The used device or .library profile is not present" (T2600632)
					// Catch this exception in order to be able to show the library in the displayed project
					info = new LibraryInfo(info.DisplayName, LibraryState.Unavailable, info.NodeText, info.EffectiveVersion, info.ResolutionByDevice, info.ExplicitlyRedirected, info.LibInPool);
					// The display fields are kept but the state becomes Unavailable with an error.
					// Flags assigned before the exception, such as bSourceLibrary, keep their
					// values.
					info.ErrorState = LibraryErrorState.Error;
				}
			}

			return new LibraryTreeNodeData()
			{
				Info							= info,
				SourceLibrary					= bSourceLibrary,
				SystemLibrary					= bSystemLibrary,
                HasParameterList                = bHasParameterList,
				HasUntrustedSelfSignedCertificate	= bHasUntrustedSelfSignedCertificate,
				SignedLibraryVerificationStates	= eVerificationState,
				HasExpiredTSACertificate		= bHasExpiredTSACertificate,
			};
		}

        public virtual bool HasChildren
        {
            get 
            { 
                // Taken from the library info, not from ChildNodes, so reading it does not build
                // child nodes; it is computed separately from the filtered ChildCount.
                return GetNodeData().Info.HasChildren; 
            }
        }
		
		public virtual int ChildCount
		{
			// Reading the count builds and caches the children if they are not built yet.
			get { return ChildNodes.Length; }
		}

		public virtual object GetValue(int nColumnIndex)
		{
			ILibManItem item = Item;

			switch (nColumnIndex)
			{
				// The name column returns the whole snapshot rather than a string, so its renderer
				// can draw the name together with the state details.
				case COLIDX_NAME:
					return GetNodeData();

				case COLIDX_NAMESPACE:
					// A missing item yields an empty namespace instead of null.
					return item != null ? item.Namespace : string.Empty;

				case COLIDX_EFFECTIVEVERSION:
					return GetEffectiveVersion();

				default:
					throw new ArgumentOutOfRangeException("nColumnIndex");
			}
		}

		public void SetValue(int nColumnIndex, object value)
		{
			// Every cell is read-only; IsEditable returns false for all columns to match.
			throw new InvalidOperationException("The specified cell is not modifiable.");
		} 
		#endregion

		/// <summary>
		/// Matches by ItemId and returns the first child with that id, or -1 for a
		/// non-LibraryTreeNode or no match. For example, children with ids 7, 9 and 4 give index 1
		/// for a node with id 9.
		/// </summary>
		public virtual int GetIndex(PELTELOR.ElreVia.Controls.Controls.ITreeTableNode node)
		{
			LibraryTreeNode treeTableNode = node as LibraryTreeNode;
			if (null != treeTableNode)
			{
				for (int i = 0; i < ChildNodes.Length; i++)
				{
					if (ChildNodes[i].ItemId == treeTableNode.ItemId)
					{
						return i;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Swaps entries in the cached array only. A later InvalidateChildNodes followed by a
		/// rebuild sorts the children again and loses this order.
		/// </summary>
		public virtual void SwapChildren(int nIndex1, int nIndex2)
		{
			LibraryTreeNode temp = ChildNodes[nIndex1];
			ChildNodes[nIndex1] = ChildNodes[nIndex2];
			ChildNodes[nIndex2] = temp;
		}

		public virtual PELTELOR.ElreVia.Controls.Controls.ITreeTableNode GetChild(int nIndex)
		{
			return ChildNodes[nIndex];
		}

		public bool IsEditable(int nColumnIndex)
		{
			return false;
		}

		public PELTELOR.ElreVia.Controls.Controls.ITreeTableNode Parent
		{
			get { return _parentNode; }
		}

		/// <summary>
		/// Reports a single version when every device resolves to the same one, and otherwise a
		/// multiple-values text. For example, two devices whose display names parse to versions 1.0
		/// and 2.0 give two distinct strings, hence MultipleValues. When both parse to 1.0 there is
		/// one string, and the info's EffectiveVersion is returned.
		/// </summary>
		private string GetEffectiveVersion()
		{
			LibraryTreeNodeData nodeData = GetNodeData();
			if (nodeData.Info.ResolutionByDevice != null)
			{
				// If each device has the same version in the configured library, return it.
				// Otherwise return "<multiple values>"
				if (nodeData.Info.ResolutionByDevice.Values.Distinct().Select(displayName =>
				{
					if (displayName != null)
					{
						string	stLibName;
						ILibraryVersion version;
						string stNamespace;

						try
						{
							// A display name that fails to parse, or throws while parsing, maps to
							// an empty string. That string counts as a distinct value, so one
							// parsed and one unparsed device also yield MultipleValues.
							return Common.ParseDisplayName(displayName, out stLibName, out version, out stNamespace) ? version.ToString() : string.Empty;
						}
						catch
						{
						}
					}

					return string.Empty;
				}).Distinct().Count() > 1)
				{
					return Strings.MultipleValues;
				}
			}

			return GetNodeData().Info.EffectiveVersion;
		}

		/// <summary>
		/// True when this item or any ancestor LibraryTreeNode's item is marked as a system
		/// library. For example, a dependency under a system root is reported as system too. A
		/// missing item returns false and ends the walk at that node.
		/// </summary>
		private bool SystemLibrary
		{
			get
			{
				ILibManItem item = Item;
				if (item == null)
				{
					return false;
				}
				if (item.SystemLibrary)
				{
					return true;
				}
				LibraryTreeNode parentNode = Parent as LibraryTreeNode;
				return parentNode != null && parentNode.SystemLibrary;
			}
		}

		/// <summary>
		/// Every path assigns _childNodes, so after one call ChildNodes does not rebuild until
		/// InvalidateChildNodes clears it.
		/// </summary>
		private void FillChildNodes()
		{
			// #97517: Protect against infinite recursion when node has itself somewhere as child
			if (LibraryComparer.IsLibOwnAncestor(this))
			{
			    // A node that appears among its own ancestors gets no children, which stops the
			    // lazy tree from expanding without end.
			    _childNodes = Array.Empty<LibraryTreeNode>();
			    return;
			}

		    try
			{
				// A non-null result from TryLoad leaves the node with no children.
				if (Item.TryLoad() != null)
				{
                    _childNodes = Array.Empty<LibraryTreeNode>();
					return;
				}

				// Works on a copy, so removing hidden dependencies does not touch the collection
				// returned by GetDependencies.
				LList<ILibManItem> items = new LList<ILibManItem>(Item.GetDependencies());
				// Runs backwards so that RemoveAt does not shift entries still to be visited.
				for (int i = items.Count - 1; i >= 0; i--)
				{
					if (items[i] is IExtendedLibManItemAttributes extendedAttributes
					    && extendedAttributes.HideWhenReferencedAsDependency)
					{
						items.RemoveAt(i);
					}
				}

				_childNodes = new LibraryTreeNode[items.Count];
				for (int i = 0; i < items.Count; i++)
				{
					// GetCreationData and CreateNewInstance are overridden as a pair, so each
					// subclass builds children of its own kind from data of its own form.
					_childNodes[i] = CreateNewInstance(GetCreationData(items[i]));
				}

				// Orders siblings case-insensitively by node text. Each comparison calls
				// GetNodeData on both nodes.
				Array.Sort(_childNodes, LibraryTreeNodeComparer.Instance);
			}
			catch
			{
				// Any failure while loading, filtering, creating or sorting leaves the node
				// without children instead of propagating.
				_childNodes = Array.Empty<LibraryTreeNode>();
			}
		}

		protected virtual object GetCreationData(ILibManItem item)
		{
			return item.Id;
		}

		protected virtual LibraryTreeNode CreateNewInstance(object creationData)
		{
			// The base node expects an item id as creation data. Other data trips the assertion
			// and yields a null child.
			if (creationData is long)
			{
				long nItemId = (long)creationData;
				return new LibraryTreeNode(_model, this, nItemId);
			}

			Debug.Assert(false, string.Format("Invalid usage of CreateNewInstance(object creationData) with data <{0}>", creationData));
			return null;
		}

		/// <summary>
		/// Clears the cached children depth-first so the whole subtree is rebuilt on its next
		/// access. Unbuilt branches are left alone and nothing is built here.
		/// </summary>
		internal void InvalidateChildNodes()
		{
			if (_childNodes != null)
			{
				foreach (LibraryTreeNode childNode in _childNodes)
				{
					childNode.InvalidateChildNodes();
				}
				_childNodes = null;
			}
		}

		private LibraryTreeNode[] ChildNodes
		{
			get
			{
				if (_childNodes == null)
				{
					FillChildNodes();
				}
				return _childNodes;
			}
		}

		#region tooltips

		/// <summary>
		/// Only the name and effective version columns have tooltips; other columns return null.
		/// </summary>
		public virtual string GetToolTipText(int nColumnIndex)
		{
			if (nColumnIndex == COLIDX_EFFECTIVEVERSION)
			{
				return GetToolTipTextEffectiveVersion();
			}
			else if (nColumnIndex == COLIDX_NAME)
			{
				return GetToolTipTextName();
			}
			return null;
		}

		private string GetToolTipTextEffectiveVersion()
		{
			// Lines are added in a fixed order: device resolutions, redirection, pool parameter
			// list, self-signed certificate, verification hints and expired timestamp certificate.
			// An exception keeps the lines added so far.
			StringBuilder sb = new StringBuilder();

			try
			{
				LibraryTreeNodeData nodeData = GetNodeData();

				AppendDeviceResolutions(sb, nodeData);

				if (nodeData.Info.ExplicitlyRedirected)
				{
					sb.AppendLine(Strings.ExplicitlyRedirected);
				}

				// The parameter list hint appears only when the library is in the pool and also
				// has parameter values.
				if (nodeData.Info.LibInPool && nodeData.HasParameterList)
				{
					sb.AppendLine(Strings.ParamListInPool);
				}

				if (nodeData.HasUntrustedSelfSignedCertificate)
				{
					sb.AppendLine(Strings.UntrustedSelfSignedCertificate_Hint);
				}

				nodeData.AddVerificationStateHints(sb);

				if (nodeData.HasExpiredTSACertificate)
				{
					sb.AppendLine(Strings.ExpiredTSACertificate_Hint);
				}
			}
			catch
			{ }


			// An empty tooltip is returned as null rather than as an empty string.
			return sb.Length > 0 ? sb.ToString() : null;
		}

		/// <summary>
		/// A null resolution map (outside a device) adds nothing. A device
		/// whose name cannot be resolved is skipped alone. A null or empty display name is reported
		/// as not resolved for that device.
		/// </summary>
		private void AppendDeviceResolutions(StringBuilder sb, LibraryTreeNodeData nodeData)
		{
			IDictionary<Guid, string> resolutionByDevice = nodeData.Info.ResolutionByDevice;
			if(resolutionByDevice == null || !resolutionByDevice.Any())
			{ return; }

			IObjectManager objectManager = APEnvironment.ObjectMgr;
			// The project handle comes from the library manager's meta object and is used to
			// resolve each device guid to its full name.
			int nProjectHandle = _model.GetLibManObject().MetaObject.ProjectHandle;
			foreach (KeyValuePair<Guid, string> resolution in resolutionByDevice)
			{
				try
				{
					// If GetFullName throws, the catch below skips only this device.
					string fullName = objectManager.GetFullName(nProjectHandle, resolution.Key);
					string displayName = resolution.Value;
					if (String.IsNullOrEmpty(displayName))
					{
						sb.AppendLine(String.Format(Strings.ResolutionInDeviceNot, fullName));
					}
					else
					{
						sb.AppendLine(String.Format(Strings.ResolutionInDevice, fullName, displayName));
					}
				}
				catch
				{
				}
			}
		}

		protected virtual void AppendAdditionalToolTipTextName(StringBuilder sb)
		{
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Minor Code Smell", "S3458:Empty \"case\" clauses that fall through to the \"default\" should be omitted", Justification = "It is intented to show explicitly that the case 'Unknown' is handled exactly as the default case")]
		private string GetToolTipTextName()
		{
			// Certificate and verification warnings take precedence. When any of them applies, the
			// tooltip lists only those warnings and leaves out the display name and icon
			// explanation.
			LibraryTreeNodeData nodeDataToHint = GetNodeData();
			if (nodeDataToHint.HasUntrustedSelfSignedCertificate
				|| nodeDataToHint.HasVerificationStateToTreatAsUnsigned()
				|| nodeDataToHint.HasExpiredTSACertificate)
			{
				StringBuilder sbTooltip = new StringBuilder();
				if (nodeDataToHint.HasUntrustedSelfSignedCertificate)
				{
					sbTooltip.AppendLine(Strings.UntrustedSelfSignedCertificate_Hint);
				}
				nodeDataToHint.AddVerificationStateHints(sbTooltip);
				if (nodeDataToHint.HasExpiredTSACertificate)
				{
					sbTooltip.AppendLine(Strings.ExpiredTSACertificate_Hint);
				}
				string stTooltip = sbTooltip.ToString();
				return stTooltip;
			}

			string stIconExplanation;

			switch (nodeDataToHint.Info.State)
			{
				case LibraryState.Unknown:
					// will use default value of stIconExplanation
					goto default;

				case LibraryState.Available:
					// An available library is explained either as a source library or as unsigned.
					stIconExplanation = nodeDataToHint.SourceLibrary ? Strings.IconExplanationSourceLibrary : Strings.IconExplanationUnsigned;
					break;

				case LibraryState.Unavailable:
					stIconExplanation = Strings.IconExplanationNotAvailable;
					break;

				case LibraryState.UnavailableOptional:
				case LibraryState.UnavailableNotRequired:
					stIconExplanation = Strings.IconExplanationNotAvailableOptional;
					break;

				case LibraryState.Unlicensed:
					stIconExplanation = Strings.IconExplanationUnlicensed;
					break;

				case LibraryState.Tampered:
					stIconExplanation = Strings.IconExplanationTampered;
					break;

				case LibraryState.SignedLegacy:
					stIconExplanation = Strings.IconExplanationSignedLegacy;
					break;

				case LibraryState.SignedWithCertificate:
					// A signed library still gets a separate explanation when at least one of its
					// dependencies is unsigned.
					if (nodeDataToHint.Info.AtLeastOneUnsignedDependency)
					{
						stIconExplanation = Strings.IconExplanationSignedAtLeastOneUnsignedDependency;
					}
					else
					{
						stIconExplanation = Strings.IconExplanationSigned;
					}
					break;

				// The builder here is always empty, so Unknown and unlisted states always end with
				// a null tooltip.
				default:
					StringBuilder sb = new StringBuilder();
					if (0 < sb.Length)
					{
						return sb.ToString();
					}
					return null;
			}

			StringBuilder stringBuilder = new StringBuilder();
			// The tooltip is the display name and the icon explanation on two lines.
			stringBuilder.Append(nodeDataToHint.Info.DisplayName + "\r\n" + stIconExplanation);

			return stringBuilder.ToString();
		}

		#endregion

		#region order criteria

		/// <summary>
		/// Sort key used by LibraryTreeNodeComparer; subclasses may override it to change sibling
		/// order.
		/// </summary>
		internal virtual string GetOrderCriterion()
		{
			return GetNodeData().Info.NodeText;
		}

		#endregion

		#region supported operations

		/// <summary>
		/// This node supports the 'Delete' operation
		/// </summary>
		internal virtual bool SupportsDelete
		{
			get { return true; }
		}

		/// <summary>
		/// This node supports the 'Properties' operation
		/// </summary>
		internal virtual bool SupportsProperties
		{
			get { return true; }
		}

		/// <summary>
		/// This node supports the 'Details' operation
		/// </summary>
		internal virtual bool SupportsDetails
		{
			get { return true; }
		}

		/// <summary>
		/// This node supports the 'Copy' operation
		/// </summary>
		internal virtual bool SupportsCopy
		{
			get { return true; }
		}

		/// <summary>
		/// This node supports the 'Export' operation
		/// </summary>
		internal virtual bool SupportsExport
		{
			get { return true; }
		}

		#endregion
	}

	/// <summary>
	/// Single shared instance used by FillChildNodes. Both arguments must be LibraryTreeNode,
	/// otherwise the casts throw.
	/// </summary>
	internal class LibraryTreeNodeComparer : IComparer
	{
		internal static readonly LibraryTreeNodeComparer Instance = new LibraryTreeNodeComparer();
		private LibraryTreeNodeComparer()
		{
		}

		public int Compare(object x, object y)
		{
			string stLeft = ((LibraryTreeNode)x).GetOrderCriterion();
			string stRight = ((LibraryTreeNode)y).GetOrderCriterion();
			// Compares ignoring case with the current culture, so "abc" and "ABC" sort as equal.
			return System.String.Compare(stLeft, stRight, true);
		}
	}

	/// <summary>
	/// Snapshot built by LibraryTreeNode.GetNodeData. The name column hands it to the renderer, and
	/// tooltips read it.
	/// </summary>
	public class LibraryTreeNodeData
	{
		public LibraryInfo Info { get; internal set; }
		internal bool SourceLibrary { get; set; }
		public bool SystemLibrary { get; internal set; }
		public bool HasParameterList { get; internal set; }

		internal bool HasUntrustedSelfSignedCertificate { get; set; }

		/// <summary>
		/// Maps each verification state that is treated like an unsigned library to the hint text
		/// shown for it.
		/// </summary>
		private static readonly Dictionary<ESignedLibraryVerificationStates, string> s_htVerificationStatesToTreatAsUnsigned =
			new Dictionary<ESignedLibraryVerificationStates, string>
			{
				{ESignedLibraryVerificationStates.CertificateExpired,Strings.CertificateIsExpired_Hint},
				{ESignedLibraryVerificationStates.RevocationStatusUnknownDueToOfflineRetrieval,Strings.RevocationStatusUnknownOffline_Hint},
				{ESignedLibraryVerificationStates.RevocationStatusUnknown,Strings.RevocationStatusUnknown_Hint}
			};

		internal bool HasVerificationState(ESignedLibraryVerificationStates eVerificationState)
		{
			// Flag test that requires all bits of the argument to be set. For example, with states
			// Expired|RevocationUnknown, asking for Expired gives true.
			return eVerificationState == (SignedLibraryVerificationStates & eVerificationState);
		}

		/// <summary>
		/// True when any mapped state is set; GetToolTipTextName uses it to decide whether warnings
		/// replace the normal name tooltip.
		/// </summary>
		internal bool HasVerificationStateToTreatAsUnsigned()
		{
			foreach (ESignedLibraryVerificationStates eStateToTreatAsUnsigned in s_htVerificationStatesToTreatAsUnsigned.Keys)
			{
				if (HasVerificationState(eStateToTreatAsUnsigned))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Appends one hint line for each mapped state that is set, so several can appear together.
		/// </summary>
		internal void AddVerificationStateHints(StringBuilder sb)
		{
			foreach (var stateToTreatAsUnsigned in s_htVerificationStatesToTreatAsUnsigned)
			{
				if (HasVerificationState(stateToTreatAsUnsigned.Key))
				{
					sb.AppendLine(stateToTreatAsUnsigned.Value);
				}
			}
		}

		/// <summary>
		/// Exposes the state-to-hint pairs as a read-only sequence.
		/// </summary>
		internal static IEnumerable<KeyValuePair<ESignedLibraryVerificationStates, string>> VerificationStatesToTreatAsUnsignedWithHintTexts
		{
			get { return s_htVerificationStatesToTreatAsUnsigned; }
		}

		internal ESignedLibraryVerificationStates SignedLibraryVerificationStates { get; set; }

		internal bool HasExpiredTSACertificate { get; set; }
	}

	internal class LibraryTreeNodeFinder
	{
		/// <summary>
		/// Checks the roots in the hierarchy's order and searches each subtree depth-first, node
		/// before children. It returns the first node whose Id matches, or null.
		/// </summary>
		internal ILibManNode FindLibManNode(long nLibraryId, ILibManObject9 libman)
		{
			Debug.Assert(libman != null);

			IEnumerable<ILibManNode> rootLibraries = libman.GetLibraryHierarchyCompact();
			foreach (var rootLibrary in rootLibraries)
			{
				ILibManNode found = FindLibManNode(nLibraryId, rootLibrary);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		private ILibManNode FindLibManNode(long nLibraryId, ILibManNode parentNode)
		{
			Debug.Assert(parentNode != null);

			if (parentNode.Id == nLibraryId)
			{
				return parentNode;
			}

			foreach (ILibManNode child in parentNode.ChildNodes)
			{
				// A child marked as a recursion is not searched, so cyclic hierarchies end; its
				// siblings still are.
				if (child.RecursionNode != null)
				{
					continue;
				}
				ILibManNode found = FindLibManNode(nLibraryId, child);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		/// <summary>
		/// Searches in two passes. The first compares only the roots, so a root match wins over a
		/// deeper one. The second searches each subtree depth-first and skips a nested match that
		/// is hidden itself or sits below a hidden ancestor, moving on to the next root.
		/// </summary>
		internal ILibManNode FindLibManNode(string displayName, ILibManObject9 libman)
		{
			Debug.Assert(libman != null);

			IEnumerable<ILibManNode> rootLibraries = libman.GetLibraryHierarchyCompact();
			foreach (var rootLibrary in rootLibraries)
			{
				string stDisplayNameLowerCase = displayName.ToLowerInvariant();
				
				// Names are compared after ToLowerInvariant. A node without a managed library
				// never matches, because the null-conditional yields null.
				if (rootLibrary.ManagedLibrary?.DisplayName.ToLowerInvariant() == stDisplayNameLowerCase)
				{
					return rootLibrary;
				}
			}

			foreach (var rootLibrary in rootLibraries)
			{
				ILibManNode found = FindLibManNode(displayName, rootLibrary);
				if (found != null)
				{
					if (found.ParentNode != null)
					{
						// Only nodes that implement ILibManNode3 are checked for hiding; other
						// nested matches are returned as found.
						if (found is ILibManNode3 foundWithChangedPropagation && IsHiddenLibrary(foundWithChangedPropagation))
						{
							// Will be hidden in tree
							continue;
						}
					}
					return found;
				}
			}
			return null;
		}

		/// <summary>
		/// Depth-first, case-insensitive search of one subtree that starts with parentNode itself
		/// and skips children marked as recursions.
		/// </summary>
		internal ILibManNode FindLibManNode(string displayName, ILibManNode parentNode)
		{
			Debug.Assert(parentNode != null);

			string stDisplayNameLowerCase = displayName.ToLowerInvariant();

			if (parentNode.ManagedLibrary?.DisplayName.ToLowerInvariant() == stDisplayNameLowerCase)
			{
				return parentNode;
			}

			foreach (ILibManNode child in parentNode.ChildNodes)
			{
				if (child.RecursionNode != null)
				{
					continue;
				}
				ILibManNode found = FindLibManNode(displayName, child);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		/// <summary>
		/// Walks up through the parents and returns true at the first node whose item hides itself
		/// when referenced as a dependency. A root is never hidden. For example, in R→B→C, if B
		/// hides then C is hidden too.
		/// </summary>
		private bool IsHiddenLibrary(ILibManNode3 lmn)
		{
			if (lmn.ParentNode == null)
			{
				return false;
			}
			if (lmn.Item is IExtendedLibManItemAttributes extendedItem && extendedItem.HideWhenReferencedAsDependency)
			{
				return true;
			}

			return IsHiddenLibrary(lmn.ParentNode as ILibManNode3);
		}

    }

    [DebuggerDisplay("({DisplayName}, {Name}")]
    sealed class NavigationHistoryItem
    {
        internal Guid ObjectGuid { get; private set; }

        internal string DisplayName { get; private set; }

        internal string Name { get; private set; }

        internal NavigationHistoryItem(Guid gdObject, string stDisplayName, string stName)
        {
            ObjectGuid = gdObject;
            DisplayName = stDisplayName;
            Name = stName;
        }

        public override int GetHashCode()
        {
            return ObjectGuid.GetHashCode() ^ DisplayName.GetHashCode() ^ Name.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            NavigationHistoryItem thatItem = obj as NavigationHistoryItem;
            if (thatItem == null)
            {
                return false;
            }

            // The guid must match exactly, while both names are compared with invariant culture
            // and case ignored.
            return ObjectGuid.Equals(thatItem.ObjectGuid)
                && System.String.Equals(DisplayName, thatItem.DisplayName, StringComparison.InvariantCultureIgnoreCase)
                && System.String.Equals(Name, thatItem.Name, StringComparison.InvariantCultureIgnoreCase);
        }
    }

	/// <summary>
	/// The node is for library pool definitions that are not linked at project library hierarchy level
	/// </summary>
	[DebuggerDisplay("{_poolLibManItem}")]
	class InheritedPoolLibraryTreeNode : LibraryTreeNode
	{
		/// <summary>
		/// Held directly instead of resolved by id, so Item does not go through the model's library
		/// manager.
		/// </summary>
		private readonly ILibManItem _poolLibManItem;
		/// <summary>
		/// Info table supplied by the creator and passed on to every child; this node does not use
		/// the model's table.
		/// </summary>
		private readonly LibraryInfoTable _libraryInfoTable;

		internal InheritedPoolLibraryTreeNode(ILibManItem poolLibManItem, LibraryInfoTable libraryInfoTable, LibraryTreeModel model, LibraryTreeNode parentNode)
			: base(model, parentNode)
		{
			_poolLibManItem = poolLibManItem;
			_libraryInfoTable = libraryInfoTable;
		}

		public override long ItemId
		{
			// Equality and GetIndex work through the pool item's own id.
			get { return _poolLibManItem.Id; }
		}

		public override ILibManItem Item
		{
			get { return _poolLibManItem; }
		}

		protected override LibraryInfo GetLibraryInfo()
		{
			return _libraryInfoTable.GetLibraryInfoOfItem(_poolLibManItem);
		}

		protected override object GetCreationData(ILibManItem item)
		{
			// Children are created from the dependency items themselves, which CreateNewInstance
			// below expects.
			return item;
		}

		protected override LibraryTreeNode CreateNewInstance(object creationData)
		{
            if(creationData is ILibManItem poolLibManItem)
            {
				// Children share this node's table and model and take it as their parent.
				return new InheritedPoolLibraryTreeNode(poolLibManItem, _libraryInfoTable, _model, this);
            }

            Debug.Assert(false, string.Format("Invalid usage of CreateNewInstance(object creationData) with data <{0}>", creationData));
			return null;
		}

		/// <summary>
		/// Pool nodes cannot be deleted; the other operations keep the base defaults.
		/// </summary>
		internal override bool SupportsDelete
		{
			get { return false; }
		}
	}

}
