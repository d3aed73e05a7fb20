// Stand-in for Telerik's RadGridView (Telerik UI for WinForms), written for this project from its callers
// (TaskGrid.cs and TaskGrid.Designer.cs). It holds only the members they use and does the work over a
// WinForms DataGridView: bound rows, columns from the bound type's public properties, rows nested under
// their parent for a self-reference, per-cell formatting with an image, and cell clicks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Telerik.WinControls
{
    /// <summary>
    /// Which value layer ResetValue clears. Element values here have one layer.
    /// </summary>
    public enum ValueResetFlags
    {
        Style
    }

    public enum BorderBoxStyle
    {
        FourBorders
    }

    public enum BorderDrawModes
    {
        LeftOverTop
    }

    /// <summary>
    /// An element property with the value it has until one is set.
    /// </summary>
    public class RadProperty
    {
        public RadProperty(object defaultValue)
        {
            DefaultValue = defaultValue;
        }

        public object DefaultValue { get; private set; }
    }
}

namespace Telerik.WinControls.Themes
{
    /// <summary>
    /// The Office2013Light theme component. The DataGridView draws in its own look, so there is nothing to load.
    /// </summary>
    public class Office2013LightTheme : Component
    {
    }
}

namespace Telerik.WinControls.UI
{
    public enum GridViewAutoSizeColumnsMode
    {
        None,
        Fill
    }

    public delegate void CellFormattingEventHandler(object sender, CellFormattingEventArgs e);

    public delegate void GridViewCellEventHandler(object sender, GridViewCellEventArgs e);

    public class TableViewDefinition
    {
    }

    public class GridPrintStyle
    {
        public Color BorderColor { get; set; }
    }

    /// <summary>
    /// What one painted cell looks like. The grid builds a new one for each cell it paints, raises the
    /// formatting events with it and then draws it: its image, then its text, then its border.
    /// DrawFill, BorderBoxStyle, BorderDrawMode and ZIndex are kept; the DataGridView fills each cell once.
    /// </summary>
    public class LightVisualElement
    {
        public static readonly RadProperty DrawBorderProperty = new RadProperty(false);

        private readonly Dictionary<RadProperty, object> values = new Dictionary<RadProperty, object>();

        public string Text { get; set; }

        public Image Image { get; set; }

        public ContentAlignment TextAlignment { get; set; }

        public bool DrawFill { get; set; } = true;

        public bool DrawBorder
        {
            get { return (bool)GetValue(DrawBorderProperty); }
            set { values[DrawBorderProperty] = value; }
        }

        public BorderBoxStyle BorderBoxStyle { get; set; }

        public BorderDrawModes BorderDrawMode { get; set; }

        public int ZIndex { get; set; }

        /// <summary>
        /// Puts the property back to its default value.
        /// </summary>
        public void ResetValue(RadProperty property, ValueResetFlags flags)
        {
            values.Remove(property);
        }

        private object GetValue(RadProperty property)
        {
            object value;
            return values.TryGetValue(property, out value) ? value : property.DefaultValue;
        }
    }

    public class GridDataCellElement : LightVisualElement
    {
    }

    /// <summary>
    /// A row of the grid.
    /// </summary>
    public class GridViewRowInfo
    {
        public object DataBoundItem { get; internal set; }
    }

    /// <summary>
    /// A row bound to one item of the data source. Under a self-reference it sits below its parent row.
    /// </summary>
    public class GridViewDataRowInfo : GridViewRowInfo
    {
        internal GridViewDataRowInfo Parent;
        internal int Level;
        internal bool IsExpanded;
    }

    /// <summary>
    /// A column made from one public property of the bound item type; Name is the property name.
    /// </summary>
    public class GridViewDataColumn
    {
        internal readonly PropertyDescriptor Property;
        internal readonly DataGridViewTextBoxColumn GridColumn;

        internal GridViewDataColumn(PropertyDescriptor property)
        {
            Property = property;
            GridColumn = new DataGridViewTextBoxColumn();
            GridColumn.Name = property.Name;
            GridColumn.HeaderText = property.Name;
            GridColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
        }

        public string Name
        {
            get { return GridColumn.Name; }
        }

        public string HeaderText
        {
            get { return GridColumn.HeaderText; }
            set { GridColumn.HeaderText = value; }
        }

        /// <summary>
        /// The width in pixels; when the columns fill the grid it is this column's share of the width.
        /// </summary>
        public int Width
        {
            get { return GridColumn.Width; }
            set
            {
                GridColumn.Width = value;
                GridColumn.FillWeight = value;
            }
        }

        public ContentAlignment TextAlignment { get; set; } = ContentAlignment.MiddleLeft;

        public bool IsVisible
        {
            get { return GridColumn.Visible; }
            set { GridColumn.Visible = value; }
        }
    }

