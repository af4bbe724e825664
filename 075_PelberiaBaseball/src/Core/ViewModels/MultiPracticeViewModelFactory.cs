using Pelberia.Common;

namespace Pelberia.Baseball.Core.ViewModels;

/// <summary>
/// Implements a factory for creating <see cref="IViewModel"/> instances of type <see cref="MultiPracticeViewModel"/>.
/// </summary>
public sealed class MultiPracticeViewModelFactory : ViewModelFactory, IMultiPracticeViewModelFactory
{
    /// <inheritdoc />
    public MultiPracticeViewModelFactory() {}
}
