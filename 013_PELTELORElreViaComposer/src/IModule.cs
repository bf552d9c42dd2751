using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;


namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Base type for meta-information of language-modules and subcomponents.
    /// </summary>
    [ReleasedInterface]
    public interface IModule
    {
        /// <summary>
        /// Name of the language module.
        /// </summary>
        string ModuleName { get; }

        /// <summary>
        /// Function block declaration of the module.
        /// </summary>
        IDecl FBDeclaration { get; }

        /// <summary>
        /// Returns a declaration object which can be analyzed with the <see cref="IAnalyzer"/>.
        /// </summary>
        /// <seealso cref="IAnalyzer"/>
        IMDecl Declaration { get; }

        /// <summary>
        /// <see cref="EModuleFlags" /> identifying the type of the module.
        /// </summary>
        EModuleFlags Flags { get; }
        /// <summary>
        /// Meta-information for the module containing general descriptions.
        /// </summary>
        IModuleMetaData MetaData { get; }

        /// <summary>
        /// Meta-data for functions that can be inserted into a device with a module.
        /// </summary>
        IModuleToplevelInfo ToplevelInfo { get; }

        /// <summary>
        /// Parameter declarations of the module; IModule2.AddParamDecl adds to them.
        /// </summary>
        ICollection<IModuleParamDecl> Params { get; }

        /// <summary>
        /// Slot declarations of the module; IModule2.AddSlotDecl adds to them.
        /// </summary>
        ICollection<IModuleSlotDecl> Slots { get; }

        /// <summary>
        /// Gets I/O declarations of the module.
        /// </summary>
        ICollection<IModuleIoDecl> Ios { get; }
        
        /// <summary>
        /// Variable arrays declared by the module.
        /// </summary>
        ICollection<IModuleVarArray> VarArrays { get; }
        
        /// <summary>
        /// Instance reference declarations, each with its optional or mandatory kind and connection
        /// counts.
        /// </summary>
        ICollection<IModuleInstRefDecl> InstanceRefs { get; }
        /// <summary>
        /// Proxy declarations of the module.
        /// </summary>
        ICollection<IModuleProxyDecl> ProxyDecls { get; }

        /// <summary>
        /// Returns the extension declaration with the given declaration id.
        /// </summary>
        IExtensionDecl GetExtensionDecl(string stDeclId);
    }

    /// <summary>
    /// Interface which allows to alter the decription of a module after delivery.
    /// </summary>
    /// <remarks>The caller is responsible that no expired module description 
    /// of the same language module is returned by <see cref="IModuleRepository.GetModule"/>.</remarks>
    [ReleasedInterface]
    public interface IModule2 : IModule
    {
        /// <summary>For compatibility with wrong implementations, subsequently
        /// following methods will not make the module expired.</summary>
        /// <remarks>Updating the FB declaration / declaration is permitted until the described
        /// entity is compiled.
        /// The module does implicitly support this interface.
        /// </remarks>
        void UpdateFBDeclaration(IDecl decl);
        /// <summary>Fore compatibility with wrong implementations.
        /// See <see cref="IModule2.UpdateFBDeclaration"/>.</summary>
        void UpdateToplevelInfo(IModuleToplevelInfo decl);
        /// <summary>
        /// Adds a slot declaration; like the other update methods, this does not make the module
        /// expired.
        /// </summary>
        void AddSlotDecl(IModuleSlotDecl decl);
        /// <summary>
        /// Adds a parameter declaration without making the module expired.
        /// </summary>
        void AddParamDecl(IModuleParamDecl decl);
        /// <summary>
        /// Adds an I/O declaration without making the module expired.
        /// </summary>
        void AddIoDecl(IModuleIoDecl decl);
    }
}
