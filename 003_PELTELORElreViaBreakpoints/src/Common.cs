/*
 * Helper routines for the breakpoint feature, built on the APEnvironment services. They resolve
 * the project, application, device and source position behind a breakpoint, open online editors at
 * a position, and read data-breakpoint limits from target settings. Most lookups climb the object
 * tree through parent GUIDs until they reach an application or device ancestor. When code sits in
 * a compiled library, ReloadedSourceLibrariesManager finds or loads the matching source library
 * and raises an event once one is loaded. ObjectId and PositionData are value-like keys that name
 * a location by project handle, object GUID, position and length.
 */
using PELTELOR.ElreVia.ApplicationObject;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Device;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.TargetSettings;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.DeviceObject;
using PELTELOR.ElreVia.OnlineUI;
using PELTELOR.ElreVia.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Diagnostics.CodeAnalysis;

namespace PELTELOR.ElreVia.Breakpoints
{
    /// <summary>
    /// Static helpers only: no instance state, and the only mutable shared value is
    /// EnableNewBreakpointsImmediately.
    /// </summary>
    [SuppressMessage("Major Code Smell", "S1200:Classes should not be coupled to too many other classes (Single Responsibility Principle)", Justification = "Will be solved with FENVAVEL-78696")]
    internal abstract class Common
    {
        /// <summary>
        /// Returns the guid of the active application.
        /// </summary>
        public static Guid ActiveApplicationGuid
        {
            get
            {
                // With no primary project there is no active application, so callers get
                // Guid.Empty and must treat it as "none".
                IProject project = APEnvironment.Engine.Projects.PrimaryProject;
                if (project is null)
                    return Guid.Empty;
                return project.ActiveApplication;
            }
        }

        internal static bool FlowControlActive(Guid guidApplication)
        {
            // An empty GUID means no application, so the result is false without asking the online
            // manager.
            if (guidApplication != Guid.Empty)
            {
                IOnlineApplication onlineApp = APEnvironment.OnlineMgr.GetApplication(guidApplication);
                if (onlineApp is null)
                    return false;

                // Either signal counts as active: the FlowControlActive bit in the operating
                // state, or the FlowControlEnabled flag on applications that implement
                // IOnlineApplication12.
                if ((onlineApp.OperatingState & OperatingState.FlowControlActive) == OperatingState.FlowControlActive)
                    return true;

                if (onlineApp is IOnlineApplication12 app12 && app12.FlowControlEnabled)
                    return true;
            }
            return false;
        }

        internal static bool IsApplicationOnline(Guid guidApplication)
        {
            if (guidApplication != Guid.Empty)
            {
                IOnlineApplication onlineApp = APEnvironment.OnlineMgr.GetApplication(guidApplication);
                // True only for an existing online application whose IsLoggedIn is true; a missing
                // application gives false.
                if (onlineApp is { IsLoggedIn: true })
                    return true;
            }
            return false;
        }

        internal static string GetLocationText(int nProjectHandle, Guid objectGuid, long nPosition)
        {
            // Any exception from name or position lookup is swallowed, so the caller gets an empty
            // string rather than an error.
            try
            {
                string stObjectName = APEnvironment.ObjectMgr.GetFullName(nProjectHandle, objectGuid);
                IMetaObject mob = APEnvironment.ObjectMgr.GetObjectToRead(nProjectHandle, objectGuid);
                Debug.Assert(mob != null);
                string stPosition = mob.Object.GetPositionText(nPosition);
                return String.Format("{0} - {1}", stObjectName, stPosition);
            }
            catch
            {
            }
            return String.Empty;
        }

