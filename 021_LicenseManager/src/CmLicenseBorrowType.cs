namespace LicenseManager
{
	/// <summary>
	/// How a licence takes part in borrowing: not at all, as the server copy that can be lent, or as
	/// the borrowed client copy.
	/// </summary>
	public enum CmLicenseBorrowType
	{
		StandardLicense,
		BorrowServer,
		BorrowClient
	}
}
