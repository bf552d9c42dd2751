using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.TransitionObject
{
	/// <summary>
	/// Visits the top-level statements of a transition's ST body and finds what the language model
	/// needs: the statements, an explicit assignment to the transition variable, a single bare
	/// expression, and the condition text for the SFC error analysis (the expression, or the
	/// right side of the assignment, when the body is that one statement).
	/// </summary>
	internal class LanguageModelAnalyzer : ILanguageModelVisitor
	{
		private readonly string _stSnippet;
		private readonly string _stTransitionName;
		private readonly List<IStatement> _topLevelStatements = new List<IStatement>();

		public LanguageModelAnalyzer(string stSnippet, string stTransitionName)
		{
			_stSnippet = stSnippet ?? string.Empty;
			_stTransitionName = stTransitionName;
		}

		/// <summary>The statements of the body, empty statements left out.</summary>
		public IStatement[] TopLevelStatements => _topLevelStatements.ToArray();

		/// <summary>The first assignment to the transition variable, or null.</summary>
		public IAssignmentExpression ExplicitTransitionAssignment { get; private set; }

		/// <summary>The expression when the body is one statement that is no assignment, else null.</summary>
		public IExpression SingleExpression { get; private set; }

		public string StringForAnalyzation
		{
			get
			{
				if (_topLevelStatements.Count != 1)
					return null;
				if (ExplicitTransitionAssignment != null)
					return ExplicitTransitionAssignment.RValue?.ToString();
				if (SingleExpression == null)
					return null;
				// The bare expression as written, without the semicolon that ends it.
				string stExpression = _stSnippet;
				int iIndex = stExpression.LastIndexOf(';');
				if (iIndex >= 0)
					stExpression = stExpression.Substring(0, iIndex);
				return stExpression.Trim();
			}
		}

		public void Visit(IStatement statement)
		{
			if (statement is IEmptyStatement)
				return;
			_topLevelStatements.Add(statement);
			IExpression expression = (statement as IExpressionStatement)?.Expression;
			IAssignmentExpression assignment = expression as IAssignmentExpression;
			if (assignment != null && ExplicitTransitionAssignment == null
				&& string.Equals(assignment.LValue?.ToString().Trim(), _stTransitionName, StringComparison.OrdinalIgnoreCase))
			{
				ExplicitTransitionAssignment = assignment;
			}
			SingleExpression = _topLevelStatements.Count == 1 && assignment == null ? expression : null;
		}
	}
}
