/*
 * Event arguments carrying the breakpoint that a set, cleared or changed event reports.
 */
using System;

namespace PELTELOR.ElreVia.Breakpoints
{
    public delegate void BPEventHandler(object sender, BPEventArgs e);

    public class BPEventArgs : EventArgs
    {
        public BPEventArgs(IBP breakpoint)
        {
            Breakpoint = breakpoint;
        }

        public IBP Breakpoint { get; }
    }
}
