/*
 * Rebuilds the instance path that ends at a given token, such as a.b[i].c or a call together with
 * its argument text. It steps from token to token with GetNextToken and prepends each accepted
 * token's text, so the path grows leftward from the start token. GetInstancePathAtPositionUnsafe
 * runs the loop, and ReadToken decides for each token, through the comment, initial-assignment,
 * operator and keyword checks, whether to skip it, extend the path or end it. Progress lives in
 * instance fields that are reset or overwritten on each call, so one instance handles one scan at
 * a time.
 */
using PELTELOR.ElreVia.Controls.Controls;
using System;
using System.Diagnostics;
using System.Text;

namespace PELTELOR.ElreVia.IECTextEditor
{
	[DebuggerDisplay("{GetDebuggerDisplay()}")]
	internal class ReverseInstancePathScanner
	{
		private const int TokenBool = 10;
		private const int TokenDate = 11;
		private const int TokenDateAndTime = 12;
		private const int TokenDuration = 13;
		private const int TokenTOD = 14;
		private const int TokenWideString = 15;
		private const int TokenString = 16;
		private const int TokenInt = 17;
		private const int TokenReal = 18;
		private const int TokenComment = 19;
		private const int TokenPragma = 20;
		private const int TokenAddress = 21;
		private const int TokenIdentifier = 22;
		private const int TokenOperator = 23;
		private const int TokenKeyword = 24;
		private const int TokenDocComment = 25;
		private const int TokenRegionPragma = 26;
		private const int TokenError = 100;
		private const int TokenUnused = 105;
		private const int TokenMacroPragmaBegin = 253;
		private const int TokenMacroPragmaEnd = 254;

		private readonly TokenMarker _tokenMarker;
		private StringBuilder _stbInstancePath;
		/// <summary>
		/// These count unmatched "]" and "&gt;" seen so far. While either is pending, tokens that
		/// would otherwise end the path are kept.
		/// </summary>
		private int _nArrayCloseCount;
		private int _nGenericArrayCloseCount;
		private bool _breakScanning;
		/// <summary>
		/// Net count of parentheses. A ")" group is consumed as a whole, so a "(" reaching
		/// ReadOperator raises this above zero and ends the scan.
		/// </summary>
		private int _iCountOpenBrackets;

		private SynEdControl _synEdControl;
		private Token _tokenCurrent;
		private int _nLineCurrent;

		public ReverseInstancePathScanner(TokenMarker tokenMarker)
		{
			_tokenMarker = tokenMarker;
		}

		public string GetInstancePathAtPosition(SynEdControl syned, bool isDeclPart, Token tokenCurrent, int nLineCurrent)
		{
			try
			{
				return GetInstancePathAtPositionUnsafe(syned, isDeclPart, tokenCurrent, nLineCurrent);
			}
			catch (Exception ex)
			{
				// Any failure is traced and turned into an empty string, so callers see "no path"
				// rather than an exception.
				Trace.TraceError("Exception occurred in method GetInstancePathAtPosition: " + ex.Message);
				Trace.TraceError(ex.StackTrace);
				return string.Empty;
			}
		}

		public string GetInstancePathAtPositionUnsafe(SynEdControl syned, bool isDeclPart, Token tokenCurrent, int nLineCurrent)
		{
			_tokenCurrent = tokenCurrent;
			_nLineCurrent = nLineCurrent;
			if (_tokenCurrent == null)
			{
				// A null start token gives null, while an unterminated call bracket gives an empty
				// string; the two results differ.
				return null;
			}

			_stbInstancePath = new StringBuilder();
			_nArrayCloseCount = 0;
			_nGenericArrayCloseCount = 0;
			_iCountOpenBrackets = 0;

			// scan token before
			while (_tokenCurrent != null)
			{
				_synEdControl = syned;
				string stTokenText = TokenMarker.GetTokenText(_synEdControl, nLineCurrent, _tokenCurrent);
				// This defaults to ending the path, and each token handler in ReadToken clears it
				// only for tokens that may be part of a path.
				_breakScanning = true;

				ReadToken(isDeclPart, ref nLineCurrent, stTokenText, out bool bReturnEmptyString, out bool bContinue);
				if (bReturnEmptyString)
				{
					return string.Empty;
				}
				// Continue means _tokenCurrent has already been advanced past a skipped comment,
				// an initial assignment or a whole bracket group, so nothing is prepended for it.
				if (bContinue)
				{
					continue;
				}

				// The scan ends only when the token ends the path, no "[" is still owed and the
				// generic counter is not exactly one. For example, a.b[i].c stops at a preceding
				// ":=" with the complete path.
				if (_breakScanning && _nArrayCloseCount <= 0 && _nGenericArrayCloseCount != 1)
				{
					// we are at the start of the instance path
					break;
				}

				_stbInstancePath.Insert(0, stTokenText);

				// scan next token; two adjacent identifiers end the instance path
				Token tokenNext = _tokenMarker.GetNextToken(_synEdControl, _tokenCurrent, ref nLineCurrent, false);
				// For example, in "a b" starting on b the path is just "b".
				if (tokenNext == null || ((_tokenCurrent.Id == TokenIdentifier) && (tokenNext.Id == TokenIdentifier)))
				{
					break;
				}

				_tokenCurrent = tokenNext;
			}

			return _stbInstancePath.ToString();
		}

