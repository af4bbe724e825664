using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using ReactiveUI;
using Pelberia.Editor.Service.Playback;
using Pelberia.Editor.Services.Interfaces;

#pragma warning disable CS0067, CS0168, CS1591, CS0219, CS8018, SYSLIB0004, SYSLIB0011, SYSLIB0012, SYSLIB0013, SYSLIB0014, SYSLIB0020, SYSLIB0021, SYSLIB0022, SYSLIB0023, SYSLIB0025, SYSLIB0026, SYSLIB0027, SYSLIB0028, SYSLIB0029, SYSLIB0030, SYSLIB0031, SYSLIB0032, SYSLIB0034, SYSLIB0035, SYSLIB0036, SYSLIB0037, SYSLIB0038, SYSLIB0039, SYSLIB0040, SYSLIB0041, SYSLIB0042, SYSLIB0043, SYSLIB0044, SYSLIB0045, SYSLIB0046, SYSLIB0048, SYSLIB0049, SYSLIB0050, SYSLIB0051, SYSLIB0052, SYSLIB0053, SYSLIB0054, SYSLIB0055, SYSLIB0056, SYSLIB0057, SYSLIB0058, SYSLIB0059, SYSLIB0060, SYSLIB0061, SYSLIB0062, SYSLIB0063, SYSLIB0064
#pragma warning disable CA1507, CA1901, CA1701, CA1702, CA1011, CA1018, CA1026, CA1060, CS0105, IDE0060, CA1822, IDE0051, CA1859, CA1861, CA1063, CA1816, IDE0059, CA1860

namespace Pelberia.Editor.Services.SessionPlayback;

public sealed class SessionPlaybackRatePreference : ReactiveUI.ReactiveObject, Interfaces.ISessionPlaybackRatePreference
{

  [ReactiveUI.SourceGenerators.Reactive]
  [GeneratedCode("ReactiveUI.SourceGenerators.ReactiveGenerator", "3.0.0.0")]
  [ExcludeFromCodeCoverage]
  public double PreferredRate
  {
    get => field;
    private set => this.RaiseAndSetIfChanged(ref field, value);
  } = 1d;

  [ReactiveUI.SourceGenerators.Reactive]
  [GeneratedCode("ReactiveUI.SourceGenerators.ReactiveGenerator", "3.0.0.0")]
  [ExcludeFromCodeCoverage]
  public double SessionForwardToggleRate
  {
    get => field;
    private set => this.RaiseAndSetIfChanged(ref field, value);
  } = PlaybackRateStateManager.GetNextFastForward(1d);

  [ReactiveUI.SourceGenerators.Reactive]
  [GeneratedCode("ReactiveUI.SourceGenerators.ReactiveGenerator", "3.0.0.0")]
  [ExcludeFromCodeCoverage]
  public double SessionReverseToggleRate
  {
    get => field;
    private set => this.RaiseAndSetIfChanged(ref field, value);
  } = -1d;

  public void SetPreferredRate(double rate)
  {
    if (PreferredRate.NearEquals(rate)) return;
    PreferredRate = rate;
  }

  public void SetSessionForwardToggleRate(double rate)
  {
    if (!PlaybackRateStateManager.IsFastForwardSessionRateEngaged(rate)) return;
    if (SessionForwardToggleRate.NearEquals(rate)) return;
    SessionForwardToggleRate = rate;
  }

  public void SetSessionReverseToggleRate(double rate)
  {
    if (!PlaybackRateStateManager.IsRewindSessionRateEngaged(rate)) return;
    if (SessionReverseToggleRate.NearEquals(rate)) return;
    SessionReverseToggleRate = rate;
  }

  public double GetForwardRateForClipTransition()
    => PlaybackRateStateManager.GetSessionForwardRateForClipTransition(PreferredRate);

  public double GetBackwardRateForClipTransition()
    => PlaybackRateStateManager.GetSessionBackwardRateForClipTransition(PreferredRate);
}
