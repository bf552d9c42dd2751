namespace PELTELOR.ElreVia.TaskEditor.Configuration
{
	/// <summary>
	/// Where the row and the column of a POU cell lie in an EEditorPosition.
	/// </summary>
	internal static class EditorPositionBitshiftConstants
	{
		internal const int iRowIndexMaskOffset = 24;
		internal const int iColIndexMaskOffset = 48;

		/// <summary>The position of a POU cell.</summary>
		internal static EEditorPosition POUCell(int iRow, int iColumn)
		{
			return EEditorPosition.POUs | (EEditorPosition)(((long)(iRow & 0xFFFF) << iRowIndexMaskOffset) | ((long)(iColumn & 0xFF) << iColIndexMaskOffset));
		}
	}
}
