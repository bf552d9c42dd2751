namespace PELTELOR.ElreVia.TaskConfigEditor
{
	/// <summary>
	/// A value of a monitoring cell that can be shown in more than one way (e.g. ms or µs).
	/// </summary>
	internal interface IStringRepresentationProvider
	{
		string StringRepresentation { get; }

		/// <summary>Switches to the other way of showing the value.</summary>
		void Toggle();
	}
}
