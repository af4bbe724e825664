/*
 * Extends ReactiveUI's routable view model contract with settable parameter properties, in
 * variants for one, two or three typed values. Navigation code can set these properties to hand a
 * routed screen its inputs.
 */
using ReactiveUI;

namespace Pelberia.VideoExpress.Core.ViewModels
{
    public interface IRoutableViewModelWithParameter<TParam> : IRoutableViewModel
    {
        TParam Parameter { get; set; }
    }

    public interface IRoutableViewModelWithParameter<TParam1, TParam2> : IRoutableViewModel
    {
        TParam1 Parameter1 { get; set; }
        TParam2 Parameter2 { get; set; }
    }

    public interface IRoutableViewModelWithParameter<TParam1, TParam2, TParam3> : IRoutableViewModel
    {
        TParam1 Parameter1 { get; set; }
        TParam2 Parameter2 { get; set; }
        TParam3 Parameter3 { get; set; }
    }
}