        /// <summary>
        /// Finds the breakpoint under the cursor of the front editor, limited to the editor's
        /// current instance path. It returns null when there is no project, frame or online editor,
        /// or when no compiled breakpoint location matches the cursor.
        /// </summary>
        public static IBP FindCurrentBreakpoint()
        {
            // check for breakpoint, where cursor stands
            if (APEnvironment.Engine.Projects.PrimaryProject is null)
                return null;
            if (APEnvironment.Engine.Frame is null)
                return null;
            IEditorView ev = APEnvironment.Engine.Frame.EditorViewInFront;
            if (ev is not IHasOnlineMode ecOnline)
                return null;
            if (ecOnline.OnlineState.OnlineApplication == Guid.Empty)
                return null;
            ev.GetSelection(out long position, out int nLength);
            // Editors that implement IHasModifiableBreakpoints map the raw cursor position to the
            // position that breakpoints use, so the lookup below works in breakpoint coordinates.
            if (ev is IHasModifiableBreakpoints)
                position = (ev as IHasModifiableBreakpoints).ModifyPositionForBreakpoint(position);
            long bpPosition = 0;
            IBreakpoint bpLM = null;
            IBP bp = null;
            // search the breakpoint list and find the role of the current position if available
            ICompileContext comcon = LMHelper.GetCompileContext(ecOnline.OnlineState.OnlineApplication);
            if (comcon is not null)
            {
                ICompiledPOU cpou = LMHelper.FindCompiledPOU(comcon, ev);
                if (cpou is not null)
                {
                    IBreakpointList bpl = cpou.BreakpointList;
                    if (bpl is not null)
                    {
                        // The language model decides which breakpoint location covers the cursor.
                        // Its position and length replace the selection values, so the match below
                        // uses the location's exact span and not the user's selection length.
                        bpLM = bpl.FindBySourcePosition(new MySourcePosition(ev.Editor.ProjectHandle, ev.Editor.ObjectGuid, position));
                        if (bpLM is not null)
                        {
                            nLength = bpLM.Position.Length;
                            bpPosition = bpLM.Position.PositionCombination;
                        }
                    }
                }
            }
            if (bpLM is not null)
            {
                // search the internal breakpoint list for a breakpoint at the required position and change the result variable
                // instance path can be ignored for pre-sorting in 1st step, because all breakpoints with the same position and length
                // be in the resulting bp array
                IBP[] bps = APEnvironment.BPMgr.GetBreakpoints(ecOnline.OnlineState.OnlineApplication, ev.Editor.ProjectHandle, ev.Editor.ObjectGuid, ecOnline.OnlineState.InstancePath);
                Debug.Assert(bps != null);
                foreach (IBP bpTest in bps)
                {
                    // Breakpoints are matched on position and length only; the instance path has
                    // already narrowed the candidates in GetBreakpoints.
                    if (bpTest.Position == bpPosition && bpTest.Length == nLength)
                    { // breakpoint found
                        bp = bpTest;
                        break;
                    }
                }
            }
            return bp;
        }

        /// <summary>
        /// Does the same as the overload above, but also hands back the editor's instance path
        /// after InstancePathHelper cleans it. The breakpoint search ignores the instance path, so
        /// a breakpoint set for any instance at that location is found.
        /// </summary>
        public static IBP FindCurrentBreakpoint(out string stInstancePathOfEditor)
        {
            // Set first, so it is empty on every early-return path.
            stInstancePathOfEditor = String.Empty;

            // check for breakpoint, where cursor stands
            if (APEnvironment.Engine.Projects.PrimaryProject is null)
                return null;
            if (APEnvironment.Engine.Frame is null)
                return null;
            IEditorView ev = APEnvironment.Engine.Frame.EditorViewInFront;
            if (ev is not IHasOnlineMode ecOnline)
                return null;
            if (ecOnline.OnlineState.OnlineApplication == Guid.Empty)
                return null;
            ev.GetSelection(out long position, out int nLength);
            if (ev is IHasModifiableBreakpoints)
                position = (ev as IHasModifiableBreakpoints).ModifyPositionForBreakpoint(position);
            long bpPosition = 0;
            IBreakpoint bpLM = null;
            IBP bp = null;
            // search the breakpoint list and find the role of the current position if available
            ICompileContext comcon = LMHelper.GetCompileContext(ecOnline.OnlineState.OnlineApplication);
            if (comcon is not null)
            {
                ICompiledPOU cpou = LMHelper.FindCompiledPOU(comcon, ev);
                if (cpou is not null)
                {
                    IBreakpointList bpl = cpou.BreakpointList;
                    if (bpl is not null)
                    {
                        bpLM = bpl.FindBySourcePosition(new MySourcePosition(ev.Editor.ProjectHandle, ev.Editor.ObjectGuid, position));
                        if (bpLM is not null)
                        {
                            nLength = bpLM.Position.Length;
                            bpPosition = bpLM.Position.PositionCombination;
                        }
                    }
                }
            }
            if (bpLM is not null)
            {
                // search the internal breakpoint list for a breakpoint at the required position and change the result variable
                stInstancePathOfEditor = InstancePathHelper.ExtractValidInstancePath(ecOnline.OnlineState.OnlineApplication, ecOnline.OnlineState.InstancePath);

                // although the instance path is known only the function IBreakpointManager.GetBreakpoints(Guid, int, Guid)
                // must be used to ensure that the breakpoint will be removed
                IBP[] bps = APEnvironment.BPMgr.GetBreakpoints(ecOnline.OnlineState.OnlineApplication, ev.Editor.ProjectHandle, ev.Editor.ObjectGuid);
                Debug.Assert(bps != null);
                foreach (IBP bpTest in bps)
                {
                    if (bpTest.Position == bpPosition && bpTest.Length == nLength)
                    { // breakpoint found
                        bp = bpTest;
                        break;
                    }
                }
            }
            return bp;
        }

