/*
 * Session playback rate preferences with change notification. Holds a preferred rate and separate
 * forward and reverse toggle rates, each with a setter. Getters supply the forward and backward
 * rates used at clip transitions.
 */
using System.ComponentModel;

namespace Pelberia.Editor.Services.Interfaces;

public interface ISessionPlaybackRatePreference : INotifyPropertyChanged
{
    double PreferredRate { get; }
    void SetPreferredRate(double rate);

    double SessionForwardToggleRate { get; }

    double SessionReverseToggleRate { get; }

    void SetSessionForwardToggleRate(double rate);

    void SetSessionReverseToggleRate(double rate);

    /// <summary>
    /// Clip transition rates come from methods, while the other rates are properties.
    /// </summary>
    double GetForwardRateForClipTransition();
    double GetBackwardRateForClipTransition();
}
