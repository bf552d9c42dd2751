using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.CFCObject
{

    /// <summary>
    /// Interface for VarDeclObject to construct statements for CFC refactorings.
    /// </summary>
    [ReleasedInterface]
    public interface ICFCLanguageModelBuilder
    {
        /// <summary>
        /// Gets / Sets the current item which is currently rendered. Needed for correct calling of callbacks to insert variables.
        /// </summary>
        ICFCItem CurrentItem { get; set; }

        /// <summary>
        /// Parses a string containing declarations into statements.
        /// </summary>
        /// <param name="snippet">The declarations intro statement.</param>
        /// <returns>The sequence statement containing the resulting declarations.</returns>
        ISequenceStatement ParseInterfaceSnippet(String snippet);

        /// <summary>
        /// Parses a string containing structured text is statements.
        /// </summary>
        /// <param name="snippet">The ST code to parse.</param>
        /// <returns>A sequence statement of all parsed statements.</returns>
        ISequenceStatement2 ParseSTSnippet(string snippet);

        /// <summary>
        /// Gets the language model for a cfc language element.
        /// </summary>
        /// <param name="item">item The ELEMENT or PIN to get an expression for.</param>
        /// <param name="index">
        /// For elements: For inputs 0 to (number of inputs - 1); for outputs: 512 to (512 + number of outputs - 1)
        /// For pins: Always 0
        /// </param>
        /// <returns>The expression for the element or pin</returns>
        IExpression GetExpressionForItem(ICFCItem item, int index);

        /// <summary>
        /// Returns true if the expression for a given item represents an implicit variable,
        /// e.g. a demand variable for pull-parameters.
        /// </summary>
        bool IsExpressionForItemAnImplicitVariable(ICFCItem item, int index);

        /// <summary>
        /// Creates an expression from the given text
        /// </summary>
        /// <param name="text">The text to create the expression from</param>
        /// <returns>The created expression from the given text</returns>
        IExpression CreateExpression(string text);

        /// <summary>
        /// Creates an expression from the given variable name
        /// </summary>
        /// <param name="name">The name of the variable to create an expression from</param>
        /// <returns>The created variable expression of the given name</returns>
        IExpression CreateVariableExpression(string name);

        /// <summary>
        /// Creates a component access expression from a given name and a given member
        /// </summary>
        /// <param name="name">The name of the compound</param>
        /// <param name="member">The member of the compound to create an expression from</param>
        /// <returns>The created compound access of the compound with the given name and given member</returns>
        IExpression CreateCompoAccessExpression(string name, string member);

        /// <summary>
        /// Returns the negated version of the given expression (expression1 = !expression2)
        /// </summary>
        /// <param name="expression">The expression to negate</param>
        /// <returns>A language model IOperatorExpression representing the negated given expression</returns>
        IOperatorExpression CreateNegatedExpression(IExpression expression);

        /// <summary>
        /// Creates an assignment of two expressions
        /// </summary>
        /// <param name="lhs">The lefthandside expression of the assignment</param>
        /// <param name="rhs">The righthandside expression of the assignment (possibly negated)</param>
        /// <param name="outputAssignment">True, if this is an outputassignment</param>
        /// <returns>The created assignment of the given expressions</returns>
        IAssignmentExpression CreateAssignmentExpression(IExpression lhs, IExpression rhs, bool outputAssignment);

        /// <summary>
        /// Creates an error statement
        /// </summary>
        /// <param name="pattern">The error message text containing a placeholder for the given id</param>
        /// <param name="args">The arguments to build the error message text</param>
        /// <returns>A created error message statement</returns>
        IStatement CreateErrorStatement(string pattern, params object[] args);

        /// <summary>
        /// Creates an assignment of two expressions
        /// </summary>
        /// <param name="lhs">The lefthandside expression of the assignment</param>
        /// <param name="rhs">The righthandside expression of the assignment</param>
        /// <param name="setResetRef">The Set or Reset reference, if this is a SetReset assignment, otherwise SetResetRef.NONE</param>
        /// <param name="noBp">True, set NoBreakpoint flag for statement, otherwise false</param>
        /// <returns>The created assignment of the given expressions</returns>
        IStatement CreateAssignmentStatement(IExpression lhs, IExpression rhs, SetResetRef setResetRef, bool noBp);

		/// <summary>
		/// Creates a statement of a jump to a label
		/// </summary>
		/// <param name="label">The name of the label to jump</param>
		/// <returns>A created jump statement to the given label</returns>
		IJumpStatement CreateJumpStatement(String label);
	
		/// <summary>
		/// Creates a label
		/// </summary>
		/// <param name="label">The name of the label</param>
		/// <returns>The created labelstatement containing the given label</returns>
		ILabelStatement CreateLabelStatement(String label);

	    /// <summary>
	    /// Creates a return statement
	    /// </summary>
	    /// <returns>The created return statement</returns>
	    IReturnStatement CreateReturnStatement();

        /// <summary>
        /// Creates an If-Statement
        /// </summary>
        /// <param name="condition">The condition of the if statement (expression in parantheses after the IF)</param>
        /// <param name="thenBlock">The statements in the then-block</param>
        /// <returns>The created if-statement</returns>
        IIfStatement CreateIfStatement(IExpression condition, IStatement thenBlock);

        /// <summary>
        /// Creates a variable declaration list containing the variables of the
        /// given name. The declaration list has the given text as description.  
        /// As List ItemKind the given type is used.
        /// </summary>
        /// <param name="variableNames">A list of variable names to declare</param>
        /// <param name="type">The type to use for list items.</param>
        /// <param name="action">Text to display as name for variable declaration.</param>
        /// <returns>The created variable declaration</returns>
        IVariableDeclarationListStatement CreateImplicitVariableDeclarations(IEnumerable<String> variableNames, String type, string action);

		/// <summary>
		/// Creates an empty sequencestatement
		/// </summary>
		/// <returns>An empty sequence statement</returns>
		ISequenceStatement CreateSequenceStatement();

        /// <summary>
        /// Creates a call statement
        /// </summary>
        /// <param name="target">The expression of the target to call</param>
        /// <param name="negate">Whether the result of the call is negated</param>
        /// <param name="callee">The name of the callee was formerly used to query the type and thereby the callee. 
        /// Now the callee is determined by the expression, but the name is still used for language model cahcing purposes.</param>
        /// <param name="inputAssignments">Input assignments of the call</param>
        /// <param name="outputAssignments">Output assignments of the call</param>
        /// <returns>The created call statement</returns>
        IStatement CreateCallStatement(IExpression target, bool negate, String callee, List<IAssignmentExpression> inputAssignments, List<IOutputAssignmentExpression> outputAssignments);

        /// <summary>
        /// Creates a call statement containing a type assertion on the callee - that is in this version
        /// that the callee expression is an instance of a type with possible renaming.
        /// </summary>
        /// <param name="instance">The name of the callee.</param>
        /// <param name="name">The name of the type.</param>
        /// <returns>The statement containing the call and the type assertion.</returns>
        IStatement CreateTypeAssertionStatement(string instance, string name, bool qualifiedActionName);

        /// <summary>
        /// Checks if a certain name refers to a data type
        /// </summary>
        bool IsValidTypeSpecification(string name);

        /// <summary>
        /// Inserts a statement, that checks, whether the callee supports <paramref name="name"/> (not the type - that's the difference to CreateTypeAssertionStatement).
        /// If not, an error will be emitted.
        /// </summary>
        /// <note>
        /// This currently has to be individually implemented in all Ver3Mergerslib based languagemodels to work.
        /// If the current Ver3Mergerslib doesn't provide a statement for it and the type assertion still triggers,
        /// you can create a different statement returing true or false using VarDeclarations
        /// </note>
        IStatement CreateNotIsEnumTypeAssertionStatement(string name, string error);

        ///<summary>
        /// Create an output expression from the given assignment
        /// </summary>
        ///<param name="negate">Whether the output is negated</param>
        IOutputAssignmentExpression CreateOutputAssignmentExpression(IAssignmentExpression assignmentExpression, bool negate);
	}

    /// <summary>
    /// Extension to CFC Langaueg Model Builder
    /// </summary>
    [ReleasedInterface]
    public interface ICFCLanguageModelBuilder2 : ICFCLanguageModelBuilder
    {
        /// <summary>
        /// Creates an warning statement
        /// </summary>
        /// <param name="pattern">The warning message text containing a placeholder for the given id</param>
        /// <param name="args">The arguments to build the warning message text</param>
        /// <returns>A created warning message statement</returns>
        IStatement CreateWarningStatement(string pattern, params object[] args);
    }

    /// <summary>
    /// Extension to model builder
    /// </summary>
    [ReleasedInterface]
    public interface ICFCLanguageModelBuilder3 : ICFCLanguageModelBuilder2
    {
        /// <summary>
        /// Gets the language model for a CFC text.
        /// </summary>
        /// <param name="name">The cfc text to get the expression for</param>
        /// <returns>The expression for the given CFC item of type text</returns>
        IExpression CreateVariableExpression(ICFCText name);
    }

    /// <summary>
    /// Extension to model buidler
    /// </summary>
    [ReleasedInterface]
    public interface ICFCLanguageModelBuilder4 : ICFCLanguageModelBuilder3
    {
        /// <summary>
        /// Creates a statement referring to MC_CFC_ParameterInit
        /// </summary>
        /// <param name="stVariable">Name of the variable to be initialized with the parameters.</param>
        /// <param name="stVariableType">Name of the type of the variable to be initialized.</param>
        /// <param name="stMethod">Name of the initialization method.</param>
        IStatement CreateParameterInitializationStatement(string stVariable, string stVariableType, string stMethod);
    }

    /// <summary>
    /// Extension to model builder
    /// </summary>
    [ReleasedInterface]
    public interface ICFCLanguageModelBuilder5 : ICFCLanguageModelBuilder4
    {
        /// <summary>
        /// Creates a variable declaration list containing the variables of the
        /// given name. The declaration list has the given text as description.  
        /// As List ItemKind the given type is used.
        /// </summary>
        /// <param name="variableNames">A list of variable names to declare</param>
        /// <param name="type">The type to use for list items.</param>
        /// <param name="action">Text to display as name for variable declaration.</param>
        /// <returns>The created variable declaration</returns>
        IVariableDeclarationListStatement CreateImplicitVariableDeclarations(IDictionary<long, String> variableNames, String type, string action);

        /// <summary>
        /// Creates a statement for non formal calls
        /// </summary>
        /// <param name="target">The expression of the object for the method call</param>
        /// <param name="callee">Callee name</param>
        IStatement CreateNonFormalCallStatement(IExpression target, bool negate, String callee, IList<IExpression> inputarguments, IList<IOutputAssignmentExpression> outputassignments);
    }

    /// <summary>
    /// Extension to model builder.
    /// </summary>
    [ReleasedInterface]
    public interface ICFCLanguageModelBuilder6 : ICFCLanguageModelBuilder5
    {

        /// <summary>
        /// Creates a call statement with InOut parameters
        /// </summary>
        /// <param name="target">The target to call</param>
        /// <param name="negate">Whether the result of the call should be negated</param>
        /// <param name="callee">The name of the callee</param>
        /// <param name="inputAssignments">List of input assignments</param>
        /// <param name="outputAssignments">List of output assignments</param>
        /// <param name="bPrefix">If true a prefix notation will be used its otherwise postfix</param>
        /// <param name="inoutAssignments">List of inout assignments</param>
        /// <returns>Returns the the created call statement</returns>
        IStatement CreateCallStatement(IExpression target, bool negate, string callee, List<IAssignmentExpression> inputAssignments, List<IOutputAssignmentExpression> outputAssignments, bool bPrefix, List<IAssignmentExpression> inoutAssignments);

    }

    /// <summary>
    /// Extension to CFC language model buidler
    /// </summary>
    [ReleasedInterface]
    public interface ICFCLanguageModelBuilder7 : ICFCLanguageModelBuilder6
    {
        /// <summary>
        /// Gets the model for the access to a structure value (<paramref name="inputPin"/>, <paramref name="inputExpression"/>).
        /// </summary>
        /// <param name="inputPin">Structure value pin</param>
        /// <param name="inputExpression">Input expression</param>
        /// <param name="access">Pin access</param>
        /// <returns>Model for the access to a structure value</returns>
        /// <see cref="ICFCDefinedInputValuePin"/>
        IExpression GetStructureValueInputExpression(ICFCPin inputPin, IExpression inputExpression, out ProcessValueAccess access);

        /// <summary>
        /// Gets the model for the access to a structure value (<paramref name="stDefinedValue"/>, <paramref name="inputExpression"/>).
        /// </summary>
        /// <param name="stDefinedValue">Defined value, e.g. "VALUE.fbMember"</param>
        /// <param name="inputExpression">Input expression</param>
        /// <returns>Model for the access to a structure value</returns>
        IExpression GetStructureValueInputExpression(string stDefinedValue, IExpression inputExpression);
    }

    /// <summary>
    /// Extension for user defined values
    /// </summary>
    /// <see cref="ICFCDefinedInputValuePin"/>
    [ReleasedInterface]
    public interface ICFCLanguageModelHelper
    {
        /// <summary>
        /// Gets the model for a defined input pin value (<paramref name="inputPin"/>, <paramref name="stInputExpression"/>).
        /// </summary>
        /// <param name="inputPin">user defined value pin</param>
        /// <param name="stInputExpression">Defined value, e.g. "VALUE.fbMember"</param>
        /// <returns>Model for an user defined value</returns>
        IExpression GetDefinedInputValueExpression(ICFCPin inputPin, string stInputExpression);

        /// <summary>
        /// Gets the model for a defined input pin value (<paramref name="stDefinedValue"/>, <paramref name="stInputExpression"/>).
        /// </summary>
        /// <param name="stDefinedValue">Defined value, e.g. "VALUE.fbMember"</param>
        /// <param name="stInputExpression">Defined value, e.g. "VALUE.fbMember"</param>
        /// <returns>Model for an user defined value</returns>
        IExpression GetDefinedInputValueExpression(string stDefinedValue, string stInputExpression);
    }
}
