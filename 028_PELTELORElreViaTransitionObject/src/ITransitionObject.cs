using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.ImplementationObject;

namespace PELTELOR.ElreVia.TransitionObject
{
	/// <summary>
	/// An SFC transition stored in a project: a boolean condition, written in the implementation
	/// language of its implementation object, that the compiler sees as the method __get&lt;Name&gt;.
	/// </summary>
	[ReleasedInterface]
	public interface ITransitionObject : IObject, ILanguageModelProvider
	{
		IImplementationObject Implementation { get; }

		void SetImplementation(IImplementationObject implObj);

		void HandleRenamed();

		/// <summary>The implicit variable declaration of the transition in its POU.</summary>
		string GetImplicitDeclarationSnippet();
	}
}
