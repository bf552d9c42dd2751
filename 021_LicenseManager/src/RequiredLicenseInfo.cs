using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.CodeMeter;

namespace LicenseManager
{
	/// <summary>
	/// A licence that an installed plug-in or library requires. It stands in the licence list as a
	/// missing licence until a licensed one with its product code and one of its firm codes is found.
	/// </summary>
	internal class RequiredLicenseInfo : ILicenseInfo2
	{
		private readonly List<uint> _firmCodes;

		public RequiredLicenseInfo( uint firmCode, List<uint> firmCodes, uint productCode, string name, string description, string company,
			string activationUrl, string activationMail, bool allowNetwork )
		{
			FirmCode = firmCode;
			_firmCodes = firmCodes ?? new List<uint> { firmCode };
			ProductCode = productCode;
			Name = name;
			Description = description;
			Company = company;
			ActivationUrl = activationUrl;
			ActivationMail = activationMail;
			AllowNetwork = allowNetwork;
		}

		public uint FirmCode { get; }

		/// <summary>
		/// The main firm code and the alternatives; a licence under any of them satisfies the requirement.
		/// </summary>
		public IEnumerable<uint> FirmCodes => _firmCodes;

		public uint ProductCode { get; }

		public string Name { get; }

		public string Description { get; }

		public string Company { get; }

		public string ActivationUrl { get; }

		public string ActivationMail { get; }

		public bool AllowNetwork { get; }

		/// <summary>
		/// Not licensed: this entry is the missing licence itself.
		/// </summary>
		public LicenseState State => LicenseState.lsInvalid;

		public DateTime ActivationTime => DateTime.MinValue;

		public DateTime ExpirationTime => DateTime.MinValue;

		public uint FeatureMap => 0;

		public bool IsAPLicense => false;

		public uint UnitCounter => 0;

		public uint UsagePeriod => 0;

		public bool GetQuantity( out uint nQuantity, out string stAddition )
		{
			nQuantity = 0;
			stAddition = string.Empty;
			return false;
		}
	}
}
