/*
 * Declares four capture memory levels; default numbering gives None 0, Good 1, Warning 2 and Alert
 * 3, so comparisons follow that order.
 */
using System.Reactive.Linq;
using ReactiveUI;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.ViewModel.Events;
using Pelberia.Editor.ViewModel.Services;

namespace Pelberia.Editor.ViewModel.Tools
{
    public enum CaptureMemoryLevelState
    {
        None,
        Good,
        Warning,
        Alert,
    }
}
