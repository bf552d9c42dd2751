namespace PELTELOR.ElreVia.Composer
{
	#region Using directives

    using System;
    using System.Windows.Forms;
    using PELTELOR.ElreVia.Core;
    using PELTELOR.ElreVia.Core.Components;
    using PELTELOR.ElreVia.Core.Objects;
	#endregion
	/// <summary>
	/// A module proxy declaration, identified by Id, whose FBDecl is the declaration of the
	/// function block that carries its implementation.
	/// </summary>
	[ReleasedInterface]
	public interface IModuleProxyDecl
	{
		/// <summary>
		/// Identifier of the proxy declaration within its module.
		/// </summary>
		string Id { get;}
		/// <summary>
		/// Declaration of the function block that implements the proxy.
		/// </summary>
		IDecl FBDecl {get;}
	}
	/// <summary>
	/// Second version of the proxy declaration, adding mirrored variables; it extends the first
	/// interface rather than changing it, so implementers of the first stay valid.
	/// </summary>
	[ReleasedInterface]
	public interface IModuleProxyDecl2 : IModuleProxyDecl
	{
		/// <summary>
		/// Mirror variables keyed by name, each giving the instance access path of the variable it
		/// mirrors.
		/// </summary>
		System.Collections.Generic.IDictionary<string,IInstanceAccess> mirrorVariables{ get;}
	}

	/// <summary>
	/// Third version of the proxy declaration, adding the proxy parameters.
	/// </summary>
	[ReleasedInterface]
	public interface IModuleProxyDecl3 : IModuleProxyDecl2
	{
        /// <summary>
        /// Parameters through which the instance object of a module instance is passed to the
        /// function block implementation; see IProxyParameter.
        /// </summary>
        System.Collections.Generic.IEnumerable<IProxyParameter> ProxyParameters { get;}	    
	}

    /// <summary>
    /// Another facet of IModuleConnection for connections to modules that are attached via a reference relationship.
    /// </summary>
	[ReleasedInterface]
    public interface IModuleReferenceConnection : IModuleConnection
	{
		/// <summary>
		/// Path of the target instance as a single string; IModuleReferenceObject.SetTargetPath
		/// sets it from a list of identifiers.
		/// </summary>
		string TargetPath{ get;}
	}

    /// <summary>
    /// Interface for module references (for modules added as submodule roundtrip connections)
    /// </summary>
	[ReleasedInterface]
	public interface IModuleReferenceObject : IObject, IModuleReferenceConnection, IHasParentSlot
	{
		/// <summary>
		/// Returns the referenced instance, resolving it from the path if necessary.
		/// </summary>
		/// <param name="nProj">Handle of the project.</param>
		/// <param name="gdParent">Guid of project equipment.</param>
		/// <returns><see cref="IModuleInstanceObject"/>The target object of this reference connection.</returns>
		IModuleInstanceObject GetTarget(int nProj, Guid gdParent);

		/// <summary>
		/// Sets a path for the target instance.
		/// </summary>
		/// <param name="path">Identifier list of type paths of parent instances that has to be
		///                    contact to build a completly identification of the target instance.</param>
		void SetTargetPath(System.Collections.Generic.IList<string> path);
	}

    /// <summary>
    /// Delegate type for customizing the creation of (project-local) copies of datapool visus. Do not create copies of the passed VisualObject in such functions, modify the given object directly instead. :)
    /// </summary>
    /// <param name="vo">IVisualObject</param>
	[ReleasedDelegate]
	public delegate void ModifyCopiedVisu(PELTELOR.ElreVia.VisualObject.IVisualObject vo);

    /// <summary>
    /// Delegate type for checking the elements of a section.
    /// </summary>
	[ReleasedDelegate]
	public delegate bool SectionChecker(IAnalyzerArgs args, IMDecl mdcl, IMDecl mdclFull, ISec sec, ISec secFull);

    /// <summary>
    /// Handler for accessing information about a Module/Device repository.
    /// </summary>
	[ReleasedInterface]
	public interface IModuleRepository
	{
	    /// <summary>
	    /// Retrieve find handle for function with specified name.
	    /// </summary>
	    /// <param name="nProjectHandle">Projekt handle.</param>
	    /// <param name="stModuleName">Function block name.</param>
	    /// <returns><see cref="IMDecl"/></returns>
	    IMDecl FindDecl(int nProjectHandle, string stModuleName);

        /// <summary>
        /// Find module by module-path.
        /// </summary>
        /// <param name="stModulePath">module-path (starting with '/'). (Path separator is '/'.)</param>
        /// <returns><see cref="IModule"/></returns>
        IModule Find(string stModulePath);
	    
        /// <summary>
        /// Retrieve information about all "toplevel" modules.
        /// </summary>
        /// <value>All toplevel modules. <see cref="IModule"/></value>
        System.Collections.Generic.IEnumerable<IModule> ToplevelModules { get;}

        /// <summary>
        /// Retrieve information about all modules this repository is able to deliver.
        /// </summary>
        /// <value>All available modules. <see cref="IModule"/></value>
		System.Collections.Generic.IEnumerable<IModule> AllModules {get;}
	}

	/// <summary>
	/// Second version of the repository, adding the virtual module paths; callers holding only
	/// IModuleRepository must test for this interface before using it.
	/// </summary>
	[ReleasedInterface]
	public interface IModuleRepository2 : IModuleRepository
	{
        /// <summary>
        /// Retrieve all virtual path of modules managed by this repository.
        /// </summary>
        /// <value>This property holds a list of all virtual pathes available in source code.</value>
        /// <remarks>Example: ModulePath in CEC file /:Device/genrated_device/sub_module-> Collection with (/:Device) and (/:Device/generated_device/sub_module)</remarks>
		System.Collections.Generic.IList<string> AllModulePathes{get;}
	}

    /// <summary>
    /// Read only information about a slot within a module (see module description language reference 02/10 AD 5.4, Slot declaration).
    /// 
    /// </summary>
	[ReleasedInterface]
	public interface IModuleSlotDecl
	{
		/// <summary>
		/// The unique identifier of the slot.
		/// </summary>
		string Id			            { get;}
        /// <summary>
        /// Gets the slots type.
        /// </summary>
		ESlotType SlotType			    { get;}
        /// <summary>
        /// Gets the number of minimal connections to a submodule in this slot.
        /// </summary>
		int MinConnections			    { get;}
        /// <summary>
        /// Gets the number of maximal connections to a submodule in this slot.
        /// </summary>
		int MaxConnections			    { get;}
        /// <summary>
        /// Gets a dependency to precedent <type cref="IIECUserDefType">IIECUserDefType</type>.
        /// </summary>
		IIECUserDefType Type		    { get;}
        /// <summary>
        /// Gets the slots ownership. Ownership can be container or reference.
        /// </summary>
		ESlotOwnership Ownership	    { get;}
        /// <summary>
        /// Gets the prefix for the instance name.
        /// </summary>
		string InstPrefix			    { get;}
        /// <summary>
        /// Gets the role of the slot to specify its position (for example in a satellite stare)
        /// </summary>
		string Role					    { get;}
        /// <summary>
        /// Gets the visual variable path for saving in the visu variable list (.visu).
        /// </summary>
        /// <note version="3.4">
        /// The identifier stands in front all further identifiers for elements like inputs or outputs that are used to build the complete visu variable path of the module.
        /// </note>
		string VarPath				    { get;}
        /// <summary>
        /// Gets the visual variable path for saving the number of instances in the visu variable list (.visu).
        /// </summary>
        /// <note version="3.4">
        /// For multi slots the value of this attribute must contain the total number of instances of the module connected to the slot.
        /// </note>
		string ArraySizeVarPath		    { get;}
        /// <summary>
        /// Gets a collection with default allocations that are executed after inserting a module like preselection of channels, addresses or FW updates.
        /// </summary>
        /// <note version="3.5.2.0">
        /// Default allocations will no more executed when a module is mapped to a generated slot (cf. IScriptModuleRepository4::update_all_module_instances).
        /// </note>
        System.Collections.Generic.ICollection<IModuleDefaultAllocation> DefaultAllocations {get;}
        /// <summary>
        /// Gets a collection of strings that represent a set of pragmas.
        /// </summary>
		System.Collections.Generic.ICollection<string> Pragmas		    { get;}
	}

	/// <summary>
	/// Second version of the slot declaration, adding generator modifiers, default instance names
	/// and static instance access paths.
	/// </summary>
	[ReleasedInterface]
	public interface IModuleSlotDecl2 : IModuleSlotDecl
	{
        /// <summary>
        /// Gets a collection of modifiers that can be assigned to custom generated variables used by the generators(ie. AT %I*).
        /// </summary>
		System.Collections.Generic.IList<string> Modifiers	            { get;}
        /// <summary>
        /// Gets the default instance name for new submodule instances.
        /// </summary>
		string DefaultInstName			                                { get;}
        /// <summary>
        /// Gets a static instance access path for calculating a variable path.
        /// </summary>
        /// <remarks>Use in combination with dynamic array sizes.</remarks>
		IInstanceAccess VarInstancePath	            	                { get;}
        /// <summary>
        /// Gets a static instance access path for calculating an arraysize variable path.
        /// </summary>
		IInstanceAccess ArraySizeVarInstancePath		                { get;}
	}

    /// <summary>
    /// Read only method to get an extended slot declaration.
    /// </summary>
	[ReleasedInterface]
	public interface IModuleSlotDecl3 : IModuleSlotDecl2, IModuleSlotDecl
	{
        /// <summary>
        /// Gets the pointer type of the slot.
        /// </summary>
        IIECPointerType PointerType {get;}
	}

	/// <summary>
	/// Fourth version of the slot declaration, adding a reference to a regular expression parameter
	/// by its id.
	/// </summary>
	[ReleasedInterface]
	public interface IModuleSlotDecl4 : IModuleSlotDecl3
	{
        /// <summary>
        /// Gets the string id of the regular expression parameter.
        /// </summary>
        string RegularExpressionParameterId {get;}
	}

    /// <summary>
    /// Slot instance implementation.
    /// A slot instance holds all (compilable) information about an instantiation of a slot. 
    /// </summary>
	[ReleasedInterface]
	public interface IModuleSlotObject : IObject, ISlotInstance, IOrderedSubObjects
	{
        /// <summary>
        /// Gets a read only description of the referenced slot.
        /// </summary>
		IModuleSlotDecl Declaration			{ get;}
        /// <summary>
        /// Gets the number of connected submodules (only use for modules with multiple slots).
        /// </summary>
		int NumConnections					{ get;}
        /// <summary>
        /// Gets or sets a bitfield (see <see cref="EModuleSlotObjFlags"/>).
        /// </summary>
		EModuleSlotObjFlags Flags			{ set; get;}
	}

	/// <summary>
	/// Default information about one standard task, as returned by
	/// IModuleToplevelInfo.GetStandardTaskinfo.
	/// </summary>
	[ReleasedInterface]
	public interface IModuleStandardTaskInfo
	{
        /// <summary>
        /// Gets the name of standard task.
        /// </summary>
        /// <returns>A name as <see cref="string" />.</returns>
		string Name				{ get;}
        /// <summary>
        /// Gets the description of the standard task.
        /// </summary>
        /// <returns>A description as <see cref="string" />.</returns>
		string Description		{ get;}
        /// <summary>
        /// Gets combined information about the task (<see cref="EModuleStandardTaskFlags"/>).
        /// </summary>
        /// <returns>Bit field of <see cref="EModuleStandardTaskFlags"/>.</returns>
		EModuleStandardTaskFlags Flags	{ get;}
	}

	/// <summary>
	/// Task reference that names a custom task by its task name.
	/// </summary>
	[ReleasedInterface]
	public interface IModuleTaskRefCustom : IModuleTaskRef
	{
        /// <summary>
        /// Gets the name of custom task.
        /// </summary>
        /// <returns>A name as <see cref="string" />.</returns>
		string TaskName	{ get;}
	}

	/// <summary>
	/// Task reference that selects one of the standard tasks by enumeration value.
	/// </summary>
	[ReleasedInterface]
	public interface IModuleTaskRefStandard : IModuleTaskRef
	{
        /// <summary>
        /// Gets information about the task (<see cref="EStandardTask"/>).
        /// </summary>
        /// <returns>A value as <see cref="EStandardTask"/>.</returns>
		EStandardTask Task { get;}
	}

    /// <summary>
    /// Gets information about the module toplevel section.
    /// </summary>
	[ReleasedInterface]
	public interface IModuleToplevelInfo
	{
        /// <summary>
        /// Gets the default name of the home folder.
        /// </summary>
        /// <returns>The default name as <see cref="string" />.</returns>
		string DefaultHome	        { get;}
        /// <summary>
        /// Gets the name of the GVL.
        /// </summary>
        /// <returns>The name as <see cref="string" />.</returns>
		string GVLName	{ get;}
        /// <summary>
        /// Gets default information about a standard task.
        /// </summary>
        /// <param name="task">One value of <see cref="EStandardTask"/>.</param>
        /// <returns><see cref="IModuleStandardTaskInfo"/>.</returns>
		IModuleStandardTaskInfo GetStandardTaskinfo(EStandardTask task);
        /// <summary>
        /// Gets default information about custom tasks.
        /// </summary>
		System.Collections.Generic.ICollection<IModuleCustomTaskInfo> CustomTasks	{ get;}
        /// <summary>
        /// Gets the Pragma attribute.
        /// </summary>
		System.Collections.Generic.ICollection<string> Pragmas	                    { get;}
	}

    /// <summary>
    /// Extends the interface IModuleToplevelInfo with special methods.
    /// </summary>
	[ReleasedInterface]
	public interface IModuleToplevelInfo2 : IModuleToplevelInfo
	{
        /// <summary>
        /// Gets a value indicating whether a module is a decoupled module.
        /// </summary>
        /// <value>True, if the module is decoupled; otherwise false.</value>
		bool IsDecoupledModule		{ get;}
        /// <summary>
        /// Gets a value indicating whether a module can be inserted at toplevel. The GUI shows the module in the Device Selection Dialog.
        /// </summary>
        /// <value>True, if the module can be inserted to application; otherwise false.</value>
		bool IsToplevelInsertable	{ get;}
	}

    /// <summary>
    /// Extends the interface IModuleToplevelInfo2 with special methods.
    /// </summary>
	[ReleasedInterface]
	public interface IModuleToplevelInfo3 : IModuleToplevelInfo2
	{
        /// <summary>
        /// Gets the compiler defines for all instances of this module (see ModuleToplevelInfo.GVLName).
        /// </summary>
        /// <value>Collection of defines to use for generating a global variable list.</value>
		System.Collections.Generic.ICollection<string> CompilerDefines		{ get;}
	}

    /// <summary>
    /// Read only information about a module variable array (see module description language reference 02/10 AD 5.18, Variable array declaration).
    /// </summary>
	[ReleasedInterface]
	public interface IModuleVarArray
	{
        /// <summary>
        /// Returns the unique identifier of the variable array.
        /// </summary>
        /// <value>A string with a unique id.</value>
		string Id						{ get;}
        /// <summary>
        /// Gets the visual variable path for saving in the visu variable list (.visu).
        /// </summary>
		string VarPath					{ get;}
        /// <summary>
        /// Returns a dependency to precedent <type cref="IIECType">IIECType</type> object.
        /// </summary>
        /// <value>A <see cref="IIECType"/>.</value>
		IIECType Type					{ get;}
        /// <summary>
        /// Gets the visual variable path for saving the array size in the visu variable list (.visu).
        /// </summary>
		string ArraySizeVarPath			{ get;}
        /// <summary>
        /// Gets the C++ instance name for the variable.
        /// </summary>
		string InstanceName				{ get;}
        /// <summary>
        /// Gets a collection of strings that represent a set of pragmas.
        /// </summary>
		System.Collections.Generic.ICollection<string> Pragmas	{ get;}
	}

	/// <summary>
	/// Second version of the variable array, adding static instance access paths as counterparts to
	/// the string paths VarPath and ArraySizeVarPath.
	/// </summary>
	[ReleasedInterface]
	public interface IModuleVarArray2 : IModuleVarArray
	{
        /// <summary>
        /// Gets a static instance access path for calculating an array size variable path.
        /// </summary>
        /// <value>The path of the variable array.</value>
		IInstanceAccess VarInstancePath			{ get;}
        /// <summary>
        /// Gets a static instance access path for calculating an arraysize variable path.
        /// </summary>
        /// <value>An <see cref="IInstanceAccess"/>.</value>
		IInstanceAccess ArraySizeVarInstancePath{ get;}
	}

    /// <summary>
    /// Read only method for declaration of an extended module variable array (see also <see cref="IModuleVarArray" />).
    /// </summary>
	[ReleasedInterface]
	public interface IModuleVarArray3 : IModuleVarArray2
	{
        /// <summary>
        /// Gets additional properties <see cref="EVarDeclFlags"/>.
        /// </summary>
        /// <value>Additional properties.</value>
		EVarDeclFlags VarDeclFlags		{ get;}
	}

    /// <summary>
    /// Interface for message information.
    /// </summary>
	[ReleasedInterface]
	public interface IMsg
	{
        /// <summary>
        /// Gets the position of this message source in the input code.
        /// </summary>
        /// <value>A source position.</value>
		ISourcePos Position		{ get;}
        /// <summary>
        /// Gets the severity of the message.
        /// </summary>
        /// <value>Severity of the message.</value>
		ELogSeverity Severity	{ get;}
        /// <summary>
        /// Gets the message as string.
        /// </summary>
        /// <value>A string that contains the message.</value>
		string Message			{ get;}
	}

    /// <summary>
    /// Interface for parameter values.
    /// </summary>
	[ReleasedInterface]
	public interface IParamValue
	{
        /// <summary>
        /// Gets the id of the parameter declaration.
        /// </summary>
        /// <value>the id.</value>
		string		DeclId	{ get;}
        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>the value.</value>
		string		Value	{ get;}
	}

    /// <summary>
    /// Interface for the parser arguments.
    /// </summary>
	[ReleasedInterface]
	public interface IParserArgs
	{
        /// <summary>
        /// Gets the list of messages.
        /// </summary>
        /// <value>the collection of messages.</value>
		System.Collections.Generic.IList<IMsg> Messages {get;}
        /// <summary>
        /// Gets the token stream.
        /// </summary>
        /// <value>A <see cref="ITokenStream" />.</value>
		ITokenStream Tokens {get;}
        /// <summary>
        /// Gets the source position encoding service.
        /// </summary>
        /// <value>The source position encoding service.</value>
		CreateSourcePos CreateSourcePos {get;}
	}

    /// <summary>
    /// Interface for proxy parameters.
    /// </summary>
    /// <remarks>Proxy parameters are used to pass the instance object of a module instance to a fb implementation.</remarks>
	[ReleasedInterface]
	public interface IProxyParameter
	{
        /// <summary>
        /// Gets the id of the proxy decl parameter.
        /// </summary>
        /// <value>the id.</value>
		string Id {get;}
        /// <summary>
        /// Gets the instance access of the corresponding <see cref="IModuleInstanceObject"/>.
        /// </summary>
        /// <value><see cref="IInstanceAccess"/></value>
		IInstanceAccess InstanceAccess {get;}
	}

    /// <summary>
    /// Methods and properties for a section.
    /// </summary>
	[ReleasedInterface]
	public interface ISec : IEntry
	{
        /// <summary>
        /// Gets the section syntax object of this module section.
        /// </summary>
        /// <value><see cref="ISecSyn"/></value>
		ISecSyn SecSyn {get;}
        /// <summary>
        /// Gets the collection of entries in this Section.
        /// </summary>
        /// <value>PropertyValue of enumerable collection of <see cref="IEntry"/></value>
		System.Collections.Generic.IEnumerable<IEntry> Entries {get;}
	}

    /// <summary>
    /// Methods and properties for a section specification. A section specification contains concrete information about a specific spec.
    /// </summary>
	[ReleasedInterface]
	public interface ISecSpec : IEntrySpec
	{
        /// <summary>
        /// Gets a value indicating whether the target section is allowed to have a target name.
        /// </summary>
        /// <value>True, if the target section is allowed to have a target name; otherwise false.</value>
        bool HasTarget {get;}
        /// <summary>
        /// Gets the collection of all entryspecs that belongs to this section specification.
        /// </summary>
        /// <value>Collection of all entryspecs in this section specification.</value>
		System.Collections.Generic.IList<IEntrySpec> EntrySpecs {get;}
        /// <summary>
        /// Check all the elements in this section for valid name values using a delegate.
        /// </summary>
        /// <param name="args">The analyzer arguments.</param>
        /// <param name="mdcl">The module declaration.</param>
        /// <param name="mdclFull">The full text module declaration.</param>
        /// <param name="sec">The section element in the module declaration.</param>
        /// <param name="secFull">The full text query of seection element.</param>
        /// <returns>True when no narnings where found, false otherwise.</returns>
        bool Check(IAnalyzerArgs args, IMDecl mdcl, IMDecl mdclFull, ISec sec, ISec secFull);
	}

    /// <summary>
    /// Methods and properties for a section specification. A section specification contains concrete information about a specific spec.
    /// </summary>
	[ReleasedInterface]
	public interface ISecSpec2 : ISecSpec, IEntrySpec
	{
        /// <summary>
        /// Gets the wizard.
        /// </summary>
        /// <remarks>the <see cref="ISecSpecCompletionWizard" /> can be null.</remarks>
        /// <returns>The wizard as <see cref="ISecSpecCompletionWizard" />.</returns>
		ISecSpecCompletionWizard GetSecSpecCompletionWizard();
	}

    /// <summary>
    /// Methods for a section specification completion wizard. A section specification completion wizard can be used to easily integrate a new section to a module. With this wizard the user can edit an xml element of the new section. The xml element will automaticly created afterwards.
    /// </summary>
	[ReleasedInterface]
	public interface ISecSpecCompletionWizard
	{
		/// <summary>
		/// Called when the user finishes the wizard; it receives the indentation of the section and
		/// returns the section text to insert.
		/// </summary>
		string WizardCompleted(string secIndent);

        /// <summary>
        /// Called when the wizard starts; it returns the Windows Forms control in which the user
        /// edits the new section.
        /// </summary>
        Control WizardStarted();
	}

    /// <summary>
    /// Defines an additional section target for <see cref="ISecSpec"/> too.
    /// </summary>
    /// <remarks>Standard modules have the sections "GlobalVariables" and "Mapping" which are sections for multiple sections with different target names.</remarks>
	[ReleasedInterface]
	public interface ISecSpecCompletionWizard2 : ISecSpecCompletionWizard
	{
        /// <summary>
        /// Gets additional target sction name for <see cref="ISecSpec"/>.
        /// </summary>
        /// <value>name of additional section.</value>
        string AdditionalSectionTarget { get; }
	}

    /// <summary>
    /// Provides a syntax section.
    /// </summary>
	[ReleasedInterface]
	public interface ISecSyn : IEntrySyn
	{
        /// <summary>
        /// Gets the target name of this section.
        /// </summary>
        /// <value>The target name of this section.</value>
		string Target {get;}
        /// <summary>
        /// Gets the list of <see cref="IEntrySyn"/> of section.
        /// </summary>
        /// <value>A collection of <see cref="IEntrySyn"/>.</value>
		System.Collections.Generic.IList<IEntrySyn> Entries {get;}
	}

    /// <summary>
    /// Slot instance.
    /// </summary>
	[ReleasedInterface]
	public interface ISlotInstance
	{
        /// <summary>
        /// Gets the id of the slot.
        /// </summary>
        /// <value>The id.</value>
		string SlotId {get;}
        /// <summary>
        /// Gets all <type cref="IModuleConnection">IModuleConnection</type> objects connected to this instance.
        /// </summary>
		System.Collections.Generic.IList<IModuleConnection> Modules {get;}
	}

	/// <summary>
	/// Second version of the slot instance, adding the guid of the instance.
	/// </summary>
	[ReleasedInterface]
	public interface ISlotInstance2 : ISlotInstance
	{
        /// <summary>
        /// Gets the guid of the slot.
        /// </summary>
        /// <value>The Guid.</value>
        Guid InstanceGuid { get; }
	}

    /// <summary>
    /// ISourcePos represents a source position for immediate values and forces in program code.
    /// </summary>
	[ReleasedInterface]
	public interface ISourcePos
	{
        /// <summary>
        /// Gets the project handle.
        /// </summary>
        /// <value>The project handle.</value>
		int ProjectHandle	{ get;}
        /// <summary>
        /// Gets the object GUID of the device owning the file/object with the source position.
        /// </summary>
        /// <value>The object GUID.</value>
		Guid ObjectGuid		{ get;}
        /// <summary>
        /// Gets the position ID for locating the source position in the source file.
        /// </summary>
        /// <value>The position ID.</value>
		long PositionId		{ get;}
        /// <summary>
        /// Gets the offset. 
        /// Zero-based offset in the string determined by the position ID.
        /// </summary>
        /// <value>The offset.</value>
		short Offset		{ get;}
        /// <summary>
        /// Gets the length.
        /// Length in the string determined by the position ID.
        /// </summary>
        /// <value>The length.</value>
		short Length		{ get;}
	}

    /// <summary>
    /// Interface for sub macro objects.
    /// </summary>
    /// <remarks>Transient module instance objects for instantiation of sub macros. The objects are created when the generator is active and deleted when the generator is inactive.</remarks>
	[ReleasedInterface]
	public interface ISubMacroObject : IHiddenObject, ITransientObject
	{
        /// <summary>
        /// Gets the guid of the associated parent macro module.
        /// </summary>
        /// <value>The guid of the associated parent macro module.</value>
		Guid ParentMacroModule {get;}
        /// <summary>
        /// Gets the guid of the macro module.
        /// </summary>
		Guid MacroModule {get;}
	}

    /// <summary>
    /// Handler for additional meta information (.desck) on visualizations.
    /// </summary>
	[ReleasedInterface]
	public interface ITargetEmbeddedVisuInfo
	{
        /// <summary>
        /// Gets the additional info.
        /// </summary>
        /// <value>The additional info.</value>
		IAdditionalEmbeddedVisuInfo EmbeddedVisuInfo { get;}
        /// <summary>
        /// Gets the placeholder of the embedded vis.
        /// </summary>
        /// <value>The placeholder.</value>
		string Placeholder { get;}
	}

    /// <summary>
    /// Interface for accessing textref format variables.
    /// </summary>
	[ReleasedInterface]
	public interface ITextRef
	{
        /// <summary>
        /// Gets the name of the textlist.
        /// </summary>
        /// <value>The name of the textlist.</value>
		string TextlistName {get;}
        /// <summary>
        /// Gets the id of the textlist entry.
        /// </summary>
        /// <value>The id.</value>
		string Id {get;}
	}

    /// <summary>
    /// Provides information about the project namespace in which the referenced textlist entry resists. 
    /// </summary>
	[ReleasedInterface]
	public interface ITextRef2 : ITextRef 
	{
        /// <summary>
        /// Gets the project namespace of the textlist entry.
        /// If the namespace is null, then the textlist is at the root level.
        /// </summary>
        /// <value>The project namespace.</value>
		string ProjectNamespacePath {get;}
	}

    /// <summary>
    /// Interface for token positions.
    /// </summary>
	[ReleasedInterface]
	public interface ITokPos
	{
        /// <summary>
        /// Gets the start offset.
        /// </summary>
        /// <value>The start offset.</value>
		int StartOffset {get;}
        /// <summary>
        /// Gets the line.
        /// </summary>
        /// <value>The line.</value>
		int Line {get;}
        /// <summary>
        /// Gets the column.
        /// </summary>
        /// <value>The column.</value>
		int Column {get;}
        /// <summary>
        /// Gets the length.
        /// </summary>
        /// <value>The length.</value>
		int Length {get;}
	}

    /// <summary>
    /// Offers methods and properties to access a stream with <see cref="IMToken"/>.
    /// </summary>
	[ReleasedInterface]
	public interface ITokenStream
	{
        /// <summary>
        /// Gets a value indicating whether limited amount of input has been consumed. 
        /// Must be true to enable the <see cref="ITokPos.Line"/> and <see cref="ITokPos.Column"/>.
        /// </summary>
        /// <value><c>true</c> if limited amount has been consumed; otherwise, <c>false</c>.</value>
		bool HasToken {get;}
        /// <summary>
        /// Look at the next token in the stream without consuming it.
        /// </summary>
        /// <note version="3.5.5.0">Guaranteed by throwing an exception (ModuleDescriptionLanguageException) if no token left.</note>
        /// <exception cref="PELTELOR.ElreVia.Core.ModuleDescriptionLanguageException">If no Token left.</exception>
        /// <returns>The next token in the stream.</returns>
		IMToken Peek();
        /// <summary>
        /// Consume next token in stream.
        /// </summary>
		void Consume();
        /// <summary>
        /// Gets the current line in the input file. 
        /// </summary>
        /// <value>The current line.</value>
		int CurrentLine {get;}
        /// <summary>
        /// Gets the current column in the input file. 
        /// </summary>
        /// <value>The current column.</value>
		int CurrentColumn {get;}
	}

    /// <summary>
    /// Interface for Variable declaration.
    /// </summary>
	[ReleasedInterface]
	public interface IVar
	{
        /// <summary>
        /// Gets the name of the variable.
        /// </summary>
        /// <value>The name of the variable.</value>
		string Name {get;}
        /// <summary>
        /// Gets the position.
        /// </summary>
        /// <value>The position.</value>
		ISourcePos Pos {get;}
        /// <summary>
        /// Gets the collection of attributes.
        /// </summary>
        /// <value>The attributes.</value>
		System.Collections.Generic.IEnumerable<IDeclAttrib> Attributes {get;}
        /// <summary>
        /// Gets a reference to the type.
        /// </summary>
        /// <value>The type.</value>
		IIECType Type {get;}
        /// <summary>
        /// Method to get the initial value of the variable.
        /// </summary>
        /// <param name="stErrorMsg">Out parameter of error description.</param>
        /// <returns>A initial value as string.</returns>
		string GetInitialValueLit(out string stErrorMsg);
        /// <summary>
        /// Gets the kind of this variable.
        /// </summary>
        /// <seealso cref="EVarKind"/>
        /// <remarks>Used to distinguish between user defined variables and hardware variables</remarks>
		EVarKind Kind {get;}
	}

    /// <summary>
    /// IVar version 2.
    /// </summary>
	[ReleasedInterface]
	public interface IVar2 : IVar
	{
		/// <summary>
		/// Returns the type of the variable for the given compile information, as a counterpart to
		/// the Type property.
		/// </summary>
		IIECType TypeCI(ICompileInfo ci);
		/// <summary>
		/// Overload of GetInitialValueLit that works against the given compile information; any
		/// error description is returned through stErrorMsg.
		/// </summary>
		string GetInitialValueLit(ICompileInfo ci, out string stErrorMsg);
	}

	/// <summary>
	/// Instance access that ends in a named variable.
	/// </summary>
	[ReleasedInterface]
	public interface IVariableAccess : IInstanceAccess
	{
        /// <summary>
        /// Gets the variable.
        /// </summary>
        /// <value>The variable.</value>
		string Variable {get;}
	}

	/// <summary>
	/// Extension point for the visualisation generator, called per module instance.
	/// </summary>
	[ReleasedInterface]
	public interface IVisuGeneratorExtender
	{
		/// <summary>
		/// Returns a page visualisation for the instance through vo. bResizePageVisu says whether
		/// the page should be resized to fit. The bool result reports whether vo was provided.
		/// </summary>
		bool GetPageVisuForInstance(IModuleInstance mi, out PELTELOR.ElreVia.VisualObject.IVisualObject vo, out bool bResizePageVisu);
	}

	/// <summary>
	/// Second version of the visualisation generator extender, adding an extra top level tab for an
	/// application.
	/// </summary>
	[ReleasedInterface]
	public interface IVisuGeneratorExtender2 : IVisuGeneratorExtender
	{
		/// <summary>
		/// Returns an additional top level tab visualisation for the application identified by
		/// gdApp.
		/// </summary>
		PELTELOR.ElreVia.VisualObject.IVisualObject GetAdditionalToblevelTabVisu(Guid gdApp);
	}

    /// <summary>
    /// Provides additional information for embedded visualizations per module instance.
    /// </summary>
	[ReleasedInterface]
	public interface IVisuGeneratorExtender3 : IVisuGeneratorExtender2
	{
        /// <summary>
        /// Gets the embedded visus.
        /// </summary>
        /// <param name="gdApp">The application guid.</param>
        /// <param name="moduleInstance">The module instance.</param>
        /// <returns>Collection of embedded visus.</returns>
		System.Collections.Generic.ICollection<ITargetEmbeddedVisuInfo> GetEmbeddedVisus(Guid gdApp, IModuleInstance moduleInstance);
	}

    /// <summary>
    /// Provides all informations about the wildcard.
    /// </summary>
	[ReleasedInterface]
	public interface IWildcardConfiguration
	{
        /// <summary>
        /// Load the wildcard options from a file.
        /// </summary>
        /// <remarks>The file name is stored in the registry.</remarks>
		void LoadWildcardOptions();
        /// <summary>
        /// Save the wildcard options to a file.
        /// </summary>
        /// <remarks>The file name is stored in the registry.</remarks>
		void SaveWildcardOptions();

        /// <summary>
        /// Gets the wildcard settings.
        /// </summary>
        /// <value>A pair with key and value.</value>
		System.Collections.Generic.IDictionary<string, string> WildcardSettings { get; }

        /// <summary>
        /// Gets or sets the current file.
        /// </summary>
        /// <value>name of the current file.</value>
		string CurrentFile { get; set; }

        /// <summary>
        /// Name of the wildcard options file that was selected last; it is read only, unlike
        /// CurrentFile.
        /// </summary>
        string LastSelectedWildcardOptionsFile { get; }
	}
}