		private void ReadToken(bool isDeclPart, ref int nLineCurrent, string stTokenText, out bool bReturnEmptyString, out bool bContinue)
		{
			bReturnEmptyString = false;
			bContinue = false;

			if (ReadComment(ref nLineCurrent))
			{
				bContinue = true;
				return;
			}

			if (ReadInitialisationAssignment(isDeclPart, nLineCurrent, stTokenText))
			{
				bContinue = true;
				return;
			}

			if (_tokenCurrent.Id == TokenIdentifier)
			{
				_breakScanning = false;
				return;
			}

			if (_tokenCurrent.Id == TokenOperator)
			{
				ReadOperator(ref nLineCurrent, stTokenText, out bReturnEmptyString, out bContinue);
				return;
			}

			if (_tokenCurrent.Id == TokenKeyword)
			{
				// Most keywords end the path, but conversion functions and THIS, SUPER and
				// __SYSTEM can start or belong to one.
				_breakScanning = CheckWhetherCurrentKeywordBreaksScanning(stTokenText);
				return;
			}

			_breakScanning = true;
		}

		private bool IsPredefinedConversionFunction(string stTokenTextUpper)
		{
			if (stTokenTextUpper.StartsWith("TO_"))
				return true;
			// For example, TO_INT and INT_TO_REAL both match.
			return stTokenTextUpper.Contains("_TO_");
		}

		private bool CheckWhetherCurrentKeywordBreaksScanning(string stTokenText)
		{
			string stTokenTextUpper = stTokenText.ToUpperInvariant();
			if (IsPredefinedConversionFunction(stTokenTextUpper))
				return false;

			switch (stTokenTextUpper)
			{
				// THIS and SUPER are keywords in Elrevia
				case "THIS":
				case "SUPER":
					return false;

				// __SYSTEM is also a keyword...
				case "__SYSTEM":
					return false;

				default:
					return true;
			}

		}

		private void ReadOperator(ref int nLineCurrent, string stTokenText, out bool bReturnEmptyString, out bool bContinue)
		{
			bReturnEmptyString = false;
			bContinue = false;

			string upperCaseToken = stTokenText.ToUpperInvariant();
			switch (upperCaseToken)
			{
				case ".":
				case "^":
				case "__SYSTEM":
					_breakScanning = false;
					return;

				// The whole call is copied at once: tokens are prepended up to the nearest "(" and
				// the scan resumes on the token before it. If the text runs out first, an empty
				// string is returned.
				case ")":
					_iCountOpenBrackets--;
					_stbInstancePath.Insert(0, ")");

					_tokenCurrent = _tokenMarker.GetNextToken(_synEdControl, _tokenCurrent, ref nLineCurrent, false);
					if (_tokenCurrent == null)
					{
						bReturnEmptyString = true;
						return;
					}

					var stTokenHdlOpenBracket = TokenMarker.GetTokenText(_synEdControl, nLineCurrent, _tokenCurrent);
					while (stTokenHdlOpenBracket != "(")
					{
						_stbInstancePath.Insert(0, stTokenHdlOpenBracket);

						_tokenCurrent = _tokenMarker.GetNextToken(_synEdControl, _tokenCurrent, ref nLineCurrent, false);
						if (_tokenCurrent == null)
						{
							bReturnEmptyString = true;
							return;
						}

						stTokenHdlOpenBracket = TokenMarker.GetTokenText(_synEdControl, nLineCurrent, _tokenCurrent);
					}

					_stbInstancePath.Insert(0, "(");
					_iCountOpenBrackets++;
					_breakScanning = false;

					_tokenCurrent = _tokenMarker.GetNextToken(_synEdControl, _tokenCurrent, ref nLineCurrent, false);
					bContinue = true;
					return;

				case "]":
					_nArrayCloseCount++;
					_breakScanning = false;
					return;

				case "[":
					// A "[" with no pending "]" means the start token sits inside an index
					// expression, so the path ends there.
					if (_nArrayCloseCount == 0)
					{
						_breakScanning = true;
						return;
					}

					_nArrayCloseCount--;
					_breakScanning = false;
					return;

				// A ">" right before the path's first name is a comparison, as in "a > b", and ends
				// the path; one that closes a generic part is followed by ".", "(" or "[".
				case ">":
					if (_stbInstancePath.Length > 0 && (char.IsLetterOrDigit(_stbInstancePath[0]) || _stbInstancePath[0] == '_'))
					{
						_breakScanning = true;
						return;
					}

					_nGenericArrayCloseCount++;
					_breakScanning = false;
					return;

				case "<":
					// A "<" with no pending ">" is a comparison operator and ends the path.
					if (_nGenericArrayCloseCount == 0)
					{
						_breakScanning = true;
						return;
					}

					_nGenericArrayCloseCount--;
					_breakScanning = false;
					return;

				// A "(" without a pending ")" of a call is around the path and stops scanning.
				case "(":
					_iCountOpenBrackets++;
					_breakScanning = 0 < _iCountOpenBrackets;
					return;

				default:
					_breakScanning = true;
					return;
			}
		}

