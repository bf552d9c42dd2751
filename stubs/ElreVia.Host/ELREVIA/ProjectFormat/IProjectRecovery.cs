// Stand-in for the IDE's project recovery overlay (ELREVIA.ProjectFormat): unsaved working files
// of a crashed session. The host never recovers, so none is passed.
using System;
using System.IO;

namespace ELREVIA.ProjectFormat
{
    public interface IProjectRecovery
    {
        bool IsDeletedObject(string stEntryName);
        bool ExistsAuxiliary(string stEntryName);
        void IterateWorkingFolder(Action<string> action);
        Stream GetStreamSharedStorageString();
        Stream GetStreamSharedStorageSchema();
        Stream GetStream(string stEntryName);
    }
}
