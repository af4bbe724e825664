/*
 * Turns overlapping busy requests into one flag by counting them: setting IsBusy to true adds to
 * the count, and setting it to false subtracts. The flag clears only when the count reaches zero.
 * Notifications fire only when the flag changes. For example, true, true, false leaves IsBusy
 * true, and a second false clears it.
 */
using ReactiveUI;

namespace Pelberia.Editor.ViewModel.Tools;

public class BusyAggregator : ReactiveObject
{
    public bool ForceNotBusy { get; set; }

    public event EventHandler BusyChanged;

    private int _busyCount;

    // Supporting property binding.
    private bool _isBusy;
    public bool IsBusy
    {
        get { return _isBusy; }
        set
        {
            if (value)
            {
                _busyCount++;
            
                if (!_isBusy)
                {
                    _isBusy = true;
                    OnBusyChanged();
                }
            }
            else
            {
                // With ForceNotBusy set, a single false resets the count to zero, however many
                // true assignments are still outstanding.
                if (ForceNotBusy)
                {
                    _busyCount = 0;
                    if (_isBusy)
                    {
                        _isBusy = false;
                        OnBusyChanged();
                    }
                }
                else
                {
                    // This guard keeps the count from going negative after extra false
                    // assignments, so the next true makes the flag busy again at once.
                    if (_busyCount > 0)
                    {
                        _busyCount--;
                    }

                    if (_busyCount == 0 && _isBusy)
                    {
                        _isBusy = false;
                        OnBusyChanged();
                    }
                }
            }
        }
    }

    private void OnBusyChanged()
    {
        this.RaisePropertyChanged(nameof(IsBusy));
        BusyChanged?.Invoke(this, EventArgs.Empty);
    }
}
