using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services;

namespace Pelberia.Editor.ViewModel.Services.Dialogs;

/// <summary>
/// Each capture start gets a new local capture start dialog, which shows itself through the
/// dialog service while the capture connects.
/// </summary>
public class WaitingConnectionService : IWaitingConnectionService
{
    private readonly IDependencyInjectionContainer _container;

    public WaitingConnectionService(IDependencyInjectionContainer container)
    {
        _container = container;
    }

    public IWaitingDialog CreateWaitingDialog() => _container.CreateInstance<LocalCaptureStartViewModel>();
}
