/*
 * Holds one value and a flag, so a saved default value can be told apart from nothing saved; Reset
 * clears both.
 */
namespace Pelberia.Editor.Infrastructure;

public class ValueSaver<T>
{
    public T SavedValue { get; private set; }
    public bool IsSaved { get; private set; }

    public void Save(T value)
    {
        SavedValue = value;
        IsSaved = true;
    }

    public void Reset()
    {
        SavedValue = default;
        IsSaved = false;
    }
}
