using System.Collections.Immutable;

namespace ELREVIA.AssemblyAnalyzer
{
	/// <summary>
	/// Names of the generic parameters of the type and the method whose signature is decoded.
	/// </summary>
	internal sealed class DisassemblingGenericContext
	{
		public DisassemblingGenericContext(ImmutableArray<string> typeParameters, ImmutableArray<string> methodParameters)
		{
			TypeParameters = typeParameters;
			MethodParameters = methodParameters;
		}

		public ImmutableArray<string> TypeParameters { get; }

		public ImmutableArray<string> MethodParameters { get; }
	}
}
