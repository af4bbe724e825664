namespace Pelberia.Baseball.App.MultiGame;

/// <summary>
/// A control that changes itself for printing into a pdf report; disposing the result undoes the change.
/// </summary>
public interface IPrintableControl
{
    IDisposable PreparePrint();
}
