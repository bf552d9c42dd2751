// Stand-in for the IDE's calls into user32 (PELTELOR.ElreVia.PInvoke): managed bodies for Linux.
using System.Threading;

namespace PELTELOR.ElreVia.PInvoke
{
    public static class User32
    {
        /// <summary>user32's WaitMessage sleeps until a window message arrives; here a short sleep,
        /// after which the caller's Application.DoEvents handles what has arrived.</summary>
        public static bool WaitMessage()
        {
            Thread.Sleep(10);
            return true;
        }

        /// <summary>user32's MessageBeep plays a system sound; here nothing sounds.</summary>
        public static bool MessageBeep(uint uType)
        {
            return true;
        }
    }
}
