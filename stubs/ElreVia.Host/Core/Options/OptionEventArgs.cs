// Stand-in for the IDE's option change notification.
using System;

namespace PELTELOR.ElreVia.Core.Options
{
    public delegate void OptionEventHandler(object sender, OptionEventArgs e);

    public class OptionEventArgs : EventArgs
    {
        public OptionEventArgs(IOptionKey optionKey) { OptionKey = optionKey; }
        public IOptionKey OptionKey { get; }
    }
}
