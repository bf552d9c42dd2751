/*
 * Builds the tooltip content for a signature: a declaration header line, then optionally a
 * library-path line and an italic comment line, and then one four-cell parameter line per shown
 * variable (scope, bold name, type, italic comment). The plain lookup also adds a trailing return
 * line. There are two entry points, one for FB_Init and one for a general access path. Each gets
 * the signature through a base-class lookup and returns null when none is found. Both then share
 * the same private helpers in the same order. The private constructor makes the static Instance
 * the only object.
 */
namespace PELTELOR.ElreVia.IECTextEditor
{
	using PELTELOR.ElreVia.Controls.Controls;
	using PELTELOR.ElreVia.Core.LanguageModel;
	using PELTELOR.ElreVia.Utilities;
	using System;
	using System.Drawing;
	using System.Linq;

	/// <summary>
	/// Builds the <c>QuickTipData</c> shown for a signature: header lines with the declaration, library path and comment, and one parameter line per variable.
	/// </summary>
	internal sealed class QuickTipBuilder : AbstractFB_InitSupportingBuilder
	{
		private QuickTipBuilder()
		{
		}

		internal static QuickTipBuilder Instance { get; } = new QuickTipBuilder();

		internal QuickTipData GetQuickTipDataFBInit(Guid gdObject, string stAccessPath)
		{
			// pcc is kept because AddSignature needs it to look up the parent signature's name.
			ISignature theSignature = DetermineFBInitSignature(gdObject, stAccessPath, out IPreCompileContext pcc);

			if (theSignature != null)
			{
				QuickTipData quickTipData = new QuickTipData();
				AddSignature(theSignature, pcc, quickTipData);

				AddSignatureCommentIfExists(theSignature, quickTipData);

				//iterate through all variables of the signature
				foreach (IVariable var in theSignature.All)
				{
					// FB_Init's default parameters, the default output and implicit inputs are
					// hidden here. Every other variable still goes through AddVariable's scope
					// check, so one with no input, return-value or in-out flag adds no line.
					if (!IsDefaultFB_InitParameter(var) && !IsDefaultVarOutput(var, theSignature) &&
						!var.HasAttribute(CompileAttributes.ATTRIBUTE_IMPLICIT_INPUT))
					{
						AddVariable(var, quickTipData);
					}
				}
				return quickTipData;
			}
			return null;
		}

		private void AddSignature(ISignature sign, IPreCompileContext pcc, QuickTipData quickTipData)
		{
			LStringBuilder stbHeaderLine = new LStringBuilder();

			// Only the listed POU kinds get a keyword, and any other kind starts the line directly
			// with the (possibly qualified) name.
			switch (sign.POUType)
			{
				case Operator.optypeDUT:      /*type */    stbHeaderLine.Append("TYPE "); break;
				case Operator.optypeFB:      /*FUNCTION_BLOCK */    stbHeaderLine.Append("FUNCTION_BLOCK "); break;
				case Operator.optypeProgram: /*program */    stbHeaderLine.Append("PROGRAM "); break;
				case Operator.optypeFunction: /*function */    stbHeaderLine.Append("FUNCTION "); break;
				case Operator.optypeGVL: /*GVL */    stbHeaderLine.Append("VAR_GLOBAL "); break;
				case Operator.optypeAccessVariables: /*access variables */    stbHeaderLine.Append("VAR_ACCESS "); break;
				case Operator.optypeConfigurationVariables: /*configuration variables */    stbHeaderLine.Append("VAR_CONFIG "); break;
				case Operator.optypeMethod: /*method */    stbHeaderLine.Append("METHOD "); break;
				case Operator.optypeAction: /*action */    stbHeaderLine.Append("ACTION "); break;
				case Operator.optypeProperty: /*property */    stbHeaderLine.Append("PROPERTY "); break;
			}
			// A child such as a method is shown qualified by its parent, but only when the parent
			// signature can be resolved; otherwise the bare name is used.
			if (sign.ParentObjectGuid != Guid.Empty)
			{
				ISignature theParent = ((ICompileContextCommon)pcc).GetSignature(sign.ParentObjectGuid);
				if (theParent != null)
				{
					stbHeaderLine.Append(theParent.OrgName + ".");
				}
			}
			stbHeaderLine.Append(sign.OrgName);
			IType theTypeFoundInSignature = null;
			// The type comes from the first variable whose name equals the signature's name,
			// ignoring case. For example, method Calc in Pump with a variable "calc" gives "METHOD
			// Pump.Calc: " followed by that variable's type text, and with no such variable there
			// is no colon part.
			foreach (IVariable v in sign.All)
			{
				if (string.Equals(v.Name, sign.Name, StringComparison.OrdinalIgnoreCase))
				{
					theTypeFoundInSignature = v.Type;
					break;
				}
			}
			if (theTypeFoundInSignature != null)
			{
				stbHeaderLine.Append(": ");
				stbHeaderLine.Append(theTypeFoundInSignature.ToString());
			}

			//add the format line with the signature first
			QuickTipHeaderLine headerLine = new QuickTipHeaderLine(stbHeaderLine.ToString(), FontStyle.Regular);
			quickTipData.AddHeaderLine(headerLine);
		}

