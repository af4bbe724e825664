/*
 * Turns a read-only reactive list of TItem into a DataGridCollectionView over an adapter that
 * presents the items as TCast. Any other input converts to null, and converting back throws, so
 * bindings must be one-way.
 */
using System;
using Avalonia.Collections;
using Avalonia.Data;
using Avalonia.Data.Converters;
using ReactiveUI;
using TelvaRia.Core.Utilities;

namespace TelvaRia.App.Converters.CollectionView {
    public abstract class DataGridCollectionViewConverterBase<TCast, TItem> : IValueConverter where TCast: TItem {
        public virtual object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if (value is not IReadOnlyReactiveList<TItem> c) {
                return null;
            }

            // Each conversion builds a new view, so a filter set on an earlier view does not carry
            // over.
            return new DataGridCollectionView(new ReadOnlyReactiveAdapterList<TCast, TItem>(c));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
