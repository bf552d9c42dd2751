// Stand-in for the IDE's V3 project format interfaces (ELREVIA.ProjectFormat): the zip project file
// of part 022's V3ProjectFormat.
using System;
using System.Collections.Generic;
using System.IO;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.ComponentModel;

namespace ELREVIA.ProjectFormat
{
    public interface IV3ProjectFormat
    {
        void Load();
        void Save(IArchiveReporter2 reporter);
        void Save(IProjectContext context, IArchiveReporter2 reporter);
        void Close();
        void Verify(string path, IEnumerable<Guid> projectAttributes, IProjectVerificationInformation projectVerificationInformation);
        IProfileInformation ProfileInformation { get; set; }
        IEncryptionStrategy EncryptionStrategy { get; }
        void EnableEncryption(string stPassword);
        void DisableEncryption();
        bool ExistsAuxiliary(string name);
        void PutAuxiliary(string name, Stream readableStream);
        void GetAuxiliary(string name, Stream writableStream);
    }

    /// <summary>How a project file is protected (password, dongle, certificates, checksum).</summary>
    public interface IEncryptionStrategy
    {
    }

    /// <summary>What Verify found out about a project file's signature.</summary>
    public interface IProjectVerificationInformation
    {
        bool IsConcurrentlyUsed { get; }
        string Name { get; set; }
        System.Security.Cryptography.X509Certificates.X509Certificate2Collection Certs { get; set; }
        DateTime TimeStampUtc { get; set; }
    }

    public interface IStorage
    {
    }

    public interface ITransactionObjectData
    {
    }

    public enum ProjectCompressionLevel
    {
        None,
        Fast,
        Normal,
    }
}
