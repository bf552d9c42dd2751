// Stand-in for the IDE's project-structure object stream: entries read from a copy stream, or
// collected to be pasted into a project.
using System;
using System.IO;

namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IPSObjectStream
    {
        /// <summary>Reads every entry of the stream through the archive reader of that type guid.</summary>
        void Read(Stream stream, Guid archiveReaderGuid);
        /// <summary>The profile the stream was written for; null when it names none.</summary>
        void GetProfile(out Profile profile, out string stProfileName);
        int EntryCount { get; }
        IPSObjectStreamEntry GetEntry(int nIndex);
        void AddEntry(IPSObjectStreamEntry entry);
    }

    public interface IPSObjectStream2 : IPSObjectStream
    {
        void Read(Stream stream, Guid archiveReaderGuid, bool bKeepUnknownObjects);
    }
}
