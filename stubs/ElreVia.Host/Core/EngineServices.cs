// Stand-in for the IDE's engine (part): the temporary file service and calls on the primary thread
// (the frame's thread when a window is shown, else the caller's).
using System;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Core
{
    public partial class Engine
    {
        public ITemporaryFileService TemporaryFileService { get; } = new TemporaryFileService();

        public object InvokeInPrimaryThread(Delegate method, object[] args, bool bAsync)
        {
            Form form = ComponentModel.ComponentModel.Singleton.FrameForm?.Form;
            if (bAsync && form != null && form.IsHandleCreated)
            {
                form.BeginInvoke(method, args);
                return null;
            }
            return InvokeInPrimaryThread(method, args);
        }

        public object InvokeInPrimaryThread(Delegate method, object[] args)
        {
            Form form = ComponentModel.ComponentModel.Singleton.FrameForm?.Form;
            if (form != null && form.InvokeRequired)
                return form.Invoke(method, args);
            return method.DynamicInvoke(args);
        }
    }
}