        /// <summary>
        /// Get a list of all applications of the specified device object.
        /// </summary>
        /// <param name="guidDevice"></param>
        /// <returns>Guids of the applications below the device object</returns>
        public static Guid[] GetAllApplications(Guid guidDevice)
        {
            Hashtable hashApps = new Hashtable();
            if (APEnvironment.Engine.Projects.PrimaryProject is not null)
            {
                int handle = APEnvironment.Engine.Projects.PrimaryProject.Handle;
                if (handle >= 0)
                {
                    Guid[] guidTab = APEnvironment.ObjectMgr.GetAllObjects(handle);
                    Debug.Assert(guidTab != null);
                    foreach (Guid guidObject in guidTab)
                    {
                        IMetaObjectStub mos = APEnvironment.ObjectMgr.GetMetaObjectStub(handle, guidObject);
                        Debug.Assert(mos != null);
                        string nextName = mos.Name;
                        // Only visible applications count: the object type must implement
                        // IApplicationObject but not IHiddenObject, and no hidden-object adorner
                        // may hide it.
                        if (typeof(IApplicationObject).IsAssignableFrom(mos.ObjectType) && !(typeof(IHiddenObject).IsAssignableFrom(mos.ObjectType)) && !APEnvironment.HiddenObjectAdorners.Any(hoa => hoa.ShouldBeHidden(mos)))
                        {
                            // now the object is an application
                            // test whether it is a child of the specified device object
                            while (mos.ParentObjectGuid != Guid.Empty)
                            {
                                mos = APEnvironment.ObjectMgr.GetMetaObjectStub(handle, mos.ParentObjectGuid);
                                Debug.Assert(mos != null);
                                if (typeof(IDeviceObject).IsAssignableFrom(mos.ObjectType) && !(typeof(IHiddenObject).IsAssignableFrom(mos.ObjectType)) && !APEnvironment.HiddenObjectAdorners.Any(hoa => hoa.ShouldBeHidden(mos)))
                                { // now the object is a device object
                                    // test whether the object is the requested dev
                                    if (mos.ObjectGuid != guidDevice)
                                        break;
                                    hashApps[guidObject] = nextName;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            Guid[] result = new Guid[hashApps.Count];
            hashApps.Keys.CopyTo(result, 0);
            return result;
        }

        /// <summary>
        /// Returns an empty array when the compile context does not implement ICompileContext12.
        /// </summary>
        internal static IArea[] GetAreaList(Guid appGuid)
        {
            IArea[] list = new IArea[0];
            LList<IArea> llist = new();
            if (APEnvironment.LanguageModelMgr.GetCompileContext(appGuid) is not ICompileContext12 comcon)
                return list;

            foreach (IArea area in comcon.GetDataManager().Areas)
            {
                // Drops areas whose flags are exactly Virtual, and any area of Int32.MaxValue
                // bytes or more; an area flagged Virtual together with other flags is kept.
                if (area.Flags != DataSegmentFlags.Virtual && area.Size < Int32.MaxValue)
                    llist.Add(area);
            }
            return llist.ToArray();
        }

        /// <summary>
        /// Builds "Device.Application" from the nearest device ancestor; for example, device "PLC"
        /// and application "Main" give "PLC.Main". Returns an empty string with no primary project.
        /// </summary>
        public static string GetApplicationName(Guid applicationGuid)
        {
            IProject primPro = APEnvironment.Engine.Projects.PrimaryProject;
            if (primPro is null)
                return String.Empty;
            IMetaObjectStub appMos = APEnvironment.ObjectMgr.GetMetaObjectStub(primPro.Handle, applicationGuid);
            Debug.Assert(appMos != null);
            Debug.Assert(typeof(IApplicationObject).IsAssignableFrom(appMos.ObjectType));
            Guid deviceGuid = GetDeviceObjectGuid(primPro.Handle, applicationGuid);
            Debug.Assert(deviceGuid != Guid.Empty);
            IMetaObjectStub devMos = APEnvironment.ObjectMgr.GetMetaObjectStub(primPro.Handle, deviceGuid);
            Debug.Assert(devMos != null);
            return devMos.Name + "." + appMos.Name;
        }

        /// <summary>
        /// Returns null when no device ancestor exists or the device object cannot be read.
        /// </summary>
        public static IDeviceIdentification GetDeviceIdentification(int nProjectHandle, Guid applicationGuid)
        {
            Guid devObjGuid = GetDeviceObjectGuid(nProjectHandle, applicationGuid);
            if (devObjGuid != Guid.Empty)
            {
                IMetaObject mob = APEnvironment.ObjectMgr.GetObjectToRead(nProjectHandle, devObjGuid);
                return (mob?.Object as IDeviceObject)?.DeviceIdentification;
            }
            return null;
        }

        /// <summary>
        /// Returns the nearest ancestor whose type implements IDeviceObject. Unlike
        /// GetAllApplications, hidden devices are not skipped here. Returns Guid.Empty when the
        /// root is reached without finding a device.
        /// </summary>
        public static Guid GetDeviceObjectGuid(int nProjectHandle, Guid applicationGuid)
        {
            IMetaObjectStub mos = APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, applicationGuid);
            Debug.Assert(mos != null);
            while (mos.ParentObjectGuid != Guid.Empty)
            {
                mos = APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, mos.ParentObjectGuid);
                Debug.Assert(mos != null);
                if (typeof(IDeviceObject).IsAssignableFrom(mos.ObjectType))
                    return mos.ObjectGuid;
            }
            return Guid.Empty;
        }

        /// <summary>
        /// True only when the signature's code lives in a compiled-library project and a source
        /// library for it can be found. That search may ask the user to load the source, and a
        /// successful load raises ReloadedLibrariesChanged.
        /// </summary>
        public static bool CheckForStepIntoCompiledLibrary(ICompileContext comcon, ISignature sign)
        {
            int projectHandle = GetProjectHandleOfSignature(comcon, sign);
            IProject project = APEnvironment.Engine.Projects.GetProjectByHandle(projectHandle);
            // The && chain stops early, so the load question is only asked once the project is
            // known to be a compiled library and BPMgr exists.
            return project is not null && project.HasAttribute(ProjectAttributes.CompiledLibrary) && APEnvironment.BPMgr != null && ReloadedSourceLibrariesManager.Singleton.GetSourceLibraryProjectHandleOrAskForLoad(project.Handle) != -1;
        }

        /// <summary>
        /// Opens the default editor for the object in the given instance path of the active
        /// application, then places the cursor at nPosition with zero length. It returns whether an
        /// editor was opened.
        /// </summary>
        public static bool OpenOnlineEditorView(int nProjectHandle, Guid objectGuid, long nPosition, string stInstancePath)
        {
            try
            {
                IMetaObjectStub mob = APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, objectGuid);
                Debug.Assert(mob != null);
                Guid guidViewFactory = APEnvironment.Engine.Frame.ViewFactoryManager.GetDefaultEditorViewFactory(mob.ObjectType, mob.EmbeddedObjectTypes);
                // The online state is set before the view opens, so the new view starts online in
                // that application and instance path. The finally block always ends the
                // preselection, including on exceptions.
                APEnvironment.OnlineUIMgr.BeginPreselectOnlineState(new OnlineState { OnlineApplication = ActiveApplicationGuid, InstancePath = stInstancePath });
                IEditorView ev = APEnvironment.Engine.Frame.OpenEditorView(mob, guidViewFactory, null);
                // A compiled library has no editable source, so when no view opens the code tries
                // the object with the same GUID in the loaded source library project.
                if (ev is null)
                {
                    IProject project = APEnvironment.Engine.Projects.GetProjectByHandle(nProjectHandle);
                    if (project != null && project.HasAttribute(ProjectAttributes.CompiledLibrary) && APEnvironment.BPMgr != null)
                    {
                        int projectHandle = ReloadedSourceLibrariesManager.Singleton.GetSourceLibraryProjectHandleOrAskForLoad(project.Handle);
                        if (projectHandle >= 0)
                        {
                            try
                            {
                                mob = APEnvironment.ObjectMgr.GetMetaObjectStub(projectHandle, objectGuid);
                                Debug.Assert(mob != null);
                                guidViewFactory = APEnvironment.Engine.Frame.ViewFactoryManager.GetDefaultEditorViewFactory(mob.ObjectType, mob.EmbeddedObjectTypes);
                                ev = APEnvironment.Engine.Frame.OpenEditorView(mob, guidViewFactory, null);
                            }
                            catch
                            {
                                // avoid problems if the library source is missing
                            }
                        }
                    }
                }
                // Breakpoint-aware editors convert the breakpoint position back to a cursor
                // position; other editors select the raw position.
                if (ev is not null)
                {
                    if (ev is IHasModifiableBreakpoints)
                        (ev as IHasModifiableBreakpoints).SelectPositionForBreakpoint(nPosition, 0);
                    else
                        ev.Select(nPosition, 0);
                }
                else
                    APEnvironment.MessageService.Warning(Strings.NoSourceCodeAvailable, "NoSourceCodeAvailable");
                return ev is not null;
            }
            catch (InvalidObjectGuidException)
            {
                return false;
            }
            finally
            {
                APEnvironment.OnlineUIMgr.EndPreselectOnlineState();
            }
        }

        /// <summary>
        /// Returns the text after the last dot: "a.b.c" gives "c", "x" gives "x", and "a." gives an
        /// empty string. stPath must not be null.
        /// </summary>
        public static string GetVariableName(string stPath)
        {
            string[] tab = stPath.Split(new char[] { '.' });
            if (tab.Length > 1)
                return tab[tab.Length - 1];
            return stPath;
        }

        public static bool EnableNewBreakpointsImmediately { get; set; }

        internal static Version GetDeviceVersion(int nProjectHandle, Guid appGuid)
        {
            IDeviceIdentification devID = GetDeviceIdentification(nProjectHandle, appGuid);
            if (devID != null)
            {
                ITargetSettings ts = APEnvironment.TargetSettingsMgr.Settings.GetTargetSettingsById(devID);
                String stVersion = LocalTargetSettings.RuntimeVersion.GetStringValue(ts);
                try
                {
                    return new Version(stVersion);
                }
                catch
                {
                }
            }
            return new Version(0, 0, 0, 0);
        }

        /// <summary>
        /// The data-breakpoint size the device's target settings allow; 0 when the application has
        /// no device identification.
        /// </summary>
        public static int GetDataBreakpointSize(int nProjectHandle, Guid appGuid)
        {
            IDeviceIdentification devID = GetDeviceIdentification(nProjectHandle, appGuid);
            if (devID != null)
            {
                ITargetSettings ts = APEnvironment.TargetSettingsMgr.Settings.GetTargetSettingsById(devID);
                return LocalTargetSettings.DataBreakpointSize.GetIntValue(ts);
            }
            return 0;
        }

        /// <summary>
        /// How many data breakpoints the device's target settings allow; 0 when the application has
        /// no device identification.
        /// </summary>
        public static int GetDataBreakpointCount(int nProjectHandle, Guid appGuid)
        {
            IDeviceIdentification devID = GetDeviceIdentification(nProjectHandle, appGuid);
            if (devID != null)
            {
                ITargetSettings ts = APEnvironment.TargetSettingsMgr.Settings.GetTargetSettingsById(devID);
                return LocalTargetSettings.DataBreakpointNumber.GetIntValue(ts);
            }
            return 0;
        }

        internal static bool CmpMonitor2Available(Guid appGuid)
        {
            // False when the application is not known online, has no online device, or its device
            // does not implement IOnlineDevice5.
            if (APEnvironment.OnlineMgr.GetApplication(appGuid)?.OnlineDevice is not IOnlineDevice5 od5)
                return false;

            return od5.HasProperty(TargetProperties.Monitoring2Available);
        }

        /// <summary>
        /// Unlike CheckForStepIntoCompiledLibrary, this never asks the user to load a source
        /// library.
        /// </summary>
        internal static bool IsSourceForSignatureAvailable(ICompileContext comcon, ISignature sign)
        {
            return IsSourceForProjectAvailable(GetProjectHandleOfSignature(comcon, sign));
        }

        internal static IProject GetProjectByLibraryId(string stLibraryId)
        {
            foreach (IProject project in APEnvironment.Engine.Projects.Projects)
            {
                // Library IDs are compared ordinally and ignoring case; the first match wins, and
                // null means no open project has that ID.
                if (String.Compare(project.Id, stLibraryId, StringComparison.OrdinalIgnoreCase) == 0)
                    return project;
            }
            return null;
        }

        /// <summary>
        /// Returns -1 when the signature or its library project cannot be resolved.
        /// </summary>
        internal static int GetProjectHandleOfSignature(ICompileContext comcon, ISignature signTest)
        {
            IScope globalScope = comcon.CreateGlobalIScope();
            // A "__MAIN" signature is swapped for its parent signature from the global scope, so
            // the library path of the owning POU decides the project.
            if (signTest.Name == "__MAIN")
                signTest = globalScope[signTest.ParentSignatureId];
            if (signTest is null)
                return -1;
            // An empty library path means the code belongs to the primary project itself.
            if (String.IsNullOrEmpty(signTest.LibraryPath))
                return APEnvironment.Engine.Projects.PrimaryProject.Handle;
            IProject project = GetProjectByLibraryId(signTest.LibraryPath);
            if (project is null)
                return -1;
            return project.Handle;
        }

        internal static bool IsSourceForProjectAvailable(int nProjectHandle)
        {
            IProject project = APEnvironment.Engine.Projects.GetProjectByHandle(nProjectHandle);
            if (project != null && APEnvironment.BPMgr != null)
            {
                // Ordinary projects always have source. A compiled library counts only when BPMgr
                // already knows a source library for it.
                if (!project.HasAttribute(ProjectAttributes.CompiledLibrary) || APEnvironment.BPMgr.HasSourceLibrary(project.Handle))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Parses an unsigned integer, accepting decimal or a lowercase "0x" or IEC "16#" hex
        /// prefix. For example, "0x1F" gives 31, "16#FF" gives 255, and " 42 " gives 42 after
        /// trimming. A negative number or an uppercase "0X" prefix returns false with result 0.
        /// value must not be null.
        /// </summary>
        internal static bool ConvertToUInt(string value, out ulong result)
        {
            result = 0;
            string stValue = value.Trim();
            System.Globalization.NumberStyles style = System.Globalization.NumberStyles.Integer;
            if (stValue.StartsWith("0x"))
            {
                stValue = stValue.Substring(2);
                style = System.Globalization.NumberStyles.HexNumber;
            }
            else if (stValue.StartsWith("16#"))
            {
                style = System.Globalization.NumberStyles.HexNumber;
                stValue = stValue.Substring(3);
            }
            return ulong.TryParse(stValue, style, null, out result);
        }

        /// <summary>
        /// Keeps only IBP8 breakpoints whose CompiledPOUGuid matches; the Where is lazy, so BPMgr's
        /// list is filtered as it is enumerated.
        /// </summary>
        internal static IEnumerable<IBP> GetBreakpoints(Guid onlineApplication, int projectHandle, Guid objectGuid, Guid compiledPOUGuid)
        {
            return APEnvironment.BPMgr.GetBreakpoints(onlineApplication, projectHandle, objectGuid).Where(x => x is IBP8 bp && bp.CompiledPOUGuid == compiledPOUGuid);
        }
    }

    /// <summary>
    /// Event data naming an application; for ReloadedLibrariesChanged it is the active application
    /// at the time the event is raised.
    /// </summary>
    public class SourceLibraryEventArgs : EventArgs
    {
        public SourceLibraryEventArgs(Guid applicationGuid)
        {
            ApplicationGuid = applicationGuid;
        }

        public Guid ApplicationGuid { get; set; }
    }

    /// <summary>
    /// Single shared instance (the constructor is private) wrapping
    /// APEnvironment.ReloadedSourceLibraries, so that subscribers hear when a new source library
    /// gets loaded.
    /// </summary>
    internal class ReloadedSourceLibrariesManager
    {
        private ReloadedSourceLibrariesManager()
        {
        }

        public event SourceLibraryEventHandler ReloadedLibrariesChanged
        {
            add
            {
                // Handlers are kept in a WeakMulticastDelegate rather than a plain delegate field.
                _ehReloadedLibrariesChanged = WeakMulticastDelegate.CombineUnique(_ehReloadedLibrariesChanged, value);
            } 
            remove
            {
                _ehReloadedLibrariesChanged = WeakMulticastDelegate.Remove(_ehReloadedLibrariesChanged, value);
            }
        }

        private void OnLibrariesChanged()
        {
            if (_ehReloadedLibrariesChanged != null)
                _ehReloadedLibrariesChanged.Invoke(this, new SourceLibraryEventArgs(Common.ActiveApplicationGuid));
        }

        /// <summary>
        /// An already known source library returns its handle without raising the event. Otherwise
        /// the user may be asked to load one, and the event fires only when that gives a handle of
        /// 0 or more. A negative result means no source library is available.
        /// </summary>
        public int GetSourceLibraryProjectHandleOrAskForLoad(int compiledProjectHandle)
        {
            if (APEnvironment.ReloadedSourceLibraries.HasSourceLibrary(compiledProjectHandle))
                return APEnvironment.ReloadedSourceLibraries.GetSourceLibraryProjectHandle(compiledProjectHandle);
            int nProjectHandle = APEnvironment.ReloadedSourceLibraries.GetSourceLibraryProjectHandleOrAskForLoad(compiledProjectHandle);
            if (nProjectHandle >= 0)
                OnLibrariesChanged();
            return nProjectHandle;
        }

        public static ReloadedSourceLibrariesManager Singleton { get; } = new();

        private WeakMulticastDelegate _ehReloadedLibrariesChanged;
    }

    /// <summary>
    /// Names an object by project handle and object GUID. The library path is not part of equality;
    /// it is used only to find the project again when the stored handle no longer exists.
    /// </summary>
    internal class ObjectId
    {
        private int _nProjectHandle;
        private Guid _objectGuid;
        private string _stLibraryPath;

        public ObjectId(int nProjectHandle, Guid objectGuid)
        {
            _nProjectHandle = nProjectHandle;
            _objectGuid = objectGuid;
        }

        internal ObjectId(int nProjectHandle, Guid objectGuid, string stLibraryPath) : this(nProjectHandle, objectGuid)
        {
            _stLibraryPath = stLibraryPath;
        }

        public int ProjectHandle
        {
            get { return _nProjectHandle; }
        }

        public Guid ObjectGuid
        {
            get { return _objectGuid; }
        }
        
        /// <summary>
        /// Equal when project handle and object GUID both match; the library path is ignored.
        /// </summary>
        public override bool Equals(object obj)
        {
            return ((obj is not null) && (obj is ObjectId) && (((ObjectId)obj).ProjectHandle == _nProjectHandle) && (((ObjectId)obj).ObjectGuid == _objectGuid));
        }

        public override int GetHashCode()
        {
            return _objectGuid.GetHashCode()^_nProjectHandle.GetHashCode();
        }

        public override string ToString()
        {
            EnsureValidProjectHandle();
            return APEnvironment.ObjectMgr.GetFullName(_nProjectHandle, _objectGuid);
        }

        /// <summary>
        /// Prefixes the object name with its application and device ancestors only, skipping
        /// folders and other parents. For example, PLC_PRG under a folder under application "App"
        /// under device "Dev" gives "Dev.App.PLC_PRG". A missing object gives an empty string.
        /// </summary>
        public string GetQualifiedName()
        {
            EnsureValidProjectHandle();
            if (!APEnvironment.ObjectMgr.ExistsObject(_nProjectHandle, _objectGuid))
                return String.Empty;
            IMetaObjectStub mos = APEnvironment.ObjectMgr.GetMetaObjectStub(_nProjectHandle, _objectGuid);
            if (mos is null)
                return String.Empty;
            string stResult = mos.Name;
            while (mos.ParentObjectGuid != Guid.Empty)
            {
                mos = APEnvironment.ObjectMgr.GetMetaObjectStub(_nProjectHandle, mos.ParentObjectGuid);
                if (typeof(IApplicationObject).IsAssignableFrom(mos.ObjectType) || typeof(IDeviceObject).IsAssignableFrom(mos.ObjectType))
                    stResult = stResult.Insert(0, mos.Name + ".");
            }
            return stResult;
        }

        /// <summary>
        /// Only for ObjectIds built with a library path: if the stored handle no longer names a
        /// project, the handle is taken from the project whose ID matches the path, ignoring case.
        /// This can reassign _nProjectHandle, so Equals and GetHashCode of one instance can give
        /// different results before and after ToString or GetQualifiedName.
        /// </summary>
        private void EnsureValidProjectHandle()
        {
            if (String.IsNullOrEmpty(_stLibraryPath))
                return;
            if (!APEnvironment.ObjectMgr.ExistsProject(_nProjectHandle))
            {
                var project = APEnvironment.Engine.Projects.Projects.FirstOrDefault(proj => String.Compare(proj.Id, _stLibraryPath, true) == 0);
                if (project is not null)
                    _nProjectHandle = project.Handle;
            }
        }
    }

    /// <summary>
    /// A location in an object's source, made of ObjectId, position and length; the constructor
    /// rejects a null ObjectId.
    /// </summary>
    internal class PositionData
    {
        #region Constructor, Disposer
        public PositionData(ObjectId oid, long nPosition, int nLength)
        {
            if (oid is null)
                throw new ArgumentNullException("oid");
            ObjectId = oid;
            Position = nPosition;
            Length = nLength;
        }
        #endregion
        #region Properties
        public ObjectId ObjectId { get; private set; }

        public long Position { get; private set; }

        public int Length { get; private set; }
        #endregion
        #region Public Functions
        #region overrides from Object
        /// <summary>
        /// Equal when ObjectId, Position and Length all match, which keeps it in step with
        /// GetHashCode.
        /// </summary>
        public override bool Equals(object obj)
        {
            return ((obj is not null) && (obj is PositionData) && (((PositionData)obj).ObjectId.Equals(ObjectId)) && (((PositionData)obj).Position == Position) && (((PositionData)obj).Length == Length));
        }

        public override int GetHashCode()
        {
            return ObjectId.GetHashCode()^Position.GetHashCode()^Length.GetHashCode();
        }
        
        /// <summary>
        /// Computes the display text on the first call and caches it in _stPosition; later calls
        /// return the cached text even if the object has changed since.
        /// </summary>
        public override string ToString()
        {
            if (_stPosition is null)
            {
                try
                {
                    long lLast;
                    int nLength;
                    // A position that equals the object's implicit return position is shown as
                    // "RETURN" instead of the editor's position text.
                    if (APEnvironment.BPMgr.GetImplicitReturnPosition(ObjectId.ProjectHandle, ObjectId.ObjectGuid, out lLast, out nLength) && Position == lLast)
                        _stPosition = "RETURN";
                    else
                    {
                        IMetaObject metaObject = APEnvironment.ObjectMgr.GetObjectToRead(ObjectId.ProjectHandle, ObjectId.ObjectGuid);
                        Debug.Assert(metaObject != null);
                        _stPosition = metaObject.Object.GetPositionText(Position);
                    }
                }
                catch
                {
                    // Any failure, such as an unreadable object, is shown as "???".
                    _stPosition = "???";
                }
            }
            return _stPosition;
        }
        #endregion
        #endregion
	    /// <summary>
	    /// Cache for ToString; null until the first call.
	    /// </summary>
	    private string _stPosition;
    }
}
