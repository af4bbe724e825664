namespace Pelberia.Baseball.Core.Services;

/// <summary>
/// Data filter messages of the multi-game screens.
/// </summary>
public interface IMultiGameDataFilterStateProvider : IDataFilterStateProvider
{
}
