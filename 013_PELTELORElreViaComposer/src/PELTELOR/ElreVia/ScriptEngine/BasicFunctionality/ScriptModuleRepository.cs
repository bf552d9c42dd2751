/*
 * Declares the script-facing contracts for module declarations, their instances and the repository
 * that lists and creates them. A module declaration (IScriptModule) exposes its parameters, IOs,
 * slots, instance references, variable arrays and proxies as lists, and an instance
 * (IScriptModuleInstanceObject) exposes matching lists of *Instance types that add setters for
 * per-instance values, mappings and connections. Instances, references and declaration objects
 * travel as IExtendedObject<IScriptObject>, and the marker interfaces let a script tell which kind
 * it holds. IScriptModuleRepository ties the pieces together: a module found by name or by slot
 * compatibility is passed, with a slot instance and an index, to the add_* methods that create
 * instances. Each numbered interface extends the one before it, so a caller holding a later
 * version also reaches every member of the earlier ones.
 */
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;
namespace PELTELOR.ElreVia.ScriptEngine.BasicFunctionality
{
	#region Interfaces
	/// <summary>
	/// Two flags let a script check which kind of composer object it holds without casting;
	/// IScriptModuleInstanceObject and IScriptModuleReferenceObject inherit this base directly.
	/// </summary>
	[ReleasedInterface]
    public interface IScriptApplicationComposerObjectMarker
	{
		bool is_module_instance_object { get; }
		bool is_module_reference_object { get; }
	}

	/// <summary>
	/// Adds a third flag for declaration objects; IScriptModuleDeclaration inherits it through this
	/// version.
	/// </summary>
	[ReleasedInterface]
	public interface IScriptApplicationComposerObjectMarker2 : IScriptApplicationComposerObjectMarker
	{
		bool is_module_declaration_object { get; }
	}

    /// <summary>
    /// Interface for PELTELOR modules
    /// </summary>
	[ReleasedInterface]
    public interface IScriptModule : IBaseObject<IScriptModule>
	{
        string name{ get;}
        string qualified_name { get;}

        /// <summary>
        /// These lists describe the module type; IScriptModuleInstanceObject exposes parallel lists
        /// whose element types extend these and add setters.
        /// </summary>
        IList<IScriptModuleParameter> parameters { get;}
        
        IList<IScriptModuleIo> ios { get;}
        
        IList<IScriptModuleSlot> slots { get;}
        
        IList<IScriptModuleInstRef> inst_refs { get;}
        
        IList<IScriptModuleVarArray> var_arrays { get;}

        /// <summary>
        /// The declaration side returns IScriptModuleToplevelInfo, while an instance returns
        /// IScriptModuleToplevelInfoInstance from its own toplevel_info.
        /// </summary>
        IScriptModuleToplevelInfo toplevel_info { get;}
        IScriptModuleMetaData meta_data { get;}
        
        /// <summary>
        /// Each proxy pairs an id with an IEC declaration of the same type that the module itself
        /// exposes through iec_declaration.
        /// </summary>
        IList<IScriptModuleProxy> proxies { get;}

        IScriptModuleIECDecl iec_declaration { get;}

        bool is_param_page_disabled { get; }
        bool is_toplevel_page_disabled { get; }
	}
    
    /// <summary>
    /// Interface for PELTELOR modules
    /// </summary>
	[ReleasedInterface]
    public interface IScriptModule2 : IScriptModule
    {
        /// <summary>
        /// Generator data is only reachable through this second version, so code holding an
        /// IScriptModule has to test for IScriptModule2 first.
        /// </summary>
        IScriptModuleDeviceGeneratorData device_generator_data { get; }
        IScriptModuleAlarmGeneratorData alarm_generator_data { get; }
    }

