/*
 * Loads and saves a project kept as a zip archive of per-object ".meta" and ".object" entries plus
 * named ".auxiliary" files, optionally wrapped in a password, dongle, X.509 or checksum envelope.
 * Load peeks at a leading magic value to pick an unwrapping path; each path ends in
 * LoadWithoutEncryption. That method copies the archive into memory, indexes its entries and any
 * recovery working-folder files, loads the shared string and schema tables, then reads meta
 * objects and registers auxiliaries. Edits live as files in the project's working folder, and
 * reads prefer them over archive entries. Save rebuilds the archive, wraps it per
 * EncryptionStrategy and may write a detached signature.
 */
namespace PELTELOR.ElreVia.ObjectManager.V3ProjectFormat
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Diagnostics;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using PELTELOR.ElreVia.Core;
    using PELTELOR.ElreVia.Core.ComponentModel;
    using PELTELOR.ElreVia.Core.Components;
    using PELTELOR.ElreVia.Core.Objects;
    using PELTELOR.ElreVia.Core.Security;
    using PELTELOR.ElreVia.ObjectManager.Encryption;
    using PELTELOR.ElreVia.Utilities;
    using ELREVIA.ProjectFormat;
    using ELREVIA.ProjectFormat.Engine;
    using ELREVIA.ProjectFormat.ProjectContext;

    /// <summary>
    /// Initialize must run before Load or any save, because _project supplies the handle, the meta
    /// object collection and the working folder. One instance loads at most one archive:
    /// CopyAndOpenProject throws if _zipArchive is already set.
    /// </summary>
    internal class V3ProjectFormat : IV3ProjectFormat
    {
        /// <summary>
        /// Keys are lower-cased file names, and values remember the original name and whether the
        /// data comes from the archive or from project recovery. Only ".object", ".meta" and
        /// ".auxiliary" names land here. Archive entries are indexed first and recovery files
        /// second, so for a name such as "abc.object" present in both, the recovery entry
        /// overwrites the archive one and wins.
        /// </summary>
        private readonly LDictionary<string, KnownEntry> _knownEntries = new LDictionary<string, KnownEntry>();

        /// <summary>
        /// Holds archive entries whose extension is not object, meta or auxiliary, keyed by
        /// lower-cased name. Save_WriteUnknownEntries copies them back unchanged under their
        /// original names. Recovery files are never placed here, because they are added with
        /// handleUnknownEntry set to false.
        /// </summary>
        private readonly LDictionary<string, KnownEntry> _unknownEntries = new LDictionary<string, KnownEntry>();

        /// <summary>
        /// Holds Guids of objects which shall not be saved.
        /// The reason is that the contain types which are not serializable by the
        /// intended profile.
        /// </summary>
        private readonly LDictionary<Guid, object> _objectsToSkipDuringSave = new LDictionary<Guid, object>();

        /// <summary>
        /// Holds Guids of objects which have already been reported as unserializable errors.
        /// </summary>
        private readonly LDictionary<Guid, object> _lossOfDataAlreadyReported = new LDictionary<Guid, object>();

        /// <summary>
        /// The syncrhonization object for auxiliary file methods
        /// </summary>
        private readonly object _auxiliarySyncObject = new object();

        /// <summary>
        /// Holds names of loaded auxiliary files
        /// </summary>
        private readonly Dictionary<string, string> _auxiliaryFiles = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Shared by every instance and used only by GenerateRandomBytes, which draws a fresh IV
        /// and salt for each password or dongle encrypted save.
        /// </summary>
        private static readonly RandomNumberGenerator RNG = new RNGCryptoServiceProvider();

        /// <summary>
        /// The project this object manager belongs to.
        /// </summary>
        private IProjectFacadeForStorage _project;

        /// <summary>
        /// The project context is transferred during construction and stores the input stream
        /// in which this instance is supposed to load.
        /// </summary>
        /// <remarks>
        /// This variable is here because the sequence of actions e.g. by the engine requires
        /// to store the stream until it is loaded as one unit finally.
        /// That actually means that this load procedure here should better be extracted from this
        /// object manager (into a structure or so) so that we can go directly into a load
        /// method instead of waiting until a potential call to Load is performed.
        /// </remarks>
        private IV3ProjectContext _projectContext;

        /// <summary>
        /// Non-null means a project has been loaded. It stays open after loading because
        /// archive-backed known entries are opened lazily through CreateStreamFromKnownEntry
        /// whenever an object or auxiliary is read. Close disposes it and sets it back to null;
        /// after that, archive entries yield no stream.
        /// </summary>
        private ZipArchive _zipArchive = null;

        /// <summary>
        /// Copied from the project in Initialize. It is passed to the password prompt, scanned for
        /// ".deleted" markers on save, and handed to the engine as the unsaved-data directory in
        /// Verify. GetWorkingFilePath reads _project.WorkingFolder directly instead of this field.
        /// </summary>
        private string _stWorkingFolder;

        /// <summary>
        /// Loads the project.
        /// </summary>
        /// <param name="stream">input stream</param>
        /// <param name="stStreamName">name for securing/validating</param>
        public void Load(Stream stream, string stStreamName)
        {

            // check for password encryption magic
            long stPosition = stream.Position;
            // Peeks at the first magic-sized bytes and then restores the position, so each
            // specialised loader can read its own header from the start. The stream must therefore
            // be seekable.
            byte[] magicBytes = new byte[V3ProjectConstants.ENCRYPTION_MAGIC.Length];
            stream.Read(magicBytes, 0, magicBytes.Length);
            stream.Position = stPosition;
            // The checks run in order: password, dongle, certificate, checksum. The first match
            // decides, and anything unrecognised is treated as a plain zip archive.
            if (ArrayHelper.Equals(magicBytes, V3ProjectConstants.ENCRYPTION_MAGIC))
            {
                // Prompts for a password, decrypts and then continues in LoadWithoutEncryption.
                LoadWithPasswordEncryption(stream, stStreamName);
            }
            else if (ArrayHelper.Equals(magicBytes, V3ProjectConstants.DONGLE_MAGIC))
            {
                // Reads the dongle record from the header and derives the key from the dongle's
                // secret data.
                LoadWithDongleEncryption(stream, stStreamName);
            }
            else if (ArrayHelper.Equals(magicBytes, V3ProjectConstants.CERT_ENCRYPTION_MAGIC))
            {
                // Decryption is delegated to the security manager using the current user's
                // encryption certificate.
                LoadWithX509Encryption(stream, stStreamName);
            }
            else if (ArrayHelper.Equals(magicBytes, V3ProjectConstants.CHECKSUM_MAGIC) 
                && !IsProjectFileIntegrityDisabled(null))
            {
                // Reached only when the checksum magic is present and the OEM setting does not
                // disable integrity checks; IsProjectFileIntegrityDisabled takes its OEM branch
                // here because the profile is null. When checks are disabled, the else branch
                // passes the same stream on unverified, and from there it is opened as a zip
                // archive.
                LoadWithIntegrityCheck(stream, stStreamName);
            }
            else
            {
                // Plain archives leave EncryptionStrategy untouched, so a later save keeps
                // whatever strategy was set before loading.
                LoadWithoutEncryption(stream);
            }

            // Load profile auxiliary file after the project is loaded.
            // Just load object manager's profile data. Engine's component manager's profile 
            // must be updated by engine.
            if (ExistsAuxiliary("PROFILE7"))
            {
                // Both profile names only exist here if LoadObjectAndFillAux registered them while
                // loading. PROFILE7 takes precedence, so an archive holding both never reads the
                // older entry.
                using (var mem = new ChunkedMemoryStream())
                {
                    GetAuxiliary("PROFILE7", mem);
                    // GetAuxiliary leaves the memory stream positioned at its end, so it is
                    // rewound before the reader parses it.
                    mem.Position = 0;
                    IArchiveReader reader = APEnvironment.CreateBinaryArchiveReader();
                    Debug.Assert(reader != null);
                    reader.Initialize(mem);
                    // The loaded object is cast with "as", so content that is not a
                    // ProfileInformation reaches ToCompMgr as null. The property is replaced
                    // rather than updated.
                    ProfileInformation = ProfileInformationExtensions.ToCompMgr(reader.Load() as ProfileInformation);
                }
            }
            else if (ExistsAuxiliary("PROFILE"))
            {
                // Legacy format
                using (var mem = new ChunkedMemoryStream())
                {
                    // The older entry is not turned into a new property value. Instead, the reader
                    // fills the object that ToObjMgr returns for the current ProfileInformation.
                    GetAuxiliary("PROFILE", mem);
                    mem.Position = 0;
                    IArchiveReader reader = APEnvironment.CreateBinaryArchiveReader();
                    Debug.Assert(reader != null);
                    reader.Initialize(mem);
                    reader.Fill(ProfileInformationExtensions.ToObjMgr(ProfileInformation));
                }
            }
        }

        /// <summary>
        /// Header layout, matching SaveWithPasswordEncryption: the magic in clear, a 16-byte IV, a
        /// 16-byte salt, then ciphertext whose plaintext starts with the magic again and continues
        /// with the zip archive.
        /// </summary>
        private void LoadWithPasswordEncryption(Stream stream, string stStreamName)
        {
            // prompt password
            string password = APEnvironment.ObjectMgr.RaisePromptEncryptionPassword(stream, stStreamName, _stWorkingFolder);
            // A null result from the prompt is treated as the user cancelling, and no bytes past
            // the peek are consumed.
            if (password == null)
            {
                throw new CancelledByUserException();
            }

            // The strategy is set before the password is checked, so a successful load leaves the
            // instance ready to re-encrypt with the same password on the next save.
            EncryptionStrategy = new PasswordEncryptionStrategy(password);

            // read header
            byte[] magicBytes = new byte[V3ProjectConstants.ENCRYPTION_MAGIC.Length];
            // Skips past the clear-text magic that Load has already matched, which leaves the
            // stream at the IV.
            stream.Read(magicBytes, 0, magicBytes.Length);
            byte[] iv = new byte[16];
            byte[] salt = new byte[16];
            stream.Read(iv, 0, iv.Length);
            stream.Read(salt, 0, salt.Length);

            // The key is derived from the password and the file's salt through CreateRijndael.
            // Reading requires the same derivation parameters as writing.
            SymmetricAlgorithm rijndael = CreateRijndael(password, salt);
            rijndael.IV = iv;

            // Remembers the wrong-password exception. If any other exception replaces it before
            // the catch runs, for example one raised while the using blocks dispose the streams,
            // the caller still receives the wrong-password error.
            Exception exToThrow = null;
            try
            {
                using (var mem = new ChunkedMemoryStream())
                using (CryptoStream cryptoStream = new CryptoStream(stream, rijndael.CreateDecryptor(), CryptoStreamMode.Read))
                {
                    // Decrypts the first magic-sized bytes. Only the correct key reproduces the
                    // magic, which makes this the password check.
                    cryptoStream.Read(magicBytes, 0, magicBytes.Length);

                    // password verification is done based on whether the magic value can be recovered
                    if (!ArrayHelper.Equals(magicBytes, V3ProjectConstants.ENCRYPTION_MAGIC))
                    {
                        exToThrow = new WrongEncryptionPasswordException(stStreamName);
                        // Thrown inside the try, so it passes through the catch below, which
                        // rethrows the same object.
                        throw exToThrow;
                    }
                    else
                    {
                        // The remaining plaintext is buffered into a seekable memory stream and
                        // rewound, because the CryptoStream can only be read forward once.
                        cryptoStream.CopyTo(mem);

                        // read all from memory
                        mem.Position = 0;
                        LoadWithoutEncryption(mem);
                    }
                }
            }
            catch (Exception)
            {
                // Any exception other than the recorded one is rethrown with its original stack.
                if (exToThrow != null)
                {
                    throw exToThrow;
                }
                throw;
            }
        }

        /// <summary>
        /// Header layout, matching SaveWithDongleEncryption: the magic, a 16-byte IV, a 16-byte
        /// salt, the dongle record read by DongleEncryption.Read, then ciphertext that starts with
        /// the magic.
        /// </summary>
        private void LoadWithDongleEncryption(Stream stream, string stStreamName)
        {
            DongleEncryption dongleEncryption = new DongleEncryption();
            // The same DongleEncryption instance backs the strategy, so the secret data read below
            // is also what a later save uses for its key.
            EncryptionStrategy = new DongleEncryptionStrategy(dongleEncryption);

            // read header
            byte[] magicBytes = new byte[V3ProjectConstants.DONGLE_MAGIC.Length];
            stream.Read(magicBytes, 0, magicBytes.Length);
            byte[] iv = new byte[16];
            byte[] salt = new byte[16];
            stream.Read(iv, 0, iv.Length);
            stream.Read(salt, 0, salt.Length);
            dongleEncryption.Read(stream);

            // Without secret data no key can be derived. The exception carries the dongle object
            // so the caller can see what was read.
            if (dongleEncryption.SecretData == null)
            {
                throw new DongleRequiredException(stStreamName, dongleEncryption);
            }

            // Uses the byte-array overload of CreateRijndael with the dongle's secret data in
            // place of a password.
            SymmetricAlgorithm rijndael = CreateRijndael(dongleEncryption.SecretData, salt);
            rijndael.IV = iv;

            using (var mem = new ChunkedMemoryStream())
            using (CryptoStream cryptoStream = new CryptoStream(stream, rijndael.CreateDecryptor(), CryptoStreamMode.Read))
            {
                cryptoStream.Read(magicBytes, 0, magicBytes.Length);

                // password verification is done based on whether the magic value can be recovered
                if (!ArrayHelper.Equals(magicBytes, V3ProjectConstants.DONGLE_MAGIC))
                {
                    // A failed magic check is reported as a missing dongle instead of a wrong
                    // password, because no password is involved on this path.
                    throw new DongleRequiredException(stStreamName, dongleEncryption);
                }
                else
                {
                    cryptoStream.CopyTo(mem);

                    // read all from memory
                    mem.Position = 0;
                    // The decrypted archive is buffered, rewound and handed to the common loader,
                    // the same way as on the password path.
                    LoadWithoutEncryption(mem);
                }
            }
        }

        /// <summary>
        /// Loads the project from a x509 encrypted stream. Decrypts the stream and passes it on further
        /// to <see cref="LoadWithoutEncryption(Stream)"/>
        /// </summary>
        /// <param name="stream">Encrypted input stream</param>
        /// <param name="stStreamName">Name of the stream e.g. project path without encryption</param>
        private void LoadWithX509Encryption(Stream stream, string stStreamName)
        {
            // Three preconditions are checked in order: the platform must support project
            // encryption certificates, the current user must expose a crypto thumbprint, and a
            // certificate must be found for it. Each failure raises an X509UsageException with a
            // localized message.
            if (!APEnvironment.SecurityMgr.X509CertificateProvider.IsUseCaseSupported(X509UseCase.ProjectEncryption))
            {
                throw new X509UsageException(X509UseCase.ProjectEncryption, APEnvironment.Engine.ResourceManager.GetString(Typeof.Strings, "ErrorX509CryptoNotSupported"));
            }

            // get this user's x509 certificate
            if (!(APEnvironment.SecurityMgr.CurrentUser is IX509CurrentUser2)
                || string.IsNullOrEmpty(((IX509CurrentUser2)APEnvironment.SecurityMgr.CurrentUser).CryptoThumbprint))
            {
                throw new X509UsageException(X509UseCase.ProjectEncryption, APEnvironment.Engine.ResourceManager.GetString(Typeof.Strings, "ErrorNoX509CertificateFound"));
            }

            // The thumbprint was checked just above to be non-empty, so a null here means the
            // provider has no matching certificate.
            var myCert = APEnvironment.SecurityMgr.X509CertificateProvider.GetCertForThumbprint(X509UseCase.ProjectEncryption, ((IX509CurrentUser2)APEnvironment.SecurityMgr.CurrentUser).CryptoThumbprint);
            if (myCert == null)
            {
                throw new X509UsageException(X509UseCase.ProjectEncryption, APEnvironment.Engine.ResourceManager.GetString(Typeof.Strings, "ErrorNoX509CertificateFound"));
            }

            // load and decrypt
            IList<string> inappropriateCerts;
    #pragma warning disable 612, 618
            // Returns the decrypted stream together with the certificates it was encrypted for.
            // The list of inappropriate certificates is not used further here.
            var decryptedStream = APEnvironment.SecurityMgr.LoadEncryptedStream(myCert, stream, stStreamName, out var certs, out inappropriateCerts);
    #pragma warning restore 612, 618
            // The recovered certificates become the circle of trust, so the next save encrypts for
            // the same set of recipients.
            EncryptionStrategy = new X509EncryptionStrategy(certs);

            // load decrypted stream
            LoadWithoutEncryption(decryptedStream);
        }

        /// <summary>
        /// LoadChecksumStream splits the input into the stored checksum and the payload, writing
        /// the payload into the memory stream. The payload is loaded first, and the SHA-256 of the
        /// whole payload is compared afterwards.
        /// </summary>
        private void LoadWithIntegrityCheck(Stream stream, string stStreamName)
        {
            // read checksum and decrypted stream
            using (var decryptedMemoryStream = new ChunkedMemoryStream())
            {
                // Rewinding is needed because LoadChecksumStream leaves the memory stream
                // positioned after the payload it wrote.
                byte[] checksum = APEnvironment.SecurityMgr.LoadChecksumStream(V3ProjectConstants.CHECKSUM_MAGIC, stream, decryptedMemoryStream);
                decryptedMemoryStream.Position = 0;

                // The project is loaded before the hash is compared, so on a mismatch the
                // exception below arrives after the objects have already been read into the
                // project.
                LoadWithoutEncryption(decryptedMemoryStream);

                using (var sha = new SHA256Managed())
                {
                    // Loading moved the position, and the hash must cover the payload from its
                    // first byte.
                    decryptedMemoryStream.Position = 0;
                    byte[] actual = sha.ComputeHash(decryptedMemoryStream);
                    if (!ArrayHelper.Equals(checksum, actual))
                    {
                        throw new ProjectIntegrityException(stStreamName);
                    }

                    // The integrity strategy is recorded only after the hashes match, so a later
                    // save writes a checksum envelope again.
                    EncryptionStrategy = IntegrityCheckStrategy.Instance;
                }
            }
        }

        /// <summary>
        /// Every load path funnels into this method. The order matters: entries are indexed first,
        /// then the shared tables are loaded from those entries, then meta objects are read using
        /// those tables, and finally the project completes its own load.
        /// </summary>
        private void LoadWithoutEncryption(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            // The callback may be null, so each use of it is guarded. The finally block ensures
            // the lengthy operation is ended even if loading throws.
            IProgressCallback progressCallback = APEnvironment.Engine.StartLengthyOperation();
            try
            {
                CopyAndOpenProject(stream, progressCallback);

                // Must run after CopyAndOpenProject, because it looks up the table entries in
                // _knownEntries.
                LoadSharedDataStorage();

                // Must run after the shared tables are loaded, because LoadMetaObject chooses its
                // fill method based on whether SharedDataStorage is set.
                LoadObjectAndFillAux(progressCallback);

                _project.FinishLoadProject(progressCallback);
            }
            finally
            {
                if (progressCallback != null)
                {
                    progressCallback.Finish();
                }
            }
        }

        /// <summary>
        /// Both source streams are copied into memory and rewound before use, so the storage reads
        /// from position zero of seekable streams. A fresh storage replaces any existing one each
        /// time this runs.
        /// </summary>
        private void LoadSharedStorage(Stream stringTableStream, Stream schemaTableStream)
        {
            using (ChunkedMemoryStream stringTableCopy = new ChunkedMemoryStream(), schemaTableCopy = new ChunkedMemoryStream())
            {
                CopyStream(stringTableStream, stringTableCopy);
                stringTableCopy.Position = 0;
                CopyStream(schemaTableStream, schemaTableCopy);
                schemaTableCopy.Position = 0;

                SharedDataStorage = Common.CreateSharedDataStorage();
                SharedDataStorage.Load(stringTableCopy, schemaTableCopy);
            }
        }

        /// <summary>
        /// Buffers the whole input into memory and opens it as a read-only zip archive. The memory
        /// stream is not disposed here; it backs _zipArchive until Close disposes the archive.
        /// </summary>
        private void CopyAndOpenProject(Stream stream, IProgressCallback callback)
        {
            // copy
            if (callback != null)
            {
                callback.NotifyNextTask(APEnvironment.Engine.ResourceManager.GetString(Typeof.Strings, "CopyingProjectFile"), -1, null, true);
            }

            ChunkedMemoryStream mem = new ChunkedMemoryStream();
            CopyStream(stream, mem);
            mem.Position = 0;

            if (callback != null)
            {
                callback.NotifyNextTask(APEnvironment.Engine.ResourceManager.GetString(Typeof.Strings, "ReadingProjectFileContents"), -1, null, true);
            }

            // The check runs after the input has been copied, so a second load still consumes the
            // caller's stream before failing.
            if (_zipArchive != null)
            {
                throw new InvalidOperationException("This project has already been loaded.");
            }

            try
            {
                // The one-argument ZipArchive constructor opens in read mode and takes ownership
                // of the memory stream.
                _zipArchive = new ZipArchive(mem);
            }
            catch (InvalidDataException)
            {
                // A malformed archive is reported as an IOException carrying a localized message,
                // not as the InvalidDataException that ZipArchive raises.
                throw new IOException(APEnvironment.Engine.ResourceManager.GetString(Typeof.Strings, "ZipFileCorrupted"));
            }

            // Each archive entry is indexed under its lower-cased name. With recovery data
            // present, objects the recovery marks as deleted are dropped, and auxiliaries are kept
            // only if the recovery still reports them. Without recovery both filters accept
            // everything. Other names go to _unknownEntries.
            foreach (ZipArchiveEntry entry in _zipArchive.Entries)
            {
                AddToKnownOrUnknownEntry(
                    new KnownEntry(entry.Name, EntryTypes.ZipArchiveEntry),
                    s => Recovery == null || !Recovery.IsDeletedObject(s),
                    s => Recovery == null || Recovery.ExistsAuxiliary(s),
                    true);
            }

            // Recovery files are indexed after the archive and accept every object and meta name,
            // so they override archive entries with the same lower-cased name. Unknown extensions
            // from recovery are ignored.
            Recovery?.IterateWorkingFolder(fileName =>
                AddToKnownOrUnknownEntry(
                    new KnownEntry(fileName, EntryTypes.ProjectRecovery),
                    null,
                    s => Recovery.ExistsAuxiliary(s),
                    false));
        }

        /// <summary>
        /// Reads a MetaObject bound to this project's handle. When shared tables exist and the
        /// reader supports them, they are used to resolve the stored data; otherwise the plain fill
        /// is used.
        /// </summary>
        private MetaObject LoadMetaObject(Stream metaObjectStream)
        {
            Debug.Assert(metaObjectStream != null);

            // use the input stream to fill a MetaObject object
            IArchiveReader binaryReader = Common.CreateArchiveReader(metaObjectStream, SharedDataStorage != null, false);
            Debug.Assert(binaryReader != null);

            // The handle comes from _project, so Initialize must have run before any load.
            MetaObject metaObject = new MetaObject(_project.Handle);
            if (SharedDataStorage != null && binaryReader is IArchiveReader2)
            {
                ((IArchiveReader2)binaryReader).Fill(metaObject, SharedDataStorage);
            }
            else
            {
                binaryReader.Fill(metaObject);
            }

            return metaObject;
        }

        /// <summary>
        /// Used during the archive load. The meta object is added to the project's collection with
        /// the flag set to true, while recovery loading passes the import flag instead.
        /// </summary>
        private String LoadMetaObjectAndQueueObject(Stream metaObjectStream)
        {
            MetaObject metaObject = LoadMetaObject(metaObjectStream);

            // send this metaObject to the metaObject manager of the project
            _project.MetaObjects.Add(metaObject, true);

            // finally return the name
            return metaObject.Name;
        }

        /// <summary>
        /// Recovery data takes precedence over the archive. Otherwise the tables are loaded only
        /// when the schema table entry exists; old-format archives have neither entry and leave
        /// SharedDataStorage as it was.
        /// </summary>
        private void LoadSharedDataStorage()
        {
            // Lower-cased to match the keys built by AddToKnownOrUnknownEntry.
            string storageSchemaTableName = "__shared_data_storage_schema_table__.auxiliary".ToLowerInvariant();

            if (Recovery != null)
            {
                using (var sST = Recovery.GetStreamSharedStorageString())
                using (var sSST = Recovery.GetStreamSharedStorageSchema())
                {
                    LoadSharedStorage(sST, sSST);
                }
            }
            else if (_knownEntries.ContainsKey(storageSchemaTableName))
            {
                string storageTableName = "__shared_data_storage_string_table__.auxiliary".ToLowerInvariant();
                if (!_knownEntries.ContainsKey(storageTableName))
                {
                    // A schema table without a matching string table aborts the load instead of
                    // continuing with half a storage.
                    throw new ProjectLoadException("Incomplete Shared Data Stroage");
                }

                // The stored Name keeps the archive's original casing, which is what
                // ZipArchive.GetEntry matches against; the lower-cased key is only the lookup key
                // in the dictionary.
                using (Stream sST = _zipArchive.GetEntry(_knownEntries[storageTableName].Name).Open())
                using (Stream sSST = _zipArchive.GetEntry(_knownEntries[storageSchemaTableName].Name).Open())
                {
                    LoadSharedStorage(sST, sSST);
                }
            }
        }

        /// <summary>
        /// Walks every known entry. Meta entries become meta objects and auxiliary entries register
        /// their names. Object entries are not read here; their content is loaded on demand through
        /// TryLoadObject or FillMetaObject.
        /// </summary>
        private void LoadObjectAndFillAux(IProgressCallback callback)
        {
            if (callback != null)
            {
                // The total passed to the progress display is the count of all known entries,
                // including objects and auxiliaries, not only meta files.
                callback.NotifyNextTask(APEnvironment.Engine.ResourceManager.GetString(Typeof.Strings, "LoadingObjects"), _knownEntries.Count, APEnvironment.Engine.ResourceManager.GetString(Typeof.Strings, "UnitObjects"), true);
            }

            foreach (KnownEntry knownEntry in _knownEntries.Values)
            {
                // Path.GetExtension returns the extension with its leading dot, which the
                // following lines strip; for example "ABC.meta" gives "meta".
                string extension = Path.GetExtension(knownEntry.Name);
                string name = Path.GetFileNameWithoutExtension(knownEntry.Name);

                if (extension != null && extension.StartsWith("."))
                {
                    extension = extension.Substring(1);
                }

                if (extension != null)
                {
                    if (string.Compare(extension, "meta", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // Builds the key of the partner object entry. For "ABC.meta" this gives
                        // "abc.object", matching the lower-cased dictionary key.
                        string objectEntryName = Path.ChangeExtension(knownEntry.Name, ".object").ToLowerInvariant();
                        if (!_knownEntries.ContainsKey(objectEntryName))
                        {
                            // A meta entry without an object entry is skipped entirely, and
                            // because of the continue no progress step is reported for it.
                            continue;
                        }

                        using (Stream stream = CreateStreamFromKnownEntry(knownEntry))
                        {
                            // The progress text shows the meta object's own Name instead of its
                            // file name.
                            name = LoadMetaObjectAndQueueObject(stream);
                        }
                    }
                    else if (string.Compare(extension, "auxiliary", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        string key = Path.GetFileNameWithoutExtension(knownEntry.Name);
                        // The dictionary is used as a case-insensitive set of auxiliary names; the
                        // empty string value carries no meaning. The key keeps the entry's casing
                        // without its extension.
                        _auxiliaryFiles[key] = string.Empty;
                    }
                }

                if (callback != null)
                {
                    callback.NotifyTaskProgress(name);
                }
            }
        }

        /// <summary>
        /// Path.GetExtension returns null only for a null name. A name without an extension yields
        /// an empty string and ends up in the unknown branch of the next method, provided
        /// handleUnknownEntry is set.
        /// </summary>
        private void AddToKnownOrUnknownEntry(KnownEntry entry, Func<string, bool> allowObject, Func<string, bool> allowAuxiliary,
            bool handleUnknownEntry)
        {
            string stExtension = Path.GetExtension(entry.Name);
            // Key normalisation is the file name part, lower-cased; "ABC.Object" becomes
            // "abc.object". Every lookup in this class lower-cases its key in the same way.
            string fileName = Path.GetFileName(entry.Name).ToLowerInvariant();
            if (stExtension == null)
            {
                if (handleUnknownEntry)
                {
                    _unknownEntries[fileName] = entry;
                }
                return;
            }
            if (stExtension.StartsWith("."))
            {
                stExtension = stExtension.Substring(1);
            }

            AddToKnownOrUnknownEntriesWithExtension(entry, allowObject, allowAuxiliary,
                stExtension, fileName, handleUnknownEntry);
        }

        /// <summary>
        /// Object and meta entries pass through allowObject, and auxiliary entries through
        /// allowAuxiliary; a null filter admits everything. A known kind that its filter rejects is
        /// dropped from both maps, so it is neither loaded nor written back on save.
        /// </summary>
        private void AddToKnownOrUnknownEntriesWithExtension(KnownEntry entry, Func<string, bool> allowObject,
            Func<string, bool> allowAuxiliary, string stExtension, string normalizedEntryName,
            bool handleUnknownEntry)
        {
            if (string.Compare(stExtension, "object", StringComparison.OrdinalIgnoreCase) == 0 ||
                string.Compare(stExtension, "meta", StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (allowObject == null || allowObject(normalizedEntryName))
                {
                    _knownEntries[normalizedEntryName] = entry;
                }
            }
            else if (string.Compare(stExtension, "auxiliary", StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (allowAuxiliary == null || allowAuxiliary(normalizedEntryName))
                {
                    _knownEntries[normalizedEntryName] = entry;
                }
            }
            else if (handleUnknownEntry)
            {
                _unknownEntries[normalizedEntryName] = entry;
            }
        }

        /// <summary>
        /// Callback for LoadObjectsFromRecovery, invoked once for each recovery file. Meta files
        /// are loaded and added to the project immediately, object files are only indexed for lazy
        /// loading, and auxiliaries are indexed and registered only if the recovery confirms them.
        /// </summary>
        private void LoadAndAddElementFromProjectRecovery(string fileName)
        {
#pragma warning disable 612 // We use that method, so it can be old :)
            string stExtension = LongPath.GetExtension(fileName);
            // Unlike AddToKnownOrUnknownEntry, the key here is the whole recovery file name
            // lower-cased, without taking the file name part.
            string stFileName = fileName.ToLowerInvariant();

            if (stExtension != null && stExtension.StartsWith("."))
            {
                stExtension = stExtension.Substring(1);
            }

            if (string.Compare(stExtension, "meta", StringComparison.OrdinalIgnoreCase) == 0)
            {
                using (Stream metaStream = CreateStreamFromKnownEntry(new KnownEntry(fileName, EntryTypes.ProjectRecovery)))
                {
                    MetaObject metaObject = LoadMetaObject(metaStream);
                    // The second argument mirrors whether the project source carries the import
                    // flag, where the archive load passes true.
                    _project.MetaObjects.Add(metaObject, _project.Source.Flags.HasFlag(ProjectSourceFlags.IsImport));
                }
            }
            else if (string.Compare(stExtension, "object", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Only indexed here. CreateEntryInputStream later finds it under the key
                // "<guid>.object", which lets TryLoadObject read it from the recovery store.
                _knownEntries[stFileName] = new KnownEntry(fileName, EntryTypes.ProjectRecovery);
            }
            else if (string.Compare(stExtension, "auxiliary", StringComparison.OrdinalIgnoreCase) == 0)
            {
                string stKey = Path.GetFileNameWithoutExtension(fileName);
                // The auxiliary is registered both as a name and as a known entry, so GetAuxiliary
                // can find it and Save_WriteAux can copy it.
                if (Recovery.ExistsAuxiliary(fileName))
                {
                    _auxiliaryFiles[stKey] = string.Empty;
                    _knownEntries[stFileName] = new KnownEntry(fileName, EntryTypes.ProjectRecovery);
                }
            }
#pragma warning restore 612
        }

#pragma warning disable 618 // We use that method, so it can be old :)
        /// <summary>
        /// Picks the richest reader interface available. With shared tables it tries
        /// IArchiveReader3 with the reporter, then IArchiveReader2 without one, and falls back to
        /// an UnknownObject placeholder. Without tables it uses IArchiveReader3 with the reporter
        /// or the plain Load.
        /// </summary>
        private IObject LoadObjectFromStream(Stream stream, LoadArchiveReporter reporter)
        {
            Debug.Assert(stream != null);

            IObject obj;
            IArchiveReader binaryReader = Common.CreateArchiveReader(stream, SharedDataStorage != null, true);
            Debug.Assert(binaryReader != null);
            if (SharedDataStorage != null)
            {
                if (binaryReader is IArchiveReader3)
                {
                    obj = (IObject)((IArchiveReader3)binaryReader).Load(SharedDataStorage, reporter);
                }
                else if (binaryReader is IArchiveReader2)
                {
                    // this code path is superseeded by the one using IArchiveReporter2
                    obj = (IObject)((IArchiveReader2)binaryReader).Load(SharedDataStorage);
                }
                else
                {
                    // The placeholder is returned without reading the stream, so the object counts
                    // as not loaded; OnAfterProjectLoadFinished then skips compaction.
                    obj = new UnknownObject();
                }
            }
            else
            {
                if (binaryReader is IArchiveReader3)
                {
                    // this code path is superseeded by the one using IArchiveReporter2
                    // it is also deprecated because unserializable data errors are not identified during load
                    obj = (IObject)((IArchiveReader3)binaryReader).Load(reporter);
                }
                else
                {
                    // release 2.x: UnknownObject container for unknown objects added - to be on the secure side in case any code path was not adjusted
                    obj = (IObject)binaryReader.Load();
                }
            }

            return obj;
        }
#pragma warning restore 618

        /// <summary>
        /// Shared tail of both public Save overloads. It picks a wrapping by the runtime type of
        /// EncryptionStrategy, writes through that path, then updates the detached signature from
        /// the bytes written to the stream.
        /// </summary>
        private void Save(Stream stream, string stStreamName, Profile profile, string stProfileName, IArchiveReporter2 reporter)
        {
            // Convert the exposed reporter type (which is just an empty interface).
            // Currently, all code assumes the use of the internal implementation of the interface,
            // but in theory the "real" implementation could have been passed to or could be provided
            // by our internal code...
            // The way SaveArchiveReporter has to be implemented, this exception should never be thrown anyway.
            SaveArchiveReporter reporterExt;
            if (reporter != null)
            {
                reporterExt = reporter as SaveArchiveReporter;
                if (reporterExt == null)
                {
                    throw new InvalidOperationException("Reporter is not the internal implementation.");
                }
            }
            else
            {
                // A reporter created here shares _lossOfDataAlreadyReported, so loss-of-data
                // reports already made for an object are remembered across saves on this instance.
                reporterExt = new SaveArchiveReporter(_lossOfDataAlreadyReported);
            }

            // A null strategy, which is what DisableEncryption sets, falls to the default case and
            // produces a plain archive.
            switch (EncryptionStrategy)
            {
                case PasswordEncryptionStrategy pes:
                    SaveWithPasswordEncryption(stream, stStreamName, profile, stProfileName, reporterExt, pes);
                    break;
                case DongleEncryptionStrategy des:
                    SaveWithDongleEncryption(stream, stStreamName, profile, stProfileName, reporterExt, des);
                    break;
                case X509EncryptionStrategy xes:
                    SaveWithX509Encryption(stream, stStreamName, profile, stProfileName, reporterExt, xes);
                    break;
                case IntegrityCheckStrategy _ when !IsProjectFileIntegrityDisabled(profile):
                    SaveWithIntegrityCheck(stream, stStreamName, profile, stProfileName, reporterExt);
                    break;
                default:
                    SaveWithoutEncryption(stream, stStreamName, profile, stProfileName, reporterExt);
                    break;
            }

            // Runs after every strategy has finished writing. It only acts when the target is a
            // ChunkedMemoryStream of the primary project.
            UpdateX509Signature(stream);
        }

        /// <summary>
        /// The plain archive is first built in memory. Then the magic, a fresh random IV and salt,
        /// and the encrypted magic plus archive are written, mirroring what
        /// LoadWithPasswordEncryption reads back.
        /// </summary>
        private void SaveWithPasswordEncryption(Stream stream, string stStreamName, Profile profile, string stProfileName, SaveArchiveReporter reporter, PasswordEncryptionStrategy encryption)
        {
            using (var mem = new ChunkedMemoryStream())
            {
                SaveWithoutEncryption(mem, stStreamName, profile, stProfileName, reporter);
                mem.Position = 0;

                // New IV and salt on every save, so the ciphertext changes between saves even when
                // neither the password nor the content does.
                byte[] iv = GenerateRandomBytes(16);
                byte[] salt = GenerateRandomBytes(16);

                SymmetricAlgorithm rijndael = CreateRijndael(encryption.Password, salt);
                rijndael.IV = iv;

                // The clear-text magic, IV and salt are written unencrypted so that Load can
                // detect the format and rebuild the key.
                stream.Write(
                    V3ProjectConstants.ENCRYPTION_MAGIC,
                    0,
                    V3ProjectConstants.ENCRYPTION_MAGIC.Length);
                stream.Write(iv, 0, iv.Length);
                stream.Write(salt, 0, salt.Length);

                using (CryptoStream cryptoStream = new CryptoStream(
                    stream,
                    rijndael.CreateEncryptor(),
                    CryptoStreamMode.Write))
                {
                    // Encrypting the magic first gives the loader its key check: with the wrong
                    // key the decrypted prefix will not match.
                    cryptoStream.Write(
                        V3ProjectConstants.ENCRYPTION_MAGIC,
                        0,
                        V3ProjectConstants.ENCRYPTION_MAGIC.Length);
                    // The archive is copied from the rewound memory stream. Leaving the using
                    // block disposes the CryptoStream, which writes the final PKCS7-padded block.
                    mem.CopyTo(cryptoStream);
                    cryptoStream.Flush();
                }
            }
        }

        /// <summary>
        /// Same layout as the password save, except that the dongle record goes between the salt
        /// and the ciphertext and the key comes from the dongle's secret data.
        /// </summary>
        private void SaveWithDongleEncryption(Stream stream, string stStreamName, Profile profile, string stProfileName, SaveArchiveReporter reporter, DongleEncryptionStrategy des)
        {
            using (var mem = new ChunkedMemoryStream())
            {
                SaveWithoutEncryption(mem, stStreamName, profile, stProfileName, reporter);
                mem.Position = 0;

                byte[] iv = GenerateRandomBytes(16);
                byte[] salt = GenerateRandomBytes(16);

                SymmetricAlgorithm rijndael = CreateRijndael(des.Dongle.SecretData, salt);
                rijndael.IV = iv;

                stream.Write(
                    V3ProjectConstants.DONGLE_MAGIC,
                    0,
                    V3ProjectConstants.DONGLE_MAGIC.Length);
                stream.Write(iv, 0, iv.Length);
                stream.Write(salt, 0, salt.Length);
                // Must be written at exactly this spot, because LoadWithDongleEncryption calls
                // DongleEncryption.Read right after the salt.
                des.Dongle.Write(stream);

                using (CryptoStream cryptoStream = new CryptoStream(
                    stream,
                    rijndael.CreateEncryptor(),
                    CryptoStreamMode.Write))
                {
                    cryptoStream.Write(
                        V3ProjectConstants.DONGLE_MAGIC,
                        0,
                        V3ProjectConstants.DONGLE_MAGIC.Length);
                    mem.CopyTo(cryptoStream);
                    cryptoStream.Flush();
                }
            }
        }

        /// <summary>
        /// Saves the project to a x509 encrypted stream. Encrypts the decrypted project by 
        /// calling <see cref="SaveWithoutEncryption(Stream, string, Profile, string, SaveArchiveReporter)"/> 
        /// and passing its result on further to the security module for encryption.
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="stStreamName"></param>
        /// <param name="profile"></param>
        /// <param name="stProfileName"></param>
        /// <param name="reporter"></param>
        /// <param name="xes"></param>
        private void SaveWithX509Encryption(Stream stream, string stStreamName, Profile profile, string stProfileName, SaveArchiveReporter reporter, X509EncryptionStrategy xes)
        {
            // The memory stream is rewound and then encrypted by the security manager for every
            // certificate in the strategy's circle of trust.
            using (var mem = new ChunkedMemoryStream())
            {
                SaveWithoutEncryption(mem, stStreamName, profile, stProfileName, reporter);
                mem.Position = 0;

                APEnvironment.SecurityMgr.SaveEncryptedStream(mem, xes.CircleOfTrust, stream);
            }
        }

        /// <summary>
        /// Builds the plain archive in memory, then has the security manager write the checksum
        /// magic, checksum and payload, which LoadChecksumStream reverses on load.
        /// </summary>
        private void SaveWithIntegrityCheck(Stream stream, string stStreamName, Profile profile, string stProfileName, SaveArchiveReporter reporter)
        {
            using (var mem = new ChunkedMemoryStream())
            {
                SaveWithoutEncryption(mem, stStreamName, profile, stProfileName, reporter);
                APEnvironment.SecurityMgr.SaveChecksumStream(V3ProjectConstants.CHECKSUM_MAGIC, mem, stream);
            }
        }

        /// <summary>
        /// Writes the plain zip archive. The steps run in this order: X509 policy check, removal of
        /// deleted objects, non-serializable pre-pass, objects, shared tables, profile,
        /// auxiliaries, then unknown entries. Shared tables and profile only write working files
        /// and register their names, so they must precede Save_WriteAux, which copies those files
        /// into the archive.
        /// </summary>
        private void SaveWithoutEncryption(Stream stream, string stStreamName, Profile profile, string stProfileName, SaveArchiveReporter reporter)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            if (stStreamName == null)
            {
                throw new ArgumentNullException("stStreamName");
            }

            // check enforce x509 encryption
            Save_MaybeEnforceX509Encryption(stStreamName);

            // Writes debug output only and does not change the archive.
            Save_DumpSharedDataStorageStatistics();

            ZipArchive zipArchive = null;
            IProgressCallback callback = APEnvironment.Engine.StartLengthyOperation();
            try
            {
                // Update mode on the caller's stream, with leaveOpen set to true, so disposing the
                // archive in the finally block does not close the target. The wrapping strategies
                // can then still read their memory buffers.
                zipArchive = new ZipArchive(stream, ZipArchiveMode.Update, true);

                // delete deleted entries
                Save_RemoveFilesMarkedAsDeleted(callback);

                // put profile info into a auxiliary files
                // Do not save profile information for projects with 
                // shared data storage.
                bool bOldFormat = SharedDataStorage == null;
                // Without shared tables the project is in the older format. Its profile
                // information is reset to the running environment's profile before anything is
                // written.
                if (bOldFormat)
                {
                    ProfileInformation = new CmpMgrProfileInformation(APEnvironment.ProfileName, APEnvironment.Profile);
                }

                // construct list containing the guids of objects which would contain 
                // types which are not serializable by the intended profile.
                if (profile != null || bOldFormat /*1.0*/)
                {
                    // With a target profile, or in the older format, objects that fail a trial
                    // save are collected in _objectsToSkipDuringSave and left out by the write
                    // loop.
                    Save_DetermineNotSerializable(reporter, profile, stProfileName);
                }

                System.IO.Compression.CompressionLevel compressionLevel;
                // Fast maps to Fastest and Normal to Optimal; any other value, including the
                // enum's default if it is neither of these, means entries are stored without
                // compression.
                switch (CompressionLevel)
                {
                    case ProjectCompressionLevel.Fast:
                        compressionLevel = System.IO.Compression.CompressionLevel.Fastest;
                        break;
                    case ProjectCompressionLevel.Normal:
                        compressionLevel = System.IO.Compression.CompressionLevel.Optimal;
                        break;
                    default:
                        compressionLevel = System.IO.Compression.CompressionLevel.NoCompression;
                        break;
                }

                if (callback != null)
                {
                    // The progress total counts every meta object, including transient and skipped
                    // ones, since those still report a progress step.
                    callback.NotifyNextTask(APEnvironment.Engine.ResourceManager.GetString(Typeof.Strings, "SavingObjects"), _project.MetaObjects.Count, APEnvironment.Engine.ResourceManager.GetString(Typeof.Strings, "UnitObjects"), true);
                }

                // save all objects
                Save_WriteMetaObjectsAndObjects(reporter, callback, profile, bOldFormat, zipArchive, compressionLevel);

                // save the shared data storage auxiliaries
                Save_WriteSharedDataStorage();

                // save the profile auxiliary
                Save_WriteProfileData(profile, stProfileName);

                // save all auxiliaries
                Save_WriteAux(callback, zipArchive, compressionLevel);

                // save all unknown entries, the ProjectHistory.xml e.g.
                Save_WriteUnknownEntries(zipArchive, compressionLevel);

            }
            finally
            {
                if (zipArchive != null)
                {
                    zipArchive.Dispose();
                }

                if (callback != null)
                {
                    callback.Finish();
                }
            }
        }

        /// <summary>
        /// Only signs when the target stream is a ChunkedMemoryStream, since the whole content is
        /// taken with ToArray, and only for the primary project. Signing happens when the policy
        /// enforces it or when the user has a signature certificate and the use case is supported.
        /// </summary>
        private void UpdateX509Signature(Stream stream)
        {
            if (!(stream is ChunkedMemoryStream) || APEnvironment.Engine.Projects.PrimaryProject == null
                || _project.Handle != APEnvironment.Engine.Projects.PrimaryProject.Handle)
            {
                return;
            }

            bool bEnforced = APEnvironment.SecurityMgr.X509CertificateProvider.IsUseCaseEnforced(X509UseCase.ProjectSignature);
            bool bAllowed = APEnvironment.SecurityMgr.CurrentUser is IX509CurrentUser2
                && !string.IsNullOrEmpty(((IX509CurrentUser2)APEnvironment.SecurityMgr.CurrentUser).SignatureThumbprint)
                && APEnvironment.SecurityMgr.X509CertificateProvider.IsUseCaseSupported(X509UseCase.ProjectSignature);

            // With neither enforcement nor a usable signature certificate, no signature file is
            // written.
            if (!bEnforced && !bAllowed)
            {
                return;
            }

            try
            {
                X509Certificate2 cert = null;
                // The signature is written next to the project's path as registered in the engine,
                // not next to the stream name.
                string projPath = APEnvironment.Engine.Projects.GetProjectByHandle(_project.Handle).Path;

                IX509CurrentUser2 current = APEnvironment.SecurityMgr.CurrentUser as IX509CurrentUser2;
                if (current != null)
                {
                    // If the current user does not expose IX509CurrentUser2, cert stays null and
                    // is still passed to SignBytesPkcs7. This can only happen on the enforced
                    // branch.
                    cert = APEnvironment.SecurityMgr.X509CertificateProvider.GetCertForThumbprint(X509UseCase.ProjectSignature, current.SignatureThumbprint);
                }

#pragma warning disable 612, 618
                // The whole saved content is signed. The timestamp returned here is passed on to
                // the project's signature information below.
                byte[] bytes = APEnvironment.SecurityMgr.SignBytesPkcs7(X509UseCase.ProjectSignature, cert, ((ChunkedMemoryStream)stream).ToArray(), projPath, out var timestamp);
                if (bytes != null)
                {
                    // A null result writes no file, so an existing signature file is left
                    // untouched.
                    File.WriteAllBytes(AuthFile.GetSignatureFileName(projPath), bytes);
                }

                if (APEnvironment.Engine.Projects.PrimaryProject is IX509SignatureInformationProvider i)
                {
                    i.TimeStampUtc = timestamp;
                    // cert may be null, in which case the signing information becomes null as
                    // well.
                    i.SigningInformation = cert?.GetNameInfo(System.Security.Cryptography.X509Certificates.X509NameType.SimpleName, false);
                    i.SetCertificates(new System.Security.Cryptography.X509Certificates.X509Certificate2Collection(cert));
                }
#pragma warning restore 612, 618
            }
            catch
            {
                // Any failure while signing is ignored unless signatures are enforced, in which
                // case the original exception propagates out of Save.
                if (APEnvironment.SecurityMgr.X509CertificateProvider.IsUseCaseEnforced(X509UseCase.ProjectSignature))
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns nCount bytes from the shared cryptographic generator; both encryption saves call
        /// it twice, with 16, for the IV and the salt.
        /// </summary>
        private static byte[] GenerateRandomBytes(int nCount)
        {
            var bytes = new byte[nCount];
            RNG.GetBytes(bytes);
            return bytes;
        }

        /// <summary>
        /// When a policy enforces X509 encryption but this project uses another strategy, a
        /// certificate warning event is raised. Any exception thrown from it becomes an
        /// InvalidOperationException with a localized message, which aborts the save before the
        /// archive is written. If no handler throws, the save continues with the current strategy.
        /// </summary>
        private void Save_MaybeEnforceX509Encryption(string streamName)
        {
            if (EncryptionStrategy is X509EncryptionStrategy)
            {
                // use whatever is set in this object manager instance
                return;
            }

            if (!APEnvironment.SecurityMgr.X509CertificateProvider.IsUseCaseEnforced(X509UseCase.ProjectEncryptionPolicy))
            {
                // no enforcing
                return;
            }

            try
            {
                X509CertificateWarningEventArgs args = new X509CertificateWarningEventArgs(X509UseCase.ProjectEncryptionPolicy, streamName, null, null);
                ((ISecurityManager3)APEnvironment.SecurityMgr).RaiseX509CertificateWarning(APEnvironment.ObjectMgr, args);
                // if we reach this, someone is not strict with the cancel value...
            }
            catch (Exception)
            {
                // a normal user was not happy with the enforcing
                throw new InvalidOperationException(APEnvironment.Engine.ResourceManager.GetString(Typeof.Strings, "ErrorX509EncryptionEnforced"));
            }
        }

        private void Save_DumpSharedDataStorageStatistics()
        {
            // Statistics are only available from storages that implement ISharedDataStorage2;
            // others are skipped silently.
            ISharedDataStorage2 storage = SharedDataStorage as ISharedDataStorage2;
            if (storage == null)
            {
                return;
            }

            storage.GetStatistics(out int stringCountTotal, out int stringLengthTotal, out int stringCountUnused,
                out int stringLengthUnused, out int schemaCountTotal, out int schemaCountUnused,
                out bool compacted);

            Debug.WriteLine("SHARED DATA STORAGE STATISTICS:");
            Debug.WriteLine("Total string table entries:     {0}", stringCountTotal);
            Debug.WriteLine("Total string table characters:  {0}", stringLengthTotal);
            Debug.WriteLine("Unused string table entries:    {0}", stringCountUnused);
            Debug.WriteLine("Unused string table characters: {0}", stringLengthUnused);
            Debug.WriteLine("Total schema table entries:     {0}", schemaCountTotal);
            Debug.WriteLine("Unused schema table entries:    {0}", schemaCountUnused);
            Debug.WriteLine("Compacted:                      {0}", compacted);
        }


        /// <summary>
        /// Each "&lt;guid&gt;.deleted" marker in the working folder, created by Remove, removes
        /// that object's meta object from the project. The marker files themselves stay where they
        /// are. A missing working folder means there is nothing to remove.
        /// </summary>
        private void Save_RemoveFilesMarkedAsDeleted(IProgressCallback callback)
        {
            if (!Directory.Exists(_stWorkingFolder))
            {
                return;
            }

            string[] files = Directory.GetFiles(_stWorkingFolder, "*.deleted");
            Debug.Assert(files != null);

            if (callback != null)
            {
                callback.NotifyNextTask(APEnvironment.Engine.ResourceManager.GetString(Typeof.Strings, "RemovingDeletedObjects"), files.Length, APEnvironment.Engine.ResourceManager.GetString(Typeof.Strings, "UnitObjects"), true);
            }

            foreach (string file in files)
            {
                string stGuid = Path.GetFileNameWithoutExtension(file);
                // The marker's file name must be a GUID. Any other name makes the Guid constructor
                // throw a FormatException, which aborts the save.
                Guid guid = new Guid(stGuid);
                _project.MetaObjects.Remove(guid);

                if (callback != null)
                {
                    callback.NotifyTaskProgress(string.Empty);
                }
            }
        }

        /// <summary>
        /// Construct list containing the guids of objects which would contain
        /// types which are not serializable by the intended profile.
        /// Also generate one error report item for each object.
        /// </summary>
        /// <param name="reporter"></param>
        /// <param name="profile"></param>
        /// <param name="profileName"></param>
        private void Save_DetermineNotSerializable(SaveArchiveReporter reporter, Profile profile, string profileName)
        {
            // The skip set is rebuilt on every save. Each non-transient object is trial-saved to
            // Stream.Null with the target profile. An object that is missing, unknown, or throws
            // is reported once and skipped together with all of its descendants.
            _objectsToSkipDuringSave.Clear();
            foreach (IMetaObject metaObject in _project.MetaObjects)
            {
                if (!IsTransient(metaObject))
                {
                    try
                    {
#pragma warning disable 618 // We use that method, so it can be old :)
                        Debug.Assert(metaObject is IArchivable2);
                        IArchivable archivable = metaObject.Object as IArchivable2;
                        // A null or IUnknownObject here means there is no real object to save. It
                        // is skipped without a trial save.
                        if (archivable == null || archivable is IUnknownObject)
                        {
                            if (reporter != null)
                            {
                                reporter.SetCurrentObject(_project.Handle, metaObject.ObjectGuid);
                                reporter.Warn(string.Format(
                                    APEnvironment.Engine.ResourceManager.GetString(Typeof.Strings,
                                        "ObjectCannotBeSavedInDifferentProfile"),
                                    metaObject.Name, profileName));
                            }

                            SkipObjectAndChildren(metaObject, _objectsToSkipDuringSave);
                            continue;
                        }
                        // Stream.Null discards the output; only whether the save throws matters.
                        // Because bNewBinary is true, SaveToStream calls SetupSharedDataStorage,
                        // which can create shared tables for an older-format project in the middle
                        // of this pre-pass.
                        SaveToStream(Stream.Null, archivable, metaObject.ObjectGuid, true, profile, reporter, false);
#pragma warning restore 618
                    }
                    catch
                    {
                        // Any exception from the trial save counts as "cannot be saved in this
                        // profile", with the same warning text as the branch above.
                        if (reporter != null)
                        {
                            reporter.SetCurrentObject(_project.Handle, metaObject.ObjectGuid);
                            reporter.Warn(string.Format(
                                APEnvironment.Engine.ResourceManager.GetString(Typeof.Strings,
                                    "ObjectCannotBeSavedInDifferentProfile"),
                                metaObject.Name, profileName));
                        }

                        // Descendants are skipped too, so no child is written without its parent.
                        SkipObjectAndChildren(metaObject, _objectsToSkipDuringSave);
                    }
                }
            }
        }

        /// <summary>
        /// Write all meta objects and objects to the project file archive.
        /// </summary>
        private void Save_WriteMetaObjectsAndObjects(SaveArchiveReporter reporter, IProgressCallback callback, Profile profile, bool bOldFormat, ZipArchive zipArchive, System.IO.Compression.CompressionLevel compressionLevel)
        {
            // For each meta object in the project, it first checks for cancellation, then skips
            // transient and excluded objects, regenerates the working files when needed, and
            // finally copies the meta data and then the object data into new archive entries.
            foreach (IMetaObject eachObject in _project.MetaObjects)
            {
                // Handle cancellation requested by the user during the save
                if (reporter != null)
                {
                    reporter.SetCurrentObject(eachObject.ProjectHandle, eachObject.ObjectGuid);
                    if (reporter.CancellationRequested)
                    {
                        // Returning stops writing further objects. The caller still goes on to
                        // write the shared tables, profile, auxiliaries and unknown entries.
                        return;
                    }
                }

                if (IsTransient(eachObject))
                {
                    // transient objects are never saved
                    if (callback != null)
                    {
                        callback.NotifyTaskProgress(eachObject.Name);
                    }

                    continue;
                }

                // Objects collected by Save_DetermineNotSerializable, and all their children, are
                // left out of the archive.
                if (_objectsToSkipDuringSave.ContainsKey(eachObject.ObjectGuid))
                {
                    if (callback != null)
                    {
                        callback.NotifyTaskProgress(eachObject.Name);
                    }

                    continue;
                }

                // Working files are regenerated for every object when saving to another profile,
                // in the older format, or when the project source still holds untaken objects.
                // Otherwise only existing working files or archive entries are copied.
                if (profile != null ||
                    bOldFormat /*1.0*/ ||
                    (_project.Source != null && _project.Source.HasUntakenObjects))
                {
                    // The project's load is completed before any object is re-serialised.
                    _project.FinishLoad();

                    // create strings
                    string stMetaPath = GetWorkingFilePath(eachObject.ObjectGuid.ToString(), "meta");
                    string stObjectPath = GetWorkingFilePath(eachObject.ObjectGuid.ToString(), "object");

                    // save the files
#pragma warning disable 618 // We use that method, so it can be old :)
                    using (Stream metaStream = AuthFile.Create(stMetaPath))
                    using (Stream objectStream = AuthFile.Create(stObjectPath))
                    {
                        // The meta object itself is written first and then the object it holds.
                        // Both use the new binary writer and the save profile.
                        SaveToStream(metaStream, eachObject, eachObject.ObjectGuid, true, profile, reporter, false);
                        SaveToStream(objectStream, eachObject.Object, eachObject.ObjectGuid, true, profile, reporter, false);
#pragma warning restore 618
                    }
                }

                Guid objectGuid = eachObject.ObjectGuid;
                // CreateEntryInputStream prefers the working file over the archive. For example,
                // an object edited since loading has "<guid>.object" in the working folder and
                // that is copied, while an unchanged object is copied straight from the loaded
                // archive.
                using (var metaInputStream = CreateEntryInputStream(objectGuid.ToString(), "meta"))
                {
                    Debug.Assert(metaInputStream != null);
                    // Entry names are "<guid>.meta" and "<guid>.object". Guid.ToString produces
                    // lower-case hex, which matches the lower-cased keys used on the next load.
                    string zipEntryPath = GetZipEntryPath(eachObject.ObjectGuid.ToString(), "meta");

                    using (var metaOutStream = zipArchive.CreateEntry(zipEntryPath, compressionLevel).Open())
                    {
                        CopyStream(metaInputStream, metaOutStream);
                    }
                }

                objectGuid = eachObject.ObjectGuid;
                using (var objectInputStream = CreateEntryInputStream(objectGuid.ToString(), "object"))
                {
                    Debug.Assert(objectInputStream != null);
                    string zipEntryPath = GetZipEntryPath(eachObject.ObjectGuid.ToString(), "object");

                    using (var objectOutStream = zipArchive.CreateEntry(zipEntryPath, compressionLevel).Open())
                    {
                        CopyStream(objectInputStream, objectOutStream);
                    }
                }

                if (callback != null)
                {
                    callback.NotifyTaskProgress(eachObject.Name);
                }
            }
        }

        private void Save_WriteSharedDataStorage()
        {
            if (SharedDataStorage != null)
            {
                // Both tables are written as working auxiliary files. The names match the keys
                // LoadSharedDataStorage looks for after lower-casing.
                string stSST = GetWorkingFilePath("__shared_data_storage_string_table__", "auxiliary");
                string stSSST = GetWorkingFilePath("__shared_data_storage_schema_table__", "auxiliary");

                using (Stream sstStream = AuthFile.Create(stSST))
                using (Stream sststStream = AuthFile.Create(stSSST))
                {
                    SharedDataStorage.Save(sstStream, sststStream);
                }

                // Registering the names is what makes Save_WriteAux copy the two files into the
                // archive.
                _auxiliaryFiles["__shared_data_storage_string_table__"] = string.Empty;
                _auxiliaryFiles["__shared_data_storage_schema_table__"] = string.Empty;
            }
        }

        /// <summary>
        /// An explicit save profile replaces ProfileInformation before writing. Without one, the
        /// current information is written. The PROFILE7 auxiliary is always produced and
        /// registered, which is the name Load prefers.
        /// </summary>
        private void Save_WriteProfileData(Profile profile, string stProfileName)
        {
            if (profile != null)
            {
                ProfileInformation = new CmpMgrProfileInformation(profile, stProfileName);
            }

            using (var profileStream = AuthFile.Create(GetWorkingFilePath("PROFILE7", "auxiliary")))
            {
                IArchiveWriter2 profileWriter = APEnvironment.CreateBinaryArchiveWriter();
#pragma warning disable 618 // We use that method, so it can be old :)
                Debug.Assert(profileWriter != null);
                // The profile data is written with Unicode encoding, whereas object data in
                // SaveToStream uses UTF8.
                profileWriter.Initialize(profileStream, System.Text.Encoding.Unicode);
                profileWriter.Save(ProfileInformationExtensions.ToObjMgr(ProfileInformation));
#pragma warning restore 618
                _auxiliaryFiles["PROFILE7"] = string.Empty;
            }
        }

        private void Save_WriteAux(IProgressCallback callback, ZipArchive zipArchive, System.IO.Compression.CompressionLevel compressionLevel)
        {
            // The name list is taken as a snapshot, which includes the tables and profile
            // registered just before this step.
            string[] auxiliaries = GetAuxiliaries().ToArray();

            Debug.Assert(auxiliaries != null);
            if (callback != null)
            {
                callback.NotifyNextTask(APEnvironment.Engine.ResourceManager.GetString(Typeof.Strings, "SavingAuxiliaryFiles"), auxiliaries.Length, APEnvironment.Engine.ResourceManager.GetString(Typeof.Strings, "UnitObjects"), true);
            }

            foreach (string auxiliary in auxiliaries)
            {
                using (var auxInputStream = CreateEntryInputStream(auxiliary, "auxiliary"))
                {
                    // A registered name with neither a working file nor an archive entry is
                    // silently left out, but its progress step is still reported.
                    if (auxInputStream != null)
                    {
                        string zipEntryPath = GetZipEntryPath(auxiliary, "auxiliary");
                        using (var auxOutStream = zipArchive.CreateEntry(zipEntryPath, compressionLevel).Open())
                        {
                            CopyStream(auxInputStream, auxOutStream);
                        }
                    }
                }

                if (callback != null)
                {
                    callback.NotifyTaskProgress(auxiliary);
                }
            }
        }

        /// <summary>
        /// Unknown archive entries are copied back byte for byte under their original names, so
        /// files this format does not interpret survive a save.
        /// </summary>
        private void Save_WriteUnknownEntries(System.IO.Compression.ZipArchive zipArchive, System.IO.Compression.CompressionLevel compressionLevel)
        {
            foreach (KnownEntry knownEntry in _unknownEntries.Values)
            {
                using (var auxInputStream = CreateStreamFromKnownEntry(knownEntry))
                {
                    Debug.Assert(auxInputStream != null);
                    using (var auxOutStream = zipArchive.CreateEntry(knownEntry.Name, compressionLevel).Open())
                    {
                        CopyStream(auxInputStream, auxOutStream);
                    }
                }
            }
        }

#pragma warning disable 618 // We use that method, so it can be old :)
        /// <summary>
        /// Saves a IMetaObject and the IObject residing within to the given working files.
        /// </summary>
        /// <param name="stMetaPath">The path of the meta file.</param>
        /// <param name="stObjectPath">The path of the object file.</param>
        /// <param name="metaObject">The meta object.</param>
        /// <param name="bHandleStorageFormatIssues">Whether a profile upgrade is tried at save.</param>
        /// <param name="bUndoOperation">Set if the operation shall be undone.</param>
        /// <remarks>You are responsible to delete all temporary files by using DeleteWorkingFile</remarks>
        private void SaveToStream_MaybeUpgradeStorageProfile(string stMetaPath, string stObjectPath,
            IMetaObject metaObject, bool bHandleStorageFormatIssues, out bool bUndoOperation)
        {
            // At most two attempts are made. The first uses the stored profile information. If
            // either file asks for a retry, the second attempt resets ProfileInformation to the
            // running environment's profile, clears the skip set and rewrites both files. A retry
            // requested again on the second attempt ends the loop with bUndoOperation false.
            bUndoOperation = false;

            // profile upgrade loop
            for (int attempt = 0; attempt < 2; attempt++)
            {
                // Runs only on the second pass, after a retry was requested on the first.
                if (attempt == 1)
                {
                    // the _objectsToSkipAtPreSave is also used during save to check whether
                    // an attempt to pre-save (for this test only) was successful.
                    // to avoid that another pre-save is required, the information is cleared.
                    ProfileInformation = new CmpMgrProfileInformation(APEnvironment.Profile, APEnvironment.ProfileName);
                    _objectsToSkipDuringSave.Clear();
                }

                // Both output files are reopened on each attempt, so the second attempt writes its
                // own output into them.
                using (Stream metaOut = AuthFile.Create(stMetaPath))
                using (Stream objectOut = AuthFile.Create(stObjectPath))
                {
                    // Passing a null profile and reporter lets SaveToStream fall back to
                    // ProfileInformation.Profile when bHandleStorageFormatIssues is set.
                    var resultMeta = SaveToStream(metaOut, metaObject, metaObject.ObjectGuid, SharedDataStorage != null, null, null, bHandleStorageFormatIssues);
                    switch (resultMeta)
                    {
                        case SaveToStreamResult.RetryWithUpgradedStorageProfile:
                            // In C#, continue inside a switch continues the enclosing for loop,
                            // which starts the next attempt.
                            continue;
                        case SaveToStreamResult.UndoOperation:
                            bUndoOperation = true;
                            return;
                        case SaveToStreamResult.SavedSuccessfully:
                        default:
                            // The object is only written after its meta data saved without needing
                            // a retry or undo.
                            var resultObject = SaveToStream(objectOut, metaObject.Object, metaObject.ObjectGuid, SharedDataStorage != null, null, null, bHandleStorageFormatIssues);
                            switch (resultObject)
                            {
                                case SaveToStreamResult.RetryWithUpgradedStorageProfile:
                                    continue;
                                case SaveToStreamResult.UndoOperation:
                                    bUndoOperation = true;
                                    return;
                            }

                            // Reached when both parts saved successfully, or when the object
                            // result was a value the inner switch does not handle.
                            bUndoOperation = false;
                            return;
                    }
                }
            }
        }

        /// <summary>
        /// Serializes obj with either the new binary writer, which uses shared tables, or the older
        /// one. With a profile that differs from the running one it takes the conversion path. With
        /// bHandleStorageFormatIssues it uses the stored profile and turns write failures into a
        /// user decision.
        /// </summary>
        private SaveToStreamResult SaveToStream(
            Stream stream,
            IArchivable obj,
            Guid objectGuid,
            bool bNewBinary,
            Profile profile,
            SaveArchiveReporter reporter,
            bool bHandleStorageFormatIssues)
        {
            // The choice of writer is made before SetupSharedDataStorage, which creates the tables
            // only for the new binary format.
            IArchiveWriter2 binaryWriter = bNewBinary ? APEnvironment.CreateNewBinaryArchiveWriter() : APEnvironment.CreateBinaryArchiveWriter();
            Debug.Assert(binaryWriter != null);
            SetupSharedDataStorage(bNewBinary);

            binaryWriter.Initialize(stream, System.Text.Encoding.UTF8);

            bool bForceXmlProfileUpgrade = false;
            // Example: with a null profile, stored information present and the flag set, the
            // stored profile is used. If it equals APEnvironment.Profile, the plain save below
            // runs and the retry handling never triggers.
            if (profile == null && ProfileInformation != null && bHandleStorageFormatIssues)
            {
                profile = ProfileInformation.Profile;
                bForceXmlProfileUpgrade = true;

                if (reporter == null)
                {
                    // A reporter is needed on the conversion path, so one is created and pointed
                    // at this object when the caller passed none.
                    reporter = new SaveArchiveReporter(_lossOfDataAlreadyReported);
                    reporter.SetCurrentObject(_project.Handle, objectGuid);
                }
            }

            try
            {
                // Conversion applies only when the target profile differs from the running
                // environment's; an equal profile saves as usual.
                if (profile != null && !profile.Equals(APEnvironment.Profile))
                {
                    return SaveToStream_DifferentProfile((IArchivable2)obj, objectGuid, bForceXmlProfileUpgrade, binaryWriter, bNewBinary, profile, reporter);
                }

                if (bNewBinary)
                {
                    binaryWriter.Save(obj, SharedDataStorage);
                }
                else
                {
                    ((IArchiveWriter)binaryWriter).Save(obj);
                }

                return SaveToStreamResult.SavedSuccessfully;
            }
            catch
            {
                if (bForceXmlProfileUpgrade)
                {
                    // Only forced upgrades ask the user. Otherwise, or when no handler chose an
                    // action, the original exception is rethrown.
                    var retVal = HandleUnserializableDataError(objectGuid, obj.GetType(), reporter);
                    if (retVal != null)
                    {
                        return retVal.Value;
                    }
                }
                throw;
            }
        }

        /// <summary>
        /// Raises the unserializable-data event through the object manager. Handlers may request a
        /// profile upgrade or an undo, but not both. Upgrade maps to a retry result, undo to an
        /// undo result, and no choice to null, after which the caller throws.
        /// </summary>
        private SaveToStreamResult? HandleUnserializableDataError(Guid objectGuid, Type objectType, SaveArchiveReporter reporter)
        {
            UnserializableDataErrorEventArgs2 e2 = new UnserializableDataErrorEventArgs2(_project.Handle, objectGuid, objectType);
            RaiseUnserializableDataError(e2);

            if (e2.UpgradeProfile && e2.UndoOperation)
            {
                // Both flags at once is treated as a handler error, and no save result is
                // returned.
                throw new InvalidOperationException(
                    "Cannot both upgrade profile and undo operation at the same time.");
            }

            if (e2.UpgradeProfile)
            {
                // Reset the cancellation requested flag in the reporter.
                reporter.ResetCancellationRequested();

                // Force the profile upgrade and try to save below
                return SaveToStreamResult.RetryWithUpgradedStorageProfile;
            }
            if (e2.UndoOperation)
            {
                // Reset the cancellation requested flag in the reporter.
                reporter.ResetCancellationRequested();

                // Give up on the save and undo the operation
                return SaveToStreamResult.UndoOperation;
            }

            return null;
        }

        /// <summary>
        /// Writes with the target profile and collects problems in the reporter. Only when
        /// attemptToRetry is set are the reporter's cancellation and warning flags turned into user
        /// decisions here. Otherwise they remain set for the caller; the save loop, for instance,
        /// checks CancellationRequested before the next object.
        /// </summary>
        private SaveToStreamResult SaveToStream_DifferentProfile(
            IArchivable2 obj,
            Guid objectGuid,
            bool attemptToRetry,
            IArchiveWriter2 writer,
            bool newBinary,
            Profile profile,
            SaveArchiveReporter reporter)
        {
            // Here's the important part of this method. We save our given object using the given profile.
            if (newBinary)
            {
                // The new binary format also needs the shared tables during a profile conversion.
                writer.Save(obj, SharedDataStorage, profile, reporter);
            }
            else
            {
                ((IArchiveWriter2)writer).Save(obj, profile, reporter);
            }

            // attemptToRetry is only true when SaveToStream fell back to the stored profile.
            if (attemptToRetry)
            {
                // Check if the save was canceled because of unserializable data or loss of data.
                if (reporter.CancellationRequested)
                {
                    // The save was canceled or an unserializable data error was encountered and the handler for
                    // the related event may have rolled back the member(s) differing in their types
                    var retVal = HandleUnserializableDataError(objectGuid, obj.GetType(), reporter);

                    // A null result means no handler chose an action, so the code below raises an
                    // ObjectSaveException naming the object.
                    if (retVal != null)
                    {
                        // If the saved profile has been changed in the handler (or no save is possible because
                        // the user choosed to rollback the save operation at all)
                        return retVal.Value;
                    }

                    // let this error fall to the upper levels... they should handle that!
                    throw new ObjectSaveException(_project.Handle, objectGuid, string.Empty, Common.SafeGetFullName(_project.Handle, objectGuid));
                }
                else if (reporter.Warning)
                {
                    // No attempt was canceled, but there was loss of data and the user was asked
                    // what to do.

                    ////////////////////////////////////////////////////////////////////////
                    // 1. Notify all objects in the generated LossOfDataWarning list
                    LossOfDataWarningEventArgs2 e2 = new LossOfDataWarningEventArgs2(_project.Handle, objectGuid, obj.GetType());
                    // The data was written but some of it was lost in the conversion. Handlers
                    // decide between upgrading the profile, undoing the operation or accepting the
                    // loss.
                    RaiseLossOfDataWarning(e2);

                    // The same rule as for unserializable data: one action at most.
                    if (e2.UpgradeProfile && e2.UndoOperation)
                    {
                        throw new InvalidOperationException(
                            "Cannot both upgrade profile and undo operation at the same time.");
                    }

                    if (e2.UpgradeProfile)
                    {
                        reporter.ResetWarning(true);
                        return SaveToStreamResult.RetryWithUpgradedStorageProfile;
                    }
                    if (e2.UndoOperation)
                    {
                        reporter.ResetWarning(true);
                        // Give up on the save and undo the operation
                        return SaveToStreamResult.UndoOperation;
                    }

                    // Everything is ok, return success.
                    reporter.ResetWarning(false);
                    // Accepting the loss keeps the written output as a successful save.
                    return SaveToStreamResult.SavedSuccessfully;
                }
            }

            // Without retry handling, the result is success regardless of the reporter's state.
            return SaveToStreamResult.SavedSuccessfully;
        }

        /// <summary>
        /// Creates shared tables the first time something is written in the new binary format.
        /// Finishing the project load first ensures objects are loaded before the storage changes.
        /// </summary>
        private void SetupSharedDataStorage(bool bNewBinary)
        {
            if (bNewBinary && SharedDataStorage == null)
            {
                // save as new binary requires a shared data storage and we are in single mode so far
                // finish load project.
                _project.FinishLoad();

                SharedDataStorage = Common.CreateSharedDataStorage();
            }
        }
#pragma warning restore 0618



        //////////////////////////////////////////////////////////////////////
        //
        // calls from upper layer
        // construction/Initialization
        //

        /// <summary>
        /// Construct a new instance of a class implementing the IV3ProjectFormat interface.
        /// </summary>
        /// <param name="context">IProjectContext to load the project.</param>
        /// <param name="projectRecovery">IProjectRecovery instance with meta data from project recovery overlays.</param>
        /// <param name="storage"></param>
        /// <exception cref="ArgumentNullException">If context is null.</exception>
        /// <remarks>
        /// The object manager should notice the need using the ProjectRecovery information.
        /// May be, this switch should even depend on a new flag within the context.
        /// But isn't it up to the engine to reconstruct a project before creating the engine?
        /// Or should the object manager include the complete logic to handle all project load/save
        /// procedures and detect the need for recovery information by itself?
        /// </remarks>
        public V3ProjectFormat(IV3ProjectContext context, IProjectRecovery projectRecovery, IStorage storage)
        {
            // The context's stream is kept until Load() consumes it. Profile information is read
            // from the context right away, so it is available before loading.
            _projectContext = context ?? throw new ArgumentNullException("context");
            ProfileInformation = context.ExtractProfileInfo();
            Recovery = projectRecovery;
        }

        /// <summary>
        /// Construct a new instance of a class implementing the IV3ProjectFormat interface.
        /// </summary>
        /// <param name="profileInfo">The profile info to initialize this format with.</param>
        /// <param name="projectRecovery">IProjectRecovery instance with meta data from project recovery overlays.</param>
        /// <param name="bNewProject">Indicator, whether it is a new project</param>
        /// <exception cref="ArgumentNullException">If profileInfo is null.</exception>
        public V3ProjectFormat(IProfileInformation profileInfo, IProjectRecovery projectRecovery, bool bNewProject)
        {
            // Used without a load context. A new project starts with empty shared tables; for an
            // existing one the tables come from loading or from the first new-binary save.
            ProfileInformation = profileInfo ?? throw new ArgumentNullException("profileInfo");
            Recovery = projectRecovery;

            if (bNewProject)
            {
                SharedDataStorage = Common.CreateSharedDataStorage();
            }
        }

        /// <summary>
        /// Initialize the object manager without setting up any new information.
        /// </summary>
        /// <param name="project">The project this object manager instance belongs to.</param>
        /// <exception cref="ArgumentNullException">If project</exception>
        public void Initialize(IProjectFacadeForStorage project)
        {
            // Every load and save path depends on _project; GetWorkingFilePath, for example, reads
            // its working folder.
            _project = project ?? throw new ArgumentNullException("project");

            // set default working folder
            _stWorkingFolder = project.WorkingFolder;
        }

        /// <summary>
        /// Compacts the shared tables after loading, but only when the storage supports it and
        /// every meta object holds a real loaded object; any missing object or IUnknownObject means
        /// not all data has been read through the storage, so compaction is skipped.
        /// </summary>
        public void OnAfterProjectLoadFinished()
        {
            var storage2 = SharedDataStorage as ISharedDataStorage2;

            // there is no shared data storage, do nothing
            if (storage2 == null)
            {
                return;
            }

            // if any object could not be loaded, do not compact the shared data storage
            if (((MetaObjectsCollection)_project.MetaObjects).AllMetaObjects.Any(mo => mo.CurrentObjectReference == null || mo.CurrentObjectReference is IUnknownObject))
            {
                return;
            }

            // Reached only when every object loaded as a real, known object.
            storage2.CompactTables();
        }

        /// <summary>
        /// Closes the object manager.
        /// </summary>
        public void Close()
        {
            // free zip archive
            if (_zipArchive != null)
            {
                // Disposing the archive also disposes the memory copy it was opened on. After
                // this, archive-backed known entries give no stream because
                // CreateStreamFromKnownEntry returns null.
                _zipArchive.Dispose();
                _zipArchive = null;
            }

            _projectContext = null;

            // Auxiliary names are forgotten, while _knownEntries keeps its entries.
            _auxiliaryFiles.Clear();
        }


        //////////////////////////////////////////////////////////////////////
        //
        // basic load/save interface implementation
        //

        /// <summary>
        /// Fills a records meta and object information into a given MetaObject
        /// </summary>
        /// <param name="metaObject"></param>
        public void FillMetaObject(IMetaObject metaObject)
        {
            // Opens the meta and object data, working file first and archive second, and reloads
            // both into the existing meta object.
            using (var metaStream = CreateMetaEntryInputStream(metaObject.ObjectGuid))
            using (var objectStream = CreateObjectEntryInputStream(metaObject.ObjectGuid))
            {
                FillMetaObject(metaObject.ObjectGuid, metaStream, objectStream);
            }
        }

#pragma warning disable 612 // We use that method, so it can be old:)
        /// <summary>
        /// Fills a records meta and object information into a given MetaObject
        /// </summary>
        /// <param name="objectGuid"></param>
        /// <param name="metaStream"></param>
        /// <param name="objectStream"></param>
        internal MetaObject FillMetaObject(Guid objectGuid, Stream metaStream, Stream objectStream)
        {
            // use meta input stream to fill a MetaObject object
            IArchiveReader metaReader = Common.CreateArchiveReader(metaStream, SharedDataStorage != null, true);
            IArchiveReader objReader = Common.CreateArchiveReader(objectStream, SharedDataStorage != null, true);

            // replace in meta object manager
            MetaObject existingMetaObject = (MetaObject)_project.MetaObjects[objectGuid];

            // Reads into a fresh MetaObject and copies its properties into the existing one, so
            // the instance held by the project's collection stays in place and receives the new
            // values.
            MetaObject newMetaObject = new MetaObject(_project.Handle);
            if (SharedDataStorage != null && metaReader is IArchiveReader2)
            {
                ((IArchiveReader2)metaReader).Fill(newMetaObject, SharedDataStorage);
            }
            else
            {
                metaReader.Fill(newMetaObject);
            }

            existingMetaObject.CopyPropertiesFrom(newMetaObject);

            // Now load the two objects, providing the appropriate shared data storage if supported.
            IObject obj;
            if (SharedDataStorage != null && objReader is IArchiveReader2)
            {
                // Shared tables are used when present and supported, the same rule that
                // LoadObjectFromStream applies.
                obj = (IObject)((IArchiveReader2)objReader).Load(SharedDataStorage);
            }
            else
            {
                obj = (IObject)objReader.Load();
            }

            // New meta object. No need to reset 'new' flag.
            existingMetaObject.SetObject(obj, true, -1L);

            return existingMetaObject;
        }
#pragma warning restore 612

        /// <summary>
        /// Returns false only when neither a working file nor a known entry yields a stream, which
        /// includes archive entries after Close. On success, details of any partial deserialization
        /// come from the reporter.
        /// </summary>
        public bool TryLoadObject(Guid objectGuid, out IObject obj, out IIncompleteDeserializationInfo incompleteDeserializationInfo)
        {
            using (var objectStream = CreateEntryInputStream(objectGuid.ToString(), "object"))
            {
                if (objectStream != null)
                {
                    var reporter = new LoadArchiveReporter();
                    obj = LoadObjectFromStream(objectStream, reporter);
                    incompleteDeserializationInfo = reporter.IncompleteDeserializationInfo;
                    return true;
                }
            }
            obj = null;
            incompleteDeserializationInfo = null;
            return false;
        }

        /// <summary>
        /// Save the MetaObject.
        /// Create working copies of the meta and object file in temporary working files.
        /// Replace the original files with the working copies if everything is ok and the
        /// original file content should not be liked to the working copies anymore.
        /// </summary>
        /// <param name="metaObject">The meta object to save.</param>
        /// <param name="handleStorageFormatIssues">Indicates whether data has been saved
        /// with a profile which wouldn't provide storage format information for some types.
        /// In this case, profile upgrade is tried at save.</param>
        /// <returns><code>true</code> if operation was not cancelled, <code>false</code> if asked to undo the save.</returns>
        public bool SaveMetaObject(IMetaObject metaObject, bool handleStorageFormatIssues)
        {
            // create strings
            string stTempMetaPath = GetWorkingFilePath(metaObject.ObjectGuid.ToString(), "tempmeta");
            // Writes into temporary ".tempmeta" and ".tempobject" files first. The real ".meta"
            // and ".object" working files are overwritten only if the save was not undone, so an
            // undo leaves the previous working copies intact.
            string stTempObjectPath = GetWorkingFilePath(metaObject.ObjectGuid.ToString(), "tempobject");

            bool undoOperation;
            SaveToStream_MaybeUpgradeStorageProfile(stTempMetaPath, stTempObjectPath, metaObject,
                handleStorageFormatIssues, out undoOperation);
            // false tells the caller the user chose to undo; the real working files were not
            // touched.
            if (undoOperation)
            {
                return false;
            }

            string stMetaPath = GetWorkingFilePath(metaObject.ObjectGuid.ToString(), "meta");
            string stObjectPath = GetWorkingFilePath(metaObject.ObjectGuid.ToString(), "object");
            // Overwrite is allowed, since an earlier save of the same object may have left working
            // files.
            AuthFile.Copy(stTempMetaPath, stMetaPath, true);
            AuthFile.Copy(stTempObjectPath, stObjectPath, true);
            // Clearing the deletion marker keeps a re-saved object from being removed by
            // Save_RemoveFilesMarkedAsDeleted on the next project save.
            DeleteWorkingFile(metaObject.ObjectGuid.ToString(), "deleted");
            return true;
        }
        
        /// <summary>
        /// Removes the corresponding object.
        /// </summary>
        /// <param name="objectGuid">The object guid.</param>
        public void Remove(Guid objectGuid)
        {
            // Marks the object as deleted with an empty "<guid>.deleted" file and drops its
            // working copies. The archive entries stay, but the next project save removes the meta
            // object from the collection, so they are not written again.
            string temp = objectGuid.ToString();
            var fs = AuthFile.Create(GetWorkingFilePath(temp, "deleted"));
            fs.Close();
            DeleteWorkingFile(temp, "meta");
            DeleteWorkingFile(temp, "object");
        }


        //////////////////////////////////////////////////////////////////////
        //
        // At the moment the object manager does complete project load
        // Remove the project context.
        // Maybe the engine should do the load by itself...
        //

        /// <summary>
        /// Loads the project.
        /// </summary>
        public void Load()
        {
            // If this is a recovery project the 2nd load after recovery would fail after we have 
            // inserted unknown files into _deletedEntries or _auxiliaryFiles.
            // To avoid such error prone behavior we decided that asvKernel.Project.Recover can only
            // be called on a new instance obtained by a call to asvKernel.Projects.CreateProjectObject.
            // This is an appropriate solution for the moment since in future all project recovery logic
            // might be moved to another place. Maybe we'll do so asap, because the project is not used
            // afterwards the recovery project could by opened directly from this object manager instance...
            Load(_projectContext.Stream, _projectContext.StreamName);

            // Fill the project context pointer to null.
            // Dispose if the stream if necessary (implements IDisposable).
            IDisposable disposable = _projectContext as IDisposable;
            // The context's stream is only needed during loading and is disposed right after.
            // Because _projectContext is null from here on, Load() and Save(IArchiveReporter2) may
            // only be called while it is still set.
            if (disposable != null)
            {
                disposable.Dispose();
            }

            _projectContext = null;
        }


        //////////////////////////////////////////////////////////////////////
        //
        // Auxiliary files
        //

        public IEnumerable<string> GetAuxiliaries()
        {
            // Returns a copy of the names, so later changes to the set do not affect callers that
            // are enumerating.
            string[] auxiliaryFiles = new string[_auxiliaryFiles.Keys.Count];
            _auxiliaryFiles.Keys.CopyTo(auxiliaryFiles, 0);
            return auxiliaryFiles;
        }

        public bool ExistsAuxiliary(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            // Case-insensitive, so "profile7" matches a registered "PROFILE7".
            return _auxiliaryFiles.ContainsKey(name);
        }

        /// <summary>
        /// A stream writes or replaces the named working file and registers the name. A null stream
        /// deletes the working file and unregisters the name. Both run under the auxiliary lock,
        /// and any failure is wrapped in AuxiliaryFileException.
        /// </summary>
        public void PutAuxiliary(string name, Stream readableStream)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            lock (_auxiliarySyncObject)
            {
                try
                {
                    if (readableStream != null)
                    {
                        using (var auxOutStream = AuthFile.Create(GetWorkingFilePath(name, "auxiliary")))
                        {
                            CopyStream(readableStream, auxOutStream);
                            // The name is registered only after the copy succeeded; a failed copy
                            // leaves the set unchanged.
                            _auxiliaryFiles[name] = string.Empty;
                        }
                    }
                    else
                    {
                        DeleteWorkingFile(name, "auxiliary");
                        _auxiliaryFiles.Remove(name);
                    }
                }
                catch (Exception ex)
                {
                    throw new AuxiliaryFileException(ex);
                }
            }
        }

        /// <summary>
        /// Copies the named auxiliary into writableStream from the working file if one exists,
        /// otherwise from the known entry. The destination ends up positioned after the data, so
        /// callers rewind it before reading, as Load and GetMissingTypesFromAuxStream do.
        /// </summary>
        public void GetAuxiliary(string name, Stream writableStream)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            if (writableStream == null)
            {
                throw new ArgumentNullException("writableStream");
            }

            // Read auxiliary stream and stream it to writableStream.
            lock (_auxiliarySyncObject)
            {
                if (!_auxiliaryFiles.ContainsKey(name))
                {
                    // An unregistered name throws with no inner exception, which separates it from
                    // the read failures wrapped below.
                    throw new AuxiliaryFileException(); // not found
                }

                try
                {
                    using (var auxInputStream = CreateEntryInputStream(name, "auxiliary"))
                    {
                        Debug.Assert(auxInputStream != null);
                        auxInputStream.CopyTo(writableStream);
                    }
                }
                catch (Exception ex)
                {
                    throw new AuxiliaryFileException(ex);
                }
            }
        }


        //////////////////////////////////////////////////////////////////////
        //
        // Project saving
        //

        /// <summary>
        /// Save the project to the project context.
        /// </summary>
        /// <param name="context">IProjectContext defining where to save to.</param>
        /// <param name="reporter">IArchiveReporter2 interface for reporting problems.</param>
        /// <exception cref="InvalidOperationException">If context is not IV3ProjectContext</exception>
        public void Save(IProjectContext context, IArchiveReporter2 reporter)
        {
            // Saving requires a V3 context. Its profile and profile name are passed on, so a
            // non-null profile in the context triggers conversion.
            IV3ProjectContext v3Context = context as IV3ProjectContext;
            if (v3Context == null)
            {
                throw new InvalidOperationException("Wrong project context for saving project");
            }

            // save to the project context
            Save(v3Context.Stream, v3Context.StreamName, v3Context.Profile, v3Context.ProfileName, reporter);
        }

        /// <summary>
        /// Save the project to the project context it was created with.
        /// </summary>
        /// <param name="reporter">IArchiveReporter2 interface for reporting problems.</param>
        public void Save(IArchiveReporter2 reporter)
        {
            // Uses the context from construction, so it relies on _projectContext still being set.
            Save(_projectContext.Stream, _projectContext.StreamName, _projectContext.Profile, _projectContext.ProfileName, reporter);
        }


        //////////////////////////////////////////////////////////////////////
        //
        // Transaction
        //

        public ITransactionObjectData CreateTransactionObjectData()
        {
            // The transaction data works against this project and this format instance.
            return new V3TransactionObjectData(_project, this);
        }


        //////////////////////////////////////////////////////////////////////
        //
        // Properties
        //

        public ISharedDataStorage SharedDataStorage { get; private set; }

        /// <summary>
        /// Set only by the constructors. When it is null, every recovery branch in loading is
        /// skipped.
        /// </summary>
        public IProjectRecovery Recovery { get; private set; }

        /// <summary>
        /// Read only during save to choose the zip compression. Values other than Fast and Normal
        /// store entries uncompressed.
        /// </summary>
        public ProjectCompressionLevel CompressionLevel { get; set; }

        /// <summary>
        /// Replaced by Load from the profile auxiliary, by saves in the older format or with an
        /// explicit profile, and by the second profile-upgrade attempt.
        /// </summary>
        public IProfileInformation ProfileInformation { get; set; }

        /// <summary>
        /// Generate a list of type Guids which would not be serializable by the given profile
        /// using the legacy archive format.
        /// </summary>
        /// <param name="profile"></param>
        /// <returns></returns>
        public IEnumerable<Guid> GetUnserializableTypes(Profile profile)
        {
            // Trial-saves every non-transient object to Stream.Null with the given profile. Only
            // TypeNotSerializableException is collected, and any other exception propagates. The
            // list is not de-duplicated, so a type Guid appears once per failing object. A null
            // profile yields an empty list.
            LList<Guid> list = new LList<Guid>();
            if (profile != null)
            {
                foreach (IMetaObject metaObject in _project.MetaObjects)
                {
                    // The cast selects the IMetaObjectStub overload of IsTransient.
                    if (!IsTransient((IMetaObjectStub)metaObject))
                    {
                        try
                        {
#pragma warning disable 618 // We use that method, so it can be old:)
                            Debug.Assert(metaObject is IArchivable2);
                            IArchivable archivable = metaObject.Object as IArchivable2;
                            if (archivable == null || archivable is IUnknownObject)
                            {
                                continue;
                            }

                            // As in Save_DetermineNotSerializable, the new binary writer here may
                            // create shared tables for an older-format project.
                            SaveToStream(Stream.Null, archivable, metaObject.ObjectGuid, true, profile, null, false);
#pragma warning restore 618
                        }
                        catch (TypeNotSerializableException e)
                        {
                            list.Add(e.TypeGuid);
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Generate a list of missing types.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<MissingTypeInformation2> GetMissingTypes()
        {
            // The newer "MissingTypeInformation" list is read first. Entries from the older list
            // are then added only for packages not already present, so newer data takes
            // precedence.
            List<MissingTypeInformation2> effectiveMissingTypes = new List<MissingTypeInformation2>();

            GetMissingTypes(effectiveMissingTypes);
            GetMissingTypesLegacy(effectiveMissingTypes);

            return effectiveMissingTypes;
        }


        //////////////////////////////////////////////////////////////////////
        //
        // Recovery
        //

        public void LoadObjectsFromRecovery()
        {
            // Without recovery data there is nothing to do. Otherwise the shared tables are
            // reloaded from recovery, replacing any current ones, before any recovery meta data is
            // read.
            if (Recovery == null)
            {
                return;
            }

            using (var sST = Recovery.GetStreamSharedStorageString())
            using (var sSST = Recovery.GetStreamSharedStorageSchema())
            {
                LoadSharedStorage(sST, sSST);
            }

            Recovery.IterateWorkingFolder(LoadAndAddElementFromProjectRecovery);
        }


        //////////////////////////////////////////////////////////////////////
        //
        // Verification
        //

        public void Verify(string path, IEnumerable<Guid> projectAttributes, IProjectVerificationInformation projectVerificationInformation)
        {
            // Decides the use case from the project attributes and checks the detached signature
            // file when the use case is supported. It then checks any signature embedded in the
            // archive and reports the signer name, certificates and timestamp. The project itself
            // is not loaded here.
            string stName = string.Empty;
            X509Certificate2Collection certs = null;
            DateTime timeStampUtc = default(DateTime);
            X509UseCase useCase = X509UseCase.ProjectLoading;

            Stream inStream = null;

            try
            {
                if (projectAttributes != null)
                {
                    // A project that is both primary and library uses the primary use case.
                    bool isPrimary = projectAttributes.Contains(ProjectAttributes.Primary);
                    bool isLibrary = projectAttributes.Contains(ProjectAttributes.Library);

                    if (isPrimary)
                    {
                        useCase = X509UseCase.ProjectLoadingPrimary;
                        // Only a primary project that is not used concurrently hands its working
                        // folder to the engine as the unsaved-data directory.
                        if (!projectVerificationInformation.IsConcurrentlyUsed)
                        {
                            Debug.Assert(APEnvironment.Engine is IProjectRecoveryHandler);
                            ((IProjectRecoveryHandler) APEnvironment.Engine).UnsavedDataDirectory = _stWorkingFolder;
                        }
                    }
                    else if (isLibrary)
                    {
                        useCase = X509UseCase.ProjectLoadingLibrary;
                    }
                }

                if (APEnvironment.SecurityMgr.X509CertificateProvider.IsUseCaseSupported(useCase))
                {
                    try
                    {
                        // Reads the project bytes into file and the detached signature into sig;
                        // the code below allows sig to be null.
                        byte[] sig = AuthFile.ReadAllSignatureBytes(AuthFile.GetSignatureFileName(path), out var file);

                        if (APEnvironment.SecurityMgr.X509CertificateProvider.IsUseCaseEnforced(useCase))
                        {
                            // When the use case is enforced, verification runs even without a
                            // signature, and VerifySignedBytesPkcs7 decides how to handle a
                            // missing one.
                            APEnvironment.SecurityMgr.VerifySignedBytesPkcs7(useCase, path, file, sig, out stName, out certs, out timeStampUtc);
                        }
                        else if (sig != null)
                        {
                            APEnvironment.SecurityMgr.VerifySignedBytesPkcs7(useCase, path, file, sig, out stName, out certs, out timeStampUtc);
                        }
                        // The bytes already read are wrapped in a non-writable memory stream, so
                        // the embedded-signature check does not reopen the file.
                        inStream = new MemoryStream(file, 0, file.Length, false, false);
                    }
                    catch (Exception e)
                    {
                        if (e is X509UsageException)
                        {
                            // Certificate usage errors are wrapped in
                            // SilentOperationCancelledException; all other errors propagate
                            // unchanged.
                            throw new SilentOperationCancelledException(e);
                        }
                        throw;
                    }
                }
                else
                {
                    inStream = new AuthFileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read, bSequentialAccess: true);
                }
                // A different returned stream is the decrypted content of a signed archive and is
                // disposed right away; the input stream is disposed in the finally block.
                Stream verifiedStream = TryToVerifySignedArchive(inStream, useCase, ref certs);
                if (!ReferenceEquals(verifiedStream, inStream))
                {
                    verifiedStream.Dispose();
                }

                // When both signatures exist, the name and timestamp come from the detached
                // signature, while certs holds those of the embedded one, because
                // TryToVerifySignedArchive overwrites it through ref.
                projectVerificationInformation.Name = stName;
                projectVerificationInformation.Certs = certs;
                projectVerificationInformation.TimeStampUtc = timeStampUtc;
            }
            finally
            {
                inStream?.Dispose();
            }
        }

        public void UnmarkMetaObjectAsDeleted(IMetaObject metaObject)
        {
            // Removes the deletion marker, so Save_RemoveFilesMarkedAsDeleted no longer drops the
            // object.
            DeleteWorkingFile(metaObject.ObjectGuid.ToString(), "deleted");
        }

        /// <summary>
        /// Reads the magic at the current position, which must be the start. If it matches, the
        /// archive is opened as an authenticated zip, its certificate validated and its decrypted
        /// stream returned. Either way, the returned stream is rewound, so it must be seekable.
        /// </summary>
        private static Stream TryToVerifySignedArchive(Stream stream, X509UseCase useCase, ref X509Certificate2Collection certs)
        {
            byte[] magic = new byte[V3ProjectConstants.ARCHIVE_EMBEDDED_SIGNATURE_MAGIC.Length];
            stream.Read(magic, 0, magic.Length);
            if (magic.SequenceEqual(V3ProjectConstants.ARCHIVE_EMBEDDED_SIGNATURE_MAGIC))
            {
                try
                {
                    stream.Position = 0;
                    var authZA = new AuthZipArchive(stream, ZipArchiveMode.Read);
                    if (!authZA.IsVerified)
                    {
                        // The message text is fixed, not localized; like other usage errors, it is
                        // turned into a silent cancellation below.
                        throw new X509UsageException(useCase, "Corrupted zip archive");
                    }

                    // Replaces the caller's certificates with the single certificate from the
                    // archive.
                    certs = new X509Certificate2Collection(authZA.Certificate);
                    // The validation date is the certificate's own NotAfter, and the first element
                    // is the certificate just added.
                    APEnvironment.SecurityMgr.X509CertificateProvider.ValidateCertificates(X509UseCase.ArchiveSigningValidation, certs, certs[0].NotAfter);
                    stream = authZA.DecryptedStream;
                }
                catch (Exception e)
                {
                    if (e is X509UsageException)
                    {
                        throw new SilentOperationCancelledException(e);
                    }

                    if (e is ArchiveSignatureVerificationException)
                    {
                        // A failed archive verification is also turned into a silent cancellation,
                        // wrapping a usage exception that names the failure.
                        throw new SilentOperationCancelledException(
                            new X509UsageException(useCase, "Verification of zip archive failed"));
                    }

                    throw;
                }
            }

            stream.Position = 0;
            return stream;
        }


        //////////////////////////////////////////////////////////////////////
        //
        // Encryption
        //

        public IEncryptionStrategy EncryptionStrategy { get; private set; }

        /// <summary>
        /// Takes effect on the next save; the password is not checked here.
        /// </summary>
        public void EnableEncryption(string stPassword)
        {
            EncryptionStrategy = new PasswordEncryptionStrategy(stPassword);
        }

        /// <summary>
        /// The list becomes the circle of trust that SaveWithX509Encryption encrypts for.
        /// </summary>
        public void EnableX509Encryption(IList<X509Certificate2> x509CircleOfTrust)
        {
            EncryptionStrategy = new X509EncryptionStrategy(x509CircleOfTrust);
        }

        public void EnableIntegrityCheck()
        {
            // A new instance is used here, while loading uses IntegrityCheckStrategy.Instance;
            // Save matches by type, so both lead to the checksum envelope.
            EncryptionStrategy = new IntegrityCheckStrategy();
        }

        public void EnableDongleEncryption(IDongleEncryption dongleEncryption)
        {
            // The dongle's secret data is read at save time to derive the key.
            EncryptionStrategy = new DongleEncryptionStrategy(dongleEncryption);
        }

        public void DisableEncryption()
        {
            // A null strategy makes Save write a plain archive.
            EncryptionStrategy = null;
        }


        //////////////////////////////////////////////////////////////////////
        //
        // Privates
        //

        internal Stream CreateMetaEntryInputStream(Guid objectGuid)
        {
            // Working file first, archive or recovery second; null when neither exists.
            return CreateEntryInputStream(objectGuid.ToString(), "meta");
        }

        internal Stream CreateObjectEntryInputStream(Guid objectGuid)
        {
            return CreateEntryInputStream(objectGuid.ToString(), "object");
        }

        /// <summary>
        /// Example: ("PROFILE7", "auxiliary") first tries "&lt;working
        /// folder&gt;\PROFILE7.auxiliary" and then the known-entry key "profile7.auxiliary".
        /// Returns null when neither exists, or when the entry's source is no longer available.
        /// </summary>
        private Stream CreateEntryInputStream(string stEntry, string stExtension)
        {
            string workingFileName = GetWorkingFilePath(stEntry, stExtension);
            if (AuthFile.Exists(workingFileName))
            {
                return AuthFile.OpenRead(workingFileName);
            }

            string entryName = GetZipEntryPath(stEntry, stExtension).ToLowerInvariant();
            if (_knownEntries.TryGetValue(entryName, out var entry) && entry != null)
            {
                return CreateStreamFromKnownEntry(entry);
            }

            return null;
        }

        private bool IsProjectFileIntegrityDisabled(Profile profile)
        {
            if (profile != null)
            {
                Guid plugInGuid = PlugInGuidAttribute.FromAssembly(GetType().Assembly).Guid;
                VersionConstraint vc = profile.GetVersionConstraint(plugInGuid);
                if (vc == null)
                {
                    return true;
                }
                else
                {
                    return !(vc is ExactVersionConstraint evc) || evc.Version < new Version(3, 5, 13, 0);
                }
            }
            else
            {
                bool bRet = false;
                // Without OEM customization, or without the value, bRet stays false and the check
                // is on.
                if (APEnvironment.Engine.OEMCustomization != null && APEnvironment.Engine.OEMCustomization.HasValue("Security", "DisableProjectFileIntegrity"))
                {
                    bRet = APEnvironment.Engine.OEMCustomization.GetBoolValue("Security", "DisableProjectFileIntegrity");
                }
                return bRet;
            }
        }


#pragma warning restore 612
        #region Path helpers

        /// <summary>
        /// Builds "&lt;working folder&gt;\&lt;entry&gt;.&lt;ext&gt;", adding the dot when missing;
        /// ("abc", "meta") becomes "...\abc.meta". It reads _project, so Initialize must have run.
        /// </summary>
        private string GetWorkingFilePath(string stEntry, string stExtension)
        {
            Debug.Assert(stEntry != null);
            Debug.Assert(stExtension != null);

            if (!stExtension.StartsWith("."))
            {
                stExtension = "." + stExtension;
            }

            return Path.Combine(_project.WorkingFolder, stEntry + stExtension);
        }

        /// <summary>
        /// Builds the same name without a folder and keeps its casing. Lookups in _knownEntries
        /// lower-case the result themselves.
        /// </summary>
        private string GetZipEntryPath(string stEntry, string stExtension)
        {
            Debug.Assert(stEntry != null);
            Debug.Assert(stExtension != null);

            if (!stExtension.StartsWith("."))
            {
                stExtension = "." + stExtension;
            }

            return stEntry + stExtension;
        }

        /// <summary>
        /// Opens the data behind a known entry from its source. Archive entries need the archive to
        /// still be open, and recovery entries need a recovery object. Otherwise null is returned.
        /// </summary>
        private Stream CreateStreamFromKnownEntry(KnownEntry entry)
        {
            switch (entry.EntryType)
            {
                case EntryTypes.ZipArchiveEntry:
                    if (_zipArchive != null)
                    {
                        // Looks up by the original-case name stored in the entry.
                        return _zipArchive.GetEntry(entry.Name).Open();
                    }
                    break;
                case EntryTypes.ProjectRecovery:
                    if (Recovery != null)
                    {
                        return Recovery.GetStream(entry.Name);
                    }
                    break;
                default:
                    // Only reachable for a value outside the two declared entry types.
                    throw new InvalidOperationException("Unknown entry type");
            }

            return null;
        }

        #endregion Path helpers

        /// <summary>
        /// Creates a Rijndael instance
        /// </summary>
        /// <param name="stPassword">Password used for derivation of the encryption key</param>
        /// <param name="salt">Salt used for derivation</param>
        /// <returns>Rijndael encryption object</returns>
        private static SymmetricAlgorithm CreateRijndael(string stPassword, byte[] salt)
        {
            // generate a 256 bit key
            PasswordDeriveBytes passwordBytes = new PasswordDeriveBytes(stPassword, salt, "SHA256", 1000);

            // The key is derived with PasswordDeriveBytes using SHA256, the file's salt and 1000
            // iterations. Reading existing files depends on these parameters staying the same,
            // because loading derives the same key.
            Rijndael rijndael = Rijndael.Create();
            rijndael.KeySize = 256;
            // KeySize / 8 gives 32 key bytes. The default 128-bit block size matches the 16-byte
            // IVs read from and written to the headers.
            rijndael.Key = passwordBytes.GetBytes(rijndael.KeySize / 8);
            rijndael.Padding = PaddingMode.PKCS7;
            return rijndael;
        }

        /// <summary>
        /// Creates a Rijndael instance
        /// </summary>
        /// <param name="secretData">Array containing password or dongle data used for derivation of the encryption key</param>
        /// <param name="salt">Salt used for derivation</param>
        /// <returns>Rijndael encryption object</returns>
        private static SymmetricAlgorithm CreateRijndael(byte[] secretData, byte[] salt)
        {
            // generate a 256 bit key
            PasswordDeriveBytes passwordBytes = new PasswordDeriveBytes(secretData, salt, "SHA256", 1000);

            // Same derivation as the string overload, with the dongle's secret bytes in place of a
            // password.
            Rijndael rijndael = Rijndael.Create();
            rijndael.KeySize = 256;
            rijndael.Key = passwordBytes.GetBytes(rijndael.KeySize / 8);
            rijndael.Padding = PaddingMode.PKCS7;
            return rijndael;
        }

        /// <summary>
        /// Copies from each stream's current position to the end; callers rewind the source first
        /// where needed.
        /// </summary>
        private static void CopyStream(Stream sourceStream, Stream destStream)
        {
            Debug.Assert(sourceStream != null);
            Debug.Assert(destStream != null);

            sourceStream.CopyTo(destStream);
        }

        /// <summary>
        /// A missing file is not an error, so Remove and SaveMetaObject can call this
        /// unconditionally.
        /// </summary>
        private void DeleteWorkingFile(string stEntry, string stExtension)
        {
            string stObjectFile = GetWorkingFilePath(stEntry, stExtension);
            if (AuthFile.Exists(stObjectFile))
            {
                AuthFile.Delete(stObjectFile);
            }
        }


        #region IProjectFormatObjectManager : Private Methods

        /// <summary>
        /// Unlike the collection indexer, a missing Guid raises InvalidObjectGuidException carrying
        /// the project handle.
        /// </summary>
        private IMetaObject GetByGuid(Guid objectGuid)
        {
            IMetaObject existingMetaObject;
            if (_project.MetaObjects.TryGet(objectGuid, out existingMetaObject))
            {
                return existingMetaObject;
            }

            throw new InvalidObjectGuidException(_project.Handle, objectGuid);
        }

        /// <summary>
        /// Checks and returns whether the IMetaObject or one of its parent constructs is transient.
        /// </summary>
        /// <param name="mos"></param>
        /// <returns></returns>
        private bool IsTransient(IMetaObjectStub mos)
        {
            // An object is transient when its type implements ITransientObject or, through
            // recursion, when any ancestor is. A child of a transient grandparent is therefore
            // transient. Any exception along the way yields false, and the object is treated as
            // saveable.
            Debug.Assert(mos != null);
            try
            {
                if (Typeof.ITransientObject.IsAssignableFrom(mos.ObjectType))
                {
                    return true;
                }

                if (mos.ParentObjectGuid != Guid.Empty)
                {
                    // The parent comes from the project's collection, and the recursion ends at an
                    // object whose parent Guid is empty.
                    IMetaObjectStub parentInformation = (IMetaObjectStub)_project.MetaObjects[mos.ParentObjectGuid];
                    return IsTransient(parentInformation);
                }

                return false;
            }
            catch
            {
                // For historic connections, it might not be possible to determine the necessary information.
                // Returning false leads to save the unknown object... But we cannot do it better.
                return false;
            }
        }

        /// <summary>
        /// Same rule as the stub overload, but it reads the type through a cast to MetaObject. If
        /// that cast fails, the catch returns false.
        /// </summary>
        private bool IsTransient(IMetaObject mo)
        {
            Debug.Assert(mo != null);

            try
            {
                if (typeof(ITransientObject).IsAssignableFrom(((MetaObject)mo).ObjectType))
                {
                    return true;
                }

                if (mo.ParentObjectGuid != Guid.Empty)
                {
                    IMetaObject parentInformation = _project.MetaObjects[mo.ParentObjectGuid];
                    return IsTransient(parentInformation);
                }

                return false;
            }
            catch
            {
                // For historic connections, it might not be possible to determine the necessary information.
                // Returning false leads to save the unknown object... But we cannot do it better.
                return false;
            }
        }

        /// <summary>
        /// Adds the object and, recursively, every descendant to the set. The value is always null,
        /// so the dictionary works as a set, and repeated Guids simply overwrite.
        /// </summary>
        private void SkipObjectAndChildren(IMetaObject metaObject, LDictionary<Guid, object> objectsToSkip)
        {
            if (metaObject == null)
            {
                return;
            }

            objectsToSkip[metaObject.ObjectGuid] = null;

            IEnumerable<Guid> children = metaObject.SubObjectGuids;
            foreach (Guid eachGuid in children)
            {
                // GetByGuid throws for a child Guid not present in the project.
                IMetaObject childMetaObject = GetByGuid(eachGuid);
                SkipObjectAndChildren(childMetaObject, objectsToSkip);
            }
        }

        /// <summary>
        /// Reads the older missing-type list. A type counts as missing when resolving its Guid
        /// throws. At most one entry is added per owning package and version, with an empty type
        /// name and a zero Version.
        /// </summary>
        private void GetMissingTypesLegacy(List<MissingTypeInformation2> effectiveMissingTypes)
        {
            if (ExistsAuxiliary("SaveAsNotificationData"))
            {
                var missingTypes = GetMissingTypesFromAuxStream<MissingTypeInformationListFormatter, MissingTypeInformation>("SaveAsNotificationData");

                foreach (var missingType in missingTypes)
                {
                    try
                    {
                        APEnvironment.GetTypeInformation(missingType.MissingTypeGuid);
                    }
                    catch
                    {
                        // check, whether package information was already there due to other types needed

                        if (!effectiveMissingTypes.Exists(p => p.OwningPackageId == missingType.OwningPackageId	&& p.OwningPackageVersion == missingType.OwningPackageVersion))
                        {
                            // The package information is carried over, while the newer list's type
                            // name and version are filled with placeholders.
                            MissingTypeInformation2 missingType2 = new MissingTypeInformation2(
                                missingType.MissingTypeGuid,
                                string.Empty,
                                new Version(),
                                missingType.OwningPackageId,
                                missingType.OwningPackageName,
                                missingType.OwningPackageVersion);

                            effectiveMissingTypes.Add(missingType2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the newer missing-type list and keeps each type whose Guid cannot be resolved,
        /// skipping Guids already in the list.
        /// </summary>
        private void GetMissingTypes(List<MissingTypeInformation2> effectiveMissingTypes)
        {
            if (ExistsAuxiliary("MissingTypeInformation"))
            {
                var missingTypes = GetMissingTypesFromAuxStream<MissingTypeInformation2ListFormatter, MissingTypeInformation2>("MissingTypeInformation");

                foreach (var missingType in missingTypes)
                {
                    try
                    {
                        APEnvironment.GetTypeInformation(missingType.MissingTypeGuid);
                    }
                    catch
                    {
                        // check, whether package information was already there due to other types needed
                        if (effectiveMissingTypes.TrueForAll(p => p.MissingTypeGuid != missingType.MissingTypeGuid))
                        {
                            // move information to intended list
                            effectiveMissingTypes.Add(missingType);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deserializes the whole auxiliary with a new formatter instance and casts the result to a
        /// list. A different stored type makes the cast throw.
        /// </summary>
        private IList<TResult> GetMissingTypesFromAuxStream<TFormatter, TResult>(
            string auxiliaryName) where TFormatter : IFormatter, new()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                GetAuxiliary(auxiliaryName, stream);
                // GetAuxiliary leaves the stream positioned at its end, so it is rewound before
                // the formatter reads it.
                stream.Position = 0;
                
                return (IList<TResult>)new TFormatter().Deserialize(stream);
            }
        }

        private void RaiseLossOfDataWarning(LossOfDataWarningEventArgs e)
        {
            // Handlers registered on the object manager set the upgrade or undo flags that
            // SaveToStream_DifferentProfile reads after this returns.
            APEnvironment.ObjectMgr.RaiseLossOfDataWarning(e);
        }

        private void RaiseUnserializableDataError(UnserializableDataErrorEventArgs e)
        {
            // Used by HandleUnserializableDataError, which reads the handlers' choice from the
            // event args afterwards.
            APEnvironment.ObjectMgr.RaiseUnserializableDataError(e);
        }

        /// <summary>
        /// Tells CreateStreamFromKnownEntry where to read an entry from: the loaded archive or the
        /// recovery store.
        /// </summary>
        private enum EntryTypes
        {
            ZipArchiveEntry,
            ProjectRecovery,
        }

        /// <summary>
        /// An entry's original-case name together with its source. The original case is needed for
        /// ZipArchive.GetEntry and Recovery.GetStream, while the dictionaries are keyed by the
        /// lower-cased name.
        /// </summary>
        private sealed class KnownEntry
        {
            public KnownEntry(string name, EntryTypes entryType)
            {
                Name = name;
                EntryType = entryType;
            }

            public string Name { get; }
            public EntryTypes EntryType { get; }
        }

        #endregion IProjectFormatObjectManager : Private Methods
    }
}
