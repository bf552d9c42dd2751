using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.CFCObject
{
    /// <summary>
    /// Extension of <see cref="ICFCElement"/>.
    /// </summary>
    /// <remarks>For the general extension interface, see also <see cref="ICFCElement"/>.</remarks>
    [ReleasedInterface]
    public interface ICFCElement4 : ICFCElement3
    {
        /// <summary>
        /// Returns whether the compiler knows MC_CFC_ParameterInit and uses it to call the FBs parameters.
        /// </summary>
        /// <remarks>Don't forget to set <see cref="PreparedParameters"/> if the code generation uses the parameter initialization.</remarks>
        bool UsesParameterInitialization { get; }

        /// <summary>
        /// Returns the MC_CFC_ParameterInit variables needed for the code generation
        /// </summary>
        /// <remarks>
        /// Only relevant if <see cref="UsesParameterInitialization"/> is set to true too.
        /// While converting a project from a old version to the current ELREVIA, the function block parameters are written
        /// in an additional list. The references of these variables are similar to the variables with the same name in the <see cref="Parameters"/> list.
        /// 
        /// The PreparedParameters are typed as "VAR_INST". Anyway the referenced variable is typed
        /// as "VAR_IN_OUT" which leads to a global dependency of the usage of the parameter initialization.
        /// The code generation needs to check the global "ExistsParamInit" property and uses the referenced variable
        /// directly instead of the "PreparedParameter" if parameter initialization shouldn't be used.
        /// </remarks>
        ICFCItemList PreparedParameters { get; set; }
    }
}
