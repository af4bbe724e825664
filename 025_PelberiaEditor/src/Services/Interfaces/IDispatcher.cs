/*
 * Runs actions through a dispatcher, with an access check, BeginInvoke, Invoke and two InvokeAsync
 * overloads for plain actions and async delegates.
 */
namespace Pelberia.Editor.Services.Interfaces;

public interface IDispatcher
{
    bool CheckAccess();

    void BeginInvoke(Action a);

    void Invoke(Action a);

    Task InvokeAsync(Action a);

    Task InvokeAsync(Func<Task> a);
}
