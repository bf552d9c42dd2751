using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Refactoring;

namespace PELTELOR.ElreVia.TransitionObject
{
	/// <summary>
	/// Extension of <see cref="ITransitionObject"/> with the monitoring property, find and replace
	/// in the implementation and refactoring.
	/// </summary>
	[ReleasedInterface]
	public interface ITransitionObject2 : ITransitionObject, IFindReplace2, IGenericInterfaceExtensionProvider, ISupportRefactoring, IRefactoringCommandContext
	{
		/// <summary>The monitoring property of the meta object, or a default one.</summary>
		TransitionMonitoringProperty GetMonitoringProperty();
	}
}
