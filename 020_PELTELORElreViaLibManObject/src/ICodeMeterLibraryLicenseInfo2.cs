namespace PELTELOR.ElreVia.LibManObject
{
	using System.Collections.Generic;

	public interface ICodeMeterLibraryLicenseInfo2 : ICodeMeterLibraryLicenseInfo
	{
		/// <summary>
		/// Other firm codes under which the licence may be held.
		/// </summary>
		IEnumerable<uint> AlternativeFirmCodes { get; }
	}
}
