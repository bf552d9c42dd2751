using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.InputAssistant;

namespace PELTELOR.ElreVia.CFCObject
{
    /// <summary>
    /// Extension interface of <see cref="ICFCItem"/> containing the pragma statements property
    /// </summary>
    [ReleasedInterface]
    public interface ICFCItem2 : ICFCItem
    { 
        /// <summary>
		/// Get the content of the statements section concearning with pragma.
		/// </summary>
        string PragmaStatements { get; }
	}
}
