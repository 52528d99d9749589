/*
 * Stand-in for the DLToolkit FlowListView package: a ListView that lays FlowItemsSource out in
 * rows of as many FlowColumnTemplate columns as FlowColumnMinWidth allows (one while the width is
 * unknown), and raises FlowItemTapped with the tapped item and FlowItemAppearing per item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace DLToolkit.Forms.Controls
{
    public class FlowListView : ListView
    {
        public static readonly BindableProperty FlowItemsSourceProperty = BindableProperty.Create(
            nameof(FlowItemsSource), typeof(IList), typeof(FlowListView), null,
            propertyChanged: (b, o, n) => ((FlowListView)b).OnFlowItemsSourceChanged(o as IList, n as IList));

        public static readonly BindableProperty FlowColumnTemplateProperty = BindableProperty.Create(
            nameof(FlowColumnTemplate), typeof(DataTemplate), typeof(FlowListView), null,
            propertyChanged: (b, o, n) => ((FlowListView)b).BuildRows());

        public static readonly BindableProperty FlowColumnMinWidthProperty = BindableProperty.Create(
            nameof(FlowColumnMinWidth), typeof(double), typeof(FlowListView), 50d,
            propertyChanged: (b, o, n) => ((FlowListView)b).BuildRows());

        /// <summary>
        /// This stub only stores the two infinite-loading properties and nothing here reads them,
        /// whereas the library shows a loading row at the end of the list when they are enabled.
        /// </summary>
        public static readonly BindableProperty FlowIsLoadingInfiniteProperty = BindableProperty.Create(
            nameof(FlowIsLoadingInfinite), typeof(bool), typeof(FlowListView), false);

        public static readonly BindableProperty FlowIsLoadingInfiniteEnabledProperty = BindableProperty.Create(
            nameof(FlowIsLoadingInfiniteEnabled), typeof(bool), typeof(FlowListView), false);

        private int columnCount;

        public FlowListView()
        {
            ItemTemplate = new DataTemplate(CreateRowCell);
            SizeChanged += (s, e) => BuildRows();
            ItemAppearing += (s, e) =>
            {
                foreach (var item in (IEnumerable<object>)e.Item)
                {
                    FlowItemAppearing?.Invoke(this, new ItemVisibilityEventArgs(item, FlowItemsSource.IndexOf(item)));
                }
            };
        }

        public event EventHandler<ItemTappedEventArgs> FlowItemTapped;

        public event EventHandler<ItemVisibilityEventArgs> FlowItemAppearing;

        public IList FlowItemsSource { get => (IList)GetValue(FlowItemsSourceProperty); set => SetValue(FlowItemsSourceProperty, value); }

        public DataTemplate FlowColumnTemplate { get => (DataTemplate)GetValue(FlowColumnTemplateProperty); set => SetValue(FlowColumnTemplateProperty, value); }

        public double FlowColumnMinWidth { get => (double)GetValue(FlowColumnMinWidthProperty); set => SetValue(FlowColumnMinWidthProperty, value); }

        public bool FlowIsLoadingInfinite { get => (bool)GetValue(FlowIsLoadingInfiniteProperty); set => SetValue(FlowIsLoadingInfiniteProperty, value); }

        public bool FlowIsLoadingInfiniteEnabled { get => (bool)GetValue(FlowIsLoadingInfiniteEnabledProperty); set => SetValue(FlowIsLoadingInfiniteEnabledProperty, value); }

        private void OnFlowItemsSourceChanged(IList oldItems, IList newItems)
        {
            if (oldItems is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= Items_CollectionChanged;
            if (newItems is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += Items_CollectionChanged;
            BuildRows();
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => BuildRows();

        private void BuildRows()
        {
            columnCount = Width > 0 && FlowColumnMinWidth > 0 ? Math.Max(1, (int)(Width / FlowColumnMinWidth)) : 1;
            var items = FlowItemsSource?.Cast<object>().ToList() ?? new List<object>();
            ItemsSource = Enumerable.Range(0, (items.Count + columnCount - 1) / columnCount)
                .Select(row => items.Skip(row * columnCount).Take(columnCount).ToList())
                .ToList();
        }

        private Cell CreateRowCell()
        {
            var cell = new ViewCell();
            cell.BindingContextChanged += (s, e) =>
            {
                var grid = new Grid { ColumnSpacing = 0 };
                for (int column = 0; column < columnCount; column++)
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var row = cell.BindingContext as IEnumerable<object> ?? Enumerable.Empty<object>();
                int index = 0;
                foreach (var item in row)
                {
                    var view = (View)FlowColumnTemplate.CreateContent();
                    view.BindingContext = item;
                    var tap = new TapGestureRecognizer();
                    tap.Tapped += (sender, args) => FlowItemTapped?.Invoke(this, new ItemTappedEventArgs(null, item, FlowItemsSource.IndexOf(item)));
                    view.GestureRecognizers.Add(tap);
                    grid.Children.Add(view, index++, 0);
                }

                cell.View = grid;
            };
            return cell;
        }
    }
}
