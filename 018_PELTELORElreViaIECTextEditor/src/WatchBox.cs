/*
 * Draws an inline monitoring box next to a line of IEC source text and works out how wide that box
 * must be. Each instance wraps one watched variable (IVarRef) and its live online counterpart
 * (IOnlineVarRef). It formats the current and prepared values with a converter for binary, decimal
 * or hexadecimal, chosen once in the constructor. Width comes from GetSize, which caches a
 * worst-case character count for the type multiplied by an average character width. Paint relies
 * on that cached size before it will fetch any value. All instances share static brushes, pens, a
 * font and a string format; these are built in the static constructor and rebuilt when a watched
 * option changes.
 */
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Core.Online;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.IECTextEditor
{
	#region class WatchBox

	[SuppressMessage("Major Code Smell", "S1200:Classes should not be coupled to too many other classes (Single Responsibility Principle)", Justification = "Will be fixed with FENVAVEL-79592")]
	public class WatchBox : IInlineTextBox
	{
		/// <summary>
		/// Theme used whenever the shared GDI objects are rebuilt. Each constructor call overwrites
		/// it, so the most recently created box decides the colours of the next rebuild for every
		/// instance.
		/// </summary>
		private static ThemeHelper s_themeHelper = new ThemeHelper();

		#region ctor
		/// <param name="nLine">The line where the inline monitoring appears</param>
		/// <param name="varRef">The ref of the inline monitoring</param>
		/// <param name="onlineVarRef">The online ref</param>
		/// <param name="displayMode">The display mode for the current monitoring</param>
		/// <param name="bFlowControl">Show the control field value as flow control</param>
		/// <param name="themeHelper">Helper class for visualization</param>
		/// <param name="owningInlineMonitoring">reference to the owning inline monitoring control</param>
		public WatchBox(int nLine, IVarRef varRef, IOnlineVarRef onlineVarRef, DisplayMode displayMode, bool bFlowControl, ThemeHelper themeHelper, InlineMonitoring owningInlineMonitoring)
		{
			// Both references are required; every later member dereferences them without checking
			// for null.
			if (varRef == null)
			{
				throw new ArgumentNullException("varRef");
			}

			if (onlineVarRef == null)
			{
				throw new ArgumentNullException("onlineVarRef");
			}

			_nLine = nLine;
			_varRef = varRef;
			_onlineVarRef = onlineVarRef;
			// This must run after _varRef is assigned, because GetEffectiveDisplayMode reads the
			// field to look for a per-variable displaymode attribute.
			_displayMode = GetEffectiveDisplayMode(displayMode);
			_bFlowControl = bFlowControl;
			_owningInlineMonitoring = owningInlineMonitoring;

			// The converter follows the effective mode. Any mode other than Binary or Hexadecimal
			// falls back to decimal formatting.
			switch (_displayMode)
			{
				case DisplayMode.Binary:
					_converter = s_binaryConverter;
					break;

				case DisplayMode.Hexadecimal:
					_converter = s_hexadecimalConverter;
					break;

				default:
					_converter = s_decimalConverter;
					break;
			}

			// This only replaces the helper. The brushes already built stay as they are until
			// OnOptionChanged triggers UpdateGdiObjects.
			s_themeHelper = themeHelper;
		}

		#endregion
		#region static ctor
		/// <summary>Initializes the <see cref="WatchBox"/> class.</summary>
		static WatchBox()
		{
			// The empty size marks the average character size as not yet measured; GetSize fills
			// it lazily on first use.
			s_avgCharSize = Size.Empty;
			s_threePoints = new Point[] { new Point(), new Point(), new Point() };

			// One converter per display mode is created once and shared by all instances; the
			// constructor only chooses among them.
			s_binaryConverter = APEnvironment.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Binary);
			s_decimalConverter = APEnvironment.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Decimal);
			s_hexadecimalConverter = APEnvironment.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Hexadecimal);

			UpdateGdiObjects(s_themeHelper);

			// The static handler stays subscribed for the lifetime of the type, so option changes
			// reach every box through the shared static objects.
			APEnvironment.OptionStorage.OptionChanged += OnOptionChanged;
		}

		/// <summary>Updates the GDI objects.</summary>
		private static void UpdateGdiObjects(ThemeHelper themeHelper)
		{
			// The base font is three quarters of the editor font size. Paint builds a zoomed copy
			// from the same formula.
			s_font = new Font(FontFamily.GenericSansSerif, (0.75f * OptionsHelper.FontSize));
			s_brushMonitoringForeground = new SolidBrush(themeHelper.MonitoringForegroundColor);
			s_brushMonitoringBackground = new SolidBrush(themeHelper.MonitoringBackgroundColor);
			// Borders use a darkened shade of the theme background, so border and fill stay
			// related when the theme changes.
			s_brushMonitoringBorder = new SolidBrush(ControlPaint.Dark(themeHelper.MonitoringBackgroundColor));
			s_penMonitoringBorder = new Pen(ControlPaint.Dark(themeHelper.MonitoringBackgroundColor));

			// Boolean values use fixed colours instead of theme colours: white text on blue for
			// TRUE and on black for FALSE.
			s_brushMonitoringForegroundBool = new SolidBrush(Color.White);
			s_brushMonitoringBackgroundBoolTrue = new SolidBrush(Color.Blue);
			s_brushMonitoringBackgroundBoolFalse = new SolidBrush(Color.Black);

			s_brushFlowControlReachedForeground = new SolidBrush(themeHelper.FlowControlForegroundColor);
			s_brushFlowControlReachedForegroundForced = new SolidBrush(Color.Red);
			s_brushFlowControlReachedBackground = new SolidBrush(themeHelper.FlowControlBackgroundColor);
			s_brushFlowControlReachedBorder = new SolidBrush(ControlPaint.Dark(themeHelper.FlowControlBackgroundColor));
			s_penFlowControlReachedBorder = new Pen(ControlPaint.Dark(themeHelper.FlowControlBackgroundColor));

			s_brushFlowControlNotReachedForeground = new SolidBrush(Color.Gray);
			s_brushFlowControlNotReachedForegroundForced = new SolidBrush(Color.Red);
			s_brushFlowControlNotReachedBackground = new SolidBrush(Color.White);
			s_brushFlowControlNotReachedBorder = new SolidBrush(Color.Gray);
			// This pen is a shared system pen rather than a new object.
			s_penFlowControlNotReachedBorder = Pens.Gray;

			// Centred, single-line, unwrapped and unclipped text formatting is used both for
			// measuring and for the F/C override icons.
			s_stringFormat = new StringFormat(StringFormat.GenericDefault);
			s_stringFormat.Alignment = StringAlignment.Center;
			s_stringFormat.FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
			s_stringFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
			s_stringFormat.LineAlignment = StringAlignment.Center;
			s_stringFormat.Trimming = StringTrimming.None;

			s_textFormatFlags = TextFormatFlags.HorizontalCenter | TextFormatFlags.NoClipping | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter;

			// Resetting the measured character size forces the next GetSize call that computes a
			// size to remeasure with the new font. Boxes that have already cached _size keep it.
			s_avgCharSize = Size.Empty;
		}
		#endregion

		#region method Line / OnlineVarRef / VarRef
		public int Line
		{
			get { return _nLine; }
		}

		public IOnlineVarRef OnlineVarRef
		{
			get { return _onlineVarRef;  }
		}

		public IVarRef VarRef
		{
			get { return _varRef; }
		}
		#endregion

		#region method Release / IsReleased
		/// <summary>
		/// Handles the release
		/// </summary>
		public void Release()
		{
			// Once released, Paint_PreProcessMonitoringValue_GetValues stops reading values, and
			// the box paints with an empty text.
			_bReleased = true;
		}

		/// <summary>
		/// Returns the release state
		/// </summary>
		/// <returns>bool</returns>
		public bool IsReleased()
		{
			return _bReleased;
		}
		#endregion

		#region method CalculateWidth
		/// <summary>Calculate the width on the monitoring box</summary>
		/// <param name="gfx">The graphics to be used for rendering</param>
		/// <returns>The width of the monitoring box</returns>
		public int CalculateWidth(Graphics gfx)
		{
			// The cached, unzoomed box size is scaled by the current zoom. Only the width is
			// returned, for laying out the surrounding text.
			return GetSize(gfx).Multiply(ZoomFactor).Width;
		}
		#endregion

		#region method GetValueString
		/// <summary>Return as a string the value of a variable</summary>
		/// <param name="tc">The type</param>
		/// <param name="value">The value to be converted</param>
		/// <param name="converter">The converter object to use in order to format the value</param>
		/// <param name="bShortened">Flag that represents if the value is shorted or not</param>
		/// <returns>A string reprentation of the variable's value</returns>
		private string GetValueString(TypeClass tc, ICompiledType baseType, object value, IConverterToIEC converter, out bool bShortened)
		{
			bShortened = false;
			// Values prepared to remove forcing are shown with a fixed marker instead of being
			// converted.
			if (value == PreparedValues.Unforce || value == PreparedValues.UnforceAndRestore)
			{
				return "Unf.";
			}

			string result = null;

			switch (tc)
			{
			// WStrings/Strings
			case TypeClass.WString:
			case TypeClass.String:
				{
					result = (string)value;
					// Line breaks are escaped as $R and $N so the value stays on one line.
					result = result.Replace("\r", "$R");
					result = result.Replace("\n", "$N");
					// STRING values are shown in single quotes and WSTRING values in double
					// quotes.
					char cStringDelimeter = (tc == TypeClass.String ? '\'' : '"');

					if (result.Length > OptionsHelper.MonitoringStringLength)
					{
						result = result.Substring(0, OptionsHelper.MonitoringStringLength);
						bShortened = true;
					}
					// The closing delimiter is left off when the text was truncated. Example: with
					// a limit of 5, the STRING HelloWorld becomes 'Hello with no closing quote and
					// bShortened set to true.
					result = cStringDelimeter + result;

					if (!bShortened)
					{
						result += cStringDelimeter;
					}
				}
				break;

			// Enums
			case TypeClass.Enum:
				{
					result = value.ToString();
					// before masking the name, ensure that this enum value has an associated name (in the text language); 
					// otherwise, it must be converted to a meaningful representation and masking is omitted
					IConverterToIEC4 converter4 = converter as IConverterToIEC4;
					// A purely numeric ToString result means the enum value has no name in the
					// text language. In that case the converter produces a literal from the base
					// type, and dot-masking is skipped.
					if (converter4 != null && baseType != null && baseType.BaseType != null && Decimal.TryParse(result, out _))
					{
						result = converter4.GetLiteralTextForEnum(value, baseType.BaseType.Class);
						// If that literal exceeds the limit plus 3, the raw numeric text is shown
						// instead and the value is marked as shortened.
						if (result.Length > OptionsHelper.MonitoringStringLength + 3)
						{
							result = value.ToString();
							bShortened = true;
						}
						break;
					}

					// mask the enum name
					int iDot = result.LastIndexOf('.');
					// Only the part after the last dot is kept, so a qualified name such as
					// E_Color.Red is shown as Red.
					if (iDot >= 0)
					{
						result = result.Substring(iDot + 1);
					}

					// reduce the length of the enum in case it is too long
					if (result.Length > OptionsHelper.MonitoringStringLength)
					{
						result = result.Substring(0, OptionsHelper.MonitoringStringLength);
						bShortened = true;
					}
				}
				break;

			// Floats
			case TypeClass.LReal:
			case TypeClass.Real:
				{
					// monitoring precision value should be applied on GUI level
					if (value is float valueF)
					{
						// Floats are formatted with the "G" specifier and the configured
						// precision, using invariant culture. Example: precision 7 turns
						// 3.14159265 into 3.141593.
						result = valueF.ToString("G" + OptionsHelper.MonitoringFloatPrecision.ToString(), System.Globalization.NumberFormatInfo.InvariantInfo);
					}
					else if (value is double valueD)
					{
						result = valueD.ToString("G" + OptionsHelper.MonitoringFloatPrecision.ToString(), System.Globalization.NumberFormatInfo.InvariantInfo);
					}
					else if (value is IConvertible valueI)
					{
						result = valueI.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
					}
					else
					{
						result = value.ToString();
					}

					string strFullLiteral = converter.GetLiteralText(value, tc);
					// The value counts as shortened whenever the precision-limited text differs
					// from the converter's full literal.
					bShortened = result != strFullLiteral;
				}
				break;

			// Others
			default:
				// All other type classes use the converter's literal text unchanged, and are never
				// reported as shortened.
				result = converter.GetLiteralText(value, tc);
				break;
			}

			return result;
		}

		/// <summary>Return as a string the value of a variable</summary>
		/// <returns>A string reprentation of the variable's value</returns>
		public string GetValueString()
		{
			try
			{
				TypeClass tc = TypeClass.DefaultValue;
				if (_varRef.WatchExpression.Type != null)
				{
					tc = _varRef.WatchExpression.Type.Class;

					if (_varRef.WatchExpression.Type.BaseType != null)
					{
						// if this type is a subrange, we want to get the base type class
						if (_varRef.WatchExpression.Type.Class == TypeClass.Subrange)
						{
							tc = _varRef.WatchExpression.Type.BaseType.Class;
						}
						// if this type is a enum value, we want to show the name of this value instead of number 
						else if (_varRef.WatchExpression.Type.Class == TypeClass.Enum)
						{
							// Enum names need the extended converter interface and a live value.
							// Otherwise the code falls through to the generic literal of the enum
							// class.
							if (_converter is IConverterToIEC4 converter4)
							{
								var value = SafeGetValue();
								if (value != null)
								{
									return converter4.GetLiteralTextForEnum(value, _varRef.WatchExpression.Type.BaseType.Class);
								}
							}
						}
					}
				}

				// SafeGetValue returns null when the reference is not downloaded, and the
				// converter then gets null.
				return _converter.GetLiteralText(SafeGetValue(), tc);
			}
			catch
			{
				return "???";
			}
		}

		/// <summary>
		/// Reports whether the current value would be displayed cut. It uses the raw type class
		/// without the subrange or function remapping that Paint applies. Any failure returns
		/// false.
		/// </summary>
		public bool IsShortened()
		{
			try
			{
				TypeClass tc = TypeClass.DefaultValue;
				if (_varRef.WatchExpression.Type != null)
				{
					tc = _varRef.WatchExpression.Type.Class;
				}
				this.GetValueString(tc, _varRef.WatchExpression.Type, SafeGetValue(), _converter, out bool bShortened);
				return bShortened;
			}
			catch
			{
				return false;
			}
		}

		#endregion
		#region method Paint
		/// <summary>
		/// Draws the box at x with its height centred in a line of nHeight pixels. The value area,
		/// the optional shortened triangle, the text and the optional force/override icon are
		/// painted in that order. backgroundColor is not used.
		/// </summary>
		public void Paint(Graphics gfx, int x, int y, int nHeight, Color backgroundColor)
		{
			if (gfx == null)
			{
				throw new ArgumentNullException("gfx");
			}

			string stMonitoringValue = String.Empty, stPreparedValue = String.Empty;
			bool bMonitoringValueShortened = false, bPreparedValueShortened = false;
			// Fills the four strings and flags. Values stay empty unless GetSize has already
			// cached a non-zero size.
			Paint_PreProcessMonitoringValue(ref stMonitoringValue, ref stPreparedValue, ref bMonitoringValueShortened, ref bPreparedValueShortened);

			// Do all the painting.
			Font zoomedFont = new Font(s_font.FontFamily, (0.75f * OptionsHelper.FontSize) * ZoomFactor);
			Size textBoxSize = GetSize(gfx);
			textBoxSize = textBoxSize.Multiply(ZoomFactor);
			// The box is vertically centred. Example: nHeight 20 and a box height of 14 give a top
			// at y + 3.
			Rectangle textBoxRectangle = new Rectangle(x, y + (nHeight - textBoxSize.Height) / 2, textBoxSize.Width, textBoxSize.Height);
			Rectangle valueRectangle;
			Rectangle overrideIconRectangle;

			// A forced or overridden value reserves a square as wide as the box is high at the
			// left for the icon, and shifts the value area right by that amount.
			if (_onlineVarRef.Forced || _varRef.GetFlag(VarRefFlag.VariableOverride))
			{
				valueRectangle = textBoxRectangle;
				valueRectangle.X += textBoxSize.Height;
				valueRectangle.Width -= textBoxSize.Height;
				overrideIconRectangle = new Rectangle(x, y + (nHeight - textBoxSize.Height) / 2, textBoxSize.Height, textBoxSize.Height);
			}
			else
			{
				valueRectangle = textBoxRectangle;
				overrideIconRectangle = Rectangle.Empty;
			}

			gfx.FillRectangle(GetBackgroundBrush(), valueRectangle);
			gfx.DrawRectangle(GetBorderPen(), valueRectangle);

			if (bMonitoringValueShortened || bPreparedValueShortened)
			{
				// The text area loses one box height on the right. The triangle is drawn 4 pixels
				// wide and 8 pixels tall, centred on the line's middle, at the new right edge, to
				// mark a cut value.
				valueRectangle.Width -= textBoxSize.Height;
				var textBoxMiddle = y + nHeight / 2;
				var triangleTop = textBoxMiddle - 4;
				var triangleBottom = textBoxMiddle + 4;
				var triangleLeft = valueRectangle.Right;
				var triangleRight = triangleLeft + 4;
				s_threePoints[0].X = triangleLeft;
				s_threePoints[0].Y = triangleTop;
				s_threePoints[1].X = triangleRight;
				s_threePoints[1].Y = textBoxMiddle;
				s_threePoints[2].X = triangleLeft;
				s_threePoints[2].Y = triangleBottom;
				// s_threePoints is a shared static buffer that is overwritten on every call, so no
				// new array is allocated per paint.
				gfx.FillPolygon(GetBorderBrush(), s_threePoints);
			}

			string strText;
			if (!string.IsNullOrEmpty(stPreparedValue))
			{
				// A prepared value is appended in angle brackets, for example 42 <17>. GetSize
				// reserves roughly double width for this case.
				strText = string.Format("{0} <{1}>", stMonitoringValue, stPreparedValue);
			}
			else
			{
				strText = stMonitoringValue;
			}

			// Text uses TextRenderer with the foreground brush's colour only, while the icon
			// letters below use GDI+ DrawString.
			TextRenderer.DrawText(gfx, strText, zoomedFont, valueRectangle, GetForegroundBrush().Color, s_textFormatFlags);

			// Both icons use the same rectangle. If a value is forced and overridden at once, the
			// green C is drawn over the dark red F.
			if (_onlineVarRef.Forced)
			{
				gfx.FillEllipse(Brushes.DarkRed, overrideIconRectangle);
				gfx.DrawString("F", zoomedFont, Brushes.White, overrideIconRectangle, s_stringFormat);
			}

			if (_varRef.GetFlag(VarRefFlag.VariableOverride))
			{
				gfx.FillEllipse(Brushes.Green, overrideIconRectangle);
				gfx.DrawString("C", zoomedFont, Brushes.White, overrideIconRectangle, s_stringFormat);
			}
			zoomedFont.Dispose();
		}

		/// <summary>
		/// Picks the type class used for formatting. A subrange uses the class of its dereferenced
		/// type, and a user-defined type that is a function uses the class of its result type.
		/// </summary>
		private void Paint_PreProcessMonitoringValue(ref string stMonitoringValue, ref string stPreparedValue, ref bool bMonitoringValueShortened, ref bool bPreparedValueShortened)
		{
			TypeClass tc = TypeClass.DefaultValue;
			if (_varRef.WatchExpression.Type != null)
			{
				tc = _varRef.WatchExpression.Type.Class;
			}

			// some type get special treatment
			if (tc == TypeClass.Subrange)
			{
				// if this type is a subrange, we want to get the base type class
				tc = _varRef.WatchExpression.Type.DeRefType.Class;
			}
			else if (tc == TypeClass.Userdef)
			{
				// if this type is a function, we want to get the function's return type
				if (_varRef.AddressInfo is IFunctionAddressInfo funcInfo)
				{
					tc = funcInfo.ResultCompiledType.Class;
				}
			}

			this.Paint_PreProcessMonitoringValue_GetValues(ref stMonitoringValue, ref stPreparedValue, ref bMonitoringValueShortened, ref bPreparedValueShortened, tc);
		}

		private void Paint_PreProcessMonitoringValue_GetValues(ref string stMonitoringValue, ref string stPreparedValue, ref bool bMonitoringValueShortened, ref bool bPreparedValueShortened, TypeClass tc)
		{
			// if this is a pragma property field, don't display a value
			if (_varRef.GetFlag(VarRefFlag.PragmaExpression))
			{
				stMonitoringValue = "   ";
				return;
			}

			// get the monitoring value
			try
			{
				// Values are read only after GetSize has computed a width, while the box is not
				// released and the online reference is not destructed.
				if (_size.Width > 0 && !_bReleased && _onlineVarRef.State != VarRefState.Destructed)
				{
					if (_onlineVarRef.State == VarRefState.Downloaded)
					{
						stMonitoringValue = this.GetValueString(tc, _varRef.WatchExpression.Type, SafeGetValue(), _converter, out bMonitoringValueShortened);
					}
					else if (VarRefState.DownloadInvalidated == _onlineVarRef.State)
					{
						stMonitoringValue = string.Empty;
						// Online var ref was invalidated due to download. Try to resolve the ref again, since it may have a new meaning after the download (e.g. address based).
						_onlineVarRef = _owningInlineMonitoring.ReCreateOnlineVarRefAfterDownload(_onlineVarRef, _varRef);
					}
					else
					{
						stMonitoringValue = "???";
					}

					// get the prepared value if necessary
					if (_onlineVarRef.PreparedValue != null)
					{
						stPreparedValue = this.GetValueString(tc, _varRef.WatchExpression.Type, _onlineVarRef.PreparedValue, _converter, out bPreparedValueShortened);
					}
				}
			}
			catch
			{
				// An exception shows "???" for the live value. A prepared value that was already
				// read stays set.
				stMonitoringValue = "???";
			}
		}
		#endregion
		#region method GetBackgroundBrush / GetBorderBrush / GetBorderPen / GetForegroundBrush
		/// <summary>
		/// Indicates, if the monitoring shows the value of a flow control condition AND it is reached
		/// </summary>
		private bool IsReached
		{
			// True only when the online reference implements IOnlineVarRef5 and reports both flow
			// control and reached. Older reference types always count as not reached.
			get
			{
				if (_onlineVarRef is IOnlineVarRef5 onlineVarRef5)
				{
					return onlineVarRef5.FlowControl && onlineVarRef5.Reached;
				}
				return false;
			}
		}

		/// <summary>
		/// Flow-control boxes take their colour from reached and forced state. Otherwise boolean
		/// values get white text and all other values the theme foreground.
		/// </summary>
		private SolidBrush GetForegroundBrush()
		{
			if (_bFlowControl)
			{
				return GetForegroundBrushFlow();
			}
			else if (SafeGetValue() is bool)
			{
				return s_brushMonitoringForegroundBool;
			}
			return s_brushMonitoringForeground;
		}

		private SolidBrush GetForegroundBrushFlow()
		{
			if (IsReached)
			{
				// Forced flow-control values are shown in red, whether reached or not.
				if (_onlineVarRef.Forced)
					return s_brushFlowControlReachedForegroundForced;
				else
					return s_brushFlowControlReachedForeground;
			}
			else
			{
				if (_onlineVarRef.Forced)
					return s_brushFlowControlNotReachedForegroundForced;
				else
					return s_brushFlowControlNotReachedForeground;
			}
		}

		private SolidBrush GetBackgroundBrush()
		{
			if (_bFlowControl)
			{
				if (IsReached)
				{
					return s_brushFlowControlReachedBackground;
				}
				else
				{
					return s_brushFlowControlNotReachedBackground;
				}
			}
			else
			{
				// The background reflects a boolean's state: blue for TRUE and black for FALSE. A
				// null or non-boolean value uses the theme background.
				object value = SafeGetValue();
				if (value is bool)
				{
					bool bValue = (bool)value;
					if (bValue)
					{
						return s_brushMonitoringBackgroundBoolTrue;
					}
					else
					{
						return s_brushMonitoringBackgroundBoolFalse;
					}
				}
				else
				{
					return s_brushMonitoringBackground;
				}
			}
		}

		/// <summary>
		/// Used only for the shortened triangle. Its colour matches the border of the current mode.
		/// </summary>
		private SolidBrush GetBorderBrush()
		{
			if (_bFlowControl)
			{
				if (IsReached)
				{
					return s_brushFlowControlReachedBorder;
				}
				else
				{
					return s_brushFlowControlNotReachedBorder;
				}
			}
			else
			{
				return s_brushMonitoringBorder;
			}
		}

		private Pen GetBorderPen()
		{
			if (_bFlowControl)
			{
				if (IsReached)
				{
					return s_penFlowControlReachedBorder;
				}
				else
				{
					return s_penFlowControlNotReachedBorder;
				}
			}
			else
			{
				// Boolean boxes get a white border against their dark fills.
				if (SafeGetValue() is bool)
				{
					return Pens.White;
				}
				return s_penMonitoringBorder;
			}
		}

		/// <summary>
		/// Returns the live value only while the reference is in the Downloaded state. Any other
		/// state, and any exception thrown while reading, gives null. Each call reads the value
		/// again, so one paint may read it several times.
		/// </summary>
		private object SafeGetValue()
		{
			try
			{
				if (_onlineVarRef.State == VarRefState.Downloaded)
				{
					return _onlineVarRef.Value;
				}
				return null;
			}
			catch
			{
				return null;
			}
		}
		#endregion
		#region method GetSize
		/// <summary>
		/// Returns the unzoomed box size. The base size is computed once per instance and cached in
		/// _size. The prepared-value and override extras are added again on every call, so they
		/// follow the current online state.
		/// </summary>
		private Size GetSize(Graphics gfx)
		{
			if (gfx == null)
			{
				throw new ArgumentNullException("gfx");
			}

			// The base size is computed only while it is still empty. Later theme or option
			// changes do not resize an instance that has already cached it.
			if (_size == Size.Empty)
			{
				TypeClass tc = TypeClass.DefaultValue;
				if (_varRef.WatchExpression.Type != null)
				{
					tc = _varRef.WatchExpression.Type.Class;
				}

				// if this type is a subrange, we want to get the base type class
				if (tc == TypeClass.Subrange)
				{
					tc = _varRef.WatchExpression.Type.DeRefType.Class;
				}
				// if this type is a function, we want to get the function's return type
				else if (tc == TypeClass.Userdef && _varRef.AddressInfo is IFunctionAddressInfo funcInfo)
				{
					tc = funcInfo.ResultCompiledType.Class;
				}
				else if (tc == TypeClass.Userdef)
				{
					// A user-defined type whose signature is flagged as an interface is sized like
					// a pointer. A missing signature id (-1) or a missing compile context leaves
					// the class unchanged.
					int nSignatureId = (_varRef.WatchExpression.Type as IUserdefType)?.SignatureId ?? -1;
					ICompileContext context = APEnvironment.LanguageModelMgr.GetCompileContext(_varRef.ApplicationGuid);
					ISignature signature = context != null && nSignatureId != -1 ? context.GetSignatureById(nSignatureId) : null;
					if ((signature != null) && signature.GetFlag(SignatureFlag.Interface))
					{
						tc = TypeClass.Pointer;
					}
				}

				// Type classes not listed below keep 0 characters, which still yields one average
				// character of width because of the +1 further down.
				Int32 nCharCountWorstCasePossible = 0;
				switch (tc)
				{
				case TypeClass.Bool:
				case TypeClass.Bit:
					nCharCountWorstCasePossible = "FALSE".Length;
					break;

				case TypeClass.USInt:
				case TypeClass.Byte:
					switch (_displayMode)
					{
					case DisplayMode.Binary:
						nCharCountWorstCasePossible = "2#11111111".Length;
						break;

					case DisplayMode.Hexadecimal:
						nCharCountWorstCasePossible = "16#FF".Length;
						break;

					default:
						nCharCountWorstCasePossible = "255".Length;
						break;
					}
					break;

				case TypeClass.Date:
				case TypeClass.LDate:
					nCharCountWorstCasePossible = "D#2004-08-13".Length;
					break;

				case TypeClass.DT:
					nCharCountWorstCasePossible = "DT#2004-08-13-10:34:57.999".Length;
					break;

				case TypeClass.LDT:
					nCharCountWorstCasePossible = "LDT#2004-08-13-10:34:57.999999999".Length;
					break;

				case TypeClass.DInt:
				case TypeClass.DWord:
					switch (_displayMode)
					{
					case DisplayMode.Binary:
						nCharCountWorstCasePossible = "2#11111111111111111111111111111111".Length;
						break;

					case DisplayMode.Hexadecimal:
						nCharCountWorstCasePossible = "16#FFFFFFFF".Length;
						break;

					default:
						nCharCountWorstCasePossible = "-2147483647".Length;
						break;
					}
					break;

				case TypeClass.Enum:
					nCharCountWorstCasePossible = OptionsHelper.MonitoringStringLength + 3;
					break;

				case TypeClass.Int:
					switch (_displayMode)
					{
					case DisplayMode.Binary:
						nCharCountWorstCasePossible = "2#1111111111111111".Length;
						break;

					case DisplayMode.Hexadecimal:
						nCharCountWorstCasePossible = "16#FFFF".Length;
						break;

					default:
						nCharCountWorstCasePossible = "-32767".Length;
						break;
					}
					break;

				case TypeClass.LInt:
				case TypeClass.LWord:
					switch (_displayMode)
					{
					case DisplayMode.Binary:
						nCharCountWorstCasePossible = "2#1111111111111111111111111111111111111111111111111111111111111111".Length;
						break;

					case DisplayMode.Hexadecimal:
						nCharCountWorstCasePossible = "16#FFFFFFFFFFFFFFFF".Length;
						break;

					default:
						nCharCountWorstCasePossible = "-18446744073709551615".Length;
						break;
					}
					break;

				case TypeClass.Real:
				case TypeClass.LReal:
					// Width is the configured precision plus 8 characters for sign, point,
					// exponent and a space. Example: precision 7 gives 15 characters.
					nCharCountWorstCasePossible = OptionsHelper.MonitoringFloatPrecision + "-.E-308 ".Length; // e.g. -0.1815331E-308 but can be longer as a number can consist out of multiple '0'!;
					break;

				case TypeClass.Pointer:
				case TypeClass.Reference:
					if (_varRef.ApplicationGuid != Guid.Empty)
					{
						// A pointer needs "16#" plus two hex digits per byte. Example: a pointer
						// size of 8 gives 3 + 16 = 19 characters.
						nCharCountWorstCasePossible = "16#".Length + APEnvironment.LanguageModelMgr.CalculatePointerSize(_varRef.ApplicationGuid) * 2;
					}
					else
					{
						nCharCountWorstCasePossible = "16#FFFFFFFFFFFFFFFF".Length; // e.g. 16#FFFFFFFFFFFFFFFF without application for calculation of pointer size
					}

					break;

				case TypeClass.SInt:
					switch (_displayMode)
					{
					case DisplayMode.Binary:
						nCharCountWorstCasePossible = "2#11111111".Length; // e.g. 2#11111111
						break;

					case DisplayMode.Hexadecimal:
						nCharCountWorstCasePossible = "16#FF".Length; // e.g. 16#FF
						break;

					default:
						nCharCountWorstCasePossible = "-127".Length; // e.g. -127
						break;
					}

					break;

				case TypeClass.String:
				case TypeClass.WString:
					// The string limit plus room for the delimiters and one spare character,
					// matching the truncation in the private GetValueString.
					nCharCountWorstCasePossible = OptionsHelper.MonitoringStringLength + "'' ".Length; // The characters ' and " need to be displayed too! e.g. 'StringValue ';
					break;

				case TypeClass.Time:
					nCharCountWorstCasePossible = "T#47d24h60m60s999.999ms".Length;
					break;

				case TypeClass.LTime:
					nCharCountWorstCasePossible = "TIME#213503d24h60m60s999ms999us999ns".Length;
					break;

				case TypeClass.Tod:
					nCharCountWorstCasePossible = "TOD#23:59:59.999".Length;
					break;

				case TypeClass.LTod:
					nCharCountWorstCasePossible = "LTOD#23:59:59.999999999".Length;
					break;

				case TypeClass.UDInt:
					switch (_displayMode)
					{
					case DisplayMode.Binary:
						nCharCountWorstCasePossible = "2#11111111111111111111111111111111".Length;
						break;

					case DisplayMode.Hexadecimal:
						nCharCountWorstCasePossible = "16#FFFFFFFF".Length;
						break;

					default:
						nCharCountWorstCasePossible = "4294967295".Length;
						break;
					}
					break;

				case TypeClass.Word:
				case TypeClass.UInt:
					switch (_displayMode)
					{
					case DisplayMode.Binary:
						nCharCountWorstCasePossible = "2#1111111111111111".Length;
						break;

					case DisplayMode.Hexadecimal:
						nCharCountWorstCasePossible = "16#FFFF".Length;
						break;

					default:
						nCharCountWorstCasePossible = "65535".Length;
						break;
					}
					break;

				case TypeClass.ULInt:
					switch (_displayMode)
					{
					case DisplayMode.Binary:
						nCharCountWorstCasePossible = "2#1111111111111111111111111111111111111111111111111111111111111111".Length;
						break;

					case DisplayMode.Hexadecimal:
						nCharCountWorstCasePossible = "16#FFFFFFFFFFFFFFFF".Length;
						break;

					default:
						nCharCountWorstCasePossible = "18446744073709551615".Length;
						break;
					}
					break;
				}

				// The average character size is measured once for all instances and reset whenever
				// the GDI objects are rebuilt.
				if (s_avgCharSize == Size.Empty)
				{
					// The 63-character test string is first measured with GDI+ to get a proposed
					// size, then measured again with TextRenderer, which is what Paint uses to
					// draw. The width per character is rounded up. Example: 441 pixels over 63
					// characters gives 7.
					Size size = gfx.MeasureString(TEST_STRING, s_font, -1, s_stringFormat).ToSize();
					SizeF sizeF = TextRenderer.MeasureText(TEST_STRING, s_font, size, s_textFormatFlags);
					s_avgCharSize.Width = (int)Math.Ceiling(sizeF.Width / TEST_STRING.Length);
					s_avgCharSize.Height = (int)Math.Ceiling(sizeF.Height);
				}
				_size = s_avgCharSize;
				// One extra character is added as padding. Example: BOOL has a worst case of
				// FALSE, 5 characters, so 6 × 7 = 42 pixels at a 7-pixel average.
				_size.Width *= nCharCountWorstCasePossible + 1;
			}

			Size boxSize = _size;
			if ((_onlineVarRef != null) && (_onlineVarRef.PreparedValue != null))
			{
				// leave room for the [<] [?] [>]
				boxSize = new Size((2 * _size.Width) + (3 * s_avgCharSize.Width), _size.Height);
			}
			if (_onlineVarRef.Forced || _varRef.GetFlag(VarRefFlag.VariableOverride))
			{
				// The override icon is a square, so the box grows by its own height.
				boxSize.Width += boxSize.Height;
			}
			return boxSize;
		}
		#endregion
		#region method OnOptionChanged
		/// <summary>
		/// Called when an option was changed.
		/// </summary>
		private static void OnOptionChanged(object sender, OptionEventArgs e)
		{
			// Only the option with this specific key name rebuilds the shared GDI objects; all
			// other option changes are ignored.
			if (e.OptionKey != null)
			{
				if (e.OptionKey.Name == "{E364D5B6-081C-495e-B183-7B798ACF5144}")
				{
					UpdateGdiObjects(s_themeHelper);
				}
			}
		}
		#endregion
		#region GetEffectiveDisplayMode
		/// <summary>
		/// Check presence of the property ('displaymode') or pragma and set the effective display mode 
		/// </summary>
		/// <param name="globalDisplayMode">setting in Monitoring dialog</param>
		/// <returns>effective display mode. If property is not available, return globalDisplayMode, </returns>
		private DisplayMode GetEffectiveDisplayMode(DisplayMode globalDisplayMode)
		{
			// Looks for a displaymode attribute on the watched variable, or else on the function
			// block signature of its user-defined type. A null or unrecognised value, a missing
			// lookup step and any exception all keep the mode passed in.
			try
			{
				if (_varRef == null)
				{
					return globalDisplayMode;
				}

				IExpression3 expression = _varRef.WatchExpression as IExpression3;
				if (expression == null)
				{
					return globalDisplayMode;
				}

				ICompileContext context = APEnvironment.LanguageModelMgr.GetCompileContext(_varRef.ApplicationGuid);
				if (context == null)
				{
					return globalDisplayMode;
				}

				IScope gscope = context.CreateGlobalIScope();
				if (gscope == null)
				{
					return globalDisplayMode;
				}

				IVariable variable = expression.GetVariable(gscope);
				if (variable == null)
				{
					return globalDisplayMode;
				}

				string mode = variable.GetAttributeValue("displaymode");
				// if displaymode is not given by a variable, it may be given by a function block predefinition
				if ((mode == null) && (variable.OriginalType != null) && variable.OriginalType.Class == TypeClass.Userdef)
				{
					IUserdefType ut = variable.OriginalType as IUserdefType;
					// The signature is looked up in the global scope by the type's signature id.
					// Only function block signatures are consulted.
					ISignature signature = gscope[ut.SignatureId];
					if ((signature != null) && signature.GetFlag(SignatureFlag.FunctionBlock))
					{
						mode = signature.GetAttributeValue("displaymode");
					}
				}
				if (mode == null)
				{
					// bypass pragma - all non-standard cases (e.g. switching format in the middle of the expression, multiple pragma settings) are not handled deliberately
					return globalDisplayMode;
				}

				// Matching ignores case and accepts both short and long names, for example "HEX"
				// or "hexadecimal".
				switch (mode.ToLowerInvariant())
				{
				case "bin":
				case "binary":
					return DisplayMode.Binary;

				case "dec":
				case "decimal":
					return DisplayMode.Decimal;

				case "hex":
				case "hexadecimal":
					return DisplayMode.Hexadecimal;

				default:
					return globalDisplayMode;
				}
			}
			catch
			{
				return globalDisplayMode;
			}
		}
		#endregion

		#region property ZoomFactor
		/// <summary>
		/// Scale applied to the cached size and the font when painting and calculating width.
		/// </summary>
		internal float ZoomFactor { get; set; }
		#endregion

		/// <summary>
		/// Cached unzoomed size. Empty means not yet computed, and a zero width also keeps Paint
		/// from reading values.
		/// </summary>
		private Size _size = Size.Empty;
		private readonly Int32 _nLine;
		private readonly IVarRef _varRef;
		/// <summary>
		/// Not readonly, because Paint_PreProcessMonitoringValue_GetValues replaces it after a
		/// download invalidates it.
		/// </summary>
		private IOnlineVarRef _onlineVarRef;
		private Boolean _bReleased;
		private readonly DisplayMode _displayMode;
		private readonly IConverterToIEC _converter;

		private readonly Boolean _bFlowControl;

		private static Font s_font;
		private static SolidBrush s_brushMonitoringForeground;
		private static SolidBrush s_brushMonitoringBackground;
		private static SolidBrush s_brushMonitoringBorder;
		private static SolidBrush s_brushMonitoringForegroundBool;
		private static SolidBrush s_brushMonitoringBackgroundBoolTrue;
		private static SolidBrush s_brushMonitoringBackgroundBoolFalse;
		private static Pen s_penMonitoringBorder;
		private static SolidBrush s_brushFlowControlReachedForeground;
		private static SolidBrush s_brushFlowControlReachedForegroundForced;
		private static SolidBrush s_brushFlowControlReachedBackground;
		private static SolidBrush s_brushFlowControlReachedBorder;
		private static Pen s_penFlowControlReachedBorder;
		private static SolidBrush s_brushFlowControlNotReachedForeground;
		private static SolidBrush s_brushFlowControlNotReachedForegroundForced;
		private static SolidBrush s_brushFlowControlNotReachedBackground;
		private static SolidBrush s_brushFlowControlNotReachedBorder;
		private static Pen s_penFlowControlNotReachedBorder;
		private static StringFormat s_stringFormat;
		private static TextFormatFlags s_textFormatFlags;
		/// <summary>
		/// Average character size of the unzoomed shared font, shared by all instances. Empty means
		/// it must be measured again.
		/// </summary>
		private static Size s_avgCharSize = Size.Empty;
		private static readonly Point[] s_threePoints;
		private const string TEST_STRING = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789_";
		private static readonly IConverterToIEC s_binaryConverter;
		private static readonly IConverterToIEC s_decimalConverter;
		private static readonly IConverterToIEC s_hexadecimalConverter;
		/// <summary>
		/// Owner asked to recreate the online reference after a download. It is not checked for
		/// null when the constructor stores it.
		/// </summary>
		private readonly InlineMonitoring _owningInlineMonitoring;
	}
	#endregion
}