	/// <summary>
	/// Most value interfaces here implement IEquatable of themselves, so two entries can be
	/// compared through the interface alone.
	/// </summary>
	[ReleasedInterface]
    public interface IScriptModuleStdTaskInfo : IEquatable<IScriptModuleStdTaskInfo>
    {
        string name { get; }
        string description { get; }
        bool is_update_ios { get; }
        bool is_create_if_missing { get; }
        bool is_readonly { get; }
    }
    
	[ReleasedInterface]
    public interface IScriptModuleAlarmGeneratorData : IEquatable<IScriptModuleAlarmGeneratorData>
    {
        IList<IScriptModuleSetAlarm> set_alarms { get; }
    }

	[ReleasedInterface]
    public interface IScriptModuleDeviceGeneratorData : IEquatable<IScriptModuleDeviceGeneratorData>
	{
		/// <summary>
		/// Four separate lists of generated elements; devices refer to a parent through
		/// parent_device_id, IOs and instance references through parent_id.
		/// </summary>
		IList<IScriptModuleGeneratedDevice> generated_devices { get; }
		IList<IScriptModuleGeneratedIO> generated_ios { get; }
        IList<IScriptModuleGeneratedInstRef> generated_inst_refs { get; }
        IList<IScriptModuleGeneratedDeviceParameter> generated_device_parameters { get; }
	}

	[ReleasedInterface]
	public interface IScriptModuleCustomTaskInfo : IEquatable<IScriptModuleCustomTaskInfo>
	{
		string method_name { get; } //this is the source_code_method_name
		int priority { get; }
		int interval { get; }
		bool is_shared { get; }
		bool is_update_ios { get; }
	}

	[ReleasedInterface]
	public interface IScriptModuleDeclaration : IScriptApplicationComposerObjectMarker2,
                                                IEquatable<IScriptModuleDeclaration>
	{
		/// <summary>
		/// decltext is the only writable member of the declaration object;
		/// IScriptModuleRepository3.create_module_declaration_object takes the initial text
		/// together with a name.
		/// </summary>
		string decltext { get; set; }
	}

	[ReleasedInterface]
    public interface IScriptModuleGeneratedDeviceParameter : IEquatable<IScriptModuleGeneratedDeviceParameter>
    {
        string target_id { get; }
        string internal_id { get; }

        /// <summary>
        /// The connected_* triple is repeated with the same names in IScriptModuleGeneratedIO.
        /// </summary>
        string connected_parameter_id { get; }
        string connected_connector_id { get; }
        string connected_element_path { get; }
        
        string add_parameter_name { get; }
        string add_parameter_type { get; }
        string set_parameter_value { get; }
    }

	[ReleasedInterface]
    public interface IScriptModuleGeneratedDevice : IEquatable<IScriptModuleGeneratedDevice>
	{
		string device_id { get; }
		string parent_device_id { get; }

		string device_type { get; }
		string device_identification_id { get; }
		string device_version { get; }
        string device_module_id { get; }

		string wildcard_type { get; }
		string wildcard_description { get; }
        /// <summary>
        /// Unlike the other members of this interface, which are strings, the wildcard maximum is
        /// an int.
        /// </summary>
        int flexible_wildcard_maximum { get; }
	}

	[ReleasedInterface]
	public interface IScriptModuleGeneratedIO : IEquatable<IScriptModuleGeneratedIO>
	{
		string io_id { get; }
		string parent_id { get; }

        string connected_parameter_id { get; }
        string connected_connector_id { get; }
        string connected_element_path { get; }

		string demanded_description { get; }
        IList<string> demanded_properties { get; }
	}
    
	[ReleasedInterface]
    public interface IScriptModuleGeneratedInstRef : IEquatable<IScriptModuleGeneratedInstRef>
	{
		string inst_ref_id { get; }
		string parent_id { get; }
		string demanded_description { get; }
        IList<string> demanded_properties { get; }
	}

    /// <summary>
    /// Interface for individual module parameters
    /// </summary>
	[ReleasedInterface]
	public interface IScriptModuleParameter : IEquatable<IScriptModuleParameter>
	{
        string name { get; }
        string description { get; }
        string id { get; }

