/*
 * Async navigation hooks, with and without a parameter, visible only inside this assembly.
 */
using System.Threading.Tasks;

namespace TelvaRia.Core.ViewModels;

internal interface INavigationTargetAsync
{
    Task OnNavigatedTo();
}

internal interface INavigationTargetAsync<T>
{
    Task OnNavigatedTo(T parameter);
}
