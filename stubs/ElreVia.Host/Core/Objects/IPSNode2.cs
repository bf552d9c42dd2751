// Stand-in for the IDE's project-structure node, version 2: pasting an object stream under the node.
using System;

namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IPSNode2 : IPSNode
    {
        void PasteFromStream(IPSObjectStream objectStream, EventHandler<PSPasteEventArgs> pasteHandler,
            EventHandler<PSPasteConflictEventArgs> conflictHandler, EventHandler<PSPasteSkipEventArgs> skipHandler);
    }
}
