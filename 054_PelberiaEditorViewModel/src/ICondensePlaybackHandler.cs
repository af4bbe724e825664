/*
 * Reactive contract for condense playback on one IPlaybackContent. It has a settable Content, the
 * flags IsSet and IsActive, and a StartLate that is read-only here and changed via SetStartLate.
 * Enable, Disable and Update switch or refresh it.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Avalonia.Threading;
using Newtonsoft.Json;
using ReactiveUI;
using Serilog;
using Splat;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.ViewModel;

public interface ICondensePlaybackHandler : IReactiveObject
{
    IPlaybackContent? Content { get; set; }
    bool IsSet { get; }
    bool IsActive { get; }

    int StartLate { get; }

    TimeSpan GetMarkerPosition(bool relativeToStartTime);

    void SetStartLate(int startLate);
    void Enable();
    void Disable();
    void Update();
}
