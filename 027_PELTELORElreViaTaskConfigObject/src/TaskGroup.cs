/*
 * Holds one task group as four serialized values, name, core and the default and check flags, and
 * ObjectEquals compares all four.
 */
using System;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.TaskConfig;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.TaskConfigObject
{
    [TypeGuid("{3F0B8E27-6C41-4D9A-9E52-B7A1C4D80E63}")]
    [StorageVersion("3.5.12.0")]
    public class TaskGroup : ITaskGroup
    {

        /// <summary>
        /// Stores the values as given; TaskConfigObject uses this form for its fallback group
        /// "IEC-Tasks" on core -1.
        /// </summary>
        public TaskGroup(string stGroupname, int nCore, Boolean fDefaultGroup, Boolean fCheckGroup)
        {

            Groupname = stGroupname;
            Core = nCore;
            DefaultGroup = fDefaultGroup;
            CheckGroup = fCheckGroup;
        }

        /// <summary>
        /// Leaves Groupname null, Core 0 and both flags false; CreateTaskGroup returns groups made
        /// this way.
        /// </summary>
        public TaskGroup()
        {
        }

        /// <summary>
        /// True only for another TaskGroup with equal flags, core and case-sensitive name; null or
        /// any other type gives false.
        /// </summary>
        public bool ObjectEquals(object obj)
        {
            TaskGroup to = obj as TaskGroup;
            if (to == null)
            {
                return false;
            }
            else
            {
                return to.CheckGroup == CheckGroup &&
                    to.DefaultGroup == DefaultGroup &&
                    to.Groupname == Groupname &&
                    to.Core == Core;
            }

        }

        #region ITaskGroup interface
        [DefaultSerialization("Groupname")]
        public string Groupname { get; set; }

        [DefaultSerialization("Core")]
        public int Core { get; set; }

        [DefaultSerialization("CheckGroup")]
        public Boolean CheckGroup { get; set; }

        [DefaultSerialization("DefaultGroup")]
        public Boolean DefaultGroup { get; set; }
        #endregion
    }

}
