namespace Pelberia.Baseball.Core.Services;

/// <summary>
/// The multi-practice screens' message hub (registered as its own service, apart from the multi-game one).
/// </summary>
public interface IMultiPracticeStateProvider : IMultiEntityStateProvider
{
}
