/*
 * Represents a transition as an object that owns one embedded implementation object and turns the
 * transition condition into language-model XML for the compiler. GetLanguageModel is the main
 * path. It resolves the parent POU, application and logic GUIDs, builds a BOOL getter method
 * interface, then picks the current or legacy body builder by compiler version and appends
 * expression-analysis code. Setting MetaObject or Implementation re-links the implementation's
 * OwnerObject to this instance, and the meta object must be set before text is generated.
 * Find/replace, position, refactoring and search calls are forwarded to the implementation, and
 * search blocks can also cross an XML function-call interface in both directions.
 */
using System;
using System.IO;
using System.Xml;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.ImplementationObject;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Refactoring;
using PELTELOR.ElreVia.Core.Messages;
using System.Linq;
using ELREVIA.WhiteParseTrees;
using PELTELOR.ElreVia.Utilities;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Engine2;
using PELTELOR.ElreVia.CmpEngine;
using PELTELOR.ElreVia.STObject;
using System.Diagnostics.CodeAnalysis;

namespace PELTELOR.ElreVia.TransitionObject
{
	/// <summary>
	/// The storage version and type GUID attributes tie persisted instances to this class; the
	/// STORAGEVERSION constants are declared further down, next to Replace.
	/// </summary>
	[StorageVersion(TransitionObject.STORAGEVERSION)]
	[TypeGuid("{A10C6218-CB94-436f-91C6-E1652575253D}")]
    [SuppressMessage("Major Code Smell", "S1200:Classes should not be coupled to too many other classes (Single Responsibility Principle)", Justification = "Class cannot be divided into subclasses because of released interfaces")]
    public class TransitionObject : GenericObject2, ITransitionObject2
	{
		/// <summary>
		/// Fixed namespace GUID, returned both by the instance Namespace property and by the static
		/// NamespaceGuid.
		/// </summary>
		private static readonly System.Guid GUID_POUNAMESPACE				= new System.Guid("{E5B60C93-5445-4e40-ADA9-CD9C005549B4}");
		
		#region Attributes
		/// <summary>
		/// Embedded implementation that holds the condition text. It is null until set, and while
		/// it is null the position and find/replace members return null or do nothing.
		/// </summary>
		private IImplementationObject    _implementation				= null;
		/// <summary>
		/// Supplies the transition's name, GUID, project handle and parent GUID. The text
		/// generators depend on it, and GetLanguageModel throws InvalidOperationException when it
		/// is null.
		/// </summary>
		private IMetaObject				 _metaObject					= null;
        /// <summary>
        /// Persisted as a string through UniqueIdGeneratorString and duplicated by value.
        /// </summary>
        private IUniqueIdGenerator       _idGen                         = new LocalUniqueIdGenerator();
        /// <summary>
        /// Base provider for the event members; when the environment returns null here, RaiseEvent,
        /// AttachToEvent and DetachFromEvent throw NotImplementedException.
        /// </summary>
        private IGenericInterfaceExtensionProvider _baseGenericInterfaceExtensionProvider = APEnvironment.TryCreateGenericInterfaceExtensionProviderImpl();
        static Version s_V3520 = new Version(3, 5, 2, 0);
        
        /// <summary>
        /// Looked up from the environment on each access rather than cached.
        /// </summary>
        private static IRefactoringHelper RefactoringHelper { get { return APEnvironment.RefactoringService.Helper; } }

        #endregion

        #region constructors and destructor

        /// <summary>
        /// Default constructor
        /// </summary>
        public TransitionObject()
        {
        }
        #endregion

        #region ITransitionObject
        /// <summary>
        /// Assigning a meta object also re-runs UpdateImplementation, so an already set
        /// implementation points back to this instance.
        /// </summary>
        public IMetaObject MetaObject 
		{
			get 
			{
				return _metaObject; 
			}
			set 
			{
				_metaObject = value;
				UpdateImplementation();
			}
		}

		
		/// <summary>
		/// Persisted under the name "Implementation" and duplicated by reference; the setter
		/// re-links OwnerObject after each assignment.
		/// </summary>
		[DefaultSerialization("Implementation")]
        [StorageVersion(STORAGEVERSION_IMPLEMENTATION)]
		[DefaultDuplication(DuplicationMethod.ByReference)]
		public IImplementationObject Implementation 
		{
			get
			{
				return _implementation; 
			}
			set
			{
				_implementation = value; 
				UpdateImplementation();
			}
		}
		
		/// <summary>
		/// Goes through the property setter so that OwnerObject is updated as well.
		/// </summary>
		public void SetImplementation(IImplementationObject implObj)
		{
			this.Implementation = implObj;
		}

		public PELTELOR.ElreVia.Core.Objects.IEmbeddedObject[] EmbeddedObjects 
		{
			get 
			{
                // Always a one-element array, which holds null when no implementation is set.
                return new IEmbeddedObject[] { _implementation };
			}
		}

      	public System.Guid Namespace 
		{
			get 
			{
                return NamespaceGuid;
			}
		}

