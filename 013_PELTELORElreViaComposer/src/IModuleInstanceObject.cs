using System;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Object containing a module instance.
    /// </summary>
    [ReleasedInterface]
    public interface IModuleInstanceObject : IObject, IModuleConnection, IModuleInstance, IHasParentSlot, IOrderedSubObjects
    {
        /// <summary>
        /// Returns the <see cref="Guid"/> of the child with index <paramref name="nIndex"/>. This method accesses the meta (sub) object tree.
        /// </summary>
        /// <param name="nIndex">Index of requested child, -1 for end of list</param>
        /// <returns>Sub object or Guid.Empty if nonexisting.</returns>
        Guid GetChildAt(Int32 nIndex);

        /// <summary>
        /// Returns the complete meta object of the module.
        /// </summary>
        IModule MetaData { get; }

        /// <summary>
        /// Sets the module language path to be parsed at all persistent loads.
        /// </summary>
        void SetModulePath(string stModulePathNew);

        /// <summary>
        /// Removes a module instance parameter value. The parameter will subsequently be
        /// in its not set state.
        /// </summary>
        /// <param name="stParamId">parameter id, must not be null, must be a valid parameter id</param>
        void RemoveParamValue(string stParamId);
        /// <summary>
        /// Sets or modifies a module instance parameter value.
        /// </summary>
        /// <param name="pv">parameter value object</param>
        /// <exception cref="ArgumentException"><paramref name="pv"/> is not valid</exception>
        /// <seealso cref="IParamValue"/>
        void SetParamValue(IParamValue pv);

        /// <summary>
        /// Removes a module instance I/O mapping. The I/O declaration will subsequently not be
        /// in the <see cref="IModuleInstance.IoMapping"/> of the module instance anymore.
        /// </summary>
        /// <param name="stIoId">I/O id, must not be null, must be a valid I/O id</param>
        void RemoveIoMapping(string stIoId);
        /// <summary>
        /// Sets or modifies a module instance I/O mapping.
        /// </summary>
        /// <param name="iom">I/O mapping object</param>
        /// <exception cref="ArgumentException"><paramref name="iom"/> is not valid</exception>
        /// <seealso cref="IIoMapping"/>
        void MapIo(IIoMapping iom);
        /// <summary>
        /// Removes a module instance references. The declaration will subsequently not be
        /// in the <see cref="IModuleInstance.InstReferences"/> of the module instance anymore.
        /// </summary>
        void RemoveReferencedInstances(string stId);
        /// <summary>
        /// Sets or modifies a module instance reference value.
        /// </summary>
        /// <exception cref="ArgumentException"><paramref name="instRef"/> is not valid</exception>
        void SetReferencedInstances(IModuleInstRef instRef);
        /// <summary>
        /// Writable view of the top-level info; CreateToplevelInfo must be called before using it.
        /// </summary>
        IModuleInstanceToplevelInfoW ToplevelInfoW { get; }
        /// <summary>
        /// Removes the top-level info from this instance.
        /// </summary>
        void RemoveToplevelInfo();
        /// <summary>
        /// Creates the top-level info for this instance.
        /// </summary>
        void CreateToplevelInfo();
        /// <summary>
        /// Asserts that the object is opened for modification; call it before any change to the
        /// object.
        /// </summary>
        void AssertIsToModify();
    }
}
