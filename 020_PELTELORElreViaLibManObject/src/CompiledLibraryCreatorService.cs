/*
 * Writes the primary project into a zip-based compiled library file, checking project information
 * and licensing settings before the file is created. Objects go in first: each becomes a cloned
 * meta-object and either a full object copy or an empty type stub, and children wait until their
 * parent has been handled. Next come the language model and, in the new signed format, one parse
 * tree per compiled POU, encrypted with a random license password when dongle or OEM licensing is
 * active. Then the shared string and schema tables, the license and browser-cache entries, the
 * documentation and its translations are added. The shared data storage is created lazily by the
 * first archive writer and passed along the steps, so the table entries can only be written after
 * every writer has finished. Any failure deletes the partly written file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using System.Linq;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Security;
using PELTELOR.ElreVia.DeviceObject;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.ProjectInfoObject;
using PELTELOR.ElreVia.CodeMeter;
using System.Text.RegularExpressions;
using System.Collections;

namespace PELTELOR.ElreVia.LibManObject
{
    /// <summary>
    /// Represents a service implementation for the creation of compiled libraries that works with the interface types
    /// instead of the 3rd-party facing types. With this approach the implementation detail can be changed independently 
    /// of the types that are referenced by client assemblies and thus there's no API break necessary.
    /// </summary>
    [SuppressMessage("Major Code Smell", "S1200:Classes should not be coupled to too many other classes (Single Responsibility Principle)", Justification = "A splitting of this class into several subclasses does not lead to a better maintainability of this functionality")]
    internal class CompiledLibraryCreatorService
    {
        /// <summary>
        /// Setter of the meta-object's "Object" property, found by reflection and tried first by
        /// SetObject. The three cached members are looked up together, and only while all three are
        /// still null.
        /// </summary>
        private static MethodInfo s_objectSetAccessor;
        /// <summary>
        /// SetObject(IObject, bool) overload on the meta-object type, used when the property setter
        /// is missing.
        /// </summary>
        private static MethodInfo s_setObjectMethod;
        /// <summary>
        /// Three-parameter SetObject overload, used only when neither of the other two members
        /// exists.
        /// </summary>
        private static MethodInfo s_setObjectMethod2;
        private readonly UnderlyingManagedLibraryManager _underlyingManagedLibraryManager;
        private readonly Profile _profile;
        private readonly IArchiveReporter _reporter;
        /// <summary>
        /// Not readonly: SavePrimaryProjectAsCompiledLibrary sets it to null when Authenticode
        /// signing is used, so this instance adds no strong-name signature afterwards, in later
        /// saves as well.
        /// </summary>
        private RSA _strongName;
        /// <summary>
        /// When empty, the signing certificate comes from the current user's X509 settings; when
        /// set, this thumbprint is used and the new signed format is forced.
        /// </summary>
        private readonly string _stSignatureThumbprint;
        /// <summary>
        /// Timestamp service URL handed to the zip archive when the thumbprint is set; with an
        /// empty thumbprint the current user's timestamp server replaces it for the save.
        /// </summary>
        private readonly string _stTimestampingServerUrl;
        private readonly DocumentationProvider _docProvider;
        

        /// <summary>
        /// Representation of a creator service.
        /// </summary>
        /// <param name="underlyingManagedLibraryManager">Library Manager.</param>
        /// <param name="profile">Profile.</param>
        /// <param name="reporter">Reporter.</param>
        /// <param name="strongName">The key with which the language model is signed upon compilation (if any).</param>
        /// <param name="stSignatureThumbprint">Certificate thumbprint. Could be string.Empty.</param>
        /// <param name="stTimestampingServerUrl">Timestamping server URL. Could be string.Empty.</param>
        /// <param name="docProvider">Documentation provider.</param>
        internal CompiledLibraryCreatorService(UnderlyingManagedLibraryManager underlyingManagedLibraryManager, Profile profile, IArchiveReporter reporter, RSA strongName, string stSignatureThumbprint, string stTimestampingServerUrl, DocumentationProvider docProvider)
        {
            _underlyingManagedLibraryManager = underlyingManagedLibraryManager;
            _profile = profile;
            _reporter = reporter;
            _strongName = strongName;
            _stSignatureThumbprint = stSignatureThumbprint;
            _stTimestampingServerUrl = stTimestampingServerUrl;
            _docProvider = docProvider;
        }

        /// <summary>
        /// Attaches objCopy to a meta-object through whichever of the three reflected members the
        /// meta-object type offers, trying them in a fixed order: the property setter, then the
        /// two-argument overload, then the three-argument overload.
        /// </summary>
        private static void SetObject(IMetaObject metaObject, IObject obj)
        {
            // If none of the members exists, all three stay null, so the reflection lookup runs
            // again on every call and each call ends in Debug.Fail.
            if (s_setObjectMethod == null && s_setObjectMethod2 == null && s_objectSetAccessor == null)
            {
                // GetSetMethod(true) also returns a non-public setter, so a private or internal
                // setter is found as well.
                s_objectSetAccessor = APEnvironment.MetaObjectType.GetProperty("Object").GetSetMethod(true);
                s_setObjectMethod = APEnvironment.MetaObjectType.GetMethod("SetObject",
                    new Type[] { typeof(IObject), typeof(bool) });
                s_setObjectMethod2 = APEnvironment.MetaObjectType.GetMethod("SetObject",
                    new Type[] { typeof(IObject), typeof(bool), typeof(long) });
            }

            if (s_objectSetAccessor != null)
            {
                s_objectSetAccessor.Invoke(metaObject, new object[] { obj });
            }
            else if (s_setObjectMethod != null)
            {
                s_setObjectMethod.Invoke(metaObject, new object[] { obj, true });
            }
            else if (s_setObjectMethod2 != null)
            {
                s_setObjectMethod2.Invoke(metaObject, new object[] { obj, true, -1L });
            }
            else
            {
                Debug.Fail("No way found to modify the meta-object's object.");
            }
        }

        /// <summary>
        /// Saves the primary project to stPath in a fixed order: objects, language model, shared
        /// tables, license data, documentation, documentation translations. Each step writes into
        /// the same zip archive, and the steps after the first depend on state that earlier steps
        /// build up.
        /// </summary>
        internal void SavePrimaryProjectAsCompiledLibrary(string stPath)
        {
            // A primary project is required; without one nothing is checked or created.
            if (APEnvironment.Engine.Projects.PrimaryProject == null)
            {
                throw new InvalidOperationException("No primary project available");
            }

            // The info and licensing checks run before the file exists and outside the try block,
            // so their exceptions propagate to the caller and leave no file behind.
            int projectHandle = APEnvironment.Engine.Projects.PrimaryProject.Handle;
            // will throw if there's not sufficient project information
            // the return should be fine (Title + Version + Company)
            string projectTitle = CheckSufficientProjectInfo(projectHandle);
            // will throw if there's not sufficient licensing information
            byte[] licensePassword, licenseInfoData;
            string licenseInfoDataName;
            // All three outputs are null when no licensing is active; a non-null password later
            // encrypts the language model and parse trees and makes step 4 write its entries.
            GetLicensingInfo(projectHandle, out licensePassword, out licenseInfoData, out licenseInfoDataName);

            try
            {
                // True when a thumbprint was given, no security manager exists, code signing is
                // enforced, or the path ends in ".compiled-library-v3".
                bool bStoreSignedCompiledLibInNewFormat = this.IsSignedCompiledLibraryInNewFormat(stPath);
                string stTsaTimestampServiceUrl = _stTimestampingServerUrl;
                // May replace stTsaTimestampServiceUrl with the current user's timestamp server,
                // or with null, before the archive is built with it.
                X509Certificate2 certCodeSign = this.SavePrimaryProjectAsCompiledLibraryGetCertificate(bStoreSignedCompiledLibInNewFormat, ref stTsaTimestampServiceUrl);
                // From here on, a failure leaves a partly written file that the catch blocks
                // delete.
                using (FileStream fileStream = AuthFile.Create(stPath))
                {
                    using (AuthZipArchive zipArchive = new AuthZipArchive(fileStream, ZipArchiveMode.Create, true, stTsaTimestampServiceUrl))
                    {
                        // In the new format the archive receives the certificate, even a null one
                        // when no certificate was found and signing isn't enforced.
                        if (bStoreSignedCompiledLibInNewFormat)
                        {
                            zipArchive.Certificate = certCodeSign;
                            _strongName = null; // can't use both as they compete to supply the __signatures.data.auxiliary -- we chose Authenticode
                        }
                        // The event args carry the archive, the project, the profile, the reporter
                        // and the strong-name key to the library manager. Their
                        // AdditionalProperties are later read per object in
                        // DetermineObjectToStoreInCompiledLibrary.
                        ImplementedCompiledLibrarySavingEventArgs args =
                            new ImplementedCompiledLibrarySavingEventArgs(
                                zipArchive,
                                projectHandle,
                                stPath,
                                false, /* currently we cannot support this */
                                _profile,
                                _reporter,
                                _strongName); 
                        // notify the UnderlyingManagedLibraryManager about to save compiled library; so that it can initialize the archive
                        _underlyingManagedLibraryManager.OnManagedLibrarySaving(args);
                        
                        // This callback is finished by step 1 in its finally block, so step 2 is
                        // given a new one.
                        IProgressCallback callback = APEnvironment.Engine.StartLengthyOperation();
                        
                        // place all code sharing data in a collecting shared data storage so that the common engine version
                        // of all places where this will be consumed
                        ISharedDataStorage sharedDataStorage = null;
                        
                        // Filled by step 1 with the objects whose language model needs context and
                        // which are stored as full copies; step 2 removes and later restores their
                        // language model.
                        HashSet<Guid> objectsAsSource;
                        IPreCompileContext2 precom;
                        
                        // sharedDataStorage starts as null; the first archive writer created in
                        // step 1 fills it through the ref parameter.
                        this.SavePrimaryProjectAsCompiledLibraryStep1Objects(projectHandle, zipArchive, ref sharedDataStorage, args, callback, out objectsAsSource, out precom);

                        // just in case something goes wrong ...
                        callback = APEnvironment.Engine.StartLengthyOperation();

                        sharedDataStorage = this.SavePrimaryProjectAsCompiledLibraryStep2LanguageModel(projectHandle,  licensePassword,  bStoreSignedCompiledLibInNewFormat,  zipArchive,  sharedDataStorage,  callback,  objectsAsSource,  precom);

                        // Must follow steps 1 and 2, because the string and schema tables are
                        // written only once, after every writer has added its data to the shared
                        // storage.
                        SavePrimaryProjectAsCompiledLibraryStep3SharedDataStorage(zipArchive, sharedDataStorage);

                        // Writes nothing unless licensing produced a password.
                        SavePrimaryProjectAsCompiledLibraryStep4LicenseInformation(projectHandle, projectTitle, licensePassword,  licenseInfoData,  licenseInfoDataName,  zipArchive);

                        // Documentation problems other than a DocumentationExportFailedException
                        // are handled inside this step and don't stop the save.
                        this.SavePrimaryProjectAsCompiledLibraryStep5LibraryDocumentation(zipArchive, projectHandle);

                        // Copies any translated documentation files found next to the project into
                        // the archive.
                        this.SavePrimaryProjectAsCompiledLibraryStep6LibraryDocumentationTranslations(zipArchive);
                        
                    }
                }
            }
            catch (DocumentationExportFailedException docEx)
            {
                // A failed documentation export deletes the file and is reported as an error under
                // the library-documentation message category; it is not rethrown.
                this.DeleteCompiledLibraryFileIfExists(stPath);
                APEnvironment.MessageStorage.AddMessage(DocumentationProvider.s_libDocMessageCategory,
                new LibDocMessage(projectHandle, Guid.Empty, docEx.Message, Severity.Error));
            }
            catch (ApplicationException aex)
            {
                // The file is deleted and the message shown through the message service; the
                // caller sees no exception.
                this.DeleteCompiledLibraryFileIfExists(stPath);
                // this yields the desired batch YES/NO/ABORT UI behavior:
                APEnvironment.MessageService.Error(aex.Message, aex.Message);

                // don't rethrow aex since we show the error ourselves in the desired batch YES/NO/ABORT manner
            }
            catch (Exception)
            {
                // Any other failure deletes the partial file and rethrows the original exception
                // with its stack trace.
                this.DeleteCompiledLibraryFileIfExists(stPath);
                throw;
            }
        }

        /// <summary>
        /// Returns the code-signing certificate. With no configured thumbprint the certificate
        /// comes from the current user; otherwise the configured thumbprint is looked up and
        /// validated.
        /// </summary>
        private X509Certificate2 SavePrimaryProjectAsCompiledLibraryGetCertificate(bool bStoreSignedCompiledLibInNewFormat, ref string stTsaTimestampServiceUrl)
        {
            X509Certificate2 certCodeSign;
            if (string.IsNullOrEmpty(_stSignatureThumbprint))
            {
                // This call overwrites the timestamp URL through its out parameter, possibly with
                // null, so the constructor's URL only survives in the explicit-thumbprint branch.
                certCodeSign = this.SetupSigningOfCompiledLibrary(bStoreSignedCompiledLibInNewFormat, out stTsaTimestampServiceUrl);
            }
            else
            {
                // With an explicit thumbprint the certificate is always looked up and validated,
                // whatever format was chosen, and the validation uses the current time.
                certCodeSign = APEnvironment.SecurityMgrOrNull.X509CertificateProvider.GetCertForThumbprint(
                                            X509UseCase.CodeSign, _stSignatureThumbprint);
                try
                {
                    APEnvironment.SecurityMgrOrNull.X509CertificateProvider.ValidateCertificates(
                                X509UseCase.CodeSign,
                                new X509Certificate2Collection(certCodeSign), DateTime.Now);
                }
                catch (Exception ex)
                {
                    // The detailed message is used when the validation error has text; otherwise
                    // the generic no-certificate message is used. Both are reported as user input
                    // problems.
                    if (!string.IsNullOrEmpty(ex.Message))
                    {
                        throw new GenericLibManException(
                            string.Format(Strings.NoCertificateErrorDetailed, ex.Message), ex,
                            ELibManExceptionReason.UserInputException);
                    }

                    throw new GenericLibManException(Strings.NoCertificateError, ex,
                        ELibManExceptionReason.UserInputException);
                }
            }

            return certCodeSign;
        }

        /// <summary>
        /// Copies every project object into the archive as a "{guid}.meta" and "{guid}.object"
        /// pair. Device, unknown and transient objects and their descendants are skipped, and
        /// objects excluded from the build are not written. It also returns the precompile context
        /// and the set of objects stored as source.
        /// </summary>
        private void SavePrimaryProjectAsCompiledLibraryStep1Objects(int nProjectHandle, AuthZipArchive zipArchive, ref ISharedDataStorage sharedDataStorage, ImplementedCompiledLibrarySavingEventArgs args, IProgressCallback callback, out HashSet<Guid> objectsAsSource, out IPreCompileContext2 precom)
        {
            // Loading is finished and the language model updated first, so every object and the
            // precompile context are current before anything is copied.
            APEnvironment.ObjectMgr.FinishLoadProject(nProjectHandle);
            APEnvironment.ProjectLanguageModel.UpdateLanguageModel(nProjectHandle);

            objectsAsSource = new HashSet<Guid>();
            precom = null;
            try
            {
                ///  SOURCE RELEVANT OBJECTS:
                precom = APEnvironment.LanguageModelMgr.GetPrecompileContext(Guid.Empty) as
                            IPreCompileContext2;

                if (precom == null)
                    throw new NotSupportedException("This operation requires at least IPreCompileContext2");


                Guid[] projObjectGuids = APEnvironment.ObjectMgr.GetAllObjects(nProjectHandle);
                Debug.Assert(projObjectGuids != null);

                // remainingObjectGuids holds the objects not yet handled. processedObjectGuids
                // maps each handled object to true (passed on, even if excluded from the build) or
                // false (skipped), and children consult it for their parent.
                LList<Guid> remainingObjectGuids = new LList<Guid>();
                remainingObjectGuids.AddRange(projObjectGuids);

                LDictionary<Guid, bool> processedObjectGuids = new LDictionary<Guid, bool>();
                // The total is exact because every GUID is removed from the list once, and each
                // removal reports progress once.
                callback.NextTask(
                        APEnvironment.Engine.ResourceManager.GetString(typeof(Strings),
                                                                              "CopyingObjectStubsTask"),
                                                                              projObjectGuids.Length, /* here we can be precise */
                        APEnvironment.Engine.ResourceManager.GetString(typeof(Strings),
                                                                              "CopyingObjectStubsUnit"));

                ILMProviderService lmProviderService = APEnvironment.LMServiceProvider.LanguageModelProviderService;

                // Passes repeat until every object is handled. For example, if child C is visited
                // before its parent P, C waits in the first pass while P is handled, and C is
                // handled in the second pass.
                while (remainingObjectGuids.Count > 0)
                {
                    // The loop runs backwards, so RemoveAt(i) only shifts entries that have
                    // already been visited in this pass.
                    for (int i = remainingObjectGuids.Count - 1; i >= 0; i--)
                    {
                        IMetaObjectStub mos = APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle,
                                                                                               remainingObjectGuids[i]);
                        Debug.Assert(mos != null);

                        // True either when the parent is not handled yet (the child stays for a
                        // later pass) or when the parent was skipped (the child is skipped and
                        // removed).
                        if (ProcessParentObjectAndContinue(callback, remainingObjectGuids, processedObjectGuids, i, mos))
                            continue;

                        // Device, unknown and transient objects are dropped here and recorded as
                        // skipped, so their descendants are dropped too.
                        if (IsObjectToIgnore(callback, remainingObjectGuids, processedObjectGuids, i, mos))
                            continue;

                        // Decides between a full copy and an empty stub; it may also add the
                        // object to objectsAsSource.
                        bool bCopyOneToOne = IsToCopyOneToOne(nProjectHandle, objectsAsSource, remainingObjectGuids, i,
                                                              mos);

                        // load the original meta object and object
                        IMetaObject moOriginal = APEnvironment.ObjectMgr.GetObjectToRead(nProjectHandle,
                                                                                                remainingObjectGuids[i]);
                        Debug.Assert(moOriginal != null);
                        IObject objOriginal = moOriginal.Object;
                        Debug.Assert(objOriginal != null);

                        IMetaObject moCopy;
                        IObject objCopy;
                        // Both results are clones, so the following changes affect only what is
                        // stored and not the project's own objects.
                        DetermineObjectToStoreInCompiledLibrary(args, mos, bCopyOneToOne, moOriginal, objOriginal, out moCopy, out objCopy);

                        // Joins the stored object (full clone or empty stub) to the cloned
                        // meta-object through the reflected member.
                        SetObject(moCopy, objCopy);

                        // The private key file entry is removed from the stored project
                        // information, so it doesn't end up in the library.
                        RemovePrivateKeyOfProjectInfoObject(objCopy);

                        // Objects excluded from the build are not written but are still recorded
                        // as true below, so their children are handled like those of a stored
                        // parent.
                        if (!lmProviderService.IsExcludedFromBuild(moOriginal.ProjectHandle, moOriginal.ObjectGuid))
                            WriteObjectAndMetaObject(zipArchive, ref sharedDataStorage, moCopy, objCopy);
                        processedObjectGuids[mos.ObjectGuid] = true;
                        remainingObjectGuids.RemoveAt(i);

                        callback.TaskProgress(mos.Name);
                    }
                }
            }
            finally
            {
                // Finishing in finally ends the lengthy operation even when copying throws.
                callback.Finish();
            }
        }

        /// <summary>
        /// Returns false when the object has no parent or its parent was stored. When the parent
        /// was skipped, the child is skipped as well, recorded as false, removed and counted, so
        /// the skip passes on to grandchildren. When the parent is not handled yet, it returns true
        /// without removing, and the child is tried again in the next pass.
        /// </summary>
        private static bool ProcessParentObjectAndContinue(IProgressCallback callback, LList<Guid> remainingObjectGuids, LDictionary<Guid, bool> processedObjectGuids, int i, IMetaObjectStub mos)
        {
            if (mos.ParentObjectGuid != Guid.Empty)
            {
                bool bParentStored;
                if (processedObjectGuids.TryGetValue(mos.ParentObjectGuid, out bParentStored))
                {
                    // parent was already excluded then also ignore child ...
                    if (!bParentStored)
                    {
                        // ... by saying "I have processed it and do not store it" and ...
                        processedObjectGuids[mos.ObjectGuid] = false;
                        // ... by actually not storing it
                        remainingObjectGuids.RemoveAt(i);
                        // ... and by informing about the progress ...
                        callback.TaskProgress(mos.Name);
                        // ... before continuing with the next guid
                        return true;
                    }
                }
                else
                {
                    // wait with processing this object until the parent object was processed
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true after skipping, recording and counting an object whose type is or
        /// implements IDeviceObject, IUnknownObject or ITransientObject; any other type returns
        /// false.
        /// </summary>
        private static bool IsObjectToIgnore(IProgressCallback callback, LList<Guid> remainingObjectGuids, LDictionary<Guid, bool> processedObjectGuids, int i, IMetaObjectStub mos)
        {
            if (typeof(IDeviceObject).IsAssignableFrom(mos.ObjectType) ||
                typeof(IUnknownObject).IsAssignableFrom(mos.ObjectType) ||
                typeof(ITransientObject).IsAssignableFrom(mos.ObjectType))
            {
                // remember to ignore this
                processedObjectGuids[mos.ObjectGuid] = false;
                // actually ignore it
                remainingObjectGuids.RemoveAt(i);
                // inform about the progress
                callback.TaskProgress(mos.Name);
                // continue with the remaining guids
                return true;
            }
            return false;
        }

        /// <summary>
        /// Produces the meta-object and object to store. The meta-object is cloned, with extra
        /// properties where the saving event args ask for them; the object is either a clone or an
        /// EmptyObject stub holding only its type and embedded object types.
        /// </summary>
        private static void DetermineObjectToStoreInCompiledLibrary(ImplementedCompiledLibrarySavingEventArgs args, IMetaObjectStub mos, bool bCopyOneToOne, IMetaObject moOriginal, IObject objOriginal, out IMetaObject moCopy, out IObject objCopy)
        {
            // if additional properties are required on the meta-object level, then we don't want to lose them
            List<IObjectProperty> additionalProperties;
            // AdditionalProperties is keyed by object GUID; a hit means the meta-object clone must
            // also carry the listed properties.
            bool bMetaObjectNeedsAdditionalProperties = args.AdditionalProperties.TryGetValue(moOriginal.ObjectGuid,
                                                                                              out additionalProperties);

            if (bMetaObjectNeedsAdditionalProperties)
                moCopy = ((ICompiledLibraryAmendableMetaObject) moOriginal).CloneWithAdditionalProperties(
                                                                                    additionalProperties);
            else
                moCopy = (IMetaObject) moOriginal.Clone();

            Debug.Assert(moCopy != null);

            // Language-model providers that need no context get a stub: the library then carries
            // their type information and their language model rather than their content.
            if (!bCopyOneToOne)
            {
                // there's no need to store the object since it's empty
                objCopy = new EmptyObject(mos.ObjectType, mos.EmbeddedObjectTypes);
            }
            else
                objCopy = (IObject) objOriginal.Clone();

            Debug.Assert(objCopy != null);
        }

        /// <summary>
        /// Works only on project information objects; for any other object nothing happens, and a
        /// missing key is not an error.
        /// </summary>
        private static void RemovePrivateKeyOfProjectInfoObject(IObject objCopy)
        {
            IProjectInfoObject projectInfoObject = objCopy as IProjectInfoObject;
            if (projectInfoObject != null)
            {
                const string cnstPrivateKeyFile = "PrivateKeyFile";
                if (projectInfoObject.ContainsValue(cnstPrivateKeyFile))
                    projectInfoObject.RemoveValue(cnstPrivateKeyFile);
            }
        }

        /// <summary>
        /// Returns true for a full copy. An ILanguageModelProvider2 that needs context for
        /// provision is copied in full and added to objectsAsSource; one that doesn't gets a stub.
        /// Any other language-model provider gets a stub, and an object that provides no language
        /// model is copied in full.
        /// </summary>
        private static bool IsToCopyOneToOne(int nProjectHandle, HashSet<Guid> objectsAsSource, LList<Guid> remainingObjectGuids,
                                             int i, IMetaObjectStub mos)
        {
            bool bCopyOneToOne;
            if (typeof(ILanguageModelProvider2).IsAssignableFrom(mos.ObjectType))
            {
                // The object itself is loaded, because the need for context is a property of the
                // object instance, not of its type.
                IMetaObject moCheck = APEnvironment.ObjectMgr.GetObjectToRead(nProjectHandle,
                                                                                     remainingObjectGuids[i]);
                Debug.Assert(moCheck != null);
                var lmp = moCheck.Object as ILanguageModelProvider2;
                Debug.Assert(lmp != null);
                bCopyOneToOne = lmp.NeedsContextForLanguageModelProvision;
                if (bCopyOneToOne)
                {
                    objectsAsSource.Add(moCheck.ObjectGuid);
                }
            }
            else
            {
                // object without language model -> always copy one-to-one
                bCopyOneToOne = !typeof(ILanguageModelProvider).IsAssignableFrom(mos.ObjectType);
            }

            return bCopyOneToOne;
        }

        /// <summary>
        /// Writes the pair under the meta-object's GUID, e.g. GUID g gives the entries "g.meta" and
        /// "g.object".
        /// </summary>
        private void WriteObjectAndMetaObject(AuthZipArchive zipArchive, ref ISharedDataStorage sharedDataStorage,
                                              IMetaObject moCopy, IObject objCopy)
        {
            this.WriteArchivable(zipArchive, ref sharedDataStorage, moCopy,
                                                 String.Format("{0}.meta", moCopy.ObjectGuid));
            this.WriteArchivable(zipArchive, ref sharedDataStorage, objCopy,
                                                 String.Format("{0}.object", moCopy.ObjectGuid));
        }

        /// <summary>
        /// Serializes one archivable into a new zip entry with an unencrypted binary writer that
        /// uses the shared data storage.
        /// </summary>
        private void WriteArchivable(AuthZipArchive zipArchive, ref ISharedDataStorage sharedDataStorage,
                                     IArchivable archivable, string stZipEntryName)
        {
            using (
                var stream = zipArchive.CreateEntry(stZipEntryName).Open())
            {
                // On the first call sharedDataStorage is still null and is created here, so every
                // later entry adds to the same storage.
                IArchiveWriter2 archive = CreateArchiveWriterForCompiledLibrary(stream, ref sharedDataStorage);

                // IArchivable2 objects are saved with the profile and reporter as well; others
                // only with the shared storage.
                IArchivable2 arch2 = archivable as IArchivable2;
                if (arch2 != null)
                {
                    archive.Save(arch2, sharedDataStorage, _profile,
                                                          _reporter);
                }
                else
                    archive.Save(archivable, sharedDataStorage);
            }
        }

        /// <summary>
        /// Stores the language model and, in the new signed format, one parse tree per compiled
        /// POU. It returns the shared data storage, which parse-tree writing may have created.
        /// </summary>
        [SuppressMessage("Major Code Smell", "S107:Methods should not have too many parameters",
            Justification = "Introducing a new class for transporting the parameters into the method does not improve the maintainability of this method and moves this metric violation to the parameter class")]
        private ISharedDataStorage SavePrimaryProjectAsCompiledLibraryStep2LanguageModel(int nProjectHandle, byte[] licensePassword, bool bStoreSignedCompiledLibInNewFormat, AuthZipArchive zipArchive, ISharedDataStorage sharedDataStorage, IProgressCallback callback, HashSet<Guid> objectsAsSource, IPreCompileContext2 precom)
        {
            try
            {
                /// SOURCE RELEVANT OBJECTS:
                callback.NextTask(APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "StoringLanguageModel"), -1, null);

                if (APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 4, 0))
                {
                    foreach (Guid objectGuid in objectsAsSource)
                    {
                        // For now assume no dependencies need to be kept (EVERYTHING MUST BE EXPLICIT)
                        APEnvironment.LanguageModelMgr.RemoveLanguageModelOfObject(nProjectHandle, objectGuid, false);
                    }
                }

                if (bStoreSignedCompiledLibInNewFormat && APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 15, 0))
                {
                    this.StoreLmAux(licensePassword, precom, sharedDataStorage, zipArchive, true);
                    sharedDataStorage = this.SaveParseTreeAuxiliaries(precom, sharedDataStorage, licensePassword,
                                                                         zipArchive);
                }
                else
                {
                    this.StoreLmAux(licensePassword, precom, sharedDataStorage, zipArchive, false);
                }

                // _strongName is null in the new signed format, so the public key is stored only
                // for strong-name signed libraries.
                if (_strongName != null) //STRONG NAME: store the public key in the zip
                {
                    StrongName.StorePublicKeyInLib(zipArchive, _strongName);
                }



                // Restores the language model removed above, so the project's own language model
                // is complete again after the save. The restore is skipped if an exception occurs
                // between removal and here.
                if (APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 4, 0))
                {
                    foreach (Guid objectGuid in objectsAsSource)
                    {
                        APEnvironment.Engine.UpdateLanguageModel(nProjectHandle, objectGuid);
                    }
                }
            }
            finally
            {
                // The callback is finished even on failure, matching step 1.
                callback.Finish();
            }

            return sharedDataStorage;
        }

        /// <summary>
        /// Writes the shared data storage as two entries, the string table and the schema table,
        /// once every writer has added its data.
        /// </summary>
        private static void SavePrimaryProjectAsCompiledLibraryStep3SharedDataStorage(AuthZipArchive zipArchive,
                                                                       ISharedDataStorage sharedDataStorage)
        {
            // The storage is null only if no writer from CreateArchiveWriterForCompiledLibrary
            // ran; then neither entry is written.
            if (sharedDataStorage != null)
            {
                using (ChunkedMemoryStream memStream = new ChunkedMemoryStream())
                {
                    using (ChunkedMemoryStream memStreamSchemaTable = new ChunkedMemoryStream())
                    {
                        // string table
                        sharedDataStorage.Save(memStream, memStreamSchemaTable);
                        // The stream is copied to an array so the whole table is written to the
                        // zip entry in one call.
                        byte[] data = memStream.ToArray();
                        using (Stream aux = zipArchive.CreateEntry("__shared_data_storage_string_table__.auxiliary").Open())
                        {
                            aux.Write(data, 0, data.Length);
                        }

                        // schema table
                        data = memStreamSchemaTable.ToArray();
                        using (Stream aux = zipArchive.CreateEntry("__shared_data_storage_schema_table__.auxiliary").Open())
                        {
                            aux.Write(data, 0, data.Length);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With licensing active, writes the license information entry and a browser cache of the
        /// library. Without licensing it writes neither.
        /// </summary>
        private static void SavePrimaryProjectAsCompiledLibraryStep4LicenseInformation(int nProjectHandle, string projectTitle, byte[] licensePassword, byte[] licenseInfoData, string licenseInfoDataName,
                                                  AuthZipArchive zipArchive)
        {
            // A null password means neither dongle nor OEM licensing is active.
            if (licensePassword != null)
            {
                // The entry name comes from the licensing kind, e.g.
                // "__dongle_licensing__.auxiliary" or "__oem_licensing__.auxiliary".
                using (Stream aux = zipArchive.CreateEntry(licenseInfoDataName + ".auxiliary").Open())
                {
                    aux.Write(licenseInfoData, 0, licenseInfoData.Length);
                }

                IPreCompileContext precom = APEnvironment.LanguageModelMgr.GetPrecompileContext(System.Guid.Empty);
                // The browser library is built under the "Title, version (Company)" string, and
                // hidden objects are removed before it is serialized, so they aren't listed in the
                // cache.
                LibraryBrowserLibrary library = new LibraryBrowserLibrary(nProjectHandle, precom, projectTitle);
                library.RemoveHiddenObjects();
                StringBuilder sb = new StringBuilder();
                using (XmlTextWriter xw = new XmlTextWriter(new StringWriter(sb)))
                {
                    library.Save(xw);
                }

                // The XML is held in a StringBuilder and stored in the entry as UTF-8 bytes.
                byte[] browserCacheData = System.Text.Encoding.UTF8.GetBytes(sb.ToString());
                using (Stream aux = zipArchive.CreateEntry("__browser_cache__.auxiliary").Open())
                {
                    aux.Write(browserCacheData, 0, browserCacheData.Length);
                }
            }
        }

        /// <summary>
        /// Removes a partly written library after a failed save; a missing file is not an error.
        /// </summary>
        private void DeleteCompiledLibraryFileIfExists(string stPath)
        {
            if (AuthFile.Exists(stPath))
                AuthFile.Delete(stPath);
        }

        /// <summary>
        /// Adds the project documentation as "__lmd__.auxiliary" when the project info asks for
        /// reStructuredText. Failures inside the export are reported or logged, and the save
        /// continues without documentation.
        /// </summary>
        private void SavePrimaryProjectAsCompiledLibraryStep5LibraryDocumentation(AuthZipArchive zipArchive, int nProjectHandle)
        {
            // CheckHasDocumentation can throw ManagedLibraryNoProjectInfoException outside the try
            // below; the outer handler then deletes the file and rethrows.
            if (CheckHasDocumentation(nProjectHandle)) // documentation always for primary project
            {                
                IProgressCallback ldmCallback = APEnvironment.Engine.StartLengthyOperation();
                try
                {
                    // An empty path, or a path to a file that doesn't exist, adds no entry and
                    // raises no error.
                    string documentationFilePath = this._docProvider.CreateDocumentation(nProjectHandle, ldmCallback);
                    if (!string.IsNullOrEmpty(documentationFilePath) && AuthFile.Exists(documentationFilePath))
                    {
                        byte[] docContent = AuthFile.ReadAllBytes(documentationFilePath);
                        using (Stream aux = zipArchive.CreateEntry("__lmd__.auxiliary").Open())
                        {
                            aux.Write(docContent, 0, docContent.Length);
                        }
                    }
                }
                catch (DocumentationScriptingNotAvailableException exScripting)
                {
                    // Missing scripting support becomes a warning under the library-documentation
                    // category, and no documentation entry is written.
                    APEnvironment.MessageStorage.AddMessage(DocumentationProvider.s_libDocMessageCategory,
                        new LibDocMessage(nProjectHandle, System.Guid.Empty, exScripting.Message, Severity.Warning));
                    return;
                }
                catch (Exception ex2)
                {
                    // Any other exception is written to the console only and the save goes on.
                    Console.WriteLine("Exception occured in CompiledLibraryCreatorService: '" + ex2.Message + "'");
                    return;
                }
                finally
                {
                    ldmCallback.Finish();
                }
            }
        }

        /// <summary>
        /// Copies translated documentation files from a folder beside the project into the archive,
        /// one entry per matching file.
        /// </summary>
        private void SavePrimaryProjectAsCompiledLibraryStep6LibraryDocumentationTranslations(AuthZipArchive zipArchive)
        {
            // The folder is the project path with its extension changed, e.g. "Lib.project" gives
            // "Lib.lmd"; without that folder nothing is added.
            string documentationTranslationDllPath = Path.ChangeExtension(APEnvironment.Engine.Projects.PrimaryProject.Path, "lmd");
            if (Directory.Exists(documentationTranslationDllPath))
            {
                IProgressCallback ldmTranslationCallback = APEnvironment.Engine.StartLengthyOperation();
                try
                {
                    string[] auxFilesDoc = Directory.GetFiles(documentationTranslationDllPath);
                    if (auxFilesDoc != null && auxFilesDoc.Length > 0)
                    {
                        // The pattern is searched anywhere in the full file path, and its
                        // unescaped dot matches any character; e.g. "__lmd__de.aux" matches, with
                        // "de" in the group.
                        Regex regex = new Regex(@"__lmd__([A-Za-z0-9\-]+).aux");
                        foreach (var fileDoc in auxFilesDoc)
                        {
                            // lmd\\__lmd__ + language + .aux
                            var match = regex.Match(fileDoc);
                            if (match.Success)
                            {

                                // The entry name is the file name without its extension plus
                                // ".auxiliary", e.g. "__lmd__de.aux" becomes
                                // "__lmd__de.auxiliary".
                                string languageName = Path.GetFileNameWithoutExtension(fileDoc);
                                byte[] docTranslationContent = AuthFile.ReadAllBytes(fileDoc);
                                using (Stream aux = zipArchive.CreateEntry(string.Format("{0}.auxiliary", languageName)).Open())
                                {
                                    aux.Write(docTranslationContent, 0, docTranslationContent.Length);
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // The lengthy operation is finished even if reading a file throws.
                    ldmTranslationCallback.Finish();
                }
            }
        }

        /// <summary>
        /// Determines whether the administrator has configured the enforcement of signing with a 
        /// code-signing certificate. If the enforcement of X509 code signing has been configured, 
        /// the function will return the X509 certificate for code signing.
        /// </summary>
        /// <param name="bStoreSignedCompiledLibInNewFormat">Indicates whether the new format shall be used.</param>
        /// <param name="stTimestampingServer">TSA URL.</param>
        /// <returns>Certificate reference.</returns>
        private X509Certificate2 SetupSigningOfCompiledLibrary(bool bStoreSignedCompiledLibInNewFormat, out string stTimestampingServer)
        {
            // Outside the new format the result is always null and the timestamp server is null as
            // well.
            X509Certificate2 certCodeSign = null;
            stTimestampingServer = null;
            if (bStoreSignedCompiledLibInNewFormat)
            {
                Exception errorReason;
                // When the lookup or validation fails, the result is a null certificate. Where
                // code signing is enforced, saving then fails with the reason.
                certCodeSign = TryGetCertificateForSigningCompiledLibrary(out errorReason, out stTimestampingServer);
                // With no security manager, the ?. chain yields null, which is not true, so a
                // missing certificate only throws when a security manager enforces code signing.
                if (certCodeSign == null && APEnvironment.SecurityMgrOrNull?.X509CertificateProvider.IsUseCaseEnforced(X509UseCase.CodeSign) == true)
                    throw new GenericLibManException(string.Format(Strings.NoCertificateErrorDetailed, errorReason?.Message), errorReason, ELibManExceptionReason.UserInputException);
            }

            return certCodeSign;
        }

        /// <summary>
        /// Looks up and validates the current user's code-signing certificate. On any failure it
        /// returns null with the reason in errorReason, and the caller decides whether that is
        /// fatal.
        /// </summary>
        private X509Certificate2 TryGetCertificateForSigningCompiledLibrary(out Exception errorReason, out string stTimestampingServer)
        {
            stTimestampingServer = null;

            // The same current user is cast twice: the IX509CurrentUser2 form is required for the
            // thumbprint, and the IX509CurrentUser3 form is optional and supplies the timestamp
            // server.
            IX509CurrentUser3 x509CurrentUser3 = APEnvironment.SecurityMgrOrNull?.CurrentUser as IX509CurrentUser3;
            IX509CurrentUser2 x509CurrentUser2 = APEnvironment.SecurityMgrOrNull?.CurrentUser as IX509CurrentUser2;

            if (x509CurrentUser2 == null)
            {
                errorReason = new Exception(Strings.Error_NoValidX509User);
                return null;
            }

            // A user without IX509CurrentUser3 leaves the timestamp server null.
            stTimestampingServer = x509CurrentUser3 != null ? x509CurrentUser3.TimestampServer : null;

            // The security manager cannot be null here, because a null manager would have left
            // x509CurrentUser2 null and returned above.
            X509Certificate2 certCodeSign = APEnvironment.SecurityMgrOrNull.X509CertificateProvider.GetCertForThumbprint(X509UseCase.CodeSign, x509CurrentUser2.SignatureThumbprint);
            try
            {
                // A validation failure becomes the returned reason instead of an exception.
                APEnvironment.SecurityMgrOrNull.X509CertificateProvider.ValidateCertificates(X509UseCase.CodeSign, new X509Certificate2Collection(certCodeSign), DateTime.Now);
            }
            catch (Exception exc)
            {
                errorReason = exc;
                return null;
            }

            errorReason = null;

            return certCodeSign;
        }

        /// <summary>
        /// The explicit thumbprint and missing security manager are checked first, so
        /// X509CertificateProvider is only read once a security manager exists.
        /// </summary>
        private bool IsSignedCompiledLibraryInNewFormat(string stPath)
        {
            //without a security manager the library has to be signed; otherwise the X509 certificate enforcement switch determines whether code signing is mandatory
            return
                !string.IsNullOrEmpty(_stSignatureThumbprint) ||
                APEnvironment.SecurityMgrOrNull == null ||
                APEnvironment.SecurityMgrOrNull.X509CertificateProvider.IsUseCaseEnforced(X509UseCase.CodeSign) ||
                Path.GetExtension(stPath).Equals(".compiled-library-v3", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Stores public/private language model in pre-compile archive-native format.
        /// </summary>
        private void StoreLmAux(byte[] licensePassword, IPreCompileContext2 precom, ISharedDataStorage sharedDataStorage, AuthZipArchive zipArchive, bool bUseNewStorageFormat)
        {
            // The precompile context must also implement ILMPreCompileSet; otherwise this cast
            // throws.
            ILMPreCompileSet compileSet = (ILMPreCompileSet)precom;
            // The new storage format goes with the new signed format; otherwise the legacy format
            // is used.
            PreCompileSetArchiveStorageFormat eCompileSetArchiveStorageFormat = bUseNewStorageFormat ? PreCompileSetArchiveStorageFormat.Version2_3_5_15 : PreCompileSetArchiveStorageFormat.LegacyVersion;

            // The language model is always written with the encrypted binary writer; with a
            // license password its output is encrypted once more with that password.
            IArchiveWriter2 archive = APEnvironment.CreateNewEncryptedBinaryArchiveWriter();
            Debug.Assert(archive != null);
            ChunkedMemoryStream tempStream = new ChunkedMemoryStream();
            // Without a password the writer's output goes straight into tempStream; otherwise it
            // goes to a second stream that is then encrypted into tempStream.
            if (licensePassword == null)
            {
                archive.Initialize(tempStream, Encoding.UTF32);
                APEnvironment.LMServiceProvider.CommandService.SavePreCompileSetToArchive(compileSet, archive, sharedDataStorage, _profile, _reporter, eCompileSetArchiveStorageFormat);
            }
            else
            {
                ChunkedMemoryStream encryptedPreCompileSetStream = new ChunkedMemoryStream();
                archive.Initialize(encryptedPreCompileSetStream, Encoding.UTF32);
                APEnvironment.LMServiceProvider.CommandService.SavePreCompileSetToArchive(compileSet, archive, sharedDataStorage, _profile, _reporter, eCompileSetArchiveStorageFormat);
                // Rewound so that the encryption reads the archive from its start.
                encryptedPreCompileSetStream.Position = 0;

                EncryptionUtil.EncryptStream(encryptedPreCompileSetStream, tempStream, licensePassword);
                encryptedPreCompileSetStream.Close();
            }

            // Rewound so that the whole result is copied into the zip entry.
            tempStream.Position = 0;

            
            // In the legacy format the signature file has a fixed name; in the new format it is
            // named after the entry, i.e. "__languagemodel2.auxiliary" plus the signature
            // extension.
            string filename = "__languagemodel.auxiliary";
            string signatureFilename = StrongName.AUX_SIGNATURE_LEGACY;
            if (bUseNewStorageFormat)
            {
                filename = "__languagemodel2.auxiliary";
                signatureFilename = (filename + StrongName.AUX_SIGNATURE_EXT);
            }

            // write plain text __languagemodel.auxiliary or __languagemodel2.auxiliary into library and compute a hash for signing
            byte[] hash = null;
            using (Stream aux = zipArchive.CreateEntry(filename).Open())
            {
                tempStream.CopyTo(aux);
                // The hash is computed over the same bytes stored in the entry (password-encrypted
                // ones when licensing is active), so the signature covers exactly what the library
                // holds.
                if (_strongName != null)
                {
                    tempStream.Position = 0;
                    hash = StrongName.Hash(tempStream); //STRONG NAME hashing
                }
            }
            
            // write signature file
            if (_strongName != null && hash != null)
            {
                // Only strong-name signed libraries get the signature entry; in the new signed
                // format _strongName is null here.
                StrongName.Sign(zipArchive, hash, _strongName, signatureFilename); //STRONG NAME signing
            }            
        }

        /// <summary>
        /// Writes one parse-tree entry for each signature that belongs to an object and has a
        /// compiled POU, and returns the shared data storage.
        /// </summary>
        private ISharedDataStorage SaveParseTreeAuxiliaries(IPreCompileContext2 precom,
                                                            ISharedDataStorage sharedDataStorage, byte[] licensePassword,
                                                            AuthZipArchive zipArchive)
        {
            foreach (ISignature4 signature in ((ILMPreCompileSet)precom).AllSignaturesFlat)
            {
                // Signatures without an object GUID have no object to name the entry after and are
                // skipped.
                if (signature.ObjectGuid == Guid.Empty)
                    continue;

                if (signature.GetFlag(SignatureFlag.Navigator)) //access signatures are faked toward normal signatures, we want the original
                    continue;

                // Signatures whose object has no compiled POU produce no entry.
                ICompiledPOU cpou = precom.GetCompiledPOU(signature.ObjectGuid);
                if (cpou != null)
                {
                    sharedDataStorage = SaveParseTreeOfPOU(_strongName, signature.ObjectGuid, (ILMPreCompileSet)precom, cpou,
                                             licensePassword, sharedDataStorage, zipArchive);
                }
            }

            return sharedDataStorage;
        }

        /// <summary>
        /// Writes one POU's parse tree to "{guid}.ilm.auxiliary", encrypted with the license
        /// password when one is given, plus a strong-name signature entry when a key is supplied.
        /// </summary>
        private static ISharedDataStorage SaveParseTreeOfPOU(RSA strongName, Guid objectGuid, ILMPreCompileSet precom, ICompiledPOU cpou, byte[] licensePassword,
                                              ISharedDataStorage sharedDataStorage, AuthZipArchive zipArchive)
        {
            if (cpou != null)
            {
                ChunkedMemoryStream stream = new ChunkedMemoryStream();
                {
                    IArchiveWriter2 archive;
                    if (licensePassword == null)
                    {
                        // Parse trees always use the encrypted writer; with a password, the result
                        // is encrypted again with that password below.
                        archive = CreateArchiveWriterForCompiledLibrary(stream, ref sharedDataStorage, true);
                        APEnvironment.LMServiceProvider.CommandService.SaveParseTreeToArchive(precom, cpou,
                                                                                                     archive, sharedDataStorage);
                    }
                    else
                    {
                        Stream tempStream = new ChunkedMemoryStream();
                        archive = CreateArchiveWriterForCompiledLibrary(tempStream, ref sharedDataStorage, true);
                        APEnvironment.LMServiceProvider.CommandService.SaveParseTreeToArchive(precom, cpou,
                                                                                                     archive, sharedDataStorage);
                        tempStream.Position = 0;

                        // The parse tree written into tempStream is encrypted with the license
                        // password into stream.
                        EncryptionUtil.EncryptStream(tempStream, stream, licensePassword);
                        tempStream.Close();
                    }

                    // Rewound so the full parse tree is copied into the entry and, when signing,
                    // hashed from the start.
                    stream.Position = 0;

                    // The signature entry is named after this entry, e.g. "g.ilm.auxiliary" plus
                    // the signature extension.
                    ZipArchiveEntry ziAuxiliary = zipArchive.CreateEntry(objectGuid + ".ilm.auxiliary");
                    using (Stream aux = ziAuxiliary.Open())
                    {
                        stream.CopyTo(aux);
                        if (strongName != null)
                        {
                            //STRONG NAME: store .aux + sign
                            stream.Position = 0;
                            StrongName.HashAndSign(zipArchive, stream, strongName, ziAuxiliary.Name + StrongName.AUX_SIGNATURE_EXT);
                        }
                    }
                }
            }

            return sharedDataStorage;
        }

        /// <summary>
        /// Creates a binary archive writer over the given stream, encrypted when bEncrypted is set.
        /// Each call shares one storage: the first call that finds sharedDataStorage null creates
        /// it, and later calls reuse it.
        /// </summary>
        private static IArchiveWriter2 CreateArchiveWriterForCompiledLibrary(Stream zipStream, ref ISharedDataStorage sharedDataStorage, bool bEncrypted = false)
        {
            IArchiveWriter2 archiveWriter;
            if (bEncrypted)
                archiveWriter = APEnvironment.CreateNewEncryptedBinaryArchiveWriter();
            else
                archiveWriter = APEnvironment.CreateNewBinaryArchiveWriter();

            Debug.Assert(archiveWriter != null);
            
            IArchiveWriter4 archiveWriter4 = archiveWriter as IArchiveWriter4;
            if (archiveWriter4 != null)
            {
                // Writers that offer it are told to serialize collections in non-generic form.
                archiveWriter4.ForceNonGenericCollectionSerialization = true;
            }

            // Every writer made here is initialized with UTF-32 text encoding.
            archiveWriter.Initialize(zipStream, Encoding.UTF32);

            if (sharedDataStorage == null)
            {
                sharedDataStorage = archiveWriter.CreateSharedDataStorage();
            }
            return archiveWriter;
        }
        /// <summary>
        /// AD requirement
        /// </summary>
        private static string CheckSufficientProjectInfo(int nProjectHandle)
        {
            if (!APEnvironment.ObjectMgr.ExistsObject(nProjectHandle, Common.GUID_PROJECTINFOOBJECT))
                throw new ManagedLibraryNoProjectInfoException();

            IMetaObject moProjectInfo = APEnvironment.ObjectMgr.GetObjectToRead(nProjectHandle,
                                                                                       Common.GUID_PROJECTINFOOBJECT);
            Debug.Assert(moProjectInfo != null);
            var prjInfo = (IProjectInfoObject) moProjectInfo.Object;
            Debug.Assert(prjInfo != null);

            var stTitle = prjInfo.GetValue("Title") as string;
            if (stTitle == null || stTitle.Trim().Length == 0)
                throw new ManagedLibraryNoTitleException();

            var version = prjInfo.GetValue("Version") as IVersion;
            if (version == null)
                throw new ManagedLibraryNoVersionException();

            var stCompany = prjInfo.GetValue("Company") as string;
            if (stCompany == null || stCompany.Trim().Length == 0)
                throw new ManagedLibraryNoCompanyException();

            return String.Format("{0}, {1} ({2})", stTitle, version, stCompany);
        }

        /// <summary>
        /// Returns default(T) when the key is missing or its value is not a T, e.g. false for a
        /// missing bool, and null for an int? whose value is not an int.
        /// </summary>
        private static T GetProjectInfoValue<T>(IProjectInfoObject projectInfo, string key)
        {
            if (!projectInfo.ContainsValue(key))
                return default(T);

            var value = projectInfo.GetValue(key);
            if (value is T)
                return (T) value;
            return default(T);
        }

        /// <summary>
        /// Dongle licensing takes precedence over OEM licensing when both are enabled; with
        /// neither, all outputs are null and the library is not encrypted.
        /// </summary>
        private static void GetLicensingInfo(int projectHandle, out byte[] password, out byte[] infoData,
                                             out string infoDataName)
        {
            if (!APEnvironment.ObjectMgr.ExistsObject(projectHandle, Common.GUID_PROJECTINFOOBJECT))
                throw new ManagedLibraryNoProjectInfoException();

            IMetaObject moProjectInfo = APEnvironment.ObjectMgr.GetObjectToRead(projectHandle,
                                                                                       Common.GUID_PROJECTINFOOBJECT);
            Debug.Assert(moProjectInfo != null);
            var prjInfo = (IProjectInfoObject) moProjectInfo.Object;
            Debug.Assert(prjInfo != null);

            bool bActivateDongleLicensing = GetProjectInfoValue<bool>(prjInfo, "ActivateDongleLicensing");
            bool bActivateOEMLicensing = GetProjectInfoValue<bool>(prjInfo, "ActivateOEMLicensing");

            if (bActivateDongleLicensing)
            {
                GetLicensingInfoDongle(out password, out infoData, out infoDataName, prjInfo);
            }
            else if (bActivateOEMLicensing)
            {
                GetLicensingInfoOEMLicensing(projectHandle, out password, out infoData, out infoDataName);
            }
            else
            {
                password = null;
                infoData = null;
                infoDataName = null;
            }
        }

        /// <summary>
        /// Creates a fresh 32-byte password, has the OEM provider encrypt it, and stores the
        /// provider's key-value pairs and the Base64 encrypted password as XML under
        /// "__oem_licensing__". Without a provider it throws.
        /// </summary>
        private static void GetLicensingInfoOEMLicensing(int projectHandle, out byte[] password, out byte[] infoData,
                                                         out string infoDataName)
        {
            IOEMLibraryLicenseProvider oemLibraryLicenseProvider = APEnvironment.OEMLibraryLicenseProviderOrNull;
            if (oemLibraryLicenseProvider == null)
                throw new LibraryLicenseProtectionProviderException();

            // 256-bit AES
            password = EncryptionUtil.GenerateRandomBytes(32);
            // The "Title, version (Company)" string is handed to the provider along with the
            // password.
            string projectTitle = CheckSufficientProjectInfo(projectHandle);
            byte[] encryptedPassword;
            IDictionary<string, string> keyValuePairs;
            oemLibraryLicenseProvider.EncryptLicensePassword(projectTitle, password, out encryptedPassword, out keyValuePairs);

            StringBuilder sb = new StringBuilder();
            using (XmlTextWriter xw = new XmlTextWriter(new StringWriter(sb)))
            {
                xw.Formatting = Formatting.Indented;
                xw.WriteStartElement("OEMLicenseInformation");
                // The provider may return no pairs; the XML then holds only the EncryptedPassword
                // element.
                if (keyValuePairs != null)
                {
                    foreach (KeyValuePair<string, string> keyValuePair in keyValuePairs)
                    {
                        xw.WriteElementString(keyValuePair.Key, keyValuePair.Value);
                    }
                }

                xw.WriteElementString("EncryptedPassword", Convert.ToBase64String(encryptedPassword));
                xw.WriteEndElement();
            }

            infoData = Encoding.UTF8.GetBytes(sb.ToString());
            infoDataName = "__oem_licensing__";
        }

        /// <summary>
        /// Encrypts a fresh 32-byte password with the CodeMeter dongle for the firm and product
        /// code, and once more for each alternative firm code. It stores codes and encrypted
        /// passwords as XML under "__dongle_licensing__".
        /// </summary>
        private static void GetLicensingInfoDongle(out byte[] password, out byte[] infoData, out string infoDataName,
                                                   IProjectInfoObject prjInfo)
        {
            // Firm code and product code are required; a missing value or a value of another type
            // throws before any dongle is accessed.
            int? firmCodeNullable = GetProjectInfoValue<int?>(prjInfo, "FirmCode");
            if (!firmCodeNullable.HasValue)
                throw new ManagedLibraryUnknownLicensingFirmCodeException();

            string stAlternativeFirmCodes = GetProjectInfoValue<string>(prjInfo, "AlternativeFirmCodes");
            IEnumerable<uint> alternativeFirmcodes = Enumerable.Empty<uint>();
            // Alternative firm codes are parsed only when the setting has text; otherwise the
            // sequence is empty.
            if (!string.IsNullOrEmpty(stAlternativeFirmCodes))
                alternativeFirmcodes = Common.ParseFirmCodes(stAlternativeFirmCodes);

            var productCodeNullable = GetProjectInfoValue<int?>(prjInfo, "ProductCode");
            if (!productCodeNullable.HasValue)
                throw new ManagedLibraryUnknownLicensingProductCodeException();

            // 256-bit AES
            password = EncryptionUtil.GenerateRandomBytes(32);

            byte[] encryptedPassword;
            List<byte[]> alternativeEncryptedPasswords = null;

            // Set before the first dongle search, so a failure reports the primary firm code, even
            // when an alternative firm code failed.
            uint nFirmCode = 0;

            try
            {
                nFirmCode = (uint) firmCodeNullable.Value;
                using (CodeMeterDongle codeMeterDongle = CodeMeterDongle.FindByProductCode(nFirmCode, (uint) productCodeNullable.Value,
                        false, false))
                {
                    encryptedPassword = codeMeterDongle.Encrypt(password);
                }

                // Each alternative firm code encrypts the same password, in order; the list stays
                // null when there are none.
                foreach (uint nAlternativeFirmCodes in alternativeFirmcodes)
                {
                    if (alternativeEncryptedPasswords == null)
                        alternativeEncryptedPasswords = new List<byte[]>();
                    using (CodeMeterDongle codeMeterDongle =
                        CodeMeterDongle.FindByProductCode(nAlternativeFirmCodes, (uint) productCodeNullable.Value,
                                                          false, false))
                    {
                        alternativeEncryptedPasswords.Add(codeMeterDongle.Encrypt(password));
                    }
                }
            }
            catch
            {
                // Any failure while searching for a dongle or encrypting becomes a single dongle
                // exception carrying the primary firm code and product code.
                throw new LibraryLicenseProtectionDongleException((int)nFirmCode, productCodeNullable.Value);
            }

            StringBuilder sb = new StringBuilder();
            using (XmlTextWriter xw = new XmlTextWriter(new StringWriter(sb)))
            {
                xw.Formatting = Formatting.Indented;
                xw.WriteStartElement("DongleInformation");
                xw.WriteElementString("FirmCode", XmlConvert.ToString((int)firmCodeNullable.Value));
                xw.WriteElementString("ProductCode", XmlConvert.ToString(productCodeNullable.Value));
                xw.WriteElementString("EncryptedPassword", Convert.ToBase64String(encryptedPassword));
                // alternativeFirmcodes is never null, so this element is always written: empty
                // when there are none, otherwise e.g. "101,102".
                if (alternativeFirmcodes != null)
                    xw.WriteElementString("AlternativeFirmCodes", string.Join<uint>(",", alternativeFirmcodes));
                // Encrypted alternative passwords are joined as Base64 strings in the same order
                // as the alternative firm codes.
                if (alternativeEncryptedPasswords != null)
                    xw.WriteElementString("AlternativeEncryptedPasswords",
                                          string.Join(",", alternativeEncryptedPasswords.Select(p => Convert.ToBase64String(p))));
                xw.WriteEndElement();
            }

            infoData = Encoding.UTF8.GetBytes(sb.ToString());
            infoDataName = "__dongle_licensing__";
        }

        /// <summary>
        /// Checks whether a project is configured to produce documentation when saving as compiled library.
        /// </summary>
        /// <param name="nProjectHandle">A handle that uniquely identifies the project.</param>
        /// <returns>True, if the project is configured to create documentation when saving as compiled library.</returns>
        /// <exception cref="ManagedLibraryNoProjectInfoException">
        /// If the project has no documentation information in the project settings.
        /// </exception>
        private static bool CheckHasDocumentation(int nProjectHandle)
        {
            if (!APEnvironment.ObjectMgr.ExistsObject(nProjectHandle, Common.GUID_PROJECTINFOOBJECT))
                throw new ManagedLibraryNoProjectInfoException();

            IProjectInfoObject projectInfo;
            try
            {
                IMetaObject moProjectInfo = APEnvironment.ObjectMgr.GetObjectToRead(nProjectHandle,
                                                                                       Common.GUID_PROJECTINFOOBJECT);
                Debug.Assert(moProjectInfo != null);
                projectInfo = (IProjectInfoObject)moProjectInfo.Object;
                Debug.Assert(projectInfo != null);
            }
            catch (Exception)
            {
                throw new ManagedLibraryNoProjectInfoException();
            }

            if (projectInfo.ContainsValue("DocFormat"))
            {
                string docFormat = projectInfo.GetValue("DocFormat") as string;
                if (!string.IsNullOrEmpty(docFormat))
                {
                    // The comparison ignores case, so "reST", "REST" and "reStructuredText" all
                    // enable documentation; any other or missing format returns false.
                    if (docFormat.ToUpperInvariant() == "RESTRUCTUREDTEXT" || docFormat.ToUpperInvariant() == "REST")
                        return true;
                }
            }

            return false;
        }
    }
}
