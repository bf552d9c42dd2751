using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Opaque instance data object.
    /// </summary>
    /// <remarks>
    /// Instance data stores additional user-defined data for a <see cref="IModuleInstance"/>.
    /// </remarks>
    [ReleasedInterface]
    public interface IInstanceData
    {
        /// <summary>
        /// Diffs the instance data object against the module under which it is stored.
        /// </summary>
        /// <remarks>
        /// When you load a project for composer that contains instance data
        /// you can use this function to check if the module has changed and retrieve
        /// an action which brings the instance data up to date if possible.
        /// </remarks>
        /// <param name="ci">the compile info</param>
        /// <param name="md">Module</param>
        /// <returns>a module instance data diff action</returns>
        IInstanceDataDiff Diff(ICompileInfo ci, IModule md);
    }

    /// <summary>
    /// Synchronizes a <see cref="IInstanceData"/> object with the module under which it is stored.
    /// </summary>
    /// <remarks>
    /// When you load a project for composer that contains instance data
    /// you can use this object to check if the module has changed and retrieve
    /// an action which brings the instance data up to date if possible.
    /// </remarks>
    [ReleasedInterface]
    public interface IInstanceDataDiff {
        /// <summary>
        /// Check if the instance data needs change.
        /// </summary>
        /// <returns>true if it needs change, false otherwise</returns>
        /// <seealso cref="IInstanceDataDiff.Apply"/>
        
        bool NeedsChange { get; }
        /// <summary>
        /// Gets a warning that will occur if <see cref="IInstanceDataDiff.Apply(IModuleInstance)"/> is called.
        /// </summary>
        /// <returns>
        /// Data loss warning if any, null otherwise.
        /// </returns>
        string GetDataLossWarning();
        /// <summary>
        /// Applies the diff.
        /// </summary>
        /// <param name="mi">target <see cref="IModuleInstance"/></param>
        /// <returns>undo action</returns>
        /// <seealso cref="IInstanceDataDiff.NeedsChange"/>
        /// <seealso cref="IInstanceDataDiff.GetDataLossWarning"/>
        IUndoableAction Apply(IModuleInstance mi);
    }

    /// <summary>
    /// Instance data that are converted into declarations and inserted into a device.
    /// </summary>
    
    [ReleasedInterface]
    public interface IInstanceDataToDeclProvider : IInstanceData
    {
        /// <summary>
        /// Gets a source piece containing function calls that are to be inserted into a device.
        /// </summary>
        /// <returns>Source containing function calls without line break at the end or empty string</returns>
        string GetInsertDeclSpec(string stIndent);
    }
}
