namespace Pelberia.Baseball.Core.Services;

/// <summary>
/// The multi-game screens' message hub (registered as its own service, apart from the practice one).
/// </summary>
public interface IMultiGameStateProvider : IMultiEntityStateProvider
{
}
