/*
 * Makes the cross reference view for the view framework. Each Create call gives a new CrossRefView
 * with its own search agent.
 */
using System;
using System.Drawing;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.CrossReferenceView
{
	/// <summary>
	/// Opens the cross reference view.
	/// </summary>
	[TypeGuid("{3F9A6C21-7D4E-4B8A-9E15-C62D0B4F8A73}")]
	public class CrossRefViewFactory : IViewFactory
	{
		/// <summary>
		/// Same value as the TypeGuid attribute, so other code can name this factory by it.
		/// </summary>
		internal static readonly Guid GUID = new Guid("{3F9A6C21-7D4E-4B8A-9E15-C62D0B4F8A73}");

		public string Name
		{
			get { return Strings.CrossReferences; }
		}

		public string Description
		{
			get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "FindCrossReferencesCommandDescription"); }
		}

		public Icon SmallIcon
		{
			get { return null; }
		}

		public Icon LargeIcon
		{
			get { return SmallIcon; }
		}

		public IView Create()
		{
			return new CrossRefView();
		}
	}
}
