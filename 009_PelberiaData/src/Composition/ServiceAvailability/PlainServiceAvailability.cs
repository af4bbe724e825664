/*
 * Reports service availability from an ExpiringValue that defaults to true, so a status set to
 * false reverts to available once the refresh period passes, and keeps the last reported error
 * alongside.
 */
using System;

namespace Pelberia.Data.Composition.ServiceAvailability;

internal class PlainServiceAvailability : IServiceAvailability
{
    private readonly ExpiringValue<bool> _lastServiceStatus;
    
    public PlainServiceAvailability(TimeSpan serviceStatusRefresh)
    {
        _lastServiceStatus = ExpiringValue<bool>.CreateWithDefaultValue(serviceStatusRefresh, true);
    }

    public Task<bool> IsAvailable()
    {
        return Task.FromResult(_lastServiceStatus.Value);
    }
    
    public bool LastStatus => _lastServiceStatus.Value;

    public Exception? LastError { get; private set; }

    private DateTime _lastErrorTimeStamp = DateTime.MinValue;

    public void SetStatus(DateTime timeStamp, bool available, Exception? error = null)
    {
        // The status needs a strictly newer timestamp while the error accepts an equal one, so a
        // second call with the same timestamp updates LastError but not the status.
        _lastServiceStatus.Set(timeStamp, available);
        // The error is stored only for a timestamp that is not older than the last one stored.
        if (timeStamp >= _lastErrorTimeStamp)
        {
            _lastErrorTimeStamp = timeStamp;
            LastError = error;
        }
    }

    public void Dispose() => _lastServiceStatus.Dispose();

    public IDisposable Subscribe(IObserver<bool> observer) => _lastServiceStatus.Subscribe(observer);
}
