using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Declaration of a parameter for a language module.
    /// </summary>
    [ReleasedInterface]
    public interface IModuleParamDecl
    {
        /// <summary>
        /// declaration unique ID of the parameter
        /// </summary>
        string Id { get; }
        /// <summary>
        /// Name of the parameter
        /// </summary>
        string Name { get; }
        /// <summary>
        /// additional user description
        /// </summary>
        string Description { get; }
		/// <summary>Variable in the device declaration.</summary>
		string VarPath { get; }
        /// <summary>
        /// IEC Type of this parameter.
        /// </summary>
        string Type { get; }
        /// <summary>
        /// initial value of the language parameter, optional
        /// </summary>
        string InitialValue { get; }
        /// <summary>
        /// <c>true</c> if the initial value has been overridden in the module declaration.
        /// </summary>
        bool DefaultOverridden { get; }
    }

    /// <summary>
    /// Declaration of a parameter for a language module at the composer wave of ElreVia 3.5 SP6
    /// </summary>
    [ReleasedInterface]
    public interface IModuleParamDecl2 : IModuleParamDecl
    {
        /// <summary>
        /// Modifier access path for a type (type name not included).
        /// </summary>
        /// <remarks>For example, for a POINTER TO ARRAY[1..10] type, the variable modifier path would be
        /// <c>{seg:text} 'POINTER, ' {sem:var} 'ARRAY[1..10]'</c> (altough you might want to use string constants).</remarks>
        IList<String> Modifiers { get; }

        /// <summary>
        /// Expression referencing the variable (for code completion)
        /// </summary>
        IInstanceAccess VarInstancePath { get; }
    }

    /// <summary>
    /// Declaration of a parameter for a language module at the composer wave of ElreVia 3.5 SP7
    /// </summary>
    [ReleasedInterface]
    public interface IModuleParamDecl3 : IModuleParamDecl2
    {
        /// <summary>
        ///  Minimum value for the initial value of this parameter in Constant Literal Language
        /// </summary>
        string Min { get; }

        /// <summary>
        ///  Maximum value for the initial value of this parameter in Constant Literal Language
        /// </summary>
        string Max { get; }
    }

    /// <summary>
    /// Declaration of a parameter for a language module at the composer wave of ElreVia 3.5 SP9
    /// </summary>
    [ReleasedInterface]
    public interface IModuleParamDecl4 : IModuleParamDecl3
    {
        /// <summary>
        /// declaration unique ID of the parameter-group, empty when not available
        /// </summary>
        String GroupID { get; }
        /// <summary>
        /// Name of the parameter-group, can be empty even if GroupId is valid (->empty groupname)
        /// </summary>
        String GroupName { get; }
    }

    /// <summary>
    /// Declaration of a parameter for a language module at the composer wave of ElreVia 3.5 SPx
    /// </summary>
    [ReleasedInterface]
    public interface IModuleParamDecl5 : IModuleParamDecl4
    {
        /// <summary>
        /// This Parameter must be set by intention. The build will fail when this parameter is not set.
        /// </summary>
        bool MustBeSet { get; }
    }
}