        /// <summary>
        /// The value is read through a method rather than a property;
        /// IScriptModuleParameterInstance adds set_value and IScriptModuleParameterInstance2 adds
        /// get_initial_value.
        /// </summary>
        string get_value();
        string type { get; }
        string var_path { get; }
	}

    /// <summary>
    /// Interface for individual module parameters
    /// </summary>
	[ReleasedInterface]
	public interface IScriptModuleParameter2 : IScriptModuleParameter, IEquatable<IScriptModuleParameter>
	{
        /// <summary>
        /// Bounds are exposed as strings, so a caller must parse them according to the parameter
        /// type.
        /// </summary>
        string minimum { get; }
        string maximum { get; }
	}

    /// <summary>
    /// Interface for individual module parameters
    /// </summary>
	[ReleasedInterface]
	public interface IScriptModuleParameter3 : IScriptModuleParameter2, IScriptModuleParameter,
                                               IEquatable<IScriptModuleParameter>
	{
        /// <summary>
        /// Equality in every parameter version is declared against IScriptModuleParameter, so
        /// parameters of different versions compare through the same interface.
        /// </summary>
        string group_id { get; }
        string group_name { get; }
	}
    
	[ReleasedInterface]
    public interface IScriptModuleSetAlarm : IEquatable<IScriptModuleSetAlarm>
	{
        string alarm_id { get; }
        string module_call_flags { get; }//CFlag, IConst or IVar minimal value of all
        string message { get; }
        string alarm_class { get; }
        string latch_var_1 { get; }
        string latch_var_2 { get; }
        string deactivation { get; }
        string pending_time { get; }
        string higher_prio_alarm_id { get; }
        string expression { get; }
        string comparer { get; }
        string limit_expression_1 { get; }
        string limit_expression_2 { get; }
        bool include_limit_1 { get; }
        bool include_limit_2 { get; }
        bool inside_range { get; }
        double hysteresis { get; }
	}

	[ReleasedInterface]
	public interface IScriptModuleSetAlarm2 : IScriptModuleSetAlarm
	{
        /// <summary>
        /// Keyed latch variables are offered alongside the two fixed latch_var_1 and latch_var_2
        /// members of the base interface.
        /// </summary>
        IDictionary<int,string> latch_vars { get; }
	}
    
    /// <summary>
    /// interface for slots(of submodules and references)
    /// </summary>
	[ReleasedInterface]
	public interface IScriptModuleSlot : IEquatable<IScriptModuleSlot>
	{
        string role { get; }
        string id { get; }

        /// <summary>
        /// Kind and multiplicity are each given as a pair of booleans rather than an enum, so
        /// callers test the flag they need.
        /// </summary>
        bool is_submodule_slot { get; }
        bool is_reference_slot { get; }

        bool is_single { get; }
        bool is_multi { get; }

        /// <summary>
        /// The connection bounds hold for the slot; the instance side lists the objects actually
        /// connected.
        /// </summary>
        int max_connections { get; }
        int min_connections { get; }

        string default_inst_name { get; }
        string type { get; }
        string var_path { get; }
        string var_array_size_path { get; }
        string inst_prefix { get; }

        IList<string> pragmas { get; }
	}

	[ReleasedInterface]
    public interface IScriptModuleSlotInstance : IScriptModuleSlot, IEquatable<IScriptModuleSlot>
    {
        /// <summary>
        /// Connected objects are split by kind into submodule and reference lists, both as
        /// IExtendedObject&lt;IScriptObject&gt;.
        /// </summary>
        IList<IExtendedObject<IScriptObject>> connected_sub_modules { get; }
        IList<IExtendedObject<IScriptObject>> connected_ref_modules { get; }
    }
    
    /// <summary>
    /// Interface for module instances 
    /// </summary>
	[ReleasedInterface]
    public interface IScriptModuleInstRef : IEquatable<IScriptModuleInstRef>
	{
        string description { get; }
        string id { get; }

