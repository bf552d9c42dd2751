using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.ToolBox;

namespace PELTELOR.ElreVia.CFCObject
{
	/// <summary>
	/// Extension of <see cref="IToolBoxItem"/> for custom toolbox items, e.g. implementing custom overloaded functions
	/// </summary>
    [ReleasedInterface]
	public interface ICFCCustomToolBoxItem : IToolBoxItem
	{
		/// <summary>
		/// The name, of the default box, that will be used when inserting a new item with a toolbox type.
		/// </summary>
		string DefaultBoxType
		{
			// This names a box type and not an instance;
			// ICFCCustomToolBoxItem2.DefaultBoxInstance, when defined, takes precedence over it.
			get;
		}
	}

    /// <summary>
    /// Extension of <see cref="ICFCCustomToolBoxItem"/>.
    /// </summary>
    [ReleasedInterface]
    public interface ICFCCustomToolBoxItem2 : ICFCCustomToolBoxItem
    {
        /// <summary>
        /// The default box, that will be inserted instead of <see cref="ICFCCustomToolBoxItem.DefaultBoxType"/> if defined.
        /// </summary>
        string DefaultBoxInstance
        {
            // When this is null or empty the editor falls back to DefaultBoxType, so both should
            // be set consistently.
            get;
        }
    }

	/// <summary>
	/// Interface to handle several custom toolbox items which are not contained in the static implementation object.
	/// </summary>
	/// <seealso cref="ICFCCustomToolBoxItem"/>
	[ReleasedInterface]
	public interface ICFCCustomToolBoxItemProvider
	{
		/// <summary>
		/// The custom toolbox items.
		/// </summary>
		ICFCCustomToolBoxItem[] CustomToolBoxItems
		{
			// Each item returned here is separate from the static implementation object, so the
			// provider decides their identity and order.
			get;
		}
	}
}
