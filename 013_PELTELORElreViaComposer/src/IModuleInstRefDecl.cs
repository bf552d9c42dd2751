using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Information about the type of instance references - optional or mandatory
    /// </summary>
    public enum EInstRefType {
        /// <summary>
        /// Optional connection with max. 1 connection, see
        /// <see cref="IModuleInstRefDecl.InstRefType"/>
        /// </summary>
        Optional,
        /// <summary>
        /// Mandatory connection(s), see <see cref="IModuleInstRefDecl.InstRefType"/>
        /// </summary>
        Mandatory
    };

    /// <summary>
    /// Information about instance references of a language module.
    /// </summary>
    [ReleasedInterface]
    public interface IModuleInstRefDecl
    {
        /// <summary>
        /// declaration unique ID of the reference
        /// </summary>
        String Id { get; }

        /// <summary>
        /// Type of the connection, optional or mandatory
        /// </summary>
        EInstRefType InstRefType { get; }
        /// <summary>
        /// minimum number of connections (ignored today when 
        /// <see cref="IModuleInstRefDecl.InstRefType"/> is
        /// <see cref="EInstRefType.Optional"/>
        /// </summary>
        int MinConnections { get; }

        /// <summary>
        /// maximum number of connections (ignored today when 
        /// <see cref="InstRefType"/> is
        /// <see cref="EInstRefType.Optional"/>
        /// </summary>
        int MaxConnections { get; }

        /// <summary>
        /// user defined type of instance references
        /// </summary>
        IIECUserDefType Type { get; }

        /// <summary>
        /// specify whether the given type (as returned by Type) describes
        /// an interface or not
        /// </summary>
        Boolean IsInterfaceType { get; }

        /// <summary>
        /// additional user description
        /// </summary>
        string Description { get; }
		/// <summary>Variable in the device declaration.</summary>
		string VarPath { get; }
        /// <summary>Variable in the device declaration.</summary>
        string ArraySizeVarPath { get; }
    }

    /// <summary>
    /// Information about instance references of a language module.
    /// </summary>
    [ReleasedInterface]
    public interface IModuleInstRefDecl2 : IModuleInstRefDecl
    {
        ///<summary>Modifier access path for a type (type name not included).
        /// <seealso cref="IModuleIoDecl2.Modifiers"/></summary>
        IList<String> Modifiers { get; }

        /// <summary>
        /// Expression referencing the instance (for code completion)
        /// </summary><remarks>Analoguos to <see cref="IModuleParamDecl2.VarInstancePath"/>.</remarks>
        IInstanceAccess VarInstancePath { get; }
        /// <summary>
        /// Expression that references the variable holding the array size of the references, for
        /// code completion, analogous to VarInstancePath.
        /// </summary>
        IInstanceAccess ArraySizeVarInstancePath { get; }
    }
}
