/*
 * A status bar field, shown only when some license has expired or expires within 30 days. Its
 * visibility, text, tooltip and colour are each computed once and cached. Visible fills
 * _expiringLicensesInDefaultRange, which GetText and GetTooltipText read without a null check, so
 * those rely on Visible being read first. A double-click runs LicenseManagerCommand.
 */
using System.Drawing;
using System.Linq;
using System.Text;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.LicenseManagement;

namespace LicenseManager
{
	[TypeGuid( "{10CFA8C1-A9B0-4946-9D71-11F8AA901D29}" )]
	public class LicenseExpirationStatusField : ITextStatusField, IStatusField, IHasToolTip
	{
		private string _text;
		private string _tooltip;
		private Color? _backColor;
		private bool? _hasExpiringLicenses;
		/// <summary>
		/// The value is negative because the controller adds it to the expiry date, so -30 means
		/// "expired, or expiring within the next 30 days".
		/// </summary>
		private const int DEFAULT_RANGE_DAYS = -30;
		private System.Collections.Generic.IEnumerable<ILicenseInfo> _expiringLicensesInDefaultRange;
		public string Text => GetText();
		public Color ForeColor => Color.Black;
		public Color BackColor => GetBackgroundColor();
		public int Width => 240;

		public bool Visible => HasExpiringLicenses();

		public ICommand DoubleClickCommand => new LicenseManagerCommand();

		public string ToolTipText => GetTooltipText();

		private bool HasExpiringLicenses()
		{
			// The check repeats while the list is still null, so a call made before licenses
			// finish loading is retried on the next call.
			if( !_hasExpiringLicenses.HasValue || _expiringLicensesInDefaultRange == null )
			{
				this._expiringLicensesInDefaultRange = LicenseExpirationController.GetExpiringLicensesWithin(DEFAULT_RANGE_DAYS)?.ToList();
				this._hasExpiringLicenses = _expiringLicensesInDefaultRange?.Any() ?? false;
			}

			return _hasExpiringLicenses.Value;
		}

		private Color GetBackgroundColor()
		{
			if( !_backColor.HasValue )
			{
				_backColor = Color.Transparent;

				// The most severe case is checked first: any expired license gives red, then
				// expiry within 7 days gives yellow, then within 14 days gives light salmon, and
				// otherwise the colour is transparent. The result is never recomputed.
				if( LicenseExpirationController.GetExpiringLicensesWithin( 0 ).Any() )
				{
					_backColor = Color.Red;
				}
				else if( LicenseExpirationController.GetExpiringLicensesWithin( -7 ).Any() )
				{
					_backColor = Color.Yellow;
				}
				else if( LicenseExpirationController.GetExpiringLicensesWithin( -14 ).Any() )
				{
					_backColor = Color.LightSalmon;
				}
			}

			return _backColor.Value;
		}

		private string GetText()
		{
			if( _text == null )
			{
				int totalCount = _expiringLicensesInDefaultRange.Count();
				// The expired count wins: with 3 licenses, 1 of them expired, the single-expired
				// text is shown rather than the count of 3.
				int expiredCount = _expiringLicensesInDefaultRange.Count( p => p.ExpirationTime < System.DateTime.Now );
				if( expiredCount == 1 )
				{
					_text = Strings.LicenseExpirationStatusField_Text_Expired__Single;
				}
				else if( expiredCount > 1 )
				{
					_text = string.Format( Strings.LicenseExpirationStatusField_Text_Expired__Multi, expiredCount );
				}
				else if( totalCount == 1 )
				{
					_text = Strings.LicenseExpirationStatusField_Text__Single;
				}
				else
				{
					_text = string.Format( Strings.LicenseExpirationStatusField_Text__Multiple, totalCount );
				}
			}

			return _text;
		}

		private string GetTooltipText()
		{
			if( _tooltip == null )
			{
				var sb = new StringBuilder();

				// Expired licenses are listed first, then those not yet expired, each under its
				// own header.
				BuildTooltip( sb, _expiringLicensesInDefaultRange.Where( p => p.ExpirationTime < System.DateTime.Now ), Strings.LicenseExpiredStatusField_TooltipText_Single, Strings.LicenseExpiredStatusField_TooltipText_Multiple );
				BuildTooltip( sb, _expiringLicensesInDefaultRange.Where( p => p.ExpirationTime >= System.DateTime.Now ), Strings.LicenseExpirationStatusField_TooltipText_Single, Strings.LicenseExpirationStatusField_TooltipText_Multiple );

				_tooltip = sb.ToString();
			}

			return _tooltip;
		}

		private void BuildTooltip( StringBuilder sb, System.Collections.Generic.IEnumerable<ILicenseInfo> licenses, string messageSingle, string messageMulti )
		{
			// A group adds a singular header or a count header, then one "Name, short date" line
			// per license, then a blank line. An empty group adds nothing.
			int count = licenses.Count();
			if( count == 0 )
			{
				return;
			}
			if( count == 1 )
			{
				sb.AppendLine( messageSingle );
			}
			else
			{
				sb.AppendFormat( messageMulti, count );
				// AppendFormat adds no line break, so one is appended here.
				sb.AppendLine( "" );
			}

			foreach( ILicenseInfo item in licenses )
			{
				sb.AppendLine( item.Name + ", " + item.ExpirationTime.ToShortDateString() );
			}
			sb.AppendLine();
		}
	}
}
