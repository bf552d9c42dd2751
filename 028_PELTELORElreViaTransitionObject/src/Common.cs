using System;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.POUObject;

namespace PELTELOR.ElreVia.TransitionObject
{
	/// <summary>
	/// Where a transition may stand in the project tree: under a POU, without children.
	/// </summary>
	internal static class Common
	{
		public static bool AcceptsChildObject(Type childObjectType)
		{
			return false;
		}

		public static bool AcceptsParentObject(IObject parentObject)
		{
			return parentObject is IPOUObject;
		}

		/// <summary>
		/// 0 when the parent is allowed and no children are given, 1 for children, -1 when the
		/// parent is not allowed.
		/// </summary>
		public static int CheckRelationships(IObject parentObject, IObject[] childObjects)
		{
			if (!AcceptsParentObject(parentObject))
				return -1;
			return childObjects == null || childObjects.Length == 0 ? 0 : 1;
		}
	}
}
