// Stand-in for Syncfusion.Maui.ListView's SfListView: a list that keeps ItemsSource in a part-003
// DataSource, realizes one view per item from ItemTemplate inside its own content (a new source's views
// when the dispatcher next runs, as the platform list builds them when it is laid out), and keeps the
// selection. TapItem, DragItem and ScrollToEnd do what a user's tap, drag and scroll do.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Syncfusion.Maui.DataSource;

[assembly: InternalsVisibleTo("WinUI")]
[assembly: InternalsVisibleTo("ObreTo.Tests")]

namespace Syncfusion.Maui.ListView;

public class SfListView : ContentView
{
    public static readonly BindableProperty ItemsSourceProperty =
        BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView), null,
            propertyChanged: (b, o, n) => ((SfListView)b).DataSource.Source = n);

    public static readonly BindableProperty ItemTemplateProperty =
        BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfListView), null,
            propertyChanged: (b, o, n) => ((SfListView)b).RealizeLater());

    public static readonly BindableProperty SelectedItemProperty =
        BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfListView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfListView)b).OnSelectedItemChanged(n));

    public static readonly BindableProperty LoadMoreCommandProperty =
        BindableProperty.Create(nameof(LoadMoreCommand), typeof(ICommand), typeof(SfListView));

    public static readonly BindableProperty LoadMoreCommandParameterProperty =
        BindableProperty.Create(nameof(LoadMoreCommandParameter), typeof(object), typeof(SfListView));

    static readonly MethodInfo sendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic);

    readonly VerticalStackLayout itemViews = new();
    bool syncingSelection, realizing;

    public SfListView()
    {
        Content = itemViews;
        DataSource = new DataSource.DataSource();
        DataSource.DisplayItems.CollectionChanged += OnDisplayItemsChanged;
        SelectedItems.CollectionChanged += (s, e) =>
        {
            if (syncingSelection)
                return;
            syncingSelection = true;
            SelectedItem = SelectedItems.LastOrDefault();
            syncingSelection = false;
        };
    }

    public event EventHandler<ItemTappedEventArgs> ItemTapped;
    public event EventHandler<ItemSelectionChangedEventArgs> SelectionChanged;
    public event EventHandler<ItemDraggingEventArgs> ItemDragging;
    public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;

    public DataSource.DataSource DataSource { get; }

    public IEnumerable ItemsSource
    {
        get => (IEnumerable)GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public DataTemplate ItemTemplate
    {
        get => (DataTemplate)GetValue(ItemTemplateProperty);
        set => SetValue(ItemTemplateProperty, value);
    }

    public object SelectedItem
    {
        get => GetValue(SelectedItemProperty);
        set => SetValue(SelectedItemProperty, value);
    }

    public ObservableCollection<object> SelectedItems { get; } = new();

    // The item the list is on: the selected one.
    public object CurrentItem => SelectedItem;

    public SelectionMode SelectionMode { get; set; } = SelectionMode.Single;

    public ItemsLayoutBase ItemsLayout { get; set; }

    public bool IsScrollingEnabled { get; set; } = true;

    public bool IsLazyLoading { get; set; }

    public LoadMoreOption LoadMoreOption { get; set; }

    public ICommand LoadMoreCommand
    {
        get => (ICommand)GetValue(LoadMoreCommandProperty);
        set => SetValue(LoadMoreCommandProperty, value);
    }

    public object LoadMoreCommandParameter
    {
        get => GetValue(LoadMoreCommandParameterProperty);
        set => SetValue(LoadMoreCommandParameterProperty, value);
    }

    public DragStartMode DragStartMode { get; set; }

    public DragDropController DragDropController { get; set; } = new();

    public void ScrollTo(object item, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animated = true)
    {
        ScrollStateChanged?.Invoke(this, new ScrollStateChangedEventArgs());
    }

    // A user's tap on the item at index: ItemTapped, then the selection per SelectionMode, then the
    // tap gesture recognizers of the list itself, with the item's position.
    internal void TapItem(int index)
    {
        if (!IsEnabled)
            return;
        var item = DataSource.Items[index];
        ItemTapped?.Invoke(this, new ItemTappedEventArgs(item));
        var added = new List<object>();
        var removed = new List<object>();
        if (SelectionMode == SelectionMode.Multiple)
            (SelectedItems.Contains(item) ? removed : added).Add(item);
        else if (SelectionMode == SelectionMode.Single && !SelectedItems.Contains(item))
        {
            removed.AddRange(SelectedItems);
            added.Add(item);
        }
        if (added.Count + removed.Count > 0)
        {
            // Adding first keeps SelectedItem from passing through null.
            foreach (var a in added)
                SelectedItems.Add(a);
            foreach (var r in removed)
                SelectedItems.Remove(r);
            SelectionChanged?.Invoke(this, new ItemSelectionChangedEventArgs(added, removed));
        }
        var view = (View)itemViews.Children[index];
        Func<IElement, Point?> position = relativeTo => PositionOf(view, relativeTo);
        foreach (var tap in GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
            sendTapped.Invoke(tap, new object[] { this, position });
    }

    // A user's drag of the item at from to the place to.
    internal void DragItem(int from, int to)
    {
        if (DragStartMode == DragStartMode.None)
            return;
        ItemDragging?.Invoke(this, new ItemDraggingEventArgs(DragAction.Start));
        if (DragDropController.UpdateSource && ItemsSource is IList list)
        {
            var item = DataSource.Items[from];
            list.Remove(item);
            list.Insert(to, item);
        }
        ItemDragging?.Invoke(this, new ItemDraggingEventArgs(DragAction.Drop));
    }

    // A user's scroll to the end: with LoadMoreOption Auto it asks for more items.
    internal void ScrollToEnd()
    {
        ScrollStateChanged?.Invoke(this, new ScrollStateChangedEventArgs());
        if (LoadMoreOption == LoadMoreOption.Auto && !IsLazyLoading && LoadMoreCommand?.CanExecute(LoadMoreCommandParameter) == true)
            LoadMoreCommand.Execute(LoadMoreCommandParameter);
    }

    static Point? PositionOf(View view, IElement relativeTo)
    {
        double x = 0, y = 0;
        for (Element e = view; e != null && e != relativeTo; e = e.Parent)
        {
            if (e is VisualElement v)
            {
                x += v.X;
                y += v.Y;
            }
        }
        return new Point(x, y);
    }

    void OnSelectedItemChanged(object item)
    {
        if (syncingSelection)
            return;
        // SelectedItem keeps the value it was given while SelectedItems follows it.
        syncingSelection = true;
        if (item == null)
            SelectedItems.Clear();
        else if (!SelectedItems.Contains(item))
        {
            SelectedItems.Clear();
            SelectedItems.Add(item);
        }
        syncingSelection = false;
    }

    void OnDisplayItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Without groups the display index of an added or removed record is its index in Items (while the views are
        // still to be built, they are all built later).
        var rebuild = DataSource.GroupDescriptors.Count > 0 || realizing;
        if (!rebuild && e.Action == NotifyCollectionChangedAction.Add)
            itemViews.Insert(e.NewStartingIndex, CreateView(e.NewItems[0]));
        else if (!rebuild && e.Action == NotifyCollectionChangedAction.Remove)
            itemViews.RemoveAt(e.OldStartingIndex);
        else
            RealizeLater();
        // Items that left the list leave the selection.
        foreach (var gone in SelectedItems.Where(s => !DataSource.Items.Contains(s)).ToList())
            SelectedItems.Remove(gone);
    }

    // The views are built after the code that set the items has run on (the home pane numbers its popular songs
    // after it binds them).
    void RealizeLater()
    {
        if (realizing)
            return;
        realizing = true;
        Dispatcher.Dispatch(() =>
        {
            realizing = false;
            Realize();
        });
    }

    void Realize()
    {
        itemViews.Clear();
        foreach (var item in DataSource.Items)
            itemViews.Add(CreateView(item));
    }

    View CreateView(object item)
    {
        var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
        var view = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
        view.BindingContext = item;
        return view;
    }
}

public enum SelectionMode
{
    Single,
    Multiple
}

public enum LoadMoreOption
{
    None,
    Auto
}

public enum DragStartMode
{
    None,
    OnHold
}

public enum DragAction
{
    Start,
    Drop
}

public class DragDropController
{
    public bool UpdateSource { get; set; }
}

public abstract class ItemsLayoutBase
{
}

public class GridLayout : ItemsLayoutBase
{
    public int SpanCount { get; set; } = 2;
}

// Imported with `using static` by ListReservedSong, which calls nothing from it.
public class ListViewSelectionController
{
}

public class ItemTappedEventArgs : EventArgs
{
    public ItemTappedEventArgs(object dataItem) => DataItem = dataItem;

    public object DataItem { get; }
}

public class ItemSelectionChangedEventArgs : EventArgs
{
    public ItemSelectionChangedEventArgs(IList<object> addedItems, IList<object> removedItems)
    {
        AddedItems = addedItems;
        RemovedItems = removedItems;
    }

    public IList<object> AddedItems { get; }
    public IList<object> RemovedItems { get; }
}

public class ItemDraggingEventArgs : EventArgs
{
    public ItemDraggingEventArgs(DragAction action) => Action = action;

    public DragAction Action { get; }
}

public class ScrollStateChangedEventArgs : EventArgs
{
}
