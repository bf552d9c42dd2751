/*
 * Presents one breakpoint as a read-only leaf row of the breakpoint table. The constructor
 * captures the POU, location, condition and hit-count condition texts once. UpdateInstancePath and
 * UpdateTaskList compute the instance-path and task texts at construction and again when
 * BreakpointModel handles a change. GetValue maps the eight column indices either to these cached
 * strings or to values read live from the breakpoint: the image, the hit count, the
 * data-breakpoint variable and the watchpoint time. Data breakpoints show their variable in the
 * POU column and leave the instance path empty.
 */
using System.Drawing;
using System.Linq;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.Breakpoints
{
    class BreakpointNode : ITreeTableNode2
    {
        #region Fields
        IBP5 _bp;
        string _stPOU;
        string _stLocation;
        string _stInstancePath;
        string _stTasks;
        string _stCondition;
        string _stHitCountCondition;

        /// <summary>
        /// These indices must match the order in which BreakpointModel adds its columns.
        /// </summary>
        const int COLIDX_POU_OR_VARIABLE = 0;
        const int COLIDX_LOCATION = 1;
        const int COLIDX_INSTANCEPATH = 2;
        const int COLIDX_TASKS = 3;
        const int COLIDX_CONDITION = 4;
        const int COLIDX_HITCOUNTCONDITION = 5;
        const int COLIDX_CURRENTHITCOUNT = 6;
        const int COLIDX_LASTWPVALUEUPDATE = 7;
        #endregion

        #region Constructor
        public BreakpointNode(IBP bp)
        {
            if (bp == null)
                throw new System.ArgumentNullException("bp");
            BreakpointHelper bh = new BreakpointHelper();
            _bp = bp as IBP5;
            // A data breakpoint gets no POU text. Its POU column is filled from the watched
            // variable in GetValue instead.
            if (_bp.IsDataBreakpoint())
            {
                _stPOU = string.Empty;
            }
            else
            {
                _stPOU = bh.GetPOUName(bp);
            }
            _stLocation = bh.GetLocationText(bp);
            _stCondition = string.Empty;
            if (_bp != null)
                _stCondition = _bp.Condition;

            // A null or empty condition is shown as the localized "Always" text.
            if (string.IsNullOrEmpty(_stCondition))
                _stCondition = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "Always");

            _stHitCountCondition = bh.GetHitCountConditionText(bp);

            UpdateInstancePath();
            UpdateTaskList();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Starts from the localized "Any" text, and only an IBP6 with at least one instance path
        /// replaces it. Example: paths p1 and p2 become "p1; p2", each first passed through
        /// StripResourceFromInstancePath.
        /// </summary>
        internal void UpdateInstancePath()
        {
            _stInstancePath = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "Any");
            if (_bp is IBP6)
            {
                IBP6 bp6 = _bp as IBP6;
                if(bp6.InstancePaths.Count() > 0)
                {
                    LStringBuilder instancePathText = new LStringBuilder();
                    bool bFirst = true;
                    foreach(string path in bp6.InstancePaths)
                    {
                        // The separator goes before every path except the first, so the text has
                        // no trailing "; ".
                        if (bFirst) bFirst = false;
                        else instancePathText.Append("; ");
                        instancePathText.Append(InstancePathHelper.StripResourceFromInstancePath(path));
                    }                    
                    _stInstancePath = instancePathText.ToString();
                }
            }
        }

        /// <summary>
        /// Handles three cases. Null Tasks gives "Any", an empty array gives "None", and otherwise
        /// the names are joined with ", ", so {T1, T2, T3} gives "T1, T2, T3".
        /// </summary>
        internal void UpdateTaskList()
        {
            if (_bp.Tasks != null)
            {
                if (_bp.Tasks.Length > 0)
                {
                    _stTasks = _bp.Tasks[0];
                    for (int i = 1; i < _bp.Tasks.Length; i++)
                    {
                        _stTasks += ", " + _bp.Tasks[i];
                    }
                }
                else
                {
                    _stTasks = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "None");
                }
            }
            else
            {
                _stTasks = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "Any");
            }
        }
        #endregion

        #region Properties
        public IBP BP
        {
            get
            {
                return _bp;
            }
        }
        #endregion

        #region ITreeTableNode Members

        public bool HasChildren
        {
            get
            {
                return false;
            }
        }

        public int ChildCount
        {
            get
            {
                return 0;
            }
        }

        public object GetValue(int nColumnIndex)
        {
            switch (nColumnIndex)
            {
                case COLIDX_POU_OR_VARIABLE:
                    // The image is read from the breakpoint on every call, so it follows state
                    // changes without the row being rebuilt.
                    Image image = _bp.BPImage;
                    if (_bp.IsDataBreakpoint())
                    {
                        return new IconLabelTreeTableViewCellData(image, Common.GetVariableName(_bp.Data));
                    }
                    else
                    {
                        return new IconLabelTreeTableViewCellData(image, _stPOU);
                    }
                case COLIDX_LOCATION:
                    if (_bp.IsDataBreakpoint())
                    {
                        // The watched data is inserted into the localized WhenVariableChanges
                        // format text.
                        return string.Format(Strings.WhenVariableChanges, _bp.Data);
                    }
                    else
                    {
                        return _stLocation;
                    }
                case COLIDX_INSTANCEPATH:
                    {
                        if (_bp.IsDataBreakpoint())
                        {
                            return string.Empty;
                        }
                        else
                        {
                            return _stInstancePath;
                        }
                    }
                case COLIDX_TASKS:
                    return _stTasks;
                case COLIDX_CONDITION:
                    return _stCondition;
                case COLIDX_HITCOUNTCONDITION:
                    return _stHitCountCondition;
                case COLIDX_CURRENTHITCOUNT:
                    // Read live, unlike the cached texts, so the count is current whenever the
                    // cell is read.
                    return _bp.CurrentHitCount;
                case COLIDX_LASTWPVALUEUPDATE:
                    {
                        IBP4 bp4 = _bp as IBP4;
                        string wpVal = string.Empty;
                        // Only watchpoints fill this column. A time later than DateTime.MinValue
                        // means the point has executed; otherwise the not-reached text is shown.
                        // All other breakpoints get an empty string.
                        if (bp4 != null && bp4.Watchpoint)
                        {
                            if (bp4.LastExecuted > System.DateTime.MinValue)
                            {
                                wpVal = bp4.LastExecuted.ToString();
                            }
                            else
                            {
                                wpVal = Strings.ExecutionpointNotReached;
                            }
                        }
                        return wpVal;
                    }
                default:
                    // Any index outside 0 to 7 is rejected.
                    throw new System.ArgumentOutOfRangeException("nColumnIndex");
            }
        }

        public void SetValue(int nColumnIndex, object value)
        {
            // Every cell is read-only, which matches IsEditable returning false for all columns.
            throw new System.InvalidOperationException("This cell is read-only.");
        }

        /// <summary>
        /// Rows are leaves, so there is no child index, no child to look up and nothing to swap.
        /// </summary>
        public int GetIndex(ITreeTableNode node)
        {
            return -1;
        }

        public void SwapChildren(int nIndex1, int nIndex2)
        {
            // intentionally left blank
        }

        public ITreeTableNode GetChild(int nIndex)
        {
            throw new System.ArgumentOutOfRangeException("nIndex");
        }

        public bool IsEditable(int nColumnIndex)
        {
            return false;
        }

        public ITreeTableNode Parent
        {
            get
            {
                return null;
            }
        }

        #endregion

        #region ITreeTableNode2 Members

        /// <summary>
        /// Returns the same breakpoint information text for every column, ignoring the column
        /// index.
        /// </summary>
        public string GetToolTipText(int nColumnIndex)
        {
            BreakpointHelper bh = new BreakpointHelper();
            return bh.GetInformation(_bp);
        }

        #endregion
    }
}
