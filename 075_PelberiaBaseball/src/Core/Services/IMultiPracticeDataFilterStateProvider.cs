namespace Pelberia.Baseball.Core.Services;

/// <summary>
/// Data filter messages of the multi-practice screens.
/// </summary>
public interface IMultiPracticeDataFilterStateProvider : IDataFilterStateProvider
{
}
