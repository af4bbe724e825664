using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Editor.ViewModel.Model;

/// <summary>
/// Represents a label in the data model.
/// </summary>
public record LabelModel(string Id,string Name, Pelberia.Data.IFolderState FolderState);

/// <summary>
/// Provides extension methods for collections of <see cref="LabelModel"/> objects.
/// These methods enable convenient operations such as ordering labels by their name.
/// </summary>
public static class LabelModelExtensions
{
    /// <summary>
    /// Orders a collection of <see cref="LabelModel"/> objects by their <c>Name</c> property
    /// using a case-insensitive comparison.
    /// </summary>
    /// <param name="labels">The collection of <see cref="LabelModel"/> objects to be ordered.</param>
    /// <returns>
    /// An <see cref="IOrderedEnumerable{LabelModel}"/> where the labels are sorted alphabetically by their name.
    /// Returns <c>null</c> if the input collection is <c>null</c>.
    /// </returns>
    public static IEnumerable<LabelModel> OrderedByName(this IEnumerable<LabelModel> labels)
    {
        // A null input gives null rather than an empty sequence, so callers must check the result.
        if (labels == null) return null;
        // Ordinal and case-insensitive; "alpha" and "Alpha" tie and keep their input order, and
        // sorting runs only when enumerated.
        return labels.OrderBy(x=>x.Name, StringComparer.OrdinalIgnoreCase);
    }
}
