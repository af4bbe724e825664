/*
 * Extends the shared PDF controls factory with a filtering summary control.
 */
using Avalonia.Controls;

namespace TelvaRia.App.Services.Printing;

public interface IMultigamePdfControlsFactory : IPdfControlsFactory
{
    Control GetFilteringSummary();
}
