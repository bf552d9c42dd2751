namespace LicenseManager
{
	/// <summary>
	/// A licence server entry of the update wizard: the company that names it and its URL.
	/// </summary>
	internal class LicenseServer
	{
		public LicenseServer( string name, string url )
		{
			Name = name;
			Url = url;
		}

		public string Name { get; }

		public string Url { get; }

		public override string ToString()
		{
			return Name + " (" + Url + ")";
		}
	}
}
