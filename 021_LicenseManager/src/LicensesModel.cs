/*
 * Builds a one-column tree-table model of license containers with their licenses, or a single
 * placeholder row while licenses are being loaded. Each dictionary entry becomes a root
 * ContainerNode, which filters its licenses and wraps the rest in LicenseNode children; none of
 * the nodes can be edited. The container icon comes from the container kind chosen in the context,
 * not from the container object, and each license icon from the license state. LicenseNode also
 * offers formatted detail strings that fall back to a not-available resource text when a value is
 * missing or zero.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.LicenseManagement;
using System.Drawing;
using System.Linq;

namespace LicenseManager
{
	internal class LicensesModel : AbstractTreeTableModel
	{
        /// <summary>
        /// Every container gets the same dongle flag, derived once from context.Container; root
        /// nodes follow the dictionary's enumeration order.
        /// </summary>
        internal LicensesModel(IDictionary<ILicenseContainer3, IEnumerable<ILicenseInfo>> containerToLicenses, ILicenseContext context)
        {
            UnderlyingModel.AddColumn("Licenses", HorizontalAlignment.Left,
                IconLabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox, false);
            
            foreach (var entry in containerToLicenses)
            {
                var containerNode = new ContainerNode(null, entry.Key, entry.Value, context.Container == LicenseContainer.Dongle);
                UnderlyingModel.AddRootNode(containerNode);
            }
        }

        /// <summary>
        /// Placeholder model holding one PleaseWaitNode row and no license data.
        /// </summary>
        internal LicensesModel()
        {
            UnderlyingModel.AddColumn("Licenses", HorizontalAlignment.Left,
                IconLabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox, false);

            UnderlyingModel.AddRootNode(new PleaseWaitNode());
        }
    }

    /// <summary>
    /// Leaf row with a fixed waiting message and no icon; its structural members report no parent
    /// and no children.
    /// </summary>
    internal class PleaseWaitNode : ITreeTableNode
    {
        public bool HasChildren
        {
            get { return false; }
        }

        public int ChildCount
        {
            get { return 0; }
        }

        public ITreeTableNode Parent
        {
            get { return null; }
        }

        public ITreeTableNode GetChild(int nIndex)
        { return null; }

        public int GetIndex(ITreeTableNode node)
        { return 0; }

        public object GetValue(int nColumnIndex)
        {
            return new IconLabelTreeTableViewCellData(null, "Please wait until the licenses are loaded. This may take a few seconds.");
        }

        public bool IsEditable(int nColumnIndex)
        { return false; }

        public void SetValue(int nColumnIndex, object value)
        { }

        public void SwapChildren(int nIndex1, int nIndex2)
        { }
    }

    /// <summary>
    /// Root row for one license container; its children are fixed at construction and never change
    /// afterwards.
    /// </summary>
    internal class ContainerNode : ITreeTableNode
    {
        private readonly ITreeTableNode _parent;
        private readonly IList<ITreeTableNode> _children;
        private readonly bool _isDongle;

        /// <summary>
        /// Converted once from resource icons and shared by all container nodes.
        /// </summary>
        private static readonly Image IMAGE_DONGLE = Bitmap.FromHicon(Properties.Resources.dongle.Handle);
        private static readonly Image IMAGE_SOFTCONTAINER = Bitmap.FromHicon(Properties.Resources.ELREVIA_Container.Handle);

        internal ILicenseContainer3 Container { get; private set; }

        internal ContainerNode(ITreeTableNode parent, ILicenseContainer3 container, IEnumerable<ILicenseInfo> licenses, bool isDongle)
        {
            _parent = parent;
            Container = container;
            _isDongle = isDongle;

            // Copies the sequence so the removals below act on a private list.
            var licenseList = new List<ILicenseInfo>(licenses);
            // Drops a not-activated license when another entry with the same firm and product code
            // is in any other state; walking backwards keeps the indices still to be visited valid
            // after RemoveAt. Example: [Valid F1/P7, NotActivated F1/P7, NotActivated F2/P9]
            // becomes [Valid F1/P7, NotActivated F2/P9]; two not-activated entries without an
            // active counterpart both stay.
            for(int i = licenseList.Count - 1; i >= 0; i--)
            {
                if (licenseList[i].State == LicenseState.NotActivated)
                {
                    for (int j = 0; j < licenseList.Count; j++)
                    {
                        if (licenseList[j].FirmCode == licenseList[i].FirmCode &&
                            licenseList[j].ProductCode == licenseList[i].ProductCode &&
                            licenseList[j].State != LicenseState.NotActivated)
                        {
                            licenseList.RemoveAt(i);
                            break;
                        }
                    }
                }
			}

            var children = new List<ITreeTableNode>();
            // Hidden licenses are skipped before any node is created.
            foreach (var license in from license in licenseList
                     where !license.IsHiddenLicense()
                     select license)
            {
                children.Add(new LicenseNode(license, this));
                // For this one product code and feature map combination a second, virtual entry
                // with its own name and description follows the real one, so ChildCount can exceed
                // the number of licenses shown.
                if (license.ProductCode == 4128u && license.FeatureMap == 3)
                {
                    ILicenseInfo newLicense = new VirtualLicenseInfoWrapper(license, "ELREVIA Modbus TCP Master SL", "A full version of the ELREVIA Modbus TCP Master");
                    children.Add(new LicenseNode(newLicense, this));
                }
            }

            _children = children;
        }

        public bool HasChildren
        {
            get { return _children.Any(); }
        }

        public int ChildCount
        {
            get { return _children.Count; }
        }

        public ITreeTableNode Parent
        {
            get { return _parent; }
        }

        public ITreeTableNode GetChild(int nIndex)
        { return _children[nIndex]; }

        /// <summary>
        /// Returns -1 for a node that is not among the children.
        /// </summary>
        public int GetIndex(ITreeTableNode node)
        { return _children.IndexOf(node); }

        public object GetValue(int nColumnIndex)
        {
            // The label is the container's ToString text.
            return new IconLabelTreeTableViewCellData(_isDongle ? IMAGE_DONGLE : IMAGE_SOFTCONTAINER, Container.ToString());
        }

        public bool IsEditable(int nColumnIndex)
        { return false; }

        public void SetValue(int nColumnIndex, object value)
        { }

        public void SwapChildren(int nIndex1, int nIndex2)
        { }
    }

    /// <summary>
    /// Leaf row for one license; the internal properties turn license fields into display strings.
    /// </summary>
    internal class LicenseNode : ITreeTableNode
    {
        private static readonly Image IMAGE_GREEN = Bitmap.FromHicon(Properties.Resources.Green.Handle);
        private static readonly Image IMAGE_YELLOW = Bitmap.FromHicon(Properties.Resources.Yellow.Handle);
        private static readonly Image IMAGE_RED = Bitmap.FromHicon(Properties.Resources.Red.Handle);

        private ILicenseInfo _license;

        /// <summary>
        /// A null license throws at once, so every member below can use _license without checks.
        /// </summary>
        internal LicenseNode(ILicenseInfo license, ITreeTableNode parent = null)
        {
            if (license == null)
            {
                throw new ArgumentNullException("license");
            }
            _license = license;
            // Parent is the container passed in, or null when none is given.
            Parent = parent;
        }

        /// <summary>
        /// Only column 0 exists. Valid shows green, Expired yellow, and NotActivated or any other
        /// state red.
        /// </summary>
        public object GetValue(int nColumnIndex)
        {
            if (nColumnIndex != 0)
            {
                throw new ArgumentOutOfRangeException("nColumnIndex");
            }

            Image icon;
            switch (_license.State)
            {
                case LicenseState.Valid:
                    icon = IMAGE_GREEN;
                    break;
                case LicenseState.Expired:
                    icon = IMAGE_YELLOW;
                    break;
                case LicenseState.NotActivated:
                default:
                    icon = IMAGE_RED;
                    break;
            }

            return new IconLabelTreeTableViewCellData(icon, _license.Name);
        }

        public int GetIndex(ITreeTableNode node)
        { return -1; }

        public bool IsEditable(int nColumnIndex) { return false;}

        /// <summary>
        /// Unlike the other node types, which ignore these calls, this node throws on edit, swap
        /// and child access.
        /// </summary>
        public void SetValue(int nColumnIndex, object value)
        {
            throw new InvalidOperationException("This node is read-only.");
        }
        public void SwapChildren(int nChildIndex1, int nChildIndex2)
        {
            throw new ArgumentOutOfRangeException("nChildIndex1");
        }

        public bool HasChildren
        {
            get { return false; }
        }

        public int ChildCount
        {
            get { return 0; }
        }

        public ITreeTableNode Parent { get; }

        public ITreeTableNode GetChild(int nIndex)
        {
            throw new ArgumentOutOfRangeException("nIndex");
        }

        internal string Name
        {
            get { return _license.Name ?? Properties.Resources.NA; }
        }

        internal string Company
        {
            get { return _license.Company ?? Properties.Resources.NA; }
        }

        internal string UnitCounter
        {
            // Only a counter above zero is shown as a number; zero gives the not-available text.
            get { return _license.UnitCounter > 0 ? _license.UnitCounter.ToString() : Properties.Resources.NA; }
        }

        internal string Quantity
        {
            get
            {
                uint q;
                string unit;
                // Success is signalled by the return value; for example 10 with unit U gives "10
                // (U)".
                if (_license.GetQuantity(out q, out unit))
                {
                    return string.Format("{0} ({1})", q, unit);
                }
                return Properties.Resources.NA;
            }
        }

        internal string UsagePeriod
        {
            // For example 30 gives "30 " followed by the Days resource text.
            get { return _license.UsagePeriod > 0 ? (_license.UsagePeriod + " " + Properties.Resources.Days) : Properties.Resources.NA; }
        }

        internal string FeatureMap
        {
            // Formatted as at least four uppercase hex digits: 3 gives "0003", 255 gives "00FF".
            get { return _license.FeatureMap > 0 ? string.Format("{0:X4}", _license.FeatureMap) : Properties.Resources.NA; }
        }

        internal string ActivationTime
        {
            // DateTime.MinValue marks an unset time; other values use the current culture's
            // default format.
            get { return _license.ActivationTime != DateTime.MinValue ? _license.ActivationTime.ToString() : Properties.Resources.NA; }
        }

        internal string ExpirationTime
        {
            get { return _license.ExpirationTime != DateTime.MinValue ? _license.ExpirationTime.ToString() : Properties.Resources.NA; }
        }

        internal string FirmCode
        {
            get { return _license.FirmCode.ToString(); }
        }

        internal string ProductCode
        {
            get { return _license.ProductCode.ToString(); }
        }

        internal string Description
        {
            get { return _license.Description ?? Properties.Resources.NA; }
        }

        internal string ActivationUrl
        {
            // Passed through without the not-available fallback, so it can be null.
            get { return _license.ActivationUrl; }
        }
    }
}
