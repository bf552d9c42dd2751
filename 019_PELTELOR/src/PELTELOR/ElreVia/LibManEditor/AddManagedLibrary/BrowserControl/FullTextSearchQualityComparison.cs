namespace PELTELOR.ElreVia.LibManEditor.AddManagedLibrary.BrowserControl
{
	/// <summary>
	/// Used to determine if a new match should replace an old match
	/// </summary>
	enum FullTextSearchQualityComparison
	{
		Different,
		Better, // new is better
		Worse, // new is not as good
		Equal // no improvement
	}
}
