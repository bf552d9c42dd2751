// Stand-in for the vendor toolbar library TD.SandBar: the common part of toolbar and menu items,
// each wrapping a ToolStrip item. Activate is raised on a click.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TD.SandBar
{
    public abstract class ToolbarItemBase
    {
        private Icon _icon;

        protected ToolbarItemBase(ToolStripItem item)
        {
            Item = item;
            item.Click += (s, e) => Activate?.Invoke(this, EventArgs.Empty);
        }

        internal ToolStripItem Item { get; }

        public event EventHandler Activate;

        public string Text { get => Item.Text; set => Item.Text = value; }
        public string ToolTipText { get => Item.ToolTipText; set => Item.ToolTipText = value; }
        public bool Enabled { get => Item.Enabled; set => Item.Enabled = value; }
        public bool Visible { get => Item.Available; set => Item.Available = value; }
        /// <summary>
        /// Only stored in this stub, so no separator is put before the item, unlike TD.SandBar,
        /// which draws a group separator ahead of an item that begins a group.
        /// </summary>
        public bool BeginGroup { get; set; }
        public object Tag { get; set; }

        public Icon Icon
        {
            get => _icon;
            set
            {
                _icon = value;
                Item.Image = value?.ToBitmap();
            }
        }

        /// <summary>Raises Activate as a click does.</summary>
        public void PerformActivate() => Activate?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>The items of a toolbar or a drop-down menu, kept in step with the ToolStrip's items.</summary>
    public class ToolbarItemCollection
    {
        private readonly ToolStripItemCollection _items;
        private readonly List<ToolbarItemBase> _list = new List<ToolbarItemBase>();

        internal ToolbarItemCollection(ToolStripItemCollection items)
        {
            _items = items;
        }

        public int Count => _list.Count;
        public ToolbarItemBase this[int nIndex] => _list[nIndex];
        public void Add(ToolbarItemBase item) => Insert(_list.Count, item);
        public void AddRange(ToolbarItemBase[] items) { foreach (ToolbarItemBase item in items) Add(item); }
        public bool Contains(ToolbarItemBase item) => _list.Contains(item);
        public int IndexOf(ToolbarItemBase item) => _list.IndexOf(item);

        public void Insert(int nIndex, ToolbarItemBase item)
        {
            _list.Insert(nIndex, item);
            _items.Insert(nIndex, item.Item);
        }

        public void Remove(ToolbarItemBase item)
        {
            _list.Remove(item);
            _items.Remove(item.Item);
        }

        public void RemoveAt(int nIndex) => Remove(_list[nIndex]);

        public void Clear()
        {
            _list.Clear();
            _items.Clear();
        }
    }
}
