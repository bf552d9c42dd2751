/*
 * Holds one security setting: its component and key, a list of selectable items filled through an
 * internal add method, the selected value, an optional editable item and a flag for changes in the
 * IDE.
 */
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.OnlineManager
{
	public class SecuritySetting : SecurityItemBase, ISecuritySetting
	{
		private readonly IList<ISecurityItem> _selectableSettings = new LList<ISecurityItem>();

		public string Component { get; set; }

		public string Key { get; set; }

		/// <summary>
		/// Returns the live list instance, so callers can also add or remove items directly.
		/// </summary>
		public IList<ISecurityItem> SelectableItems { get { return _selectableSettings; } }

		public string SelectableItemValue { get; set; }

		public ISecurityItemEditable EditableItem { get; set; }

		public bool IsChangedInIDE { get; set; }

		/// <summary>
		/// Appends without checking for null or duplicates.
		/// </summary>
		internal void AddSelectableItem(ISecurityItem setting)
		{
			_selectableSettings.Add(setting);
		}
	}
}
