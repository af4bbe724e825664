/*
 * Stands in for a remote device whose real implementation is created only when the wrapper is
 * first enabled, so subscribers can attach before any device exists. Handlers added to ButtonDown
 * and LEDStateChanged are kept in delegate fields. They are also forwarded to the implementation
 * once it exists, and TryCreateImplementation replays the stored handlers onto a newly created
 * one. SetLEDState is dropped while the wrapper is disabled.
 */
using System;
using Serilog;
using Pelberia.Client.CowboyRemote.Interfaces;

namespace Pelberia.Editor.Infrastructure.Services.CowboyRemote;

public sealed class CowboyRemoteWrapper : ICowboyRemote
{
    private readonly Func<ICowboyRemote> _getImplementation;
    private ICowboyRemote _implementation;
    private EventHandler<CowboyRemoteButtonEventArgs> _buttonDownHandlers;
    private EventHandler<CowboyRemoteLEDEventArgs> _ledStateChangedHandlers;
    private bool _isEnabled;

    public CowboyRemoteWrapper(Func<ICowboyRemote> getImplementation)
    {
        _getImplementation = getImplementation;
    }

    public void SetEnabled(bool isEnabled)
    {
        _isEnabled = isEnabled;
        if (_isEnabled)
        {
            // Disabling never releases the implementation: it stays attached and keeps raising
            // events, and only LED writes are suppressed.
            TryCreateImplementation();
        }
    }

    private void TryCreateImplementation()
    {
        // After one successful creation, later enables return here.
        if (_implementation != null)
        {
            return;
        }

        try
        {
            var implementation = _getImplementation?.Invoke();
            // A null result or an exception leaves _implementation null, so the next
            // SetEnabled(true) tries again.
            if (implementation == null)
            {
                return;
            }

            if (_buttonDownHandlers != null)
            {
                implementation.ButtonDown += _buttonDownHandlers;
            }

            if (_ledStateChangedHandlers != null)
            {
                implementation.LEDStateChanged += _ledStateChangedHandlers;
            }

            // The implementation is stored only after the stored handlers have been attached to
            // it.
            _implementation = implementation;
        }
        catch (Exception e)
        {
            Log.Error(e, "Cannot initialize CowboyRemote:");
        }
    }

    public void Dispose()
    {
        _implementation?.Dispose();
    }

    public void SetLEDState(CowboyRemoteButton ledButton, CowboyRemoteLEDState ledState)
    {
        if (_isEnabled)
        {
            _implementation?.SetLEDState(ledButton, ledState);
        }
    }

    public event EventHandler<CowboyRemoteButtonEventArgs> ButtonDown
    {
        add
        {
            // The field copy lets a handler added before the device exists reach the device once
            // it is created.
            _buttonDownHandlers += value;
            if (_implementation != null)
            {
                _implementation.ButtonDown += value;
            }
        }

        remove
        {
            _buttonDownHandlers -= value;
            if (_implementation != null)
            {
                _implementation.ButtonDown -= value;
            }
        }
    }

    public event EventHandler<CowboyRemoteLEDEventArgs> LEDStateChanged
    {
        add
        {
            _ledStateChangedHandlers += value;
            if (_implementation != null)
            {
                _implementation.LEDStateChanged += value;
            }
        }

        remove
        {
            _ledStateChangedHandlers -= value;
            if (_implementation != null)
            {
                _implementation.LEDStateChanged -= value;
            }
        }
    }
}
