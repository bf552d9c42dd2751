namespace PELTELOR.ElreVia.VisualObject
{
	using System;
	using PELTELOR.ElreVia.Core.Components;

	/// <summary>
	/// Holds fixed slot positions for element components: animation at 0, bring-to-front at 1. Both
	/// positions must stay distinct.
	/// </summary>
	[ReleasedClass()]
	public static class sourcePosConstant
	{
		/// <summary>
		/// position of AnimationComponents
		/// </summary>
		private const System.UInt16 ANIMATION_POSITION = 0;

		/// <summary>
		///  position of BringToForegroundComponent
		/// </summary>
		private const System.UInt16 BRING_TO_FOREGROUND_POSITION = 1;
	}
}
