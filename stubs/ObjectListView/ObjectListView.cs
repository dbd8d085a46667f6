// Stand-in for BrightIdeasSoftware ObjectListView, which no registry serves. A ListView that
// builds one row per model object: each cell from the object's AspectName property, through the
// column's AspectToStringConverter, with the image whose key the column's ImageGetter returns,
// FormatRow raised for each row. Only the members the project's controls call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
    /// <summary>
    /// Holds model objects in a private list kept in the same order as Items, so one index
    /// addresses both. SetObjects copies the collection and rebuilds every row through MakeItem,
    /// which reads each OLVColumn's text and then raises FormatRow. The other row methods find the
    /// object by IndexOf and change the matching item in place. The view is owner-drawn: header
    /// colours come from HeaderFormatStyle, and a cell's image is the SmallImageList entry whose
    /// key its column's ImageGetter returns.
    /// </summary>
    public delegate object ImageGetterDelegate(object rowObject);
    public delegate string AspectToStringConverterDelegate(object value);

    public class ObjectListView : ListView, ISupportInitialize
    {
        public enum ColumnSelectBehaviour { None, InlineMenu, Submenu, ModelDialog }

        private readonly List<object> objects = new List<object>();

        public ObjectListView()
        {
            OwnerDraw = true;
            DrawColumnHeader += DrawHeader;
            DrawSubItem += DrawCell;
            SelectedIndexChanged += (s, e) => SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<FormatRowEventArgs> FormatRow;
        public event EventHandler SelectionChanged;

        public List<OLVColumn> AllColumns { get; } = new List<OLVColumn>();
        /// <summary>
        /// These are only stored and nothing here reads them: rows keep their default height,
        /// header clicks never sort, and Ctrl+C copies nothing, unlike ObjectListView.
        /// </summary>
        public int RowHeight { get; set; }
        public bool UseCustomSelectionColors { get; set; }
        public Color SelectedBackColor { get; set; } = SystemColors.Highlight;
        public bool CellEditUseWholeCell { get; set; }
        public bool HasCollapsibleGroups { get; set; }
        public bool SelectAllOnControlA { get; set; }
        public bool UseOverlays { get; set; }
        public bool UseHotControls { get; set; }
        public bool UpdateSpaceFillingColumnsWhenDraggingColumnDivider { get; set; }
        public bool TriggerCellOverEventsWhenOverHeader { get; set; }
        public bool SortGroupItemsByPrimaryColumn { get; set; }
        public bool ShowSortIndicators { get; set; }
        public bool SelectColumnsOnRightClick { get; set; }
        public bool SelectColumnsMenuStaysOpen { get; set; }
        public bool CopySelectionOnControlC { get; set; }
        public bool CopySelectionOnControlCUsesDragSource { get; set; }
        public ColumnSelectBehaviour SelectColumnsOnRightClickBehaviour { get; set; }

        // The designer code brackets its settings with these; nothing waits for the end.
        public void BeginInit() { }
        public void EndInit() { }

        public IEnumerable Objects
        {
            get { return objects.ToArray(); }
            set { SetObjects(value); }
        }

        public void SetObjects(IEnumerable collection)
        {
            objects.Clear();
            if (collection != null)
                foreach (object o in collection)
                    objects.Add(o);
            BeginUpdate();
            Items.Clear();
            foreach (object o in objects)
                Items.Add(MakeItem(o));
            EndUpdate();
        }

        public object SelectedObject
        {
            get { return SelectedIndex < 0 ? null : objects[SelectedIndex]; }
        }

        public int SelectedIndex
        {
            get { return SelectedIndices.Count > 0 ? SelectedIndices[0] : -1; }
        }

        public ListViewItem SelectedItem
        {
            get { return SelectedIndex < 0 ? null : Items[SelectedIndex]; }
        }

        public int IndexOf(object modelObject)
        {
            return objects.IndexOf(modelObject);
        }

        public void SelectObject(object modelObject)
        {
            SelectedIndices.Clear();
            int index = IndexOf(modelObject);
            if (index >= 0)
                Items[index].Selected = true;
        }

        public void RefreshObject(object modelObject)
        {
            int index = IndexOf(modelObject);
            if (index >= 0)
            {
                bool selected = Items[index].Selected;
                Items[index] = MakeItem(modelObject);
                Items[index].Selected = selected;
            }
        }

        public void UpdateObject(object modelObject)
        {
            if (IndexOf(modelObject) < 0)
            {
                objects.Add(modelObject);
                Items.Add(MakeItem(modelObject));
            }
            else
                RefreshObject(modelObject);
        }

        public void RemoveObject(object modelObject)
        {
            int index = IndexOf(modelObject);
            if (index >= 0)
            {
                objects.RemoveAt(index);
                Items.RemoveAt(index);
            }
        }

        private OLVListItem MakeItem(object modelObject)
        {
            var item = new OLVListItem(modelObject);
            for (int i = 0; i < Columns.Count; i++)
            {
                var column = Columns[i] as OLVColumn;
                string text = column == null ? "" : column.GetText(modelObject);
                if (i == 0)
                    item.Text = text;
                else
                    item.SubItems.Add(text);
            }
            FormatRow?.Invoke(this, new FormatRowEventArgs { Item = item });
            return item;
        }

        private void DrawHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            var style = (e.Header as OLVColumn)?.HeaderFormatStyle;
            using (var back = new SolidBrush(style?.BackColor ?? SystemColors.Control))
                e.Graphics.FillRectangle(back, e.Bounds);
            TextRenderer.DrawText(e.Graphics, e.Header.Text, Font, e.Bounds, style?.ForeColor ?? ForeColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }

        private void DrawCell(object sender, DrawListViewSubItemEventArgs e)
        {
            bool selected = e.Item.Selected;
            Color back = selected ? (UseCustomSelectionColors ? SelectedBackColor : SystemColors.Highlight) : e.Item.BackColor;
            using (var brush = new SolidBrush(back))
                e.Graphics.FillRectangle(brush, e.Bounds);
            var column = Columns[e.ColumnIndex] as OLVColumn;
            var key = column?.ImageGetter?.Invoke(((OLVListItem)e.Item).RowObject) as string;
            var bounds = e.Bounds;
            if (key != null && SmallImageList != null && SmallImageList.Images.ContainsKey(key))
            {
                var image = SmallImageList.Images[key];
                e.Graphics.DrawImage(image, bounds.X + 2, bounds.Y + (bounds.Height - image.Height) / 2);
                bounds = new Rectangle(bounds.X + image.Width + 4, bounds.Y, bounds.Width - image.Width - 4, bounds.Height);
            }
            TextRenderer.DrawText(e.Graphics, e.SubItem.Text, e.Item.Font, bounds, e.Item.ForeColor,
                TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
    }

    public class OLVColumn : ColumnHeader
    {
        public string AspectName { get; set; }
        public ImageGetterDelegate ImageGetter { get; set; }
        public AspectToStringConverterDelegate AspectToStringConverter { get; set; }
        public HeaderFormatStyle HeaderFormatStyle { get; set; }
        public bool Sortable { get; set; } = true;
        public bool IsEditable { get; set; } = true;
        public bool FillsFreeSpace { get; set; }
        public int MinimumWidth { get; set; }
        public bool CellEditUseWholeCell { get; set; }
        public bool AutoCompleteEditor { get; set; }
        public AutoCompleteMode AutoCompleteEditorMode { get; set; }

        internal string GetText(object modelObject)
        {
            // Only a public property named exactly AspectName on the runtime type is read. A
            // dotted path, which ObjectListView follows, finds nothing here and shows empty text
            // unless a converter maps the null.
            object value = string.IsNullOrEmpty(AspectName) || modelObject == null
                ? null : modelObject.GetType().GetProperty(AspectName)?.GetValue(modelObject, null);
            if (AspectToStringConverter != null)
                return AspectToStringConverter(value);
            return value == null ? "" : value.ToString();
        }
    }

    public class OLVListItem : ListViewItem
    {
        public OLVListItem(object rowObject)
        {
            RowObject = rowObject;
        }

        public object RowObject { get; private set; }
    }

    public class FormatRowEventArgs : EventArgs
    {
        public OLVListItem Item { get; internal set; }
    }

    public class HeaderFormatStyle
    {
        internal Color? BackColor { get; private set; }
        internal Color? ForeColor { get; private set; }

        public void SetBackColor(Color color) { BackColor = color; }
        public void SetForeColor(Color color) { ForeColor = color; }
    }
}
