using PELTELOR.ElreVia.Core.LanguageModel;
using System;

namespace PELTELOR.ElreVia.Breakpoints {
    /// <summary>
    /// Provides access to a variable at a specific point in time during an online call stack. 
    /// </summary>
    /// <remarks>
    /// The instance path is extended by a call stack index so that a local variable can be uniquely identified. This allows to access local variables of POUs
    /// other than the current one.
    /// </remarks>
    public class DataLocationInformationForCallStackEntry : IDataLocationInformation3, ICallStackEntryInformation {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="baseInformation">Refers to the DataLocationInformation3 of the POU instance inside this call stack's current code section</param>
        /// <param name="callStackEntryIndex">Index of the call stack entry</param>
        public DataLocationInformationForCallStackEntry(IDataLocationInformation3 baseInformation, int callStackEntryIndex) {
            // Every member except CallStackEntryIndex forwards to baseInformation, so it must not
            // be null.
            BaseInformation = baseInformation;
            CallStackEntryIndex = callStackEntryIndex;
        }

        /// <summary>
        /// The DataLocationInformation3 of the POU instance inside this call stack's current code section
        /// </summary>
        public IDataLocationInformation3 BaseInformation { get; }

        #region IDataLocationInformation3 Members
        /// <summary>
        /// The related ICompiledPOU
        /// </summary>
        public ICompiledPOU CompiledPOU
            => BaseInformation.CompiledPOU;

        /// <summary>
        /// The related breakpoint. This may be null !!!
        /// </summary>
        public IBreakpoint Breakpoint
            => BaseInformation.Breakpoint;

        /// <summary>
        /// The source position. This may be null !!!
        /// </summary>
        public ISourcePosition SourcePosition
            => BaseInformation.SourcePosition;

        /// <summary>
        /// The instance path for accessing local variables.
        /// </summary>
        public string InstancePath
            => BaseInformation.InstancePath;

        /// <summary>
        /// The instance path for the call within the editor module implementing a POU
        /// </summary>
        public string EditorInstancePath
            => BaseInformation.EditorInstancePath;

        /// <summary>
        /// The referenced variable
        /// </summary>
        public IVarRef VarRef
            => BaseInformation.VarRef;

        /// <summary>
        /// The index of the call stack entry
        /// </summary>
        public int CallStackEntryIndex { get; }

        /// <summary>
        /// The guid of the online application
        /// </summary>
        public Guid ApplicationGuid
            => BaseInformation.ApplicationGuid;

        /// <summary>
        /// True if the instance path is available immediatly, false means it's going to be calculated .
        /// </summary>
        public bool InstancePathAvailableImmediate
            => ((IDataLocationInformation2)BaseInformation).InstancePathAvailableImmediate;
        #endregion
    }
}
