/*
 * Keeps all breakpoints of the project in one list, tagged by application, and mirrors the enabled
 * ones onto the device of a logged-in application. The first SetBreakpoint subscribes to
 * application login, and each later login resends that application's enabled breakpoints. Enable,
 * disable, clear and instance path changes push or pull one breakpoint right away when its
 * application is logged in, and only change flags otherwise. Statement breakpoints are resolved
 * through the compiled POU's breakpoint list, data breakpoints by variable name. Stepping, run to
 * cursor and current statement queries go straight to the logged-in application.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.OnlineUI;

namespace PELTELOR.ElreVia.Breakpoints
{
    /// <summary>
    /// The breakpoint manager: keeps the breakpoints of the applications of the project and sets the
    /// enabled ones on the device of a logged-in application (also when it logs in later).
    /// </summary>
    [TypeGuid("{3E8C5A17-94D2-4B6F-A0E3-7C1D25F98B46}")]
    public class BPManager : IBPManager8
    {
        /// <summary>
        /// Every read or write of this list is done under a lock on the list itself.
        /// </summary>
        private readonly List<BP> _breakpoints = new List<BP>();
        /// <summary>
        /// The chosen call stack entry of each application, keyed by application GUID and guarded
        /// by a lock on the dictionary.
        /// </summary>
        private readonly Dictionary<Guid, IDataLocationInformation> _currentCallstackEntries = new Dictionary<Guid, IDataLocationInformation>();
        /// <summary>
        /// Set by the first SetBreakpoint so that the login handler is attached only once.
        /// </summary>
        private bool _bSubscribed;

        public event BPEventHandler BreakpointSet;
        public event BPEventHandler BreakpointCleared;
        public event BPEventHandler BreakpointChanged;

        #region Breakpoint list

        /// <summary>A new breakpoint (not yet set) at a position of an object.</summary>
        public IBP CreateBreakpoint(Guid applicationGuid, int nProjectHandle, Guid objectGuid, long nPosition, string stInstancePath,
            string[] tasks, HitCountCondition hitCountCondition, int nHitCount)
        {
            // Length starts at 0 and a negative hit count becomes 0, so -3 gives 0. A null or
            // empty instance path leaves no paths, which means the breakpoint halts in every
            // instance.
            return new BP(applicationGuid, nProjectHandle, objectGuid, nPosition, 0)
            {
                InstancePaths = string.IsNullOrEmpty(stInstancePath) ? new string[0] : new[] { stInstancePath },
                Tasks = tasks,
                HitCountCondition = hitCountCondition,
                HitCount = Math.Max(nHitCount, 0)
            };
        }

        /// <summary>Adds the breakpoint (disabled); false when it is set already.</summary>
        public bool SetBreakpoint(IBP bp)
        {
            // Subscribing here makes sure that breakpoints enabled before a later login are sent
            // at that login.
            Subscribe();
            // The cast throws InvalidCastException for an IBP that is not a BP, so only BP
            // objects, such as those from CreateBreakpoint, can be added.
            BP breakpoint = (BP)bp;
            lock (_breakpoints)
            {
                // Contains compares references, since BP does not override Equals: a second BP
                // object at the same position is added as another entry.
                if (_breakpoints.Contains(breakpoint))
                    return false;
                // The device is not touched here; a breakpoint reaches the device only through
                // EnableBreakpoint or a later login.
                _breakpoints.Add(breakpoint);
            }
            // Raised after the lock is released, so handlers can call GetBreakpoints.
            BreakpointSet?.Invoke(this, new BPEventArgs(breakpoint));
            return true;
        }

        public void EnableBreakpoint(IBP bp)
        {
            BP breakpoint = (BP)bp;
            // Enabling an enabled breakpoint does nothing and raises no event.
            if (breakpoint.IsEnabled)
                return;
            // Sent before the flag is set: if SendToDevice throws because a statement has no
            // breakpoint position, the breakpoint stays disabled and no event is raised. When the
            // application is not logged in, the breakpoint is only marked enabled and goes out at
            // the next login.
            SendToDevice(breakpoint);
            breakpoint.IsEnabled = true;
            BreakpointChanged?.Invoke(this, new BPEventArgs(breakpoint));
        }

        public void DisableBreakpoint(IBP bp)
        {
            BP breakpoint = (BP)bp;
            // Disabling a disabled breakpoint does nothing and raises no event.
            if (!breakpoint.IsEnabled)
                return;
            // When the application is not logged in nothing is removed on the device; only the
            // flag changes.
            RemoveFromDevice(breakpoint);
            breakpoint.IsEnabled = false;
            BreakpointChanged?.Invoke(this, new BPEventArgs(breakpoint));
        }

        public void ClearBreakpoint(IBP bp)
        {
            BP breakpoint = (BP)bp;
            // Only an enabled breakpoint has anything on the device to remove.
            if (breakpoint.IsEnabled)
                RemoveFromDevice(breakpoint);
            breakpoint.IsEnabled = false;
            lock (_breakpoints)
                _breakpoints.Remove(breakpoint);
            BreakpointCleared?.Invoke(this, new BPEventArgs(breakpoint));
        }

        public IBP[] GetBreakpoints(Guid applicationGuid)
        {
            // Returns a snapshot array, so later changes to the list do not alter it. An unknown
            // application gives an empty array.
            lock (_breakpoints)
                return _breakpoints.Where(b => b.ApplicationGuid == applicationGuid).Cast<IBP>().ToArray();
        }

        public IBP[] GetBreakpoints(Guid applicationGuid, int nProjectHandle, Guid objectGuid)
        {
            // Filters the application's snapshot, so the lock is not held while filtering.
            return GetBreakpoints(applicationGuid).Where(b => b.ProjectHandle == nProjectHandle && b.ObjectGuid == objectGuid).ToArray();
        }

        /// <summary>The breakpoints of the object that halt in the instance (those for every instance included).</summary>
        public IBP[] GetBreakpoints(Guid applicationGuid, int nProjectHandle, Guid objectGuid, string stInstancePath)
        {
            // A breakpoint matches when it has no instance paths, when no instance is asked for,
            // or when one of its paths equals the instance ignoring case. Asking for "PLC_PRG.fb1"
            // returns breakpoints with paths [] or ["plc_prg.FB1"] but not ["PLC_PRG.fb2"].
            return GetBreakpoints(applicationGuid, nProjectHandle, objectGuid).Cast<BP>()
                .Where(b => b.InstancePaths.Length == 0 || string.IsNullOrEmpty(stInstancePath)
                    || b.InstancePaths.Any(p => string.Equals(p, stInstancePath, StringComparison.OrdinalIgnoreCase)))
                .Cast<IBP>().ToArray();
        }

        /// <summary>
        /// Null clears the paths, which makes the breakpoint halt in every instance.
        /// </summary>
        public void SetInstancePaths(IBP bp, string[] instancePaths) => ChangeInstancePaths((BP)bp, instancePaths ?? new string[0]);

        /// <summary>
        /// Union ignores case, drops duplicates and keeps the first spelling: ["a.b"] plus
        /// ["A.B","c"] gives ["a.b","c"]. A null list throws ArgumentNullException.
        /// </summary>
        public void AddInstancePaths(IBP bp, string[] instancePaths)
            => ChangeInstancePaths((BP)bp, ((BP)bp).InstancePaths.Union(instancePaths, StringComparer.OrdinalIgnoreCase).ToArray());

        /// <summary>
        /// Except ignores case. Removing every path leaves an empty list, which again means every
        /// instance.
        /// </summary>
        public void RemoveInstancePaths(IBP bp, string[] instancePaths)
            => ChangeInstancePaths((BP)bp, ((BP)bp).InstancePaths.Except(instancePaths, StringComparer.OrdinalIgnoreCase).ToArray());

        /// <summary>An enabled breakpoint is set again on the device with the new instances.</summary>
        private void ChangeInstancePaths(BP breakpoint, string[] instancePaths)
        {
            // The device copy is removed with the old paths before they change, then sent again
            // with the new ones; a disabled breakpoint only gets the new list.
            if (breakpoint.IsEnabled)
                RemoveFromDevice(breakpoint);
            breakpoint.InstancePaths = instancePaths;
            if (breakpoint.IsEnabled)
                SendToDevice(breakpoint);
            BreakpointChanged?.Invoke(this, new BPEventArgs(breakpoint));
        }

        #endregion

        #region Device

        private void Subscribe()
        {
            if (_bSubscribed)
                return;
            _bSubscribed = true;
            APEnvironment.OnlineMgr.AfterApplicationLogin += OnAfterApplicationLogin;
        }

        /// <summary>The enabled breakpoints of an application go to the device when it logs in.</summary>
        private void OnAfterApplicationLogin(object sender, OnlineEventArgs e)
        {
            // GetBreakpoints returns a snapshot, so the lock is not held while the loop talks to
            // the device.
            foreach (BP breakpoint in GetBreakpoints(e.GuidApplication).Cast<BP>().Where(b => b.IsEnabled))
                SendToDevice(breakpoint);
        }

        private static IOnlineApplication LoggedInApplication(Guid applicationGuid)
        {
            IOnlineApplication app = APEnvironment.OnlineMgr.GetApplication(applicationGuid);
            // An application that exists but is not logged in counts as none, so callers treat
            // both cases alike.
            return app != null && app.IsLoggedIn ? app : null;
        }

        /// <summary>The compiled POU and breakpoint position of a statement breakpoint; false if it has none.</summary>
        private static bool FindCompiled(BP breakpoint, out ICompiledPOU compiledPOU, out IBreakpoint compiled)
        {
            compiled = null;
            // The compiled POU is looked up by CompiledPOUGuid when it is set, otherwise by the
            // object GUID. A missing compile context, POU or breakpoint list leaves compiled null
            // and returns false.
            compiledPOU = LMHelper.GetCompileContext(breakpoint.ApplicationGuid)?.GetCompiledPOU(
                breakpoint.CompiledPOUGuid != Guid.Empty ? breakpoint.CompiledPOUGuid : breakpoint.ObjectGuid);
            compiled = compiledPOU?.BreakpointList?.FindBySourcePosition(new MySourcePosition(breakpoint.ProjectHandle, breakpoint.ObjectGuid, breakpoint.Position));
            return compiled != null;
        }

        /// <summary>Sets the breakpoint on the device when its application is logged in.</summary>
        private static void SendToDevice(BP breakpoint)
        {
            IOnlineApplication app = LoggedInApplication(breakpoint.ApplicationGuid);
            if (app == null)
                return;
            // A data breakpoint needs no compiled code: it is set by variable name and size, with
            // its tasks, hit count and condition.
            if (breakpoint.IsDataBreakpoint())
            {
                ((IOnlineApplication18)app).SetDataBreakpoint(breakpoint.Data, breakpoint.DataSize, breakpoint.Tasks, breakpoint.HitCountCondition,
                    breakpoint.HitCount, false, breakpoint.Condition, string.Empty, string.Empty);
                return;
            }
            // A statement breakpoint without a compiled breakpoint position cannot be set, and the
            // caller gets an OnlineManagerException.
            if (!FindCompiled(breakpoint, out ICompiledPOU compiledPOU, out IBreakpoint compiled))
                throw new OnlineManagerException(Strings.NoBreakpointAtCursor);
            IDebuggableOnlineApplication2 debuggable = (IDebuggableOnlineApplication2)app;
            // One device breakpoint is set per instance path; with no paths, one breakpoint with
            // an empty path is set. Paths ["A","B"] give two SetBreakpoint calls.
            foreach (string stInstancePath in breakpoint.InstancePaths.Length > 0 ? breakpoint.InstancePaths : new[] { string.Empty })
                debuggable.SetBreakpoint(compiledPOU, compiled, stInstancePath, breakpoint.Tasks, breakpoint.HitCountCondition, breakpoint.HitCount, breakpoint.Condition);
        }

        private static void RemoveFromDevice(BP breakpoint)
        {
            IOnlineApplication app = LoggedInApplication(breakpoint.ApplicationGuid);
            if (app == null)
                return;
            IDebuggableOnlineApplication2 debuggable = (IDebuggableOnlineApplication2)app;
            // A data breakpoint is cleared by the absolute address (area and offset) looked up
            // again from its variable name, and nothing is cleared without such an address. A
            // statement breakpoint is cleared with one call for all its instances.
            if (breakpoint.IsDataBreakpoint())
            {
                IAbsoluteAddressInfo address = APEnvironment.LanguageModelMgr.GetVarReference(breakpoint.ApplicationGuid, breakpoint.Data)?.AddressInfo as IAbsoluteAddressInfo;
                if (address != null)
                    debuggable.ClearDataBreakpoint(address.Area, address.Offset);
            }
            else if (FindCompiled(breakpoint, out ICompiledPOU compiledPOU, out IBreakpoint compiled))
                debuggable.ClearBreakpoint(compiledPOU, compiled);
        }

        #endregion

        #region Stepping

        private static bool IsHalted(Guid applicationGuid)
        {
            IOnlineApplication app = LoggedInApplication(applicationGuid);
            // Halted means logged in and stopped at a breakpoint, which is what the Can methods
            // require.
            return app != null && app.ApplicationState == ApplicationState.BreakpointReached;
        }

        public bool CanStepInto(Guid applicationGuid) => IsHalted(applicationGuid);

        public bool CanStepOver(Guid applicationGuid) => IsHalted(applicationGuid);

        public bool CanStepOut(Guid applicationGuid) => IsHalted(applicationGuid);

        /// <summary>
        /// The step methods do not check IsHalted themselves; SteppedApplication only requires a
        /// login.
        /// </summary>
        public void StepInto(Guid applicationGuid) => SteppedApplication(applicationGuid).StepInto();

        public void StepOver(Guid applicationGuid) => SteppedApplication(applicationGuid).StepOver();

        public void StepOut(Guid applicationGuid) => SteppedApplication(applicationGuid).StepOut();

        /// <summary>The application to step; throws when it is not logged in.</summary>
        private static IDebuggableOnlineApplication2 SteppedApplication(Guid applicationGuid)
            => (IDebuggableOnlineApplication2)LoggedInApplication(applicationGuid) ?? throw new ApplicationNotLoggedInException(Strings.NoApplicationLoggedIn);

        /// <summary>
        /// Run to cursor needs a login but not a halt.
        /// </summary>
        public bool CanRunToCursor(Guid applicationGuid) => LoggedInApplication(applicationGuid) != null;

        /// <summary>Runs on until the statement at the cursor of the front editor (a temporary breakpoint).</summary>
        public void RunToCursor(Guid applicationGuid)
        {
            IOnlineApplication app = LoggedInApplication(applicationGuid);
            IBreakpoint compiled = GetBreakpointByCurrentEditorPosition(out ICompiledPOU compiledPOU, out IBP _);
            // A missing login and no breakpoint position at the cursor both give the same
            // OnlineManagerException.
            if (app == null || compiled == null)
                throw new OnlineManagerException(Strings.NoBreakpointAtCursor);
            // The instance comes from the front editor's online state; without one the empty path
            // is used, as SendToDevice does for a breakpoint without instances.
            string stInstancePath = (APEnvironment.Engine.Frame.EditorViewInFront as IHasOnlineMode)?.OnlineState.InstancePath ?? string.Empty;
            ((IDebuggableOnlineApplication2)app).SetTemporaryBreakpoint(compiledPOU, compiled, stInstancePath, null);
            // The application is started right after, so it runs until it reaches the temporary
            // breakpoint.
            app.Start();
        }

        /// <summary>The breakpoint position at the cursor of the front editor, with its POU and the breakpoint set there (or a new, not set one at that position).</summary>
        public IBreakpoint GetBreakpointByCurrentEditorPosition(out ICompiledPOU compiledPOU, out IBP bp)
        {
            // Both outs start null so that every early return leaves them defined.
            compiledPOU = null;
            bp = null;
            IEditorView view = APEnvironment.Engine.Frame?.EditorViewInFront;
            // Only an editor in online mode with an application gives a position; any other editor
            // gives null.
            if (!(view is IHasOnlineMode online) || online.OnlineState.OnlineApplication == Guid.Empty)
                return null;
            // The start of the selection is taken as the cursor position, and the length is
            // ignored.
            view.GetSelection(out long nPosition, out int _);
            // An editor implementing IHasModifiableBreakpoints may move the position to one where
            // a breakpoint can be set.
            if (view is IHasModifiableBreakpoints modifiable)
                nPosition = modifiable.ModifyPositionForBreakpoint(nPosition);
            compiledPOU = LMHelper.FindCompiledPOU(LMHelper.GetCompileContext(online.OnlineState.OnlineApplication), view);
            IBreakpoint compiled = compiledPOU?.BreakpointList?.FindBySourcePosition(new MySourcePosition(view.Editor.ProjectHandle, view.Editor.ObjectGuid, nPosition));
            // bp is the registered breakpoint at the same combined position, or a new BP that is
            // not in the list until passed to SetBreakpoint. With no compiled position, bp stays
            // null.
            if (compiled != null)
                bp = GetBreakpoints(online.OnlineState.OnlineApplication, view.Editor.ProjectHandle, view.Editor.ObjectGuid)
                    .FirstOrDefault(b => b.Position == compiled.Position.PositionCombination)
                    ?? new BP(online.OnlineState.OnlineApplication, view.Editor.ProjectHandle, view.Editor.ObjectGuid, compiled.Position.PositionCombination, 0);
            return compiled;
        }

        /// <summary>The statement the application halts at: object and position; false when it does not halt.</summary>
        public bool GetCurrentStatement(Guid applicationGuid, out int nProjectHandle, out Guid objectGuid, out long nPosition,
            out int nGeneratingProject, out string stResourcePath, out string stFileName, out int nLineInFile)
        {
            // These -1 and null values are what a caller gets on false; the resource path, file
            // name and line keep them even on true.
            nProjectHandle = nGeneratingProject = nLineInFile = -1;
            objectGuid = Guid.Empty;
            nPosition = -1;
            stResourcePath = stFileName = null;
            IDataLocation position = LoggedInApplication(applicationGuid)?.CurrentPosition;
            // The device's current code position (area, offset) is mapped back to a breakpoint of
            // the compiled code, with the offset cast to uint.
            IBreakpoint compiled = position == null ? null
                : LMHelper.GetCompileContext(applicationGuid)?.GetBreakpointByCodePosition(position.Area, (uint)position.Offset, out ICompiledPOU _);
            if (compiled == null)
                return false;
            // The generating project is reported as the same project handle.
            nProjectHandle = nGeneratingProject = compiled.Position.ProjectHandle;
            objectGuid = compiled.Position.ObjectGuid;
            nPosition = compiled.Position.PositionCombination;
            return true;
        }

        /// <summary>The stand-in compiler generates no implicit return statement.</summary>
        public bool GetImplicitReturnPosition(int nProjectHandle, Guid objectGuid, out long nPosition, out int nLength)
        {
            // Always false with position -1 and length 0, so no implicit return position is ever
            // offered.
            nPosition = -1;
            nLength = 0;
            return false;
        }

        /// <summary>No source libraries are loaded for debugging here.</summary>
        public bool HasSourceLibrary(int nProjectHandle) => false;

        /// <summary>CRC-32 over the positions of the application's enabled execution points.</summary>
        public uint GetExecutionpointsCRC(Guid applicationGuid)
        {
            // Only enabled breakpoints flagged as Watchpoint count. Each one gives
            // "objectGuid:position", and these are joined by ';' in list order, so the same set in
            // another order gives another sum. With none, the string is empty.
            string stPoints = string.Join(";", GetBreakpoints(applicationGuid).Cast<BP>().Where(b => b.Watchpoint && b.IsEnabled)
                .Select(b => b.ObjectGuid + ":" + b.Position));
            byte[] bytes = Encoding.UTF8.GetBytes(stPoints);
            return new CRCSum().CRC32Finish(bytes, bytes.Length);
        }

        /// <summary>The call stack entry last activated in the call stack view, or null.</summary>
        public IDataLocationInformation GetCurrentCallstackEntry(Guid applicationGuid)
        {
            // An application with no entry yet gives null.
            lock (_currentCallstackEntries)
                return _currentCallstackEntries.TryGetValue(applicationGuid, out IDataLocationInformation entry) ? entry : null;
        }

        internal void SetCurrentCallstackEntry(Guid applicationGuid, IDataLocationInformation entry)
        {
            // The indexer overwrites an earlier entry, so only the last one per application is
            // kept.
            lock (_currentCallstackEntries)
                _currentCallstackEntries[applicationGuid] = entry;
        }

        #endregion
    }
}
