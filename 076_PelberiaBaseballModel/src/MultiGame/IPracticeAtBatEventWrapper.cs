using System.Diagnostics.CodeAnalysis;
using System.Reactive.Linq;
using ReactiveUI;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame.VisualFilters;
using Pelberia.Common;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.MultiGame;

/// <summary>
/// The backing model for the <see cref="IAtBatEventWrapper"/> interface.
/// This implementation is based on a practice at-bat event wrapper.
/// </summary>
public interface IPracticeAtBatEventWrapper : IAtBatEventWrapperBase
{
    /// <summary>
    /// Gets the pitch associated with this at-bat event wrapper.
    /// </summary>
    IReadOnlyPitch Pitch { get; }
}
