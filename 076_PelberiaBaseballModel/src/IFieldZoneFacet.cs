using System.ComponentModel;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model
{
    /// <summary>
    /// Represents a selectable field zone facet and its selection state.
    /// </summary>
    public interface IFieldZoneFacet : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the underlying field zone model represented by the facet.
        /// </summary>
        FieldZone Model { get; }
        /// <summary>
        /// Gets a value indicating whether the field zone is currently selected.
        /// </summary>
        bool IsSelected { get; }
        /// <summary>
        /// Gets the cumulative count metric associated with the field zone.
        /// </summary>
        int Count { get; }
    }
}
