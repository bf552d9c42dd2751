using System;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.LanguageModel;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Helper for checking if the correct project is installed to the repository or to create a repository instance.
    /// </summary>
    [ReleasedInterface]
    public interface IModuleHelpers
    {
        /// <summary>
        /// Create a new source repository.
        /// </summary>
        /// <returns>The new repository.</returns>
        IModuleRepository GetModuleRepository();

        /// <summary>
        /// Show Dialog to choose IO Connection.
        /// </summary>
        /// <returns>DialogResult.</returns>
        DialogResult ShowIODialog(IModuleInstanceObject mio, IModuleIoDecl ioDecl, int nProj, out IIoConnection selectedConnection);

        /// <summary>
        /// Change the IO Mapping.
        /// </summary>
        void ChangeIOMapping(IIoConnection con, IModuleIoDecl decl, IModuleInstanceObject mio, int nProj);

        /// <summary>
        /// Add a new child at the index <em>nIndex</em> to the slot <em>mso</em>.
        /// </summary>
        /// <param name="stInstanceName">name of the new instance</param>
        /// <param name="md">Module of type <see cref="EModuleFlags.Module"/>.</param>
        /// <param name="nIndex">Index of the slot, zero based, ignored if the slot has no children</param>
        /// <param name="mso">Slot where the module instance saved in this method is to be added</param>
        /// <returns>the Guid of the instance.</returns>
        Guid AddSubModuleAtIndex(string stInstanceName, IModule md, int nIndex, IModuleSlotObject mso, IMetaObjectStub mos);

        /// <summary>
        /// Checks if a module instance can be added to a specific slot.
        /// </summary>
        /// <param name="mio">Module instance object to be added. Must not be null.</param>
        /// <param name="bLocalApp">From <see cref="IModuleSlotObject.Ownership"/> not <c>null</c>
        /// this parameter is not used and can be <c>false</c>, otherwise <c>true</c> when <paramref name="mso"/>
        /// is a child of an <see cref="IModuleInstanceObject"/> that resides in the same application as <paramref name="mio"/>.</param>
        /// <param name="mso">Slot object which is to recive the child or reference.</param>
        System.Boolean IsCompatibleModuleInstance(Boolean bLocalApp, IModuleSlotObject mso, IModuleInstanceObject mio);
        /// <summary>
        /// Add a referenced module to a <em>Ref</em>-slot and check compatibility.
        /// </summary>
        /// <param name="mioRef">Instance reference</param>
        /// <param name="nIndex">Index of the slot, zero based, ignored if the slot has no children</param>
        /// <param name="mso">Slot where the module instance saved in this method is to be added</param>
        /// <returns>the Guid of the reference.</returns>
        Guid AddReferenceToModule(IModuleInstanceObject mioRef, int nIndex, IModuleSlotObject mso, IMetaObjectStub mos);
    }

    /// <summary>
    /// Helper for checking if the correct project is installed to the repository or to create a repository instance.
    /// </summary>
    [ReleasedInterface]
    public interface IModuleHelpers2 : IModuleHelpers
    {
        /// <summary>
        /// Add a new toplevel module (i.e. without a parent) to the device.
        /// </summary>
        /// <param name="stInstanceName">name of the new instance</param>
        /// <param name="md">Module to be instantiated.</param>
        Guid AddToplevelModule(string stInstanceName, IModule md);

        /// <summary>
        /// Get the instance path for a module instance child, parameter, io or reference
        /// </summary>
	    string GetInstancePath(IModuleInstance mi);

        /// <summary>
        /// Get the relative instance path for a module instance parameter, io or reference
        /// </summary>
        string GetRelativePath(IModuleInstance miCur, IModuleInstance miTarget);
    }

    /// <summary>
    /// Helper for checking if the correct project is installed to the repository or to create a repository instance.
    /// </summary>
    [ReleasedInterface]
    public interface IModuleHelpers3 : IModuleHelpers2, IModuleHelpers
    {
        /// <summary>
        /// return the object-id of the home object within the given top level module.
        /// If there is no home return an empty guid
        /// </summary>
        Guid GetToplevelHome(IModuleInstanceObject toplevel);
    }
}
