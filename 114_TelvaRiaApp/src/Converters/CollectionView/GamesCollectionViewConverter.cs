/*
 * Builds the base view of game facets, then wraps it through DataCollectionViewBuilder. The
 * wrapper sorts on "Number" and applies custom sorting for the games filter, and its Items are
 * returned.
 */
using System;
using System.Collections.Generic;
using Avalonia.Collections;
using TelvaRia.App.Services.DataGrid;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.BallHandlers;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.App.Converters.CollectionView {
    public class GamesCollectionViewConverter : DataGridCollectionViewConverterBase<NumberedFilterFacet<BasketballGameStats>, IFilterFacet<HeatMapShot>> {
        /// <summary>
        /// Property paths of the miss and turnover columns. They are handed to the wrapper as the
        /// set it treats as inversed.
        /// </summary>
        private readonly IReadOnlyCollection<string> _inversedColumnsSet = new[] {
            "Model.DefaultStats.ShotMiss",
            "Model.DefaultStats.Shot2Miss",
            "Model.DefaultStats.Shot3Miss",
            "Model.DefaultStats.FtMiss",
            "Model.DefaultStats.Turnover",
        };

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // The base returns either a DataGridCollectionView or null, so this cast cannot meet
            // any other type.
            var original = (DataGridCollectionView)base.Convert(value, targetType, parameter, culture);
            if (original == null) {
                return null;
            }

            return new DataCollectionViewBuilder()
                .WithSorting("Number", true)
                .BuildWrappedWithCustomSortingForGamesFilter(original, _inversedColumnsSet)
                .Items;
        }
    }
}
