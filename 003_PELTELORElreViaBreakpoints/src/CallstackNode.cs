/*
 * Presents one frame of a call stack as a read-only leaf row with POU, location and instance-path
 * columns. The first constructor handles a frame that has a project object: it looks up the POU
 * names and turns the code position into location text. That text is "RETURN" at the implicit
 * return position and "???" when a lookup fails. The second constructor builds a hidden-code frame
 * without a project object and takes its name from the compiled POU. The row icon depends on the
 * application state, the frame index and the Activated flag, and CallstackViewNodeData carries the
 * HiddenCode flag into the cell data of the first column.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.Breakpoints
{
    class CallstackNode : ITreeTableNode
    {
        #region Fields        
        int _nProjectHandle;
        Guid _objectGuid;        
        long _nPosition;
        int _nLength;
        string _stPOUFullName;
        string _stPOUName;
        string _stLocation;
        IDataLocationInformation _dlInfo;
        /// <summary>
        /// Position of the frame in the stack. Index 0 gets the current-statement icon.
        /// </summary>
        int _nIndex;
        bool _bActivated;
        /// <summary>
        /// A row shows no icon unless this state is Loaded.
        /// </summary>
        PELTELOR.ElreVia.Core.Online.ApplicationState _applicationState;


        const int COLIDX_POU = 0;
        const int COLIDX_LOCATION = 1;
        const int COLIDX_INSTANCEPATH = 2;

        /// <summary>
        /// Shared by all rows and loaded once in the static constructor.
        /// </summary>
        static readonly Image IMAGE_FIRST;
        static readonly Image IMAGE_ACTIVATED;
        #endregion

        #region Constructor
        static CallstackNode()
        {
            System.Drawing.Icon iconFirst = APEnvironment.Engine.ResourceManager.GetIcon(typeof(BreakpointNode), "PELTELOR.ElreVia.Breakpoints.Resources.ShowCurrentStatementSmall.ico");
            System.Drawing.Icon iconActivated = APEnvironment.Engine.ResourceManager.GetIcon(typeof(BreakpointNode), "PELTELOR.ElreVia.Breakpoints.Resources.CurrentCallStackSmall.ico"); 

            // The icons are converted to bitmaps because the cell data takes an Image.
            IMAGE_FIRST = System.Drawing.Bitmap.FromHicon(iconFirst.Handle);
            IMAGE_ACTIVATED = System.Drawing.Bitmap.FromHicon(iconActivated.Handle);
        }

        public CallstackNode(int nProjectHandle, Guid objectGuid, long nPosition, int nLength, IDataLocationInformation dlInfo, int nIndex, PELTELOR.ElreVia.Core.Online.ApplicationState state)
        {
            _nProjectHandle = nProjectHandle;
            _objectGuid = objectGuid;
            _nPosition = nPosition;
            _nLength = nLength;
            _dlInfo = dlInfo;
            _nIndex = nIndex;
            _applicationState = state;

            // Deferred calculation is needed only when the location information is an
            // IDataLocationInformation2 that reports the instance path as not available at once.
            // Any other location information counts as immediate.
            NeedsInstancePathCalculation = false;
            if (dlInfo is IDataLocationInformation2)
            {
                NeedsInstancePathCalculation = !(dlInfo as IDataLocationInformation2).InstancePathAvailableImmediate;
            }

            try
            {
                // If either lookup fails, both names become "???", so the row still displays.
                _stPOUFullName = APEnvironment.ObjectMgr.GetFullName(_nProjectHandle, _objectGuid);
                _stPOUName = APEnvironment.ObjectMgr.GetMetaObjectStub(_nProjectHandle, _objectGuid).Name;
            }
            catch
            {
                _stPOUFullName = "???";
                _stPOUName = "???";
            }
            try
            {
                long returnPosition;
                int returnLength;
                // "RETURN" is used only when the object has an implicit return position and it
                // equals this frame's position exactly. Otherwise the object itself translates the
                // position into text.
                if (APEnvironment.BPMgr.GetImplicitReturnPosition(_nProjectHandle, _objectGuid, out returnPosition, out returnLength) &&
                    returnPosition == _nPosition)
                {
                    _stLocation = "RETURN";
                }
                else
                {
                    IMetaObject mob = APEnvironment.ObjectMgr.GetObjectToRead(_nProjectHandle, _objectGuid);
                    Debug.Assert(mob != null);
                    _stLocation = mob.Object.GetPositionText(_nPosition);
                    // Null or empty position text is shown as "???", and so is any exception
                    // during the lookup.
                    if (_stLocation == null || _stLocation == string.Empty)
                    {
                        _stLocation = "???";
                    }
                }
            }
            catch
            {
                _stLocation = "???";
            }

            HiddenCode = false;
        }

        /// <summary>
        /// Builds a hidden-code frame. Handle -1, an empty GUID and a position and length of -1
        /// mark that no project object exists, and the location column stays empty.
        /// </summary>
        public CallstackNode(IDataLocationInformation dlInfo, int nIndex, PELTELOR.ElreVia.Core.Online.ApplicationState state)
        {
            HiddenCode = true;
            _nProjectHandle = -1;
            _objectGuid = System.Guid.Empty;
            _nPosition = -1;
            _nLength = -1;
            _dlInfo = dlInfo;
            _nIndex = nIndex;
            _applicationState = state;

            NeedsInstancePathCalculation = false;
            if (dlInfo is IDataLocationInformation2)
            {
                NeedsInstancePathCalculation = !(dlInfo as IDataLocationInformation2).InstancePathAvailableImmediate;
            }

            try
            {
                // Any failure reading the compiled POU name falls back to "???", including a null
                // dlInfo or CompiledPOU.
                _stPOUFullName = dlInfo.CompiledPOU.Name;
                _stPOUName = _stPOUFullName;
            }
            catch
            {
                _stPOUFullName = "???";
                _stPOUName = "???";
            }
            _stLocation = string.Empty;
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
                case COLIDX_POU:      
                    IconLabelTreeTableViewCellData iconLabelData = null;
                    
                    // The icon is chosen in this order. No icon is shown unless the state is
                    // Loaded. Then the first frame gets the current-statement icon even if another
                    // frame is activated. Then an activated frame gets the activated icon, and any
                    // other frame gets none.
                    if(State != PELTELOR.ElreVia.Core.Online.ApplicationState.Loaded)
                    {
                        iconLabelData = new CallstackViewNodeData(null, _stPOUFullName, HiddenCode);
                    }
                    else if (_nIndex == 0)
                    {
                        iconLabelData = new CallstackViewNodeData(IMAGE_FIRST, _stPOUFullName, HiddenCode);
                    }
                    else if (_bActivated)
                    {
                        iconLabelData = new CallstackViewNodeData(IMAGE_ACTIVATED, _stPOUFullName, HiddenCode);
                    }
                    else
                    {
                        iconLabelData = new CallstackViewNodeData(null, _stPOUFullName, HiddenCode);
                    }
                    return iconLabelData;
                case COLIDX_LOCATION:
                    return _stLocation;
                case COLIDX_INSTANCEPATH:
                    // The availability flag is read on each call, not taken from
                    // NeedsInstancePathCalculation, so this column follows the location
                    // information's current value.
                    if (_dlInfo is IDataLocationInformation2 && (_dlInfo as IDataLocationInformation2).InstancePathAvailableImmediate == false)
                    {
                        return PELTELOR.ElreVia.Breakpoints.Strings.ViewCallstackInstPathProcessing;
                    }
                    else
                    {
                        return _dlInfo.InstancePath;
                    }
                default:
                    throw new System.ArgumentOutOfRangeException("nColumnIndex");
            }
        }

        public void SetValue(int nColumnIndex, object value)
        {
            throw new System.InvalidOperationException("This cell is read-only.");
        }

        public int  GetIndex(ITreeTableNode node)
        {
 	        return -1;
        }

        public void  SwapChildren(int nIndex1, int nIndex2)
        {
            // intentionally left blank
        }

        public ITreeTableNode  GetChild(int nIndex)
        {
 	        throw new System.ArgumentOutOfRangeException("nIndex");
        }

        public bool  IsEditable(int nColumnIndex)
        {
            return false;
        }

        public ITreeTableNode  Parent
        {
 	        get
            {
                return null;
            }
        }

        #endregion

        #region Properties
        public int ProjectHandle
        {
            get
            {
                return _nProjectHandle;
            }
        }

        public Guid ObjectGuid
        {
            get
            {
                return _objectGuid;
            }
        }

        /// <summary>
        /// Can be set after construction, but the location text computed from the original position
        /// is not recomputed.
        /// </summary>
        public long Position
        {
            get
            {
                return _nPosition;
            }
            set
            {
                _nPosition = value;
            }
        }

        public int PositionLength
        {
            get
            {
                return _nLength;
            }
        }

        /// <summary>
        /// Comes from the location information's EditorInstancePath, and CallstackView passes it on
        /// when opening the online editor.
        /// </summary>
        public string FullInstancePath
        {
            get
            {
                return _dlInfo.EditorInstancePath;
            }
        }

        internal IDataLocationInformation LocationInformation
        {
            get
            {
                return _dlInfo;
            }
        }

        public bool Activated
        {
            get
            {
                return _bActivated;
            }
            set
            {
                // Hidden-code frames ignore activation, so they never get the activated icon.
                if (!HiddenCode)
                {
                    _bActivated = value;
                }
            }
        }

        public PELTELOR.ElreVia.Core.Online.ApplicationState State
        {
            get
            {
                return _applicationState;
            }
            set
            {
                _applicationState = value;
            }
        }

        /// <summary>
        /// Backs NeedsInstancePathCalculation. It is true when the instance path was not available
        /// at construction, and CallstackView clears it under a lock on the node.
        /// </summary>
        bool _bDeferInstancePathCalculation;

        internal bool NeedsInstancePathCalculation
        {
            get
            {
                return _bDeferInstancePathCalculation;
            }
            set
            {
                _bDeferInstancePathCalculation = value;
            }
        }

        internal bool HiddenCode
        {
            get;
            set;
        }
        #endregion
    }

    /// <summary>
    /// Icon-and-label cell data for the POU column, extended with the frame's HiddenCode flag.
    /// </summary>
    class CallstackViewNodeData : IconLabelTreeTableViewCellData
    {
        public CallstackViewNodeData(Image image, object label, bool bHiddenCode) 
            :base(image, label)
        {
            this.HiddenCode = bHiddenCode;
        }

        internal bool HiddenCode
        {
            get;
            set;
        }
    }
}
