using System;
using System.Threading.Tasks;
using Pelberia.Data.Commands;
using Pelberia.Editor.Infrastructure.Composition;

namespace Pelberia.Editor.ViewModel.Dialogs;

/// <summary>
/// The caller supplies withBusy and so owns the busy indicator. The clearing work is handed in as
/// the Action, and the string is optional indicator text.
/// </summary>
public interface IClearCacheNowHandler
{
    /// <summary>
    /// Clear cached application data immideatly without ui thread block.
    /// </summary>
    /// <param name="withBusy">
    /// Can wrap clear cache operation with busy indicator via called action and provided
    /// an execution result as an optional indicator text.
    /// </param>
    public Task ClearCacheNow(Func<Action, string?, Task<bool>> withBusy);
}