		private bool ReadInitialisationAssignment(bool isDeclPart, int nLineCurrent, string stTokenText)
		{
			// In declarations, a ":=" met before anything is collected is skipped rather than
			// ending the scan.
			if (isDeclPart && (_tokenCurrent.Id == TokenOperator) && (stTokenText == ":=") && (_stbInstancePath.Length == 0))
			{
				_tokenCurrent = _tokenMarker.GetNextToken(_synEdControl, _tokenCurrent, ref nLineCurrent, false);
				return true;
			}

			return false;
		}

		private bool ReadComment(ref int nLineCurrent)
		{
			if ((_tokenCurrent.Id == TokenComment) || (_tokenCurrent.Id == TokenPragma) ||
				(_tokenCurrent.Id == TokenDocComment) || (_tokenCurrent.Id == TokenMacroPragmaBegin) ||
				(_tokenCurrent.Id == TokenMacroPragmaEnd))
			{
				_tokenCurrent = _tokenMarker.GetNextToken(_synEdControl, _tokenCurrent, ref nLineCurrent, false);
				return true;
			}

			return false;
		}


		#region Debugger display helper

		private string GetTokenType()
		{
			switch (_tokenCurrent.Id)
			{
				case TokenBool:
					return "BOOLEAN";
				case TokenDate:
					return "DATE";
				case TokenDateAndTime:
					return "DATE_AND_TIME";
				case TokenDuration:
					return "DURATION";
				case TokenTOD:
					return "TIME_OF_DAY";
				case TokenWideString:
					return "DOUBLE_BYTE_STRING";
				case TokenString:
					return "SINGLE_BYTE_STRING";
				case TokenInt:
					return "INTEGER";
				case TokenReal:
					return "REAL";
				case TokenComment:
					return "COMMENT";
				case TokenPragma:
					return "PRAGMA";
				case TokenAddress:
					return "DIRECT_VARIABLE";
				case TokenIdentifier:
					return "IDENTIFIER";
				case TokenOperator:
					return "OPERATOR";
				case TokenKeyword:
					return "KEYWORD";
				case TokenDocComment:
					return "DOC_COMMENT";
				case TokenRegionPragma:
					return "REGION_PRAGMA";
				case TokenError:
					return "ERROR";
				case TokenUnused:
					return "UNUSED";
			}
			return "???";
		}

		private string GetDebuggerDisplay()
		{
			// Stays empty until a scan has set both the editor and a current token.
			if (_tokenCurrent == null || _synEdControl == null)
			{
				return string.Empty;
			}
			StringBuilder builder = new StringBuilder();
			builder.Append("Current token [");
			builder.Append(GetTokenType());
			builder.Append("], text: ");
			builder.Append(TokenMarker.GetTokenText(_synEdControl, _nLineCurrent, _tokenCurrent));
			builder.Append(", offset: ");
			builder.Append(_tokenCurrent.Offset);
			return builder.ToString();
		}

		#endregion
	}
}
