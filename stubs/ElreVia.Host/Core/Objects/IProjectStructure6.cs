// Stand-in for the IDE's project structure, version 6: object streams, and pasting one at the top
// of the project.
using System;

namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IProjectStructure6 : IProjectStructure
    {
        IPSObjectStream CreateObjectStream();
        void PasteFromStream(IPSObjectStream objectStream, EventHandler<PSPasteEventArgs> pasteHandler,
            EventHandler<PSPasteConflictEventArgs> conflictHandler, EventHandler<PSPasteSkipEventArgs> skipHandler);
    }
}