		private void AddSignatureCommentIfExists(ISignature sign, QuickTipData quickTipData)
		{
			if (sign.HasAttribute("''DOCU__COMMENT") || sign.HasAttribute("''NORMAL__COMMENT"))
			{
				string stCommentValue;
				// When both attributes exist, the documentation comment wins over the normal one.
				if (sign.HasAttribute("''DOCU__COMMENT"))
				{
					stCommentValue = sign.GetAttributeValue("''DOCU__COMMENT");
				}
				else
				{
					stCommentValue = sign.GetAttributeValue("''NORMAL__COMMENT");
				}

				// An attribute that is present but empty falls back to the signature's own
				// Comment, if it implements ISignature3; if that is empty too, no line is added.
				if (string.IsNullOrEmpty(stCommentValue))
				{
					stCommentValue = (sign as ISignature3)?.Comment;
				}

				if (!string.IsNullOrEmpty(stCommentValue))
				{
					// Summary tags are dropped and line breaks and tabs become spaces, so the
					// comment fits on one tooltip line before runs of spaces are collapsed.
					stCommentValue = stCommentValue.Replace("<summary>", string.Empty).Replace("</summary>", string.Empty).Replace('\r', ' ').Replace('\n', ' ').Replace('\t', ' ');

					stCommentValue = NormalizeAndTrimMultiWhiteSpaces(stCommentValue);

					//adding a second line with comment if there is some, this time with italic
					QuickTipHeaderLine commentLine = new QuickTipHeaderLine(stCommentValue, FontStyle.Italic);
					quickTipData.AddHeaderLine(commentLine);
				}
			}
		}

		private string GetVariableScope(IVariable var, out bool bIsInput)
		{
			// The return-value flag is what counts as output here. bIsInput is set even when the
			// method returns early for a variable-length array.
			bIsInput = var.GetFlag(VarFlag.VARFLAG_INPUT);
			bool bIsOutput = var.GetFlag(VarFlag.VARFLAG_RETVAL);
			bool bIsInOut = var.GetFlag(VarFlag.VARFLAG_VARINOUT);
			string stScope = null;
			if (bIsInput || bIsOutput || bIsInOut)
			{
				// A variable-length array keeps its declared scope in an attribute, and "Inout" or
				// "Input" decide directly. Any other value falls through to the flag checks below.
				if (bIsInput && var.HasAttribute(CompileAttributes.ATTRIBUTE_VARIABLE_LENGTH_ARRAY) && var.HasAttribute("variable_length_array_original_scope"))
				{
					switch (var.GetAttributeValue("variable_length_array_original_scope"))
					{
						case "Inout": return "VAR_IN_OUT";
						case "Input": return "VAR_INPUT";
					}
				}

				// In-out takes precedence over input, which takes precedence over output. With
				// none of the three flags the result stays null.
				if (bIsInOut)
				{
					stScope = "VAR_IN_OUT";
				}
				else if (bIsInput)
				{
					stScope = "VAR_INPUT";
				}
				else
				{
					stScope = "VAR_OUTPUT";
				}
			}
			return stScope;
		}

		private void AddVariable(IVariable var, QuickTipData quickTipData)
		{
			string stScope = GetVariableScope(var, out bool bIsInput);
			if (string.IsNullOrEmpty(stScope))
				return;

			QuickTipParameterLine parameterLine = new QuickTipParameterLine();
			// The line is attached before its cells are filled, and every line gets exactly four
			// cells in the order scope, name, type, comment.
			quickTipData.AddParameterLine(parameterLine);
			string stComment = string.Empty;
			if (var.Comment != null)
			{
				stComment = var.Comment;
				stComment = stComment.Replace("<summary>", string.Empty).Replace("</summary>", string.Empty).Replace('\r', ' ').Replace('\n', ' ').Replace('\t', ' ');

				stComment = NormalizeAndTrimMultiWhiteSpaces(stComment);
			}
			parameterLine.AddParameterCell(new QuickTipParameterCell(stScope, FontStyle.Regular));
			parameterLine.AddParameterCell(new QuickTipParameterCell(var.OrgName, FontStyle.Bold));

			bool isVarLengthArr = var.HasAttribute(CompileAttributes.ATTRIBUTE_VARIABLE_LENGTH_ARRAY);

			string stType = var.Type == null ? string.Empty : var.Type.ToString();
			if (bIsInput && var.Initial != null && APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 16, 0))
				stType += " := " + var.Initial.ToString() + ";";
			else if (isVarLengthArr)
			{
				// A non-empty attribute value replaces the type text entirely.
				string stValVarLengthArr = var.GetAttributeValue(CompileAttributes.ATTRIBUTE_VARIABLE_LENGTH_ARRAY);
				if (!string.IsNullOrEmpty(stValVarLengthArr))
					stType = stValVarLengthArr;
			}

