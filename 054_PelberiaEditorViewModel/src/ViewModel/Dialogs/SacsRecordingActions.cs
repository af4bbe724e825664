/*
 * Names three recording choices: create a timeline, create a custom edit, or capture only.
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime;
using ReactiveUI;

namespace Pelberia.Editor.ViewModel.ViewModel.Dialogs
{
    public enum SacsRecordingActions
    {
        CreateTimeline,
        CreateCustomEdit,
        CaptureOnly
    }
}
