using ReactiveUI.Validation.Abstractions;
using ReactiveUI.Validation.Contexts;
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.ViewModel.Abstract;

/// <summary>
/// A view model with events whose rules gather in its own validation context, disposed with it.
/// </summary>
public abstract class ViewModelValidationBase : ReactiveViewModelWithEvents, IValidatableViewModel
{
    protected ViewModelValidationBase(IEventManager eventManager) : base(eventManager)
    {
        ValidationContext = new ValidationContext();
        Disposables.Add(ValidationContext);
    }

    public IValidationContext ValidationContext { get; }
}
