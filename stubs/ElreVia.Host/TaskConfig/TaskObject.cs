// Stand-in for the IDE's task object: one task below a task configuration, with its kind, priority,
// interval, event, watchdog, task group and POU calls. The task name is the object's name unless
// TaskName sets another.
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.TaskConfig
{
    [TypeGuid("{10f05199-669e-455e-9de8-0a0139563029}")]
    [StorageVersion("3.3.0.0")]
    public class TaskObject : GenericObject2, ITaskObject6
    {
        [DefaultSerialization("TaskName")] private string _stTaskName = string.Empty;
        [DefaultSerialization("Priority")] private string _stPriority = "1";
        [DefaultSerialization("KindOf")] private KindOfTask _kindOf = KindOfTask.Cyclic;
        [DefaultSerialization("Interval")] private string _stInterval = "T#10ms";
        [DefaultSerialization("IntervalUnit")] private string _stIntervalUnit = "ms";
        [DefaultSerialization("Event")] private string _stEvent = string.Empty;
        [DefaultSerialization("ExternalEvent")] private string _stExternalEvent = string.Empty;
        [DefaultSerialization("Watchdog")] private TaskWatchdog _watchdog = new TaskWatchdog();
        [DefaultSerialization("POUs")] private List<PouCall> _pous = new List<PouCall>();
        [DefaultSerialization("EventPOUGuid")] private Guid _eventPOUGuid = Guid.NewGuid();
        [DefaultSerialization("WithinSPSTimeSlicing")] private bool _bWithinSPSTimeSlicing = true;
        [DefaultSerialization("Implicit")] private bool _bImplicit;
        [DefaultSerialization("ParentSynchronTask")] private string _stParentSynchronTask = string.Empty;
        [DefaultSerialization("TaskGroup")] private string _stTaskGroup = "IEC-Tasks";
        [DefaultSerialization("Core")] private int _nCore = -1;
        [DefaultSerialization("AllowEmpty")] private bool _bAllowEmpty;

        public IMetaObject MetaObject { get; set; }

        public string Name => string.IsNullOrEmpty(_stTaskName) ? MetaObject?.Name : _stTaskName;

        /// <summary>A task name other than the object's name; empty for the object's name.</summary>
        public string TaskName { get { return _stTaskName; } set { _stTaskName = value ?? string.Empty; } }

        public string Priority { get { return _stPriority; } set { _stPriority = value; } }
        public KindOfTask KindOf { get { return _kindOf; } set { _kindOf = value; } }
        public string Interval { get { return _stInterval; } set { _stInterval = value; } }
        public string IntervalUnit { get { return _stIntervalUnit; } set { _stIntervalUnit = value; } }
        public string Event { get { return _stEvent; } set { _stEvent = value; } }
        public string ExternalEvent { get { return _stExternalEvent; } set { _stExternalEvent = value; } }
        public IWatchdog Watchdog => _watchdog;
        public IList<IPouObject> POUs => new PouList(_pous);
        public Guid EventPOUGuid => _eventPOUGuid;
        public bool WithinSPSTimeSlicing { get { return _bWithinSPSTimeSlicing; } set { _bWithinSPSTimeSlicing = value; } }
        public bool Implicit { get { return _bImplicit; } set { _bImplicit = value; } }
        public string ParentSynchronTask { get { return _stParentSynchronTask; } set { _stParentSynchronTask = value; } }
        public string TaskGroup { get { return _stTaskGroup; } set { _stTaskGroup = value; } }
        public int Core { get { return _nCore; } set { _nCore = value; } }
        public bool AllowEmpty { get { return _bAllowEmpty; } set { _bAllowEmpty = value; } }

        /// <summary>The called POUs as a comma-separated list of names (for the host program's --set).</summary>
        public string PouNames
        {
            get { return string.Join(",", _pous.ConvertAll(p => p.Name)); }
            set
            {
                _pous.Clear();
                foreach (string st in (value ?? string.Empty).Split(','))
                {
                    if (st.Trim().Length > 0)
                        _pous.Add(new PouCall { Name = st.Trim(), Id = _pous.Count + 1 });
                }
            }
        }

        public IPouObject CreatePOU(string stName)
        {
            long nId = 1;
            foreach (PouCall p in _pous)
                nId = Math.Max(nId, p.Id + 1);
            return new PouCall { Name = stName ?? string.Empty, Id = nId };
        }

        public Guid Namespace => Guid.Empty;
        public IEmbeddedObject[] EmbeddedObjects => null;
        public IUniqueIdGenerator UniqueIdGenerator => null;
        public bool CheckName(string stName) => !string.IsNullOrEmpty(stName);
        public bool CanRename => true;
        public string GetPositionText(long nPosition) => MetaObject?.Name ?? string.Empty;
        public bool AcceptsParentObject(IObject parentObject) => parentObject is ITaskConfigObject;
        public bool AcceptsChildObject(Type childObjectType) => false;
        public int CheckRelationships(IObject parentObject, IObject[] childObjects) => 0;
        public string GetContentString(ref long nPosition, ref int nLength, bool bWord = false) => null;

        /// <summary>The stored POU calls seen as IPouObject.</summary>
        private sealed class PouList : System.Collections.ObjectModel.Collection<IPouObject>
        {
            private readonly List<PouCall> _stored;

            public PouList(List<PouCall> stored)
            {
                _stored = stored;
                foreach (PouCall p in stored)
                    Items.Add(p);
            }

            protected override void InsertItem(int index, IPouObject item) { _stored.Insert(index, (PouCall)item); base.InsertItem(index, item); }
            protected override void RemoveItem(int index) { _stored.RemoveAt(index); base.RemoveItem(index); }
            protected override void SetItem(int index, IPouObject item) { _stored[index] = (PouCall)item; base.SetItem(index, item); }
            protected override void ClearItems() { _stored.Clear(); base.ClearItems(); }
        }
    }
}
