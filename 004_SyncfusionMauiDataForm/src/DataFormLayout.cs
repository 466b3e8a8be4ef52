/*
 * Arranges the data form's item views on a grid of rows and columns, and draws each item's label,
 * editor frame and validation message. DataFormLayout.AddLayoutChildren walks the visible items
 * and assigns each one a RowIndex and ColumnIndex through PlaceItems. It also fills the shared
 * rowHeights list that Measure, ArrangeChildren and GetRowStart read later, so placement has to
 * run before measuring or the bounds come from old rows. Each child view reports its item through
 * IDataFormItemView, which is how the layout finds its row and spans. DataFormItemView and its
 * text-input subclass size an editor over a drawing canvas, and the group header view expands or
 * collapses its group when tapped.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.Layouts;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Graphics.Internals;

namespace Syncfusion.Maui.DataForm
{
    /// <summary>
    /// Lays the item views out in rows and columns: ColumnCount columns (a group uses its own),
    /// ColumnSpan and RowSpan cells per item, RowOrder rows first, then the rest in order; a group
    /// shows its header row and, while expanded, its items.
    /// </summary>
    internal class DataFormLayout : Layout, ILayoutManager
    {
        /// <summary>
        /// The form that supplies the items, column count, item views and layout settings; all
        /// placement reads from it.
        /// </summary>
        private readonly SfDataForm dataForm;

        /// <summary>
        /// Height of each grid row, indexed by absolute row across the whole form with group header
        /// rows included; AddLayoutChildren rebuilds it, and it is summed to find row starts and
        /// item heights.
        /// </summary>
        private readonly List<double> rowHeights = new List<double>();

        internal DataFormLayout(SfDataForm dataForm)
        {
            this.dataForm = dataForm;
        }

        internal Size ViewPortSize { get; set; }

        internal void UpdateLayout()
        {
            // Placement divides ViewPortSize.Width by the column count to size items, so it waits
            // until a positive width is known; a new measure pass is requested either way.
            if (ViewPortSize.Width > 0)
            {
                AddLayoutChildren(true);
            }

            InvalidateMeasure();
        }

        internal void RemoveLayoutChildren(View itemView)
        {
            // Only detaches the view; rowHeights and the item's row and column indexes keep their
            // values until the next AddLayoutChildren.
            Remove(itemView);
        }

        /// <summary>
        /// Every row is realized, so a scroll needs no new children.
        /// </summary>
        internal void UpdateScrollChange(double scrollY)
        {
        }

        /// <summary>
        /// Places the visible items in rows and adds their views.
        /// </summary>
        internal void AddLayoutChildren(bool refresh)
        {
            // Starts over: children and row heights are rebuilt from scratch, so every visible
            // item gets new indexes.
            Clear();
            rowHeights.Clear();
            // Ungrouped items collected since the last group header; they are placed as one block
            // so they share rows.
            var pending = new List<DataFormItem>();
            foreach (var viewItem in dataForm.Items?.Where(item => item.IsVisible) ?? Enumerable.Empty<DataFormViewItem>())
            {
                if (viewItem is DataFormGroupItem group)
                {
                    // Flushes the ungrouped items that came before this group so they take the
                    // rows above its header, using the form's column count.
                    PlaceItems(pending, dataForm.ColumnCount);
                    pending.Clear();
                    // The header takes the next free row, and rowHeights.Count is that row's index
                    // because every placed row has already been appended.
                    group.RowIndex = rowHeights.Count;
                    rowHeights.Add(DataFormViewHelper.GroupHeaderHeight);
                    if (group.HeaderView != null)
                    {
                        Add(group.HeaderView);
                    }

                    // A collapsed group adds only its header row; its items get no views and keep
                    // whatever indexes they had.
                    if (group.IsExpanded)
                    {
                        // Group items are placed right under the header, because PlaceItems starts
                        // at rowHeights.Count, and they use the group's own column count.
                        PlaceItems(group.Items.Where(item => item.IsVisible).ToList(), group.ColumnCount);
                    }
                }
                else if (viewItem is DataFormItem item)
                {
                    pending.Add(item);
                }
            }

            // Places the ungrouped items after the last group, or all of them when there are no
            // groups.
            PlaceItems(pending, dataForm.ColumnCount);
        }

        internal double GetRowStart(int row)
        {
            // The top of a row is the sum of the heights of all rows before it; e.g. heights 48,
            // 52, 52 give row 2 a start of 100, and row 0 starts at 0.
            return rowHeights.Take(row).Sum();
        }

        protected override ILayoutManager CreateLayoutManager()
        {
            return this;
        }

        Size ILayoutManager.Measure(double widthConstraint, double heightConstraint)
        {
            // An unbounded width, as inside a vertical scroll view, falls back to the viewport
            // width.
            var width = double.IsFinite(widthConstraint) ? widthConstraint : ViewPortSize.Width;
            foreach (var child in Children)
            {
                var bounds = GetChildBounds(child, width);
                child.Measure(bounds.Width, bounds.Height);
            }

            // The total height is the sum of every row, header rows included.
            return new Size(width, rowHeights.Sum());
        }

        Size ILayoutManager.ArrangeChildren(Rect bounds)
        {
            foreach (var child in Children)
            {
                child.Arrange(GetChildBounds(child, bounds.Width));
            }

            return bounds.Size;
        }

        private Rect GetChildBounds(IView child, double width)
        {
            // Group header views carry a DataFormGroupItem; they, and any view without an item,
            // take the header branch.
            var viewItem = (child as IDataFormItemView)?.DataFormItemBase;
            if (viewItem is not DataFormItem item)
            {
                // A header fills the full width at its group's row, and a view without an item
                // goes to row 0.
                return new Rect(0, GetRowStart(viewItem?.RowIndex ?? 0), width, DataFormViewHelper.GroupHeaderHeight);
            }

            // Width of one column; e.g. width 360 with 3 columns gives 120, so an item at
            // ColumnIndex 1 that spans 2 starts at 120 and is 240 wide.
            var columnWidth = width / GetColumnCount(child as DataFormItemView);
            // Adds up the rows the item spans, so a two-row item covers both rows, including any
            // extra height that other items forced on them.
            var height = rowHeights.Skip(item.RowIndex).Take(item.RowSpan).Sum();
            // ColumnSpan is capped at the column count, in line with the clamp used when the item
            // was placed.
            return new Rect(item.ColumnIndex * columnWidth, GetRowStart(item.RowIndex), columnWidth * Math.Min(item.ColumnSpan, GetColumnCount(child as DataFormItemView)), height);
        }

        private int GetColumnCount(DataFormItemView itemView)
        {
            // Items in a group use the group's column count and the rest use the form's; counts
            // below one become one so the width division stays valid.
            return Math.Max(1, itemView?.GroupItem?.ColumnCount ?? dataForm.ColumnCount);
        }

        /// <summary>
        /// Puts each item into the first free cells from its row: a RowOrder row, or the row of the
        /// item placed before it.
        /// </summary>
        private void PlaceItems(List<DataFormItem> items, int columnCount)
        {
            // Math.Clamp below throws when its minimum exceeds its maximum, so the count is raised
            // to at least one.
            columnCount = Math.Max(1, columnCount);
            // Rows are numbered absolutely; this block begins at the first unused row, so RowOrder
            // values are offsets from here.
            var startRow = rowHeights.Count;
            // Occupied (row, column) cells of this block only.
            var used = new HashSet<(int Row, int Column)>();
            // Items with a RowOrder come first, sorted by row and then by their order within the
            // row; the others follow in their given order and flow into the free cells.
            var ordered = items.Where(item => item.RowOrder >= 0).OrderBy(item => item.RowOrder).ThenBy(item => item.ItemsOrderInRow)
                .Concat(items.Where(item => item.RowOrder < 0));
            // Row where the next unordered item starts searching; it moves to the row of each
            // unordered item placed, so flow items never land above the one before them.
            var flowRow = startRow;
            foreach (var item in ordered)
            {
                // Spans are clamped to fit: with 3 columns a ColumnSpan of 5 becomes 3, and 0
                // becomes 1.
                var span = Math.Clamp(item.ColumnSpan, 1, columnCount);
                var rowSpan = Math.Max(1, item.RowSpan);
                var row = item.RowOrder >= 0 ? startRow + item.RowOrder : flowRow;
                var column = 0;
                // Scans left to right and wraps to the next row until a rowSpan by span rectangle
                // is empty; e.g. with 2 columns and (0,0) taken, a span-1 item goes to (0,1) while
                // a span-2 item wraps to (1,0).
                while (!IsFree(used, row, column, rowSpan, span))
                {
                    column++;
                    if (column + span > columnCount)
                    {
                        column = 0;
                        row++;
                    }
                }

                // Marks every covered cell so later items in the block skip them.
                for (var r = row; r < row + rowSpan; r++)
                {
                    for (var c = column; c < column + span; c++)
                    {
                        used.Add((r, c));
                    }
                }

                item.RowIndex = row;
                item.ColumnIndex = column;
                // Only unordered items move the flow row; ordered items sit at fixed rows and do
                // not change where flow items start searching.
                if (item.RowOrder < 0)
                {
                    flowRow = row;
                }

                // Looks up the view built for this item; an item without a view still takes its
                // cells but adds no height.
                var itemView = ((IDataFormItemInfo)dataForm).DataFormItemsView?.FirstOrDefault(view => view.DataFormItem == item);
                // Height needed per spanned row: the view's height at its column width, split
                // across its rows; e.g. viewport 300, 3 columns and span 2 give width 200, and a
                // 104-high item over 2 rows asks 52 per row.
                var unitHeight = itemView == null ? 0 : DataFormViewHelper.GetItemHeight(itemView, ViewPortSize.Width / columnCount * span) / rowSpan;
                // Grows rowHeights to cover the item's rows; rows that are skipped, such as a gap
                // left by a large RowOrder, stay at zero unless another item fills them.
                while (rowHeights.Count < row + rowSpan)
                {
                    rowHeights.Add(0);
                }

                for (var r = row; r < row + rowSpan; r++)
                {
                    // A row is as tall as the largest share any item puts on it.
                    rowHeights[r] = Math.Max(rowHeights[r], unitHeight);
                }

                if (itemView != null)
                {
                    Add(itemView);
                }
            }
        }

        /// <summary>
        /// True when none of the rowSpan by span cells that start at (row, column) is taken.
        /// </summary>
        private static bool IsFree(HashSet<(int Row, int Column)> used, int row, int column, int rowSpan, int span)
        {
            for (var r = row; r < row + rowSpan; r++)
            {
                for (var c = column; c < column + span; c++)
                {
                    if (used.Contains((r, c)))
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }

    /// <summary>
    /// The view of one item: its label and messages drawn on a canvas, and its editor.
    /// </summary>
    internal class DataFormItemView : Layout, ILayoutManager, IDrawable, IDataFormItemView
    {
        /// <summary>
        /// Canvas that draws the label, the border and the messages; it is added before the editor,
        /// so the editor sits on top of it.
        /// </summary>
        private readonly GraphicsView canvasView;

        internal DataFormItemView(DataFormItem dataFormItem, DataFormGroupItem groupItem, SfDataForm dataForm)
        {
            this.DataFormItem = dataFormItem;
            this.GroupItem = groupItem;
            this.DataForm = dataForm;
            // The view is its own drawable, so the canvas calls Draw when it repaints.
            this.canvasView = new GraphicsView { Drawable = this };
            Add(canvasView);
            if (dataFormItem.DataFormEditorView != null)
            {
                Add(dataFormItem.DataFormEditorView);
            }
        }

        internal DataFormItem DataFormItem { get; }

        internal DataFormGroupItem GroupItem { get; }

        internal SfDataForm DataForm { get; }

        public DataFormViewItem DataFormItemBase => DataFormItem;

        /// <summary>
        /// Plain items follow the form's layout settings and use a left label when no settings are
        /// set; subclasses override this.
        /// </summary>
        internal virtual DataFormLabelPosition LabelPosition => DataForm.DefaultLayoutSettings?.LabelPosition ?? DataFormLabelPosition.Left;

        /// <summary>
        /// Whether validation messages are drawn under the editor.
        /// </summary>
        internal virtual bool ShowMessages => true;

        internal void InvalidateView()
        {
            // Redraws the canvas and also asks for a new measure, since a message changes the
            // item's height.
            canvasView.Invalidate();
            InvalidateMeasure();
        }

        public virtual void Draw(ICanvas canvas, RectF dirtyRect)
        {
            if (DataFormItem.ShowLabel && !string.IsNullOrEmpty(DataFormItem.LabelText))
            {
                DataFormItemViewHelper.DrawLabelText(canvas, dirtyRect, DataFormItem, FlowDirection, LabelPosition, GroupItem);
            }

            DataFormItemViewHelper.DrawEditorBorder(canvas, dirtyRect, DataFormItem, LabelPosition, GroupItem, FlowDirection, DataForm);
            var isError = !string.IsNullOrEmpty(DataFormItem.ErrorMessage);
            // An error message comes first; the valid message appears only when a validation has
            // set IsValid to true, not while it is unset.
            var message = isError ? DataFormItem.ErrorMessage : DataFormItem.IsValid == true ? DataFormItem.ValidMessage : null;
            if (ShowMessages && !string.IsNullOrEmpty(message))
            {
                // The message is drawn right under the editor and as wide as it.
                var editorBounds = DataFormItemViewHelper.GetEditorBounds(dirtyRect, DataFormItem, LabelPosition, GroupItem);
                var style = isError ? DataForm.ErrorLabelTextStyle : DataForm.ValidMessageLabelTextStyle;
                var height = DataFormViewHelper.GetValidationLabelHeight(DataFormItem, dirtyRect.Width, editorBounds.Width);
                canvas.FontColor = style.TextColor;
                canvas.DrawText(message, new Rect(editorBounds.X, editorBounds.Bottom, editorBounds.Width, height), Microsoft.Maui.Graphics.HorizontalAlignment.Left, Microsoft.Maui.Graphics.VerticalAlignment.Top, style);
            }
        }

        protected override ILayoutManager CreateLayoutManager()
        {
            return this;
        }

        Size ILayoutManager.Measure(double widthConstraint, double heightConstraint)
        {
            // Height comes from GetItemHeight, the same calculation PlaceItems uses for row
            // heights.
            var size = new Size(widthConstraint, DataFormViewHelper.GetItemHeight(this, widthConstraint));
            var editorBounds = DataFormItemViewHelper.GetEditorBounds(new Rect(Point.Zero, size), DataFormItem, LabelPosition, GroupItem);
            canvasView.Measure(size.Width, size.Height);
            DataFormItem.DataFormEditorView?.Measure(editorBounds.Width, editorBounds.Height);
            return size;
        }

        Size ILayoutManager.ArrangeChildren(Rect bounds)
        {
            // The canvas covers the whole item, and the editor gets the part that the helper works
            // out from the label position.
            canvasView.Arrange(bounds);
            DataFormItem.DataFormEditorView?.Arrange(DataFormItemViewHelper.GetEditorBounds(bounds, DataFormItem, LabelPosition, GroupItem));
            return bounds.Size;
        }
    }

    /// <summary>
    /// The item view of <see cref="DataFormLayoutType.TextInputLayout"/>: the label above the editor,
    /// an outline around it, and the messages as helper text.
    /// </summary>
    internal class DataFormItemTextInputLayout : DataFormItemView
    {
        internal DataFormItemTextInputLayout(DataFormItem dataFormItem, DataFormGroupItem groupItem, SfDataForm dataForm) : base(dataFormItem, groupItem, dataForm)
        {
        }

        /// <summary>
        /// The label is always above the editor, whatever the form's setting.
        /// </summary>
        internal override DataFormLabelPosition LabelPosition => DataFormLabelPosition.Top;

        /// <summary>
        /// Messages are drawn only when helper text is enabled, and they are shown when no settings
        /// exist.
        /// </summary>
        internal override bool ShowMessages => DataForm.TextInputLayoutSettings?.ShowHelperText ?? true;

        public override void Draw(ICanvas canvas, RectF dirtyRect)
        {
            base.Draw(canvas, dirtyRect);
            if (DataForm.TextInputLayoutSettings?.ContainerType == TextInputLayoutContainerType.Outlined)
            {
                canvas.StrokeSize = 1;
                // The outline is grey normally and takes the error color while an error message is
                // set.
                canvas.StrokeColor = string.IsNullOrEmpty(DataFormItem.ErrorMessage) ? Color.FromRgba(0, 0, 0, 0.38) : DataForm.ErrorLabelTextStyle.TextColor;
                canvas.DrawRoundedRectangle(DataFormItemViewHelper.GetEditorBounds(dirtyRect, DataFormItem, LabelPosition, GroupItem), 4d);
            }
        }
    }

    /// <summary>
    /// The header row of a group: its name and a chevron; a tap expands or collapses the group.
    /// </summary>
    internal class DataFormGroupHeaderView : GraphicsView, IDrawable, IDataFormItemView
    {
        private readonly DataFormGroupItem groupItem;

        internal DataFormGroupHeaderView(DataFormGroupItem groupItem, IDataFormItemInfo dataFormItemInfo)
        {
            this.groupItem = groupItem;
            this.Drawable = this;
            this.Background = groupItem.HeaderBackground;
            // Fixed height that matches the header row height the layout reserves.
            this.HeightRequest = DataFormViewHelper.GroupHeaderHeight;
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) =>
            {
                // Taps do nothing on groups that cannot collapse; after a toggle the header is
                // redrawn so the chevron follows the new state.
                if (groupItem.AllowExpandCollapse)
                {
                    dataFormItemInfo.ExpandCollapseGroup(groupItem);
                    Invalidate();
                }
            };
            GestureRecognizers.Add(tap);
        }

        public DataFormViewItem DataFormItemBase => groupItem;

        public void Draw(ICanvas canvas, RectF dirtyRect)
        {
            DataFormItemViewHelper.DrawGroupLabelText(canvas, dirtyRect, groupItem, FlowDirection, new Thickness());
            // The chevron is drawn only for groups that can expand or collapse.
            if (groupItem.AllowExpandCollapse)
            {
                DataFormItemViewHelper.DrawGroupIcon(canvas, dirtyRect, groupItem, FlowDirection, new Thickness());
            }
        }
    }

    /// <summary>
    /// Settings of the <see cref="DataFormLayoutType.TextInputLayout"/> item views.
    /// </summary>
    public class TextInputLayoutSettings : BindableObject
    {
        /// <summary>
        /// Identifies the <see cref="ContainerType"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ContainerTypeProperty =
            BindableProperty.Create(nameof(ContainerType), typeof(TextInputLayoutContainerType), typeof(TextInputLayoutSettings), TextInputLayoutContainerType.Outlined);

        /// <summary>
        /// Identifies the <see cref="ShowHelperText"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ShowHelperTextProperty =
            BindableProperty.Create(nameof(ShowHelperText), typeof(bool), typeof(TextInputLayoutSettings), true);

        /// <summary>
        /// Gets or sets the frame drawn around the editor.
        /// </summary>
        public TextInputLayoutContainerType ContainerType
        {
            get { return (TextInputLayoutContainerType)GetValue(ContainerTypeProperty); }
            set { SetValue(ContainerTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether validation messages are shown under the editor.
        /// </summary>
        public bool ShowHelperText
        {
            get { return (bool)GetValue(ShowHelperTextProperty); }
            set { SetValue(ShowHelperTextProperty, value); }
        }
    }
}
