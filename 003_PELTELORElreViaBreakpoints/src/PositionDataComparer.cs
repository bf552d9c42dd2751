/*
 * Sorts PositionData items through the non-generic IComparer by passing their Position values to
 * the editor view's ComparePositions, so order follows that view's own ordering of positions.
 */
using PELTELOR.ElreVia.Core.Views;
using System;
using System.Collections;
namespace PELTELOR.ElreVia.Breakpoints
{
	internal class PositionDataComparer : IComparer
	{
		private readonly IEditorView _editorView;
		internal PositionDataComparer(IEditorView editorView)
		{
			if (editorView == null)
			{
				throw new ArgumentNullException("editorView");
			}
			this._editorView = editorView;
		}
		public int Compare(object x, object y)
		{
			// Items that are not PositionData throw InvalidCastException here.
			PositionData positionData = (PositionData)x;
			PositionData positionData2 = (PositionData)y;
			return this._editorView.ComparePositions(positionData.Position, positionData2.Position);
		}
	}
}
