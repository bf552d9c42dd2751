using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Device;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR;
using PELTELOR.ElreVia;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Device parameter.
    /// </summary>    
    [ReleasedInterface]
    public interface IGenDevParameter
    {
        /// <summary>
        /// Parameter ID.
        /// </summary>
        long ParameterID { get; }
        /// <summary>
        /// Connector ID.
        /// </summary>
        int? ConnectorID { get; }
        /// <summary>
        /// Element path.
        /// </summary>
        string ElemPath { get; }
    }
    
    /// <summary>
    /// Element parameter.
    /// <para>The element path is not visible to the user.</para>
    /// </summary>
    /// <remarks>
    /// An element parameter is for identifying a subordinate element of a device that is created from
    /// the device description (e.g. an element of an array). 
    /// This kind of parameter is not visible to the user. Element parameters are only permitted as child parameters.
    /// Element parameters are identified by element names. To identify a device's array element,
    /// a value for <see cref="IGenDevParameter.ConnectorID"/> has to be defined, too. If the element path ends with 
    /// "*", all individual devices will be created when the binding parameter is not set or a non-defined element-path is set.
    /// </remarks>
    [ReleasedInterface]
    public interface IGenDevParameterDecl : IGenDevParameter
    {
        /// <summary>Parameter name.</summary>
        string ID { get; }
    }

    /// <summary>
    /// Special functions for identifying the instance where this parameter is from.
    /// </summary>
    /// <remarks>
    /// This interface can be implemented by parameter declarations whose values
    /// (specified in <see cref="IGenDevSetParameterDecl2"/>) are special values evaluated
    /// at runtime possibly depending on the application in which the device is contained.
    /// </remarks>
    [ReleasedInterface]
    public interface IGenDevParameterDecl2 : IGenDevParameterDecl, IGenDevParameter
    {
        /// <summary>
        /// Obsolete.
        /// </summary>
        /// <remarks>
        /// From ElreVia 3.2 onwards use <see cref="IGenDevSetParameterDecl2.EvaluateInstanceValue"/>
        /// instead of this workaround using parameters.
        /// </remarks>
        int? ChildIndex { get; }
    }

    /// <summary>
    /// Parameter setting with value.
    /// </summary>
    /// <remarks>
    /// A parameter setting with value defines a command to be performed on a device
    /// during download.
    /// </remarks>
    [ReleasedInterface]
    public interface IGenDevSetParameterDecl : IGenDevParameterDecl, IGenDevParameter
    {
        /// <summary>
        /// value in Constant Expression Language.
        /// </summary>
        string Value { get; }
    }

    /// <summary>
    /// Parameter setting with value evaluation function.
    /// </summary>    
    [ReleasedInterface]
    public interface IGenDevSetParameterDecl2 : IGenDevSetParameterDecl
    {
        /// <summary>
        /// Evaluates the value of this parameter.
        /// </summary>
        /// <param name="args">Generator args</param>
        /// <param name="logger">Logger</param>
        /// <param name="mio">Module instance to which this parameter will belong</param>
        /// <returns>the value in Constant Expression Language</returns>
        string EvaluateInstanceValue(IGeneratorArgs args, ILogger logger, IModuleInstanceObject mio);
    }
    /// <summary>
    /// Explicity define the download behavior of the paramater.
    /// </summary>
    [ReleasedInterface]
    public interface IGenDevSetParameterDecl3 :  IGenDevSetParameterDecl2
    {
        /// <summary>
        /// Explicitely specifies whether the device parameter corresponding to this parameter declaration will be downloaded or not.
        /// </summary>
        /// <remarks>
        /// This parameter is optional and specifies an explicit setting on whether the parameter will be downloaded or not. Default for setparamters is true, default for parametrs is false.
        /// If null the default logic uses the BDFlags and MustBeSet attribute to place/not place this parameter into the downloaded parameter list.
        /// </remarks>
        bool? DownloadParameter { get; }
    }
    /// <summary>
    /// Wildcard definitions.
    /// </summary>    
    [ReleasedInterface]
    public interface IGenDevWildcardDecl : IGenDevDeviceDecl
    {
        /// <summary>Wildcard type string.</summary>
        string WildcardType { get; }
        /// <summary>Description that is used in the user dialogs.</summary>
        string Description { get; }
    }

    /// <summary>
    /// Fleibility module identification definition.
    /// </summary>    
    [ReleasedInterface]
    public interface IGenDevModuleFlexibleIdentificationIDDecl : IGenDevDeviceModuleIDDecl
    {
        /// <summary>Gets the maximum number of devices.</summary>
        int MaxDevices { get; }
    }

    /// <summary>
    /// Protection against changing generated objects.
    /// </summary>
    /// <remarks>
    ///  Code generators may change existing objects, like copying a visualization into an
    ///  application. Such objects should be protected with an <see cref="IGeneratedObjectProtection"/>
    ///  attribute to prevent changes of these objects.
    /// </remarks>
    [ReleasedInterface]
    public interface IGeneratedObjectProtection
    {
        /// <summary>
        /// Controls whether protection is active.
        /// </summary>
        /// <remarks>
        /// Set this when entering and leaving generator code, so editing during
        /// generation is still possible.
        /// </remarks>
        bool IsGenerating { get; set; }
    }

    /// <summary>
    /// Code Generator.
    /// </summary>
    /// <remarks>
    /// Code Generators are provided from #Modules (<see cref="IModuleHelpers2.AddToplevelModule"/>),
    /// but are contained in final projects.
    /// </remarks>
    [ReleasedInterface]
    public interface IGenerator
    {
        /// <summary>
        /// Checks if all required elements in the project are available for generation.
        /// </summary>
        /// <param name="args">Generator args</param>
        /// <param name="toplevel">Collection of top level <see cref="IModuleInstance">instances</see>
        /// for which the generator should process data.</param>
        /// <param name="storedData">The data that has been stored from the last code generation. Can be <c>null</c>.</param>
        /// <returns><c>true</c> if checks succeeded, <c>false</c> otherwise</returns>
        bool Check(IGeneratorArgs args, IEnumerable<IModuleInstance> toplevel, IGenericObject storedData);
        /// <summary>
        /// Executes code generation and provides data that is stored in the generated project.
        /// </summary>
        /// <param name="args">Generator args</param>
        /// <param name="toplevel">Collection of top level <see cref="IModuleInstance">instances</see>
        /// for which the generator should process data.</param>
        /// <param name="storedData">IN: The data that has been stored from the last code generation. Can be <c>null</c>.
        /// OUT: The data to be stored in the generated project that is given to the generator factory
        /// when a new instance is created.</param>
        /// <param name="cleanup">An action that should be executed at clean-build time.</param>
        /// <returns>true if processing was successful (or no errors should be shown), false otherwise.</returns>
        bool Do(IGeneratorArgs args, IEnumerable<IModuleInstance> toplevel, ref IGenericObject storedData, out ICleanupAction cleanup);
    }

    /// <summary>
    /// Extension of <see cref="IGenerator"/> with <see cref="IComAddressEvaluator"/>.
    /// </summary>

    [ReleasedInterface]
    public interface IGenerator2 : IGenerator
    {
        /// <summary>
        /// Executes code generation with a <see cref="IComAddressEvaluator"/> and provides data that are stored in the generated project.
        /// </summary>
        /// <param name="args">Generator args</param>
        /// <param name="toplevel">Collection of top level <see cref="IModuleInstance">instances</see>
        /// for which the generator should process data.</param>
        /// <param name="comEvaluator">COM address evaluator used to resolve connector IDs to the corresponding COM addresses</param>
        /// <param name="storedData">IN: The data that has been stored from the last code generation. Can be <c>null</c>.
        /// OUT: The data to be stored in the generated project that is given to the generator factory
        /// when a new instance is created.</param>
        /// <param name="cleanup">An action that should be executed at clean-build time.</param>
        /// <returns>true if processing was successful (or no errors should be shown), false otherwise.</returns>
        bool Do(IGeneratorArgs args, IEnumerable<IModuleInstance> toplevel, IComAddressEvaluator comEvaluator, ref IGenericObject storedData, out ICleanupAction cleanup);
    }

    /// <summary>
    /// Arguments for <see cref="IGenerator.Do"/>.
    /// </summary>
    [ReleasedInterface]
    public interface IGeneratorArgs
    {
        /// <summary>
        /// Handle of the project that is to be generated.
        /// </summary>
        int ProjectHandle { get; }
        /// <summary>
        /// Compileinfo of the project that is to be generated.
        /// </summary>
        ICompileInfo CompileInfo { get; }
        /// <summary>
        /// Module repository that can be used by the generator.
        /// </summary>
        IModuleRepository Repository { get; }
        /// <summary>
        /// Logger that must be used to output errors/warnings.
        /// </summary>
        ILogger Logger { get; }
        /// <summary>
        /// Callback for progress reporting.
        /// </summary>
        IProgressCallback ProgressCB { get; }
        /// <summary>
        /// Undo manager (if undo functionality required).
        /// </summary>
        IUndoManager UndoManager { get; }
        /// <summary>
        /// Generator settings provided by the generator factory.
        /// </summary>
        IGeneratorSettings Settings { get; }
    }
    
    /// <summary>
    /// Generator configuration.
    /// </summary>
    [ReleasedInterface]
    public interface IGeneratorConfiguration
    {
        /// <summary>
        /// Collection of generator instances.
        /// </summary>
        IList<IGeneratorInstance> Generators { get; }
        /// <summary>
        /// Wildcard configuration.
        /// </summary>
        IWildcardConfiguration WildcardConfiguration { get; }
    }
    
    /// <summary>
    /// Code Generator factory.
    /// </summary>
    /// <remarks>
    /// <para>
    /// If the factory succeeds with the creation of settings (<see cref="CreateDefaultSettings"/>)
    /// and the settings editor (<see cref="CreateSettingsEditor"/>), a new generator instance is
    /// automatically added to the project's generator configuration.
    /// </para>
    /// </remarks>
    [ReleasedInterface]
    public interface IGeneratorFactory
    {
        /// <summary>
        /// Creates a generator instance.
        /// </summary>
        IGenerator Create();
        /// <summary>
        /// Creates default generator settings.
        /// </summary>
        IGeneratorSettings CreateDefaultSettings();
        /// <summary>
        /// Creates a settings editor.
        /// </summary>
        /// <returns><c>null</c> when no settings editor available</returns>
        IGeneratorSettingsEditor CreateSettingsEditor();
        /// <summary>
        /// Display name of the generator factory.
        /// </summary>
        string DisplayName { get; }
        /// <summary>
        /// Description of the generator factory, to be displayed in choose dialogs.
        /// </summary>
        string DisplayDescription { get; }
        /// <summary>
        /// GUID of the generator.
        /// </summary>
        Guid Guid { get; }
        /// <summary>
        /// Generators that must run before this generator.
        /// </summary>
        Guid[] DependsOn { get; }
    }

    /// <summary>
    /// Generator factory.
    /// </summary>    
    [ReleasedInterface]
    public interface IGeneratorFactory2 : IGeneratorFactory
    {
        /// <summary>
        /// Generators that must run after this generator.
        /// </summary>
        Guid[] Before { get; }
    }

    /// <summary>
    /// Generator factory.
    /// </summary>    
    [ReleasedInterface]
    public interface IGeneratorFactory3 : IGeneratorFactory2
    {
        /// <summary>
        /// Generators used by this generator (will be added automatically when the generator is created).
        /// </summary>
        /// <remarks>
        /// At least some generator must return a collection containing the guid when this generator is linked by #GenLink.
        /// </remarks>
        ICollection<Guid> NeededGenerators { get; }
    }
    
    /// <summary>
    /// Helper methods for generator implementations.
    /// </summary>    
    [ReleasedInterface]
    public interface IGeneratorHelpers
    {
        /// <summary>
        /// Returns the instance path of a module instance.
        /// </summary>
        /// <remarks>
        /// Does not include a complete declaration name (i.e. an instance specific prefix like the
        /// device name is not prepended) as this is not available in all cases.
        /// </remarks>
        /// <param name="mrep">Module repository</param>
        /// <param name="mi">Module instance</param>
        /// <param name="bPrefixWithGVLName">gives a hint as to where the FB instance is happening. True if possibly not possible e.g. for interface-typed variable, function parameter</param>
        /// <returns>Instance path or <c>null</c> if no declaration is available</returns>
        string GetInstFBPath(IModuleRepository mrep, IModuleInstance mi, bool bPrefixWithGVLName);
        /// <summary>
        /// Returns the GVL name containing the module instance
        /// </summary>
        string GetGVLName(IModule md, IModuleInstance tl);
        /// <summary>
        /// Returns the qualified path of a module.
        /// </summary>
        /// <param name="nProj">Project handle where the generator is executed</param>
        /// <param name="md">Module.</param>
        /// <returns>Module path.</returns>
        string GetQualifiedModulePath(int nProj, IModule md);
        /// <summary>
        /// Returns the qualified name of a FB declaration.
        /// </summary>
        /// <param name="nProj">Project handle where the generator is executed</param>
        /// <param name="dcl">FB declaration object.</param>
        /// <returns>Qualified object name.</returns>
        string GetQualifiedFBName(int nProj, IDecl dcl);
        /// <summary>
        /// Finds the application with a specific object path.
        /// </summary>
        /// <returns>Application guid if found, empty guid otherwise.</returns>
        Guid FindAppByPath(int nProj, string stAppPath);
    }

    /// <summary>
    /// Helper methods for generator implementations.
    /// </summary>    
    [ReleasedInterface]
    public interface IGeneratorHelpers2 : IGeneratorHelpers
    {
        /// <summary>
        /// Copies a visualization to an application.
        /// </summary>
        /// <remarks>
        /// This method copies a visualization (source). If the destination
        /// name exists already, then the original object is overwritten.
        /// But if the visualization the destination contains other settings than the source (as
        /// target platform), then these settings are left untouched.
        /// When the function succeeds, the destination visualization has all referenced objects as
        /// images. If the 'editable' argument is false, no copy of the visualization will be made, only
        /// a reference will be created in the destination application.
        /// </remarks>
        /// <param name="nProjDst">Project handle of the destination project.</param>
        /// <param name="gdAppDst">Guid of the destination application.</param>
        /// <param name="gdFolderDst">Guid of the destination folder.</param>
        /// <param name="stObjName">Destination visualization name.</param>
        /// <param name="bEditable">True if the copied visu should be editable.</param>
        /// <param name="bSVNIgnore">True if the copied visu should be marked as SVNIgnore.</param>
        /// <param name="nProjSrc">Project handle of the source project.</param>
        /// <param name="gdVisuSrc">Guid of the source visualization.</param>
        /// <param name="modifier">delegate for modificatons to the copied visu</param>
        /// <returns>Guid of the destination visu, empty guid on error.</returns>
        Guid CopyVisu(int nProjDst, Guid gdAppDst, Guid gdFolderDst, string stObjName, bool bEditable, bool bSVNIgnore, int nProjSrc, Guid gdVisuSrc, ModifyCopiedVisu modifier);
    }
    
    /// <summary>
    /// Instance of a generator configuration.
    /// </summary>
    /// <remarks>
    /// During the code generation the <see cref="IGenerator.Do"/> method of the generator
    /// instance is called.
    /// </remarks>
    [ReleasedInterface]
    public interface IGeneratorInstance
    {
        /// <summary>
        /// Guid of the <see cref="IGeneratorFactory"/> to which the settings belong.
        /// </summary>
        Guid GeneratorGuid { get; }
        /// <summary>
        /// The settings that have been retrieved from the
        /// generator factory with <see cref="IGeneratorFactory.CreateDefaultSettings()"/>
        /// and modified with a generator settings editor.
        /// </summary>
        IGeneratorSettings Settings { get; }
        /// <summary>
        /// Returns or sets wheather the generator should run or not.
        /// </summary>
        bool Enabled { get; set; }
    }

    /// <summary>
    /// Generator settings.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Each <see cref="IGeneratorInstance"/> contains a generator settings specimen that is
    /// created by a generator factory (<see cref="IGeneratorFactory.CreateDefaultSettings"/>)
    /// and modified with a generator settings editor (<see cref="IGeneratorFactory.CreateSettingsEditor"/>).
    /// </para>
    /// </remarks>

    [ReleasedInterface]
    public interface IGeneratorSettings2: IGeneratorSettings, IGenericObject, IArchivable, ICloneable, IComparable
    {
        /// <summary>
        /// Gets the hashcode resulting from hashing all settings.
        /// </summary>
        byte[] GetGeneratorSettingsHashCode();
    }
    
    /// <summary>
    /// Generic editor for generator settings.
    /// </summary>
    [ReleasedInterface]
    public interface IGeneratorSettingsEditor : IDisposable
    {
        /// <summary>
        /// A control with which the user can make settings.
        /// </summary>
        Control Control { get; }
        /// <summary>
        /// Initializes the editor with current settings.
        /// </summary>
        /// <param name="settings">Generator settings that are to be edited.</param>
        void Initialize(IGeneratorSettings settings);
        /// <summary>
        /// Checks the user input.
        /// </summary>
        /// <returns><c>true</c> if user input is valid</returns>
        bool CheckIfValid();
        /// <summary>
        /// Returns the settings created by the user.
        /// <para>If no changes have been made, the returned settings are the same as the initial settings.</para>
        /// </summary>
        /// <returns>Generator settings or <c>null</c> if identical with intial settings</returns>
        IGeneratorSettings Save();
        /// <summary>
        /// Event that is triggered when change the validity of this editor
        /// </summary>
        event EventHandler<EventArgsT<bool>> OnValidityChanged;
    }
}
