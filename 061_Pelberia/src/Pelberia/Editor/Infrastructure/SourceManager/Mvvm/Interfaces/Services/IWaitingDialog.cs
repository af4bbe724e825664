/*
 * A busy dialog tied to an asset id, with optional OnInit and OnWait callbacks; Show yields a
 * bool.
 */
using System;
using System.Dynamic;
using System.Threading.Tasks;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services
{
    public interface IWaitingDialog
    {
        string? BusyText { get; set; }
        Task<bool> Show();

        string AssetId { get; set; }
        Func<Task>? OnInit { get; set; }
        Func<Task>? OnWait { get; set; }

        Task Close();
    }
}