        bool is_single { get; }
        bool is_multi { get; }

        int max_connections { get; }
        int min_connections { get; }

        string type { get; }
        bool is_interface_type { get; }

        string var_path { get; }
        string array_size_var_path { get; }

        /// <summary>
        /// Connected instances come back as strings;
        /// IScriptModuleInstRefInstance.set_connected_instances takes a list of the same element
        /// type.
        /// </summary>
        IList<string> get_connected_instances();
	}
    
	[ReleasedInterface]
    public interface IScriptModuleInstRefInstance : IScriptModuleInstRef, IEquatable<IScriptModuleInstRef>
    {
        void set_connected_instances(IList<string> listInstances);
    }
    
    /// <summary>
    /// Interface for individual module io
    /// </summary>
	[ReleasedInterface]
    public interface IScriptModuleIo : IEquatable<IScriptModuleIo>
	{
        string name { get; }
        string description { get; }
        string id { get; }

        bool is_output { get; }
        bool is_input { get; }

        /// <summary>
        /// The mapping is only readable as a display string; it is changed through the setters of
        /// IScriptModuleIoInstance.
        /// </summary>
        string get_display_mapping();
        string type { get; }
        string var_path { get; }
	}

	[ReleasedInterface]
    public interface IScriptModuleIoInstance : IScriptModuleIo, IEquatable<IScriptModuleIo>
    {
        /// <summary>
        /// Each setter selects one mapping kind; only set_direct_mapping takes another IO instance,
        /// while channel and expression mappings take strings.
        /// </summary>
        void set_void_mapping();
        void set_missing_mapping();
        void set_direct_mapping(IScriptModuleIoInstance other);
        void set_io_channel_mapping(string channel);
        void set_expression_mapping(string expression);
    }
    
    /// <summary>
    /// Interface for all module instances indepent wether they are devices, modules or proxies etc.
    /// </summary>
	[ReleasedInterface]
    public interface IScriptModuleInstanceObject : IScriptApplicationComposerObjectMarker,
                                                   IEquatable<IScriptModuleInstanceObject>
	{
        string name { get;}
        /// <summary>
        /// Links the instance back to the declaration it was created from, for example the module
        /// passed to add_toplevel_instance.
        /// </summary>
        IExtendedObject<IScriptModule> module { get;}
        
        IList<IScriptModuleParameterInstance> parameters { get;}
        
        IList<IScriptModuleIoInstance> ios { get;}
        
        IList<IScriptModuleSlotInstance> slots { get;}
        
        IList<IScriptModuleInstRefInstance> inst_refs { get;}
        
        IScriptModuleToplevelInfoInstance toplevel_info { get; }
        
        /// <summary>
        /// Together with parent_slot, this gives the position of an instance in the slot tree;
        /// is_submodule exposes whether the instance is a submodule.
        /// </summary>
        IExtendedObject<IScriptObject> parent_instance { get;}
        IScriptModuleSlotInstance parent_slot { get;}
        bool is_submodule { get;}
	}

    /// <summary>
    /// Interface for module references  (for modules added as submodule roundtrip connections)
    /// </summary>
	[ReleasedInterface]
    public interface IScriptModuleReferenceObject : IScriptApplicationComposerObjectMarker,
                                                    IEquatable<IScriptModuleReferenceObject>
	{
        /// <summary>
        /// A reference exposes both the resolved target object and its path as a string.
        /// </summary>
        IExtendedObject<IScriptObject> target { get; }
        string target_path { get; }
	}
    //individual module parameters
	[ReleasedInterface]
    public interface IScriptModuleParameterInstance : IScriptModuleParameter, IEquatable<IScriptModuleParameter>
    {
        void set_value(string value);
    }

	[ReleasedInterface]
    public interface IScriptModuleParameterInstance2 : IScriptModuleParameterInstance, IScriptModuleParameter, IEquatable<IScriptModuleParameter>
    {
        string get_initial_value();
    }

