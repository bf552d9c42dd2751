namespace PELTELOR.ElreVia.VisualObject
{
	#region Using directives

	using PELTELOR.ElreVia.Core.Components;

	#endregion

	/// <summary>
	/// A visualization object of the project.
	/// </summary>
	[ReleasedInterface]
	public interface IVisualObject
	{
	}
}
