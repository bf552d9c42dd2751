// Stand-in for the IDE's dialog helper (PELTELOR.ElreVia.Controls.Common): keeps the position and
// size of a dialog per state guid for the run.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Controls.Common
{
    public static class DialogHelper
    {
        private static readonly Dictionary<Guid, Rectangle> s_states = new Dictionary<Guid, Rectangle>();

        public static void StoreState(Form form, Guid stateGuid)
        {
            lock (s_states)
                s_states[stateGuid] = form.Bounds;
        }

        public static void RestoreStateWithPosition(Form form, Guid stateGuid)
        {
            lock (s_states)
            {
                if (s_states.TryGetValue(stateGuid, out Rectangle bounds))
                {
                    form.StartPosition = FormStartPosition.Manual;
                    form.Bounds = bounds;
                }
            }
        }
    }
}