		public static System.Guid TypeGuid
		{
			get
			{
                // Reads the GUID from this class's own TypeGuid attribute by reflection on every
                // call; index 0 exists because the class declares that attribute.
                return ((TypeGuidAttribute)typeof(TransitionObject).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid;
			}
		}
		
		public static System.Guid NamespaceGuid
		{
			get
			{
				return GUID_POUNAMESPACE;
			}
		}

		
		public bool CheckName(string stName)
		{
			// Transition names follow the same identifier rule as CheckIdentifier.
			return CheckIdentifier(stName);
		}


		public static bool CheckIdentifier(string stText)
		{
			// The text is scanned with all four scanner flags set and accepted when matching an
			// identifier returns a positive value.
			IScanner scanner = APEnvironment.LanguageModelMgr.CreateScanner(stText, true, true, true, true);
			System.Diagnostics.Debug.Assert(scanner != null);
			IToken identifier;
			return scanner.Match(TokenType.Identifier, true, out identifier) > 0;
		}

        /// <summary>
        /// Renaming needs no work here, because the name is read from the meta object each time
        /// text is generated.
        /// </summary>
        public void HandleRenamed()
        {
        }

        public string GetImplicitDeclarationSnippet()
        {
            string beginImplicit = string.Empty;
            string endImplicit = string.Empty;
            if (APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 4, 3, 0))
            {
                beginImplicit = "{implicit on}\r\n";
                endImplicit = "{implicit off}\r\n";
            }

            System.Text.StringBuilder stBuilder = new System.Text.StringBuilder();
            stBuilder.Append("VAR\r\n");
            stBuilder.Append("{messageguid '" + _metaObject.ObjectGuid.ToString() + "'}\r\n");
            stBuilder.Append("{attribute 'property'}\r\n");
            stBuilder.Append("{attribute 'transition'}\r\n");
            if (APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 11, 10))
            {
                TransitionMonitoringProperty monitoringProp = GetMonitoringProperty();
                // The monitoring attribute is written only when monitoring is enabled;
                // MonitoringByCall chooses 'call', otherwise 'variable' is used.
                if (monitoringProp.EnableMonitoring)
                {
                    if (monitoringProp.MonitoringByCall)
                    {
                        stBuilder.Append("{attribute 'monitoring' := 'call'}\r\n");
                    }
                    else 
                    {
                        stBuilder.Append("{attribute 'monitoring' := 'variable'}\r\n");
                    }
                }
            }
            if (APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 10, 0) && Implementation is ISTImplementationObject)
            {
                // Attributes written at the top of an ST body are repeated here so that the
                // declaration carries them too.
                stBuilder.Append(GetAdditionalAttributesFromBody());
            }

            stBuilder.Append(beginImplicit);
            stBuilder.Append(GetDeclaration());
            stBuilder.Append(";\r\nEND_VAR\r\n");
            stBuilder.Append(endImplicit);

