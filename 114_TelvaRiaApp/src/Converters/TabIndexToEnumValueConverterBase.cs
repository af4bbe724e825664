using Avalonia.Data.Converters;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace TelvaRia.App.Converters
{
    /// <summary>
    /// Maps tab indexes to enum values; the order of AddViewType calls sets each index.
    /// </summary>
    public abstract class TabIndexToEnumValueConverterBase<TEnum> : IValueConverter
        where TEnum : Enum
    {
        private readonly IList<(int TabIndex, TEnum ViewType)> _viewTypesWithIndexes;

        protected TabIndexToEnumValueConverterBase()
        {
            _viewTypesWithIndexes = new List<(int TabIndex, TEnum ViewType)>();
        }

        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // A missing value gives no tab index.
            var tabIndex = _viewTypesWithIndexes.Where(item => item.ViewType.Equals(value)).Select(item => (int?)item.TabIndex).FirstOrDefault();
            // Only a missing value gives null, so a real entry at index 0 whose value is
            // the enum default is still found.
            return tabIndex;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            var typeWithTabIndex = _viewTypesWithIndexes.FirstOrDefault(item => item.TabIndex.Equals(value));
            return Equals(typeWithTabIndex, default) ? default(TEnum) : typeWithTabIndex.ViewType;
        }

        /// <summary>
        /// Each value takes the next free index: the first added is tab 0.
        /// </summary>
        protected void AddViewType(TEnum viewType)
        {
            _viewTypesWithIndexes.Add((_viewTypesWithIndexes.Count, viewType));
        }
    }
}
