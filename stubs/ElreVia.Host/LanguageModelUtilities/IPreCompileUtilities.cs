// Stand-in for the IDE's pre-compile utilities (PELTELOR.ElreVia.LanguageModelUtilities): constant
// evaluation in the context of an application.
using System;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.LanguageModelUtilities
{
    public interface IPreCompileUtilities
    {
    }

    public interface IPreCompileUtilities5 : IPreCompileUtilities
    {
        IEvaluationContext CreateContext(Guid applicationGuid, Guid objectGuid);
        IConstantEvaluator CreateConstantEvaluator(IEvaluationContext context);
    }

    public interface IPreCompileUtilities9 : IPreCompileUtilities5
    {
        /// <summary>The text made into an IEC identifier (other characters replaced by '_').</summary>
        string MakeValidIdentifier(string st, bool bUnicodeIdentifiers);
    }

    public interface IEvaluationContext
    {
    }

    public interface IConstantEvaluator
    {
        /// <summary>The value of a constant expression; throws LanguageModelUtilitiesException when it has none.</summary>
        ILiteralValue Evaluate(string stExpression);
    }
}
