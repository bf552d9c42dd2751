/*
 * Builds short, width-capped, formatted one-line code snippets for cross-reference hits through
 * one lazily created shared instance. For an object whose implementation is structured text, or
 * whose type is not recognised, GetCodeSnippet reads the hit's content line and highlights the
 * match. Otherwise it asks the language model for the smallest expression at the hit position.
 * Assignments are rendered as text, and anything else falls back to the plain content line. All
 * truncation is measured against MaxWidth. Any exception, or a missing result, yields the snippet
 * "-".
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.ActionObject;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.LanguageModelUtilities;
using PELTELOR.ElreVia.MethodObject;
using PELTELOR.ElreVia.POUObject;
using PELTELOR.ElreVia.PropertyObject;
using PELTELOR.ElreVia.STObject;
using PELTELOR.ElreVia.TransitionObject;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.CrossReferenceView
{
	internal sealed class TextualCodeSnippetProvider
	{
        /// <summary>
        /// Shared instance, created on first read of Instance.
        /// </summary>
        private static TextualCodeSnippetProvider s_Instance;

        /// <summary>
        /// Dark grey used for text outside the highlighted match. It is internal, so code outside
        /// this class can reuse it.
        /// </summary>
        internal static readonly Color NO_MATCH_COLOR = Color.FromArgb(64, 64, 64);
        private const FontStyle HIGHLIGHTNING_FONTSTYLE = FontStyle.Bold;
        private const FontStyle NO_MATCH_FONTSTYLE = FontStyle.Regular;

        /// <summary>
        /// Colour used for the highlighted match, drawn bold.
        /// </summary>
        private readonly Color HIGHLIGHTNING_COLOR = Color.Black;

        /// <summary>
        /// Default cap, in characters, on snippet length.
        /// </summary>
        private const int MAX_WIDTH = 40;
        /// <summary>
        /// Current cap that both truncation paths compare against. The MaxWidth setter keeps it at
        /// 20 or more.
        /// </summary>
        private int _iMaxWidth = MAX_WIDTH;

        #region conctructors and destructors
        /// <summary>
        /// Private, so the only instance is the one handed out by Instance.
        /// </summary>
        private TextualCodeSnippetProvider()
        {
        }
        #endregion

        #region properties

        internal static TextualCodeSnippetProvider Instance
        {
            get
            {
                if (s_Instance == null)
                    s_Instance = new TextualCodeSnippetProvider();

                return s_Instance;
            }
        }

        internal int MaxWidth
        {
            get
            {
                return _iMaxWidth;
            }
            // No upper bound is applied. Values below 20 are raised to 20, so setting 5 stores 20.
            set
            {
                _iMaxWidth = value;
                if (_iMaxWidth < 20)
                    _iMaxWidth = 20;
            }
        }
        #endregion

        /// <summary>
        /// Chooses a rendering path per hit and always returns a non-null FormattedString.
        /// </summary>
        internal FormattedString GetCodeSnippet(ICrossReferenceNode node)
        {
            FormattedString fsCodeSnippet = null;
            try
            {
                // An object with no reader gives false here and goes to the language-model path.
                if (HasTextualEditor(node.ProjectHandle, node.ObjectGuid))
                {
                    fsCodeSnippet = RetrieveContentString(node, true);
                }
                else
                {
                    IPreCompileContext iPreCompileContext = null;
                    // The cast throws if the manager lacks this interface. That exception lands in
                    // the catch below and gives "-".
                    IExprement expr = ((ILanguageModelManager21)APEnvironment.LanguageModelMgr).FindExpressionAtSourcePosition(node.AccessInfo.Position, WhatToFind.SearchSmallest, out iPreCompileContext);
                    if (expr is IAssignmentExpression)
                    {
                        IAssignmentExpression iass = (IAssignmentExpression)expr;
                        IExpression iLhs = iass.LValue;
                        IExpression iRhs = iass.RValue;

                        // An assignment whose text contains this error marker gets no snippet and
                        // ends up as "-".
                        if (!iass.ToString().Contains("!!!'ERROR'!!!"))
                        {
                            if (node.AccessInfo.Access == AccessFlag.WriteAccess)
                            {
                                string leftValue = iLhs.ToString();
                                // Splits the left side at PositionOffset. An offset beyond its
                                // length throws and gives "-".
                                string stPrefix = leftValue.Substring(0, (int)node.PositionOffset);
                                string stSuffix = leftValue.Substring((int)node.PositionOffset);

                                string stSpace = " ";
                                string stAssignOp = GetAssignOpStringRepresentation(iass.KindOf);
                                string stSpace2 = " ";
                                string stRhs = iRhs == null ? "" : iRhs.ToString();
                                // Operator and right side, with one space on each side of the
                                // operator. A missing right side adds nothing after the second
                                // space.
                                string stMatch = stSpace + stAssignOp + stSpace2 + stRhs;

                                // Arguments are passed as prefix, left-side remainder, operator
                                // text. The remainder of the left side from the offset is
                                // therefore treated and highlighted as the match, and the operator
                                // and right side form the suffix.
                                TruncateIfNecessary(node, ref stPrefix, ref stSuffix, ref stMatch);
                                fsCodeSnippet = CreateFormattedString(stPrefix, stSuffix, stMatch, true);
                            }
                            else
                            {
                                string stContent = expr.ToString();
                                // Keeps the end of the expression. With MaxWidth 40 and 50
                                // characters, the result is the ellipsis plus the last 39
                                // characters, 40 in all.
                                if (_iMaxWidth < stContent.Length)
                                {
                                    string stHellip = "…";
                                    int length = _iMaxWidth - stHellip.Length;

                                    stContent = stHellip + stContent.Substring(stContent.Length - length, length);
                                }

                                fsCodeSnippet = FormattedString.CreateInstance(stContent);
                            }
                        }
                    }
                    else
                        fsCodeSnippet = RetrieveContentString(node, false);
                }
            }
            catch
            {
            }
            // Also covers an empty content line and the error-marker case.
            if (fsCodeSnippet == null)
            {
                fsCodeSnippet = FormattedString.CreateInstance("-");
            }
            return fsCodeSnippet;
        }

        /// <summary>
        /// Operators outside the listed assignment kinds fall back to their enum name.
        /// </summary>
        private string GetAssignOpStringRepresentation(Operator op)
        {
            string stRet = null;
            switch (op)
            {
                case Operator.ASSIGN:
                    stRet = ":=";
                    break;
                case Operator.ASSIGN_FP:
                    stRet = "=>";
                    break;
                case Operator.ASSIGN_SET:
                    stRet = "S=";
                    break;
                case Operator.ASSIGN_RESET:
                    stRet = "R=";
                    break;
                case Operator.ASSIGN_REF:
                    stRet = "REF=";
                    break;
                case Operator.ASSIGN_NEGATION:
                    stRet = "=:";
                    break;
                default:
                    stRet = op.ToString();
                    break;
            }
            return stRet;
        }

        /// <summary>
        /// Reads the object's content string at the hit position and splits it around the match.
        /// Returns null for a null or empty line, which the caller turns into "-".
        /// </summary>
        private FormattedString RetrieveContentString(ICrossReferenceNode node, bool bHighlightMatch)
        {
            FormattedString fsContentString = null;
            var reader = APEnvironment.ObjectMgr.GetObjectToRead(node.ProjectHandle, node.ObjectGuid);
            IObject obj = reader.Object;
            long lPosStart = node.Position;
            int lLength = 0;
            // Start position and length go in by reference, with the length starting at 0.
            string sLine = obj.GetContentString(ref lPosStart, ref lLength);

            string sPrefix = null;
            string sMatch = null;
            string sSuffix = null;
            if (SplitLineAndTruncateIfNecessary(sLine, node, out sPrefix, out sMatch, out sSuffix))
                fsContentString = CreateFormattedString(sPrefix, sMatch, sSuffix, bHighlightMatch);

            return fsContentString;
        }

        /// <summary>
        /// Style and colour tokens come before the strings they apply to. Without highlighting, all
        /// three parts are drawn regular in dark grey.
        /// </summary>
        private FormattedString CreateFormattedString(string stPrefix, string stMatch, string stSuffix, bool bHighlightMatch)
        {
            List<IFormattedStringToken> arTokens = new List<IFormattedStringToken>();
            arTokens.Add(new FontStyleToken(NO_MATCH_FONTSTYLE));
            arTokens.Add(new ColorToken(NO_MATCH_COLOR));
            arTokens.Add(new StringToken(stPrefix));
            if (bHighlightMatch)
            {
                arTokens.Add(new FontStyleToken(HIGHLIGHTNING_FONTSTYLE));
                arTokens.Add(new ColorToken(HIGHLIGHTNING_COLOR));
            }
            arTokens.Add(new StringToken(stMatch));
            // Restores the no-match style so that the suffix is drawn like the prefix.
            if (bHighlightMatch)
            {
                arTokens.Add(new ColorToken(NO_MATCH_COLOR));
                arTokens.Add(new FontStyleToken(NO_MATCH_FONTSTYLE));
            }
            arTokens.Add(new StringToken(stSuffix));

            return new FormattedString(arTokens);
        }

        /// <summary>
        /// PositionOffset is taken relative to the line. An offset or length past the line's end
        /// makes Substring throw, and only the catch in GetCodeSnippet absorbs that.
        /// </summary>
        private bool SplitLineAndTruncateIfNecessary(string stLine, ICrossReferenceNode node, out string stPrefix, out string stMatch, out string stSuffix)
        {
            if (String.IsNullOrEmpty(stLine))
            {
                stPrefix = null;
                stMatch = null;
                stSuffix = null;
                return false;
            }

            stPrefix = stLine.Substring(0, (int)node.PositionOffset);
            stMatch = stLine.Substring((int)node.PositionOffset, (int)node.Length);
            stSuffix = stLine.Substring((int)node.PositionOffset + (int)node.Length);

            TruncateIfNecessary(node, ref stPrefix, ref stMatch, ref stSuffix);

            return true;
        }

        /// <summary>
        /// Shortens only when the three parts together exceed MaxWidth, and never shortens the
        /// match. It keeps one whole side and cuts the other, or cuts both sides evenly. Each cut
        /// side gets an ellipsis.
        /// </summary>
        private void TruncateIfNecessary(ICrossReferenceNode node, ref string stPrefix, ref string stMatch, ref string stSuffix)
        {
            string hellip = "…";
            if (_iMaxWidth < stPrefix.Length + stMatch.Length + stSuffix.Length)
            {
                int length = 0;
                int prefixLength = -1;
                int suffixLength = -1;
                // First case: the prefix and match fit. With MaxWidth 40, prefix 10, match 5 and
                // suffix 50, length is 16 and 24 suffix characters are kept plus an ellipsis, 40
                // in all. This test uses the node's offset and length, not the string lengths.
                if ((node.PositionOffset + node.Length + hellip.Length) < _iMaxWidth)
                {
                    length = stPrefix.Length + stMatch.Length + hellip.Length;
                    prefixLength = _iMaxWidth - length;
                }
                else if ((stSuffix.Length + stMatch.Length + hellip.Length) < _iMaxWidth)
                {
                    // Second case: the suffix and match fit, so only the front of the prefix is
                    // cut, leaving the ellipsis plus its last characters.
                    length = stSuffix.Length + stMatch.Length + hellip.Length;
                    suffixLength = _iMaxWidth - length;
                }
                else
                {
                    // Third case: with MaxWidth 40, a match of 30 and sides of 20 each, each side
                    // keeps 4 characters plus an ellipsis. If the match exceeds MaxWidth minus 2,
                    // both counts go negative and nothing is cut.
                    length = stMatch.Length + (2 * hellip.Length);
                    suffixLength = (_iMaxWidth - length) / 2;
                    prefixLength = (_iMaxWidth - length) / 2;
                }

                // The count in suffixLength trims the prefix, and the count in prefixLength trims
                // the suffix.
                if (0 <= suffixLength)
                    stPrefix = hellip + stPrefix.Substring(stPrefix.Length - suffixLength, suffixLength);
                if (0 <= prefixLength)
                    stSuffix = stSuffix.Substring(0, prefixLength) + hellip;
            }
        }

        /// <summary>
        /// Looks at the POU, method, action, transition and property-accessor types in that order.
        /// For the first that matches, it reports whether that object's implementation is a
        /// structured-text object.
        /// </summary>
        private static bool HasTextualEditor(int iProjectHandle, Guid gdObject)
        {
            bool bHasTextualEditor = true; // default to true to not loose hits in case the object edditor is not found
            var objReader = APEnvironment.ObjectMgr.GetObjectToRead(iProjectHandle, gdObject);
            if (objReader == null)
                return false;
            IObject obj = objReader.Object;
            IPOUObject pou = obj as IPOUObject;
            if (pou == null)
            {
                IPOUMethodObject method = obj as IPOUMethodObject;
                if (method == null)
                {
                    IActionObject action = obj as IActionObject;
                    if (action == null)
                    {
                        ITransitionObject transition = obj as ITransitionObject;
                        if (transition == null)
                        {
                            IPropertyAccessorObject propertyAccessor = obj as IPropertyAccessorObject;
                            if (propertyAccessor != null)
                                bHasTextualEditor = propertyAccessor.Implementation is ISTImplementationObject; 
                        }
                        else
                            bHasTextualEditor = transition.Implementation is ISTImplementationObject;
                    }
                    else
                        bHasTextualEditor = action.Implementation is ISTImplementationObject;
                }
                else
                    bHasTextualEditor = method.Implementation is ISTImplementationObject;
            }
            else
                bHasTextualEditor = pou.Implementation is ISTImplementationObject;
            return bHasTextualEditor;
        }
    }
}
