using Pelberia.Common;

namespace Pelberia.Baseball.Core.ViewModels;

/// <summary>
/// Implements a factory for creating <see cref="IViewModel"/> instances of type <see cref="MultiGameViewModel"/>.
/// </summary>
public sealed class MultiGameViewModelFactory : ViewModelFactory, IMultiGameViewModelFactory
{
    /// <inheritdoc />
    public MultiGameViewModelFactory() {}
}
