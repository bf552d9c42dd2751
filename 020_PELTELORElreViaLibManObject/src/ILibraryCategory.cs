namespace PELTELOR.ElreVia.LibManObject
{
	using System;

	/// <summary>
	/// A category of libraries, as defined by the category files of the repositories.
	/// </summary>
	public interface ILibraryCategory
	{
		Guid Id { get; }

		string DefaultName { get; }

		/// <summary>
		/// Id of the parent category, or Guid.Empty for a top-level category.
		/// </summary>
		Guid ParentCategoryId { get; }
	}
}
