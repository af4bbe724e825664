/*
 * A fluent builder for views over an untyped item sequence. WithSorting and WithFilter each return
 * a builder, so calls chain. A Build method then produces either a plain sequence or a wrapper.
 */
namespace TelvaRia.Model.Services.DataGrid;

using System;
using System.Collections;
using System.Collections.Generic;

public interface IDataCollectionViewBuilder
{
    IDataCollectionViewBuilder WithSorting(string sortProperty, bool descending);

    IDataCollectionViewBuilder WithFilter<T>(Func<T, bool> filter);

    IEnumerable Build(IEnumerable items);

    IDataCollectionViewWrapper BuildWrapped(IEnumerable items);

    /// <summary>
    /// The custom-sorting variants also take the names of the columns treated as inversed.
    /// </summary>
    IDataCollectionViewWrapperCustomSorting BuildWrappedWithCustomSorting(IEnumerable items, IEnumerable<string> inversedColumns);

    IDataCollectionViewWrapperCustomSorting BuildWrappedWithCustomSortingForLeaderboards(IEnumerable items, IEnumerable<string> inversedColumns);

    IDataCollectionViewWrapperCustomSorting BuildWrappedWithCustomSortingForGamesFilter(IEnumerable items, IEnumerable<string> inversedColumns);
}