            return stBuilder.ToString();
        }

        private string GetDeclaration()
        {
            // Example: a transition named Trans1 gives "Trans1 : BOOL".
            return string.Format("{0} : BOOL", _metaObject.Name);
        }

        /// <summary>
        /// Name of the generated getter method: Trans1 becomes __getTrans1. "Error" is returned
        /// when there is no meta object.
        /// </summary>
        private string GetLanguageModelName()
        {
            if (_metaObject == null)
                return "Error";
            return "__get" + _metaObject.Name;
        }

        private string GetAdditionalAttributesFromBody()
        {
            ILanguageModelBuilder8 builder = (ILanguageModelBuilder8)APEnvironment.LanguageModelMgr.CreateLanguageModelBuilder();
            string snippet = ((ISTImplementationObject)Implementation).TextDocument.Text;
            ISequenceStatement sequence = builder.ParseSTSnippet(snippet);
            IEnumerable<KeyValuePair<string, string>> attributes = builder.GetAttributesDefinedAtTopOfSequence(sequence);
            System.Text.StringBuilder stBuilder = new System.Text.StringBuilder();
            foreach (KeyValuePair<string, string> keyValPair in attributes)
            {
                // Example: key k with an empty value gives {attribute 'k'}, and key k with value v
                // gives {attribute 'k' := 'v'}; doubled braces in the format produce literal
                // braces.
                if (string.IsNullOrEmpty(keyValPair.Value))
                {
                    stBuilder.AppendFormat("{{attribute '{0}'}}\r\n", keyValPair.Key);
                }
                else 
                {
                    stBuilder.AppendFormat("{{attribute '{0}' := '{1}'}}\r\n", keyValPair.Key, keyValPair.Value);
                }
           }
            return stBuilder.ToString();
        }

		/// <summary>
		/// Wraps the raw method interface with implicit markers and the property and transition
		/// attributes, then appends the implementation's declaration snippet. It returns null when
		/// there is no meta object.
		/// </summary>
		private string GetLanguageModelInterface()
		{
            string stInterface = GetLanguageModelInterfaceRaw();
            if (stInterface == null)
                return null;

            string stAttributes = string.Empty;
            if (APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 3, 30))
            {
                if (Implementation is ISignatureAttribute)
                    stAttributes = (Implementation as ISignatureAttribute).SignatureAttributes;
                else if (APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 10, 0) && Implementation is ISTImplementationObject)
                {
                    stAttributes = GetAdditionalAttributesFromBody();
                }

                if (!string.IsNullOrEmpty(stAttributes))
                    stAttributes = "\r\n" + stAttributes;
            }
            string stSnippet = null;
            if (Implementation != null && APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 2, 2, 10))
            {
                stSnippet = Implementation.GetDeclarationSnippet();
            }
            if (stSnippet == null)
            {
                stSnippet = string.Empty;
            }

            // Resulting layout: {implicit on}, property, transition plus extra attributes, the
            // METHOD block, the declaration snippet, then {implicit off} on a new line.
            return "{implicit on}\r\n" +
                "{attribute 'property'}\r\n" +
                "{attribute 'transition'}" + stAttributes +
                stInterface + stSnippet + "\r\n{implicit off}";
		}

        /// <summary>
        /// Produces a METHOD returning BOOL with the transition's name as a local BOOL. For Trans1
        /// that is METHOD __getTrans1 : BOOL with VAR Trans1 : BOOL; END_VAR. The debug assertion
        /// expects the parent object to be readable.
        /// </summary>
        private string GetLanguageModelInterfaceRaw()
        {
            if (_metaObject == null)
                return null;
            System.Diagnostics.Debug.Assert(APEnvironment.ObjectMgr.GetObjectToRead(_metaObject.ProjectHandle, _metaObject.ParentObjectGuid) != null);
            return string.Format(@"
			METHOD {0} : BOOL
			VAR
				{1} : BOOL;
			END_VAR
			", GetLanguageModelName(), _metaObject.Name);
		}

		/// <summary>
		/// Body builder used below compiler 3.5.20.10. It wraps the snippet as name := snippet; and
		/// keeps that wrapped form only when it parses to exactly one non-empty statement.
		/// stExpression receives the raw snippet, cut at its last ';' on newer compilers, and
		/// becomes null when the wrapped text holds two or more non-empty statements.
		/// </summary>
		private string GetLanguageModelImplementationLegacy(out string stExpression)
		{
            stExpression = null;
            // The snippet is read before the meta object check, so Implementation must already be
            // set at this point.
            string stSnippet = Implementation.GetImplementationSnippet();
			if (_metaObject == null)
				return null;
            stExpression = stSnippet;
            string stHelp = string.Format("{0} := {1};\r\n", _metaObject.Name , stSnippet);
            GetLanguageModelImplementation3_5_2_0(ref stExpression, stSnippet, ref stHelp);
            // The wrapped assignment is parsed with all scanner flags off and
            // AllowMultipleUnderlines enabled.
            IScanner scanner = APEnvironment.LanguageModelMgr.CreateScanner(stHelp, false, false, false, false);
			scanner.AllowMultipleUnderlines = true;
			IParser parser = (IParser) APEnvironment.LanguageModelMgr.CreateParser(scanner);
			ISequenceStatement sequenceStatement = parser.ParseStatement();
			if (sequenceStatement != null)
			{
				IStatement[] aStatements = sequenceStatement.Statements;
				bool bValid = false;
				foreach (IStatement statement in aStatements)
				{
					if (!(statement is IEmptyStatement))
					{
						// Toggle: the first non-empty statement sets bValid and a second one
						// clears it and stops the loop, so bValid stays true only for exactly one
						// real statement. Example: 'T := a AND b;' gives one statement, while 'T
						// := a; x := 1;' gives two and drops the expression.
						bValid = !bValid;
						if (!bValid)
						{
							stExpression = null;
							break;
						}

					}
				}
				if (bValid) // also take a @&$&%"# invalid scanner with inner <comment> and not terminated <string> literal
				{
					stSnippet = stHelp; // implement <expression> as assignement < instancename . '<statement>' > := <expression>;
				}
			}

			// The body ends with an implicit block that copies the transition variable into the
			// method result, for example __getT := T;.
			return stSnippet + "{implicit on}\r\n" + GetLanguageModelName() + " := " + _metaObject.Name + ";\r\n{implicit off}\r\n"; ;
		}

        private static void GetLanguageModelImplementation3_5_2_0(ref string stExpression, string stSnippet, ref string stHelp)
        {
            if (APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 2, 0) ||
                APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 4, 4, 70) && !APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 0, 0))
            {
                // mindestens ELREVIA Version 3.5.2.0, d.h. Pragmata am Ende einer Expression werden unterstützt
                IScanner scanner = APEnvironment.LanguageModelMgr.CreateScanner(stSnippet, false, false, true, false);
                System.Text.StringBuilder stPragmataBuilder = new System.Text.StringBuilder();
                IToken token;
                while (scanner.GetNext(out token) == TokenType.Pragma)
                {
                    stPragmataBuilder.Append("{p " + token.Position.ToString() + "}");
                    stPragmataBuilder.Append("{" + scanner.GetPragma(token) + "}");
                }

                stHelp = stPragmataBuilder.ToString() + stHelp;

                int iIndex= stExpression.LastIndexOf(';');
                if (iIndex >= 0)
                    stExpression = stExpression.Substring(0, iIndex);
            }
        }

        /// <summary>
        /// Body builder from compiler 3.5.20.10. It may first prefix name := to a snippet that
        /// otherwise fails to precompile, parses the result, and lets LanguageModelAnalyzer report
        /// the top-level statements, any explicit assignment to the transition, a lone expression,
        /// and the text to use for analysis code.
        /// </summary>
        private string GetLanguageModelImplementation(out string stExpressionForAnalyzation)
        {
            stExpressionForAnalyzation = null;
            // As in the legacy builder, the snippet is read before the meta object check, so
            // Implementation must be set.
            string stSnippet = Implementation.GetImplementationSnippet();
            if (_metaObject == null)
                return null;

            stSnippet = MayBeAddExplicitTransitionAssignment(stSnippet, _metaObject.Name);
            ISequenceStatement2 sequenceStatement = (ISequenceStatement2) ((ILanguageModelBuilder3) APEnvironment.LanguageModelMgr.CreateLanguageModelBuilder()).ParseSTSnippet(stSnippet, true);
            LanguageModelAnalyzer analyzeVisitor = new LanguageModelAnalyzer(stSnippet, _metaObject.Name);
            sequenceStatement.AcceptVisitor(analyzeVisitor);
            stExpressionForAnalyzation = analyzeVisitor.StringForAnalyzation;

            IStatement[] aStatements = analyzeVisitor.TopLevelStatements;
            
            // A lone expression without an explicit assignment is turned into one. Example: "a AND
            // b" for T becomes "T := a AND b", followed by ';' on its own line unless the white
            // parser then reports an empty statement, in which case the semicolon is left out.
            if (analyzeVisitor.ExplicitTransitionAssignment == null && analyzeVisitor.SingleExpression != null && aStatements.Length <= 1)
            {
                // one single Expression without trailing semicolon.
                string stAssignment = _metaObject.Name + " := " + stSnippet + "\r\n;\r\n";
                if(APEnvironment.WhiteParserService.ParseStImplementation(stAssignment).Any(item => item is IWhiteEmptyStatement))
                {
                    stSnippet = _metaObject.Name + " := " + stSnippet + "\r\n";
                }
                else
                {
                    stSnippet = stAssignment;
                }
            }

            IScanner scanner = APEnvironment.LanguageModelMgr.CreateScanner(stSnippet, false, false, true, false);
            System.Text.StringBuilder stPragmataBuilder = new System.Text.StringBuilder();
            IToken token;
            while (scanner.GetNext(out token) != TokenType.Eof)
            {
                if (token.Type == TokenType.Pragma)
                {
                    stPragmataBuilder.Append("{p " + token.Position.ToString() + "}");
                    stPragmataBuilder.Append("{" + scanner.GetPragma(token) + "}");
                }
            }

            stSnippet = stPragmataBuilder.ToString() + "\r\n" + stSnippet;
            if (aStatements.Length > 1 && analyzeVisitor.ExplicitTransitionAssignment == null)
            {
                stSnippet += "\r\n{error '" + Strings.GetString("Error.ExplicitAssignmentRequired") + "'}";
            }

            return stSnippet + "{implicit on}\r\n" + GetLanguageModelName() + " := " + _metaObject.Name + ";\r\n{implicit off}\r\n"; 
        }

        /// <summary>
        /// Parses the text as statements and asks the precompile service for messages, returning
        /// true when any message has Error severity. If the service does not implement
        /// ILMPreCompileService3, the result is false.
        /// </summary>
        private bool HasPrecompileErrors(string st)
        {
            IScanner scanner = APEnvironment.LanguageModelMgr.CreateScanner(st, false, false, false, false);
            scanner.AllowMultipleUnderlines = true;
            IParser parser = (IParser)APEnvironment.LanguageModelMgr.CreateParser(scanner);
            ISequenceStatement sequenceStatement = parser.ParseStatement();
            ILMPreCompileService3 prcSvc = APEnvironment.LMServiceProvider.PreCompileService as ILMPreCompileService3;
            if (prcSvc != null)
            {
                IEnumerable<IMessage> messages = prcSvc.GetExprementMessages(sequenceStatement);
                return messages.Any(msg => msg.Severity == Severity.Error);
            }
            return false;
        }

        // Security Check: If after this function this transition is still implicitly assigned
        // then the original snippet snippet had precompile errors, which are just silently removed
        // when doing the *explicit* assignment test.
        // This is to make sure that the insertion of the explicit assignment does not change the original
        // program semantics.
        private string MayBeAddExplicitTransitionAssignment(string stOrig, string stTransitionName)
        {
            // Two wrappings are tried: name := orig, and the same with ';' on a new line. The
            // original is kept when it precompiles cleanly or when both wrappings fail; otherwise
            // the first passing wrapping wins. Example: if orig fails, form 1 fails and form 2
            // passes, then the form ending in a new-line semicolon is returned.
            string explicitTransitionAssignment = stTransitionName + " := " + stOrig;
            string explicitTransitionAssignment2 = explicitTransitionAssignment + "\r\n;";
            bool bOrigHasErrors = HasPrecompileErrors(stOrig);
            bool bExplicitTransitionAssignment1HasErrors = HasPrecompileErrors(explicitTransitionAssignment);
            bool bExplicitTransitionAssignment2HasErrors = HasPrecompileErrors(explicitTransitionAssignment2);
            if (!bOrigHasErrors)
            { // switch off silent error recovery mechanism, just in case
                return stOrig; 
            }
            if (bExplicitTransitionAssignment1HasErrors && bExplicitTransitionAssignment2HasErrors)
            { // both alternatives have errors: means that the user snippet already contained a transition assignment to the current transition: do use, since it explicitly states his intention
                return stOrig;
            }
            if (!bExplicitTransitionAssignment1HasErrors)
            { // add explicit assignment: just the expression
                return explicitTransitionAssignment;
            }
            else
            { // add explict empty expression 
                return explicitTransitionAssignment2;
            }

        }


        /// <summary>
        /// Gets the returned string as ECL.
        /// </summary>
        /// <returns></returns>
        public string GetLanguageModel()
        {
            if (_metaObject == null)
            {
                throw new InvalidOperationException("This object does not belong to a meta object.");
            }

            // Produces a language-model element with optional application-id, plclogic-id and
            // library-id attributes. It holds one method element with id, pou-id, name and
            // interface, plus a body whenever a body text is produced.
            Guid typesParentGuid, appGuid, devGuid;
            GetGuidsOfParentObjects(out typesParentGuid, out appGuid, out devGuid);

			StringWriter sw = new StringWriter();
			XmlTextWriter xmlTextWriter = new XmlTextWriter(sw);

            xmlTextWriter.WriteStartElement("language-model");
            // An empty GUID means that level is missing or of neither type, so the attribute is
            // left out.
            if (appGuid != Guid.Empty)
			{
                xmlTextWriter.WriteAttributeString("application-id", appGuid.ToString());
			}
            if (devGuid != Guid.Empty)
			{
                xmlTextWriter.WriteAttributeString("plclogic-id", devGuid.ToString());
			}
            IProject prj = APEnvironment.Engine.Projects.GetProjectByHandle(_metaObject.ProjectHandle);
            System.Diagnostics.Debug.Assert(prj != null);
            // Library projects additionally carry their project id; prj is checked for null only
            // by a debug assertion.
            if (prj.Library)
            {
                xmlTextWriter.WriteAttributeString("library-id", prj.Id);
            }
			
			xmlTextWriter.WriteStartElement("method");
			xmlTextWriter.WriteAttributeString("id", XmlConvert.ToString(_metaObject.ObjectGuid)); 
            xmlTextWriter.WriteAttributeString("pou-id", XmlConvert.ToString(typesParentGuid));
			xmlTextWriter.WriteAttributeString("name", GetLanguageModelName());
			xmlTextWriter.WriteElementString("interface", GetLanguageModelInterface());

            string stExpressionForAnalyzation;
            string stRet;
            // The body builder is chosen by compiler version, and both report the expression to
            // analyze through the out parameter.
            if (APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 20, 10))
            {
                stRet = GetLanguageModelImplementation(out stExpressionForAnalyzation);
            }
            else
            {
                stRet = GetLanguageModelImplementationLegacy(out stExpressionForAnalyzation);
            }
            if (stRet != null)
            {
                if (APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 2, 0))
                {
                    stRet += GetAnalyzationLanguageModel(stExpressionForAnalyzation);
                }
                xmlTextWriter.WriteElementString("body", stRet);
            }
            xmlTextWriter.WriteEndElement();
            
            xmlTextWriter.WriteEndElement();

			// Closing the writer flushes the pending XML into the StringWriter before its text is
			// read.
			xmlTextWriter.Close();

			return sw.ToString();
        }

        /// <summary>
        /// Walks up at most two levels. The parent gives the POU GUID, and the grandparent's type
        /// decides whether its GUID counts as the application or the logic-object GUID. Any value
        /// whose level is missing, or whose grandparent is of neither type, stays Guid.Empty.
        /// </summary>
        private void GetGuidsOfParentObjects(out Guid pouGuid, out Guid appGuid, out Guid devGuid)
        {
            appGuid = devGuid = pouGuid = System.Guid.Empty;
            if (_metaObject.ParentObjectGuid != Guid.Empty)
            {
                IMetaObjectStub stub = APEnvironment.ObjectMgr.GetMetaObjectStub(_metaObject.ProjectHandle, _metaObject.ParentObjectGuid);
                System.Diagnostics.Debug.Assert(stub != null);
                pouGuid = stub.ObjectGuid;
                if (stub.ParentObjectGuid != Guid.Empty)
                {
                    IMetaObjectStub parent = APEnvironment.ObjectMgr.GetMetaObjectStub(_metaObject.ProjectHandle, stub.ParentObjectGuid);
                    System.Diagnostics.Debug.Assert(parent != null);
                    if (typeof(PELTELOR.ElreVia.ApplicationObject.IApplicationObject).IsAssignableFrom(parent.ObjectType))
                    {
                        appGuid = parent.ObjectGuid;
                    }
                    else if (typeof(PELTELOR.ElreVia.PlcLogicObject.IPlcLogicObject).IsAssignableFrom(parent.ObjectType))
                    {
                        devGuid = parent.ObjectGuid;
                    }
                }
            }
        }

        private const string ANALYZATIONCODE = @"
{{implicit on}}
{{IF defined(variable: __AnalyzeExpression) AND defined(variable: SFCErrorAnalyzation) AND defined(variable: SFCError)}}
__AnalyzeExpression(InputExp := {0}, DoAnalyze := SFCError, OutString => SFCErrorAnalyzation);
{{END_IF}}
{{IF defined(variable: __AnalyzeExpressionTable) AND defined(variable: SFCErrorAnalyzationTable) AND defined(variable: SFCError)}}
__AnalyzeExpressionTable(InputExp := {0}, DoAnalyze := SFCError, OutTable => SFCErrorAnalyzationTable);
{{END_IF}}
{{implicit off}}
";
        /// <summary>
        /// Adds {1}, the getter method name. When the step variables exist, analysis runs only
        /// while the current step is the error step and the transition result is false.
        /// </summary>
        private const string ANALYZATIONCODE_GE_35170 = @"
{{implicit on}}
{{IF defined(variable: __AnalyzeExpression) AND defined(variable: SFCErrorAnalyzation) AND defined(variable: SFCError)}}
{{IF defined(variable: SFCCurrentStep) AND defined(variable: SFCErrorStep)}}
IF SFCCurrentStep = SFCErrorStep AND NOT {1} THEN
__AnalyzeExpression(InputExp := {0}, DoAnalyze := SFCError, OutString => SFCErrorAnalyzation);
END_IF
{{ELSE}}
__AnalyzeExpression(InputExp := {0}, DoAnalyze := SFCError, OutString => SFCErrorAnalyzation);
{{END_IF}}
{{END_IF}}
{{IF defined(variable: __AnalyzeExpressionTable) AND defined(variable: SFCErrorAnalyzationTable) AND defined(variable: SFCError)}}
{{IF defined(variable: SFCCurrentStep) AND defined(variable: SFCErrorStep)}}
IF SFCCurrentStep = SFCErrorStep AND NOT {1} THEN
__AnalyzeExpressionTable(InputExp := {0}, DoAnalyze := SFCError, OutTable => SFCErrorAnalyzationTable);
END_IF
{{ELSE}}
__AnalyzeExpressionTable(InputExp := {0}, DoAnalyze := SFCError, OutTable => SFCErrorAnalyzationTable);
{{END_IF}}
{{END_IF}}
{{implicit off}}
";


      
        /// <summary>
        /// Returns an empty string for a null expression; otherwise the template is picked by
        /// compiler 3.5.17.0. Example: for expression a AND b and transition T, {0} becomes a AND b
        /// and {1} becomes __getT.
        /// </summary>
        internal string GetAnalyzationLanguageModel(string stExpression)
        {
            if (stExpression == null)
            {
                return string.Empty;
            }
            else if (APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 17, 0))
            {
                return string.Format(ANALYZATIONCODE_GE_35170, stExpression, GetLanguageModelName());
            }
            return string.Format(ANALYZATIONCODE, stExpression);
        }

        internal string FindExpressionForAnalyzation(string stSnippet)
        {
            if (string.IsNullOrEmpty(stSnippet)) return null;

            string stExpressionForAnalyzation = null;
            foreach (IWhiteStatement whStatement in APEnvironment.WhiteParserService.ParseStImplementation(stSnippet))
            {
                if (whStatement is IWhiteEmptyStatement || whStatement is IWhitePragmaStatement || whStatement is IWhiteCommentStatement ||
                    whStatement is IWhiteDocuCommentStatement || whStatement is IWhiteFinalStatement)
                    continue;
                if (stExpressionForAnalyzation != null) return null; // two statements found
                stExpressionForAnalyzation = whStatement.ToString();
            }
            if (stExpressionForAnalyzation == null) return null; // no statement found
            IScanner scanner = APEnvironment.LanguageModelMgr.CreateScanner(stExpressionForAnalyzation, false, false, false, false);
            IParser parser = (IParser)APEnvironment.LanguageModelMgr.CreateParser(scanner);
            IExpression expr = ((IParser2)parser).ParseExpression();
            // An assignment such as T := a AND b is reduced to its right-hand side, a AND b.
            IAssignmentExpression assign = expr as IAssignmentExpression;
            if (assign != null)
                expr = assign.RValue;
            if (expr == null)
                return null;
            return expr.ToString();
        }

        #endregion

        #region IObject
        /// <summary>
        /// Only the parent object is reported for update; the meta object is checked only by a
        /// debug assertion.
        /// </summary>
        public System.Guid[] ObjectsToUpdate 
		{
			get 
			{ 
				System.Diagnostics.Debug.Assert(_metaObject != null);
                return new Guid[] { _metaObject.ParentObjectGuid };
			}
		}

		public bool CanRename
		{
			get
			{
				return true;
			}
		}


        #endregion

        #region IEmbeddedObject

		/// <summary>
		/// Position queries are passed to the implementation through an IEmbeddedObject cast.
		/// </summary>
		public string GetPositionText(long nPosition)
		{
			if (_implementation == null)
				return null;
            return ((IEmbeddedObject)_implementation).GetPositionText(nPosition);
		}

		public string GetContentString(ref long nPosition, ref int nLength, bool bWord)
		{
			if (_implementation == null)
				return null;
			return ((IEmbeddedObject)_implementation).GetContentString(ref nPosition, ref nLength, bWord);
		}

        #endregion

        #region IUniqueIdProvider
        /// <summary>
        /// Persistence hook: saving stores the generator's state as a string, and loading restores
        /// that string into the existing _idGen.
        /// </summary>
        [DefaultSerialization("UniqueIdGenerator")]
        [StorageVersion(STORAGEVERSION_UNIQUEIDGENERATOR)]
        [DefaultDuplication(DuplicationMethod.ByValue)]
        string UniqueIdGeneratorString { get { return _idGen.StoreToString(); } set { _idGen.RestoreFromString(value); } }
        public IUniqueIdGenerator UniqueIdGenerator { get { return _idGen;}}
        #endregion

        #region IPropertyConditionProvider
        /// <summary>
        /// These property-dialog switches are fixed to true.
        /// </summary>
        public bool ShowPropertiesDialog { get { return true; } }
		public bool ExcludeFromBuildEnabled { get { return true; } }
		public bool ExternalEnabled { get { return true; } }
		public bool EnableSystemCallEnabled { get { return true; } }
		public bool LinkAlwaysEnabled { get { return true; } }
		/// <summary>
		/// Read from the OEM customization value AllowDefinesInInterface under
		/// LanguageModelManager; a missing or unparsable value leaves bSet false.
		/// </summary>
		public bool CompilerDefinesEnabled 
        { 
            get 
            {
                bool bSet;
                bool.TryParse(APEnvironment.Engine.OEMCustomization.GetStringValue("LanguageModelManager", "AllowDefinesInInterface"), out bSet);
                return bSet;
            } 
        }
        #endregion

        #region IObjectHierarchy
        /// <summary>
        /// Hierarchy rules are shared through Common.
        /// </summary>
        public bool AcceptsChildObject(System.Type childObjectType)
		{
			return Common.AcceptsChildObject(childObjectType);
		}
		
		public bool AcceptsParentObject(PELTELOR.ElreVia.Core.Objects.IObject parentObject)
		{
			return Common.AcceptsParentObject(parentObject);
		}
		
		public int CheckRelationships(PELTELOR.ElreVia.Core.Objects.IObject parentObject, PELTELOR.ElreVia.Core.Objects.IObject[] childObjects)
		{
			return Common.CheckRelationships(parentObject, childObjects);
		}
        #endregion
        #region IFindReplace

        /// <summary>
        /// Null when the implementation is missing or does not implement IFindReplace.
        /// </summary>
        public SearchableTextBlock[] GetSearchableTextBlocks()
        {
            IFindReplace findReplace = _implementation as IFindReplace;
            if (findReplace == null)
                return null;
            return findReplace.GetSearchableTextBlocks();
        }

		#endregion
		#region IFindReplace2

		/// <summary>
		/// Uses one of two routes. The first is a direct IFindReplace2 call. The second applies
		/// when the implementation only offers GetSearchableTextBlocks as a generic function: an
		/// XML request is sent and the reply is parsed back into blocks. Null is returned when
		/// neither applies.
		/// </summary>
		public SearchableTextBlock[] GetSearchableTextBlocks(long nPosition, int nLength)
		{
            SearchableTextBlock[] blocks = null;
            if (_implementation != null
                && _implementation is IFindReplace2)
            {
                blocks = ((IFindReplace2)_implementation).GetSearchableTextBlocks(nPosition, nLength);
            }
            // Remoting is not supported by AddOnServices compilation: IGenericInterfaceExtensionProvider can
            // access to global AP variables.
            else if (_implementation != null
                && _implementation is IGenericInterfaceExtensionProvider
                && ((IGenericInterfaceExtensionProvider)_implementation).IsFunctionAvailable("GetSearchableTextBlocks"))
            {
                // Request shape: an Input root with nPosition and nLength children, which is the
                // shape CallFunction below reads.
                XmlDocument functionData = new XmlDocument();
                functionData.AppendChild(functionData.CreateElement("Input"));
                functionData.DocumentElement.AppendChild(functionData.CreateElement("nPosition"));
                functionData.DocumentElement["nPosition"].InnerText = nPosition.ToString();
                functionData.DocumentElement.AppendChild(functionData.CreateElement("nLength"));
                functionData.DocumentElement["nLength"].InnerText = nLength.ToString();
                XmlDocument functionReturnData = ((IGenericInterfaceExtensionProvider)_implementation).CallFunction("GetSearchableTextBlocks", functionData);
                List<SearchableTextBlock> listBlocks = new List<SearchableTextBlock>();
                // Only SearchableTextBlock elements count. A missing Text, PositionIds or
                // PositionOffsets element gives null, and ids or offsets that fail to parse are
                // skipped.
                foreach (XmlNode node in functionReturnData.DocumentElement.ChildNodes)
                {
                    if (node is XmlElement
                        && node.Name == "SearchableTextBlock")
                    {
                        SearchableTextBlock block = new SearchableTextBlock();
                        block.Text = ((XmlElement)node)["Text"] != null ? ((XmlElement)node)["Text"].InnerText : null;
                        if (((XmlElement)node)["PositionIds"] != null)
                        {
                            List<long> listIds = new List<long>();
                            foreach (XmlNode idNode in ((XmlElement)node)["PositionIds"].ChildNodes)
                            {
                                long lId;
                                if (idNode is XmlElement
                                    && idNode.Name == "PositionId"
                                    && long.TryParse(((XmlElement)idNode).InnerText, out lId))
                                {
                                    listIds.Add(lId);
                                }
                            }
                            block.PositionIds = listIds.ToArray();
                        }
                        else
                        {
                            block.PositionIds = null;
                        }
                        if (((XmlElement)node)["PositionOffsets"] != null)
                        {
                            List<int> listOffsets = new List<int>();
                            foreach (XmlNode offsetNode in ((XmlElement)node)["PositionOffsets"].ChildNodes)
                            {
                                int iOffset;
                                if (offsetNode is XmlElement
                                    && offsetNode.Name == "PositionOffset"
                                    && int.TryParse(((XmlElement)offsetNode).InnerText, out iOffset))
                                {
                                    listOffsets.Add(iOffset);
                                }
                            }
                            block.PositionOffsets = listOffsets.ToArray();
                        }
                        else
                        {
                            block.PositionOffsets = null;
                        }
                        listBlocks.Add(block);
                    }
                }
                blocks = listBlocks.ToArray();
            }
            return blocks;
		}
        #endregion

        #region IFindReplace

        /// <summary>
        /// Storage versions referenced by the class and property attributes above.
        /// </summary>
        private const string STORAGEVERSION               = "3.3.0.0";
		private const string STORAGEVERSION_IMPLEMENTATION = "3.3.0.0";
        private const string STORAGEVERSION_UNIQUEIDGENERATOR = "3.3.0.0";

		/// <summary>
		/// The replacement is skipped without notice when the implementation does not implement
		/// IFindReplace.
		/// </summary>
		public void Replace(long nPosition, int nLength, string stReplacement)
		{
            IFindReplace findReplace = _implementation as IFindReplace;
            if(findReplace != null)
                findReplace.Replace(nPosition, nLength , stReplacement);
		}

        #endregion


        #region IGenericInterfaceExtensionProvider
        /// <summary>
        /// The three event members forward to the base provider created with this object.
        /// </summary>
        public void RaiseEvent(string stEvent, XmlDocument eventData)
        {
            if (_baseGenericInterfaceExtensionProvider != null)
                _baseGenericInterfaceExtensionProvider.RaiseEvent(stEvent, eventData);
            else
                throw new NotImplementedException();
        }

        public void AttachToEvent(string stEvent, GenericEventDelegate callback)
        {
            if (_baseGenericInterfaceExtensionProvider != null)
                _baseGenericInterfaceExtensionProvider.AttachToEvent(stEvent, callback);
            else
                throw new NotImplementedException();
        }

        public void DetachFromEvent(string stEvent, GenericEventDelegate callback)
        {
            if (_baseGenericInterfaceExtensionProvider != null)
                _baseGenericInterfaceExtensionProvider.DetachFromEvent(stEvent, callback);
            else
                throw new NotImplementedException();
        }

        /// <summary>
        /// Only GetSearchableTextBlocks is offered, and a null name throws ArgumentNullException.
        /// </summary>
        public bool IsFunctionAvailable(string stFunction)
        {
            if (stFunction == null)
                throw new ArgumentNullException("stFunction");
            else if (stFunction == "GetSearchableTextBlocks")
                return true;
            return false;
        }

        /// <summary>
        /// Serves GetSearchableTextBlocks by reading nPosition and nLength, calling the overload
        /// above, and writing each block under Output in the shape that overload's XML reader
        /// expects. Other function names give an empty Output. Missing or non-numeric inputs make
        /// Parse throw.
        /// </summary>
        public XmlDocument CallFunction(string stFunction, XmlDocument functionData)
        {
            if (stFunction == null)
                throw new ArgumentNullException("stFunction");
            else if (functionData == null)
                throw new ArgumentNullException("functionData");
            XmlDocument functionReturnData = new XmlDocument();
            functionReturnData.AppendChild(functionReturnData.CreateElement("Output"));
            if (stFunction == "GetSearchableTextBlocks")
            {
                long nPosition = long.Parse(functionData.DocumentElement["nPosition"].InnerText);
                int nLength = int.Parse(functionData.DocumentElement["nLength"].InnerText);
                SearchableTextBlock[] blocks = GetSearchableTextBlocks(nPosition, nLength);
                if (blocks != null)
                {
                    foreach (SearchableTextBlock block in blocks)
                    {
                        XmlElement element = functionReturnData.CreateElement("SearchableTextBlock");
                        functionReturnData.DocumentElement.AppendChild(element);
                        // Null members are left out, which the reader maps back to null.
                        if (block.Text != null)
                        {
                            XmlElement textElement = functionReturnData.CreateElement("Text");
                            element.AppendChild(textElement);
                            textElement.InnerText = block.Text;
                        }
                        if (block.PositionIds != null)
                        {
                            XmlElement positionIdsElement = functionReturnData.CreateElement("PositionIds");
                            element.AppendChild(positionIdsElement);
                            foreach (long lId in block.PositionIds)
                            {
                                XmlElement positionIdElement = functionReturnData.CreateElement("PositionId");
                                positionIdsElement.AppendChild(positionIdElement);
                                positionIdElement.InnerText = lId.ToString();
                            }
                        }
                        if (block.PositionOffsets != null)
                        {
                            XmlElement positionOffsetsElement = functionReturnData.CreateElement("PositionOffsets");
                            element.AppendChild(positionOffsetsElement);
                            foreach (int nOffset in block.PositionOffsets)
                            {
                                XmlElement positionOffsetElement = functionReturnData.CreateElement("PositionOffset");
                                positionOffsetsElement.AppendChild(positionOffsetElement);
                                positionOffsetElement.InnerText = nOffset.ToString();
                            }
                        }
                    }
                }
            }
            return functionReturnData;
        }
        #endregion
        #region ISupportRefactoring

        /// <summary>
        /// Refactoring support and execution go through the helper, with the implementation as the
        /// only embedded object.
        /// </summary>
        public bool Supports(Type operation)
        {
            return RefactoringHelper.CheckRefactoringSupportForEmbeddedObjects(operation, new[] { Implementation });
        }

        public bool Perform(RefactoringExecutionPerformerEventArgs refactoringEvent, ICrossRefCollection crossReferences)
        {
            return RefactoringHelper.PerformRefactoringForEmbeddedObjects(refactoringEvent, crossReferences, new[] { Implementation });
        }
        #endregion
        #region IRefactoringCommandContext

        /// <summary>
        /// With a meta object, the context is a transition identified by its parent GUID and its
        /// own name; without one, it is NoContext with empty values.
        /// </summary>
        public RefactoringContextType GetRefactoringContext(out Guid signatureGuid, out string stDescription)
        {
            if (_metaObject != null)
            {
                signatureGuid = _metaObject.ParentObjectGuid;
                stDescription = _metaObject.Name;
                return RefactoringContextType.Transition;
            }
            else
            {
                signatureGuid = System.Guid.Empty;
                stDescription = string.Empty;
                return RefactoringContextType.NoContext;
            }
        }
        #endregion

        /// <summary>
        /// Returns the monitoring property stored on the meta object, or a new default instance
        /// when none is found, so the result is never null.
        /// </summary>
        public TransitionMonitoringProperty GetMonitoringProperty()
        {
            TransitionMonitoringProperty monitoringProperty = null;
            if (_metaObject != null)
                monitoringProperty = _metaObject.GetProperty(TransitionMonitoringProperty.Guid) as TransitionMonitoringProperty;
            if (monitoringProperty == null)
                monitoringProperty = new TransitionMonitoringProperty();
            return monitoringProperty;
        }
        #region privat Implementierung
        /// <summary>
        /// Points the implementation's OwnerObject at this instance; it runs after each assignment
        /// to either MetaObject or Implementation.
        /// </summary>
        private void UpdateImplementation()
		{
			if (_implementation != null)
			{
                _implementation.OwnerObject = this;
			}
		}
		#endregion
	}
}
