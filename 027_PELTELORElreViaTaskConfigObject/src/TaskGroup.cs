using System;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.TaskConfig;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.TaskConfigObject
{
    /// <summary>
    /// A named task group bound to a core; equality compares all four fields.
    /// </summary>
    public class TaskGroup : ITaskGroup
    {

        public TaskGroup(string stGroupname, int nCore, Boolean fDefaultGroup, Boolean fCheckGroup)
        {

            Groupname = stGroupname;
            Core = nCore;
            DefaultGroup = fDefaultGroup;
            CheckGroup = fCheckGroup;
        }

        public TaskGroup()
        {
        }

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
        public string Groupname { get; set; }

        public int Core { get; set; }

        public Boolean CheckGroup { get; set; }

        public Boolean DefaultGroup { get; set; }
        #endregion
    }

}