    public class CellFormattingEventArgs : EventArgs
    {
        public CellFormattingEventArgs(GridViewRowInfo row, GridViewDataColumn column, LightVisualElement cellElement)
        {
            Row = row;
            Column = column;
            CellElement = cellElement;
        }

        public GridViewRowInfo Row { get; private set; }

        public GridViewDataColumn Column { get; private set; }

        public LightVisualElement CellElement { get; private set; }
    }

    public class GridViewCellEventArgs : EventArgs
    {
        public GridViewCellEventArgs(GridViewRowInfo row, GridViewDataColumn column)
        {
            Row = row;
            Column = column;
        }

        public GridViewRowInfo Row { get; private set; }

        public GridViewDataColumn Column { get; private set; }
    }

    public class GridViewTemplate
    {
    }

    /// <summary>
    /// The grid's top-level template: how the bound rows are laid out.
    /// </summary>
    public class MasterGridViewTemplate : GridViewTemplate, ISupportInitialize
    {
        private readonly RadGridView owner;

        internal MasterGridViewTemplate(RadGridView owner)
        {
            this.owner = owner;
        }

        public bool AllowCellContextMenu { get; set; }

        public bool AllowColumnHeaderContextMenu { get; set; }

        public bool EnableSorting { get; set; }

        public TableViewDefinition ViewDefinition { get; set; }

        public bool ShowRowHeaderColumn
        {
            get { return owner.View.RowHeadersVisible; }
            set { owner.View.RowHeadersVisible = value; }
        }

        public GridViewAutoSizeColumnsMode AutoSizeColumnsMode
        {
            get
            {
                return owner.View.AutoSizeColumnsMode == DataGridViewAutoSizeColumnsMode.Fill
                    ? GridViewAutoSizeColumnsMode.Fill : GridViewAutoSizeColumnsMode.None;
            }
            set
            {
                owner.View.AutoSizeColumnsMode = value == GridViewAutoSizeColumnsMode.Fill
                    ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
            }
        }

        /// <summary>
        /// Reads the bound items' values again and repaints; the rows and the scroll position stay.
        /// </summary>
        public void Refresh()
        {
            owner.View.Invalidate();
        }

