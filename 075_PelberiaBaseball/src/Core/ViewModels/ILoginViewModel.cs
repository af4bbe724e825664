/*
 * Routable root login view model exposing the current login error message type.
 */
using ReactiveUI;

namespace Pelberia.Baseball.Core.ViewModels;

public interface ILoginViewModel : IRootViewModel, IRoutableViewModel
{
	LoginErrorMessageType MessageType { get; }
}