	[ReleasedInterface]
    public interface IScriptModuleIECDecl : IEquatable<IScriptModuleIECDecl>
	{
        string name { get;}
        bool is_fb { get;}
        bool is_interface { get;}
        bool is_struct { get;}
        bool is_method { get;}
        bool is_union { get;}
        bool is_other { get;}
	}
    
	[ReleasedInterface]
    public interface IScriptModuleMetaData : IEquatable<IScriptModuleMetaData>
	{
        string description { get; }
        string category { get; }
        string inst_prefix { get; }
        string default_inst_name { get; }
	}
    
	[ReleasedInterface]
    public interface IScriptModuleProxy : IEquatable<IScriptModuleProxy>
	{
        string id { get; }

        IScriptModuleIECDecl iec_declaration { get; }
	}
    
    /// <summary>
    /// Interface for moudule instance repository
    /// </summary>
	[ReleasedInterface]
    public interface IScriptModuleRepository
	{
		/// <summary>
		/// The get_toplevel_* methods return a subset of what the matching get_all_* methods list.
		/// </summary>
		IList<IExtendedObject<IScriptObject>> get_toplevel_instances();
		IList<IExtendedObject<IScriptObject>> get_all_instances();
		
		IList<IExtendedObject<IScriptModule>> get_toplevel_modules();
		IList<IExtendedObject<IScriptModule>> get_all_modules();
		
		/// <summary>
		/// The argument is a qualified name, which corresponds to IScriptModule.qualified_name
		/// rather than name.
		/// </summary>
		IExtendedObject<IScriptModule> find_module(string stQualifiedName);
		
		/// <summary>
		/// Takes a slot declaration, so candidates can be looked up before any slot instance
		/// exists.
		/// </summary>
		IList<IExtendedObject<IScriptModule>> get_compatible_modules(IScriptModuleSlot slot);
		
		IExtendedObject<IScriptObject> add_toplevel_instance(string stInstanceName, IExtendedObject<IScriptModule> scriptMd);
		/// <summary>
		/// A submodule needs a slot instance, reached through IScriptModuleInstanceObject.slots,
		/// and an index for its position among the slot's connections; the result is the new
		/// instance object.
		/// </summary>
		IExtendedObject<IScriptObject> add_submodule_instance(string stInstanceName, IExtendedObject<IScriptModule> scriptMd, IScriptModuleSlotInstance scriptSlot, int index);
		/// <summary>
		/// No name is passed because the reference points to an existing object given as scriptObj.
		/// </summary>
		IExtendedObject<IScriptObject> add_reference_instance(IExtendedObject<IScriptObject> scriptObj, IScriptModuleSlotInstance scriptSlot, int index);
	}

	[ReleasedInterface]
    public interface IScriptModuleRepository2 : IScriptModuleRepository
    {
        /// <summary>
        /// The generator is identified by a GUID given as a string, and the bool result reports the
        /// outcome to the script.
        /// </summary>
        bool set_generator(string stGenGuid, bool bEnable);
        bool load_wildcard_setting(string stFileName);
    }

	[ReleasedInterface]
    public interface IScriptModuleRepository3 : IScriptModuleRepository2
    {
        IExtendedObject<IScriptObject> create_module_declaration_object(string stDeclObjectName, string stDeclObjectText);
    }
    
	[ReleasedInterface]
    public interface IScriptModuleRepository4 : IScriptModuleRepository3
    {
        /// <summary>
        /// Three operations report their outcome as bool, while update_all_module_instances returns
        /// nothing; per IModuleSlotDecl.DefaultAllocations, default allocations are no longer run
        /// when a module is mapped to a generated slot by that update.
        /// </summary>
        bool generate();
        bool scan_all_modules();
        bool generate_and_login();
        void update_all_module_instances();
    }
	#endregion
}
