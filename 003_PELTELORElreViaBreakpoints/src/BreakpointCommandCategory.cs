using System;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Breakpoints
{
	/// <summary>
	/// Command category of the breakpoint commands.
	/// </summary>
	[TypeGuid("{E35DE37D-BA0A-4096-BD8D-77E39CDF85BC}")]
	public class BreakpointCommandCategory : ICommandCategory
	{
		/// <summary>
		/// Text from localized strings
		/// </summary>
		public string Text
		{
			get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "BreakpointCommandCategoryText"); }
		}

		/// <summary>
		/// Description from localized strings
		/// </summary>
		public string Description
		{
			get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "BreakpointCommandCategoryDescription"); }
		}

		/// <summary>
		/// Typeguid
		/// </summary>
		static public Guid TypeGuid
		{
			// Read from this class's own TypeGuid attribute, so both breakpoint commands report
			// the same category guid. Indexing [0] assumes the attribute is present.
			get { return ((TypeGuidAttribute[])typeof(BreakpointCommandCategory).GetCustomAttributes(typeof(TypeGuidAttribute), false))[0].Guid; }
		}
	
	}
}
