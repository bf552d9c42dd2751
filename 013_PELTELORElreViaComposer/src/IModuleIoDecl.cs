using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// I/O direction = Input or Output of the ModuleIoDecl.
    /// </summary>
    public enum EModuleIo {
        /// <summary>Input.</summary>
        Input,
        /// <summary>Output.</summary>
        Output
    };

    /// <summary>
    /// Declaration of an input or output for a language module.
    /// </summary>
    [ReleasedInterface]
    public interface IModuleIoDecl
    {
        /// <summary>
        /// declaration unique ID of the parameter
        /// </summary>
        String Id { get; }
        /// <summary>
        /// Language neutral display name of the input or output.
        /// </summary>
        String DisplayName { get; }
        /// <summary>
        /// additional user description
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Specifies whether this input or output is an input or a output
        /// </summary>
        EModuleIo Dir { get; }
        /// <summary>
        /// IEC Type of this input or output.
        /// </summary>
        string Type { get; }
		/// <summary>Variable in the device declaration.</summary>
		string VarPath { get; }
    }

    /// <summary>
    /// Declaration of an input or output for a language module. Compliant with 3.5 SP6.
    /// </summary>
    [ReleasedInterface]
    public interface IModuleIoDecl2 : IModuleIoDecl
    {
        /// <summary>
        /// Modifier access path for a type (type name not included).
        /// </summary>
        /// <remarks>For example, for a POINTER TO ARRAY[1..10] type, the variable modifier path would be
        /// <c>{seg:text} 'POINTER, ' {sem:var} 'ARRAY[1..10]'</c> (altough you might want to use string constants).</remarks>
        IList<String> Modifiers { get; }

        /// <summary>
        /// Expression referencing the variable (for code completion)
        /// </summary><remarks>Analoguos to <see cref="IModuleParamDecl2.VarInstancePath"/>.</remarks>
        IInstanceAccess VarInstancePath { get; }

        /// <summary>
        /// I/O cycle for the I/O mapping.
        /// </summary>
        IModuleTaskRef IoTask { get; }
    }
}
