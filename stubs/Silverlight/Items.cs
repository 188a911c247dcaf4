// Stands in for Silverlight's item controls (System.Windows.Controls ItemsControl, ComboBox, ListBox,
// TabControl, TreeView, DataGrid, and System.Windows.Controls.Primitives.Selector): items, the
// ItemsSource they reflect, and selection, without item containers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace System.Windows.Controls
{
    [ContentProperty("Items")]
    public class ItemsControl : Control
    {
        IEnumerable itemsSource;

        public ItemsControl() => Items = new ItemCollection(this);
        public ItemCollection Items { get; }
        public string DisplayMemberPath { get; set; }
        public DataTemplate ItemTemplate { get; set; }

        public IEnumerable ItemsSource
        {
            get => itemsSource;
            set
            {
                if (ReferenceEquals(itemsSource, value)) return;
                if (itemsSource is INotifyCollectionChanged oldSource) oldSource.CollectionChanged -= SourceChanged;
                itemsSource = value;
                if (value is INotifyCollectionChanged newSource) newSource.CollectionChanged += SourceChanged;
                // Local Items are only hidden while a source is set, not rejected; Silverlight
                // throws InvalidOperationException when ItemsSource is set while Items is not
                // empty.
                Items.Source = value;
                OnItemsSourceChanged();
            }
        }

        void SourceChanged(object sender, NotifyCollectionChangedEventArgs e) => OnItemsChanged(e);
        internal virtual void OnItemsSourceChanged() { }
        internal virtual void OnItemsChanged(NotifyCollectionChangedEventArgs e) { }
    }

    public sealed class ItemCollection : IEnumerable<object>
    {
        readonly ItemsControl owner;
        readonly List<object> local = new List<object>();
        internal IEnumerable Source;

        internal ItemCollection(ItemsControl owner) => this.owner = owner;
        IEnumerable<object> Current => Source != null ? Source.Cast<object>() : local;

        public int Count => Current.Count();
        public object this[int index] => Current.ElementAt(index);

        public void Add(object value)
        {
            if (Source != null) throw new InvalidOperationException("Operation not supported while ItemsSource is in use.");
            local.Add(value);
            FrameworkElement.Adopt(value, owner);
            owner.OnItemsChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, value, local.Count - 1));
        }

        public int IndexOf(object value)
        {
            int i = 0;
            foreach (var item in Current) { if (Equals(item, value)) return i; i++; }
            return -1;
        }

        public bool Contains(object value) => IndexOf(value) >= 0;
        public IEnumerator<object> GetEnumerator() => Current.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems) { RemovedItems = removedItems; AddedItems = addedItems; }
        public IList AddedItems { get; }
        public IList RemovedItems { get; }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class ComboBox : Selector
    {
        public event EventHandler DropDownClosed;
        internal void RaiseDropDownClosed() => DropDownClosed?.Invoke(this, EventArgs.Empty);
    }

    public class ListBox : Selector { }

    public class TabControl : ItemsControl
    {
        /// <summary>
        /// A plain property here: setting it raises no event and need not name one of the items,
        /// while Silverlight's TabControl raises SelectionChanged and keeps SelectedIndex in step.
        /// </summary>
        public object SelectedItem { get; set; }

        // The first tab added is selected.
        internal override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            if (SelectedItem == null && e.Action == NotifyCollectionChangedAction.Add) SelectedItem = e.NewItems[0];
        }
    }

    public class TreeView : ItemsControl
    {
        public object SelectedItem { get; internal set; }
        public event RoutedPropertyChangedEventHandler<object> SelectedItemChanged;

        internal void Select(object item)
        {
            var old = SelectedItem;
            if (Equals(old, item)) return;
            SelectedItem = item;
            SelectedItemChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<object>(old, item) { OriginalSource = this });
        }
    }

    public class DataGrid : Control
    {
        IEnumerable itemsSource;
        public IEnumerable ItemsSource
        {
            get => itemsSource;
            set { itemsSource = value; SelectedItem = null; }
        }
        /// <summary>
        /// Setting it raises no event and is not checked against ItemsSource, unlike Silverlight's
        /// DataGrid, which raises SelectionChanged when the selection changes.
        /// </summary>
        public object SelectedItem { get; set; }
        public bool IsReadOnly { get; set; }
    }
}

namespace System.Windows.Controls.Primitives
{
    public abstract class Selector : ItemsControl
    {
        int selectedIndex = -1;
        object selectedItem;

        public event SelectionChangedEventHandler SelectionChanged;

        public int SelectedIndex
        {
            get => selectedIndex;
            set => Select(value >= 0 && value < Items.Count ? value : -1);
        }

        // Selects the first item that Equals the value, else clears the selection.
        public object SelectedItem
        {
            get => selectedItem;
            set => Select(value == null ? -1 : Items.IndexOf(value));
        }

        void Select(int index)
        {
            var item = index >= 0 ? Items[index] : null;
            if (index == selectedIndex && Equals(item, selectedItem)) return;
            var old = selectedItem;
            bool had = selectedIndex >= 0;
            selectedIndex = index;
            selectedItem = item;
            var removed = had ? new List<object> { old } : new List<object>();
            var added = index >= 0 ? new List<object> { item } : new List<object>();
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(removed, added) { OriginalSource = this });
        }

        internal override void OnItemsSourceChanged() => Select(-1);

        // Keeps the selection on its item as the items move; removing the selected item clears it.
        internal override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            if (selectedIndex < 0) return;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add when e.NewStartingIndex >= 0:
                    if (e.NewStartingIndex <= selectedIndex) selectedIndex += e.NewItems.Count;
                    break;
                case NotifyCollectionChangedAction.Remove when e.OldStartingIndex >= 0:
                case NotifyCollectionChangedAction.Replace when e.OldStartingIndex >= 0:
                    if (selectedIndex >= e.OldStartingIndex && selectedIndex < e.OldStartingIndex + e.OldItems.Count) Select(-1);
                    else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldStartingIndex < selectedIndex) selectedIndex -= e.OldItems.Count;
                    break;
                default:
                    int i = 0, found = -1;
                    foreach (var x in Items) { if (ReferenceEquals(x, selectedItem) || Equals(x, selectedItem)) { found = i; break; } i++; }
                    if (found < 0) Select(-1); else selectedIndex = found;
                    break;
            }
        }
    }
}
