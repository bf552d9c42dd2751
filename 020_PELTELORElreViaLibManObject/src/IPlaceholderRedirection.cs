namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// Placeholder resolutions that a library manager fixes for its application.
	/// </summary>
	public interface IPlaceholderRedirection
	{
		string[] GetRedirectedPlaceholderNames();

		/// <summary>
		/// The display name the placeholder is redirected to, or null.
		/// </summary>
		string GetRedirectedPlaceholderResolution(string stPlaceholderName);

		/// <summary>
		/// Redirects the placeholder; null removes the redirection.
		/// </summary>
		void SetRedirectedPlaceholderResolution(string stPlaceholderName, string stResolution);
	}
}