        /// <summary>
        /// Shows the child rows of every row.
        /// </summary>
        public void ExpandAll()
        {
            owner.ExpandAll();
        }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }
    }

    /// <summary>
    /// The self-reference of the grid: a row whose child member equals another row's parent member is shown under it.
    /// </summary>
    public class GridViewRelationCollection
    {
        private readonly RadGridView owner;

        internal GridViewRelationCollection(RadGridView owner)
        {
            this.owner = owner;
        }

        internal string ParentMember;
        internal string ChildMember;

        public int Count
        {
            get { return ParentMember == null ? 0 : 1; }
        }

        /// <param name="template">The template whose rows nest.</param>
        /// <param name="parentMember">The property that identifies a row (e.g. FileId).</param>
        /// <param name="childMember">The property that holds the parent row's value (e.g. ParentFolderId).</param>
        public void AddSelfReference(GridViewTemplate template, string parentMember, string childMember)
        {
            ParentMember = parentMember;
            ChildMember = childMember;
            owner.LoadRows();
        }
    }

    /// <summary>
    /// The vertical scroll bar; Value is the index of the first row shown.
    /// </summary>
    public class RadScrollBarElement
    {
        private readonly DataGridView view;

        internal RadScrollBarElement(DataGridView view)
        {
            this.view = view;
        }

        public int Value
        {
            get { return Math.Max(view.FirstDisplayedScrollingRowIndex, 0); }
            set { view.FirstDisplayedScrollingRowIndex = value; }
        }
    }

    public class GridTableElement
    {
        private readonly DataGridView view;

        internal GridTableElement(DataGridView view)
        {
            this.view = view;
            VScrollBar = new RadScrollBarElement(view);
        }

        public RadScrollBarElement VScrollBar { get; private set; }

        public int RowHeight
        {
            get { return view.RowTemplate.Height; }
            set
            {
                view.RowTemplate.Height = value;
                foreach (DataGridViewRow row in view.Rows)
                {
                    row.Height = value;
                }
            }
        }
    }

    /// <summary>
    /// A read-only grid over a bound list. Rows are the list's items in list order; under a self-reference
    /// each row follows its parent, indented in the first visible column, and is shown once its parent is
    /// expanded. Cells show the item's property values and are formatted through CellFormatting.
    /// </summary>
    public class RadGridView : Control, ISupportInitialize
    {
        private const int LevelIndent = 16;

        internal readonly DataGridView View = new DataGridView();
        private readonly List<GridViewDataColumn> columns = new List<GridViewDataColumn>();
        private readonly List<GridViewDataRowInfo> rows = new List<GridViewDataRowInfo>();
        private readonly List<GridViewDataRowInfo> shownRows = new List<GridViewDataRowInfo>();
        private object dataSource;
        private int updateCount;

        public RadGridView()
        {
            View.Dock = DockStyle.Fill;
            View.VirtualMode = true;
            View.ReadOnly = true;
            View.AllowUserToAddRows = false;
            View.AllowUserToDeleteRows = false;
            View.AllowUserToResizeRows = false;
            View.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            View.MultiSelect = false;
            View.BackgroundColor = Color.White;
            View.CellValueNeeded += View_CellValueNeeded;
            View.CellPainting += View_CellPainting;
            View.CellClick += View_CellClick;
            Controls.Add(View);
            MasterTemplate = new MasterGridViewTemplate(this);
            Relations = new GridViewRelationCollection(this);
            TableElement = new GridTableElement(View);
            PrintStyle = new GridPrintStyle();
        }

        public event CellFormattingEventHandler CellFormatting;

        public event CellFormattingEventHandler ViewCellFormatting;

        public event GridViewCellEventHandler CellClick;

        public MasterGridViewTemplate MasterTemplate { get; private set; }

        public GridViewRelationCollection Relations { get; private set; }

        public GridTableElement TableElement { get; private set; }

        public GridPrintStyle PrintStyle { get; private set; }

        public string ThemeName { get; set; }

        /// <summary>
        /// The grid never offers a new-row line; the value is kept.
        /// </summary>
        public bool AllowAddNewRow { get; set; }

        public bool ShowGroupPanel { get; set; }

        public bool ShowNoDataText { get; set; }

        public bool ReadOnly
        {
            get { return View.ReadOnly; }
            set { View.ReadOnly = value; }
        }

        /// <summary>
        /// Every bound row, parents before their children.
        /// </summary>
        public IReadOnlyList<GridViewRowInfo> Rows
        {
            get { return rows; }
        }

        /// <summary>
        /// One column per public property of the bound item type, made when the first list is bound.
        /// </summary>
        public IReadOnlyList<GridViewDataColumn> Columns
        {
            get { return columns; }
        }

        /// <summary>
        /// The bound list. Setting it, even to the same list, shows its current items.
        /// </summary>
        public object DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                if (columns.Count == 0)
                {
                    foreach (PropertyDescriptor property in ListBindingHelper.GetListItemProperties(value))
                    {
                        GridViewDataColumn column = new GridViewDataColumn(property);
                        columns.Add(column);
                        View.Columns.Add(column.GridColumn);
                    }
                }
                LoadRows();
            }
        }

        public void BeginUpdate()
        {
            updateCount++;
        }

        /// <summary>
        /// Ends a BeginUpdate; the last one shows the rows bound in between.
        /// </summary>
        public void EndUpdate()
        {
            updateCount--;
            LoadRows();
        }

        /// <summary>
        /// The cells' text takes the grid's colour.
        /// </summary>
        protected override void OnForeColorChanged(EventArgs e)
        {
            base.OnForeColorChanged(e);
            View.DefaultCellStyle.ForeColor = ForeColor;
        }

        void ISupportInitialize.BeginInit()
        {
            ((ISupportInitialize)View).BeginInit();
        }

        void ISupportInitialize.EndInit()
        {
            ((ISupportInitialize)View).EndInit();
        }

        /// <summary>
        /// Makes the rows from the bound list. Under the self-reference a row goes under the first row whose
        /// parent member equals its child member; rows start collapsed. A row with no such parent (or in a
        /// loop of parents) is a top row.
        /// </summary>
        internal void LoadRows()
        {
            if (updateCount > 0)
            {
                return;
            }
            rows.Clear();
            List<GridViewDataRowInfo> items = new List<GridViewDataRowInfo>();
            IList list = ListBindingHelper.GetList(dataSource) as IList;
            if (list != null)
            {
                foreach (object item in list)
                {
                    items.Add(new GridViewDataRowInfo { DataBoundItem = item });
                }
            }
            if (Relations.Count > 0 && items.Count > 0)
            {
                PropertyDescriptorCollection properties = ListBindingHelper.GetListItemProperties(dataSource);
                PropertyDescriptor key = properties.Find(Relations.ParentMember, false);
                PropertyDescriptor parentKey = properties.Find(Relations.ChildMember, false);
                Dictionary<object, GridViewDataRowInfo> byKey = new Dictionary<object, GridViewDataRowInfo>();
                foreach (GridViewDataRowInfo row in items)
                {
                    object value = key.GetValue(row.DataBoundItem);
                    if (value != null && !byKey.ContainsKey(value))
                    {
                        byKey.Add(value, row);
                    }
                }
                foreach (GridViewDataRowInfo row in items)
                {
                    object value = parentKey.GetValue(row.DataBoundItem);
                    GridViewDataRowInfo parent;
                    if (value != null && byKey.TryGetValue(value, out parent) && parent != row)
                    {
                        row.Parent = parent;
                    }
                }
                HashSet<GridViewDataRowInfo> placed = new HashSet<GridViewDataRowInfo>();
                foreach (GridViewDataRowInfo row in items)
                {
                    if (row.Parent == null)
                    {
                        AddWithChildren(row, 0, items, placed);
                    }
                }
                foreach (GridViewDataRowInfo row in items)
                {
                    if (!placed.Contains(row))
                    {
                        row.Parent = null;
                        AddWithChildren(row, 0, items, placed);
                    }
                }
            }
            else
            {
                rows.AddRange(items);
            }
            ShowRows();
        }

        private void AddWithChildren(GridViewDataRowInfo row, int level, List<GridViewDataRowInfo> items, HashSet<GridViewDataRowInfo> placed)
        {
            row.Level = level;
            placed.Add(row);
            rows.Add(row);
            foreach (GridViewDataRowInfo child in items)
            {
                if (child.Parent == row && !placed.Contains(child))
                {
                    AddWithChildren(child, level + 1, items, placed);
                }
            }
        }

        internal void ExpandAll()
        {
            foreach (GridViewDataRowInfo row in rows)
            {
                row.IsExpanded = true;
            }
            ShowRows();
        }

        /// <summary>
        /// Puts the rows whose parents are all expanded into the DataGridView.
        /// </summary>
        private void ShowRows()
        {
            shownRows.Clear();
            foreach (GridViewDataRowInfo row in rows)
            {
                GridViewDataRowInfo parent = row.Parent;
                while (parent != null && parent.IsExpanded)
                {
                    parent = parent.Parent;
                }
                if (parent == null)
                {
                    shownRows.Add(row);
                }
            }
            View.RowCount = 0;
            View.RowCount = shownRows.Count;
            View.Invalidate();
        }

        private void View_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            e.Value = columns[e.ColumnIndex].Property.GetValue(shownRows[e.RowIndex].DataBoundItem);
        }

        private void View_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0 || e.RowIndex >= shownRows.Count)
            {
                return;
            }
            GridViewDataRowInfo row = shownRows[e.RowIndex];
            GridViewDataColumn column = columns[e.ColumnIndex];
            GridDataCellElement cell = new GridDataCellElement();
            cell.Text = Convert.ToString(e.FormattedValue);
            cell.TextAlignment = column.TextAlignment;
            CellFormattingEventArgs args = new CellFormattingEventArgs(row, column, cell);
            if (ViewCellFormatting != null)
            {
                ViewCellFormatting(this, args);
            }
            if (CellFormatting != null)
            {
                CellFormatting(this, args);
            }

            DataGridViewPaintParts parts = DataGridViewPaintParts.Background | DataGridViewPaintParts.SelectionBackground;
            if (cell.DrawBorder)
            {
                parts |= DataGridViewPaintParts.Border;
            }
            e.Paint(e.CellBounds, parts);
            Rectangle content = e.CellBounds;
            if (columns.Find(c => c.IsVisible) == column)
            {
                content.X += row.Level * LevelIndent;
                content.Width -= row.Level * LevelIndent;
            }
            if (cell.Image != null)
            {
                int top = content.Y + (content.Height - cell.Image.Height) / 2;
                e.Graphics.DrawImage(cell.Image, content.X + 2, top, cell.Image.Width, cell.Image.Height);
                content.X += cell.Image.Width + 4;
                content.Width -= cell.Image.Width + 4;
            }
            bool selected = (e.State & DataGridViewElementStates.Selected) != 0;
            TextRenderer.DrawText(e.Graphics, cell.Text, e.CellStyle.Font, content,
                selected ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor, TextFlags(cell.TextAlignment));
            e.Handled = true;
        }

        private static TextFormatFlags TextFlags(ContentAlignment alignment)
        {
            TextFormatFlags flags = TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix;
            int value = (int)alignment;
            if ((value & 0x222) != 0)
            {
                flags |= TextFormatFlags.HorizontalCenter;
            }
            else if ((value & 0x444) != 0)
            {
                flags |= TextFormatFlags.Right;
            }
            if ((value & 0x70) != 0)
            {
                flags |= TextFormatFlags.VerticalCenter;
            }
            else if ((value & 0x700) != 0)
            {
                flags |= TextFormatFlags.Bottom;
            }
            return flags;
        }

        private void View_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0 || CellClick == null)
            {
                return;
            }
            CellClick(this, new GridViewCellEventArgs(shownRows[e.RowIndex], columns[e.ColumnIndex]));
        }
    }
}