			parameterLine.AddParameterCell(new QuickTipParameterCell(stType, FontStyle.Regular));
			parameterLine.AddParameterCell(new QuickTipParameterCell(stComment, FontStyle.Italic));
		}

		/// <summary>
		/// Try to determine the signature and if the signature is found, build a <c>QuickTipData</c> and fill it.
		/// </summary>
		/// <param name="gdObject">the object the access path belongs to</param>
		/// <param name="accessPath">the access path of the token under the mouse</param>
		/// <param name="sign">the signature found, or null</param>
		/// <returns>the computed <c>QuickTipData</c> object or null if the signature can not been found.</returns>
		internal QuickTipData GetQuickTipData(Guid gdObject, string accessPath, out ISignature sign)
		{
			sign = null;
			// sign is assigned by DetermineSignature. pcc is needed for the parent lookup and the
			// identifier infos supply the variables to list.
			DetermineSignature(gdObject, accessPath, out sign, out IPreCompileContext11 pcc, out IIdentifierInfo[] ppIIdentifierInfo);
			if (sign == null)
			{
				return null;
			}

			QuickTipData result = new QuickTipData();
			AddSignature(sign, pcc, result);

			//add the library path if exists below the declaration line
			if (!string.IsNullOrEmpty(sign.LibraryPath))
			{
				QuickTipHeaderLine libraryLine = new QuickTipHeaderLine(sign.LibraryPath, FontStyle.Regular);
				result.AddHeaderLine(libraryLine);
			}

			AddSignatureCommentIfExists(sign, result);

			// iterate through all variables of the signature
			ISignature sigTemp = sign;

			// Variables are listed in declaration order, by their index in the signature's All. A
			// variable not found there gets index -1 and sorts first.
			foreach (var var in ppIIdentifierInfo.Select(ii => ii.Variable).OrderBy(x => Array.IndexOf(sigTemp.All, x)))
			{
				// Default outputs are left out here and handled afterwards by AddReturnValue, so
				// the return line always comes last.
				if (var != null && !IsDefaultVarOutput(var, sign))
				{
					AddVariable(var, result);
				}
			}

			//add return value if signature has
			AddReturnValue(sign, result);

			return result;
		}

		private void AddReturnValue(ISignature sign, QuickTipData result)
		{
			foreach (var var in sign.All)
			{
				if (var != null && IsDefaultVarOutput(var, sign))
				{
					string stComment = string.Empty;
					if (var.Comment != null)
					{
						stComment = var.Comment;
						stComment = stComment.Replace("<summary>", string.Empty).Replace("</summary>", string.Empty).Replace('\r', ' ').Replace('\n', ' ').Replace('\t', ' ');

						stComment = NormalizeAndTrimMultiWhiteSpaces(stComment);
					}
					// The return line is added only when the default output has a non-blank
					// comment.
					if (!string.IsNullOrWhiteSpace(stComment))
					{
						QuickTipParameterLine parameterLine = new QuickTipParameterLine();
						result.AddParameterLine(parameterLine);
						parameterLine.AddParameterCell(new QuickTipParameterCell("[return]", FontStyle.Regular));
						// The empty bold cell keeps the four-column layout aligned with the
						// parameter lines.
						parameterLine.AddParameterCell(new QuickTipParameterCell(string.Empty, FontStyle.Bold));
						parameterLine.AddParameterCell(new QuickTipParameterCell(var.Type != null ? var.Type.ToString() : string.Empty, FontStyle.Regular));
						parameterLine.AddParameterCell(new QuickTipParameterCell(stComment, FontStyle.Italic));
					}
				}
			}
		}

		/// <summary>
		/// Splits on spaces only (callers have already turned tabs and line breaks into spaces),
		/// drops empty pieces and rejoins with single spaces. For example, "  a   b " becomes "a
		/// b", and an all-space input becomes "".
		/// </summary>
		private string NormalizeAndTrimMultiWhiteSpaces(string stInputComment)
		{
			char[] separators = new char[] { ' ' };
			string[] parts = stInputComment.Split(separators, StringSplitOptions.RemoveEmptyEntries);
			string stCommentValue = "";
			foreach (string part in parts)
			{
				stCommentValue += part + " ";
			}
			stCommentValue = stCommentValue.Trim();

			return stCommentValue;
		}
	}
}
