/*
 * Declares two released enums, each tagged with a fixed type GUID: one chooses whether a
 * visualization client uses the default, activated or deactivated instantiation, and one names
 * default input settings.
 */
namespace PELTELOR.ElreVia.VisualObject
{
	#region Using directives

	using PELTELOR.ElreVia.Core.Components;

	#endregion

	[TypeGuid("{2ABB5429-AE01-4f1e-B2EF-8C7B0DE49C60}")]
	public enum VisualizationClientInstantiationBehaviour
	{
		[ReleasedEnumMember]
		UseDefault,
		[ReleasedEnumMember]
		Activated,
		[ReleasedEnumMember]
		Deactivated
	};

	#region DefaultInputSettings
	[TypeGuid("{BD122C9A-5824-461F-8B56-D89816D314BF}")]
	public enum eDefaultInputSetting
	{
		[ReleasedEnumMember]
		Undefined = 0x00,
		[ReleasedEnumMember]
		Touchscreen = 0x01,
		[ReleasedEnumMember]
		Keyboard = 0x08
	};
	#endregion
}
