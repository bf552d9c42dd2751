using System;
using CodeMeter;

namespace LicenseManager
{
	/// <summary>
	/// One licence entry of a container as the borrow dialog lists it, with its borrow type, expiry
	/// and, when asked for, its network use.
	/// </summary>
	public class CmLicense
	{
		private CmTime _expirationTime;
		private CmTime _borrowExpirationTime;

		public CmLicense( CmContainer cmContainer, uint firmCode, uint productCode, uint productItemReference, uint licenseQuantity,
			CmLicenseBorrowType licenseBorrowType, uint maxBorrowSeconds, string customer, uint borrowedLicenses )
		{
			CmContainer = cmContainer;
			FirmCode = firmCode;
			ProductCode = productCode;
			ProductItemReference = productItemReference;
			TotalLicenses = licenseQuantity;
			AvailableLicenses = licenseQuantity;
			LicenseBorrowType = licenseBorrowType;
			MaxBorrowSeconds = maxBorrowSeconds;
			Customer = customer;
			BorrowedLicenses = borrowedLicenses;
			Users = string.Empty;
		}

		public CmContainer CmContainer { get; }

		public uint FirmCode { get; }

		public uint ProductCode { get; }

		public uint ProductItemReference { get; }

		public ushort Mask => CmContainer.Mask;

		public uint Serial => CmContainer.Serial;

		public CmLicenseBorrowType LicenseBorrowType { get; }

		public uint MaxBorrowSeconds { get; }

		public string Customer { get; }

		public uint TotalLicenses { get; private set; }

		public uint AvailableLicenses { get; private set; }

		public uint UsedLicenses { get; private set; }

		public uint BorrowedLicenses { get; }

		/// <summary>
		/// The users of the licence, "user(address)" comma separated.
		/// </summary>
		public string Users { get; private set; }

		/// <summary>
		/// The list text: the customer text, else firm and product code.
		/// </summary>
		public string Text => string.IsNullOrEmpty( Customer ) ? FirmCode + ":" + ProductCode : Customer;

		/// <summary>
		/// A borrowed copy expires at its borrow end; otherwise the licence's own expiry counts.
		/// Null when neither is set.
		/// </summary>
		public CmTime EffectiveExpirationTime
		{
			get
			{
				if( _borrowExpirationTime != null && _borrowExpirationTime.SecondsSince01_01_2000 != 0 )
				{
					return _borrowExpirationTime;
				}
				if( _expirationTime != null && _expirationTime.SecondsSince01_01_2000 != 0 )
				{
					return _expirationTime;
				}
				return null;
			}
		}

		public bool IsExpired => EffectiveExpirationTime != null && EffectiveExpirationTime.ToDateTime() < DateTime.UtcNow;

		public void SetExpirationTime( CmTime time )
		{
			_expirationTime = time;
		}

		public void SetBorrowExpirationTime( CmTime time )
		{
			_borrowExpirationTime = time;
		}

		public void SetLicenseStatus( uint totalLicenses, uint freeLicenses, string[] users, uint usedLicenses )
		{
			TotalLicenses = totalLicenses;
			AvailableLicenses = freeLicenses;
			UsedLicenses = usedLicenses;
			Users = string.Join( ", ", users );
		}
	}
}
